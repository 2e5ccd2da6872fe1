/*
 * Supplies both the sort order for a list of device widgets and the extra tile that ends that
 * list. DeviceWidgetComparer orders device widgets by DevicePosition, but it places an
 * AddDeviceWidget after every other widget, so a sorted list ends with that tile. AddDeviceWidget
 * is a tile whose size comes from its background image and which holds one centered button.
 * Pressing the button sets the desktop device list's selected index to the AddDevice popup index.
 * The tile is drawn either directly, skipping children outside the clip, or from a contracted
 * bitmap that is built on first use and then reused.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// IComparer class used to sort DeviceWidget
    /// </summary>
    public class DeviceWidgetComparer : IComparer<DeviceWidget>
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards; the comparer keeps no
        /// state, so one object serves every sort.
        /// </summary>
        private static DeviceWidgetComparer _instance;
        public static DeviceWidgetComparer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceWidgetComparer();
                }
                return _instance;
            }
        }

        #region IComparer Members

        /// <summary>
        /// Compare by device position
        /// </summary>
        public int Compare(DeviceWidget x, DeviceWidget y)
        {
            // The left argument is tested first, so an AddDeviceWidget there always counts as
            // greater, and two add widgets compare as 1.
            if (x is AddDeviceWidget)
            {
                return 1;
            }
            if (y is AddDeviceWidget)
            {
                return -1;
            }
            // Real devices follow their positions: positions 3 and 5 give a negative result, so
            // position 3 sorts first.
            return x.DevicePosition.CompareTo(y.DevicePosition);
        }

        #endregion
    }

    public class AddDeviceWidget : DeviceWidget, IComparable<DeviceWidget>
    {
        #region Attributes

        /// <summary>
        /// Loaded in InitializeWidgets. Its pixel size becomes Width and Height, and it is painted
        /// beneath the button in both drawing paths.
        /// </summary>
        AlphaImage _background;

        #endregion

        #region Constructors & destructor

        /// <summary>
        /// left and top are relative to the parent. Calling InitializeWidgets here means the size
        /// is known as soon as construction ends.
        /// </summary>
        public AddDeviceWidget(int left, int top)
        {
            RelativeLeft = left;
            RelativeTop = top;
            InitializeWidgets();
        }

        #endregion

        #region widgets initialization

        public override void InitializeWidgets()
        {
            _background = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "petitcadre.png");
            Size backgroundSize = ResourceManager.GetAlphaImageSize(_background);
            Width = backgroundSize.Width;
            Height = backgroundSize.Height;

            Size btSize = ResourceManager.GetAlphaImageSize(KeyTouchApplication.SkinsDirectory + "Bt_middle.png");
            // Centers the button by integer division: a 120x100 tile with a 40x30 button gives
            // (40, 35), and odd remainders are truncated.
            ButtonWidget bt = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "Bt_middle.png"),
                (Width - btSize.Width) / 2,
                (Height - btSize.Height) / 2,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "btStop.png"));
            Controls.Add(bt);

            bt.MouseDown += new EventHandler<CustomMouseEventArgs>(bt_MouseDown);
        }

        void bt_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Changes the selected index of the desktop's device list to the value of
            // PopupIndexes.AddDevice.
            KeyTouchApplication.Desktop.DevicesListWidget.SelectedWidgetIndex = (int)PopupIndexes.AddDevice;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Draw method override. Can't draw children controls which are out of clip region.
        /// </summary>
        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                Rectangle intersect;
                // Rounded to whole pixels so it can be intersected with the children's integer
                // bounds.
                Rectangle clippingRect = Rectangle.Round(gx.ClipBounds);

                _background.Draw(gx, AbsoluteBounds);

                foreach (Widget child in Controls)
                {
                    // A child that does not overlap the clip is skipped, so a partial repaint
                    // draws only the children it touches.
                    intersect = Rectangle.Intersect(clippingRect, child.AbsoluteBounds);
                    if (!intersect.IsEmpty)
                    {
                        child.DrawInternal(gx);
                    }
                }
            }
        }

        /// <summary>
        /// RefreshBufferContractedRuntime method override.
        /// </summary>
        public override void RefreshBufferContractedRuntime(Graphics gx)
        {
            System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();

            // Built only while null and reused on every later call, so a change to the background
            // or the button shows only after _bufferedBitmapContracted is set back to null.
            if (_bufferedBitmapContracted == null)
            {
                _bufferedBitmapContracted = new Bitmap(Width, Height);
                using (Graphics gxBuffer = Graphics.FromImage(_bufferedBitmapContracted))
                {
                    _background.Draw(gxBuffer, new Rectangle(0, 0, Width, Height));

                    // Iterating a separate copy keeps the loop independent of any change to
                    // Controls that setting Parent could cause.
                    List<Widget> tmpControls = new List<Widget>();

                    foreach (Widget child in Controls)
                    {
                        tmpControls.Add(child);
                    }
                    foreach (Widget child in tmpControls)
                    {
                        // Each child is drawn into the buffer with Parent cleared, then attached
                        // to this widget again.
                        child.Parent = null;
                        child.DrawInternal(gxBuffer);
                        child.Parent = this;
                    }


                }
            }
            // The source rectangle is the whole Width x Height buffer, so it is copied at 1:1 into
            // AbsoluteBounds.
            gx.DrawImage(_bufferedBitmapContracted, AbsoluteBounds, 0, 0, Width, Height, GraphicsUnit.Pixel, attributes);
        }

        #endregion

        #region IComparable<DeviceWidget> Members

        /// <summary>
        /// Always 1, so this tile ranks after any DeviceWidget, which agrees with
        /// DeviceWidgetComparer.
        /// </summary>
        public int CompareTo(DeviceWidget other)
        {
            return 1;
        }

        #endregion
    }
}

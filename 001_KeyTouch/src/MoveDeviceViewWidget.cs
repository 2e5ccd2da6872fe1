/*
 * Screen for moving one device to another position in the ordered device list. While visible, it
 * enables the header's back button, disables user settings, hides the navigation arrows and puts
 * the footer in move mode. On each show it fills a ChangePositionListWidget with every device and
 * marks the one held in the parent's Tag; hiding it restores the header, footer and title. Footer
 * tab presses jump the selected entry by whole pages. OK pauses the desktop, then a background
 * thread rewrites the order, re-sorts and shows the list, refreshes the buffers of shifted devices
 * and unpauses.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
    public class MoveDeviceViewWidget : Widget
    {
        #region Attributes

        /// <summary>
        /// The user drags the selected entry in this list, and its SelectedItemPositionDelta gives
        /// the distance moved, which OK turns into the new position.
        /// </summary>
        private ChangePositionListWidget _devicesList;

        #endregion

        #region constructor

        public MoveDeviceViewWidget()
        {
            this.RelativeTop = 0;
            this.RelativeLeft = 0;
            // Sized to the middle area without navigation arrows, because the arrows are hidden
            // while this view is shown.
            this.Width = KeyTouchApplication.Desktop.MiddleBoundsWithoutNavigationArrows.Width;
            this.Height = KeyTouchApplication.Desktop.MiddleBoundsWithoutNavigationArrows.Height;

            // Subscribed once for the life of the widget; Footer_PageChanged does nothing while
            // the view is hidden.
            KeyTouchApplication.Desktop.Footer.TabPressed += Footer_PageChanged;
            InitializeWidgets();
        }

        #endregion

        #region widgets initialization
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // The base state is set first, then the shared header, footer and arrow state is
                // switched to match it.
                base.Visible = value;

                // Back is enabled only while this view shows, and user settings and the navigation
                // arrows follow the opposite value.
                KeyTouchApplication.Desktop.Header.IsBackEnabled = value;
                KeyTouchApplication.Desktop.Header.IsUserSettingsEnabled = !value;
                KeyTouchApplication.Desktop.SetNavigationArrowsVisible(!value);
                if (value)
                {
                    KeyTouchApplication.Desktop.Footer.SwitchToMove();
                    // Rebuilt on every show from the current device order and Parent.Tag, so
                    // Parent must already hold the device to move when Visible becomes true.
                    PopulateDevicesList();
                }
                else
                {
                    KeyTouchApplication.Desktop.Footer.SwitchBackToNormalView();
                    // Guarded because DevicesListWidget can be null when the setter runs.
                    if (KeyTouchApplication.Desktop.DevicesListWidget != null)
                    {
                        KeyTouchApplication.Desktop.DevicesListWidget.ChangeTitleFromCurrentTab();
                    }
                }
                if (KeyTouchApplication.Desktop.DevicesListWidget != null)
                {
                    // ManagePosition runs on both show and hide, after the footer has switched
                    // mode.
                    KeyTouchApplication.Desktop.DevicesListWidget.ManagePosition();
                }
                KeyTouchApplication.Desktop.DesktopInvalidate();
            }
        }

        public override void InitializeWidgets()
        {
            ButtonWidget btOk = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0,
                0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_ok.png"));

            // Bottom-right corner with a 10 px margin: a 480x300 view and a 50x50 button give
            // (420, 240).
            btOk.RelativeLocation = new Point(this.Width - btOk.Width - 10, this.Height - btOk.Height - 10);
            btOk.MouseDown += new EventHandler<CustomMouseEventArgs>(OkButton_MouseDown);

            Controls.Add(btOk);

            // Built at full view size with DevicesPerPage entries per page, then centered using
            // the list's own resulting width and height.
            _devicesList = new ChangePositionListWidget(0, 0, Width, Height,
                                                        KeyTouchApplication.UserSettings.DevicesPerPage);
            _devicesList.RelativeLeft = (Width - _devicesList.Width) / 2;
            _devicesList.RelativeTop = (Height - _devicesList.Height) / 2;

            // Portrait always puts the arrows at top and bottom. Landscape at resolution Four or
            // Eight puts them on the right, and any other landscape resolution keeps the list's
            // default.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                _devicesList.ArrowPosition = ArrowPosition.TopBottom;
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                _devicesList.ArrowPosition = ArrowPosition.Right;
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                _devicesList.ArrowPosition = ArrowPosition.Right;
            }
            Controls.Add(_devicesList);
        }
        private void OkButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Paused is set on the UI thread before the worker starts, so the desktop stays paused
            // while the order is rewritten; the worker clears it at the end.
            KeyTouchApplication.Desktop.Paused = true;
            new System.Threading.Thread
            (
                new System.Threading.ParameterizedThreadStart(
                o =>
                        {
                            // The old position comes from the device in Parent.Tag plus the list's
                            // delta: a device at 4 moved down 3 goes to 7.
                            int iOldPosition = (Parent.Tag as DeviceWidget).DevicePosition;
                            int iNewPosition = iOldPosition + _devicesList.SelectedItemPositionDelta;
                            // The stored order is changed before SortDevices, so the re-sort and
                            // the page refresh below work on the moved position.
                            KeyTouchApplication.UserSettings.MoveDeviceInUserListFile(iOldPosition, iNewPosition);

                            KeyTouchApplication.Desktop.DevicesListWidget.SortDevices();
                            KeyTouchApplication.ApplicationMode = ApplicationMode.Configuration;

                            (Parent as ViewContainerWidget).SelectedWidgetIndex = 0;
                            KeyTouchApplication.Desktop.DevicesListWidget.ShowCurrentPage();
                            KeyTouchApplication.Desktop.DevicesListWidget.ManagePosition();
                            KeyTouchApplication.LogWithTimeDebug("Move from position " + iOldPosition + " to " + iNewPosition);

                            // Only devices between the old and new positions, inclusive, changed
                            // place. Moving 4 to 7, or 7 to 4, both touch positions 4 to 7.
                            int iMinPosition = iOldPosition <= iNewPosition ? iOldPosition : iNewPosition;
                            int iMaxPosition = iOldPosition <= iNewPosition ? iNewPosition : iOldPosition;
                            List<DeviceWidget> pDeviceWidgetsConcerned =  KeyTouchApplication.Desktop.DevicesListWidget.Devices.FindAll(pDeviceWidget =>
                                    pDeviceWidget.DevicePosition >= iMinPosition && pDeviceWidget.DevicePosition <= iMaxPosition);

                            foreach (DeviceWidget deviceWidget in pDeviceWidgetsConcerned)
                            {
                                //Buffer with icon shouldn't be invalided in this case
                                deviceWidget.InvalidateBuffers(true, true, false);
                            }

                            if (KeyTouchApplication.Desktop.Paused)
                            {
                                KeyTouchApplication.Desktop.Paused = false;
                            }
                        }
            )
            ).Start();

            // Runs on the UI thread right after the worker starts, without waiting for it, and
            // repaints the whole desktop.
            KeyTouchApplication.Desktop.DesktopInvalidate(KeyTouchApplication.Desktop.Bounds, true);
        }

        private void PopulateDevicesList()
        {
            // Cleared first so that repeated shows do not add duplicate rows.
            _devicesList.Clear();

            DeviceWidget currentDevice = Parent.Tag as DeviceWidget;
            foreach (DeviceWidget d in KeyTouchApplication.Desktop.DevicesListWidget.Devices)
            {
                // Each row reads "ID - Name". The flag is true only for the device held in
                // Parent.Tag.
                _devicesList.Add(d.DeviceID + " - " + d.DeviceName, (d == currentDevice));
            }
        }
        #endregion
        #region events

        private void Footer_PageChanged(object sender, TabPressedEventArgs e)
        {
            if (this.Visible)
            {
                // Skipped when another handler already consumed the press or the footer is
                // configuring tabs. Otherwise tab 2 with 6 devices per page moves the selection to
                // 12.
                if ((!e.IsConsumed) && (KeyTouchApplication.Desktop.Footer.TabMode == FooterWidget.TabConfigurationMode.NOT_CONFIGURING))
                {
                    _devicesList.ChangePositionOfSelectedItem(KeyTouchApplication.UserSettings.DevicesPerPage * e.Index);
                }
            }
        }
        #endregion

        #region drawings

        /// <summary>
        /// Draw all the widgets.
        /// </summary>
        public override void Draw(Graphics gx)
        {
            if (this.CanDraw)
            {
                Rectangle intersect;
                Rectangle clippingRect = Rectangle.Round(gx.ClipBounds);

                // Children are drawn in Controls order, so a later child paints over an earlier
                // one; a child outside the clip is skipped.
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    Widget child = this.Controls[i];
                    intersect = Rectangle.Intersect(clippingRect, child.AbsoluteBounds);
                    if (!intersect.IsEmpty)
                    {
                        child.DrawInternal(gx);
                    }
                }
            }
        }
        #endregion
    }
}

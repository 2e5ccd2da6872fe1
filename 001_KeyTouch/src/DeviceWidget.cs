/*
 * Shows one device as a tile that can be contracted in the device list or expanded to a detail
 * view, in either runtime or configuration mode. The constructor lays out the background, device
 * image and edit icon for the current orientation and resolution. InitializeWidgets then builds
 * one child widget per action, indicator, label and image in the device descriptor and subscribes
 * them to the device's StateChanged event. The contracted look is cached in two bitmaps, one per
 * mode: the RefreshBuffer methods rebuild a missing bitmap by briefly forcing global desktop and
 * application state, drawing, compositing and cropping, and InvalidateBuffers disposes them so the
 * next refresh redraws. Mouse presses inside the top click zone expand the tile; presses elsewhere
 * go to the child widgets, and Create picks a subclass by device type name.
 */
#region
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

#endregion

namespace Braroren.KeyTouch
{
    /// <summary>
    /// The tile has two sets of bounds held in _descriptor (contracted at the caller's position,
    /// expanded centred). Widgets in Controls receive mouse input and are unsubscribed on Dispose.
    /// Widgets in Devices are the ones Draw and the buffer builders paint.
    /// </summary>
    public class DeviceWidget : ExpandableWidget, IComparable<DeviceWidget>
    {
        #region Construction

        /// <summary>
        /// Sets up the parts shared by every constructor. Both image descriptors start from
        /// ImageDescriptor.DefaultImage and get the contracted layout: the device image at (2,31)
        /// and the edit icon at (58,31), each 54 by 54. Devices is created here so that
        /// InitializeWidgets, which the public constructor calls later, has a collection to add to.
        /// </summary>
        protected DeviceWidget()
        {
            _bufferedBitmapContracted = null;
            _clearColor = Color.FromArgb(20, 20, 20);

            _imgDescriptor = ImageDescriptor.DefaultImage;
            _editImgDescriptor = ImageDescriptor.DefaultImage;
            _imgDescriptor.GraphContractX = 2;
            _imgDescriptor.GraphContractY = 31;
            _imgDescriptor.GraphContractHeight = 54;
            _imgDescriptor.GraphContractWidth = 54;

            _editImgDescriptor.GraphContractX = 58;
            _editImgDescriptor.GraphContractY = 31;
            _editImgDescriptor.GraphContractHeight = 54;
            _editImgDescriptor.GraphContractWidth = 54;

            Devices = new WidgetCollection<Widget>(this);
        }

        /// <summary>
        /// Order matters here. Descriptors are filled first, then the background widget is measured
        /// to size the tile, then _descriptor is sized. ResetNameWidth inside InitializeWidgets
        /// reads that contracted width, so _descriptor must be set before InitializeWidgets runs.
        /// </summary>
        public DeviceWidget(Device device, int left, int top)
            : this()
        {
            // The background comes from the skins folder, with separate image names for the
            // contracted and expanded states; an empty name in the device descriptor selects a
            // built-in default.
            _backgroundDescriptor = ImageDescriptor.DefaultImage;
            _backgroundDescriptor.ImageFolder = "skins";

            string backgroundImageName;

            // Test auf leere oder undefinierte Werte
            if (device.Descriptor.BkgndContracted.Equals("")) // check auf leeren Wert (im Plugin ist dieser leer)
            {
                // Default setzen
                backgroundImageName = "containerQA_H1.png";
            }
            else
            {
                backgroundImageName = device.Descriptor.BkgndContracted;
            }
            _backgroundDescriptor.ImageNameContracted = backgroundImageName;

            // Test auf leere oder undefinierte Werte
            if (device.Descriptor.BkgndExpanded.Equals(""))
            {
                // Default setzen
                backgroundImageName = "detailContainer1.png";
            }
            else
            {
                backgroundImageName = device.Descriptor.BkgndExpanded;
            }
            _backgroundDescriptor.ImageNameExpanded = backgroundImageName;

            _device = device;

            // Tries the image chosen for this device first. UpdateImageDescriptor falls back to
            // the default image name when neither image directory holds the file.
            UpdateImageDescriptor(_device.Image);

            // A default name at this point means the device's own image was not found (or is
            // itself the default), so the descriptor's image is tried instead.
            if (_imgDescriptor.ImageNameExpanded == ImageDescriptor.DefaultImage.ImageNameExpanded)
            {
                UpdateImageDescriptor(device.Descriptor.Image);
            }

            // The edit icon uses the same file in both states and is drawn only for a contracted
            // tile in configuration mode.
            _editImgDescriptor.ImageFolder = "iconsStandard";
            _editImgDescriptor.ImageNameContracted = "edit.png";
            _editImgDescriptor.ImageNameExpanded = "edit.png";

            // The background widget is built before the tile is sized, because its image sizes for
            // the contracted and expanded states become the tile's own sizes.
            en = new DeviceImageWidget(_backgroundDescriptor);
            en.Name = "Background"; // for debugging
            Size contracted = en.GetImageSize(false);
            Size expanded = en.GetImageSize(true);

            _backgroundDescriptor.GraphExpandHeight = expanded.Height;
            _backgroundDescriptor.GraphExpandWidth = expanded.Width;

            _backgroundDescriptor.GraphContractHeight = contracted.Height;
            _backgroundDescriptor.GraphContractWidth = contracted.Width;

            // The tile's contracted position is the caller's (left, top). Its contracted and
            // expanded sizes are copied from the background image.
            _descriptor = BaseDescriptor.Default;
            _descriptor.GraphContractHeight = contracted.Height;
            _descriptor.GraphContractWidth = contracted.Width;
            _descriptor.GraphContractX = left;
            _descriptor.GraphContractY = top;

            _descriptor.GraphExpandHeight = expanded.Height;
            _descriptor.GraphExpandWidth = expanded.Width;
            // Centres the expanded tile horizontally. For example, a middle area 700 wide and an
            // expanded image 400 wide give (700 - 400) / 2 = 150.
            _descriptor.GraphExpandX = (KeyTouchApplication.Desktop.MiddleBoundsWithoutNavigationArrows.Width - expanded.Width) / 2;
            // Per orientation and resolution, sets the expanded image layout and, in landscape,
            // the expanded tile's top. Any other combination, such as portrait at Eight, keeps the
            // values set earlier.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                _descriptor.GraphExpandY = 12;
                _imgDescriptor.GraphExpandWidth = 73;
                _imgDescriptor.GraphExpandHeight = 73;
                _imgDescriptor.GraphExpandX = 7;
                _imgDescriptor.GraphExpandY = 61;
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                _imgDescriptor.GraphExpandWidth = 73;
                _imgDescriptor.GraphExpandHeight = 73;
                _imgDescriptor.GraphExpandX = 71;
                _imgDescriptor.GraphExpandY = 9;
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                _descriptor.GraphExpandY = 25;
                _imgDescriptor.GraphExpandWidth = 114;
                _imgDescriptor.GraphExpandHeight = 114;
                _imgDescriptor.GraphContractHeight = 54;
                _imgDescriptor.GraphContractWidth = 54;
                // Moves the contracted device image down by 10, from 31 to 41, at this resolution.
                _imgDescriptor.GraphContractY += 10;
                _imgDescriptor.GraphExpandX = 21;
                _imgDescriptor.GraphExpandY = 21;

                // Moves the edit icon to the right side of the wider contracted tile used at
                // Eight.
                _editImgDescriptor.GraphContractX = 150;
                _editImgDescriptor.GraphContractY = 42;
            }
            _bufferedBitmapContracted = null;

            // The click zone is a band across the top of the tile, 85 pixels high at Four and 95
            // otherwise, starting at the tile's own origin. Its width is whatever Width is at this
            // point; the mouse handlers use the tile's full absolute width instead.
            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                _clickZone = new Rectangle(0, 0, Width, 85);
            }
            else
            {
                _clickZone = new Rectangle(0, 0, Width, 95);
            }

            // Creates _lblName, the move and delete buttons, and every descriptor-driven child.
            // Those children are added to Controls here, so they come before the widgets added
            // below and get first chance at mouse events.
            InitializeWidgets();

            _image = new DeviceImageWidget(_imgDescriptor);

            _editImage = new DeviceImageWidget(_editImgDescriptor);

            // Keeps the label text and button visibility in step with the global mode; Dispose
            // removes this subscription.
            KeyTouchApplication.ApplicationModeChanged += KeyTouchApplicationApplicationModeChanged;

            // The mouse handlers walk Controls in this order and stop at the first widget that
            // marks the event used.
            Controls.Add(en);
            Controls.Add(_btnDelete);
            Controls.Add(_btnMove);
            Controls.Add(_editImage);
            Controls.Add(_image);
            Controls.Add(_lblName);

            // The name label is appended last to Devices. ChangeWidgetsVisibility recognises it by
            // its Name "lblName" and leaves it visible.
            Devices.Add(_lblName);
        }

        /// <summary>
        /// Looks up the image name first in the custom image directory, then in the built-in image
        /// directory, and points both states at the first folder that has the file. If neither has
        /// it, the folder and both names reset to the default image. The name is appended directly
        /// to each directory path.
        /// </summary>
        private void UpdateImageDescriptor(string imageName)
        {
            if (File.Exists(KeyTouchApplication.CustomDeviceImageDirectory + imageName))
            {
                _imgDescriptor.ImageNameExpanded = imageName;
                _imgDescriptor.ImageNameContracted = imageName;
                _imgDescriptor.ImageFolder = "customimages";
            }
            else if (File.Exists(KeyTouchApplication.DeviceImagesDirectory + imageName))
            {
                _imgDescriptor.ImageNameExpanded = imageName;
                _imgDescriptor.ImageNameContracted = imageName;
                _imgDescriptor.ImageFolder = "images";
            }
            else
            {
                _imgDescriptor.ImageNameExpanded = ImageDescriptor.DefaultImage.ImageNameExpanded;
                _imgDescriptor.ImageNameContracted = ImageDescriptor.DefaultImage.ImageNameContracted;
                _imgDescriptor.ImageFolder = ImageDescriptor.DefaultImage.ImageFolder;
            }
        }

        /// <summary>
        /// In Configuration the label is prefixed with the device id (device 12 named Lamp shows
        /// "12 Lamp") and the move and delete buttons appear. In any other mode only the name shows
        /// and the buttons are hidden.
        /// </summary>
        protected virtual void KeyTouchApplicationApplicationModeChanged(object sender, EventArgs e)
        {
            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
            {
                _lblName.Text = _device.DeviceId + " " + _device.Name;
                ChangeMode(false);
            }
            else
            {
                _lblName.Text = _device.Name;
                ChangeMode(true);
            }
        }

        /// <summary>
        /// true hides the delete and move buttons and false shows them. RaiseModeChange passes the
        /// expanded flag, so an expanded tile never shows them.
        /// </summary>
        protected void ChangeMode(bool mode)
        {
            _btnDelete.Visible = !mode;
            _btnMove.Visible = !mode;
        }

        /// <summary>
        /// Creates the name label and the two edit buttons for the current resolution. It then adds
        /// one child per descriptor entry in this order: actions, indicators, labels, images. Each
        /// child goes into Controls for input and into Devices for drawing.
        /// </summary>
        public override void InitializeWidgets()
        {
            AlphaImage imgMove = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "move.png");
            AlphaImage imgDelete = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "delete.png");
            // LabelLayout.Clip keeps the name inside the width that ResetNameWidth sets.
            _lblName = new LabelWidget {LabelLayout = LabelLayout.Clip, Font = StyleSheet.Fonts.Arial12B, Text = _device.Name, Name = "lblName"};

            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration) _lblName.Text = _device.DeviceId + " " + _device.Name;

            ResetNameWidth();

            // At Four, both buttons sit at y 86, just below the 85-pixel click zone, and use skin
            // corner images with the icons on top. Elsewhere they are plain icon buttons at y 115.
            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                _btnMove = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "syntheticViewBottomLeft.png"), 0, 86, imgMove);

                _btnDelete = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "syntheticViewBottomRight.png"), 57, 86, imgDelete);

                _lblName.RelativeLocation = new Point(4, 8);
            }
            else
            {
                _btnMove = new ButtonWidget(imgMove, 13, 115);
                _btnDelete = new ButtonWidget(imgDelete, 177, 115);

                _lblName.RelativeLocation = new Point(8, 11);
            }

            // These handlers only react in configuration mode while the device list is contracted.
            // Dispose removes them.
            _btnMove.MouseDown += BtnMoveMouseDown;
            _btnDelete.MouseDown += BtnDeleteMouseDown;

            // The type checks run in order and the first match wins. An action matching none of
            // the three descriptor types gets no widget.
            for (int i = 0; i < _device.Descriptor.Actions.Count; i++)
            {
                if (_device.Descriptor.Actions[i] is PulseActionDescriptor)
                {
                    // Each button carries the device id so that its action targets this device.
                    var btnWidget = new ImpulsionButtonWidget(_device.Descriptor.Actions[i] as PulseActionDescriptor) { DeviceID = _device.DeviceId };
                    Controls.Add(btnWidget);
                    Devices.Add(btnWidget);
                }
                else if (_device.Descriptor.Actions[i] is ButtonActionDescriptor)
                {
                    var btnWidget = new DeviceButtonWidget(_device.Descriptor.Actions[i] as ButtonActionDescriptor) { DeviceID = _device.DeviceId };
                    Controls.Add(btnWidget);
                    Devices.Add(btnWidget);
                }
                else if (_device.Descriptor.Actions[i] is SliderActionDescriptor)
                {
                    var sliderWidget = new SliderWidget(_device.Descriptor.Actions[i] as SliderActionDescriptor) { DeviceID = _device.DeviceId };
                    // Sliders, state widgets and value widgets follow device state through
                    // StateChanged. Dispose unsubscribes every control that implements
                    // IIndicatorListener.
                    _device.StateChanged += sliderWidget.StateChangedHandler;
                    Controls.Add(sliderWidget);
                    Devices.Add(sliderWidget);
                }
            }

            for (int i = 0; i < _device.Descriptor.Indicators.Count; i++)
            {
                if (_device.Descriptor.Indicators[i] is StateIndicatorDescriptor)
                {
                    // State and value widgets start from the indicator's DefaultValue until the
                    // first StateChanged arrives.
                    StateWidget stateWidget = new StateWidget(_device.Descriptor.Indicators[i] as StateIndicatorDescriptor, _device.Descriptor.Indicators[i].DefaultValue);
                    _device.StateChanged += stateWidget.StateChangedHandler;
                    stateWidget.UseDescriptorInBoundCalcul = true;
                    Controls.Add(stateWidget);
                    Devices.Add(stateWidget);
                }
                else if (_device.Descriptor.Indicators[i] is ValueIndicatorDescriptor)
                {
                    ValueWidget valueWidget = new ValueWidget(_device.Descriptor.Indicators[i] as ValueIndicatorDescriptor, _device.Descriptor.Indicators[i].DefaultValue);
                    _device.StateChanged += valueWidget.StateChangedHandler;
                    Controls.Add(valueWidget);
                    Devices.Add(valueWidget);
                }
            }

            for (int i = 0; i < _device.Descriptor.Labels.Count; i++)
            {
                LabelDescriptor l = _device.Descriptor.Labels[i];
                LabelWidget labelWidget = new LabelWidget(l) { LabelLayout = LabelLayout.Clip, UseDescriptorInBoundCalcul = true };
                Controls.Add(labelWidget);
                Devices.Add(labelWidget);
            }

            for (int i = 0; i < _device.Descriptor.Images.Count; i++)
            {
                var imageWidget = new DeviceImageWidget(_device.Descriptor.Images[i]);
                Controls.Add(imageWidget);
                Devices.Add(imageWidget);
            }

            // Subscribed after the child widgets, so it is added to StateChanged after their
            // handlers.
            _device.StateChanged += DeviceStateChanged;
        }

        /// <summary>
        /// Scans Iconsheader for the first entry whose DpName and Value both match the changed
        /// indicator and shows its icon in the desktop header. The icon key is the id padded to
        /// three digits plus category and type names, so id 7 with category Light and type Switch
        /// gives "007LightSwitch". With no match, the key's icon is removed and the method returns
        /// without calling Refresh.
        /// </summary>
        protected virtual void DeviceStateChanged(object sender, StateChangedEventArgs e)
        {
            bool iconShown = false;
            for (int i = 0; i < _device.Descriptor.Iconsheader.Count; i++)
            {
                if (e.IndicatorName == _device.Descriptor.Iconsheader[i].DpName && e.CurrentValue == _device.Descriptor.Iconsheader[i].Value)
                {
                    iconShown = true;
                    KeyTouchApplication.Desktop.Header.ChangeIcon(DeviceID.ToString("D3") + _device.Descriptor.CategoryName + _device.Descriptor.TypeName, KeyTouchApplication.IconsContractedDirectory + _device.Descriptor.Iconsheader[i].Icon);
                    break;
                }
            }
            if (!iconShown)
            {
                KeyTouchApplication.Desktop.Header.RemoveIcon(DeviceID.ToString("D3") + _device.Descriptor.CategoryName + _device.Descriptor.TypeName);
                return;
            }
            Refresh();
        }

        #endregion

        #region \t  Public fields

        /// <summary>
        /// Raised by the delete button's mouse-down handler, only in configuration mode while the
        /// device list is contracted.
        /// </summary>
        public event EventHandler DeleteButtonPressed;

        /// <summary>
        /// Raised by the move button's mouse-down handler under the same conditions, after the
        /// runtime contracted buffer has been made to exist.
        /// </summary>
        public event EventHandler MoveButtonPressed;

        #endregion

        #region \t  Public properties

        public Device Device
        {
            get { return _device; }
        }

        /// <summary>
        /// Positions are 1-based and pages are 0-based. With 6 devices per page, position 6 gives 5
        /// / 6 = 0 and position 7 gives 6 / 6 = 1.
        /// </summary>
        public int PageIndex
        {
            get { return (DevicePosition - 1) / KeyTouchApplication.UserSettings.DevicesPerPage; }
        }

        public string DeviceName
        {
            get { return _device.Name; }
            // Does nothing when the name is unchanged. Otherwise it updates the label for the
            // current mode (only configuration mode re-applies the label width) and stores the
            // name through the device.
            set
            {
                if (_device.Name != value)
                {
                    if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                    {
                        _lblName.Text = _device.DeviceId + " " + value;
                        ResetNameWidth();
                    }
                    else
                    {
                        _lblName.Text = value;
                    }
                    _device.SaveDeviceName(value);
                }
            }
        }

        public int DeviceID
        {
            get { return _device.DeviceId; }
        }

        public string DeviceDescription
        {
            get { return _device.Description; }
            set { }
        }

        /// <summary>
        /// Always measures the default contracted skin, whatever background the device descriptor
        /// names.
        /// </summary>
        public static Size DeviceSize
        {
            get { return ResourceManager.GetAlphaImageSize(KeyTouchApplication.SkinsDirectory + "containerQA_H1.png"); }
        }

        public string DeviceImage
        {
            get { return _device.Image; }
            // Re-resolves the image folder and name, makes the image widget re-read its
            // descriptor, and then stores the new name on the device. An unchanged name does
            // nothing.
            set
            {
                if (_device.Image != value)
                {
                    UpdateImageDescriptor(value);

                    _image.RaiseDescriptorChange();
                    _device.SaveDeviceImage(value);
                }
            }
        }

        public int DevicePosition
        {
            get { return _device.DevicePosition; }
            // Only a different value is stored. PageIndex and CompareTo both read this position
            // back through the getter.
            set
            {
                if (_device.DevicePosition != value)
                {
                    _device.SaveDevicePosition(value);
                }
            }
        }

        public List<ParameterDescriptor> DeviceParameters
        {
            get { return _device.Descriptor.Parameters; }
        }

        public Dictionary<string, string> DeviceParametersValue
        {
            get { return _device.ParametersValues; }
            set { _device.ParametersValues = value; }
        }

        public bool DeviceWakeUp
        {
            get { return _device.WakeUp; }
            set { _device.WakeUp = value; }
        }

        public List<TrivialDescriptor> DeviceTrivialCommands
        {
            get { return _device.Descriptor.TrivialCommands; }
        }

        public Dictionary<string, string> DeviceIndicatorValues
        {
            get { return _device.IndicatorsValues; }
        }

        /// <summary>
        /// Holds both the contracted and the expanded bounds; RelativeLeft and RelativeTop read
        /// whichever matches IsExpanded.
        /// </summary>
        public override BaseDescriptor ExpandableDescriptor
        {
            get { return _descriptor; }
        }

        public int OriginLeft { get; set; }

        public override int RelativeLeft
        {
            get
            {
                if (IsExpanded)
                {
                    return ExpandableDescriptor.GraphExpandX;
                }
                return ExpandableDescriptor.GraphContractX;
            }
            // Only the contracted X can be moved. While expanded the assignment is ignored, so the
            // centred expanded position is kept.
            set
            {
                if (!IsExpanded) ExpandableDescriptor.GraphContractX = value;
            }
        }

        public override int RelativeTop
        {
            get
            {
                if (IsExpanded)
                {
                    return ExpandableDescriptor.GraphExpandY;
                }
                return ExpandableDescriptor.GraphContractY;
            }
            // As with RelativeLeft, only the contracted Y is written, and only while the tile is
            // contracted.
            set
            {
                if (!IsExpanded) ExpandableDescriptor.GraphContractY = value;
            }
        }

        #endregion

        #region \t  Public methods

        /// <summary>
        /// Picks the subclass from the descriptor's TypeName. For example, "Heat" gives a
        /// HeatDeviceWidget, and any name not listed, including "Empty", gives a plain
        /// DeviceWidget.
        /// </summary>
        public static DeviceWidget Create(Device device, int left, int top)
        {
            switch (device.Descriptor.TypeName)
            {
                case "DateTime":
                    return new DateTimeDeviceWidget(device, left, top);
                case "Forcing":
                    return new ForcingDeviceWidget(device, left, top);
                case "Heat":
                    return new HeatDeviceWidget(device, left, top);
                case "HeatAndAC":
                    return new HeatAndACDeviceWidget(device, left, top);
            }
            return new DeviceWidget(device, left, top);
        }

        #endregion

        #region \t  Members

        /// <summary>
        /// Cached contracted runtime picture of the tile over the desktop background, cropped to
        /// the contracted size. Null means RefreshBufferContractedRuntime must rebuild it.
        /// </summary>
        protected Bitmap _bufferedBitmapContracted;
        /// <summary>
        /// Cached contracted picture in configuration mode, built over a blank screen bitmap. Null
        /// means it must be rebuilt.
        /// </summary>
        protected Bitmap _bufferedBitmapContractedConfiguration;
        protected readonly Device _device;
        protected Color _clearColor;
        /// <summary>
        /// Relative to the tile's origin. The mouse handlers offset it by AbsoluteBounds and use
        /// the full absolute width.
        /// </summary>
        protected Rectangle _clickZone;
        protected ButtonWidget _btnDelete;
        protected ButtonWidget _btnMove;
        protected LabelWidget _lblName;
        protected DeviceImageWidget _image;
        /// <summary>
        /// Built from _backgroundDescriptor and drawn first in Draw, underneath every other part.
        /// </summary>
        protected DeviceImageWidget en;
        protected DeviceImageWidget _editImage;
        protected ImageDescriptor _imgDescriptor;
        protected ImageDescriptor _editImgDescriptor;
        protected ImageDescriptor _backgroundDescriptor;
        protected BaseDescriptor _descriptor;
        /// <summary>
        /// Children that Draw and the buffer builders paint: descriptor-driven widgets followed by
        /// the name label.
        /// </summary>
        protected WidgetCollection<Widget> Devices;
        /// <summary>
        /// Guards creation and disposal of both buffers. Monitor locks are re-entrant, so the
        /// nested lock calls in the invalidate methods take it again on the same thread.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Serialises the two-argument configuration buffer build.
        /// </summary>
        private readonly object _lockAm = new object();

        #endregion

        #region \t  Private methods

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot cause a null call.
        /// </summary>
        private void OnDeleteButtonPressed()
        {
            EventHandler handler = DeleteButtonPressed;
            if (handler != null) handler(this, new EventArgs());
        }

        private void OnMoveButtonPressed()
        {
            EventHandler handler = MoveButtonPressed;
            if (handler != null) handler(this, new EventArgs());
        }

        /// <summary>
        /// Marking the event used stops OnMouseDown from passing it to later controls and from
        /// treating it as a tile press.
        /// </summary>
        private void BtnDeleteMouseDown(object sender, CustomMouseEventArgs e)
        {
            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration && !KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
            {
                OnDeleteButtonPressed();
                e.IsUsed = true;
                KeyTouchApplication.Desktop.RegisterConsumer(_btnDelete);
            }
        }

        /// <summary>
        /// Builds the runtime contracted buffer first if it is missing, so it exists when
        /// MoveButtonPressed handlers run.
        /// </summary>
        private void BtnMoveMouseDown(object sender, CustomMouseEventArgs e)
        {
            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration && !KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
            {
                if (_bufferedBitmapContracted == null) RefreshBuffers(true, false);
                OnMoveButtonPressed();
                e.IsUsed = true;
                KeyTouchApplication.Desktop.RegisterConsumer(_btnMove);
            }
        }

        /// <summary>
        /// Hides or shows every drawn child except the name label.
        /// </summary>
        protected virtual void ChangeWidgetsVisibility(bool isVisible)
        {
            foreach (Widget widget in Devices)
            {
                if (widget.Name != "lblName") widget.Visible = isVisible;
            }
        }

        /// <summary>
        /// In runtime, a device whose TypeLabel is "Type.Empty" ignores presses. While the list is
        /// contracted and the tile is visible, a press in the click zone expands this device;
        /// AddDeviceWidget never expands this way. Any other press is passed to the controls in
        /// order until one uses it. If the list is expanded or the tile is hidden, presses go
        /// straight to the controls.
        /// </summary>
        protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
        {
            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Runtime && _device.Descriptor.TypeLabel == "Type.Empty")
                return;

            if (!_isDisposed && !KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded && Visible)
            {
                // For example, with AbsoluteBounds at (100, 50) and width 226 at Four, the zone
                // covers x 100 to 325 and y 50 to 134.
                var realClickZone = new Rectangle(AbsoluteBounds.X + _clickZone.X, AbsoluteBounds.Y + _clickZone.Y, AbsoluteBounds.Width, _clickZone.Height);
                if (realClickZone.Contains(e.X, e.Y) && !(this is AddDeviceWidget))
                {
                    e.IsUsed = true;
                    KeyTouchApplication.Desktop.RegisterConsumer(this);
                    KeyTouchApplication.Desktop.DevicesListWidget.ShowExpandedDevice(this);
                }
                else if (Controls.Count > 0)
                {
                    // Discards the runtime buffer before the children react, so their new look is
                    // drawn into the buffer at the next refresh.
                    if (KeyTouchApplication.ApplicationMode == ApplicationMode.Runtime)
                        InvalidateBuffers(true, false);

                    foreach (Widget widget in Controls)
                    {
                        widget.RaiseOnMouseDown(e);
                        if (e.IsUsed)
                            break;
                    }

                    if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                        RefreshBuffers(false, false);
                }
            }
            else if (!_isDisposed)
            {
                if (Controls.Count > 0)
                {
                    // While expanded or hidden, the runtime buffer is always discarded before
                    // forwarding, because the pressed child may change the contracted look.
                    InvalidateBuffers(true, false);

                    foreach (Widget widget in Controls)
                    {
                        widget.RaiseOnMouseDown(e);
                        if (e.IsUsed)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors OnMouseDown. A release inside the click zone is consumed and ends the consumer
        /// registration made on press; any other release is passed to the controls until one uses
        /// it.
        /// </summary>
        protected override void OnMouseUp(object sender, CustomMouseEventArgs e)
        {
            if (!_isDisposed && !KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
            {
                var realClickZone = new Rectangle(AbsoluteBounds.X + _clickZone.X, AbsoluteBounds.Y + _clickZone.Y, AbsoluteBounds.Width, _clickZone.Height);
                if (realClickZone.Contains(e.X, e.Y) && !(this is AddDeviceWidget))
                {
                    e.IsUsed = true;
                    KeyTouchApplication.Desktop.UnregisterConsumer();
                }
                else if (Controls.Count > 0)
                {
                    foreach (Widget widget in Controls)
                    {
                        widget.RaiseOnMouseUp(e);
                        if (e.IsUsed)
                            break;
                    }
                }
            }
            else if (!_isDisposed)
            {
                if (Controls.Count > 0)
                {
                    foreach (Widget widget in Controls)
                    {
                        widget.RaiseOnMouseUp(e);
                        if (e.IsUsed)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// When the tile gets a parent, it subscribes to the parent's mouse events and raises the
        /// bound-changed notification so its bounds follow the new parent.
        /// </summary>
        protected override void ConsumeParentChanged(object sender, EventArgs e)
        {
            if (Parent != null)
            {
                Parent.MouseDown += Parent_MouseDown;
                Parent.MouseUp += Parent_MouseUp;
                Parent.MouseMove += Parent_MouseMove;
                OnBoundChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Leaves equal margins on both sides of the label. At Eight the label sits at x 8, so a
        /// contracted width of 226 gives 226 - 16 = 210. At Four it sits at x 4, so the width is
        /// 226 - 8 = 218.
        /// </summary>
        private void ResetNameWidth()
        {
            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                _lblName.Width = ExpandableDescriptor.GraphContractWidth - 16;
            else
                _lblName.Width = ExpandableDescriptor.GraphContractWidth - 8;
        }

        #endregion

        #region \t  Public methods

        /// <summary>
        /// Shows "id name" in configuration mode and re-applies the label width; in other modes
        /// only the name is shown.
        /// </summary>
        public void RefreshDeviceName()
        {
            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
            {
                _lblName.Text = DeviceID + " " + DeviceName;
                ResetNameWidth();
            }
            else
            {
                _lblName.Text = DeviceName;
            }
        }

        /// <summary>
        /// With pLock set, this behaves like the two-argument overload. Without it, the
        /// configuration buffer is built through the overload that takes Runtime as the mode to
        /// restore. At the end, a mode still set to Configuration is switched to Runtime.
        /// </summary>
        public virtual void RefreshBuffers(bool pRefreshContractedRuntime, bool pRefreshContractedConfiguration, bool pLock)
        {
            if (pLock)
            {
                lock (_lock)
                {

                    if (pRefreshContractedRuntime)
                    {
                        // In configuration mode the device is also handed to
                        // KeyTouchApplication.AddDeviceToRefresh before its runtime buffer is
                        // rebuilt.
                        if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                            KeyTouchApplication.AddDeviceToRefresh(this);
                        RefreshBufferContractedRuntime();
                    }
                    if (pRefreshContractedConfiguration)
                    {
                        RefreshBufferContractedConfiguration();
                    }
                }
            }
            else
            {
                if (pRefreshContractedRuntime)
                {
                    if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                        KeyTouchApplication.AddDeviceToRefresh(this);
                    RefreshBufferContractedRuntime();
                }
                if (pRefreshContractedConfiguration)
                {
                    RefreshBufferContractedConfiguration(ApplicationMode.Runtime);
                }

                if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                    KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
            }
        }

        /// <summary>
        /// Rebuilds whichever buffers are requested and currently missing, under _lock; buffers
        /// already cached are kept. Passing false for both only takes the lock.
        /// </summary>
        public virtual void RefreshBuffers(bool pRefreshContractedRuntime, bool pRefreshContractedConfiguration)
        {
            lock (_lock)
            {
                if (pRefreshContractedRuntime)
                {
                    if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                        KeyTouchApplication.AddDeviceToRefresh(this);
                    RefreshBufferContractedRuntime();
                }
                if (pRefreshContractedConfiguration)
                {
                    RefreshBufferContractedConfiguration();
                }
            }
        }

        /// <summary>
        /// Builds the runtime buffer if missing without drawing it anywhere.
        /// </summary>
        private void RefreshBufferContractedRuntime()
        {
            RefreshBufferContractedRuntime(null, false);
        }

        /// <summary>
        /// Builds the runtime buffer if missing, then copies it onto the given graphics at the
        /// contracted bounds.
        /// </summary>
        public virtual void RefreshBufferContractedRuntime(Graphics pDestinationGraphic)
        {
            RefreshBufferContractedRuntime(pDestinationGraphic, true);
        }

        /// <summary>
        /// Same as the two-argument build, optionally under _lock.
        /// </summary>
        public virtual void RefreshBufferContractedRuntime(Graphics pScreenGraphic, bool pDrawOnScreen, bool pLock)
        {
            if (pLock)
            {
                lock (_lock)
                {
                    RefreshBufferContractedRuntime(pScreenGraphic, pDrawOnScreen);
                }
            }
            else
            {
                RefreshBufferContractedRuntime(pScreenGraphic, pDrawOnScreen);
            }
        }

        /// <summary>
        /// A descriptor of TypeName "Empty" is never buffered. When no buffer is cached, Draw
        /// renders the contracted runtime look, which skips labels, values and states. That drawing
        /// is pasted onto a copy of the desktop background, the text widgets and the device image
        /// are painted over it, and the tile rectangle is cropped back out. The result already
        /// contains the background, so it can be copied to the screen directly.
        /// </summary>
        protected virtual void RefreshBufferContractedRuntime(Graphics pScreenGraphic, bool pDrawOnScreen)
        {
            if (_device.Descriptor.TypeName == "Empty")
                return;
            Rectangle initialScreenClip = Rectangle.Empty;
            if (pScreenGraphic != null)
            {
                // Saves the caller's clip. In portrait, drawing is limited to the desktop's middle
                // area, and the saved clip is restored at the end.
                initialScreenClip = Rectangle.Round(pScreenGraphic.ClipBounds);

                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                    pScreenGraphic.Clip = new Region(KeyTouchApplication.Desktop.MiddleBounds);
            }

            // A tile with no size takes its contracted bounds. If they give no size either, the
            // contracted bound width and height are copied directly.
            if (Width == 0 || Height == 0)
            {
                RaiseModeChange(false);
            }
            if (Width == 0 || Height == 0)
            {
                Width = _contractedAbsoluteBound.Width;
                Height = _contractedAbsoluteBound.Height;
            }

            if (_bufferedBitmapContracted == null)
            {
                KeyTouchApplication.LogWithTimeDebug("Device " + DeviceID + ": refreshing buffer (contracted)...");

                // The global RefreshingBuffer flag and the saved list, descriptor and mode values
                // bracket this build. Draw sees a contracted list, a tile shown only in contracted
                // mode and Runtime, and each value is put back afterwards.
                KeyTouchApplication.RefreshingBuffer = true;

                var initialDevicesListExpanded = KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded;
                var initialDeviceShowOnExpandedMode = _descriptor.ShowOnExpandedMode;
                var initialDeviceShowOnContractedMode = _descriptor.ShowOnContractedMode;

                var initialDeviceExpanded = IsExpanded;
                var initialAppMode = KeyTouchApplication.ApplicationMode;

                KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded = false;
                _descriptor.ShowOnExpandedMode = false;
                _descriptor.ShowOnContractedMode = true;

                KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
                _bufferedBitmapContracted = new Bitmap(Width, Height, PixelFormat.Format32bppRgb);
                // The canvas extends from the origin to the tile's far corner, so widgets drawing
                // at absolute coordinates land on it. For bounds (100, 50, 226, 120) it is 326 by
                // 170, and the tile is copied out from (100, 50).
                using (var bufferedIconContracted = new Bitmap(AbsoluteBounds.X + Width, AbsoluteBounds.Y + Height, PixelFormat.Format32bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(bufferedIconContracted))
                    {
                        if (this is DateTimeDeviceWidget) (this as DateTimeDeviceWidget).DrawLabelWidget = false;
                        Draw(g);
                        if (this is DateTimeDeviceWidget) (this as DateTimeDeviceWidget).DrawLabelWidget = true;
                    }

                    using (Graphics g1 = Graphics.FromImage(_bufferedBitmapContracted))
                        g1.DrawImage(bufferedIconContracted, new Rectangle(0, 0, Width, Height), new Rectangle(AbsoluteBounds.X, AbsoluteBounds.Y, Width, Height), GraphicsUnit.Pixel);
                }

                // Fixes the screen size for the orientation and resolution; the desktop background
                // copy below depends on it.
                SetCurrentWidthAndHeight();

                Bitmap desktopBackground;
                var dw = KeyTouchApplication.UserSettings.CurrentWidth;
                var dh = KeyTouchApplication.UserSettings.CurrentHeight;
                var bw = KeyTouchApplication.Desktop.Background.Width;
                var bh = KeyTouchApplication.Desktop.Background.Height;
                // When the screen and background sizes differ, a new bitmap takes the larger of
                // each dimension. For example, a screen 800 wide and a background 480 wide give
                // 800, and the background is drawn at its top-left. Otherwise the background is
                // cloned.
                if (dw != bw || dh != bh)
                {
                    var mw = dw > bw ? dw : bw;
                    var mh = dh > bh ? dh : bh;
                    desktopBackground =
                        new Bitmap(mw, mh, PixelFormat.Format32bppRgb);
                    using (Graphics bg = Graphics.FromImage(desktopBackground))
                        bg.DrawImage(KeyTouchApplication.Desktop.Background, 0, 0);
                }
                else
                {
                    desktopBackground = (Bitmap)KeyTouchApplication.Desktop.Background.Clone();
                }

                Graphics G2 = Graphics.FromImage(_bufferedBitmapContracted);
                Graphics G;

                try
                {
                    // Graphics.FromImage throws for indexed pixel formats, which a clone keeps.
                    // The fallback recreates the background with new Bitmap(Image), which gives a
                    // 32-bit ARGB bitmap that can be drawn on.
                    G = Graphics.FromImage(desktopBackground);
                }
                catch (Exception)
                {
                    desktopBackground.Dispose();
                    desktopBackground = null;
                    using (Bitmap background = (Bitmap)KeyTouchApplication.Desktop.Background.Clone()) desktopBackground = new System.Drawing.Bitmap(background);
                    G = Graphics.FromImage(desktopBackground);
                }

                // Pastes the tile over the background at its absolute position, so the later text
                // and image overlays are drawn in screen coordinates.
                G.DrawImage(_bufferedBitmapContracted, new Rectangle(AbsoluteBounds.X, AbsoluteBounds.Y, Width, Height),
                                    new Rectangle(0, 0, _contractedAbsoluteBound.Width, _contractedAbsoluteBound.Height), GraphicsUnit.Pixel);

                if (this is DateTimeDeviceWidget)
                {
                    var dateTime = this as DateTimeDeviceWidget;
                    if (dateTime.CanDraw) dateTime.EndDraw(G);
                }
                else
                {
                    // Labels, values and states are drawn here on top of the pasted tile because
                    // the contracted runtime Draw leaves them out.
                    foreach (Widget widget in Devices)
                    {
                        if (KeyTouchApplication.ApplicationMode != ApplicationMode.Configuration)
                        {
                            if (widget is LabelWidget)
                            {
                                var lblWidget = widget as LabelWidget;
                                // At Four, a "%" label whose colour is not white is left out of
                                // the contracted picture.
                                if (!(KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four && lblWidget.Text.Equals("%") && lblWidget.ForeColor.ToArgb() != Color.White.ToArgb()))
                                {
                                    if (lblWidget.CanDraw)
                                        lblWidget.DrawText(G);
                                }
                            }
                            if (widget is ValueWidget)
                            {
                                var valWidget = widget as ValueWidget;
                                if (valWidget.CanDraw) valWidget.Draw(G);
                            }
                            if (widget is StateWidget)
                            {
                                var sttWidget = widget as StateWidget;
                                if (sttWidget.CanDraw) sttWidget.Draw(G);
                            }
                        }
                        else
                        {
                            _lblName.Draw(G);
                        }
                    }
                }

                // At Eight the device image is drawn whenever ShowImageContracted is set. At other
                // resolutions a DateTimeDeviceWidget never gets it.
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && _device.Descriptor.ShowImageContracted)
                {
                    _image.DrawInternal(G);
                }
                else if (!(this is DateTimeDeviceWidget) && _device.Descriptor.ShowImageContracted)
                {
                    _image.DrawInternal(G);
                }

                G2.Dispose();
                G.Dispose();

                // Crops the tile's rectangle out of the composite at its contracted size and
                // replaces the buffer with that crop.
                using (var croppedBitmap = new Bitmap(_contractedAbsoluteBound.Width, _contractedAbsoluteBound.Height))
                {
                    using (Graphics croppedGraphics = Graphics.FromImage(croppedBitmap))
                        croppedGraphics.DrawImage(desktopBackground, new Rectangle(0, 0, _contractedAbsoluteBound.Width, _contractedAbsoluteBound.Height),
                            new Rectangle(AbsoluteBounds.X, AbsoluteBounds.Y, _contractedAbsoluteBound.Width, _contractedAbsoluteBound.Height), GraphicsUnit.Pixel);

                    _bufferedBitmapContracted.Dispose();
                    _bufferedBitmapContracted = (Bitmap)croppedBitmap.Clone();
                }

                if (desktopBackground != null)
                {
                    desktopBackground.Dispose();
                    desktopBackground = null;
                }

                // Restores the global and descriptor state saved before drawing; IsExpanded was
                // not changed by this build.
                KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded = initialDevicesListExpanded;
                _descriptor.ShowOnExpandedMode = initialDeviceShowOnExpandedMode;
                _descriptor.ShowOnContractedMode = initialDeviceShowOnContractedMode;

                KeyTouchApplication.ApplicationMode = initialAppMode;

                KeyTouchApplication.RefreshingBuffer = false;
            }

            // Copies the cached picture to the screen at the contracted bounds, whether it was
            // just rebuilt or already cached.
            if (pScreenGraphic != null && pDrawOnScreen)
            {
                KeyTouchApplication.LogWithTimeDebug("Draw buffer " + DeviceID + " on screen");
                pScreenGraphic.DrawImage(_bufferedBitmapContracted, new Rectangle(_contractedAbsoluteBound.X, _contractedAbsoluteBound.Y, _contractedAbsoluteBound.Width, _contractedAbsoluteBound.Height),
                                new Rectangle(0, 0, _contractedAbsoluteBound.Width, _contractedAbsoluteBound.Height), GraphicsUnit.Pixel);
            }

            if (pScreenGraphic != null && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                pScreenGraphic.Clip = new Region(initialScreenClip);
        }

        /// <summary>
        /// Builds the configuration buffer if missing without drawing it anywhere.
        /// </summary>
        private void RefreshBufferContractedConfiguration()
        {
            RefreshBufferContractedConfiguration(null, false);
        }

        /// <summary>
        /// Builds the configuration buffer if missing, restoring ApplicationMode to am rather than
        /// to the mode found on entry.
        /// </summary>
        private void RefreshBufferContractedConfiguration(ApplicationMode am)
        {
            RefreshBufferContractedConfiguration(null, false, am);
        }

        /// <summary>
        /// Builds the configuration buffer if missing, then copies it onto the given graphics.
        /// </summary>
        public virtual void RefreshBufferContractedConfiguration(Graphics pDestinationGraphic)
        {
            RefreshBufferContractedConfiguration(pDestinationGraphic, true);
        }

        /// <summary>
        /// Same as the two-argument configuration build, optionally under _lock as well as _lockAm.
        /// </summary>
        public virtual void RefreshBufferContractedConfiguration(Graphics pScreenGraphic, bool pDrawOnScreen, bool pLock)
        {
            if (pLock)
            {
                lock (_lock)
                {
                    RefreshBufferContractedConfiguration(pScreenGraphic, pDrawOnScreen);
                }
            }
            else
            {
                RefreshBufferContractedConfiguration(pScreenGraphic, pDrawOnScreen);
            }
        }

        /// <summary>
        /// Builds the contracted configuration picture when none is cached. It forces Configuration
        /// mode and a contracted layout through RaiseModeChange(false), so the edit icon, move and
        /// delete buttons are drawn. The picture is composed on a blank screen-sized bitmap rather
        /// than the desktop background, then cropped. The expanded state is put back afterwards
        /// through RaiseModeChange.
        /// </summary>
        protected virtual void RefreshBufferContractedConfiguration(Graphics pScreenGraphic, bool pDrawOnScreen)
        {
            lock (_lockAm)
            {
                Rectangle initialScreenClip = Rectangle.Empty;
                if (pScreenGraphic != null)
                {
                    initialScreenClip = Rectangle.Round(pScreenGraphic.ClipBounds);

                    if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                        pScreenGraphic.Clip = new Region(KeyTouchApplication.Desktop.MiddleBounds);
                }

                if (Width == 0 || Height == 0)
                {
                    RaiseModeChange(false);
                }

                if (_bufferedBitmapContractedConfiguration == null)
                {
                    KeyTouchApplication.LogWithTimeDebug("Device " + DeviceID + ": refreshing buffer - configuration mode (contracted)...");

                    KeyTouchApplication.RefreshingBuffer = true;

                    var initialDevicesListExpanded = KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded;
                    var initialDeviceShowOnExpandedMode = _descriptor.ShowOnExpandedMode;
                    var initialDeviceShowOnContractedMode = _descriptor.ShowOnContractedMode;

                    var initialDeviceExpanded = IsExpanded;
                    var initialAppMode = KeyTouchApplication.ApplicationMode;

                    KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded = false;
                    _descriptor.ShowOnExpandedMode = false;
                    _descriptor.ShowOnContractedMode = true;

                    KeyTouchApplication.ApplicationMode = ApplicationMode.Configuration;
                    RaiseModeChange(false);

                    // The first pass draws the tile as Draw renders it in configuration mode:
                    // background, device image, edit icon and the two buttons.
                    _bufferedBitmapContractedConfiguration = new Bitmap(Width, Height, PixelFormat.Format32bppRgb);
                    using (var bufferedIconContracted = new Bitmap(AbsoluteBounds.X + Width, AbsoluteBounds.Y + Height, PixelFormat.Format32bppRgb))
                    {
                        using (Graphics g = Graphics.FromImage(bufferedIconContracted))
                        {
                            if (this is DateTimeDeviceWidget) (this as DateTimeDeviceWidget).DrawLabelWidget = false;
                            Draw(g);
                            if (this is DateTimeDeviceWidget) (this as DateTimeDeviceWidget).DrawLabelWidget = true;
                        }

                        using (Graphics g1 = Graphics.FromImage(_bufferedBitmapContractedConfiguration))
                            g1.DrawImage(bufferedIconContracted, new Rectangle(0, 0, Width, Height), new Rectangle(AbsoluteBounds.X, AbsoluteBounds.Y, Width, Height), GraphicsUnit.Pixel);
                    }

                    SetCurrentWidthAndHeight();

                    // The blank bitmap is screen-sized, for example 800 by 480 in landscape at
                    // Eight, so the tile can be placed at its absolute position before cropping.
                    using (
                                var screenBitmap = new Bitmap(KeyTouchApplication.UserSettings.CurrentWidth, KeyTouchApplication.UserSettings.CurrentHeight))
                    {
                        using (Graphics g1 = Graphics.FromImage(_bufferedBitmapContractedConfiguration))
                        using (Graphics g2 = Graphics.FromImage(screenBitmap))
                        {
                            g2.DrawImage(_bufferedBitmapContractedConfiguration,
                                new Rectangle(AbsoluteBounds.X, AbsoluteBounds.Y, Width, Height),
                                new Rectangle(0, 0, _bufferedBitmapContractedConfiguration.Width, _bufferedBitmapContractedConfiguration.Height), GraphicsUnit.Pixel);

                            // In configuration mode the contracted picture shows the name label
                            // with the id prefix instead of indicator values. A
                            // DateTimeDeviceWidget draws its own ending instead.
                            if (this is DateTimeDeviceWidget)
                            {
                                var dateTime = this as DateTimeDeviceWidget;
                                if (dateTime.CanDraw) dateTime.EndDraw(g2);
                            }
                            else _lblName.Draw(g2);

                            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && _device.Descriptor.ShowImageContracted)
                            {
                                // Skips the device image when both the category and the type
                                // labels are the empty placeholders.
                                if (Device.Descriptor.CategoryLabel != "Category.Empty" || Device.Descriptor.TypeLabel != "Type.Empty")
                                    _image.DrawInternal(g2);
                            }
                            else if (!(this is DateTimeDeviceWidget) && _device.Descriptor.ShowImageContracted)
                            {
                                if (Device.Descriptor.CategoryLabel != "Category.Empty" || Device.Descriptor.TypeLabel != "Type.Empty")
                                    _image.DrawInternal(g2);
                            }
                        }

                        // The crop has the buffer's size and is taken from the tile's absolute
                        // position, giving a picture without the rest of the screen.
                        using (var croppedBitmap = new Bitmap(_bufferedBitmapContractedConfiguration.Width, _bufferedBitmapContractedConfiguration.Height))
                        using (
                            Graphics croppedGraphics = Graphics.FromImage(croppedBitmap))
                        {
                            croppedGraphics.DrawImage(screenBitmap, new Rectangle(0, 0, _bufferedBitmapContractedConfiguration.Width, _bufferedBitmapContractedConfiguration.Height),
                                new Rectangle(AbsoluteBounds.X, AbsoluteBounds.Y, _bufferedBitmapContractedConfiguration.Width, _bufferedBitmapContractedConfiguration.Height),
                                GraphicsUnit.Pixel);
                            _bufferedBitmapContractedConfiguration.Dispose();
                            _bufferedBitmapContractedConfiguration = (Bitmap)croppedBitmap.Clone();
                        }
                    }

                    KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded = initialDevicesListExpanded;
                    _descriptor.ShowOnExpandedMode = initialDeviceShowOnExpandedMode;
                    _descriptor.ShowOnContractedMode = initialDeviceShowOnContractedMode;

                    KeyTouchApplication.ApplicationMode = initialAppMode;
                    // Returns the tile to the expanded or contracted state it had before the
                    // build, which also restores the label text for the restored mode.
                    RaiseModeChange(initialDeviceExpanded);

                    KeyTouchApplication.RefreshingBuffer = false;
                }

                // Copies the cached configuration picture to the screen at the contracted bounds,
                // scaled to them if the sizes differ.
                if (pDrawOnScreen && pScreenGraphic != null)
                {
                    pScreenGraphic.DrawImage(_bufferedBitmapContractedConfiguration, new Rectangle(_contractedAbsoluteBound.X, _contractedAbsoluteBound.Y, _contractedAbsoluteBound.Width, _contractedAbsoluteBound.Height),
                                    new Rectangle(0, 0, _bufferedBitmapContractedConfiguration.Width, _bufferedBitmapContractedConfiguration.Height), GraphicsUnit.Pixel);
                }

                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && pScreenGraphic != null)
                    pScreenGraphic.Clip = new Region(initialScreenClip);
            }
        }

        /// <summary>
        /// Follows the same steps as the two-argument build, with these differences: it does not
        /// take _lockAm, ApplicationMode is restored to am, and the device image is drawn even for
        /// empty category and type labels. At the end, a mode still set to Configuration becomes
        /// Runtime.
        /// </summary>
        protected virtual void RefreshBufferContractedConfiguration(Graphics pScreenGraphic, bool pDrawOnScreen, ApplicationMode am)
        {
            Rectangle initialScreenClip = Rectangle.Empty;
            if (pScreenGraphic != null)
            {
                initialScreenClip = Rectangle.Round(pScreenGraphic.ClipBounds);

                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                    pScreenGraphic.Clip = new Region(KeyTouchApplication.Desktop.MiddleBounds);
            }
            if (Width == 0 || Height == 0)
            {
                RaiseModeChange(false);
            }

            if (_bufferedBitmapContractedConfiguration == null)
            {
                KeyTouchApplication.LogWithTimeDebug("Device " + DeviceID + ": refreshing buffer - configuration mode (contracted)...");

                KeyTouchApplication.RefreshingBuffer = true;

                var initialDevicesListExpanded = KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded;
                var initialDeviceShowOnExpandedMode = _descriptor.ShowOnExpandedMode;
                var initialDeviceShowOnContractedMode = _descriptor.ShowOnContractedMode;

                var initialDeviceExpanded = IsExpanded;
                var initialAppMode = am;

                KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded = false;
                _descriptor.ShowOnExpandedMode = false;
                _descriptor.ShowOnContractedMode = true;

                KeyTouchApplication.ApplicationMode = ApplicationMode.Configuration;
                RaiseModeChange(false);

                _bufferedBitmapContractedConfiguration = new Bitmap(Width, Height, PixelFormat.Format32bppRgb);
                using (var bufferedIconContracted = new Bitmap(AbsoluteBounds.X + Width, AbsoluteBounds.Y + Height, PixelFormat.Format32bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(bufferedIconContracted))
                    {
                        if (this is DateTimeDeviceWidget) (this as DateTimeDeviceWidget).DrawLabelWidget = false;
                        Draw(g);
                        if (this is DateTimeDeviceWidget) (this as DateTimeDeviceWidget).DrawLabelWidget = true;
                    }

                    using (Graphics g1 = Graphics.FromImage(_bufferedBitmapContractedConfiguration))
                        g1.DrawImage(bufferedIconContracted, new Rectangle(0, 0, Width, Height), new Rectangle(AbsoluteBounds.X, AbsoluteBounds.Y, Width, Height), GraphicsUnit.Pixel);
                }

                SetCurrentWidthAndHeight();

                using (
                            var screenBitmap = new Bitmap(KeyTouchApplication.UserSettings.CurrentWidth, KeyTouchApplication.UserSettings.CurrentHeight))
                {
                    using (Graphics g1 = Graphics.FromImage(_bufferedBitmapContractedConfiguration))
                    using (Graphics g2 = Graphics.FromImage(screenBitmap))
                    {
                        g2.DrawImage(_bufferedBitmapContractedConfiguration, new Rectangle(AbsoluteBounds.X, AbsoluteBounds.Y, Width, Height),
                                new Rectangle(0, 0, _bufferedBitmapContractedConfiguration.Width, _bufferedBitmapContractedConfiguration.Height), GraphicsUnit.Pixel);


                        if (this is DateTimeDeviceWidget)
                        {
                            var dateTime = this as DateTimeDeviceWidget;
                            if (dateTime.CanDraw) dateTime.EndDraw(g2);

                        }
                        else _lblName.Draw(g2);


                        if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && _device.Descriptor.ShowImageContracted)
                        {
                            _image.DrawInternal(g2);
                        }
                        else if (!(this is DateTimeDeviceWidget) && _device.Descriptor.ShowImageContracted)
                        {
                            _image.DrawInternal(g2);
                        }
                    }

                    using (var croppedBitmap = new Bitmap(_bufferedBitmapContractedConfiguration.Width, _bufferedBitmapContractedConfiguration.Height))
                    using (
                        Graphics croppedGraphics = Graphics.FromImage(croppedBitmap))
                    {
                        croppedGraphics.DrawImage(screenBitmap, new Rectangle(0, 0, _bufferedBitmapContractedConfiguration.Width, _bufferedBitmapContractedConfiguration.Height),
                                new Rectangle(AbsoluteBounds.X, AbsoluteBounds.Y, _bufferedBitmapContractedConfiguration.Width, _bufferedBitmapContractedConfiguration.Height),
                                GraphicsUnit.Pixel);
                        _bufferedBitmapContractedConfiguration.Dispose();
                        _bufferedBitmapContractedConfiguration = (Bitmap)croppedBitmap.Clone();
                    }
                }

                KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded = initialDevicesListExpanded;
                _descriptor.ShowOnExpandedMode = initialDeviceShowOnExpandedMode;
                _descriptor.ShowOnContractedMode = initialDeviceShowOnContractedMode;

                KeyTouchApplication.ApplicationMode = initialAppMode;
                RaiseModeChange(initialDeviceExpanded);
                KeyTouchApplication.RefreshingBuffer = false;
            }

            if (pDrawOnScreen && pScreenGraphic != null)
            {
                pScreenGraphic.DrawImage(_bufferedBitmapContractedConfiguration, new Rectangle(_contractedAbsoluteBound.X, _contractedAbsoluteBound.Y, _contractedAbsoluteBound.Width, _contractedAbsoluteBound.Height),
                                new Rectangle(0, 0, _bufferedBitmapContractedConfiguration.Width, _bufferedBitmapContractedConfiguration.Height), GraphicsUnit.Pixel);
            }

            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && pScreenGraphic != null)
                pScreenGraphic.Clip = new Region(initialScreenClip);

            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
        }

        /// <summary>
        /// Sets the screen size for three orientation and resolution pairs: 480 by 272, 272 by 480
        /// and 800 by 480. Portrait at Eight keeps whatever size is already stored.
        /// </summary>
        private void SetCurrentWidthAndHeight()
        {
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                KeyTouchApplication.UserSettings.CurrentWidth = 480;
                KeyTouchApplication.UserSettings.CurrentHeight = 272;
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                KeyTouchApplication.UserSettings.CurrentWidth = 272;
                KeyTouchApplication.UserSettings.CurrentHeight = 480;
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                KeyTouchApplication.UserSettings.CurrentWidth = 800;
                KeyTouchApplication.UserSettings.CurrentHeight = 480;
            }
        }

        /// <summary>
        /// Paints the background first, then the parts for the current state. Children are drawn
        /// only when their bounds overlap the clip. In the contracted runtime case, labels, values,
        /// states and DateTime tiles are left out because the runtime buffer builder paints them
        /// over the background itself.
        /// </summary>
        public override void Draw(Graphics gx)
        {
            var clipGraph = Rectangle.Round(gx.ClipBounds);

            en.DrawInternal(gx);

            // The device list's expanded flag decides the detail view, not this tile's own
            // IsExpanded.
            if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
            {
                if (_device.Descriptor.ShowImageExpanded)
                {
                    if (Device.Descriptor.CategoryLabel != "Category.Empty" || Device.Descriptor.TypeLabel != "Type.Empty")
                        _image.DrawInternal(gx);
                }

                // For shutter or blind position devices, a ValueWidget showing "---" means the
                // position is unknown. In that case the "State.Close" and "State.Open" labels are
                // skipped.
                if ((Device.Descriptor.CategoryLabel == "Category.Shutter" || Device.Descriptor.CategoryLabel == "Category.Blind") && Device.Descriptor.TypeLabel == "Type.Position")
                {
                    ValueWidget vW = null;
                    foreach (Widget widget in Devices)
                    {
                        if (widget is ValueWidget && ((ValueWidget)widget).CurrentValue == "---")
                        {
                            vW = (ValueWidget)widget;
                            break;
                        }
                    }
                    foreach (Widget widget in Devices)
                    {
                        var lbl = widget as LabelWidget;
                        if (lbl != null && vW != null)
                            if (lbl.TranslationKey == "State.Close" || lbl.TranslationKey == "State.Open")
                                continue;
                        var overlapRect = Rectangle.Intersect(clipGraph, widget.AbsoluteBounds);
                        if (!overlapRect.IsEmpty) widget.DrawInternal(gx);
                    }
                }
                else
                {
                    foreach (Widget widget in Devices)
                    {
                        var overlapRect = Rectangle.Intersect(clipGraph, widget.AbsoluteBounds);
                        if (!overlapRect.IsEmpty) widget.DrawInternal(gx);
                    }
                }
            }
            else
            {
                if (_device.Descriptor.ShowImageContracted)
                {
                    if (Device.Descriptor.CategoryLabel != "Category.Empty" || Device.Descriptor.TypeLabel != "Type.Empty")
                        _image.DrawInternal(gx);
                }
                // A contracted tile in configuration mode shows only its background, image, edit
                // icon and the two buttons; the name label is drawn by the configuration buffer
                // builder.
                if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                {
                    _editImage.DrawInternal(gx);
                    _btnDelete.DrawInternal(gx);
                    _btnMove.DrawInternal(gx);
                }
                else
                {
                    foreach (Widget widget in Devices)
                    {
                        var overlapRect = Rectangle.Intersect(clipGraph, widget.AbsoluteBounds);
                        if (!overlapRect.IsEmpty && !(widget is LabelWidget) && !(widget is ValueWidget) && !(widget is StateWidget) && !(widget is DateTimeDeviceWidget))
                            widget.DrawInternal(gx);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes and clears the requested buffers, so the next RefreshBuffers call or screen
        /// copy rebuilds them.
        /// </summary>
        protected virtual void InvalidateBuffers(bool pInvalidateContractedRuntime, bool pInvalidateContractedConfiguration)
        {
            lock (_lock)
            {
                if (pInvalidateContractedRuntime)
                {
                    InvalidateBufferedContractedDraw();
                }
                if (pInvalidateContractedConfiguration)
                {
                    InvalidateBufferedContractedDrawConfiguration();
                }
            }
        }

        /// <summary>
        /// The two-argument overload already takes _lock, and Monitor locks are re-entrant on the
        /// same thread, so both paths run under the lock.
        /// </summary>
        public virtual void InvalidateBuffers(bool pInvalidateContractedRuntime, bool pInvalidateContractedConfiguration, bool pLock)
        {
            if (pLock)
            {
                lock (_lock)
                {
                    InvalidateBuffers(pInvalidateContractedRuntime, pInvalidateContractedConfiguration);
                }
            }
            else
            {
                InvalidateBuffers(pInvalidateContractedRuntime, pInvalidateContractedConfiguration);
            }
        }

        /// <summary>
        /// A buffer that is already null is left as is; the log line is written either way.
        /// </summary>
        private void InvalidateBufferedContractedDraw()
        {
            lock (_lock)
            {
                KeyTouchApplication.LogWithTimeDebug("Device " + DeviceID + ": buffer invalidate (contracted)");
                if (_bufferedBitmapContracted != null)
                {
                    _bufferedBitmapContracted.Dispose();
                    _bufferedBitmapContracted = null;
                }
            }
        }

        private void InvalidateBufferedContractedDrawConfiguration()
        {
            lock (_lock)
            {
                KeyTouchApplication.LogWithTimeDebug("Device " + DeviceID + ": buffer invalidate - configuration (contracted)");
                if (_bufferedBitmapContractedConfiguration != null)
                {
                    _bufferedBitmapContractedConfiguration.Dispose();
                    _bufferedBitmapContractedConfiguration = null;
                }
            }
        }

        /// <summary>
        /// true switches to the saved expanded bounds and false to the contracted ones. Every
        /// ExpandableWidget child follows. The name label is hidden while expanded and its text is
        /// refreshed for the current mode. The buttons are hidden while expanded, and the
        /// bound-changed notification is raised last.
        /// </summary>
        public override void RaiseModeChange(bool mode)
        {
            if (mode)
            {
                AbsoluteBounds = _expandedAbsoluteBound;
            }
            else
            {
                AbsoluteBounds = _contractedAbsoluteBound;
            }

            IsExpanded = mode;
            foreach (Widget widget in Controls)
            {
                var expandableWidget = widget as ExpandableWidget;
                if (expandableWidget != null)
                    expandableWidget.RaiseModeChange(mode);
            }

            _lblName.Visible = !mode;
            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
            {
                _lblName.Text = _device.DeviceId + " " + _device.Name;
                ResetNameWidth();
            }
            else
            {
                _lblName.Text = _device.Name;
            }

            ChangeMode(mode);

            OnBoundChanged(this, new EventArgs());
        }

        /// <summary>
        /// Orders tiles by device position, so position 3 comes before position 5. When the other
        /// tile is an AddDeviceWidget, this tile comes before it whatever the positions are.
        /// </summary>
        public int CompareTo(DeviceWidget other)
        {
            if (other is AddDeviceWidget) return -1;
            return _device.DevicePosition.CompareTo(other._device.DevicePosition);
        }

        /// <summary>
        /// Frees both buffers and removes every handler this class attached in its constructor and
        /// InitializeWidgets, including the StateChanged handlers of controls that implement
        /// IIndicatorListener, before the base class disposes.
        /// </summary>
        public override void Dispose()
        {
            InvalidateBuffers(true, true);
            KeyTouchApplication.ApplicationModeChanged -= KeyTouchApplicationApplicationModeChanged;
            _device.StateChanged -= DeviceStateChanged;
            _btnMove.MouseDown -= BtnMoveMouseDown;
            _btnDelete.MouseDown -= BtnDeleteMouseDown;

            if (Controls != null)
            {
                foreach (Widget widget in Controls)
                {
                    var iI = widget as IIndicatorListener;
                    if (iI != null) _device.StateChanged -= iI.StateChangedHandler;
                }
            }
            base.Dispose();
        }

        #endregion
    }
}

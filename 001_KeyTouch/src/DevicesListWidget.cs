/*
 * Hosts the device-list screen as a container of views: the device list itself, followed by the
 * add, move, parameters and advanced-parameters views. Most members forward to the inner device
 * list view. This class adds the desktop-wide effects: it switches the footer and header between
 * configuration and runtime layouts, and for some screen configurations it resizes itself and
 * places itself between the header and the footer. The state-changing methods call ManagePosition
 * last, after the inner view and the footer have switched.
 */
using System;
using System.Xml.XPath;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using KeyboardHook;

namespace Braroren.KeyTouch
{
    public class DevicesListWidget : ViewContainerWidget
    {
        #region Members

        /// <summary>
        /// The inner view that most properties and methods forward to; it is created in
        /// InitializeWidgets, so the constructor must have run before any property is read.
        /// </summary>
        private DevicesListViewWidget _devicesListView;
        private AddDeviceViewWidget _addDeviceViewWidget;

        #endregion

        #region Properties

        public bool IsExpanded
        {
            get
            {
                return _devicesListView.IsExpanded;
            }
            set
            {
                _devicesListView.IsExpanded = value;
            }
        }

        /// <summary>
        /// Gets the currently expanded device.
        /// </summary>
        /// <value>The expanded device.</value>
        public DeviceWidget SelectedDevice
        {
            get
            {
                return _devicesListView.SelectedDevice;
            }
        }

        public int FirstDeviceIndex
        {
            get
            {
                return _devicesListView.FirstDeviceIndex;
            }
        }

        public int PageIndex
        {
            get
            {
                return _devicesListView.PageIndex;
            }
        }

        /// <summary>
        /// Compares the container's selected view index with PopupIndexes.AddDevice, so the result
        /// depends on the selected index and not on the view instance.
        /// </summary>
        public bool IsInAddDeviceMode
        {
            get
            {
                return SelectedWidgetIndex == (int)PopupIndexes.AddDevice;
            }
        }

        public AddDeviceViewNavigation AddDeviceViewNavigation
        {
            get
            {
                return _addDeviceViewWidget.CurrentNavigation;
            }
            set
            {
                _addDeviceViewWidget.CurrentNavigation = value;
            }
        }

        public WidgetCollection<DeviceWidget> Devices
        {
            get
            {
                return _devicesListView.Devices;
            }
        }

        public bool IsInAnimation
        {
            get
            {
                return _devicesListView.IsInAnimation;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to build instance
        /// </summary>
        public DevicesListWidget()
        {
            // Bounds are set before the views are built, so the child views can be created against
            // the final area between the navigation arrows.
            AbsoluteBounds = KeyTouchApplication.Desktop.MiddleBoundsWithoutNavigationArrows;
            InitializeWidgets();
        }

        #endregion

        #region Methods

        public override void InitializeWidgets()
        {
            base.InitializeWidgets();

            // Main view to display device list and header
            _devicesListView = new DevicesListViewWidget();
            // The list header starts with the title of the first configured page.
            _devicesListView.Text = KeyTouchApplication.UserSettings.Pages[0].PageTitle;
            AddView(_devicesListView);

            // Add in mode Server (scenarios and pages)
            _addDeviceViewWidget = new AddDeviceViewWidget();
            _addDeviceViewWidget.TranslationKey = "Popup.AddDevice.Title.Categories";
            AddView(_addDeviceViewWidget);

            // Device move right at left or left at right
            MoveDeviceViewWidget mdv = new MoveDeviceViewWidget();
            mdv.TranslationKey = "Move.Device";
            AddView(mdv);

            DeviceParametersWidget deviceParameters = new DeviceParametersWidget();
            deviceParameters.TranslationKey = "Device.Parameters";
            AddView(deviceParameters);

            DeviceAdvancedParametersWidget deviceAdvancedParameters = new DeviceAdvancedParametersWidget();
            deviceAdvancedParameters.TranslationKey = "Device.Advanced.Parameters";
            AddView(deviceAdvancedParameters);
        }

        /// <summary>
        /// Ajout d'un périphérique à la liste
        /// </summary>
        /// <param name="d"></param>
        public void AddNewDevice(Device d)
        {
            _devicesListView.AddNewDevice(d);
        }

        /// <summary>
        /// Reset menu and go at firsts screen
        /// </summary>
        public void Reset()
        {
            _devicesListView.Reset();
        }

        /// <summary>
        /// Set the current menu to Contracted state
        /// </summary>
        public void ShowContracted()
        {
            // The inner view changes state first, and then the footer and header are switched to
            // match the current application mode.
            _devicesListView.ShowContracted();

            // In configuration mode the footer gets the expanded flag (false here, true in
            // ShowExpandedDevice); otherwise the header gets back its runtime title width and the
            // footer returns to its normal view.
            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                KeyTouchApplication.Desktop.Footer.SwitchToConfiguration(false);
            else
            {
                // #1.1.2.0
                KeyTouchApplication.Desktop.Header.TitleWidth = KeyTouchApplication.Desktop.Header.TitleWidthInRuntime;
                KeyTouchApplication.Desktop.Footer.SwitchBackToNormalView();
            }
            // Runs after the footer and header have switched, because the sizes it computes depend
            // on their final positions.
            ManagePosition();
        }


        /// <summary>
        /// Set the current menu to Expanded state
        /// </summary>
        public void ShowExpandedDevice(DeviceWidget deviceWidget)
        {
            _devicesListView.ShowExpandedDevice(deviceWidget);

            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                KeyTouchApplication.Desktop.Footer.SwitchToConfiguration(true);
            else
            {
                // #1.1.2.0
                KeyTouchApplication.Desktop.Header.TitleWidth = KeyTouchApplication.Desktop.Header.TitleWidthInRuntime;
                KeyTouchApplication.Desktop.Footer.SwitchBackToNormalView();
            }
            ManagePosition();
            // Unlike ShowContracted, this forces a repaint of the whole desktop after expanding.
            KeyTouchApplication.Desktop.DesktopInvalidate();
        }

        public void SortDevices()
        {
            _devicesListView.SortDevices();
        }

        public void RemoveDeviceWidget(DeviceWidget deviceWidget)
        {
            _devicesListView.RemoveDeviceWidget(deviceWidget);
        }

        public void ChangeTabsVisibility()
        {
            _devicesListView.ChangeTabsVisibility();
        }

        public void PopulateFromUserSettingsDevices()
        {
            _devicesListView.PopulateFromUserSettingsDevices();
            
            // Raises the bounds-changed notification once the list is filled, so listeners can lay
            // out again for the new devices.
            OnBoundChanged(this, new EventArgs());

            // #1.1.1.0
            foreach (DeviceWidget dw in Devices)
                dw.RaiseModeChange(false);
            ShowCurrentPage();
        }

        public void Clear()
        {
            _devicesListView.Clear();
        }

        public void ChangeTitleFromCurrentTab()
        {
            _devicesListView.ChangeTitleFromCurrentTab();
        }

        public void ShowCurrentPage()
        {
            _devicesListView.ShowCurrentPage();
        }

        public void ManagePosition()
        {
            // Only the Zero and FivePortrait configurations are resized here; any other
            // configuration keeps its current size and position.
            if (StyleSheet.Config == ConfigurationType.Zero || StyleSheet.Config == ConfigurationType.FivePortrait)
            {
                // The header must be positioned first, because its new bottom edge is the top of
                // this widget.
                KeyTouchApplication.Desktop.Header.ManagePosition();

                int headerBottomLocation = KeyTouchApplication.Desktop.Header.RelativeLocation.Y + KeyTouchApplication.Desktop.Header.Height;
                if (StyleSheet.Config == ConfigurationType.FivePortrait)
                {
                    // In FivePortrait the widget fills the gap between the header and the footer.
                    // For example, a footer top at 700 and a header bottom at 100 give a height of
                    // 600, and with two 40-pixel arrow buttons the list gets 520.
                    this.Height = KeyTouchApplication.Desktop.Footer.RelativeTop - headerBottomLocation;
                    _devicesListView.Height = this.Height - KeyTouchApplication.Desktop.BackwardButton.Height - KeyTouchApplication.Desktop.ForwardButton.Height;
                }                               
                else if (StyleSheet.Config == ConfigurationType.Zero)
                {
                    // In Zero the widget runs from the header down to the application's current
                    // height, and the list uses all of it.
                    this.Height = KeyTouchApplication.UserSettings.CurrentHeight - headerBottomLocation;
                    _devicesListView.Height = this.Height;
                }
                // #1.0.62.4
                KeyTouchApplication.Desktop.DevicesListWidget.RelativeLocation = new Point(KeyTouchApplication.Desktop.DevicesListWidget.RelativeLocation.X, headerBottomLocation);
            }
        }

        public override void Dispose()
        {
            // The list and add-device views are disposed here before the base container runs its
            // own disposal.
            _devicesListView.Dispose();
            _addDeviceViewWidget.Dispose();

            base.Dispose();
        }

        #endregion
    }
}

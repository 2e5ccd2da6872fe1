/*
 * Shows the program's device widgets either a page at a time or as one expanded device. It drives
 * navigation from the desktop's next/previous arrows, the footer tabs, application mode changes,
 * wake-up and the end of the screen saver. Every step reads the orientation and resolution pair
 * (landscape Four, portrait Four or landscape Eight) for layout, tab numbering and arrow rules.
 * Three fields hold the shared state: _firstDeviceIndex (start of the shown page),
 * _selectedDeviceIndex (the expanded device) and _isExpanded. Most changes run the same chain:
 * OrganizeWidgets places the contracted widgets, ShowCurrentPage sets which are visible,
 * CheckNavigationArrows enables the arrows, ChangeTitleFromCurrentTab sets the header, and Refresh
 * invalidates the area so Draw repaints.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Devices is kept sorted by DeviceWidgetComparer, and _firstDeviceIndex and
    /// _selectedDeviceIndex are positions in that sorted list, so any add, remove or re-sort must
    /// be followed by OrganizeWidgets and ShowCurrentPage to keep the screen consistent.
    /// </summary>
    public class DevicesListViewWidget : Widget, IFooterListener
    {
        /// <summary>
        /// Values for _animationMode. Empty makes IsInAnimation false and lets Draw take the
        /// expanded or contracted branch; Next and Previous pick which device range Draw repaints
        /// and which loop StartAnimation starts.
        /// </summary>
        private enum Animation
        {
            Empty,
            Next,
            Previous
        }

        #region animation

        public const bool c_SLIDING_ACTIVATED = false;
        private const bool c_LINEAR_ANIMATION = true;

        #endregion



        #region Attributes

        // Hack
        private bool _drawDevice = true;

        #region Constants
        /// <summary>
        /// Space between two widgets
        /// </summary>
        private readonly int WIDGET_SEPARATION = 20;
        /// <summary>
        /// Time of animation in ms
        /// </summary>
        private readonly double ANIMATION_DURATION = 600;

        /// <summary>
        /// Constant use by Sliding animation
        /// </summary>
        private int ANIMATION_TRANSLATION;
        #endregion

        #region perf
        private int frames = 0;
        private DateTime _date = DateTime.MinValue;
        #endregion

        #region attributes 
        /// <summary>
        /// Index of the first device if multiple devices are shown
        /// </summary>
        private int _firstDeviceIndex;
        /// <summary>
        /// Used to make the page sliding
        /// </summary>
        private int _oldFirstDeviceIndex;
        /// <summary>
        /// Index of the expanded device
        /// </summary>
        private int _selectedDeviceIndex = -1;
        /// <summary>
        /// Animation type : next or previous
        /// </summary>
        private Animation _animationMode;
        /// <summary>
        /// Total width of the cumulated deviceWidgets
        /// </summary>
        private int _widgetsWidth;               // Width of all devices together
        /// <summary>
        /// is the animation finished
        /// </summary>
        private bool _isAnimationEnded = true;
        /// <summary>
        /// is a device expanded on screen
        /// </summary>
        private bool _isExpanded;
        /// <summary>
        /// Next / Previous method to use, corresponding to the orientation and the resolution mode
        /// </summary>
        private Action _move;
        /// <summary>
        /// true if the next direction is next, false if it is previous (the direction use to check arrows visibility even if is animation or not)
        /// </summary>
        private bool _directionIsPrevious;

        /// <summary>
        /// Refresh wrapped in an Action, called by the expanded-device branches of NextPageHandler
        /// and PreviousPageHandler; it is assigned in the constructor, so those handlers must not
        /// run before construction ends.
        /// </summary>
        private Action _refresh;

        /// <summary>
        /// Vertical offset passed to DeviceWidget.Create for every widget; InitializeWidgets sets
        /// it. In landscape Four it centres the device, e.g. a 300 high view and a 200 high device
        /// give (300 - 200) / 2 = 50; it is 0 in the other two layouts, and AddNewDevice reuses the
        /// last computed value.
        /// </summary>
        private int _deviceHeight;
        #endregion
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets if a device is expanded
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            // Only the flag changes here; visibility, arrows and the footer are not updated, so
            // code that must really expand or contract should call ShowExpandedDevice or
            // ShowContracted instead.
            set
            {
                _isExpanded = value;
            }
        }

        /// <summary>
        /// Gets or sets if this widget is visible
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            // The base value is stored first because ChangeTabsVisibility reads Visible and does
            // nothing while it is false; every device widget takes the same visibility, which also
            // re-evaluates the arrows.
            set
            {
                base.Visible = value;
                ChangeDeviceWidgetsVisibility(Visible);
                ChangeTabsVisibility();
            }
        }
        /// <summary>
        /// Gets the selected device
        /// </summary>
        public DeviceWidget SelectedDevice
        {
            get
            {
                // Gives null when _selectedDeviceIndex is -1 (as ShowContracted leaves it) or
                // points past the end after devices were removed; ShowExpandedDevice relies on
                // this null to reject a widget GetIndex could not find.
                if ((_selectedDeviceIndex >= 0) && (_selectedDeviceIndex < Devices.Count))
                {
                    return Devices[_selectedDeviceIndex];
                }
                return null;
            }
        }
        /// <summary>
        /// The index in the page of the first device
        /// </summary>
        public int PageIndex
        {
            get
            {
                // Reads the desktop's DevicesListWidget rather than this instance, then steps i
                // page by page. Example: 10 devices, 4 per page, first index 5: i = 0 fails, i = 4
                // matches, result 1. If no page matches, the page count is returned (0 for an
                // empty list). DevicesPerPage must be positive or i never advances.
                int firstDeviceID = KeyTouchApplication.Desktop.DevicesListWidget.FirstDeviceIndex;
                int iteration = 0;
                for (int i = 0; i < KeyTouchApplication.Desktop.DevicesListWidget.Devices.Count;
                    i += KeyTouchApplication.UserSettings.DevicesPerPage)
                {
                    if (firstDeviceID >= i && firstDeviceID < i + KeyTouchApplication.UserSettings.DevicesPerPage)
                    {
                        return iteration;
                    }
                    else
                    {
                        iteration++;
                    }
                }
                return iteration;
            }
        }
        /// <summary>
        /// The index of this widget's firs device
        /// </summary>
        public int FirstDeviceIndex
        {
            get
            {
                return _firstDeviceIndex;
            }
        }
        public bool IsInAnimation
        {
            get
            {
                // True only while _animationMode is Next or Previous.
                return !(_animationMode == Animation.Empty);
            }
        }
        #endregion

        #region methods


        #region Constructors
        /// <summary>
        /// Creates a new DevicesListViewWidget from the Desktop's dimensions
        /// </summary>
        public DevicesListViewWidget()
            : base()
        {
            // Created first because InitializeWidgets and every handler index into Devices.
            Devices = new WidgetCollection<DeviceWidget>(this);

            // location is set depending on Orientation and Resolution in case of Initializewidget
            AbsoluteBounds = StyleSheet.DevicesListView.Bounds;

            _firstDeviceIndex = 0;
            _oldFirstDeviceIndex = 0;
            // Overrides the -1 field initializer, so until the first expand or contract
            // SelectedDevice is the first sorted device, if any.
            _selectedDeviceIndex = 0;

            _widgetsWidth = WIDGET_SEPARATION;

            // we do this before parenting with the desktop, to avoid the moving of position
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                // In portrait Four the view is pushed below the backward button, and an animation
                // step spans the whole view height.
                RelativeTop += KeyTouchApplication.Desktop.BackwardButton.Height;
                ANIMATION_TRANSLATION = (AbsoluteBounds.Height);
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                // In landscape Four a step is one page of devices plus their gaps, e.g. 3 per page
                // with 200 wide devices: 3 * 200 + 3 * 20 = 660.
                ANIMATION_TRANSLATION = (DeviceWidget.DeviceSize.Width * KeyTouchApplication.UserSettings.DevicesPerPage)
                    + (WIDGET_SEPARATION * KeyTouchApplication.UserSettings.DevicesPerPage);
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                // In landscape Eight a step is the full screen width; any other orientation and
                // resolution pair leaves ANIMATION_TRANSLATION at 0.
                ANIMATION_TRANSLATION = KeyTouchApplication.UserSettings.CurrentWidth;
            }

            // The list opens on the first page, where nothing lies before index 0, so going back
            // starts disabled.
            KeyTouchApplication.Desktop.BackwardButton.Enabled = false;
            // Widgets are built before the event subscriptions below, so no page, tab or mode
            // handler can run while the list is still being filled.
            InitializeWidgets();

            // Dispose removes exactly this set of subscriptions; a new subscription added here
            // must also be removed there.
            KeyTouchApplication.Desktop.NextPage += new EventHandler(NextPageHandler);
            KeyTouchApplication.Desktop.PreviousPage += new EventHandler(PreviousPageHandler);
            KeyTouchApplication.Desktop.Footer.TabPressed += new EventHandler<TabPressedEventArgs>(PageChangedHandler);
            KeyTouchApplication.WakeUp += new EventHandler<WakeUpEventArgs>(OnAppWakeUp);
            ScreenSaverWidget.OutOfSleep += new EventHandler<EventArgs>(OnAppOutOfSleep);

            _timer = new HiResTimer();
            // TIMERVALUE_EMPTY (-1) marks the timer value as unset.
            _timerValue = TIMERVALUE_EMPTY;

            // delegates creation
            InitPreviousNextDelegate();

            _refresh = () =>
            {
                Refresh();
            };

            KeyTouchApplication.ApplicationModeChanged += new EventHandler(KeyTouchApplicationApplicationModeChanged);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Entering Configuration contracts any expanded device, hides the user settings, disables
        /// the header back button, shows the current page's title and switches the footer to its
        /// configuration tabs; entering Runtime returns to the first page and restores the normal
        /// footer.
        /// </summary>
        protected void KeyTouchApplicationApplicationModeChanged(object sender, EventArgs e)
        {
            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
            {

                if (_isExpanded)
                {
                    ShowContracted();
                }

                KeyTouchApplication.Desktop.ShowUserSettings = false;
                KeyTouchApplication.Desktop.Header.IsBackEnabled = false;
                // Set new title
                
                int pageIndex = _firstDeviceIndex / KeyTouchApplication.UserSettings.DevicesPerPage;

                // Number of pages that have a title: 5 in resolution Eight, otherwise 4, or 3 when
                // the trivial command is on with a non-zero id. Example: 4 per page and first
                // index 8 give page 2 and the title of Pages[2]; first index 16 gives page 4,
                // which is out of range for 4 titles, so the title is blank.
                int devicesPages = 4;
                
                if(KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                    devicesPages = 5;
                else if (KeyTouchApplication.UserSettings.TrivialCommand &&
                    KeyTouchApplication.UserSettings.TrivialCommandId != 0)
                    devicesPages--;

                if (pageIndex >= 0 && pageIndex < devicesPages)
                {
                    KeyTouchApplication.Desktop.Header.TitleText = KeyTouchApplication.UserSettings.Pages[pageIndex].PageTitle;
                }
                else
                {
                    KeyTouchApplication.Desktop.Header.TitleText = "";
                }

                // Changer les arrows
                CheckNavigationArrows();
                ChangeTabsVisibility();
                ShowCurrentPage();
                // Passes false because any expanded device was contracted above; this call runs
                // even when the widget is hidden, unlike the one made through
                // ChangeTabsVisibility.
                KeyTouchApplication.Desktop.Footer.SwitchToConfiguration(false);
                KeyTouchApplication.Desktop.DevicesListWidget.ManagePosition();
                Refresh();
            }
            else
            {
                if (KeyTouchApplication.ApplicationMode == ApplicationMode.Runtime)
                {
                    // Runtime always resumes on the first page, so PageIndex below yields page 0
                    // when this instance is the desktop's list.
                    _firstDeviceIndex = 0;

                    // During a wake-up OnAppWakeUp has already expanded the woken device, so the
                    // header keeps that device's name instead of a page title.
                    if(KeyTouchApplication._isInWakeUp)
                    {
                        KeyTouchApplication.Desktop.Header.TitleText = SelectedDevice.DeviceName;
                    }
                    else
                    {
                        KeyTouchApplication.Desktop.Header.TitleText = KeyTouchApplication.UserSettings.Pages[PageIndex].PageTitle;
                    }
                    KeyTouchApplication.Desktop.Footer.SwitchBackToNormalView();
                    CheckNavigationArrows();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// _selectedDeviceIndex is first set to the event id, but ShowExpandedDevice replaces it
        /// with the list position GetIndex finds for the device whose DeviceID equals that id.
        /// Runtime mode is set last, so if this raises ApplicationModeChanged the handler already
        /// sees the expanded device.
        /// </summary>
        private void OnAppWakeUp(object sender, WakeUpEventArgs e)
        {
            _selectedDeviceIndex = e.Id;
            KeyTouchApplication.Desktop.ShowUserSettings = false;
            KeyTouchApplication.Desktop.DevicesListWidget.ShowExpandedDevice(GetDeviceFromId(e.Id));
            KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
        }

        private void OnAppOutOfSleep(object sender, EventArgs e)
        {
            // Draw is blocked until the mode, footer, position and title have all been restored,
            // so no frame is painted from a half-updated state.
            CanDraw = false;   // obligé pour éviter le render de devinette
            KeyTouchApplication.SuppressRedraw = true;   //pour pas que ca redessine en double
            CheckNavigationArrows();
            
            KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
            
            KeyTouchApplication.SuppressRedraw = false;
            
            // Leaving the screen saver from the user settings, or with the list hidden, drops back
            // to the normal footer view so the device pages are what reappear.
            if (KeyTouchApplication.Desktop.ShowUserSettings || !KeyTouchApplication.Desktop.DevicesListWidget.Visible)
            {
                KeyTouchApplication.Desktop.ShowUserSettings = false;
                KeyTouchApplication.Desktop.Footer.SwitchBackToNormalView();
            }
            KeyTouchApplication.Desktop.DevicesListWidget.ManagePosition();
            KeyTouchApplication.SuppressRedraw = true;

            ChangeTitleFromCurrentTab();
            
            KeyTouchApplication.SuppressRedraw = false;
            // Drawing is re-enabled before ShowCurrentPage and the full desktop invalidation, so a
            // single complete repaint follows.
            CanDraw = true;
            ShowCurrentPage();
            
            KeyTouchApplication.Desktop.DesktopInvalidate();

            // The screen saver's QA flag is cleared at the end of every return from sleep.
            KeyTouchApplication.Desktop.ScreenSaverWidget.isScreensaverQA = false;
        }

        /// <summary>
        /// Linear search by DeviceID that returns the first match in sorted order, or null. Several
        /// widgets can share an id (the rename code updates all of them), so only the first is
        /// found.
        /// </summary>
        private DeviceWidget GetDeviceFromId(int id)
        {

            foreach (DeviceWidget dw in Devices)
            {
                if (dw.DeviceID == id)
                {
                    return dw;
                }

            }
            return null;
        }

        #endregion


        #region Methods


        /// <summary>
        /// Creates the popups and the device widgets from the user settings
        /// </summary>
        public override void InitializeWidgets()
        {
            try
            {
                // Each popup is created and wired once; PopulateFromUserSettingsDevices calls this
                // method again, and the null checks stop a second Closed handler from being
                // attached.
                if (_delDevicePopup == null)
                {
                    _delDevicePopup = new YesNoPopup("DeleteDevice.Popup.Title", "DeleteDevice.Popup.Question");
                    _delDevicePopup.Closed += new EventHandler<PopupClosedEventArgs>(DelDevicePopup_Closed);
                }

                if (_cloneDevicePopup == null)
                {
                    _cloneDevicePopup = new YesNoPopup("CloneDevice.Popup.Title", "CloneDevice.Popup.Question");
                    _cloneDevicePopup.Closed += new EventHandler<PopupClosedEventArgs>(CloneDevicePopup_Closed);
                }
            
                

                // Picks the creation offset per layout; only landscape Four offsets devices
                // vertically, and any other pair keeps the previous _deviceHeight.
                if ((KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait) &&
                    (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four))
                {
                    _deviceHeight = 0;
                }
                else if ((KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape) &&
                   (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four))
                {
                    _deviceHeight = (AbsoluteBounds.Height - DeviceWidget.DeviceSize.Height) / 2;
                }
                else if ((KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape) && (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight))
                {
                    _deviceHeight = 0;
                }

                // Each settings device gets a widget at x 0; a failure is logged and that device
                // skipped, so one bad entry does not stop the rest from loading.
                foreach (Device d in KeyTouchApplication.UserSettings.Devices)
                {
                    try
                    {
                        this.AddDevice(DeviceWidget.Create(d, 0, _deviceHeight));
                    }
                    catch (Exception ex)
                    {
                        KeyTouchApplication.Log("error in adddevice", ex);
                    }
                }
                // Order matters: OrganizeWidgets assigns positions by index in the sorted list,
                // and ShowCurrentPage then picks the visible range from _firstDeviceIndex.
                this.Devices.Sort(DeviceWidgetComparer.Instance);
                OrganizeWidgets();
                ShowCurrentPage();

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Validate handler on the clone confirm dialog, to clone the device
        /// </summary>
        private void CloneDevicePopup_Closed(object sender, PopupClosedEventArgs e)
        {
            AlertPopup TooMuchPopup;
            // Only a Yes answer clones; any other result leaves the list unchanged.
            if (e.Result == PopupResult.Yes)
            {
                // check if user can add a new device
                TooMuchPopup = new AlertPopup();
                // Repaints the list after the limit alert is dismissed.
                TooMuchPopup.Closed += delegate(Object o, PopupClosedEventArgs e3)
                {
                    Refresh();
                };

                // Cloning stops once the settings already hold MaxNumberOfDevices, e.g. a limit of
                // 20 with 20 devices shows the alert and returns.
                if (KeyTouchApplication.UserSettings.Devices.Count >= KeyTouchApplication.MaxNumberOfDevices)
                {
                    TooMuchPopup.Show("Popup.AddDevice.TooMuchDevice");
                    Refresh();
                    return;
                }

                // The copy is asked for at the position right after the source device; a null
                // result means no clone was made and nothing else happens.
                Device mydevice = KeyTouchApplication.UserSettings.CloneDevice(
                    SelectedDevice.DevicePosition, SelectedDevice.DevicePosition + 1);

                if (mydevice != null)
                {
                    // AddNewDevice expands the new widget, so the list is contracted before and
                    // again after adding it to leave no device expanded.
                    ShowContracted();

                    DeviceWidget dw = AddNewDevice(mydevice);
                    // The parent's Tag carries the new widget to the page-selection view opened
                    // below, as dw_MoveButtonPressed does for a moved widget; Dispose later
                    // disposes whatever Tag holds.
                    Parent.Tag = dw;

                    ShowContracted();

                    SortDevices();
                    ((ViewContainerWidget)Parent).SelectedWidgetIndex = (int)PopupIndexes.SelectPage;
                    // The back button is disabled while the parent shows the page selection.
                    KeyTouchApplication.Desktop.Header.IsBackEnabled = false;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Validate the remove of a device, if the device still exists and we confirm the remove, the device it removed either it is the the configuration mode
        /// </summary>
        private void DelDevicePopup_Closed(object sender, PopupClosedEventArgs e)
        {
            if (e.Result == PopupResult.Yes)
            {
                // _editedDevice is the widget dw_DeleteButtonPressed recorded; nothing is removed
                // if none was recorded.
                if (_editedDevice != null)
                {
                    // The desktop is paused before the worker thread starts so the removal does
                    // not run while the desktop keeps drawing the list.
                    KeyTouchApplication.Desktop.Paused = true;

                    new Thread(delegate()
                        {
                            // The position is read before the device is removed from the settings,
                            // because the refresh below needs the position the removed device had.
                            int iDeviceRemovedPosition = _editedDevice.DevicePosition;

                            if (!KeyTouchApplication.Desktop.Paused)
                            {
                                KeyTouchApplication.Desktop.Paused = true;
                            }

                            // Removal happens in the settings first and then in the widget list,
                            // so both stay in step.
                            KeyTouchApplication.UserSettings.RemoveDevice(_editedDevice.DevicePosition);

                            this.RemoveDeviceWidget(_editedDevice);

                            KeyTouchApplication.Desktop.Paused = false;

                            // Every widget at or after the removed position has moved, so each is
                            // queued for refresh and has its buffers invalidated. Example:
                            // removing position 3 re-renders the widgets now at positions 3, 4 and
                            // so on.
                            List<DeviceWidget> listD = KeyTouchApplication.Desktop.DevicesListWidget.Devices.FindAll(delegate(DeviceWidget pDeviceWidget) { return (pDeviceWidget.DevicePosition >= iDeviceRemovedPosition); });
                            foreach (DeviceWidget lDeviceWidget in listD)
                            {
                                KeyTouchApplication.AddDeviceToRefresh(lDeviceWidget);
                                lDeviceWidget.InvalidateBuffers(true, false, true);
                            }

                            if (KeyTouchApplication.Desktop.Paused)
                            {
                                KeyTouchApplication.Desktop.Paused = false;
                            }

                        }).Start();
                    // Runs on the calling thread right after Start, without waiting for the worker
                    // to finish.
                    KeyTouchApplication.Desktop.DesktopInvalidate(KeyTouchApplication.Desktop.Bounds, true);
                }
            }
            else
            {
                // Any answer other than Yes forgets the device that was going to be removed.
                _editedDevice = null;
            }
        }

        /// <summary>
        /// Check if the arrows of expanded devices and the page have to be displayed or not
        /// </summary>
        private void CheckNavigationArrows()
        {
            

            // All three layouts use the same rules. Expanded: forward is off at the last device
            // and back is off at the first. Contracted: forward is on only when another page
            // starts after this one, and back only when a full page fits before it. Example: 10
            // devices, 4 per page, first 4: 8 < 10 turns forward on and 4 - 4 = 0 turns back on;
            // first 8: 12 < 10 fails, so forward is off. Any other layout leaves both arrows
            // unchanged.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                // EXPANDED MODE
                if (_isExpanded)
                {
                    // Forward
                    if (_selectedDeviceIndex == Devices.Count - 1)
                    {
                        KeyTouchApplication.Desktop.SetForwardEnabled(false);
                    }
                    else
                    {
                        KeyTouchApplication.Desktop.SetForwardEnabled(true);
                    }
                    // Backward
                    if (_selectedDeviceIndex - 1 < 0)
                    {
                        KeyTouchApplication.Desktop.SetBackwardEnabled(false);
                    }
                    else
                    {
                        KeyTouchApplication.Desktop.SetBackwardEnabled(true);
                    }
                }
                else // MULTIPLE DEVICES MODE
                {
                    // Forward
                    if (Devices.Count > KeyTouchApplication.UserSettings.DevicesPerPage
                        && _firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage < Devices.Count)
                    {
                        KeyTouchApplication.Desktop.SetForwardEnabled(true);
                    }
                    else
                    {
                        KeyTouchApplication.Desktop.SetForwardEnabled(false);
                    }

                    // Backward
                    if (_firstDeviceIndex - KeyTouchApplication.UserSettings.DevicesPerPage >= 0)
                    {
                        KeyTouchApplication.Desktop.SetBackwardEnabled(true);
                    }
                    else
                    {
                        KeyTouchApplication.Desktop.SetBackwardEnabled(false);
                    }
                }
            } // PORTRAIT MODE
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                // EXPANDED MODE
                if (_isExpanded)
                {
                    // Forward
                    if (_selectedDeviceIndex == Devices.Count - 1)
                    {
                        KeyTouchApplication.Desktop.SetForwardEnabled(false);
                    }
                    else
                    {
                        KeyTouchApplication.Desktop.SetForwardEnabled(true);
                    }
                    // Backward
                    if (_selectedDeviceIndex - 1 < 0)
                    {
                        KeyTouchApplication.Desktop.SetBackwardEnabled(false);
                    }
                    else
                    {
                        KeyTouchApplication.Desktop.SetBackwardEnabled(true);
                    }
                }
                else // MULTIPLE DEVICES MODE
                {
                    // Forward
                    if (Devices.Count > KeyTouchApplication.UserSettings.DevicesPerPage && _firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage < Devices.Count)
                    {
                        KeyTouchApplication.Desktop.SetForwardEnabled(true);
                    }
                    else
                    {
                        KeyTouchApplication.Desktop.SetForwardEnabled(false);
                    }

                    // Backward
                    if (_firstDeviceIndex - KeyTouchApplication.UserSettings.DevicesPerPage >= 0)
                    {
                        KeyTouchApplication.Desktop.SetBackwardEnabled(true);
                    }
                    else
                    {
                        KeyTouchApplication.Desktop.SetBackwardEnabled(false);
                    }
                }
            } 
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                // expanded mode
                if (_isExpanded)
                {
                        // forward
                        if (_selectedDeviceIndex == Devices.Count - 1)
                        {
                            KeyTouchApplication.Desktop.SetForwardEnabled(false);
                        }
                        else
                        {
                            KeyTouchApplication.Desktop.SetForwardEnabled(true);
                        }
                       // backward
                        if (_selectedDeviceIndex - 1 < 0)
                        {
                            KeyTouchApplication.Desktop.SetBackwardEnabled(false);
                        }
                        else
                        {
                            KeyTouchApplication.Desktop.SetBackwardEnabled(true);
                        }
                    }
                    else // MULTIPLE DEVICES MODE
                    {
                        // Forward
                        if (Devices.Count > KeyTouchApplication.UserSettings.DevicesPerPage
                            && _firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage < Devices.Count)
                        {
                            KeyTouchApplication.Desktop.SetForwardEnabled(true);
                        }
                        else
                        {
                            KeyTouchApplication.Desktop.SetForwardEnabled(false);
                        }

                        // Backward
                        if (_firstDeviceIndex - KeyTouchApplication.UserSettings.DevicesPerPage >= 0)
                        {
                            KeyTouchApplication.Desktop.SetBackwardEnabled(true);
                        }
                        else
                        {
                            KeyTouchApplication.Desktop.SetBackwardEnabled(false);
                        }
                    }
            }
        }

        /// <summary>
        /// Change visibility of device widgets, and navigation arrows check
        /// </summary>
        /// <param name="isVisible">Visibilty property</param>
        private void ChangeDeviceWidgetsVisibility(bool isVisible)
        {
            // Every widget gets the same visibility, and the arrows are then rechecked.
            foreach (DeviceWidget dw in Devices)
            {
                dw.Visible = isVisible;
            }
            CheckNavigationArrows();
        }

        /// <summary>
        /// Add a new device to this widget collection
        /// </summary>
        /// <param name="dw">The device.</param>
        private void AddDevice(DeviceWidget dw)
        {
            // Names come from a counter that Clear never resets, so names stay unique for this
            // instance's lifetime: the first widget ever added is "1".
            dw.Name = (++index).ToString();
            // New widgets start hidden; ShowCurrentPage or ShowExpandedDevice decides when they
            // appear.
            dw.Visible = false;
            dw.DeleteButtonPressed += new EventHandler(dw_DeleteButtonPressed);
            dw.MoveButtonPressed += new EventHandler(dw_MoveButtonPressed);
            // A widget goes into both Devices (the ordered logical list) and Controls (the child
            // widgets); RemoveDeviceWidget and Clear remove it from both.
            Devices.Add(dw);
            Controls.Add(dw);
        }

        /// <summary>
        /// If the move button is pressed by the user, thoses have to be blocked
        /// </summary>
        private void dw_MoveButtonPressed(object sender, EventArgs e)
        {
            // The moved widget is handed to the parent through its Tag before the page-selection
            // view is shown; the parent is assumed to be a ViewContainerWidget.
            Parent.Tag = sender;
            ((ViewContainerWidget)Parent).SelectedWidgetIndex = (int)PopupIndexes.SelectPage;
        }

        /// <summary>
        /// If the deletion is demanded by the user, there is no need tobe in configuration mode
        /// </summary>
        private void dw_DeleteButtonPressed(object sender, EventArgs e)
        {
            // The widget is only recorded here; DelDevicePopup_Closed removes it if the user
            // answers Yes.
            _editedDevice = sender as DeviceWidget;
            _delDevicePopup.Show();
        }

        /// <summary>
        /// Event handler for the pagechanged event in Header
        /// </summary>
        /// <param name="sender">The sender of the event : Header</param>
        /// <param name="e">Event information</param>
        public void PageChangedHandler(object sender, TabPressedEventArgs e)
        {
            // Tab presses are ignored while the list is hidden, disabled or not marked as
            // animation-ended.
            if (Visible && Enabled && _isAnimationEnded)
            {
                // Any footer tab configuration mode other than NOT_CONFIGURING takes the tab
                // presses, so the list ignores them.
                if (KeyTouchApplication.Desktop.Footer.TabMode != FooterWidget.TabConfigurationMode.NOT_CONFIGURING)
                {
                    return;
                }
                if (KeyTouchApplication.ApplicationMode == ApplicationMode.Runtime)
                {
                    // With the trivial command on, one tab is reserved: index 3 in landscape Four
                    // and index 0 in the other two layouts. Pressing it, or any tab in a layout
                    // other than these three, returns without paging.
                    if (KeyTouchApplication.UserSettings.TrivialCommand &&
                        KeyTouchApplication.UserSettings.TrivialCommandId != 0)
                    {
                        if ((KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                            KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four &&
                            e.Index != 3) || (KeyTouchApplication.UserSettings.CurrentOrientation ==
                            ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution ==
                            ApplicationResolution.Four && e.Index != 0) || (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                            KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight &&
                            e.Index != 0))
                        {
                            HandlePageChangedInRuntimeMode(e);
                            return;
                        }
                        return; // this is Command Trivial by Hotel
                    }
                    HandlePageChangedInRuntimeMode(e);
                }
                else if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                {
                    HandlePageChangedInConfigurationMode(e);
                }
            }
        }

        /// <summary>
        /// Handle the page change in configuration mode
        /// </summary>
        /// <param name="e">The Page event</param>
        private void HandlePageChangedInConfigurationMode(TabPressedEventArgs e)
        {
            // Page change shared by the contracted branches. In landscape Eight and portrait Four
            // tab 0 adds a device, so the tab index is lowered by one to get the page. Example:
            // portrait Four, 4 per page, tab 2 gives page 1 and first index 4, applied only if
            // that differs from the current start and 4 < Devices.Count. The index is changed on
            // the event args object itself.
            Action action = (() =>
            {
                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    e.Index -= 1;
                }
                else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait &&
                    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
                {
                    e.Index -= 1;
                }

                if ((_firstDeviceIndex != ((e.Index) * KeyTouchApplication.UserSettings.DevicesPerPage))
                    && (e.Index >= 0)
                    && ((e.Index * KeyTouchApplication.UserSettings.DevicesPerPage) < Devices.Count))
                {
                    KeyTouchApplication.Desktop.Header.TitleText = e.Title;
                    this.Text = e.Title;
                    _firstDeviceIndex = (e.Index) * KeyTouchApplication.UserSettings.DevicesPerPage;
                    CheckNavigationArrows();
                    OrganizeWidgets();
                    ShowCurrentPage();
                }
                // Repaints even when the tab matched the current page or no page.
                Refresh();
            });

            // In expanded view tab 0 renames the device in all three layouts, tabs 1 and 2 open
            // the action and device configuration views, and tab 3 asks whether to clone.
            if (_isExpanded)
            {
                // if page is HOME, we have to edit the current device name otherwise it is a title page change, user has to go back to the contracted mode
                if ((KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four &&
                    KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape
                    && e.Index == 0) || (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && e.Index == 0) || (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight &&
                    KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && e.Index == 0))
                {
                    // Show keyboard for getting the new title
                    KeyboardWidget kb = KeyTouchApplication.Desktop.Keyboard;
                    // Keyboard starts from the current name. When it closes, every widget sharing
                    // the selected DeviceID gets the new name and is queued for refresh, and the
                    // header shows the id followed by the new name, as ShowExpandedDevice does in
                    // configuration mode.
                    kb.Show(() =>
                    {
                        // Loop on all all devices, and update the name of the one with the same ID as the edited one

                        List<DeviceWidget> sameIDDevices = KeyTouchApplication.Desktop.DevicesListWidget.Devices.FindAll(
                            delegate(DeviceWidget dev)
                            {
                                return (dev.DeviceID == SelectedDevice.DeviceID);
                            });

                        foreach (DeviceWidget d in sameIDDevices)
                        {
                            d.DeviceName = KeyTouchApplication.Desktop.Keyboard.Text;
                            d.RefreshDeviceName();

                            KeyTouchApplication.AddDeviceToRefresh(d);
                            d.InvalidateBuffers(true, true, true);
                        }

                        KeyTouchApplication.Desktop.Header.TitleText = SelectedDevice.DeviceID + " " + SelectedDevice.DeviceName;

                    }, SelectedDevice.DeviceName, 20, KeyTouchApplication.Desktop.Header.TitleWidth, KeyTouchApplication.Desktop.Header.TitleFont);
                }

                else if (e.Index == 1) // Activity
                {
                    // Change the ViewContainer
                    ((ViewContainerWidget)Parent).SelectedWidgetIndex = (int)PopupIndexes.ConfigureAction;
                }
                else if (e.Index == 2) // Configure
                {
                    // Change the ViewContainer
                    ((ViewContainerWidget)Parent).SelectedWidgetIndex = (int)PopupIndexes.ConfigureDevice;
                }
                else if (e.Index == 3)  // Clone
                {
                    _cloneDevicePopup.Show();
                }
            }
            else // Contracted
            {
                // Alert shown when the device limit is reached; closing it repaints the list.
                AlertPopup TooMuchPopup = new AlertPopup();
                TooMuchPopup.Closed += delegate(Object o, PopupClosedEventArgs e3)
                {
                    Refresh();
                };
                // Contracted view: the add-device tab is index 3 in landscape Four and index 0 in
                // the other two layouts; adding stops at MaxNumberOfDevices, and every other tab
                // changes page.
                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
                {
                    if (e.Index == 3)// Show the add device view
                    {
                        // check if user can add a new device
                        if (KeyTouchApplication.UserSettings.Devices.Count >= KeyTouchApplication.MaxNumberOfDevices)
                        {
                            TooMuchPopup.Show("Popup.AddDevice.TooMuchDevice");
                            Refresh();
                            return;

                        }
                        ((ViewContainerWidget)Parent).SelectedWidgetIndex = (int)PopupIndexes.AddDevice;
                    }
                    else
                    {
                        action();
                    }
                }
                else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait &&
                    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
                {
                    if (e.Index == 0)// Show the add device view
                    {
                        // check if user can add a new device
                        if (KeyTouchApplication.UserSettings.Devices.Count >= KeyTouchApplication.MaxNumberOfDevices)
                        {
                            TooMuchPopup.Show("Popup.AddDevice.TooMuchDevice");
                            Refresh();
                            return;
                        }
                        ((ViewContainerWidget)Parent).SelectedWidgetIndex = (int)PopupIndexes.AddDevice;
                    }
                    else
                    {
                        action();
                    }
                }
                else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    if (e.Index == 0)// Show the add device view
                    {
                        // check if user can add a new device
                        if (KeyTouchApplication.UserSettings.Devices.Count >= KeyTouchApplication.MaxNumberOfDevices)
                        {
                            TooMuchPopup.Show("Popup.AddDevice.TooMuchDevice");
                            Refresh();
                            return;
                        }
                        ((ViewContainerWidget)Parent).SelectedWidgetIndex = (int)PopupIndexes.AddDevice;
                    }
                    else
                    {
                        action();
                    }
                }

            }
        }

        /// <summary>
        /// Handle the page change in runtime mode
        /// </summary>
        /// <param name="e">The Page event</param>
        private void HandlePageChangedInRuntimeMode(TabPressedEventArgs e)
        {
            // With the trivial command on, tab 0 is reserved in landscape Eight and portrait Four,
            // so the index is lowered by one; in landscape Four the reserved tab is 3 and the
            // numbering is already right.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight &&
                KeyTouchApplication.UserSettings.TrivialCommand &&
                KeyTouchApplication.UserSettings.TrivialCommandId != 0)
            {
                e.Index -= 1;
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four &&
                KeyTouchApplication.UserSettings.TrivialCommand &&
                KeyTouchApplication.UserSettings.TrivialCommandId != 0)
            {
                e.Index -= 1;
            }

            // A tab press first leaves the expanded device and restores the page title; a page
            // change below can then replace that title with e.Title.
            if (this.IsExpanded)
            {
                KeyTouchApplication.Desktop.Header.IsBackEnabled = false;
                ShowContracted();
                ChangeTitleFromCurrentTab();
            }

            // Same test as in configuration mode: a different page that starts inside the list.
            // Example: 6 devices, 4 per page, tab index 2 gives start 8, which is not below 6, so
            // the page stays.
            if ((_firstDeviceIndex != ((e.Index) * KeyTouchApplication.UserSettings.DevicesPerPage))
                && (e.Index >= 0) && ((e.Index * KeyTouchApplication.UserSettings.DevicesPerPage) < Devices.Count))
            {
                KeyTouchApplication.Desktop.Header.TitleText = e.Title;
                this.Text = e.Title;
                _firstDeviceIndex = (e.Index) * KeyTouchApplication.UserSettings.DevicesPerPage;
                CheckNavigationArrows();
            }
            // The page is reshown and positioned even when the tab matched the current page.
            ShowCurrentPage();

            KeyTouchApplication.Desktop.DevicesListWidget.ManagePosition();

            Refresh();
        }

        #region animation methods

        /// <summary>
        /// Start the next animation
        /// </summary>
        public override void StartAnimation()
        {
            // All device widgets are hidden first. For Next or Previous a thread then calls _move
            // until _isAnimationEnded turns true, setting _directionIsPrevious on each pass. An
            // ObjectDisposedException ends the loop, and mode Empty starts no thread.
            ChangeDeviceWidgetsVisibility(false);

            switch (_animationMode)
            {
                case Animation.Next:
                    _movingThread = new Thread(delegate()
                    {
                        // here perform task

                        while (!_isAnimationEnded)
                        {
                            try
                            {
                                _directionIsPrevious = false;
                                _move();
                            }
                            catch (ObjectDisposedException)
                            {
                                _isAnimationEnded = true;
                            }

                        }
                    });
                    _movingThread.Start();
                    break;
                case Animation.Previous:
                    _movingThread = new Thread(delegate()
                    {
                        // here perform task

                        while (!_isAnimationEnded)
                        {
                            try
                            {
                                _directionIsPrevious = true;
                                _move();
                            }
                            catch (ObjectDisposedException)
                            {
                                _isAnimationEnded = true;
                            }
                        }
                    });
                    _movingThread.Start();
                    break;
            }
        }

        /// <summary>
        /// Stop the animation, which is aborted
        /// </summary>
        public override void StopAnimation()
        {
            // Aborts the thread created by StartAnimation, which must have run first;
            // _isAnimationEnded is not changed here.
            _movingThread.Abort();
        }

        #endregion

        #region pages next / previous change
        /// <summary>
        /// Used in runtime mode to go the next page or the next device in expanded view
        /// </summary>
        public void NextPageHandler(object sender, EventArgs e)
        {
            // Ignored while hidden, disabled or not marked as animation-ended; the Action is built
            // and run at once.
            if (Visible && Enabled && _isAnimationEnded)
            {
                Action next = new Action(() =>
                {
                    if (_isExpanded)
                    {
                        // Expanded: moves to the next device and advances the page when it leaves
                        // the current one. Example: 4 per page, first 0, selected 3 becomes 4;
                        // since 4 >= 0 + 4, first becomes 4.
                        if (_selectedDeviceIndex + 1 < Devices.Count)
                        {
                            Devices[_selectedDeviceIndex].Visible = false;
                            _selectedDeviceIndex++;
                            KeyTouchApplication.Desktop.Header.TitleText = Devices[_selectedDeviceIndex].DeviceName;
                            Devices[_selectedDeviceIndex].Visible = true;
                            if (_selectedDeviceIndex >= _firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage)
                            {
                                _firstDeviceIndex += KeyTouchApplication.UserSettings.DevicesPerPage;
                            }

                            CheckNavigationArrows();
                            _refresh();
                        }
                    }
                    else
                    {
                        // Contracted: advances only when the next page starts inside the list,
                        // keeping the old start in _oldFirstDeviceIndex for the range Draw
                        // repaints during a Next animation.
                        if (_firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage < Devices.Count)
                        {
                            _oldFirstDeviceIndex = _firstDeviceIndex;
                            _firstDeviceIndex += KeyTouchApplication.UserSettings.DevicesPerPage;
                            ChangeTitleFromCurrentTab();
                            CheckNavigationArrows();
                            ShowCurrentPage();
                            Refresh();
                        }
                    }
                });

                next();
            }
        }

        /// <summary>
        /// change the title of the header from the first devicewidget index and the first tab index in UserSettings
        /// </summary>
        public void ChangeTitleFromCurrentTab()
        {
            try
            {
                // Page number is the first index divided by DevicesPerPage, e.g. 8 / 4 = 2. It is
                // checked against the number of page titles (5 in Eight, otherwise 4, or 3 with
                // the trivial command on), and out-of-range pages get an empty title. A zero
                // DevicesPerPage or a short Pages list throws; the exception is logged and the
                // title is left as it was.
                int pageIndex = _firstDeviceIndex / KeyTouchApplication.UserSettings.DevicesPerPage;

                int devicesPages = 4;

                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                    devicesPages = 5;
                else if (KeyTouchApplication.UserSettings.TrivialCommand &&
                    KeyTouchApplication.UserSettings.TrivialCommandId != 0)
                    devicesPages--;

                if (pageIndex >= 0 && pageIndex < devicesPages)
                {
                    KeyTouchApplication.Desktop.Header.TitleText = KeyTouchApplication.UserSettings.Pages[pageIndex].PageTitle;
                    this.Text = KeyTouchApplication.UserSettings.Pages[pageIndex].PageTitle;
                }
                else
                {
                    KeyTouchApplication.Desktop.Header.TitleText = string.Empty;
                    this.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                KeyTouchApplication.Log("Exception in DeviceListViewWidget.ChangeTitleFromCurrentTab", ex);
            }
        }

        /// <summary>
        /// Change tabs visibility
        /// </summary>
        public void ChangeTabsVisibility()
        {
            // Acts only while the list is visible: configuration mode shows the configuration tabs
            // for the expanded or contracted state, and runtime restores the normal footer.
            if (Visible)
            {
                if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                {
                    KeyTouchApplication.Desktop.Footer.SwitchToConfiguration(_isExpanded);
                }
                else
                {
                    KeyTouchApplication.Desktop.Footer.SwitchBackToNormalView();
                }
            }
        }

        /// <summary>
        /// Used in runtime mode to go the previous page or the previous device in expanded view
        /// </summary>
        public void PreviousPageHandler(object sender, EventArgs e)
        {
            // Mirror of NextPageHandler; ignored while hidden, disabled or not marked as
            // animation-ended.
            if (Visible && Enabled && _isAnimationEnded)
            {
                Action previous = new Action(() =>
                {
                    if (_isExpanded)
                    {
                        // Expanded: selects the previous device and steps the page back when the
                        // device falls before it, e.g. first 4 and selected 4 going to 3 moves
                        // first to 0. The arrows are checked before the page change, which is safe
                        // because expanded arrows depend only on the selected index.
                        if (_selectedDeviceIndex - 1 >= 0)
                        {
                            Devices[_selectedDeviceIndex].Visible = false;
                            _selectedDeviceIndex--;
                            KeyTouchApplication.Desktop.Header.TitleText = Devices[_selectedDeviceIndex].DeviceName;
                            Devices[_selectedDeviceIndex].Visible = true;
                            CheckNavigationArrows();
                            if (_selectedDeviceIndex < _firstDeviceIndex)
                            {
                                _oldFirstDeviceIndex = _firstDeviceIndex;
                                _firstDeviceIndex -= KeyTouchApplication.UserSettings.DevicesPerPage;
                            }
                            _refresh();
                        }
                    }
                    else
                    {
                        // Contracted: steps back a page only when a full page fits before the
                        // current start.
                        if (_firstDeviceIndex - KeyTouchApplication.UserSettings.DevicesPerPage >= 0)
                        {
                            _oldFirstDeviceIndex = _firstDeviceIndex;
                            _firstDeviceIndex -= KeyTouchApplication.UserSettings.DevicesPerPage;
                            ChangeTitleFromCurrentTab();
                            CheckNavigationArrows();
                            ShowCurrentPage();
                            Refresh();
                        }
                    }
                });
                previous();
            }
        }

        private void InitPreviousNextDelegate()
        {
        }
        #endregion

        /// <summary>
        /// Sets each widget's contracted coordinates (GraphContractX and GraphContractY) from its
        /// index in the sorted list. All pages share the same spots because only one page is
        /// visible at a time.
        /// </summary>
        private void OrganizeWidgets()
        {

            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    // The column inside the page gives X = column * (width + gap) + gap; with 200
                    // wide devices the third column (2) lands at 2 * 200 + 2 * 20 + 20 = 460, and
                    // every device sits 20 from the top.
                    int criteria = i % KeyTouchApplication.UserSettings.DevicesPerPage;
                    int X = ((criteria) * DeviceWidget.DeviceSize.Width)
                        + ((criteria) * WIDGET_SEPARATION) + WIDGET_SEPARATION;
                    Devices[i].ExpandableDescriptor.GraphContractX = X;
                    Devices[i].ExpandableDescriptor.GraphContractY = 20;


                }
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                // actualy stays 0 in this loop, so the height products are 0 and each page uses
                // the same 2 by 2 grid: X 15 or 145, Y 10 or 150.
                int actualy = 0;
                for (int i = 0; i < Devices.Count; i += KeyTouchApplication.UserSettings.DevicesPerPage)
                {
                    // Devices on this page: full pages give DevicesPerPage, and the last partial
                    // page gives the remainder. Example: 10 devices, 4 per page: start 8 gives 12
                    // > 10, so 10 % 4 = 2.
                    int nb = (i + KeyTouchApplication.UserSettings.DevicesPerPage > Devices.Count ?
                        Devices.Count % KeyTouchApplication.UserSettings.DevicesPerPage :
                        KeyTouchApplication.UserSettings.DevicesPerPage);

                    // Only slots 0 to 3 get a position here; a widget in a fifth or later slot
                    // keeps the coordinates it already had.
                    for (int j = 0; j < nb; j++)
                    {
                        if (j == 0)
                        {
                            Devices[i + j].ExpandableDescriptor.GraphContractX = 15;
                            Devices[i + j].ExpandableDescriptor.GraphContractY = actualy
                                * (KeyTouchApplication.UserSettings.CurrentHeight - KeyTouchApplication.Desktop.Header.Height -
                                KeyTouchApplication.Desktop.Footer.Height) + 10;
                        }
                        else if (j == 1)
                        {
                            Devices[i + j].ExpandableDescriptor.GraphContractX = 145;
                            Devices[i + j].ExpandableDescriptor.GraphContractY = actualy
                                * (KeyTouchApplication.UserSettings.CurrentHeight - KeyTouchApplication.Desktop.Header.Height -
                                KeyTouchApplication.Desktop.Footer.Height) + 10;
                        }
                        else if (j == 2)
                        {
                            Devices[i + j].ExpandableDescriptor.GraphContractX = 15;
                            Devices[i + j].ExpandableDescriptor.GraphContractY = actualy
                                * (KeyTouchApplication.UserSettings.CurrentHeight - KeyTouchApplication.Desktop.Header.Height -
                                KeyTouchApplication.Desktop.Footer.Height) + 150;
                        }
                        else if (j == 3)
                        {
                            Devices[i + j].ExpandableDescriptor.GraphContractX = 145;
                            Devices[i + j].ExpandableDescriptor.GraphContractY = actualy
                                * (KeyTouchApplication.UserSettings.CurrentHeight - KeyTouchApplication.Desktop.Header.Height -
                                KeyTouchApplication.Desktop.Footer.Height) + 150;
                        }
                    }
                }
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                // actualX stays 0, so every page uses one 3 by 2 grid: X 0, 240 or 480, Y 20 or
                // 200; slots 6 and later keep their coordinates.
                int actualX = 0;

                for (int i = 0; i < Devices.Count; i += KeyTouchApplication.UserSettings.DevicesPerPage)
                {
                    int nb = (i + KeyTouchApplication.UserSettings.DevicesPerPage > Devices.Count ?
                        Devices.Count % KeyTouchApplication.UserSettings.DevicesPerPage :
                        KeyTouchApplication.UserSettings.DevicesPerPage);


                    for (int j = 0; j < nb; j++)
                    {
                        if (j == 0)
                        {
                            Devices[i + j].ExpandableDescriptor.GraphContractX = actualX * KeyTouchApplication.UserSettings.CurrentWidth;
                            Devices[i + j].ExpandableDescriptor.GraphContractY = 20;
                        }
                        else if (j == 1)
                        {
                            Devices[i + j].ExpandableDescriptor.GraphContractX = (actualX) * KeyTouchApplication.UserSettings.CurrentWidth + 240;
                            Devices[i + j].ExpandableDescriptor.GraphContractY = 20;
                        }
                        else if (j == 2)
                        {
                            Devices[i + j].ExpandableDescriptor.GraphContractX = ((actualX) * KeyTouchApplication.UserSettings.CurrentWidth + 480);
                            Devices[i + j].ExpandableDescriptor.GraphContractY = 20;
                        }
                        else if (j == 3)
                        {
                            Devices[i + j].ExpandableDescriptor.GraphContractX = ((actualX) * KeyTouchApplication.UserSettings.CurrentWidth);
                            Devices[i + j].ExpandableDescriptor.GraphContractY = 200;
                        }
                        else if (j == 4)
                        {
                            Devices[i + j].ExpandableDescriptor.GraphContractX = ((actualX) * KeyTouchApplication.UserSettings.CurrentWidth + 240);
                            Devices[i + j].ExpandableDescriptor.GraphContractY = 200;
                        }
                        else if (j == 5)
                        {
                            Devices[i + j].ExpandableDescriptor.GraphContractX = ((actualX) * KeyTouchApplication.UserSettings.CurrentWidth + 480);
                            Devices[i + j].ExpandableDescriptor.GraphContractY = 200;
                        }
                    }
                }
            }
        }

        public void ShowCurrentPage()
        {
            // Exclusive end of the current page, capped at the list size. Example: 10 devices, 4
            // per page, first 8 gives end 10, so devices 8 and 9 are visible and all others
            // hidden.
            int nb = _firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage > Devices.Count ?
                Devices.Count : _firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage;

            for (int i = 0; i < Devices.Count; i++)
            {
                Devices[i].Visible = (i >= _firstDeviceIndex && i < nb);
            }
        }

        private int GetIndex(DeviceWidget dw)
        {
            // Finds the sorted index by matching DevicePosition rather than the object itself,
            // skipping AddDeviceWidget entries; the first match wins, and -1 means none.
            int position = -1;
            for (int i = 0; i < this.Devices.Count; i++)
            {
                if ((!(Devices[i] is AddDeviceWidget)) && (dw.DevicePosition == Devices[i].DevicePosition))
                {
                    position = i;
                    break;
                }
            }
            return position;
        }

        /// <summary>
        /// Sort the device list and reorder widgets on the screen following the order (index+orientation+resolution)
        /// </summary>
        public void SortDevices()
        {
            // After sorting, widgets are repositioned to their new indexes and bound listeners are
            // notified.
            this.Devices.Sort(DeviceWidgetComparer.Instance);
            OrganizeWidgets();
            OnBoundChanged(this, new EventArgs());
        }

        /// <summary>
        /// Add a new devicewidget from a device, select it might be removed not very thread safe
        /// </summary>
        public DeviceWidget AddNewDevice(Device d)
        {
            // The widget is sorted into place before ShowExpandedDevice, because the expanded
            // index comes from GetIndex on the sorted list.
            DeviceWidget dw = DeviceWidget.Create(d, 0, _deviceHeight);
            AddDevice(dw);
            SortDevices();
            ShowExpandedDevice(dw);
            this.Refresh();
            return dw;
        }

        /// <summary>
        /// Remove the given device widget
        /// </summary>
        /// <param name="dw">The device widget</param>
        public void RemoveDeviceWidget(DeviceWidget dw)
        {
            // The index must be taken before removal, since the removed widget can no longer be
            // found afterwards.
            int position = GetIndex(dw);

            Devices.Remove(dw);
            Controls.Remove(dw);
            dw.Dispose();

            // With no devices left, the trivial command is switched off.
            if (Devices.Count == 0)
            {
                KeyTouchApplication.UserSettings.TrivialCommand = false;

            }

            // When the current page no longer has a first device, the view steps back one page.
            // Example: 9 devices, 4 per page, first 8: after one removal 8 >= 8, so first becomes
            // 4.
            if (((position >= 0) && (this.Devices.Count > 0) && (_firstDeviceIndex >= Devices.Count)))
            {
                _firstDeviceIndex -= KeyTouchApplication.UserSettings.DevicesPerPage;
            }

            SortDevices();
            OnBoundChanged(this, new EventArgs());
            CheckNavigationArrows();
            ShowCurrentPage();
            ChangeTitleFromCurrentTab();
            Refresh();
        }

        /// <summary>
        /// Clears the current widgets and recreates the ones from the UserSettings
        /// </summary>
        public void PopulateFromUserSettingsDevices()
        {
            // Removes and disposes all widgets, rebuilds them from the settings, switches to
            // runtime without the user settings, then Reset contracts, lays out and retitles.
            Clear();
            InitializeWidgets();

            KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
            KeyTouchApplication.Desktop.ShowUserSettings = false;

            Reset();
        }

        /// <summary>
        /// Clears devices widgets collection
        /// </summary>
        public void Clear()
        {
            // Each widget leaves Controls and is disposed in the loop; Devices is cleared only
            // afterwards, because changing a list during its own foreach throws.
            foreach (DeviceWidget dw in Devices)
            {
                Controls.Remove(dw);
                dw.Dispose();
            }

            Devices.Clear();
        }

        /// <summary>
        /// Show the selected device widget in expanded mode
        /// </summary>
        /// <param name="deviceWidget">The Device widget to expand</param>
        public void ShowExpandedDevice(DeviceWidget deviceWidget)
        {
            // The header is set before the widget is checked, so an unknown widget still changes
            // the title. In configuration mode the DeviceID is prefixed, e.g. "12 Lamp".
            KeyTouchApplication.Desktop.Header.TitleText = (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration ? deviceWidget.DeviceID + " " :
                string.Empty) + deviceWidget.DeviceName;

            _selectedDeviceIndex = this.GetIndex(deviceWidget);

            // A widget not found by GetIndex leaves the view as it was, neither expanded nor
            // hidden.
            if (SelectedDevice == null)
            {
                return;
            }

            _isExpanded = true;
            ChangeDeviceWidgetsVisibility(false);
            DeviceWidget dw = SelectedDevice;

            dw.Visible = true;
            // The page arrows are hidden while one device is expanded, and back is enabled to
            // return to the page.
            KeyTouchApplication.Desktop.SetNavigationArrowsVisible(false);

            KeyTouchApplication.Desktop.Header.IsBackEnabled = true;

            // Set Page
            if (_selectedDeviceIndex >= _firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage)
            {
                // Moves the page start in whole pages until it holds the selected device. Example:
                // 4 per page, first 0, selected 9 gives 4, then 8.
                while (_selectedDeviceIndex >= _firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage)
                {
                    _firstDeviceIndex += KeyTouchApplication.UserSettings.DevicesPerPage;
                }
            }
            else if (_selectedDeviceIndex < _firstDeviceIndex)
            {
                while (_selectedDeviceIndex < _firstDeviceIndex)
                {
                    _firstDeviceIndex -= KeyTouchApplication.UserSettings.DevicesPerPage;
                }
            }

            // The widget is told it is now expanded, and the area is repainted.
            dw.RaiseModeChange(true);
            Refresh();
        }

        /// <summary>
        /// Change the active widget from an expanded mode to the default one.
        /// </summary>
        public void ShowContracted()
        {
            // The flag is cleared first so CheckNavigationArrows below uses the contracted rules.
            _isExpanded = false;

            {
                // The expanded widget is told to contract only when one is selected, the list is
                // not empty and no buffer refresh is running; the selection is then reset to -1,
                // which makes SelectedDevice null.
                if (_selectedDeviceIndex != -1 && Devices.Count > 0 && !KeyTouchApplication.RefreshingBuffer)
                {
                    SelectedDevice.RaiseModeChange(false);
                    _selectedDeviceIndex = -1;
                }
                ShowCurrentPage();
                KeyTouchApplication.Desktop.SetNavigationArrowsVisible(true);
                CheckNavigationArrows();
            }
            Refresh();
        }

        /// <summary>
        /// restore to the runtime mode depending on the orientation
        /// </summary>
        public void Reset()
        {
            // Restores the runtime view: contracts any expanded device, re-lays out, and updates
            // the arrows, visible page and title.
            if (_isExpanded)
            {
                ShowContracted();
            }
            OrganizeWidgets();
            CheckNavigationArrows();
            ShowCurrentPage();
            ChangeTitleFromCurrentTab();
        }

        /// <summary>
        /// Invalidate all the buffers of all device widgets
        /// </summary>
        public static void InvalidateAllBuffers(Boolean pInvalidateContractedRuntime, Boolean pInvalidateContractedConfiguration)
        {
            // Static, so it works on the desktop's DevicesListWidget rather than any instance, and
            // always passes true as the third argument.
            if (KeyTouchApplication.Desktop.DevicesListWidget.Devices != null)
            {
                for (int lIndice = 0; lIndice < KeyTouchApplication.Desktop.DevicesListWidget.Devices.Count; lIndice++)
                {
                    KeyTouchApplication.Desktop.DevicesListWidget.Devices[lIndice].InvalidateBuffers(pInvalidateContractedRuntime, pInvalidateContractedConfiguration, true);
                }
            }
        }

        /// <summary>
        /// Refresh all the device widgets
        /// </summary>
        public static void RefreshAllBuffers(Boolean pRefreshContractedRuntime, Boolean pRefreshContractedConfiguration)
        {
            // Same walk as InvalidateAllBuffers but refreshes the buffers, passing false as the
            // third argument.
            if (KeyTouchApplication.Desktop.DevicesListWidget.Devices != null)
            {
                for (int lIndice = 0; lIndice < KeyTouchApplication.Desktop.DevicesListWidget.Devices.Count; lIndice++)
                {
                    KeyTouchApplication.Desktop.DevicesListWidget.Devices[lIndice].RefreshBuffers(pRefreshContractedRuntime, pRefreshContractedConfiguration, false);
                }
            }
        }

        #endregion


        #region Drawing

        /// <summary>
        /// Draws the DevicesListWidget
        /// </summary>
        /// <param name="gx">The Graphics object</param>
        public override void Draw(Graphics gx)
        {
            // CanDraw is switched off by OnAppOutOfSleep while it restores state, and every branch
            // below is skipped meanwhile.
            if (CanDraw)
            {
                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
                {
                    if (_animationMode == Animation.Next)
                    {
                        // Next animation repaints from the old first device through the end of the
                        // new page. Example: 6 devices, 4 per page, old first 0, new first 4: max
                        // = 6 - 4 = 2, so devices 0 to 5 are drawn.
                        int max = (_firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage > Devices.Count ? Devices.Count - _firstDeviceIndex : KeyTouchApplication.UserSettings.DevicesPerPage);

                        for (int i = _oldFirstDeviceIndex; i < _firstDeviceIndex + max; i++)
                        {
                            this.Devices[i].RefreshBufferContractedRuntime(gx);
                        }
                    }
                    else if (_animationMode == Animation.Previous)
                    {
                        // Previous animation: the old page may be the last, partial one. Example:
                        // 6 devices, old first 4: 8 > 6 gives 6 % 4 = 2, so with new first 0
                        // devices 0 to 5 are drawn.
                        int actualmax = (_oldFirstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage > Devices.Count ?
                            Devices.Count % KeyTouchApplication.UserSettings.DevicesPerPage : KeyTouchApplication.UserSettings.DevicesPerPage);

                        for (int i = _firstDeviceIndex; i < _oldFirstDeviceIndex + actualmax; i++)
                        {
                            this.Devices[i].RefreshBufferContractedRuntime(gx);
                        }
                    }
                    else if (IsExpanded)
                    {
                        // Expanded view draws only the selected device.
                        if (_selectedDeviceIndex > -1)
                        {
                            Devices[_selectedDeviceIndex].DrawInternal(gx);
                        }
                    }
                    else if (!KeyTouchApplication.Desktop.ActivityWidget.TimerEnable || _drawDevice)
                    {
                        int finalpos = (_firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage > Devices.Count ? Devices.Count : (_firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage));
                        
                        
                        try
                        {
                            for (int i = 0; i < Devices.Count; i++)
                            {
                                // While a restoration is running, runtime mode is forced and the
                                // buffers are redrawn with the last argument false; the flag is
                                // cleared once every device has been drawn.
                                if (KeyTouchApplication.RestorationInProgress)
                                {
                                    KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
                                }

                                if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                                {
                                    // Every widget is redrawn with a flag telling whether it lies
                                    // on the current page, and its visibility follows the same
                                    // flag.
                                    Devices[i].RefreshBufferContractedConfiguration(gx, (i >= _firstDeviceIndex && i < finalpos), !KeyTouchApplication.RestorationInProgress);
                                }
                                else
                                { Devices[i].RefreshBufferContractedRuntime(gx, (i >= _firstDeviceIndex && i < finalpos), !KeyTouchApplication.RestorationInProgress); }
                                Devices[i].Visible = (i >= _firstDeviceIndex && i < finalpos);
                                Devices[i].IsExpanded = false;
                            }
                            // An ArgumentOutOfRangeException in the loop skips this line, so
                            // RestorationInProgress stays set until a later pass completes.
                            KeyTouchApplication.RestorationInProgress = false;
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                        }
                        _drawDevice = !KeyTouchApplication.Desktop.ActivityWidget.TimerEnable;
                    }

                }
                else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait &&
                    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
                {
                    // Portrait Four uses the same animation ranges, expanded branch and contracted
                    // redraw as landscape Four.
                    if (_animationMode == Animation.Next)
                    {
                        int max = (_firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage > Devices.Count ?
                            Devices.Count - _firstDeviceIndex : KeyTouchApplication.UserSettings.DevicesPerPage);
                        for (int i = _oldFirstDeviceIndex; i < _firstDeviceIndex + max; i++)
                        {
                            this.Devices[i].RefreshBufferContractedRuntime(gx);
                        }
                    }
                    else if (_animationMode == Animation.Previous)
                    {
                        int actualmax = (_oldFirstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage > Devices.Count ?
                            Devices.Count % KeyTouchApplication.UserSettings.DevicesPerPage : KeyTouchApplication.UserSettings.DevicesPerPage);
                        for (int i = _firstDeviceIndex; i < _oldFirstDeviceIndex + actualmax; i++)
                        {
                            this.Devices[i].RefreshBufferContractedRuntime(gx);
                        }
                    }
                    else if (IsExpanded)
                    {
                        if (_selectedDeviceIndex > -1)
                        {
                            Devices[_selectedDeviceIndex].DrawInternal(gx);
                        }
                    }
                    else if (!KeyTouchApplication.Desktop.ActivityWidget.TimerEnable || _drawDevice)
                    {
                        int finalpos = (_firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage > Devices.Count ? Devices.Count : (_firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage));
                        try
                        {
                            for (int i = 0; i < Devices.Count; i++)
                            {
                                if (KeyTouchApplication.RestorationInProgress)
                                {
                                    KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
                                }
                                if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                                {
                                    Devices[i].RefreshBufferContractedConfiguration(gx, (i >= _firstDeviceIndex && i < finalpos), !KeyTouchApplication.RestorationInProgress);
                                }
                                else
                                { Devices[i].RefreshBufferContractedRuntime(gx, (i >= _firstDeviceIndex && i < finalpos), !KeyTouchApplication.RestorationInProgress); }
                                Devices[i].Visible = (i >= _firstDeviceIndex && i < finalpos);
                                Devices[i].IsExpanded = false;
                            }
                            KeyTouchApplication.RestorationInProgress = false;

                        }
                        catch (ArgumentOutOfRangeException)
                        {
                        }
                        _drawDevice = !KeyTouchApplication.Desktop.ActivityWidget.TimerEnable;
                    }
                }
                else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && 
                    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    if (_animationMode == Animation.Previous || _animationMode == Animation.Next)
                    {
                        // Landscape Eight slides pre-rendered page images: the page of the new
                        // first device, plus the page after it when going to Previous or before it
                        // when going to Next. Each is drawn whole at its own AbsoluteLeft just
                        // below the header.
                        int nextpage = Devices[_firstDeviceIndex].PageIndex;
                        int prevpage = -1;
                        if (_animationMode == Animation.Previous)
                        {
                            prevpage = nextpage + 1;
                        }
                        else
                        {
                            prevpage = nextpage - 1;
                        }

                        gx.DrawImage(KeyTouchApplication.Desktop.BufferedWidgetViews[nextpage].DeviceListView,
                            new Rectangle(KeyTouchApplication.Desktop.BufferedWidgetViews[nextpage].AbsoluteLeft, KeyTouchApplication.Desktop.Header.Height,
                            KeyTouchApplication.Desktop.BufferedWidgetViews[nextpage].DeviceListView.Width,
                            KeyTouchApplication.Desktop.BufferedWidgetViews[nextpage].DeviceListView.Height),
                            new Rectangle(0, 0, KeyTouchApplication.Desktop.BufferedWidgetViews[nextpage].DeviceListView.Width, KeyTouchApplication.Desktop.BufferedWidgetViews[nextpage].DeviceListView.Height), GraphicsUnit.Pixel);

                        gx.DrawImage(KeyTouchApplication.Desktop.BufferedWidgetViews[prevpage].DeviceListView, new Rectangle(KeyTouchApplication.Desktop.BufferedWidgetViews[prevpage].AbsoluteLeft,
                            KeyTouchApplication.Desktop.Header.Height, KeyTouchApplication.Desktop.BufferedWidgetViews[prevpage].DeviceListView.Width,
                            KeyTouchApplication.Desktop.BufferedWidgetViews[prevpage].DeviceListView.Height),
                            new Rectangle(0, 0, KeyTouchApplication.Desktop.BufferedWidgetViews[prevpage].DeviceListView.Width,
                                KeyTouchApplication.Desktop.BufferedWidgetViews[prevpage].DeviceListView.Height), GraphicsUnit.Pixel);
                    }
                    else if (_isExpanded)
                    {
                        // Outside an animation, landscape Eight draws the expanded device, or the
                        // contracted page, the same way as the other layouts.
                        if (_selectedDeviceIndex > -1)
                        {
                            Devices[_selectedDeviceIndex].DrawInternal(gx);
                        }
                    }
                    else if (!KeyTouchApplication.Desktop.ActivityWidget.TimerEnable || _drawDevice)
                    {
                        int finalpos = (_firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage > Devices.Count ? Devices.Count : (_firstDeviceIndex + KeyTouchApplication.UserSettings.DevicesPerPage));
                        try
                        {
                            for (int i = 0; i < Devices.Count; i++)
                            {
                                if (KeyTouchApplication.RestorationInProgress)
                                {
                                    KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
                                }

                                if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                                {
                                    Devices[i].RefreshBufferContractedConfiguration(gx, (i >= _firstDeviceIndex && i < finalpos), !KeyTouchApplication.RestorationInProgress);
                                }
                                else
                                { Devices[i].RefreshBufferContractedRuntime(gx, (i >= _firstDeviceIndex && i < finalpos), !KeyTouchApplication.RestorationInProgress); }
                                Devices[i].Visible = (i >= _firstDeviceIndex && i < finalpos);
                                Devices[i].IsExpanded = false;
                            }
                            KeyTouchApplication.RestorationInProgress = false;
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                        }
                        _drawDevice = !KeyTouchApplication.Desktop.ActivityWidget.TimerEnable;
                    }
                }
            }
        }

        /// <summary>
        /// Invalidates the devices list view widget bounds (with itself inflated by 6)
        /// </summary>
        public override void Refresh()
        {
            // Invalidates the list bounds grown by 6 pixels above and below, e.g. Y 50 and height
            // 300 become Y 44 and height 312.
            Rectangle rect = this.AbsoluteBounds;
            rect.Inflate(0, 6);
            this.Refresh(rect);
        }


        #endregion

        #endregion
        #region IDisposable Members
        public override void Dispose()
        {
            // Child widgets are disposed first; the device widgets are then unhooked from this
            // list's button handlers.
            foreach (Widget w in this.Controls)
            {
                w.Dispose();
            }

            foreach (DeviceWidget dw in Devices)
            {
                if (dw != null)
                {
                    dw.Dispose();
                    dw.DeleteButtonPressed -= new EventHandler(dw_DeleteButtonPressed);
                    dw.MoveButtonPressed -= new EventHandler(dw_MoveButtonPressed);

                }
            }
            this.Controls.Clear();
            this.Devices.Clear();

            // Each handler is removed with a new delegate of the same method on this instance;
            // delegate equality compares target and method, so this detaches the handler the
            // constructor added.
            KeyTouchApplication.ApplicationModeChanged -= new EventHandler(KeyTouchApplicationApplicationModeChanged);
            KeyTouchApplication.Desktop.NextPage -= new EventHandler(NextPageHandler);
            KeyTouchApplication.Desktop.PreviousPage -= new EventHandler(PreviousPageHandler);
            KeyTouchApplication.Desktop.Footer.TabPressed -= new EventHandler<TabPressedEventArgs>(PageChangedHandler);
            KeyTouchApplication.WakeUp -= new EventHandler<WakeUpEventArgs>(OnAppWakeUp);
            ScreenSaverWidget.OutOfSleep -= new EventHandler<EventArgs>(OnAppOutOfSleep);

            // Disposes a widget still left on the parent's Tag by the clone or move flows; the Tag
            // is assumed to hold a DeviceWidget.
            if (Parent.Tag != null)
            {
                ((DeviceWidget)Parent.Tag).Dispose();
            }
            base.Dispose();
        }

        #region Timer
        protected HiResTimer _timer;
        protected readonly int TIMERVALUE_EMPTY = -1;
        protected long _timerValue;

        #endregion

        /// <summary>
        /// Counter used by AddDevice to name widgets; it only increases.
        /// </summary>
        private int index = 0;

        private YesNoPopup _delDevicePopup;
        private YesNoPopup _cloneDevicePopup;
        /// <summary>
        /// Widget awaiting delete confirmation, set by dw_DeleteButtonPressed and cleared on a
        /// non-Yes answer.
        /// </summary>
        private DeviceWidget _editedDevice;
        /// <summary>
        /// Sorted device widgets; _firstDeviceIndex, _selectedDeviceIndex and the static buffer
        /// helpers all index this list.
        /// </summary>
        public WidgetCollection<DeviceWidget> Devices;

        private object _lock = new object();
        #endregion
    }
}

/*
 * Runs the full-screen touch desktop. It owns the header, footer, date bar, navigation arrows,
 * device list, user-settings page, keyboard, popups, screen saver and wait animation, and paints
 * them all into one back buffer that OnPaint then copies to the screen. InitializeWidgets must run
 * after construction and before any real drawing, because the back buffer and every widget are
 * created there; until then OnPaint only clears the form. Touches enter through OnMouseDown and
 * are routed by application mode to the visible widgets, while moves and releases go only to a
 * widget registered with RegisterConsumer. Header, footer and arrow events drive navigation,
 * leaving configuration, USB restore and backup, and the trivial command sent to the bus. Long
 * jobs run on worker threads under the Paused flag, and UI changes come back to the window thread
 * through Invoke, guarded by the overridden InvokeRequired.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Braroren.KeyTouch.Plugin;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;




namespace Braroren.KeyTouch
{
    /// <summary>
    /// Représente le plateau de l'application, où sont affichés les widgets.
    /// </summary>
    public class DesktopForm : Form
    {
        /// <summary>
        /// Compared against DateTime.Ticks, which count 100 ns units, so 3,000,000,000 ticks is 300
        /// seconds. A second trivial press on a shutter or blind within that window sends its stop
        /// command instead of a move.
        /// </summary>
        const long _DELAY_BETWEEN_TWO_TRIVIAL_COMMANDS = 3000000000;
        /// <summary>
        /// Indique que la page suivante est à afficher.
        /// </summary>
        public event EventHandler NextPage;
        /// <summary>
        /// Indique que la page précédente est à afficher.
        /// </summary>
        public event EventHandler PreviousPage;
        /// <summary>
        /// Indique que le mode d'attente a été changé.
        /// </summary>
        public event EventHandler PausedChanged;

        #region Properties

        #region _activity

        /// <summary>
        /// Wait animation shown while Paused is true. It must exist before Paused is first set,
        /// because the setter starts and stops its animation; InitializePauseMode creates it.
        /// </summary>
        ActivityWidget _activity;

        /// <summary>
        /// Récupère le widget de gestion de l'activité.
        /// </summary>
        public ActivityWidget ActivityWidget
        {
            get { return _activity; }
        }

        #endregion

        #region _backBuffer

        /// <summary>
        /// Off-screen bitmap the size of the client area. Every paint first draws the widgets into
        /// it, then copies the clipped part to the screen. It is null until InitializeWidgets calls
        /// CreateBackBuffer, and until then OnPaint only clears with BackColor.
        /// </summary>
        private Bitmap _backBuffer;

        /// <summary>
        /// Récupère ou définit le buffer sur lequel sont dessinés les widgets.
        /// </summary>
        public Bitmap BackBuffer
        {
            get { return _backBuffer; }
            set { _backBuffer = value; }
        }

        #endregion

        #region _bufferedWidgetViews

        List<CDevicesListViewBuffered> _bufferedWidgetViews = null;

        /// <summary>
        /// Récupère ou définit la liste des vues tamponnées des widgets.
        /// </summary>
        public List<CDevicesListViewBuffered> BufferedWidgetViews
        {
            get { return _bufferedWidgetViews; }
            set { _bufferedWidgetViews = value; }
        }

        #endregion

        #region _footer

        private FooterWidget _footer;

        /// <summary>
        /// Récupère le widget représentant le pied de fenêtre.
        /// </summary>
        public FooterWidget Footer
        {
            get { return _footer; }
        }

        #endregion

        #region _header

        private HeaderWidget _header;

        /// <summary>
        /// Récupère le widget représentant l'entête de fenêtre.
        /// </summary>
        public HeaderWidget Header
        {
            get { return _header; }
        }

        #endregion

        #region _dateTimeBar

        private DateTimeBarWidget _dateTimeBar;

        /// <summary>
        /// Get the date time widget.
        /// </summary>
        public DateTimeBarWidget DateTimeBar
        {
            get { return _dateTimeBar; }
        }

        #endregion

        #region _forward

        private ButtonWidget _forward;

        /// <summary>
        /// Récupère le widget de flèche avant.
        /// </summary>
        public ButtonWidget ForwardButton
        {
            get { return _forward; }
        }

        #endregion

        #region _backward

        private ButtonWidget _backward;

        /// <summary>
        /// Récupère le widget de flèche arrière.
        /// </summary>
        public ButtonWidget BackwardButton
        {
            get { return _backward; }
        }

        #endregion

        #region _showUserSettings

        /// <summary>
        /// Récupère ou définit une valeur indiquant si la page des réglages utilisateurs est affichée.
        /// </summary>
        public bool ShowUserSettings
        {
            get
            {
                return _userSettingsWidget.Visible;
            }
            // Keeps the settings page and the device list mutually exclusive: showing one hides
            // the other. The draw and touch paths choose between them by reading this flag.
            set
            {
                _userSettingsWidget.Visible = value;
                _devicesListWidget.Visible = !value;
            }
        }

        #endregion

        #region _userSettings

        /// <summary>
        /// Récupère la page des réglages utilisateur.
        /// </summary>
        public UserSettingsWidget UserSettings
        {
            get { return _userSettingsWidget; }
        }

        #endregion

        #region _devicesListWidget

        /// <summary>
        /// Get/Set the page containing the devices.
        /// </summary>
        public DevicesListWidget DevicesListWidget
        {
            get { return _devicesListWidget; }
            set { _devicesListWidget = value; }
        }

        #endregion

        #region _middleBounds

        /// <summary>
        /// Copied from the style sheet in InitializeWidgets; it stays an empty rectangle until that
        /// call.
        /// </summary>
        private Rectangle _middleBounds;

        /// <summary>
        /// Récupère la dimension de la zone centrale (sans les flèches).
        /// </summary>
        public Rectangle MiddleBounds
        {
            get { return _middleBounds; }
        }

        #endregion

        #region _middleBoundsWithoutNavigationArrows

        private Rectangle _middleBoundsWithoutNavigationArrows;

        /// <summary>
        /// Récupère la dimension de la zone centrale (avec les flèches).
        /// </summary>
        public Rectangle MiddleBoundsWithoutNavigationArrows
        {
            get { return _middleBoundsWithoutNavigationArrows; }
        }

        #endregion

        #region IsInCleaningScreen

        /// <summary>
        /// Tells if the application is in the cleaning screen.
        /// </summary>
        public bool IsInCleaningScreen { get; set; }

        #endregion

        #region Popup

        /// <summary>
        /// Get/Set the popup.
        /// </summary>
        public PopupWidget Popup { get; set; }

        #endregion

        #region Keyboard

        private KeyboardWidget _keyboard;

        /// <summary>
        /// Get the keyboard.
        /// </summary>
        public KeyboardWidget Keyboard
        {
            get { return this._keyboard; }
        }

        #endregion

        /// <summary>
        /// As WinForms answers on Windows: no invoke while the form has no window (Mono answers true once it had one),
        /// so a thread of a stopped panel runs its action on the disposed desktop instead of throwing.
        /// </summary>
        public new bool InvokeRequired
        {
            get { return IsHandleCreated && base.InvokeRequired; }
        }

        #region _paused

        /// <summary>
        /// Get/Set the paused state.
        /// </summary>
        public bool Paused
        {
            get { return _paused; }
            // Order matters here. The animation is started or stopped first. A forced redraw is
            // then requested, because a plain DesktopInvalidate is skipped while paused and the
            // overlay would never appear. Only after that are PausedChanged handlers told. The
            // setter is also called from worker threads: the redraw is marshalled to the window
            // thread, but the handlers run on the caller's thread.
            set
            {
                _paused = value;

                if (value)
                    this.StartWaitAnimation();
                else
                {
                    if (this.Header.Visible)
                        this.Header.Visible = true;

                    this.StopWaitAnimation();
                }

                DesktopInvalidate(Rectangle.Empty, true);

                OnPausedChanged();
            }
        }

        #endregion

        #region ScreenSaverWidget

        private ScreenSaverWidget _screenSaverWidget;
        /// <summary>
        /// Gets or sets the Screen Saver.
        /// </summary>
        public ScreenSaverWidget ScreenSaverWidget
        {
            get => _screenSaverWidget;
            set => _screenSaverWidget = value;
        }

        #endregion

        #region ConfigChangedRebuildBinary

        /// <summary>
        /// HeaderBackPressed checks this flag when leaving the top of the menu. It then clears the
        /// flag and rewrites the binary settings between a pause and an unpause.
        /// </summary>
        public bool ConfigChangedRebuildBinary { get; set; }

        #endregion

        #region Background

        private Image _background;

        public Image Background
        {
            get { return _background; }
            // Only the field is replaced, and the previous image is not disposed here.
            // ResetBackground is the path that disposes the current wallpaper.
            set
            {
                if (_background != value)
                {
                    _background = value;
                }
            }
        }

        #endregion

        #region Consumer

        /// <summary>
        /// Widget that currently receives mouse moves and releases. RegisterConsumer sets it and
        /// UnregisterConsumer clears it; while it is null, those events are dropped.
        /// </summary>
        private Widget _consumer;
        /// <summary>
        /// Get the current consumer.
        /// </summary>
        public Widget Consumer
        {
            get { return _consumer; }
            private set { _consumer = value; }
        }

        #endregion

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Exceptions thrown while disposing the container or the form itself are logged and
            // swallowed, so teardown never passes a failure up to its caller.
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                KeyTouchApplication.Log("Dispose du Desktop", ex);
            }
        }

        /// <summary>
        /// Sets up a borderless 480 by 272 form with no control box. The constructor then replaces
        /// this size with the one from the user settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 272);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DesktopForm";
            this.Text = "DesktopForm";
            this.Load += new System.EventHandler(this.DesktopForm_Load);
            this.Closed += new System.EventHandler(this.DesktopForm_Closed);
            this.ResumeLayout(false);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Every key press goes to the on-screen keyboard widget, which InitializeWidgets
            // creates. The base handler is not called.
            Keyboard.OnKeyHookDown(e);
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DesktopForm()
        {
            InitializeComponent();
            // Position and size are set before CreateHandle below, so the window is created at the
            // top-left corner with the configured bounds.
            StartPosition = FormStartPosition.Manual;
            Location = new Point(0, 0);
            TopMost = false;
            Width = KeyTouchApplication.UserSettings.CurrentWidth;
            Height = KeyTouchApplication.UserSettings.CurrentHeight;
            // the window belongs to the thread that builds the desktop: a panel thread drawing on it first (CreateGraphics)
            // would make it its own, and every Invoke would then wait for that thread
            CreateHandle();
            // Subscribes to global application events. The bus handler is kept in a field so the
            // finalizer can remove that exact delegate instance.
            KeyTouchApplication.ApplicationModeChanged += new EventHandler(KeyTouchApplication_ApplicationModeChanged);
            KeyTouchApplication_BusStatusChangedHandler = new EventHandler<BusStatusChangedEventArgs>(KeyTouchApplication_BusStatusChanged);
            KeyTouchApplication.BusStatusChanged += KeyTouchApplication_BusStatusChangedHandler;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DesktopForm()
        {
            // Removes the global subscriptions. A new delegate to the same instance method
            // compares equal, so the mode handler is removed as well.
            KeyTouchApplication.ApplicationModeChanged -= new EventHandler(KeyTouchApplication_ApplicationModeChanged);
            KeyTouchApplication.BusStatusChanged -= KeyTouchApplication_BusStatusChangedHandler;
        }

        /// <summary>
        /// Method : KeyTouchApplication_BusStatusChanged
        /// Sender method : KeyTouchApplcation
        /// Event : BusStatusChanged
        /// 
        /// AI layer send a BusDisconnect event when the Eib connection changed.
        /// Update the device descriptor if the eib bin has changed and put the app in waiting
        /// mode if the ETS downloaded is in progress.        
        /// </summary>
        private void KeyTouchApplication_BusStatusChanged(object sender, BusStatusChangedEventArgs e)
        {
            KeyTouchApplication.Log("BusDisconnected : desktopform");
            try
            {
                // When the settings page has flagged itself open, an alert is shown. Closing that
                // alert leaves configuration the USB way, which afterwards offers a USB backup.
                if (KeyTouchApplication.isUserSettingsWidget)
                {
                    AlertPopup apop = new AlertPopup();
                    apop.Show(KeyTouchApplication.Translation.GetText("Error.BusDisconnected"));
                    apop.Closed += (a, b) =>
                    {
                        YesNoPopupClosedOutOfConfig(true);
                    };
                }

                // The ETS timer state is read before the timer is stopped, so the worker below
                // still knows that a download was in progress.
                bool ETSDownloading = KeyTouchApplication.IsETSTimerRunning();
                KeyTouchApplication.StopETSTimer();
                // The interface check and a possible re-initialization run on a worker thread. The
                // static updateLock serializes them when several bus events arrive close together,
                // across every desktop instance.
                new Thread(delegate()
                {
                    bool isEIBInterfaceUpdated;
                    lock (updateLock)
                    {
                        isEIBInterfaceUpdated = KnxLinking.TranscoderKNX.theUniqueInstance.AI_CheckInterfKNXContext();
                        // Re-initialization runs when an ETS download was in progress, or when the
                        // bus reported a system reset and the interface check returned true. A
                        // reset without that result skips re-initialization.
                        if (ETSDownloading || (e.DisconnectionCause == KnxLinking.TranscoderKNX.EDisconnectionCause.SystemReset && isEIBInterfaceUpdated != false))// Backup done during eib initialization
                        {
                            KeyTouchApplication.Log("BusDisconnected : KeyTouchapplication : ETSDownloading or (SystemReset && updateNeeded ");
                            KeyTouchApplication.EibInitialization(isEIBInterfaceUpdated);
                        }

                        // While a save or an import is running the pause is kept. Otherwise it is
                        // lifted from this worker thread, and the Paused setter marshals its
                        // redraw to the window thread.
                        if (!KeyTouchApplication.isSavingConfig && !KeyTouchApplication.isImportingConfig)
                        {
                            KeyTouchApplication.Desktop.Paused = false;
                        }

                    } //end lock
                })
                .Start();
            }
            catch (System.InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Method : KeyTouchApplication_ApplicationModeChanged
        /// Sender method : KeyTouchApplcation
        /// Event : ApplicationModeChanged
        /// 
        /// Redraw when the SleepMode has changed.
        /// </summary>
        private void KeyTouchApplication_ApplicationModeChanged(object sender, EventArgs e)
        {
            this.DesktopInvalidate();
            // Every mode change triggers a redraw. Entering Sleep also disables the header back
            // button.
            if (KeyTouchApplication.ApplicationMode == ApplicationMode.Sleep)
            {
                Header.IsBackEnabled = false;
            }
        }

        #region Events handlers

        /// <summary>
        /// Method : OnMouseDown
        /// Sender method : Widget
        /// Event : MouseDown
        /// 
        /// Handles the MouseDown of the OnMouseDown.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            CustomMouseEventArgs pCustomArgs = new CustomMouseEventArgs(e);

            // Touches are ignored entirely during the cleaning screen or a pause, so no widget
            // reacts while a worker thread holds the pause.
            if (!IsInCleaningScreen && !Paused)
            {
                // Any accepted touch re-enables the keyboard hook, if the on-screen keyboard is
                // visible and currently disabled.
                EnableHook();
                switch (KeyTouchApplication.ApplicationMode)
                {
                    // In Sleep, only the screen saver receives the touch.
                    case ApplicationMode.Sleep:
                        _screenSaverWidget.RaiseOnMouseDown(pCustomArgs);
                        break;
                    case ApplicationMode.Runtime:
                    case ApplicationMode.Configuration:

                        // An open popup is modal and receives the touch alone. Otherwise the
                        // header, footer and both arrows all get the same arguments, the keyboard
                        // gets them only while visible, and exactly one of the settings page or
                        // the device list gets them, chosen by ShowUserSettings.
                        if (Popup == null)
                        {

                            Header.RaiseOnMouseDown(pCustomArgs);
                            Footer.RaiseOnMouseDown(pCustomArgs);

                            BackwardButton.RaiseOnMouseDown(pCustomArgs);
                            ForwardButton.RaiseOnMouseDown(pCustomArgs);
                            if (Keyboard.Visible)
                            {
                                Keyboard.RaiseOnMouseDown(pCustomArgs);
                            }

                            if (ShowUserSettings)
                            {
                                UserSettings.RaiseOnMouseDown(pCustomArgs);
                            }
                            else
                            {
                                DevicesListWidget.RaiseOnMouseDown(pCustomArgs);
                            }
                        }
                        else
                        {
                            Popup.RaiseOnMouseDown(pCustomArgs);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Method : OnMouseDownNull
        /// Sender method : DesktopForm
        /// Event : MouseDownNull
        /// 
        /// Handles the MouseDownNull of the OnMouseDown.
        /// </summary>
        public void OnMouseDownNull()
        {
            // Builds a single left click at client point (1, 1) with zero wheel delta. It then
            // goes through the same routing as a real touch.
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
        }


        /// <summary>
        /// Method : OnMouseUp
        /// Sender method : Widget
        /// Event : MouseUp
        /// 
        /// Handles the MouseUp of the OnMouseUp.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Only the registered consumer sees releases. With no consumer the event is dropped,
            // and the base handler is not called.
            if (_consumer != null)
            {
                CustomMouseEventArgs pCustomArgs = new CustomMouseEventArgs(e);
                _consumer.RaiseOnMouseUp(pCustomArgs);
            }
        }

        /// <summary>
        /// Method : OnMouseMove
        /// Sender method : Widget
        /// Event : MouseMove
        /// 
        /// Handles the MouseMove of the OnMouseMove.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moves follow the same rule as releases: they are delivered to the consumer only, or
            // dropped when there is none.
            if (_consumer != null)
            {
                CustomMouseEventArgs pCustomArgs = new CustomMouseEventArgs(e);
                _consumer.RaiseOnMouseMove(pCustomArgs);
            }
        }

        private void OnNextPage()
        {
            // Raised from the forward arrow's MouseDown. The null check keeps it silent when
            // nobody has subscribed.
            if (NextPage != null)
            {
                NextPage(this, new EventArgs());
            }

        }

        private void OnPreviousPage()
        {
            if (PreviousPage != null)
            {
                PreviousPage(this, new EventArgs());
            }
        }

        private void Backward_MouseDown(object sender, CustomMouseEventArgs e)
        {
            OnPreviousPage();
        }

        private void Forward_MouseDown(object sender, CustomMouseEventArgs e)
        {
            OnNextPage();
        }

        private void OnPausedChanged()
        {
            if (PausedChanged != null)
            {
                PausedChanged(this, new EventArgs());
            }
        }

        private void Header_UserSettingsPressed(object sender, EventArgs e)
        {
            // Opening the menu clears the system-settings flag, collapses an expanded device and
            // switches the header title to its menu width before the page is shown.
            USSettingsSystemWidget._inUSSettingsSystem = false;
            if (_devicesListWidget.IsExpanded)
            {
                _devicesListWidget.ShowContracted();
            }
            Header.TitleWidth = Header.TitleWidthInUserSetting;

            // In debug mode while configuring, the menu is not opened directly. The shared yes/no
            // popup asks whether to leave configuration, and YesNoPopup_Closed_OutOfConfig
            // continues only on Yes.
            if (KeyTouchApplication.DebugMode)
            {
                if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                {
                    _yesNoPopup.Title = "OutOfConfig.Popup.Title";
                    _yesNoPopup.QuestionText = "OutOfConfig.Popup.Question";
                    _yesNoPopup.Closed += YesNoPopup_Closed_OutOfConfig;
                    _yesNoPopup.Show();
                }
                else
                {
                    KeyTouchApplication.Desktop.Header.TitleTranslationKey = "Title.Menu";
                    ShowUserSettings = true;
                }
            }
            else
            {
                KeyTouchApplication.Desktop.Header.TitleTranslationKey = "Title.Menu";
                ShowUserSettings = true;
            }
            // The device list is repositioned and the desktop redrawn in every branch, including
            // when only the popup was shown.
            _devicesListWidget.ManagePosition();
            DesktopInvalidate();
        }
        #endregion

        private void InitializePopups()
        {
            // Both popups start with the leave-configuration texts. ManageUSBEvt gives
            // _usbInitPopup its own texts every time it shows it.
            _yesNoPopup = new YesNoPopup("OutOfConfig.Popup.Title", "OutOfConfig.Popup.Question");
            _yesNoPopup.Name = "OutOfConfigYesNoPopup";
            _usbInitPopup = new YesNoPopup("OutOfConfig.Popup.Title", "OutOfConfig.Popup.Question");
        }

        private void InitializePauseMode()
        {
            // The image is read from an embedded resource of the calling assembly and handed to
            // the activity widget as its picture.
            Bitmap image = new Bitmap(System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream("Braroren.KeyTouch.Plugin.Resources.splash.png"));
            // Centers the wait image on screen. With a 480 by 272 screen and a size of 31, integer
            // division gives ((480 - 31) / 2, (272 - 31) / 2) = (224, 120).
            Point location = new Point((KeyTouchApplication.UserSettings.CurrentWidth - WaitAnimationImageSize) / 2, (KeyTouchApplication.UserSettings.CurrentHeight - WaitAnimationImageSize) / 2);
            _activity = new ActivityWidget(location,
                                                            image,
                                                            WaitAnimationImageSize, this);
            _activity.ShowFilter = true;
        }

        private void KeyTouchApplication_UsbInitEvt(object sender, EventArgs e)
        {
            // When the advanced menu is secured, the password popup comes first. Otherwise the USB
            // handling starts straight away.
            if (SecurityService.IsSecure(MenuSecure.ADVANCED))
            {
                _pwdPopup.Show();
            }
            else
            {
                ManageUSBEvt();
            }
        }

        private void ManageUSBEvt()
        {
            KeyTouchApplication.Log("ManageUSBEvt");
            // Wrapped in an action because this method is also reached from popup and keyboard
            // handlers. The action runs on the window thread when a marshal is needed.
            Action action = new Action(() =>
                {
                    // Restore is offered only when the bus is available and KeyTouch.hg in the USB
                    // directory is a zip holding Setup.Files/UserSettings.xml. Each failing check
                    // shows its own alert, set as the current popup, instead.
                    if (KnxLinking.TranscoderKNX.theUniqueInstance.UARTBusAvailable)
                    {
                        if (IsKeyTouchHgValid())
                        {
                            _usbInitPopup.Title = "UsbInit.PopupTitle";
                            _usbInitPopup.QuestionText = "UsbInit.PopupQuestion";
                            // Removing the handler before adding it keeps exactly one
                            // subscription, even if this runs several times before the popup
                            // closes.
                            _usbInitPopup.Closed -= YesNoPopup_Closed_UsbInit;
                            _usbInitPopup.Closed += YesNoPopup_Closed_UsbInit;
                            _usbInitPopup.Show();
                        }
                        else
                        {
                            AlertPopup prompt = new AlertPopup();
                            KeyTouchApplication.Desktop.Popup = prompt;
                            prompt.Show(KeyTouchApplication.Translation.GetText("Integrity.HG"));
                        }
                    }
                    else
                    {
                        AlertPopup prompt = new AlertPopup();
                        KeyTouchApplication.Desktop.Popup = prompt;
                        prompt.Show(KeyTouchApplication.Translation.GetText("USB.Import.Error.BusDisconnected"));
                    }
                });

            if(InvokeRequired) Invoke(action);
            else action();
        }

        protected void PasswordPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            // On Yes, the keyboard opens for the password, accepting between MIN_CHAR (0 unless
            // set elsewhere) and MAX_CHAR (11) characters.
            if (e.Result == PopupResult.Yes)
            {
                KeyTouchApplication.Desktop.Keyboard.Closed += Keyboard_Closed;
                KeyTouchApplication.Desktop.Keyboard.Show(MIN_CHAR, MAX_CHAR);
            }
        }

        protected void Keyboard_Closed(object sender, PopupClosedEventArgs e)
        {
            // Unsubscribes first, so each keyboard session triggers this handler exactly once,
            // whatever its result.
            KeyTouchApplication.Desktop.Keyboard.Closed -= Keyboard_Closed;
            if (e.Result == PopupResult.OK)
            {
                // Only an authorized password continues to the USB handling. A wrong one shows the
                // translated incorrect-password popup.
                if (SecurityService.IsUserAuthorized(KeyTouchApplication.Desktop.Keyboard.Text))
                {
                    ManageUSBEvt();
                }
                else
                {
                    string pMsg = string.Format(KeyTouchApplication.Translation.GetText("Settings.Security.IncorrectPassword"));
                    _pwdErrorPopup.Show(pMsg);
                }
            }
        }



        private void FooterPageChanged(object sender, TabPressedEventArgs e)
        {
            // A footer tab acts as the trivial command button only when the feature is enabled
            // with a non-zero device id, outside configuration mode and while tabs are not being
            // edited.
            if (KeyTouchApplication.UserSettings.TrivialCommand && KeyTouchApplication.UserSettings.TrivialCommandId != 0)
            {
                if (KeyTouchApplication.ApplicationMode != ApplicationMode.Configuration && KeyTouchApplication.Desktop.Footer.TabMode == FooterWidget.TabConfigurationMode.NOT_CONFIGURING)
                {
                    // Which tab that is depends on the layout: index 3 in 10-inch landscape, and
                    // index 0 in 10-inch portrait and in 8-inch landscape. Any other layout never
                    // fires the command. For example, pressing tab 3 in 10-inch landscape with the
                    // menu hidden calls CallTrivialCommand.
                    if ((KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Ten && e.Index == 3)//Landscape 3
                || (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Ten && e.Index == 0)//Portrait 0
                || (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && e.Index == 0))//8  0
                    {
                        if (!KeyTouchApplication.Desktop.UserSettings.Visible)
                        {
                            CallTrivialCommand();
                        }
                    }
                    this.DesktopInvalidate();
                }
            }
        }



        /// <summary>
        /// Called when the back button is pressed
        /// </summary>
        private void HeaderBackPressed(object sender, EventArgs e)
        {
			USSettingsSystemWidget._inUSSettingsSystem = false;
            // Back goes up one level, checked in this order: tab editing (ignored), settings page,
            // add-device wizard, an opened device view, and then an expanded device list.
            if (KeyTouchApplication.Desktop.Footer.TabMode == FooterWidget.TabConfigurationMode.CONFIGURING)
            {
                return;
            }
            else if (ShowUserSettings)
            {
                // At the top of the menu, back leaves settings for the device list and shows the
                // title of the first page.
                if (_userSettingsWidget.SelectedWidgetIndex == 0)
                {
                    ShowUserSettings = false;
                    KeyTouchApplication.Desktop.Header.TitleText = KeyTouchApplication.UserSettings.Pages[0].PageTitle; //Name
                    _devicesListWidget.Reset();
                    // A pending settings change is written to binary here, between Paused true and
                    // Paused false, so touches are refused while the write runs.
                    if (ConfigChangedRebuildBinary)
                    {
                        ConfigChangedRebuildBinary = false;
                        Paused = true;
                        KeyTouchApplication.UserSettings.ToBinary();
                        Paused = false;
                    }
                    Header.TitleWidth = Header.TitleWidthInRuntime;
                    _devicesListWidget.ManagePosition();
                }
                else
                {
                    // Inside a submenu, a nested container that is not on its first view returns
                    // to that first view. Otherwise back returns to the menu itself. Any other
                    // kind of selected widget also returns straight to the menu.
                    ViewContainerWidget ct = _userSettingsWidget.SelectedWidget as ViewContainerWidget;
                    if (ct != null)
                    {
                        if (ct.SelectedWidgetIndex == 0)
                        {
                            KeyTouchApplication.Desktop.Header.TitleTranslationKey = "Title.Menu";
                            _userSettingsWidget.SelectedWidgetIndex = 0;   // back to the menu
                            _header.IsBackEnabled = true;

                        }
                        else
                        {
                            ct.SelectedWidgetIndex = 0;   // send back to the list of items of the level where ct is
                            _header.IsBackEnabled = true;
                        }
                    }
                    else // sender is another type that viewcontainerwidget (ex: timepicker) 
                    {
                        KeyTouchApplication.Desktop.Header.TitleTranslationKey = "Title.Menu";
                        _userSettingsWidget.SelectedWidgetIndex = 0;   // back to the menu
                        _header.IsBackEnabled = true;
                    }
                }
            }
            else if (_devicesListWidget.IsInAddDeviceMode)
            {
                //Category
                if (_devicesListWidget.AddDeviceViewNavigation == AddDeviceViewNavigation.Categories)
                {
                    DevicesListWidget.SelectedWidgetIndex = 0;
                    _devicesListWidget.ManagePosition();
                }
                //Type
                else if (_devicesListWidget.AddDeviceViewNavigation == AddDeviceViewNavigation.Types)
                {
                    DevicesListWidget.AddDeviceViewNavigation = AddDeviceViewNavigation.Categories;
                    _header.IsBackEnabled = true;
                }
            }
            else if (_devicesListWidget.SelectedWidgetIndex != 0)
            {
                // In a device's sub view, a nested container first returns to its own first view.
                // Only from there, or when the view is not a container, does the list itself go
                // back to view 0.
                ViewContainerWidget vc = DevicesListWidget.SelectedWidget as ViewContainerWidget;

                if (vc == null)
                {
                    DevicesListWidget.SelectedWidgetIndex = 0;
                }
                else
                {
                    if (vc.SelectedWidgetIndex != 0)
                    {
                        vc.SelectedWidgetIndex = 0;
                        _header.IsBackEnabled = true;
                    }
                    else
                    {
                        DevicesListWidget.SelectedWidgetIndex = 0;
                    }
                }
                // Once back on the list with a device still expanded, the title shows that
                // device's id and name, or is emptied when no device is selected.
                if (DevicesListWidget.SelectedWidgetIndex == 0 && _devicesListWidget.IsExpanded)
                {
                    if (DevicesListWidget.SelectedDevice != null)
                        KeyTouchApplication.Desktop.Header.TitleText = _devicesListWidget.SelectedDevice.DeviceID + " " + _devicesListWidget.SelectedDevice.DeviceName;
                    else
                        KeyTouchApplication.Desktop.Header.TitleText = "";
                    _header.IsBackEnabled = true;
                }
                DevicesListWidget.ShowCurrentPage();
                DevicesListWidget.ManagePosition();
                this.DesktopInvalidate();
            }
            else if (_devicesListWidget.IsExpanded)
            {
                // The title of the contracted list comes from the page of the first shown device.
                // With 6 devices per page and FirstDeviceIndex 12, pageIndex is 2. The valid range
                // is 5 tabs on 8-inch screens, otherwise 4, or 3 when one tab is taken by the
                // trivial command. An index out of range leaves the title empty.
                int pageIndex = (_devicesListWidget.FirstDeviceIndex / KeyTouchApplication.UserSettings.DevicesPerPage);
                int tabCount = 4;
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    tabCount = 5;
                }
                else if (KeyTouchApplication.UserSettings.TrivialCommand && KeyTouchApplication.UserSettings.TrivialCommandId != 0)
                {
                    tabCount--;
                }

                if (pageIndex >= 0 && pageIndex < tabCount)
                    KeyTouchApplication.Desktop.Header.TitleText = KeyTouchApplication.UserSettings.Pages[pageIndex].PageTitle;
                else
                    KeyTouchApplication.Desktop.Header.TitleText = "";

                _devicesListWidget.ShowContracted();

            }
            this.DesktopInvalidate();
        }

        /// <summary>
        /// Leaves configuration. It pauses first; then a worker refreshes and saves the settings
        /// and switches to runtime before unpausing. With usb true, the PausedChanged raised by
        /// that final unpause offers a USB backup.
        /// </summary>
        private void YesNoPopupClosedOutOfConfig(bool usb)
        {
            KeyTouchApplication.isUserSettingsWidget = false;
            Paused = true;

            //If out of conf from usb init, the tp will perform bus scan and action can be sent
            if (usb)
            {
                PausedChanged += DesktopForm_PausedChangedOutOfConfig;
            }

            new Thread(delegate()
            {
                //On rajoute des DP au cas où la config a changé pendant qu'on était dans la conf
                foreach (Int32 deviceId in KeyTouchApplication.DeviceIdsToRefresh)
                {
                    // Every device widget sharing a queued id has its buffers invalidated. The
                    // queue is then cleared, so the next exit from configuration starts empty.
                    List<DeviceWidget> devicesToFix = _devicesListWidget.Devices.FindAll(delegate(DeviceWidget pDeviceWidget) { return pDeviceWidget.DeviceID == deviceId; });
                    foreach (DeviceWidget Ddevice in devicesToFix)
                    {
                        Ddevice.InvalidateBuffers(true, false, true);
                    }
                }
                KeyTouchApplication.DeviceIdsToRefresh.Clear();
                // The settings are written to binary on the worker, so the pause overlay stays up
                // during the write.
                KeyTouchApplication.UserSettings.ToBinary();


                // The mode, title and page changes touch widgets and therefore run on the window
                // thread. Invoke waits for them, so they finish before the pause is lifted.
                Action action = new Action(() =>
                {
                    KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
                    KeyTouchApplication.Desktop.Header.TitleTranslationKey = "Title.Menu";
                    ShowUserSettings = true;
                    _devicesListWidget.ManagePosition();
                    DesktopInvalidate();
                });

                if (InvokeRequired) Invoke(action);
                else action();

                // Lifting the pause here, from the worker, raises PausedChanged on this thread.
                // That is why DesktopForm_PausedChangedOutOfConfig marshals its popup itself.
                Paused = false;
                
            }).Start();
        }

        private void YesNoPopup_Closed_OutOfConfig(object sender, PopupClosedEventArgs e)
        {
            // Unsubscribes before acting, because _yesNoPopup is shared with the USB backup
            // question and a leftover handler would fire on the next close.
            _yesNoPopup.Closed -= YesNoPopup_Closed_OutOfConfig;
            if (e.Result == PopupResult.Yes)
            {
                YesNoPopupClosedOutOfConfig(false);
            }

            // A forced redraw, so the closed popup disappears even if the desktop is paused.
            KeyTouchApplication.Desktop.DesktopInvalidate(Rectangle.Empty, true);
        }

        private void YesNoPopup_Closed_UsbInit(object sender, PopupClosedEventArgs e)
        {

            // The handler is removed first, matching the remove-then-add in ManageUSBEvt.
            _usbInitPopup.Closed -= YesNoPopup_Closed_UsbInit;
            if (e.Result == PopupResult.Yes)
            {
                // On Yes, the menu is shown and the desktop paused before RestoreUsb starts on a
                // worker, so no touch reaches the UI during the restore. This handler does not
                // lift the pause itself.
                KeyTouchApplication.ApplicationMode = ApplicationMode.Runtime;
                KeyTouchApplication.Desktop.Header.TitleTranslationKey = "Title.Menu";
                ShowUserSettings = true;

                this.Invalidate();

                //Bloque le tp pendant l'export
                Paused = true;

                new Thread(delegate()
                {
                    KeyTouchApplication.RestoreUsb();
                }).Start();
            }
            else
            {
                // On No, the device list is repositioned and the desktop redrawn, with no pause.
                KeyTouchApplication.Desktop.DevicesListWidget.ManagePosition();
                KeyTouchApplication.Desktop.DesktopInvalidate();
            }

        }

        private void YesNoPopup_Closed_USBBackup(object sender, PopupClosedEventArgs e)
        {
            _yesNoPopup.Closed -= YesNoPopup_Closed_USBBackup;
            if (e.Result == PopupResult.Yes)
            {
                // A backup is written only when no KeyTouch.hg already exists in the USB
                // directory. Otherwise an alert is shown and nothing is written.
                if (!File.Exists(KeyTouchApplication.UsbDirectory + "KeyTouch.hg"))
                {
                    Paused = true;
                    // The group address XML is produced before the USB directory is zipped. Both
                    // steps run on a worker under the pause, which the worker lifts when done.
                    new Thread(delegate()
                    {
                        KnxLinking.TranscoderKNX.theUniqueInstance.AI_CreateGroupAddressXmlFileForUSBExportation();
                        Compression.ZipFiles(KeyTouchApplication.UsbDirectory);
                        Paused = false;
                    }).Start();
                    KeyTouchApplication.Desktop.DesktopInvalidate(Bounds, true);
                }
                else
                {
                    new AlertPopup().Show(KeyTouchApplication.Translation.GetText("UserSettings.RestoreBackupFileExists"));
                }
            }
        }


        /// <summary>
        /// We take care of background drawing.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        /// <summary>
        /// Draws the form.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Without a back buffer, before InitializeWidgets has run, the form is simply cleared
            // with BackColor.
            if (_backBuffer != null)
            {
                using (Graphics gx = Graphics.FromImage(_backBuffer))
                {
                    // On rafraichit seulement la partie concernée
                    gx.Clip = new Region(e.ClipRectangle);
                    // A clip of exactly WaitAnimationImageSize square (31 by 31) is treated as an
                    // animation frame and drawn over the existing buffer without clearing. A clip
                    // of any other size is cleared to black and redrawn from scratch.
                    if (e.ClipRectangle.Width != WaitAnimationImageSize || e.ClipRectangle.Height != WaitAnimationImageSize)
                        gx.Clear(Color.Black);

                    switch (KeyTouchApplication.ApplicationMode)
                    {
                        case ApplicationMode.Runtime:                           
                                // In Runtime, such a 31 by 31 clip redraws only the activity
                                // widget, unless a screen clean is in progress. For example, a 31
                                // by 31 clip gives one animation frame, while a 480 by 272 clip
                                // redraws the full desktop.
                                if (e.ClipRectangle.Width == WaitAnimationImageSize
                                    && e.ClipRectangle.Height == WaitAnimationImageSize
                                    && !KeyTouchApplication.CleanScreenInProgress)
                                {
                                    _activity.DrawInternal(gx);
                                }
                                else
                                {
                                    DrawRuntimeAndConfiguration(gx, e.ClipRectangle);
                                }
                                break;
                            
                        case ApplicationMode.Sleep:
                            // During a restoration, the normal desktop is drawn in Sleep instead
                            // of the screen saver.
                            if (KeyTouchApplication.RestorationInProgress)
                            {
                                DrawRuntimeAndConfiguration(gx, e.ClipRectangle);
                            }
                            else
                            {
                                DrawSleep(gx, e.ClipRectangle);
                            }
                            break;

                        case ApplicationMode.Configuration:
                            DrawRuntimeAndConfiguration(gx, e.ClipRectangle);
                            break;

                        case ApplicationMode.Initialization:
                            // In Initialization, only the pause animation is drawn, and only once
                            // the activity widget exists; otherwise the buffer stays as cleared.
                            if (Paused)
                            {
                                if(_activity != null)
                                {
                                    _activity.DrawInternal(gx);
                                }
                            }
                            break;
                    }
                }

                //On affiche l'image géneree dans le handle Graphics
                e.Graphics.DrawImage(_backBuffer, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
            }
            else
            {
                e.Graphics.Clear(BackColor);
            }
        }

        /// <summary>
        /// Draws the form when the application is in runtime mode.
        /// </summary>
        /// <param name="gx">The graphic handle.</param>
        /// <param name="clipRectangle">The clip rectangle.</param>
        private void DrawRuntimeAndConfiguration(Graphics gx, Rectangle clipRectangle)
        {
            // Keyboard
            if (Keyboard.Visible)
            {
                // A visible keyboard covers the whole screen, and nothing else is drawn.
                Keyboard.Draw(gx);
            }
            else
            {
                // The call order is the stacking order: background, bars, page content, arrows,
                // then the popup and the pause overlay on top.
                DrawBackground(gx);
                DrawDateTimeBar(gx, clipRectangle); 
                DrawHeader(gx, clipRectangle);
                DrawFooter(gx, clipRectangle);

                DrawUserSettings(gx, clipRectangle);
                DrawDevicesListView(gx, clipRectangle);

                DrawBackwardNavigationArrow(gx, clipRectangle);
                DrawForwardNavigationArrow(gx, clipRectangle);
                DrawPopup(gx);
                DrawPaused(gx);

                // Closes the application splash once, after the first full desktop draw.
                DrawSplash();
            }
        }

        /// <summary>
        /// Draws the form when the application is in sleep mode.
        /// </summary>
        private void DrawSleep(Graphics gx, Rectangle clipRectangle)
        {
            // Sleep draws only the screen saver and ignores the clip.
            this.ScreenSaverWidget.DrawInternal(gx);
        }

        private void CreateBackBuffer()
        {
            // The previous bitmap is disposed before it is replaced, so a new buffer never leaves
            // the old one alive.
            if (_backBuffer != null)
            {
                _backBuffer.Dispose();
                _backBuffer = null;
            }

            // Sized from ClientSize at the moment of the call, so the buffer must be recreated
            // whenever the client size changes.
            _backBuffer = new Bitmap(ClientSize.Width, ClientSize.Height);
        }

        private void SystemEventListener_GUITestModeRequestedOrFinished()
        {
        }

        private void DesktopForm_Closed(object sender, EventArgs e)
        {
        }

        private void DesktopForm_Load(object sender, EventArgs e)
        {
        }

        #region Graphic initialization methods

        #region DrawBackground

        /// <summary>
        /// Draws the background.
        /// </summary>
        /// <param name="pGraphic"></param>
        private void DrawBackground(Graphics pGraphic)
        {
            // The wallpaper is drawn only in Runtime with the device list shown. Settings and
            // configuration keep the cleared buffer behind their widgets.
            if (!ShowUserSettings && KeyTouchApplication.ApplicationMode == ApplicationMode.Runtime)
            {                
                try {
                    // DrawImage throws on a wallpaper that is null or disposed. The catch reloads
                    // it from _backgroundPath for the next paint and fills this frame black. With
                    // no path, as for the built-in default, nothing is reloaded.
                    pGraphic.DrawImage(_background, 0, 0);
                }catch {
                    if (!string.IsNullOrEmpty(_backgroundPath))
                    {
                        _background = ResourceManager.ReloadBitmap(_backgroundPath);
                    }
                    Rectangle rect = new Rectangle(0, 0, KeyTouchApplication.UserSettings.CurrentWidth, KeyTouchApplication.UserSettings.CurrentHeight);
                    using (Brush aSolidBrush = new SolidBrush(Color.Black))
                    {
                        pGraphic.FillRectangle(aSolidBrush, rect);
                    }
                }
            }

        }


        #endregion

        #region DrawHeader

        /// <summary>
        /// Draws the date time bar.
        /// </summary>
        /// <param name="pGraphic"></param>
        /// <param name="pClipRectangle"></param>
        private void DrawDateTimeBar(Graphics pGraphic, Rectangle pClipRectangle)
        {
            // Each part is drawn only when its absolute bounds meet the clip, so small
            // invalidations skip the widgets they do not touch.
            if (!Rectangle.Intersect(pClipRectangle, DateTimeBar.AbsoluteBounds).IsEmpty)
            {
                DateTimeBar.DrawInternal(pGraphic);
            }
        }

        /// <summary>
        /// Draws the header.
        /// </summary>
        /// <param name="pGraphic"></param>
        /// <param name="pClipRectangle"></param>
        private void DrawHeader(Graphics pGraphic, Rectangle pClipRectangle)
        {
            if (!Rectangle.Intersect(pClipRectangle, Header.AbsoluteBounds).IsEmpty)
            {
                Header.DrawInternal(pGraphic);
            }
        }

        #endregion

        #region DrawFooter
        /// <summary>
        /// Draws the footer.
        /// </summary>
        /// <param name="pGraphic"></param>
        /// <param name="pClipRectangle"></param>
        private void DrawFooter(Graphics pGraphic, Rectangle pClipRectangle)
        {
            if (!Rectangle.Intersect(pClipRectangle, Footer.AbsoluteBounds).IsEmpty)
            {
                Footer.DrawInternal(pGraphic);
            }
        }
        #endregion

        #region DrawUserSettings
        /// <summary>
        /// Draws the user settings.
        /// </summary>
        /// <param name="pGraphic"></param>
        /// <param name="pClipRectangle"></param>
        private void DrawUserSettings(Graphics pGraphic, Rectangle pClipRectangle)
        {
            if (ShowUserSettings)
            {
                if (!Rectangle.Intersect(pClipRectangle, UserSettings.AbsoluteBounds).IsEmpty)
                {
                    UserSettings.DrawInternal(pGraphic);
                }
            }
        }
        #endregion

        #region DrawDevicesListView

        /// <summary>
        /// Draws devices' list.
        /// </summary>
        /// <param name="pGraphic"></param>
        /// <param name="pClipRectangle"></param>
        private void DrawDevicesListView(Graphics pGraphic, Rectangle pClipRectangle)
        {
            if (!ShowUserSettings)
            {
                // DevicesListWidget can be set to null through its setter; in that case nothing is
                // drawn.
                if (DevicesListWidget != null && !Rectangle.Intersect(pClipRectangle, DevicesListWidget.AbsoluteBounds).IsEmpty)
                {
                    DrawDevicesListView(pGraphic);
                }
            }
        }

        /// <summary>
        /// Draws devices' list.
        /// </summary>
        /// <param name="pGraphic"></param>
        private void DrawDevicesListView(Graphics pGraphic)
        {
            if (DevicesListWidget != null)
            {
                DevicesListWidget.DrawInternal(pGraphic);
            }
        }

        #endregion

        #region DrawBackwardNavigationArrow

        /// <summary>
        /// Draws the backward navigation arrow.
        /// </summary>
        /// <param name="pGraphic"></param>
        /// <param name="pClipRectangle"></param>
        private void DrawBackwardNavigationArrow(Graphics pGraphic, Rectangle pClipRectangle)
        {
            if (!Rectangle.Intersect(pClipRectangle, BackwardButton.AbsoluteBounds).IsEmpty)
            {
                BackwardButton.DrawInternal(pGraphic);
            }
        }

        #endregion

        #region DrawForwardNavigationArrow

        /// <summary>
        /// Draws the forward navigation arrow.
        /// </summary>
        /// <param name="pGraphic"></param>
        /// <param name="pClipRectangle"></param>
        private void DrawForwardNavigationArrow(Graphics pGraphic, Rectangle pClipRectangle)
        {
            if (!Rectangle.Intersect(pClipRectangle, ForwardButton.AbsoluteBounds).IsEmpty)
            {
                ForwardButton.DrawInternal(pGraphic);
            }
        }

        #endregion

        #region DrawPopup

        /// <summary>
        /// Draws the popup.
        /// </summary>
        /// <param name="pGraphic"></param>
        private void DrawPopup(Graphics pGraphic)
        {
            if (Popup != null)
            {
                Popup.DrawInternal(pGraphic);
            }
        }

        #endregion

        #region DrawPaused

        /// <summary>
        /// Draws the "paused" bitmap.
        /// </summary>
        /// <param name="pGraphic"></param>
        private void DrawPaused(Graphics pGraphic)
        {
            if (Paused)
            {
                // Drawn after DrawPopup in the runtime path, so the animation sits above any
                // popup.
                _activity.DrawInternal(pGraphic);
            }
        }

        #endregion

        #endregion

        #region DrawSplash

        private void DrawSplash()
        {
            // showSplash is public and starts true, so setting it false beforehand skips the close
            // call.
            if (showSplash)
            {
                KeyTouchApplication.CloseSplash();
                showSplash = false;
            }
        }

        #endregion

        #region UpdateBackground

        public void UpdateBackground()
        {

            // Lookup order: a copy in the custom wallpaper folder, then the device folder, then
            // the stock wallpaper folder under the full stored name, else the built-in default.
            // The first two use only the file-name part of Background.
            if (File.Exists(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background)))
            {

                bool bIsWallpaperScale = false;
                // The file is read through a byte array and the bitmap disposed right after, so
                // only its width is kept and the file is free to be deleted below.
                Bitmap bitmap = new Bitmap(new MemoryStream(File.ReadAllBytes(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background))));
                int bitmapWidth = bitmap.Width;
                bitmap.Dispose();
                // A custom copy whose width does not fit the layout is replaced from the device
                // folder. The check expects 800 pixels on 8-inch screens, and it runs first
                // whatever the orientation. For example, a 640-wide file on an 8-inch screen is
                // recopied.
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && bitmapWidth != 800)
                {

                    // isWallpaperScale returns false, so the replacement always comes from the
                    // Expanded subfolder of the device folder.
                    bIsWallpaperScale = isWallpaperScale();

                    try
                    {
                        File.Delete(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));

                        if (bIsWallpaperScale)
                        {
                            File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + Path.GetFileName(KeyTouchApplication.UserSettings.Background),
                                    KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                        }
                        else
                        {
                            File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + @"Expanded\" + Path.GetFileName(KeyTouchApplication.UserSettings.Background),
                                    KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                        }
                       
                    }
                    catch (Exception ex)
                    {
                        // A failed delete or copy is only logged; the bitmap below is loaded from
                        // the custom path either way.
                        KeyTouchApplication.Log("Supression ou copie du wallpaper impossible : " + ex.ToString());
                    }

                    // _backgroundPath is kept so that DrawBackground can reload the same file if
                    // drawing fails.
                    _background = ResourceManager.GetBitmap(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                    _backgroundPath = KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background);
                }
                else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && bitmapWidth != 272)
                {

                    // Reached whenever the 8-inch check did not fire, including an 8-inch portrait
                    // image that is already 800 wide. Any portrait image not 272 pixels wide is
                    // replaced.
                    bIsWallpaperScale = isWallpaperScale();

                    try
                    {
                        File.Delete(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                        if (bIsWallpaperScale)
                        { 
                            File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + Path.GetFileName(KeyTouchApplication.UserSettings.Background),
                                KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                        }
                        else
                        {
                            File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + @"Expanded\" + Path.GetFileName(KeyTouchApplication.UserSettings.Background),
                                KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));

                        }
                    }
                    catch (Exception ex)
                    {
                        KeyTouchApplication.Log("Supression ou copie du wallpaper impossible : " + ex.ToString());
                    }
                    _background = ResourceManager.GetBitmap(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                    _backgroundPath = KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background);
                }
                else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Ten && bitmapWidth != 420)
                {

                    // Same replacement for 10-inch landscape, expecting 420 pixels. For example, a
                    // 480-wide file is deleted and recopied.
                    bIsWallpaperScale = isWallpaperScale();
                    try
                    {
                        File.Delete(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                        if (bIsWallpaperScale)
                        {
                            File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + Path.GetFileName(KeyTouchApplication.UserSettings.Background),
                                    KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                        }
                        else
                        {
                            File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + @"Expanded\" + Path.GetFileName(KeyTouchApplication.UserSettings.Background),
                                    KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                        }
                    }
                    catch (Exception ex)
                    {
                        KeyTouchApplication.Log("Supression ou copie du wallpaper impossible : " + ex.ToString());
                    }
                    _background = ResourceManager.GetBitmap(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                    _backgroundPath = KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background);
                }
                else
                {
                    // The width already fits, or the layout matches none of the cases above, so
                    // the custom copy is used as it is.
                    _background = ResourceManager.GetBitmap(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                    _backgroundPath = KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background);
                }


            }
            else if (File.Exists(KeyTouchApplication.CustomWallpaperDirectoryForDevice + Path.GetFileName(KeyTouchApplication.UserSettings.Background)))
            {
                try
                {

                    // Only the device folder has the file. It is copied into the custom folder
                    // first, so later calls take the first branch and its width check once the
                    // copy succeeds.
                    File.Delete(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                    File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + Path.GetFileName(KeyTouchApplication.UserSettings.Background),
                        KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));

                }
                catch (Exception ex)
                {
                    KeyTouchApplication.Log("Supression ou copie du wallpaper impossible : " + ex.ToString());
                }
                _background = ResourceManager.GetBitmap(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background));
                _backgroundPath = KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(KeyTouchApplication.UserSettings.Background);
            }
            else if (File.Exists(KeyTouchApplication.WallpaperDirectory + KeyTouchApplication.UserSettings.Background))
            {
                _background = ResourceManager.GetBitmap(KeyTouchApplication.WallpaperDirectory + KeyTouchApplication.UserSettings.Background);
                _backgroundPath = KeyTouchApplication.WallpaperDirectory + KeyTouchApplication.UserSettings.Background;
            }
            else
            {
                // A null path marks the built-in default, which DrawBackground never tries to
                // reload.
                _background = ResourceManager.DefaultWallpaper;
                _backgroundPath = null;
            }
        }

        private bool isWallpaperScale()
        {
            return false;
        }
        #endregion


        private bool FileEquals(string filepath1, string filepath2)
        {

            try
            {
                // Both files are hashed with MD5 and the hashes compared byte by byte. Any failure
                // to open or read returns false. MD5 hashes are always 16 bytes, so indexing the
                // second hash by the first one's length stays in range.
                using (FileStream file1 = new FileStream(filepath1, FileMode.Open, FileAccess.Read))
                {
                    using (FileStream file2 = new FileStream(filepath2, FileMode.Open, FileAccess.Read))
                    {

                        //Compute the hash value from the created MD5 object
                        //for the file located at strFileToCheck 
                        var hashValue1 = default(byte[]);
                        using (MD5CryptoServiceProvider md5Obj = new MD5CryptoServiceProvider())
                        {
                            md5Obj.ComputeHash(file1);
                            hashValue1 = md5Obj.Hash;
                        }

                        var hashValue2 = default(byte[]);
                        using (MD5CryptoServiceProvider md5Obj = new MD5CryptoServiceProvider())
                        {
                            md5Obj.ComputeHash(file2);
                            hashValue2 = md5Obj.Hash;

                        }
                        //Check if the original hash value is equal to the hash value order
                        //computed in the previous methods
                        int i;
                        for (i = 0; i < hashValue1.Length; i++)
                        {
                            if (hashValue1[i] != hashValue2[i])
                                break;
                        }

                        // i reaches the hash length only when no byte differed.
                        if (i == hashValue1.Length)
                            return true;
                        else
                            return false;
                    }
                }
            }
            catch
            {
                return false;
            }

        }

        #region DesktopInvalidate

        /// <summary>
        /// Method : DesktopInvalidate
        /// 
        /// Invalidates the specified bounds, on the UI thread.
        /// </summary>
        /// <param name="bounds">The bounds to redraw.</param>
        public void DesktopInvalidate(Rectangle bounds, bool force)
        {

            // A forced call redraws even while paused. A normal call is skipped during a pause, so
            // widgets do not repaint under the overlay.
            if (force || !KeyTouchApplication.Desktop.Paused)
            {
                Action action = new Action(() =>
                {
                    // An empty rectangle means the whole form, taken from Bounds when the action
                    // runs.
                    if (bounds == Rectangle.Empty)
                        bounds = this.Bounds;
                    this.Invalidate(bounds);
                });
                // Invoke blocks the caller until the action has run on the window thread. On that
                // thread itself the action runs directly.
                if (InvokeRequired) Invoke(action);
                else action();
            }
        }
        #endregion

        #region DesktopInvalidate

        /// <summary>
        /// Method : DesktopInvalidate
        /// 
        /// Invalidates the whole form, on the UI thread, unless the application is paused.
        /// </summary>
        public void DesktopInvalidate()
        {
            // Whole form and not forced, so nothing is redrawn while the desktop is paused.
            DesktopInvalidate(Rectangle.Empty, false);
        }
        #endregion

        #region SetForwardEnabled

        /// <summary>
        /// Method : SetForwardEnabled
        /// 
        /// Enables the forward navigation arrow, on the UI thread.
        /// </summary>
        /// <param name="isEnabled">Indicates if the forward navigation arrow should be enabled.</param>
        public void SetForwardEnabled(bool isEnabled)
        {
            Action action = new Action(() =>
                {
                    // The enabled state and the refresh happen together on the window thread, so
                    // the arrow repaints at once with its new state.
                    _forward.Enabled = isEnabled;
                    _forward.Refresh();
                });

            if (InvokeRequired) Invoke(action);
            else action();
        }

        #endregion

        #region SetBackwardEnabled

        /// <summary>
        /// Method : SetBackwardEnabled
        /// 
        /// Enables the backward navigation arrow, on the UI thread.
        /// </summary>
        /// <param name="isEnabled">Indicates if the backward navigation arrow should be enabled.</param>
        public void SetBackwardEnabled(bool isEnabled)
        {
            Action action = new Action(() =>
                {
                    _backward.Enabled = isEnabled;
                    _backward.Refresh();
                });

            if (InvokeRequired) Invoke(action);
            else action();
        }

        #endregion

        #region CallTrivialCommand

        public void CallTrivialCommand()
        {
            // Requires the feature to be on and a non-zero device id; otherwise nothing is sent.
            if (KeyTouchApplication.UserSettings.TrivialCommand && KeyTouchApplication.UserSettings.TrivialCommandId != 0)
            {
                TrivialDescriptor pTrivialDescriptor = null;
                Device pDevice = null;
                List<Device> pListDevice = KeyTouchApplication.UserSettings.GetDeviceById(KeyTouchApplication.UserSettings.TrivialCommandId);
                // Only the first device returned for that id is examined, because both paths break
                // after it. Trivialcommandvalue indexes that device's trivial commands and must be
                // in range, else nothing is sent.
                foreach (Device pDevice1 in pListDevice)
                {
                    if (KeyTouchApplication.UserSettings.Trivialcommandvalue >= 0 && pDevice1.Descriptor.TrivialCommands.Count > KeyTouchApplication.UserSettings.Trivialcommandvalue)
                    {
                        pTrivialDescriptor = pDevice1.Descriptor.TrivialCommands[KeyTouchApplication.UserSettings.Trivialcommandvalue];
                        pDevice = pDevice1;//device id famille et symmetrie

                        break;
                    }
                    break;
                }
                if (pTrivialDescriptor != null)
                {
                    string indicatorValue = null;
                    // If the trivial command names an indicator, the indicator's current value is
                    // read from the device under its data point name, for the toggle below.
                    if (!string.IsNullOrEmpty(pTrivialDescriptor.IndicatorId))
                    {
                        foreach (IndicatorDescriptor bind in pDevice.Descriptor.Indicators)
                        {
                            if (bind.IndicatorID == pTrivialDescriptor.IndicatorId)
                            {
                                indicatorValue = pDevice.IndicatorsValues[bind.DpName];
                                break;
                            }
                        }

                    }

                    CommandDescriptor pCommandDescriptor = null;
                    bool WeSendAlreadyStopCommand = false;

                    //Cherche les commandes d'un volet device
                    if (pDevice.Descriptor.CategoryName.Equals("Shutter") ||
                       pDevice.Descriptor.CategoryName.Equals("Blind") ||
                       (pDevice.Descriptor.CategoryName.Equals("Command Group") && pDevice.Descriptor.TypeName.Equals("Shutter")))
                    {
                        //Un nouvel appui dans le délai stoppe le device en action paramétré pour le trivial command
                        if (_lastTimeWhenTrivialCommandButtonWasPressed + _DELAY_BETWEEN_TWO_TRIVIAL_COMMANDS > DateTime.Now.Ticks)
                        {

                            // Shutters, blinds and shutter command groups pressed again within 300
                            // seconds of the previous press get a stop. The default stop trigger
                            // is replaced by the action's own command when ActionIdStop and
                            // ActionCommandStop match one.
                            pCommandDescriptor = new CommandDescriptor("DP_STOP_STEP_UP_DOWN", "DPT_TRIGGER", "onPress", "1");
                            foreach (ActionDescriptor action in pDevice.Descriptor.Actions)
                            {
                                if (action.ActionId.Equals(pTrivialDescriptor.ActionIdStop))
                                {
                                    foreach (CommandDescriptor commandDescriptor in action.Commands)
                                    {

                                        if (commandDescriptor.Name.Equals(pTrivialDescriptor.ActionCommandStop))
                                        {
                                            pCommandDescriptor = new CommandDescriptor(commandDescriptor.DpName, commandDescriptor.DpType, commandDescriptor.Name, commandDescriptor.Value);
                                            break;
                                        }       
                                    }
                                }
                            }
                            // After a stop the timestamp is reset to 0 ticks. For example, a press
                            // at T records T, a second press at T + 10 s stops, and a third press
                            // moves again.
                            _lastTimeWhenTrivialCommandButtonWasPressed = DateTime.MinValue.Ticks;
                            WeSendAlreadyStopCommand = true; 
                        }
                        else
                        {
                            _lastTimeWhenTrivialCommandButtonWasPressed = DateTime.Now.Ticks;
                        }

                    }



                    //Dans le cas ou ce n'est pas un volet ou si le volet doit gérer un mouvement
                    if (pCommandDescriptor == null)
                    {
                        // Used for non-shutters, and for shutters that are not stopping. ActionId
                        // and ActionCommand are looked up, and a new descriptor is built from the
                        // match, so setting Value below does not change the device's own
                        // descriptor.
                        foreach (ActionDescriptor action in pDevice.Descriptor.Actions)
                        {
                            if (action.ActionId == pTrivialDescriptor.ActionId)
                            {
                                foreach (CommandDescriptor commandDescriptor in action.Commands)
                                {
                                    if (commandDescriptor.Name == pTrivialDescriptor.ActionCommand)
                                    {
                                        pCommandDescriptor = new CommandDescriptor(commandDescriptor.DpName, commandDescriptor.DpType, commandDescriptor.Name, commandDescriptor.Value);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // With an indicator, the value sent is the inverse of the current one: an
                    // indicator of "0" sends "1", and anything else sends "0". A stop command
                    // keeps its own value.
                    if (!string.IsNullOrEmpty(indicatorValue) && !WeSendAlreadyStopCommand)
                    {
                        if (indicatorValue == "0")
                            pCommandDescriptor.Value = "1";
                        else
                            pCommandDescriptor.Value = "0";
                    }


                    KeyTouchApplication.Com_SendAction(pCommandDescriptor, KeyTouchApplication.UserSettings.TrivialCommandId, false);
                }
            }
        }
        #endregion

        #region SetNavigationArrowsVisible

        /// <summary>
        /// Method : SetNavigationArrowsVisible
        /// 
        /// Changes the arrows' visibility, on the UI thread.
        /// </summary>
        /// <param name="isVisible">Indicates if the navigation arrows are to be displayed.</param>
        public void SetNavigationArrowsVisible(bool isVisible)
        {
            // Both arrows always get the same visibility, each refreshed right after its change on
            // the window thread.
            Action action = new Action(() =>
                {
                    _backward.Visible = isVisible;
                    _backward.Refresh();

                    _forward.Visible = isVisible;
                    _forward.Refresh();
                });

            if (InvokeRequired) Invoke(action);
            else action();
        }

        #endregion

        #region OtherMethods

        /// <summary>
        /// Method : InitializeWidgets
        /// 
        /// Initializes the widgets.
        /// </summary>
        public void InitializeWidgets()
        {
            // Order matters here. The style sheet is loaded before any widget reads it. The back
            // buffer and the pause widget exist before any paint or Paused change, and the
            // wallpaper is loaded before the first draw.
            StyleSheet.Initialize();

            CreateBackBuffer();

            InitializePauseMode();



            UpdateBackground();

            //Ecran de veille
            _screenSaverWidget = new ScreenSaverWidget();

            // Footer
            _footer = new FooterWidget();
            // Header
            _header = new HeaderWidget();
            // Status Bar
            _dateTimeBar = new DateTimeBarWidget();


            // Création des popups
            InitializePopups();

            // Keyboard
            _keyboard = new KeyboardWidget();

            // Back arrow
            _backward = new ButtonWidget(ResourceManager.GetAlphaImage(StyleSheet.Desktop.Arrows.Previous.Enabled), 0, 0) { DisabledBackground = ResourceManager.GetAlphaImage(StyleSheet.Desktop.Arrows.Previous.Disabled), Name = "_backward" };
            // Arrow presses only raise PreviousPage and NextPage; the page change itself is left
            // to subscribers.
            _backward.MouseDown += Backward_MouseDown;
            _backward.RelativeLocation = StyleSheet.Desktop.Arrows.Previous.Location;

            // Forward arrow
            _forward = new ButtonWidget(ResourceManager.GetAlphaImage(StyleSheet.Desktop.Arrows.Next.Enabled), 0, 0) { DisabledBackground = ResourceManager.GetAlphaImage(StyleSheet.Desktop.Arrows.Next.Disabled), Name = "_forward" };
            _forward.MouseDown += Forward_MouseDown;
            _forward.RelativeLocation = StyleSheet.Desktop.Arrows.Next.Location;

            _middleBounds = StyleSheet.Desktop.MiddleBounds;
            _middleBoundsWithoutNavigationArrows = StyleSheet.Desktop.MiddleBoundsWithoutNavigationArrows;

            // Header and footer events are wired once, here; ResetEvents later removes the footer
            // one.
            _header.BackPressed += HeaderBackPressed;
            _header.UserSettingsPressed += Header_UserSettingsPressed;

            _footer.TabPressed += FooterPageChanged;

            

            // The device list starts shown and the settings page hidden, which is the state
            // ShowUserSettings reads.
            _userSettingsWidget = new UserSettingsWidget();
            _userSettingsWidget.Visible = false;

            _devicesListWidget = new DevicesListWidget();
            _devicesListWidget.Visible = true;
            foreach (DeviceWidget pDeviceWidget in _devicesListWidget.Devices)
                pDeviceWidget.RaiseModeChange(false);
            _devicesListWidget.ShowCurrentPage();
            _header.ManagePosition();
        }

        /// <summary>
        /// Method : DesktopForm_PausedChanged
        /// 
        /// Event launch when loading is finish after a save for sendind configuration to the tp.
        /// It check the synchro during USB initialisation by restauration.
        /// </summary>
        public void DesktopForm_PausedChangedOutOfConfig(object sender, EventArgs e)
        {
            // Removes itself first, so the backup question is offered once for each exit from
            // configuration.
            PausedChanged -= DesktopForm_PausedChangedOutOfConfig;

            Action action = new Action(() =>
            {
                // Asked only when the USB directory exists. The shared _yesNoPopup is given the
                // backup texts and YesNoPopup_Closed_USBBackup as its handler.
                if (Directory.Exists(KeyTouchApplication.UsbDirectory))
                {
                    _yesNoPopup.Title = "USB.Backup.Popup.Title";
                    _yesNoPopup.QuestionText = "USB.Backup.Popup.Question";
                    _yesNoPopup.Closed += YesNoPopup_Closed_USBBackup;
                    _yesNoPopup.Show();
                }
            });

            if (InvokeRequired) Invoke(action);
            else action();
        }

        /// <summary>
        /// Method : StartWaitAnimation
        /// 
        /// Starts the animation.
        /// </summary>
        public void StartWaitAnimation()
        {
            // _activity is created by InitializePauseMode, so this relies on that having run.
            _activity.StartAnimation();
        }

        /// <summary>
        /// Method : StopWaitAnimation
        /// 
        /// Arrete l'animation.
        /// </summary>
        public void StopWaitAnimation()
        {
            _activity.StopAnimation();
        }

        /// <summary>
        /// Method : OnResize
        /// Event : Resize
        /// 
        /// Handles the Resize of the OnResize.
        /// </summary>
        public void OnResize(EventArgs e)
        {
            // Rebuilds the back buffer to match the current client size.
            CreateBackBuffer();
        }

        /// <summary>
        /// Method : RegisterConsumer
        /// 
        /// Registers the new IMouseConsumer.
        /// </summary>
        public void RegisterConsumer(Widget consumer)
        {
            // Replaces any previous consumer, so only one widget receives moves and releases at a
            // time.
            _consumer = consumer;
        }

        /// <summary>
        /// Method : UnregisterConsumer
        /// 
        /// Unregisters consumer.
        /// </summary>
        public void UnregisterConsumer()
        {
            _consumer = null;
        }
        #endregion OtherMethods

        /// <summary>
        /// Checks the KeyTouchHg validity: if the file is a valid zip file and contains the Setup.Files directory and the UserSettings.xml file
        /// </summary>
        /// <returns></returns>
        public bool IsKeyTouchHgValid()
        {
            // Checks the fixed name KeyTouch.hg in the USB directory.
            return IsKeyTouchHgValid(KeyTouchApplication.UsbDirectory + "KeyTouch.hg");
        }

        /// <summary>
        /// Checks the KeyTouchHg validity: if the file is a valid zip file and contains the Setup.Files directory and the UserSettings.xml file
        /// </summary>
        /// <returns></returns>
        public bool IsKeyTouchHgValid(string filePath)
        {
            bool res = false;
            string filename = "Setup.Files/UserSettings.xml";

            try
            {
                // SharpZipLib opens the archive, and FindEntry with ignoreCase true returns -1
                // when the entry is absent. A missing file or a non-zip throws and is reported as
                // invalid.
                using (ZipFile zip = new ZipFile(filePath))
                {
                    int entryIndex = zip.FindEntry(filename, true);
                    if (entryIndex != -1)
                    {
                        res = true;
                    }
                }
            }
            catch (Exception)
            {
                res = false;
            }
            return res;
        }


        private void ResetEvents()
        {
            // Drops every subscriber of the form's own events, then detaches from the global and
            // footer events, so nothing calls into a disposed form.
            this.PreviousPage = null;
            this.NextPage = null;
            this.PausedChanged = null;

            KeyTouchApplication.ApplicationModeChanged -= new EventHandler(KeyTouchApplication_ApplicationModeChanged);
            KeyTouchApplication.BusStatusChanged -= new System.EventHandler<BusStatusChangedEventArgs>(KeyTouchApplication_BusStatusChanged);
            // Removing a handler that was never added changes nothing, so this line has no effect
            // if UsbInitEvt had no such subscription.
            KeyTouchApplication.UsbInitEvt -= new EventHandler(KeyTouchApplication_UsbInitEvt);
            _footer.TabPressed -= new EventHandler<TabPressedEventArgs>(FooterPageChanged);

        }

        public void ResetBackground()
        {
            // Disposes the current wallpaper and clears it. DrawBackground then fills black, and
            // reloads from _backgroundPath when a path is set.
            this.Background.Dispose();
            this.Background = null;
        }

        public void doDispose()
        {
            // Teardown order: events first, so no handler runs during disposal; then the
            // animation, then the two pages, and finally the form itself.
            ResetEvents();
            StopWaitAnimation();

            if (_devicesListWidget != null)
            {
                _devicesListWidget.Dispose();
            }

            if (_userSettingsWidget != null)
            {
                _userSettingsWidget.Dispose();
            }

            this.Dispose();
        }
        public void AddHock()
        {
            // Forwarded only once the keyboard exists.
            if (Keyboard != null)
                Keyboard.AddHock();
        }
        public void EnableHook()
        {
            // Acts only on a visible, disabled keyboard. A watcher thread then spins until
            // GetForegroundWindow returns zero, and only then disables the hook.
            if (Keyboard != null && !Keyboard.Enabled && Keyboard.Visible)
            {
                Keyboard.Enabled = true;
                hookActivated = true;
                System.Threading.Thread newT = new System.Threading.Thread(delegate()
                {
                    do ; while (GetForegroundWindow() != IntPtr.Zero);
                    DisableHook();
                }
                );
                newT.Start();
            }

        }
        public void DisableHook()
        {
            // Also runs when the keyboard is hidden, so a hidden keyboard is always left disabled.
            // hookActivated is cleared here as well.
            if (Keyboard != null && (Keyboard.Enabled || !Keyboard.Visible))
            {
                Keyboard.Enabled = false;
                hookActivated = false;


            }

        }


        /// <summary>
        /// Win32 call returning the handle of the foreground window, or zero when there is none.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();




        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Regaining focus restores a hook that was active when focus was lost.
            if (hookActivated)
                EnableHook();
        }




        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (hookActivated)
            {
                // DisableHook clears hookActivated, so it is set back here for OnGotFocus to
                // re-enable the hook.
                DisableHook();
                hookActivated = true;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private DevicesListWidget _devicesListWidget;
        private UserSettingsWidget _userSettingsWidget;
        private YesNoPopup _yesNoPopup;
        private YesNoPopup _usbInitPopup;
        private YesNoPopup _pwdPopup;
        private AlertPopup _pwdErrorPopup;
        /// <summary>
        /// Defaults to 0 and, with MAX_CHAR, bounds the password length asked from the keyboard.
        /// </summary>
        private int MIN_CHAR;
        private int MAX_CHAR = 11;
        private bool _paused;
        /// <summary>
        /// Cleared by DrawSplash after the first full draw.
        /// </summary>
        public bool showSplash = true;
        /// <summary>
        /// Path the current wallpaper was loaded from, used to reload it after a draw failure; null
        /// for the built-in default.
        /// </summary>
        private string _backgroundPath;
        /// <summary>
        /// Side of the wait image in pixels. OnPaint also uses it to recognise animation repaints
        /// by their clip size.
        /// </summary>
        private readonly int WaitAnimationImageSize = 31;
        /// <summary>
        /// Starts at DateTime.MinValue.Ticks, which is 0, so the first trivial press is never
        /// inside the stop delay.
        /// </summary>
        private long _lastTimeWhenTrivialCommandButtonWasPressed = DateTime.MinValue.Ticks;
        private EventHandler<BusStatusChangedEventArgs> KeyTouchApplication_BusStatusChangedHandler;
        /// <summary>
        /// Remembers across focus changes that the keyboard hook should be on.
        /// </summary>
        private bool hookActivated = false;
        /// <summary>
        /// Static, so the interface check is serialized across every DesktopForm instance, not just
        /// this one.
        /// </summary>
        private static readonly object updateLock = new object();
    }
}

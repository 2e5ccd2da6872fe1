/*
 * Builds the user-settings menu as a scrollable button list. Each button either switches the
 * parent ViewContainerWidget to another page by index, opens a reusable yes/no popup, or shows an
 * alert. In debug mode most buttons are active. Otherwise most are grayed and only show the alert,
 * while reconfiguration opens the desktop device list instead. Which buttons appear, their order,
 * how many are visible and where the arrows sit all depend on the current resolution and
 * orientation. The security button chains a yes/no popup, the shared desktop keyboard and a
 * password check before it switches to page 10.
 */
using System;
using System.Drawing;
using Braroren.KeyTouch;
using Braroren.KeyTouch.Plugin;

namespace Braroren.KeyTouch
{
    public class USConfigMenuWidget : Widget
    {
        #region Members
        /// <summary>
        /// Confirmation popups are created once in InitializeWidgets and reused on every click.
        /// Their Closed handlers are attached only at creation time.
        /// </summary>
        YesNoPopup _configModePopup;
        YesNoPopup _calibrationPopup;
        YesNoPopup _customImageDeletePopup;
        YesNoPopup _factoryResetPopUp;
        /// <summary>
        /// The only child this widget draws. The Visible setter resets its selection each time the
        /// menu is shown.
        /// </summary>
        USButtonListWidget _btnList;
        /// <summary>
        /// First step of the security flow: confirming here opens the keyboard for password entry.
        /// </summary>
        YesNoPopup _pwdPopup;
        /// <summary>
        /// Reused to report a rejected password. The user stays on this menu.
        /// </summary>
        AlertPopup _pwdErrorPopup;
        /// <summary>
        /// Never assigned, so it keeps the int default of 0. It is passed with MAX_CHAR as the two
        /// arguments of Keyboard.Show.
        /// </summary>
        private int MIN_CHAR;
        private int MAX_CHAR = 11;
        #endregion

        #region Properties
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            // Showing the menu always puts the selection back on the first button. Hiding it
            // leaves the selection unchanged.
            set
            {
                base.Visible = value;
                if (value == true)
                {
                    _btnList.SelectedIndex = 0;
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Bounds must be set before InitializeWidgets runs, because the list is centred using this
        /// widget's Width at the end of that method.
        /// </summary>
        public USConfigMenuWidget()
        {
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            InitializeWidgets();
        }

        #endregion

        #region IWidget Methods

        /// <summary>
        /// Creates the popups and every button, then adds only the buttons that suit the current
        /// resolution and orientation. Click handlers capture this widget and read Parent only when
        /// the click happens, so the parent can be set after construction.
        /// </summary>
        public override void InitializeWidgets()
        {

            // Pop-ups initialization
            _configModePopup = new YesNoPopup("ConfigMode.Popup.Title", "ConfigMode.Popup.Question");
            _configModePopup.Closed += new EventHandler<PopupClosedEventArgs>(ConfigModePopup_Closed);
            _calibrationPopup = new YesNoPopup("Calibration.Popup.Title", "Calibration.Popup.Question");
            _calibrationPopup.Closed += new EventHandler<PopupClosedEventArgs>(CalibrationPopup_Closed);
            _customImageDeletePopup = new YesNoPopup("UserSettings.CustomImageDeletion.PopupTitle", "UserSettings.CustomImageDeletion.Question");
            _customImageDeletePopup.Closed += new EventHandler<PopupClosedEventArgs>(CustomImgDelPopup_Closed);
            _factoryResetPopUp = new YesNoPopup("UserSettings.FactoryReset.PopupTitle", "UserSettings.FactoryReset.Question");
            _factoryResetPopUp.Closed += new EventHandler<PopupClosedEventArgs>(FactoryResetPopup_Closed);
            _pwdPopup = new YesNoPopup("Settings.Security.MenuIsSecure", "Settings.Security.EnterPassword");
            _pwdPopup.Closed += new EventHandler<PopupClosedEventArgs>(PasswordPopup_Closed);
            _pwdErrorPopup = new AlertPopup();
            //Buttons initialization

            _btnList = new USButtonListWidget();
            // Space between buttons in the list.
            _btnList.Spacing = 17;
            Controls.Add(_btnList);

            // Most buttons below follow one pattern: in debug mode a click switches the parent
            // container to a fixed page index. Otherwise the button is grayed and a click only
            // shows the "Popup.OnlyPanel" alert.
            USButtonWidget btSleepTimer = new USButtonWidget("Settings.SleepTimer");
            if (KeyTouchApplication.DebugMode)
            {
                // Parent is cast with as, so if Parent is not a ViewContainerWidget the cast
                // yields null and the click throws a NullReferenceException.
                btSleepTimer.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    (Parent as ViewContainerWidget).SelectedWidgetIndex = 1;
                };
            }
            else
            {
                btSleepTimer.ForeColor = Color.Gray;
                btSleepTimer.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    // A fresh AlertPopup is created on each click rather than reusing a field.
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }

            USButtonWidget btOrientation = new USButtonWidget("Settings.Orientation");
            if (KeyTouchApplication.DebugMode)
            {
                btOrientation.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    (Parent as ViewContainerWidget).SelectedWidgetIndex = 6;
                };
            }
            else
            {
                btOrientation.ForeColor = Color.Gray;
                btOrientation.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }

            USButtonWidget btReconfiguration = new USButtonWidget("Settings.ConfigurationMode");
            if (KeyTouchApplication.DebugMode)
            {
                btReconfiguration.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    _configModePopup.Show();
                };
            }
            else
            {
                // Outside debug mode, reconfiguration leaves the settings screen and shows the
                // device list. The list is collapsed, made visible, the user settings are hidden,
                // and then the list is shown in contracted form.
                btReconfiguration.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded = false;
                    KeyTouchApplication.Desktop.DevicesListWidget.Visible = true;
                    KeyTouchApplication.Desktop.ShowUserSettings = false;
                    KeyTouchApplication.Desktop.DevicesListWidget.ShowContracted();
                };
            }
            USButtonWidget btBackupRestore = new USButtonWidget("Settings.Backup");
            if (KeyTouchApplication.DebugMode)
            {
                btBackupRestore.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    (Parent as ViewContainerWidget).SelectedWidgetIndex = 4;
                };
            }
            else
            {
                btBackupRestore.ForeColor = Color.Gray;
                btBackupRestore.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }

            USButtonWidget btTimeZone = new USButtonWidget("Settings.TimeZone");
            if (KeyTouchApplication.DebugMode)
            {
                btTimeZone.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    (Parent as ViewContainerWidget).SelectedWidgetIndex = 3;
                };
            }
            else
            {
                btTimeZone.ForeColor = Color.Gray;
                btTimeZone.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }

            // No debug check here: the temperature page (index 5) opens in every mode.
            USButtonWidget btTempSet = new USButtonWidget("Settings.Temperature");
            btTempSet.MouseDown += (object sender, CustomMouseEventArgs e) =>
            {
                (Parent as ViewContainerWidget).SelectedWidgetIndex = 5;
            };

            USButtonWidget btCustDel = new USButtonWidget("Settings.CustomImagesDeletion");
            if (KeyTouchApplication.DebugMode)
            {
                btCustDel.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    _customImageDeletePopup.Show();
                };
            }
            else
            {
                btCustDel.ForeColor = Color.Gray;
                btCustDel.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }

            USButtonWidget btFacReset = new USButtonWidget("Settings.FactoryReset");
            if (KeyTouchApplication.DebugMode)
            {
                btFacReset.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    _factoryResetPopUp.Show();
                };
            }
            else
            {
                btFacReset.ForeColor = Color.Gray;
                btFacReset.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }
            USButtonWidget btBacklight = new USButtonWidget("Settings.BackLight");
            if (KeyTouchApplication.DebugMode)
            {
                btBacklight.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    (Parent as ViewContainerWidget).SelectedWidgetIndex = 2;
                };
            }
            else
            {
                btBacklight.ForeColor = Color.Gray;
                btBacklight.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }

            // Calibration is grayed and shows the alert in every mode.
            USButtonWidget btCalibration = new USButtonWidget("Settings.Calibration");
            btCalibration.ForeColor = Color.Gray;
            btCalibration.MouseDown += (object sender, CustomMouseEventArgs e) =>
            {
                new AlertPopup().Show("Popup.OnlyPanel");
            };
            USButtonWidget btUltrason = new USButtonWidget("Settings.Ultrason");
            if (KeyTouchApplication.DebugMode)
            {
                btUltrason.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    (Parent as ViewContainerWidget).SelectedWidgetIndex = 8;
                };
            }
            else
            {
                btUltrason.ForeColor = Color.Gray;
                btUltrason.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }
            USButtonWidget btPhysAdress = new USButtonWidget("Settings.PhysicalAdress");
            if (KeyTouchApplication.DebugMode)
            {
                btPhysAdress.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    (Parent as ViewContainerWidget).SelectedWidgetIndex = 9;
                };
            }
            else
            {
                btPhysAdress.ForeColor = Color.Gray;
                btPhysAdress.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }

            // Security is enabled in every mode and always starts the password flow.
            USButtonWidget btSecurity = new USButtonWidget("Settings.Security");
            btSecurity.MouseDown += btSecurity_MouseDown;


            // Buttons configuring
            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
                // 7-inch landscape: all 13 buttons, 4 visible at a time, scroll arrows on the
                // right.
                _btnList.Add(btSleepTimer);
                _btnList.Add(btUltrason);
                _btnList.Add(btReconfiguration);
                _btnList.Add(btBacklight);
                _btnList.Add(btSecurity);
                _btnList.Add(btCustDel);
                _btnList.Add(btBackupRestore);
                _btnList.Add(btTempSet);
                _btnList.Add(btTimeZone);
                _btnList.Add(btCalibration);
                _btnList.Add(btOrientation);
                _btnList.Add(btPhysAdress);
                _btnList.Add(btFacReset);
                _btnList.ItemsDisplayed = 4;
                _btnList.ArrowPosition = ArrowPosition.Right;
            }
            else
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                {
                    // 7-inch portrait: the same 13 buttons in the same order, 5 visible, arrows at
                    // the top and bottom.
                    _btnList.Add(btSleepTimer);
                    _btnList.Add(btUltrason);
                    _btnList.Add(btReconfiguration);
                    _btnList.Add(btBacklight);
                    _btnList.Add(btSecurity);
                    _btnList.Add(btCustDel);
                    _btnList.Add(btBackupRestore);
                    _btnList.Add(btTempSet);
                    _btnList.Add(btTimeZone);
                    _btnList.Add(btCalibration);
                    _btnList.Add(btOrientation);
                    _btnList.Add(btPhysAdress);
                    _btnList.Add(btFacReset);
                    _btnList.ItemsDisplayed = 5;
                    _btnList.ArrowPosition = ArrowPosition.TopBottom;
                }
                else
                    if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
                    {
                        // 8-inch landscape leaves out the orientation button, giving 12 buttons
                        // with 7 visible. Any other resolution and orientation pair adds no
                        // buttons, so the list stays empty.
                        _btnList.Add(btSleepTimer);
                        _btnList.Add(btUltrason);
                        _btnList.Add(btReconfiguration);
                        _btnList.Add(btBacklight);
                        _btnList.Add(btSecurity);
                        _btnList.Add(btCustDel);
                        _btnList.Add(btBackupRestore);
                        _btnList.Add(btTempSet);
                        _btnList.Add(btTimeZone);
                        _btnList.Add(btCalibration);
                        _btnList.Add(btPhysAdress);
                        _btnList.Add(btFacReset);
                        _btnList.ItemsDisplayed = 7;
                        _btnList.ArrowPosition = ArrowPosition.Right;
                    }
            // Centres the list horizontally, 20 pixels from the top. For example, a widget 480
            // wide with a list 400 wide gives x = (480 - 400) / 2 = 40.
            _btnList.RelativeLocation = new Point((Width - _btnList.Width) / 2, 20);
        }

        /// <summary>
        /// Opens the confirmation popup. The keyboard is shown only if the user answers Yes.
        /// </summary>
        protected void btSecurity_MouseDown(object sender, CustomMouseEventArgs e)
        {
            _pwdPopup.Show();
        }

        protected void PasswordPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            if (e.Result == PopupResult.Yes)
            {
                // The handler is attached before Show so the keyboard's close is caught. The
                // keyboard is a shared desktop object, so Keyboard_Closed removes this handler
                // again.
                KeyTouchApplication.Desktop.Keyboard.Closed += Keyboard_Closed;
                // With MIN_CHAR at 0 and MAX_CHAR at 11.
                KeyTouchApplication.Desktop.Keyboard.Show(MIN_CHAR, MAX_CHAR);
            }
        }

        protected void Keyboard_Closed(object sender, PopupClosedEventArgs e)
        {
            // Detached first, whatever the result, so later uses of the shared keyboard by other
            // widgets do not run this handler. A cancel (any result other than Ok) just returns to
            // the menu.
            KeyTouchApplication.Desktop.Keyboard.Closed -= Keyboard_Closed;
            if (e.Result == PopupResult.Ok)
            {
                // The typed text is read from the keyboard after it has closed and checked by
                // SecurityService.
                if (SecurityService.IsUserAuthorized(KeyTouchApplication.Desktop.Keyboard.Text) == false)
                {
                    string message = string.Format(KeyTouchApplication.Translation.GetText("Settings.Security.IncorrectPassword"));
                    // On a failed check the menu stays put. On success the parent switches to page
                    // 10.
                    _pwdErrorPopup.Show(message);
                }
                else
                {
                    (Parent as ViewContainerWidget).SelectedWidgetIndex = 10;
                }
            }
        }
        #endregion

        #region Events
        // Events processing

        void ConfigModePopup_Closed(object sender, PopupClosedEventArgs e)
        {
            if (e.Result == PopupResult.Yes)
            {
                // The flag is set before ApplicationMode is assigned, so it is already true when
                // the mode change takes effect.
                KeyTouchApplication.isUserSettingsWidget = true;
                KeyTouchApplication.ApplicationMode = ApplicationMode.Configuration;
            }
        }

        void CalibrationPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            if (e.Result == PopupResult.Yes)
            {
            }
        }

        void CustomImgDelPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            if (e.Result == PopupResult.Yes)
            {
                // Runs only after the user confirms with Yes. Any other result leaves the images
                // untouched.
                KeyTouchApplication.UserSettings.RemoveCustomImagesNotUsed();
            }
        }
        void FactoryResetPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            if (e.Result == PopupResult.Yes)
            {
                // Runs only on Yes.
                KeyTouchApplication.UserSettings.FactoryReset();
            }
        }
        #endregion

        #region IWidget Overrides

        /// <summary>
        /// Draws only the button list. The popups are not drawn by this method.
        /// </summary>
        public override void Draw(System.Drawing.Graphics gx)
        {
            if (CanDraw == true)
            {
                _btnList.DrawInternal(gx);
            }
        }
        #endregion
    }
}

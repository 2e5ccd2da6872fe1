/*
 * A settings page that lets the user create or change a password and turn password protection on
 * or off for three menus: display, parameters and shutdown. Each time the page becomes visible, it
 * reloads the saved flags and whether a password exists into fields. The enable and disable
 * buttons change only those fields and relabel the rows. The OK button writes the flags back to
 * the user settings and returns the parent container to its first view. The three protection rows
 * are drawn only once a password exists, and creating one through the keyboard popup reveals them
 * straight away.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
    public class USSettingsSecurity : Widget
    {
        #region attributes

        private ButtonWidget _displayParamsEnableBtn;
        private ButtonWidget _displayParamsDisableBtn;
        private ButtonWidget _paramsEnableBtn;
        private ButtonWidget _paramsDisableBtn;
        private ButtonWidget _shutdownEnableBtn;
        private ButtonWidget _shutdownDisableBtn;
        private ButtonWidget _passwordBtn;
        private ButtonWidget _displayParamsImage;
        private ButtonWidget _paramsImage;
        private ButtonWidget _shutdownParamsImage;
        private LabelWidget _passwordLabel;
        private LabelWidget _displayParamsLabel;
        private LabelWidget _paramsLabel;
        private LabelWidget _shutdownLabel;
        private ButtonWidget _okButton;
        /// <summary>
        /// Working copies of the three protection flags. The toggle buttons change only these
        /// fields, and they reach KeyTouchApplication.UserSettings only when OK is pressed.
        /// </summary>
        private bool isDisplayMenuSecure;
        private bool isParamMenuSecure;
        private bool isShutdownMenuSecure;
        /// <summary>
        /// Decides the password label text (modification or creation) and whether Draw paints the
        /// three protection rows.
        /// </summary>
        private bool isUserPasswordCreated;

        /// <summary>
        /// Minimum and maximum password length, passed to every keyboard Show call on this page,
        /// including the retry after a validation error.
        /// </summary>
        private int MIN_CHAR = 2;
        private int MAX_CHAR = 8;
        #endregion

        #region constructor

        public USSettingsSecurity()
        {
            // Bounds must be set before InitializeWidgets, because the button positions computed
            // there subtract from this.Width and this.Height.
            this.AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            InitializeWidgets();
        }

        #endregion

        #region widget initialization
        /// <summary>
        /// The setter is overridden so that every time the page is shown, state is re-read from
        /// storage. Any toggle changed without pressing OK is thrown away the next time the page
        /// appears.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;

                // Only showing the page reloads state; hiding it leaves the fields as they are.
                if (value)
                {
                    InitializeParameters();
                }
            }
        }

        /// <summary>
        /// Builds every child widget first, giving each button position (0, 0), then positions them
        /// for the current resolution and orientation. A resolution and orientation pair not
        /// matched below leaves the row widgets at (0, 0) and keeps only the OK button's generic
        /// bottom-right placement.
        /// </summary>
        public override void InitializeWidgets()
        {
            _passwordLabel = new LabelWidget();
            _passwordLabel.Font = StyleSheet.Fonts.Arial13B;
            _passwordBtn = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_write.png"));
            _passwordBtn.MouseDown += PasswordBtn_MouseDown;

            Controls.Add(_passwordLabel);
            Controls.Add(_passwordBtn);

            _displayParamsLabel = new LabelWidget();
            _displayParamsLabel.Font = StyleSheet.Fonts.Arial13B;
            _displayParamsEnableBtn = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
            _displayParamsEnableBtn.MouseDown += DisplayParamsEnableBtn_MouseDown;
            _displayParamsDisableBtn = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
            _displayParamsDisableBtn.MouseDown += DisplayParamsDisableBtn_MouseDown;
            // The row icons are built as ButtonWidget for their square skin, but no MouseDown
            // handler is attached to them.
            _displayParamsImage = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "btDisplayModeMini.png"));

            Controls.Add(_displayParamsImage);
            Controls.Add(_displayParamsLabel);
            Controls.Add(_displayParamsEnableBtn);
            Controls.Add(_displayParamsDisableBtn);

            _paramsLabel = new LabelWidget();
            _paramsLabel.Font = StyleSheet.Fonts.Arial13B;
            _paramsEnableBtn = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
            _paramsEnableBtn.MouseDown += ParamsEnableBtn_MouseDown;
            _paramsDisableBtn = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
            _paramsDisableBtn.MouseDown += ParamsDisableBtn_MouseDown;
            _paramsImage = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "btSettingsMini.png"));

            Controls.Add(_paramsImage);
            Controls.Add(_paramsLabel);
            Controls.Add(_paramsEnableBtn);
            Controls.Add(_paramsDisableBtn);

            _shutdownLabel = new LabelWidget();
            _shutdownLabel.Font = StyleSheet.Fonts.Arial13B;
            _shutdownEnableBtn = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
            _shutdownEnableBtn.MouseDown += ShutdownEnableBtn_MouseDown;
            _shutdownDisableBtn = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
            _shutdownDisableBtn.MouseDown += ShutdownDisableBtn_MouseDown;
            _shutdownParamsImage = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "btStopMini.png"));
            Controls.Add(_shutdownParamsImage);
            Controls.Add(_shutdownLabel);
            Controls.Add(_shutdownEnableBtn);
            Controls.Add(_shutdownDisableBtn);

            _okButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 300, 280,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_OK.png"));
            Controls.Add(_okButton);

            // Bottom-right placement with a 10 px margin. For example, a 400 x 300 page and a 40 x
            // 40 button give (350, 250). The layout branches below recompute this with their own
            // bottom margins.
            _okButton.RelativeLocation = new Point(this.Width - this._okButton.Width - 10, this.Height - this._okButton.Height - 10);
            _okButton.MouseDown += OkButton_MouseDown;

            // Layout for one resolution and orientation: fixed pixel coordinates. The enable and
            // disable buttons of each row sit 50 px apart, at x 234 and 284.
            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
                _passwordLabel.RelativeLocation = new Point(45, 10);
                _passwordBtn.RelativeLocation = new Point(234, 7);
                _displayParamsImage.RelativeLocation = new Point(34, 68);
                _displayParamsLabel.RelativeLocation = new Point(81, 74);
                _displayParamsEnableBtn.RelativeLocation = new Point(234, 68);
                _displayParamsDisableBtn.RelativeLocation = new Point(284, 68);
                _paramsImage.RelativeLocation = new Point(34, 124);
                _paramsLabel.RelativeLocation = new Point(81, 132);
                _paramsEnableBtn.RelativeLocation = new Point(234, 124);
                _paramsDisableBtn.RelativeLocation = new Point(284, 124);
                _shutdownParamsImage.RelativeLocation = new Point(34, 184);
                _shutdownLabel.RelativeLocation = new Point(81, 192);
                _shutdownEnableBtn.RelativeLocation = new Point(234, 184);
                _shutdownDisableBtn.RelativeLocation = new Point(284, 184);
                _okButton.RelativeLocation = new Point(this.Width - this._okButton.Width - 10, this.Height - this._okButton.Height - 11);
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                _passwordLabel.RelativeLocation = new Point(22, 36);
                // In portrait the right-hand controls are placed relative to the page width, using
                // the OK button's width as the column step. Enable sits 50 px and disable 10 px in
                // from the right edge, measured to the button's left edge plus its width.
                _passwordBtn.RelativeLocation = new Point(Width - _okButton.Width - 50, 26);
                _displayParamsImage.RelativeLocation = new Point(27, 111);
                _displayParamsLabel.RelativeLocation = new Point(75, 117);
                _displayParamsEnableBtn.RelativeLocation = new Point(Width - _okButton.Width - 50, 111);
                _displayParamsDisableBtn.RelativeLocation = new Point(Width - _okButton.Width - 10, 111);
                _paramsImage.RelativeLocation = new Point(27, 171);
                _paramsLabel.RelativeLocation = new Point(75, 177);
                _paramsEnableBtn.RelativeLocation = new Point(Width - _okButton.Width - 50, 171);
                _paramsDisableBtn.RelativeLocation = new Point(Width - _okButton.Width - 10, 171);
                _shutdownParamsImage.RelativeLocation = new Point(27, 229);
                _shutdownLabel.RelativeLocation = new Point(75, 236);
                _shutdownEnableBtn.RelativeLocation = new Point(Width - _okButton.Width - 50, 229);
                _shutdownDisableBtn.RelativeLocation = new Point(Width - _okButton.Width - 10, 229);
                _okButton.RelativeLocation = new Point(this.Width - this._okButton.Width - 10, this.Height - this._okButton.Height - 15);
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
                // In this layout each disable button is right-aligned like the OK button, while
                // each enable button uses a fixed x near 685.
                _passwordLabel.RelativeLocation = new Point(49, 42);
                _passwordBtn.RelativeLocation = new Point(Width - _okButton.Width - 10, 37);
                _displayParamsImage.RelativeLocation = new Point(44, 120);
                _displayParamsLabel.RelativeLocation = new Point(93, 128);
                _displayParamsEnableBtn.RelativeLocation = new Point(685, 120);
                _displayParamsDisableBtn.RelativeLocation = new Point(Width - _okButton.Width - 10, 120);
                _paramsImage.RelativeLocation = new Point(44, 180);
                _paramsLabel.RelativeLocation = new Point(93, 188);
                _paramsEnableBtn.RelativeLocation = new Point(686, 180);
                _paramsDisableBtn.RelativeLocation = new Point(Width - _okButton.Width - 10, 180);
                _shutdownParamsImage.RelativeLocation = new Point(44, 239);
                _shutdownLabel.RelativeLocation = new Point(93, 244);
                _shutdownEnableBtn.RelativeLocation = new Point(684, 239);
                _shutdownDisableBtn.RelativeLocation = new Point(Width - _okButton.Width - 10, 239);
                _okButton.RelativeLocation = new Point(this.Width - this._okButton.Width - 10, this.Height - this._okButton.Height - 10);
            }
        }

        #endregion
        #region events
        /// <summary>
        /// Each of the six toggle handlers sets one working flag and calls SetLabels so the row
        /// text follows it at once. Nothing is persisted here.
        /// </summary>
        private void ShutdownDisableBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            isShutdownMenuSecure = false;
            SetLabels();
        }

        private void ShutdownEnableBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            isShutdownMenuSecure = true;
            SetLabels();
        }

        private void ParamsDisableBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            isParamMenuSecure = false;
            SetLabels();
        }

        private void ParamsEnableBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            isParamMenuSecure = true;
            SetLabels();
        }

        private void DisplayParamsDisableBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            isDisplayMenuSecure = false;
            SetLabels();
        }

        private void DisplayParamsEnableBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            isDisplayMenuSecure = true;
            SetLabels();
        }

        /// <summary>
        /// Asks for confirmation before opening the keyboard, and continues in popup_Closed.
        /// </summary>
        private void PasswordBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            YesNoPopup popup = new YesNoPopup(KeyTouchApplication.Translation.GetText("Settings.Security.AskPasswordTitle"),
                                              KeyTouchApplication.Translation.GetText("Settings.Security.AskPasswordQuestion"));
            popup.Closed += popup_Closed;
            popup.Show();
        }

        protected void popup_Closed( object sender, PopupClosedEventArgs e )
        {
            // Any result other than Yes closes silently. The keyboard handler is subscribed just
            // before Show so that the next Closed event is routed to Keyboard_Closed.
            if (e.Result == PopupResult.Yes)
            {
                // The user said yes, show the virtual keyboard.
                KeyTouchApplication.Desktop.Keyboard.Closed += new EventHandler<PopupClosedEventArgs>(Keyboard_Closed);
                KeyTouchApplication.Desktop.Keyboard.Show(MIN_CHAR, MAX_CHAR, true);
            }
        }

        /// <summary>
        /// Handles the shared desktop keyboard's close for password entry. Ok hashes and stores the
        /// password, Error shows the message and reopens the keyboard, and any other result just
        /// ends the flow.
        /// </summary>
        void Keyboard_Closed(object sender, PopupClosedEventArgs e)
        {
            // The keyboard is a shared desktop object, so the handler is removed first. Otherwise
            // later uses of the keyboard elsewhere would land here, and each new subscription
            // would add another call.
            KeyTouchApplication.Desktop.Keyboard.Closed -= new EventHandler<PopupClosedEventArgs>(Keyboard_Closed);

            // Did the user just click OK?
            if (e.Result == PopupResult.Ok)
            {
                // Only the value returned by GetSaltedHash is saved or kept in memory; the typed
                // text is not stored by this page.
                string cryptedPassword = MD5Cryptage.GetSaltedHash(KeyTouchApplication.Desktop.Keyboard.Text);

                // Let's try to save the new password
                if( KeyTouchApplication.UserSettings.SaveMasterConfiguration(
                    "userPassword",
                    cryptedPassword))
                {
                    // The in-memory value is updated only after the configuration save reports
                    // success, so memory and storage stay in step.
                    KeyTouchApplication.UserSettings.UserPassword = cryptedPassword;
                    // Setting this before SetLabels switches the label to the modification text,
                    // and Draw starts painting the three protection rows.
                    isUserPasswordCreated = true;

                    AlertPopup alert = new AlertPopup();
                    String text = string.Format(KeyTouchApplication.Translation.GetText("Settings.Security.PasswordSaved"));
                    alert.Show(text);

                    SetLabels();
                }
                else
                {
                    // On a failed save the flag and UserSettings.UserPassword are left unchanged,
                    // so the page still shows the creation state.
                    AlertPopup alert = new AlertPopup();
                    String text = string.Format(KeyTouchApplication.Translation.GetText("Settings.Security.PasswordNotSaved"));
                    alert.Show(text);
                }
            }
            else if (e.Result == PopupResult.Error)
            {
                // The Keyboard has failed its verification, let's retry to popup the same Keyboard.
                KeyTouchApplication.Desktop.Keyboard.Closed -= new EventHandler<PopupClosedEventArgs>(Keyboard_Closed);
                string sMessage = KeyTouchApplication.Desktop.Keyboard.LastError;
                AlertPopup alert = new AlertPopup();
                // The keyboard is reopened only after the user dismisses the error alert. The
                // handler is re-subscribed just before Show so that the retry's close returns to
                // this method.
                alert.Closed += (s, evt) =>
                {
                    KeyTouchApplication.Desktop.Keyboard.Closed += new EventHandler<PopupClosedEventArgs>(Keyboard_Closed);
                    // Reopens with the previously typed text and the same length bounds, so the
                    // user can correct the entry instead of starting again.
                    KeyTouchApplication.Desktop.Keyboard.Show(null, KeyTouchApplication.Desktop.Keyboard.Text, MIN_CHAR, MAX_CHAR);
                };
                alert.Show(KeyTouchApplication.Desktop.Keyboard.LastError);
            }
        }
        #endregion
        #region methods

        /// <summary>
        /// Loads the page state called from the Visible setter. Whether a password exists comes
        /// from SecurityService, and the three flags come from UserSettings.
        /// </summary>
        private void InitializeParameters()
        {
            isUserPasswordCreated = SecurityService.IsUserPasswordCreated();

            isDisplayMenuSecure = KeyTouchApplication.UserSettings.DisplayParamSecurityValue;
            isParamMenuSecure = KeyTouchApplication.UserSettings.ParamSecurityValue;
            isShutdownMenuSecure = KeyTouchApplication.UserSettings.ShutdownSecurityValue;

            SetLabels();
        }

        /// <summary>
        /// Rewrites all four label texts from the current fields and then calls Refresh. Every
        /// state change on this page goes through here to become visible.
        /// </summary>
        private void SetLabels()
        {
            // A true isUserPasswordCreated selects the modification text, false the creation text.
            // Each row label likewise shows activated for true and unactivated for false.
            _passwordLabel.Text = string.Format("{0}", isUserPasswordCreated ? KeyTouchApplication.Translation.GetText("Settings.Security.Modification")
                                                                             : KeyTouchApplication.Translation.GetText("Settings.Security.Creation"));
            _displayParamsLabel.Text = string.Format("{0}", isDisplayMenuSecure ? KeyTouchApplication.Translation.GetText("UserSettings.Activated")
                                                                                : KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));
            _paramsLabel.Text = string.Format("{0}", isParamMenuSecure ? KeyTouchApplication.Translation.GetText("UserSettings.Activated")
                                                                       : KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));
            _shutdownLabel.Text = string.Format("{0}", isShutdownMenuSecure ? KeyTouchApplication.Translation.GetText("UserSettings.Activated")
                                                                            : KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));
            Refresh();
        }
        #endregion

        /// <summary>
        /// Commits the three working flags to UserSettings and then switches the parent to view
        /// index 0. The page must be hosted in a ViewContainerWidget, because the as-cast result is
        /// used without a check.
        /// </summary>
        private void OkButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // The flags are written even when no password exists and the rows were never drawn; in
            // that case they hold the values loaded in InitializeParameters unless changed.
            KeyTouchApplication.UserSettings.DisplayParamSecurityValue = isDisplayMenuSecure;
            KeyTouchApplication.UserSettings.ParamSecurityValue = isParamMenuSecure;
            KeyTouchApplication.UserSettings.ShutdownSecurityValue = isShutdownMenuSecure;

            (this.Parent as ViewContainerWidget).SelectedWidgetIndex = 0;
        }

        #region drawings

        /// <summary>
        /// Paints children in a fixed order and only when CanDraw is true. The password row and the
        /// OK button are always drawn, and the protection rows only when a password exists.
        /// </summary>
        public override void Draw(System.Drawing.Graphics gx)
        {
            if (this.CanDraw)
            {
                this._passwordLabel.DrawInternal(gx);
                this._passwordBtn.DrawInternal(gx);

                // The rows stay in Controls whatever this flag is; only their drawing is skipped
                // here.
                if (isUserPasswordCreated)
                {
                    this._displayParamsImage.DrawInternal(gx);
                    this._displayParamsLabel.DrawInternal(gx);
                    this._displayParamsEnableBtn.DrawInternal(gx);
                    this._displayParamsDisableBtn.DrawInternal(gx);
                    this._paramsImage.DrawInternal(gx);
                    this._paramsLabel.DrawInternal(gx);
                    this._paramsEnableBtn.DrawInternal(gx);
                    this._paramsDisableBtn.DrawInternal(gx);
                    this._shutdownParamsImage.DrawInternal(gx);
                    this._shutdownLabel.DrawInternal(gx);
                    this._shutdownEnableBtn.DrawInternal(gx);
                    this._shutdownDisableBtn.DrawInternal(gx);
                }

                // Drawn last so that it paints over any overlapping widget in the bottom-right
                // corner.
                this._okButton.DrawInternal(gx);
            }
        }
        #endregion
    }
}

/*
 * Builds the six-button user menu and carries out each button's action: opening a display page, a
 * settings page or a clean-screen page, turning the display off, standby, and shutdown. Button
 * positions come from the current orientation and resolution and are offset from AbsoluteBounds.
 * The display, settings and shutdown actions go through IsPasswordAsked first. When
 * SecurityService marks that action as secure, the action is remembered in _menu and the user is
 * asked to confirm. On Yes, an on-screen keyboard opens, and Keyboard_Closed checks the typed
 * password before running the remembered action. Outside DebugMode, the clean-screen, display-off,
 * standby and shutdown actions only show an "only panel" alert. Shared popups subscribe their
 * Closed handlers per use, and each handler unsubscribes itself when it runs.
 */
using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
    public class USMenuWidget : Widget
    {
        #region private members

        /// <summary>
        /// Shutdown confirmation, reused: DoShutDown sets its title and question before each Show.
        /// </summary>
        private YesNoPopup _yesNoPopup;
        /// <summary>
        /// Shared countdown popup for display-off and standby; each of those buttons sets its
        /// duration and text before showing it.
        /// </summary>
        private TimerPopUp _timerPopup;

        /// <summary>
        /// Asks whether to enter a password for a secured menu; its Closed handler is attached
        /// once, in InitializeWidgets.
        /// </summary>
        private YesNoPopup _pwdPopup;
        private AlertPopup _pwdErrorPopup;
        /// <summary>
        /// Never assigned, so it stays 0; it and MAX_CHAR are passed as the two bounds to
        /// Keyboard.Show.
        /// </summary>
        private int MIN_CHAR;
        private int MAX_CHAR = 11;
        /// <summary>
        /// Action that last requested a password, kept so Keyboard_Closed knows what to run once
        /// the prompt finishes.
        /// </summary>
        private MenuSecure _menu;
        #endregion

        #region public methods
        public USMenuWidget()
        {
            // The page starts hidden until a container selects it.
            _visible = false;
            // Set before InitializeWidgets because every button location is computed from
            // AbsoluteBounds.X and Y.
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            InitializeWidgets();
        }

        /// <summary>
        /// Initialise tous les widgets qui composent la page
        /// </summary>
        public override void InitializeWidgets()
        {
            //Popup
            _yesNoPopup = new YesNoPopup("DisplayOff.Popup.Title", "DisplayOff.Popup.Question");
            _timerPopup = new TimerPopUp();
            // Overwritten to 5 by the display-off and standby buttons before each Show.
            _timerPopup.TimerDuration = 20;

            //init popup
            _pwdPopup = new YesNoPopup("Settings.Security.MenuIsSecure", "Settings.Security.EnterPassword");
            _pwdPopup.Closed += new EventHandler<PopupClosedEventArgs>(PasswordPopup_Closed);
            _pwdErrorPopup = new AlertPopup();

            ButtonWidget btDisplayMode;
            btDisplayMode = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + @"btMenu.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + @"btDisplayMode.png"));
            // The display-mode button uses btSettings_MouseDown, which opens page 1 behind the
            // DISPLAY protection.
            btDisplayMode.MouseDown += new EventHandler<CustomMouseEventArgs>(btSettings_MouseDown);
            Controls.Add(btDisplayMode);

            ButtonWidget btSettings;
            btSettings = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + @"btMenu.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + @"btSettings.png"));
            // The settings button uses btConfigMode_MouseDown, which opens page 3 behind the
            // ADVANCED protection.
            btSettings.MouseDown += new EventHandler<CustomMouseEventArgs>(btConfigMode_MouseDown);
            btSettings.Name = "Configuration"; // Nom du bouton pour son affichage.
            Controls.Add(btSettings);

            ButtonWidget btCleanScreen;
            // This icon is kept outside DebugMode; DebugMode swaps in the second icon file, as
            // with the next two buttons and shutdown.
            btCleanScreen = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + @"btMenu.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + @"btCleanScreenD.png"));
            if (KeyTouchApplication.DebugMode)
            {
                btCleanScreen.Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + @"btCleanScreen.png");
            }
            btCleanScreen.MouseDown += delegate(object widget, CustomMouseEventArgs args)
            {
                // The desktop activity widget is hidden in both branches, before the mode check.
                KeyTouchApplication.Desktop.ActivityWidget.Visible = false;
                if (KeyTouchApplication.DebugMode)
                {
                    KeyTouchApplication.CleanScreenInProgress = true;
                    // In DebugMode, raises the clean-screen flag and then selects page 2 of the
                    // user-settings container.
                    KeyTouchApplication.Desktop.UserSettings.SelectedWidgetIndex = 2;
                }
                else
                {
                    AlertPopup alertPopup = new AlertPopup();
                    alertPopup.Show("Popup.OnlyPanel");
                }
            };
            Controls.Add(btCleanScreen);

            ButtonWidget btDisplayOff;
            btDisplayOff = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + @"btMenu.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + @"btDisplayOffD.png"));
            if (KeyTouchApplication.DebugMode)
            {
                btDisplayOff.Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + @"btDisplayOff.png");
            }
            btDisplayOff.MouseDown += delegate(object widget, CustomMouseEventArgs args)
            {
                if (KeyTouchApplication.DebugMode)
                {
                    _timerPopup.TimerDuration = 5;
                    _timerPopup.TranslationKey = "Popup.Timer.DisplayOff";
                    // Subscribed on every press; DisplayOffTimerPopup_Closed removes it again, so
                    // one subscription exists per showing as long as the popup closes.
                    _timerPopup.Closed += new EventHandler<PopupClosedEventArgs>(DisplayOffTimerPopup_Closed);
                    _timerPopup.Show();
                }
                else
                {
                    AlertPopup alertPopup = new AlertPopup();
                    alertPopup.Show("Popup.OnlyPanel");
                }
            };
            Controls.Add(btDisplayOff);

            ButtonWidget btStandby;
            btStandby = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + @"btMenu.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + @"btStandbyD.png"));
            if (KeyTouchApplication.DebugMode)
            {
                btStandby.Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + @"btStandby.png");
            }
            btStandby.MouseDown += delegate(object widget, CustomMouseEventArgs args)
            {
                if (KeyTouchApplication.DebugMode)
                {
                    _timerPopup.TimerDuration = 5;
                    _timerPopup.TranslationKey = "Popup.Timer.StandBy";
                    _timerPopup.Closed += new EventHandler<PopupClosedEventArgs>(StandByTimerPopup_Closed);
                    _timerPopup.Show();
                }
                else
                {
                    AlertPopup alertPopup = new AlertPopup();
                    alertPopup.Show("Popup.OnlyPanel");
                }
            };
            Controls.Add(btStandby);

            ButtonWidget btShutdown;
            btShutdown = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + @"btMenu.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + @"btStopD.png"));
            if (KeyTouchApplication.DebugMode)
            {
                btShutdown.Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + @"btStop.png");
            }
            btShutdown.MouseDown += new EventHandler<CustomMouseEventArgs>(btShutdown_MouseDown);
            Controls.Add(btShutdown);           


            // fin

            switch (KeyTouchApplication.UserSettings.CurrentOrientation)
            {
                case ApplicationOrientation.Portrait:
                    {
                        switch (KeyTouchApplication.UserSettings.CurrentResolution)
                        {
                            case ApplicationResolution.Four:
                                {
                                    btDisplayMode.RelativeLocation = new Point(AbsoluteBounds.X + 30, AbsoluteBounds.Y + 30);
                                    btSettings.RelativeLocation = new Point(AbsoluteBounds.X + 160, AbsoluteBounds.Y + 30);
                                    btDisplayOff.RelativeLocation = new Point(AbsoluteBounds.X + 30, AbsoluteBounds.Y + 150);
                                    btStandby.RelativeLocation = new Point(AbsoluteBounds.X + 160, AbsoluteBounds.Y + 150);
                                    btCleanScreen.RelativeLocation = new Point(AbsoluteBounds.X + 30, AbsoluteBounds.Y + 270);
                                    btShutdown.RelativeLocation = new Point(AbsoluteBounds.X + 160, AbsoluteBounds.Y + 270);
                                }
                                break;
                        }
                    }
                    break;
                case ApplicationOrientation.Landscape:
                    {
                        switch (KeyTouchApplication.UserSettings.CurrentResolution)
                        {
                            case ApplicationResolution.Four:
                                {
                                    btDisplayMode.RelativeLocation = new Point(AbsoluteBounds.X + 30, AbsoluteBounds.Y + 20);
                                    btSettings.RelativeLocation = new Point(AbsoluteBounds.X + 165, AbsoluteBounds.Y + 20);
                                    btCleanScreen.RelativeLocation = new Point(AbsoluteBounds.X + 300, AbsoluteBounds.Y + 20);
                                    btDisplayOff.RelativeLocation = new Point(AbsoluteBounds.X + 30, AbsoluteBounds.Y + 130);
                                    btStandby.RelativeLocation = new Point(AbsoluteBounds.X + 165, AbsoluteBounds.Y + 130);
                                    btShutdown.RelativeLocation = new Point(AbsoluteBounds.X + 300, AbsoluteBounds.Y + 130);
                                }
                                break;

                            case ApplicationResolution.Eight:
                                {
                                    btDisplayMode.RelativeLocation = new Point(AbsoluteBounds.X + 94, AbsoluteBounds.Y + 57);
                                    btSettings.RelativeLocation = new Point(AbsoluteBounds.X + 361, AbsoluteBounds.Y + 57);
                                    btCleanScreen.RelativeLocation = new Point(AbsoluteBounds.X + 628, AbsoluteBounds.Y + 57);
                                    btDisplayOff.RelativeLocation = new Point(AbsoluteBounds.X + 94, AbsoluteBounds.Y + 251);
                                    btStandby.RelativeLocation = new Point(AbsoluteBounds.X + 361, AbsoluteBounds.Y + 251);
                                    btShutdown.RelativeLocation = new Point(AbsoluteBounds.X + 628, AbsoluteBounds.Y + 251);
                                }
                                break;
                        }
                    }
                    break;
            }
        }
        #endregion

        #region protected methods

        protected void btConfigMode_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // IsPasswordAsked returns true when a prompt was opened; the page change then waits
            // for Keyboard_Closed.
            if (IsPasswordAsked(MenuSecure.ADVANCED)) return;
            KeyTouchApplication.Desktop.UserSettings.SelectedWidgetIndex = 3;
        }

        protected void btShutdown_MouseDown(object sender, CustomMouseEventArgs e)
        {
            if (IsPasswordAsked(MenuSecure.SHUTDOWN)) return;
            // Reached directly only for an unsecured shutdown; a secured one reaches DoShutDown
            // from Keyboard_Closed.
            DoShutDown();
        }

        /// <summary>
        /// In DebugMode, retitles the shared yes/no popup and attaches ShutdownPopup_Closed just
        /// before showing it, so the answer is handled only for this use.
        /// </summary>
        private void DoShutDown()
        {
            if (KeyTouchApplication.DebugMode)
            {
                _yesNoPopup.Title = "StandBy.Popup.Title";
                _yesNoPopup.QuestionText = "Shutdown.Popup.Question";
                _yesNoPopup.Closed += new EventHandler<PopupClosedEventArgs>(ShutdownPopup_Closed);
                _yesNoPopup.Show();
            }
            else
            {
                AlertPopup alertPopup = new AlertPopup();
                alertPopup.Show("Popup.OnlyPanel");
            }
        }

        protected void btSettings_MouseDown(object sender, CustomMouseEventArgs e)
        {
            if (IsPasswordAsked(MenuSecure.DISPLAY)) return;
            KeyTouchApplication.Desktop.UserSettings.SelectedWidgetIndex = 1;
        }

        /// <summary>
        /// Asks the password (then Keyboard_Closed opens the menu) when the menu is protected.
        /// </summary>
        private bool IsPasswordAsked(MenuSecure menu)
        {
            _menu = menu;
            if (SecurityService.IsSecure(menu)) _pwdPopup.Show();
            return SecurityService.IsSecure(menu);
        }

        /// <summary>
        /// Only a Yes answer opens the keyboard; any other result drops the request, and nothing
        /// runs.
        /// </summary>
        protected void PasswordPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            if (e.Result == PopupResult.Yes)
            {
                // Attached per prompt; Keyboard_Closed detaches it first, so a later use of the
                // shared keyboard does not call back here.
                KeyTouchApplication.Desktop.Keyboard.Closed += new EventHandler<PopupClosedEventArgs>(Keyboard_Closed);
                KeyTouchApplication.Desktop.Keyboard.Show(MIN_CHAR, MAX_CHAR);
            }
        }

        protected void Keyboard_Closed(object sender, PopupClosedEventArgs e)
        {
            // A new delegate with the same target and method compares equal in .NET, so this
            // removes the handler added in PasswordPopup_Closed.
            KeyTouchApplication.Desktop.Keyboard.Closed -= new EventHandler<PopupClosedEventArgs>(Keyboard_Closed);
            if (e.Result == PopupResult.OK)
            {
                // secured or not --> check password
                if (SecurityService.IsUserAuthorized(KeyTouchApplication.Desktop.Keyboard.Text))
                {
                    // Runs the same action the pressed button would have run, without asking for
                    // the password again.
                    switch (_menu)
                    {
                        case MenuSecure.DISPLAY:
                            KeyTouchApplication.Desktop.UserSettings.SelectedWidgetIndex = 1;
                            break;

                        case MenuSecure.SHUTDOWN:
                            DoShutDown();
                            break;

                        case MenuSecure.ADVANCED:
                            KeyTouchApplication.Desktop.UserSettings.SelectedWidgetIndex = 3;
                            break;
                    }
                }
                else
                {
                    // On a wrong password, the translated message is shown and _menu keeps its
                    // value until the next button press.
                    string mesg = string.Format(KeyTouchApplication.Translation.GetText(@"Settings.Security.IncorrectPassword"));
                    _pwdErrorPopup.Show(mesg);                    
                }
            }
        }

        private void ShutdownPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            // Detached before acting so a later DoShutDown can attach it again without stacking
            // handlers.
            _yesNoPopup.Closed -= new EventHandler<PopupClosedEventArgs>(ShutdownPopup_Closed);

            if (e.Result == PopupResult.Yes)
            {
                // On Yes, the application is disposed; in DebugMode the Windows Forms message loop
                // is also ended.
                KeyTouchApplication.Dispose();
                if (KeyTouchApplication.DebugMode)
                {
                    System.Windows.Forms.Application.Exit();
                }
            }
        }

        /// <summary>
        /// Both timer popups set the application to Sleep mode on Yes; each handler detaches only
        /// itself.
        /// </summary>
        private void StandByTimerPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            _timerPopup.Closed -= new EventHandler<PopupClosedEventArgs>(StandByTimerPopup_Closed);

            if (e.Result == PopupResult.Yes)
            {
                KeyTouchApplication.ApplicationMode = ApplicationMode.Sleep;
            }
        }

        private void DisplayOffTimerPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            _timerPopup.Closed -= new EventHandler<PopupClosedEventArgs>(DisplayOffTimerPopup_Closed);

            if (e.Result == PopupResult.Yes)
            {
                KeyTouchApplication.ApplicationMode = ApplicationMode.Sleep;
            }
        }

        /// <summary>
        /// Draws no background of its own; it draws only children whose bounds intersect the
        /// current clip. A child entirely outside the clip gives an empty intersection and is
        /// skipped.
        /// </summary>
        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                Rectangle bound;
                Rectangle clip = Rectangle.Round(gx.ClipBounds);

                foreach (Widget widget in Controls)
                {
                    bound = Rectangle.Intersect(clip, widget.AbsoluteBounds);
                    if (!bound.IsEmpty)
                        widget.DrawInternal(gx);
                }
            }
        }

        /// <summary>
        /// Tab index 3 in portrait, or 0 in landscape at resolutions Four or Eight, selects page 4
        /// of the parent container. Other tabs and resolutions change nothing. The parent is cast
        /// directly, so it must be a ViewContainerWidget.
        /// </summary>
        protected virtual void PageChangedHandler(object sender, TabPressedEventArgs e)
        {
            switch (KeyTouchApplication.UserSettings.CurrentOrientation)
            {
                case ApplicationOrientation.Portrait:
                    {
                        if (e.Index == 3)
                        {
                            ((ViewContainerWidget)this.Parent).SelectedWidgetIndex = 4; 
                        }
                    }
                    break;

                case ApplicationOrientation.Landscape:
                    {
                        switch (KeyTouchApplication.UserSettings.CurrentResolution)
                        {
                            case ApplicationResolution.Four:
                                {
                                    if (e.Index == 0)
                                    {
                                        ((ViewContainerWidget)this.Parent).SelectedWidgetIndex = 4;
                                    }
                                }
                                break;

                            case ApplicationResolution.Eight:
                                {
                                    if (e.Index == 0)
                                    {
                                        ((ViewContainerWidget)this.Parent).SelectedWidgetIndex = 4;
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }
        }
        #endregion

        #region public properties

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                // Trivial mode is on only when TrivialCommand is enabled and TrivialCommandId is
                // not 0.
                bool isTrivial = (KeyTouchApplication.UserSettings.TrivialCommand && (KeyTouchApplication.UserSettings.TrivialCommandId != 0));
                // Runs after base.Visible is set, so the footer follows the new visibility on both
                // showing and hiding.
                KeyTouchApplication.Desktop.Footer.SwitchToUserSetting(value, isTrivial );
            }
        }
        #endregion
    }
}

#region Using Directives

using System;
using Braroren.KeyTouch;

#endregion

namespace Braroren.KeyTouch
{
    public class UserSettingsWidget : ViewContainerWidget
    {
        #region Properties
        /// <summary>
        /// Cache or show the contol
        /// </summary>
        /// <value></value>
        /// <returns>True if the control is shown</returns>
        /// <remarks></remarks>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                KeyTouchApplication.Desktop.Header.IsBackEnabled = value;
                bool trivialPopup = (KeyTouchApplication.UserSettings.TrivialCommand && KeyTouchApplication.UserSettings.TrivialCommandId != 0);

                KeyTouchApplication.Desktop.SetNavigationArrowsVisible(! value);
                KeyTouchApplication.Desktop.Footer.SwitchToUserSetting(value, trivialPopup);
                if (value)
                    KeyTouchApplication.Desktop.Footer.TabPressed += Footer_TabPressed;
                else
                    KeyTouchApplication.Desktop.Footer.TabPressed -= Footer_TabPressed;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Catch the click on menu button when we are in the system menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Footer_TabPressed(object sender, TabPressedEventArgs e)
        {
            if (! e.IsUsed)
            {
                if (this.Visible && SelectedWidget is USMenuWidget)
                {
                    int popupIndex = -1;
                    if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Zero)
                    {
                        // Menu Button index = 3 in Full format
                        popupIndex = 3;
                    }
                    else
                    {
                        // Menu Button index == 0 in Reducted format
                        popupIndex = 0;
                    }
                    if (e.Index == popupIndex)
                    {
                        SelectedWidgetIndex = 4;
                        KeyTouchApplication.Desktop.Footer.SwitchToFullEmpty();
                        KeyTouchApplication.Desktop.DesktopInvalidate();
                    }
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettingsWidget"/> class
        /// </summary>
        /// <remarks></remarks>
        public UserSettingsWidget()
        {
            _visible = false;
            AbsoluteBounds = StyleSheet.UserSettings.Bounds;
            InitializeWidgets();
        }

        #endregion

        #region Methods

        public override void Dispose()
        {
            foreach (Widget view in base.Controls)
            {
                view.Dispose();
            }
            base.Dispose();
        }

        public override void InitializeWidgets()
        {
            base.InitializeWidgets();

            // 1rst view : Ecran découpes des menus
            USMenuWidget menu = new USMenuWidget();
            menu.TranslationKey = "Title.Menu";
            AddView(menu);

            // 2eme view : Ecran Paramètres
            USSettingsWidget settings = new USSettingsWidget();
            settings.TranslationKey = "Settings.Menu";
            AddView(settings);

            // 3eme view : Ecran d'ajout des pages
            USCleanScreenWidget cleanScreen = new USCleanScreenWidget();
            cleanScreen.TranslationKey = "Title.Menu";
            AddView(cleanScreen);

            // 4eme view : Ecran des paramètres serveur
            USConfigWidget configWidget = new USConfigWidget();
            configWidget.TranslationKey = "UserSettings.Config.Title";
            AddView(configWidget);

            // 5eme view : Ecran informations système
            USSettingsSystemWidget systemInfo = new USSettingsSystemWidget();
            systemInfo.TranslationKey = "Settings.About";
            AddView(systemInfo);

            // 6eme view
            USSettingsBrarorenSysWidget settingsBrarorenSys = new USSettingsBrarorenSysWidget();
            settingsBrarorenSys.TranslationKey = "UserSettings.Braroren.Title";
            AddView(settingsBrarorenSys);
        }

        #endregion
    }
}

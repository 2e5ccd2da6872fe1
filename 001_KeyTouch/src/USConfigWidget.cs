/*
 * The user settings configuration screen: a ViewContainerWidget holding a menu view followed by
 * ten settings views, each tagged with a translation key. Only one view is shown at a time, chosen
 * through the base class's SelectedWidgetIndex. The menu, added first and so at index 0, is
 * selected whenever this container becomes visible, and showing the container also sets the header
 * title key.
 */
namespace Braroren.KeyTouch
{
    public class USConfigWidget : ViewContainerWidget
    {
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // Base selection of view 0 runs first and writes that view's key as the header
                // title; this override then sets the config title afterwards.
                base.Visible = value;
                if (base.Visible)
                {
                    KeyTouchApplication.Desktop.Header.TitleTranslationKey = "UserSettings.Config.Title";
                }
            }
        }
        public USConfigWidget()
        {
            // Bounds are taken from the style sheet before any view is created.
            this.AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            this.InitializeWidgets();
        }
        public override void Dispose()
        {
            // Every view is disposed before the base is disposed.
            foreach (Widget view in base.Controls)
            {
                view.Dispose();
            }
            base.Dispose();
        }
        public override void InitializeWidgets()
        {
            // Base sets the selected index to -1, so no view is selected until the container is
            // shown.
            base.InitializeWidgets();
            // The order of the AddView calls fixes each view's index. The menu must stay first,
            // because index 0 is selected on show.
            USConfigMenuWidget uSConfigMenuWidget = new USConfigMenuWidget
            {
                TranslationKey = "UserSettings.Config.Title"
            };
            base.AddView(uSConfigMenuWidget);
            USSettingsSleepTimerWidget uSSettingsSleepTimerWidget = new USSettingsSleepTimerWidget
            {
                TranslationKey = "Settings.SleepTimer"
            };
            base.AddView(uSSettingsSleepTimerWidget);
            USSettingsBacklightWidget uSSettingsBacklightWidget = new USSettingsBacklightWidget
            {
                TranslationKey = "Settings.BackLight"
            };
            base.AddView(uSSettingsBacklightWidget);
            USSettingsTimeZoneSelectorWidget uSSettingsTimeZoneSelectorWidget = new USSettingsTimeZoneSelectorWidget
            {
                TranslationKey = "Settings.TimeZone"
            };
            base.AddView(uSSettingsTimeZoneSelectorWidget);
            USConfigBackupWidget uSConfigBackupWidget = new USConfigBackupWidget
            {
                TranslationKey = "Settings.Backup"
            };
            base.AddView(uSConfigBackupWidget);
            USSettingsTemperatureWidget uSSettingsTemperatureWidget = new USSettingsTemperatureWidget
            {
                TranslationKey = "Settings.Temperature"
            };
            base.AddView(uSSettingsTemperatureWidget);
            USSettingsOrientationWidget uSSettingsOrientationWidget = new USSettingsOrientationWidget
            {
                TranslationKey = "Settings.Orientation"
            };
            base.AddView(uSSettingsOrientationWidget);
            USSettingsSystemWidget uSSettingsSystemWidget = new USSettingsSystemWidget
            {
                TranslationKey = "Settings.System"
            };
            base.AddView(uSSettingsSystemWidget);
            USSettingsUltrasonWidget uSSettingsUltrasonWidget = new USSettingsUltrasonWidget
            {
                TranslationKey = "Settings.Ultrason"
            };
            base.AddView(uSSettingsUltrasonWidget);
            USSettingsPhysicalAdressWidget uSSettingsPhysicalAdressWidget = new USSettingsPhysicalAdressWidget
            {
                TranslationKey = "Settings.PhysicalAdress"
            };
            base.AddView(uSSettingsPhysicalAdressWidget);
            USSettingsSecurity uSSettingsSecurity = new USSettingsSecurity
            {
                TranslationKey = "Settings.Security"
            };
            base.AddView(uSSettingsSecurity);
        }
    }
}

/*
 * Container for the user-settings pages. It takes the settings children bounds, then registers
 * eight views, each tagged with its own translation key, through AddView in a fixed order that
 * starts with the menu. Whenever the container is shown, it hides the desktop's navigation arrows;
 * hiding the container does not show them again.
 */
namespace Braroren.KeyTouch
{
   public class USSettingsWidget : ViewContainerWidget
   {
      public override bool Visible
      {
         get
         {
            return base.Visible;
         }
         set
         {
            // The base setter runs first; only the show case changes the arrows.
            base.Visible = value;

            if (value)
            {
               KeyTouchApplication.Desktop.SetNavigationArrowsVisible(false);
            }

         }
      }

      public USSettingsWidget()
      {
         AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
         InitializeWidgets();
      }

      public override void InitializeWidgets()
      {
         // The base setup runs before any view is added, so the container is ready before the
         // first AddView.
         base.InitializeWidgets();

         // The menu is registered first, ahead of the seven pages that follow.
         USSettingsMenuWidget uSSettingsMenu = new USSettingsMenuWidget();

         uSSettingsMenu.TranslationKey = ("Settings.Menu");
         AddView(uSSettingsMenu);

         USSettingsLanguagePickerWidget uSSettingsLanguagePicker = new USSettingsLanguagePickerWidget();
         uSSettingsLanguagePicker.TranslationKey = "Settings.Language";
         AddView(uSSettingsLanguagePicker);

         USSettingsWallpaperWidget uSSettingsWallpaper = new USSettingsWallpaperWidget();
         uSSettingsWallpaper.TranslationKey = "Settings.WallPaper";
         AddView(uSSettingsWallpaper);

         USConfigScreenSaverWidget uSConfigScreenSaver = new USConfigScreenSaverWidget();
         uSConfigScreenSaver.TranslationKey = "Settings.ScreenSaver";
         AddView(uSConfigScreenSaver);

         USSettingsHaloWidget uSSettingsHalo = new USSettingsHaloWidget();
         uSSettingsHalo.TranslationKey = "Settings.Halo";
         AddView(uSSettingsHalo);

         // The date-time page gets the clock value read once, when this container is built, not
         // each time the page opens.
         USSettingsDateTimeSelectorWidget uSSettingsDateTimeSelector = new USSettingsDateTimeSelectorWidget(System.DateTime.Now);
         uSSettingsDateTimeSelector.TranslationKey = "Settings.DateTime";
         AddView(uSSettingsDateTimeSelector);

         USSettingsTabsWidget uSSettingsTabs = new USSettingsTabsWidget();
         uSSettingsTabs.TranslationKey = "Settings.Tabs";
         AddView(uSSettingsTabs);

         USSettingsTrivialCommandWidget uSSettingsTrivial = new USSettingsTrivialCommandWidget();
         uSSettingsTrivial.TranslationKey = "Settings.TrivialCommand";
         AddView(uSSettingsTrivial);

      }
   }
}

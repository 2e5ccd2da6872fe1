using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Braroren.KeyTouch;
using Xunit;

namespace KeyTouch.Tests
{
    /// <summary>
    /// The settings menu: each screen is opened from the menu as the header's menu button does, its buttons' handlers
    /// are pressed, its result is committed as the screen does it, then read back from the files (UserSettings.xml, bsp.bin).
    /// </summary>
    public class SettingsMenuTests : IDisposable
    {
        private readonly int connectDelay = KnxBus.Bus.ConnectDelay;

        /// <summary>No bus link comes up during these tests: its connect also clears Desktop.Paused, which they wait for.</summary>
        public SettingsMenuTests()
        {
            KnxBus.Bus.ConnectDelay = Timeout.Infinite;
            KnxBus.Bus.Start();     // the connect of a link started before is dropped, as at a restart of the link
        }

        public void Dispose()
        {
            KnxBus.Bus.ConnectDelay = connectDelay;
        }

        static DesktopForm Desktop
        {
            get { return KeyTouchApplication.Desktop; }
        }

        /// <summary>Starts the panel (as the PC emulation when panelOnly) and opens the menu with the header's menu button.</summary>
        static void StartAndOpenMenu(bool panelOnly)
        {
            Panel.Start();
            KeyTouchApplication.DebugMode = panelOnly;
            Call(Desktop, "Header_UserSettingsPressed", null, EventArgs.Empty);
        }

        /// <summary>Opens a screen: menuIndex 1 = Display, 3 = Configuration; screenIndex in its list.</summary>
        static Widget Open(int menuIndex, int screenIndex)
        {
            Desktop.UserSettings.SelectedWidgetIndex = menuIndex;
            ViewContainerWidget list = (ViewContainerWidget)Desktop.UserSettings.SelectedWidget;
            list.SelectedWidgetIndex = screenIndex;
            return list.SelectedWidget;
        }

        static object Call(object target, string method, params object[] args)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info.Invoke(target, args);
                }
            }
            throw new MissingMethodException(method);
        }

        static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        static void Press(object screen, string handler)
        {
            Call(screen, handler, null, null);
        }

        static void Item(object screen, string handler, string value)
        {
            Call(screen, handler, null, new DeviceListButtonEventArgs { Value = value, Text = value });
        }

        /// <summary>Types a text on the on-screen keyboard and presses its OK button.</summary>
        static void Type(string text)
        {
            ((LabelWidget)Field(Desktop.Keyboard, "_textbox")).Text = text;
            Press(Desktop.Keyboard, "OkBtn_MouseDown");
        }

        static void LeaveMenu()
        {
            for (int i = 0; i < 20 && Desktop.ShowUserSettings; i++)
            {
                Desktop.Header.PressBack();
            }
        }

        /// <summary>The settings as a restarted panel reads them.</summary>
        static UserSettings Reload()
        {
            return new UserSettings(false);
        }

        /// <summary>Waits as the panel's UI thread does: serving the invokes of the panel's threads.</summary>
        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
                System.Windows.Forms.Application.DoEvents();
            }
            Assert.True(condition());
        }

        [Fact]
        public void LanguageSwitchesTheTextsAndIsKept()
        {
            StartAndOpenMenu(false);
            Item(Open(1, 1), "LanguageBtnList_OnItemClick", "FR");
            WaitFor(() => KeyTouchApplication.Translation.Language == "FR" && !Desktop.Paused);
            Assert.NotEqual("Settings", KeyTouchApplication.Translation.GetText("Settings.Menu"));
            Assert.Equal("FR", Reload().Language);
        }

        [Fact]
        public void AStoredLanguageWithoutTranslationsFallsBackToEnglish()
        {
            Panel.Start();
            KeyTouchApplication.UserSettings.Language = "DE";
            TranslationManager translation = new TranslationManager(false);
            translation.GetText("Settings.Menu");
            Assert.Equal("EN", translation.Language);
            Assert.Equal("Settings", translation.GetText("Settings.Menu"));
        }

        [Fact]
        public void WallpaperIsShownAndKept()
        {
            StartAndOpenMenu(false);
            Directory.CreateDirectory(KeyTouchApplication.CustomWallpaperDirectoryForDevice);
            Directory.CreateDirectory(KeyTouchApplication.CustomWallpaperDirectory);
            MemoryStream png = new MemoryStream();
            new System.Drawing.Bitmap(800, 480).Save(png, System.Drawing.Imaging.ImageFormat.Png);
            File.WriteAllBytes(KeyTouchApplication.CustomWallpaperDirectoryForDevice + "b001.png", png.ToArray());
            File.WriteAllBytes(KeyTouchApplication.CustomWallpaperDirectory + "b001.png", png.ToArray());
            Call(Open(1, 2), "ImagePicker_OnImageSelected", null, new ImageSelectedEventArgs(true, KeyTouchApplication.CustomWallpaperDirectory + "b001.png"));
            WaitFor(() => KeyTouchApplication.UserSettings.Background == "b001.png" && !Desktop.Paused);
            Assert.Equal("b001.png", Reload().Background);
        }

        [Fact]
        public void AWallpaperFromTheUsbStickIsCopiedIntoTheCustomImagesAndKept()
        {
            StartAndOpenMenu(false);
            Directory.CreateDirectory(KeyTouchApplication.UsbDirectory);
            MemoryStream jpg = new MemoryStream();
            new System.Drawing.Bitmap(1024, 600).Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);
            File.WriteAllBytes(KeyTouchApplication.UsbDirectory + "red.jpg", jpg.ToArray());
            string picked = new DirectoryInfo(KeyTouchApplication.UsbDirectory).GetFiles("red.jpg")[0].FullName;     // as the picker lists the stick

            Call(Open(1, 2), "ImagePicker_OnImageSelected", null, new ImageSelectedEventArgs(true, picked));
            WaitFor(() => KeyTouchApplication.UserSettings.Background != "D000.png" && !Desktop.Paused);

            string background = KeyTouchApplication.UserSettings.Background;
            Assert.NotEqual("red.jpg", background);
            Assert.True(File.Exists(KeyTouchApplication.CustomWallpaperDirectory + background));
            Assert.True(File.Exists(KeyTouchApplication.CustomWallpaperDirectoryForDevice + background));
            Assert.Equal(background, Reload().Background);
        }

        [Fact]
        public void ScreenSaverShowsTheChosenModeAndATouchWakesThePanel()
        {
            StartAndOpenMenu(false);
            Call(Open(1, 3), "OnImageSelected", null, new ImageSelectedEventArgs(false, KeyTouchApplication.ScreenSaverDirectory + "D000.png"));
            WaitFor(() => KeyTouchApplication.UserSettings.ScreenSaverMode == ScreenSaverMode.Black && !Desktop.Paused);
            Assert.Equal(ScreenSaverMode.Black, Reload().ScreenSaverMode);

            KeyTouchApplication.ApplicationMode = ApplicationMode.Sleep;
            Assert.False(Desktop.ShowUserSettings);
            Desktop.ScreenSaverWidget.RaiseOnMouseDown(null);
            Assert.Equal(ApplicationMode.Runtime, KeyTouchApplication.ApplicationMode);
        }

        [Fact]
        public void DisplayOffButtonPutsThePanelToSleepAfterItsCountdown()
        {
            StartAndOpenMenu(true);
            Widget displayOff = Desktop.UserSettings.SelectedWidget.Controls[3];
            Desktop.UserSettings.RaiseOnMouseDown(new CustomMouseEventArgs(displayOff.AbsoluteBounds.X + 5, displayOff.AbsoluteBounds.Y + 5));
            PopupWidget countdown = Assert.IsType<TimerPopUp>(Desktop.Popup);
            for (int i = 0; i < 100 && Desktop.Popup != null; i++)
            {
                Call(countdown, "Timer_Tick", null, EventArgs.Empty);
            }
            Assert.Equal(ApplicationMode.Sleep, KeyTouchApplication.ApplicationMode);
        }

        [Fact]
        public void HaloIsKeptOnTheBoard()
        {
            StartAndOpenMenu(true);
            Widget halo = Open(1, 4);
            Press(halo, "HaloOnButton_MouseDown");
            Press(halo, "BlinkOnButton_MouseDown");
            Press(halo, "OkButton_MouseDown");
            Assert.True(Reload().BSP_WhiteLEDStatus);
            Assert.True(Reload().BSP_WhiteLEDMode);
        }

        [Fact]
        public void DateTimeStepsByOneAndValidateGoesBackOneLevel()
        {
            StartAndOpenMenu(true);
            DateTime before = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime;
            Widget dateTime = Open(1, 5);
            Press(dateTime, "IncHour_MouseDown");
            Press(dateTime, "HourFormat_MouseDown");
            Press(dateTime, "DateBtn_MouseDown");
            Press(dateTime, "ValidateBtn_MouseDown");
            Assert.Equal(1, Desktop.UserSettings.SelectedWidgetIndex);

            UserSettings reloaded = Reload();
            Assert.InRange((reloaded.BSP_CurrentSystemDateTime - before).TotalMinutes, 59, 62);
            Assert.NotEqual(KeyTouchApplication._savedTimeFormat, reloaded.TimeFormat);
            Assert.NotEqual(KeyTouchApplication._savedDateFormat, reloaded.DateFormat);

            File.Delete(KeyTouchApplication.SetupFilesDirectory + reloaded.UserSettingsFileBinName);
            LeaveMenu();
            Assert.True(File.Exists(KeyTouchApplication.SetupFilesDirectory + reloaded.UserSettingsFileBinName));
        }

        [Fact]
        public void QuickActionOnOffIsKept()
        {
            StartAndOpenMenu(false);
            KeyTouchApplication.UserSettings.TrivialCommandId = 1;
            Widget trivial = Open(1, 7);
            Press(trivial, "EnableBtn_MouseDown");
            Press(trivial, "OkButton_MouseDown");
            Assert.True(Reload().TrivialCommand);
        }

        [Fact]
        public void SleepTimersAreKeptWithinTheirBounds()
        {
            StartAndOpenMenu(true);
            Widget timers = Open(3, 1);
            Press(timers, "DecDisplayOff_MouseDown");
            Assert.Equal(31, Field(timers, "_displayOff"));
            Press(timers, "IncDisplayOff_MouseDown");
            Press(timers, "IncDisplayOff_MouseDown");
            Press(timers, "IncDisplayOff_MouseDown");
            for (int i = 0; i < 100 && (int)Field(timers, "_outTrivial") != 10; i++)
            {
                Press(timers, "IncOutTrivial_MouseDown");
            }
            Press(timers, "IncOutTrivial_MouseDown");
            Press(timers, "ValidateBtn_MouseDown");

            UserSettings reloaded = Reload();
            Assert.Equal(15u, reloaded.BSP_ScreenSaverWaitTimeInSeconds);
            Assert.Equal(0u, reloaded.BSP_StandbyWaitTimeInSeconds);
            Assert.Equal(1, reloaded.ScreenSaverOutTimer);
        }

        [Fact]
        public void BacklightAndUltrasonicZonesAreKeptOnTheBoard()
        {
            StartAndOpenMenu(true);
            Widget backlight = Open(3, 2);
            Press(backlight, "BacklightAutoButton_MouseDown");
            Press(backlight, "DecBtn_MouseDown");
            Press(backlight, "OkBtn_MouseDown");
            Widget ultrason = Open(3, 8);
            Call(ultrason, "_ultrasonButton_MouseDown", Field(ultrason, "_ultrasonActivateButton"), null);
            Call(ultrason, "_zoneBorderlineButton_MouseDown", Field(ultrason, "_zoneBorderLinePlusButton"), null);
            Press(ultrason, "_okButton_MouseDown");

            UserSettings reloaded = Reload();
            Assert.True(reloaded.BSP_BackLightMode);
            Assert.Equal(KeyTouchApplication.UserSettings.BSP_BackLightLevel, reloaded.BSP_BackLightLevel);
            Assert.Equal(2, reloaded.BSP_OnZoneBorderline);
            Assert.Equal(4, reloaded.BSP_ScreenSaverZoneBorderline);
        }

        [Fact]
        public void TimeZoneAndDaylightAdjustmentMoveTheClock()
        {
            StartAndOpenMenu(true);
            Widget zones = Open(3, 3);
            Call(zones, "_btnList_OnItemClick", null, new DeviceListButtonEventArgs { Value = "Europe/Paris", Text = "(UTC+01:00) Europe/Paris" });
            Press(zones, "AutoAdjustOnBtn_MouseDown");
            Press(zones, "OkButton_MouseDown");
            UserSettings settings = Reload();
            Assert.Equal("Europe/Paris", settings.BSP_CurrentTimeZone.StandardName);
            Assert.True(settings.BSP_DayLightAdjust);

            settings.BSP_CurrentSystemDateTime = new DateTime(2026, 7, 1, 12, 0, 0);
            settings.BSP_DayLightAdjust = false;
            Assert.Equal(11, settings.BSP_CurrentSystemDateTime.Hour);
            settings.BSP_CurrentTimeZone = settings.BSP_SystemTimeZones.Find(z => z.StandardName == "Europe/London");
            Assert.Equal(10, settings.BSP_CurrentSystemDateTime.Hour);
            Assert.Equal(10, Reload().BSP_CurrentSystemDateTime.Hour);
        }

        [Fact]
        public void TemperatureUnitConvertsTheShownTemperature()
        {
            StartAndOpenMenu(false);
            Widget temperature = Open(3, 5);
            Item(temperature, "OnTempListItemClick", "-1");
            Item(temperature, "OnUnitListItemClick", "F");
            Press(temperature, "OkButtonMouseDown");
            Assert.Equal(TempUnit.F, Reload().TemperatureUnit);
            Assert.Equal(0, Reload().Temperature);
            Assert.StartsWith("98" + KeyTouchApplication.CurrentCulture.NumberFormat.NumberDecimalSeparator + "6°F", (string)Call(Desktop.ScreenSaverWidget, "GetTemperature"));

            // a heating device that no tile shows still gives its temperature to the header
            Device heating = new Device(KeyTouchApplication.UserSettings.GetDeviceById(4)[0].Descriptor);
            TemperatureRefreshableWidget shown = (TemperatureRefreshableWidget)Field(Desktop.Header, "_temperature");
            shown.TemperatureDevice = heating;
            heating.OnStateChanged("DP_TEMP_ROOM", "21,5");
            Assert.True(heating.stateChangedAtLeastOnce);
            Assert.Equal("21,5", Field(shown, "_lastTemperatureStateValue"));
        }

        [Fact]
        public void SecurityCreatesThePasswordAndProtectsTheMenus()
        {
            StartAndOpenMenu(true);
            Assert.False(SecurityService.IsUserPasswordCreated());
            Assert.True(SecurityService.IsUserAuthorized("anything"));
            Assert.False(SecurityService.IsSecure(MenuSecure.ADVANCED));

            Widget security = Open(3, 10);
            Call(security, "popup_Closed", null, new PopupClosedEventArgs(PopupResult.Yes));
            Type("12345");
            Press(security, "ParamsEnableBtn_MouseDown");
            Press(security, "ShutdownEnableBtn_MouseDown");
            Press(security, "OkButton_MouseDown");

            Assert.NotEqual(string.Empty, Reload().UserPassword);
            Assert.NotEqual(MD5Cryptage.GetMd5Hash("12345"), Reload().UserPassword);
            Assert.True(Reload().ParamSecurityValue);
            Assert.True(SecurityService.IsUserAuthorized("12345"));
            Assert.False(SecurityService.IsUserAuthorized("54321"));
            Assert.True(SecurityService.IsSecure(MenuSecure.ADVANCED));
            Assert.True(SecurityService.IsSecure(MenuSecure.SHUTDOWN));
            Assert.False(SecurityService.IsSecure(MenuSecure.DISPLAY));
        }

        [Fact]
        public void ProtectedMenuOpensOnlyWithTheRightPassword()
        {
            StartAndOpenMenu(true);
            KeyTouchApplication.UserSettings.UserPassword = MD5Cryptage.GetMd5Hash("12345");
            KeyTouchApplication.UserSettings.ParamSecurityValue = true;
            Desktop.UserSettings.SelectedWidgetIndex = 0;
            Widget menu = Desktop.UserSettings.SelectedWidget;

            Press(menu, "btConfigMode_MouseDown");
            Assert.Equal(0, Desktop.UserSettings.SelectedWidgetIndex);
            Call(menu, "PasswordPopup_Closed", null, new PopupClosedEventArgs(PopupResult.Yes));
            Type("54321");
            Assert.Equal(0, Desktop.UserSettings.SelectedWidgetIndex);
            Call(menu, "PasswordPopup_Closed", null, new PopupClosedEventArgs(PopupResult.Yes));
            Type("12345");
            Assert.Equal(3, Desktop.UserSettings.SelectedWidgetIndex);
        }

        [Fact]
        public void ConfigurationModeShowsTheAddTabOnce()
        {
            StartAndOpenMenu(false);
            Call(Open(3, 0), "ConfigModePopup_Closed", null, new PopupClosedEventArgs(PopupResult.Yes));
            LeaveMenu();
            WaitFor(() => KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration && !Desktop.Paused);
            Assert.Equal(Desktop.Footer._tabs.Count, new System.Collections.Generic.HashSet<TabWidget>(Desktop.Footer._tabs).Count);
        }

        [Fact]
        public void UnusedCustomImagesAreDeleted()
        {
            StartAndOpenMenu(true);
            Directory.CreateDirectory(KeyTouchApplication.CustomWallpaperDirectory);
            string unused = KeyTouchApplication.CustomWallpaperDirectory + "b001.jpg";
            File.WriteAllText(unused, "");
            Widget list = Open(3, 0);
            Call(list, "CustomImgDelPopup_Closed", null, new PopupClosedEventArgs(PopupResult.Yes));
            Assert.False(File.Exists(unused));
        }

        [Fact]
        public void AboutListsTheVersions()
        {
            StartAndOpenMenu(false);
            Desktop.UserSettings.SelectedWidgetIndex = 4;
            LabelListWidget list = (LabelListWidget)Field(Desktop.UserSettings.SelectedWidget, "_list");
            string texts = string.Join("|", list.Items.ConvertAll(label => label.Text).ToArray());
            Assert.Contains(KeyTouchApplication.DeviceCatalog.DeviceCatalogFileVersion, texts);
            Assert.Contains(KeyTouchApplication.UserSettings.UserSettingsFileVersion, texts);
        }
    }
}

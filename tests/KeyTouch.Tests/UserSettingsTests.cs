using System.IO;
using System.Linq;
using Braroren.KeyTouch;
using Xunit;

namespace KeyTouch.Tests
{
    public class UserSettingsTests
    {
        [Fact]
        public void ChangesAreSavedAndReadBack()
        {
            Panel.Start();
            UserSettings settings = KeyTouchApplication.UserSettings;
            Assert.Equal(5, settings.Pages.Count);
            Device first = settings.Devices.Single(d => d.DevicePosition == 1);

            Assert.True(settings.SaveDisplayConfiguration(1, "name", "Kitchen"));
            Assert.True(settings.SaveMasterConfiguration("trivialcommand", true.ToString()));
            settings.Pages[1].PageTitle = "Garden";
            settings.Pages[1].SavePageConfiguration();
            settings.TemperatureUnit = TempUnit.F;

            UserSettings reloaded = new UserSettings(false);
            Assert.Equal(0, reloaded.LoadDisplayConfiguration(InitializationMode.AppStart));
            Assert.Equal("Kitchen", reloaded.Devices.Single(d => d.DevicePosition == 1).Name);
            Assert.Equal(first.DeviceId, reloaded.Devices.Single(d => d.DevicePosition == 1).DeviceId);
            Assert.Equal("Garden", reloaded.Pages[1].PageTitle);
            Assert.True(reloaded.TrivialCommand);
            Assert.Equal(TempUnit.F, reloaded.TemperatureUnit);
        }

        [Fact]
        public void BinaryGivesBackTheDevicesAndPages()
        {
            string setupFiles = Panel.Start();
            UserSettings settings = KeyTouchApplication.UserSettings;
            settings.Pages[0].PageTitle = "Living";
            settings.Pages[0].SavePageConfiguration();
            string[] devices = settings.Devices.Select(d => d.DevicePosition + ":" + d.DeviceId + ":" + d.Name + ":" + d.Descriptor.TypeName).ToArray();

            Assert.True(settings.ToBinary());
            File.Delete(setupFiles + settings.UserSettingsFileBinExtractName);
            Assert.True(settings.FromBinary(setupFiles));
            File.Copy(setupFiles + settings.UserSettingsFileBinExtractName, setupFiles + settings.UserSettingsFileName, true);

            UserSettings reloaded = new UserSettings(false);
            Assert.Equal(0, reloaded.LoadDisplayConfiguration(InitializationMode.AppStart));
            Assert.Equal(devices, reloaded.Devices.Select(d => d.DevicePosition + ":" + d.DeviceId + ":" + d.Name + ":" + d.Descriptor.TypeName).ToArray());
            Assert.Equal("Living", reloaded.Pages[0].PageTitle);
            Assert.Equal(settings.Pages.Count, reloaded.Pages.Count);
        }
    }
}

using System.IO;
using System.Linq;
using System.Xml;
using Braroren.KeyTouch;
using KnxLinking;
using Xunit;

namespace KeyTouch.Tests
{
    public class StartTests
    {
        static readonly string[] ShippedDevices = { "1:1:Light:Lighting/Switch", "2:2:Dimmer:Lighting/Dimmer", "3:3:Shutter:Shutter/Shutter", "4:4:Heating:Heating/Heat" };

        static string[] Devices()
        {
            return KeyTouchApplication.UserSettings.Devices.OrderBy(d => d.DevicePosition)
                .Select(d => d.DevicePosition + ":" + d.DeviceId + ":" + d.Name + ":" + d.Descriptor.CategoryName + "/" + d.Descriptor.TypeName).ToArray();
        }

        [Fact]
        public void StartLoadsCatalogSettingsAndKnxGraphDevices()
        {
            Panel.Start();

            Assert.Equal(ApplicationMode.Runtime, KeyTouchApplication.ApplicationMode);
            Assert.Equal(new[] { "Light", "Dimmer", "Shutter", "Heating" }, KeyTouchApplication.Desktop.DevicesListWidget.Devices.Where(w => w.Visible).Select(w => w.Device.Name).ToArray());
            Assert.Contains(KeyTouchApplication.DeviceCatalog.DeviceDescriptors, d => d.TypeName == "HeatAndAC");
            Assert.Contains(TranscoderKNX.theUniqueInstance.ReadLibrary.ReadDeviceDescriptor, d => d.LibDeviceType == "HeatAndAC");
            Assert.Equal(5, KeyTouchApplication.UserSettings.Pages.Count);
            Assert.Equal(ShippedDevices, Devices());
            foreach (Device device in KeyTouchApplication.UserSettings.Devices)
            {
                GraphDevice graph = TranscoderKNX.theUniqueInstance.m_GraphDevice[device.DeviceId];
                Assert.Equal(device.Descriptor.TypeName, graph.LibDeviceType);
            }
        }

        [Fact]
        public void BrokenUserSettingsIsRebuiltFromTheShippedDefaults()
        {
            string setupFiles = Panel.Start(dir =>
            {
                File.WriteAllText(dir + "UserSettings.xml", "<UserSettings version=\"v001\"><PageConfiguration>");
                File.Delete(dir + "UserSettingsBinArchive.txt");
            });

            new XmlDocument().Load(setupFiles + "UserSettings.xml");
            Assert.Equal(5, KeyTouchApplication.UserSettings.Pages.Count);
            Assert.Equal(ShippedDevices, Devices());
            Assert.True(File.Exists(setupFiles + "UserSettingsBinArchive.txt"));
        }
    }
}

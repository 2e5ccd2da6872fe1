using System;
using System.IO;
using System.Linq;
using Braroren.KeyTouch;
using KnxLinking;
using Xunit;

namespace KeyTouch.Tests
{
    /// <summary>
    /// Configuration mode: the UserSettings and KeyTouchApplication.Com_* calls its views make,
    /// checked in memory, in the KNX graph devices and after a restart (a new UserSettings loading the saved files).
    /// </summary>
    public class ConfigurationModeTests
    {
        static UserSettings Settings
        {
            get { return KeyTouchApplication.UserSettings; }
        }

        static GraphDevice Graph(int id)
        {
            return TranscoderKNX.theUniqueInstance.m_GraphDevice[id];
        }

        static UserSettings Restart()
        {
            UserSettings settings = new UserSettings(false);
            Assert.Equal(0, settings.LoadDisplayConfiguration(InitializationMode.AppStart));
            return settings;
        }

        static string[] Devices(UserSettings settings)
        {
            return settings.Devices.Select(d => d.DevicePosition + ":" + d.DeviceId + ":" + d.Name).ToArray();
        }

        static ButtonActionDescriptor SceneButton(Device scene)
        {
            return (ButtonActionDescriptor)scene.Descriptor.Actions.Find(a => a.ActionId == "B1");
        }

        static int Parameter(Device device, string name)
        {
            return int.Parse(device.Descriptor.Parameters.Find(p => p.Name == name).Index);
        }

        [Fact]
        public void AddedDevicesTakeAFreeIdAndAreRegistered()
        {
            Panel.Start();
            Assert.True(Settings.RemoveDevice(3));
            Assert.True(KeyTouchApplication.Com_CouldCreateDevice("Command Group", "Scene"));

            // the add-device view proposes the number of devices + 1: 4 is the Heating's id
            Assert.Equal(5, Settings.AddDevice(Settings.Devices.Count + 1, "Command Group", "Scene").DeviceId);
            Assert.Equal(6, Settings.AddDevice(Settings.Devices.Count + 1, "Empty", "Empty").DeviceId);

            Assert.Equal(new[] { "1:1:Light", "2:2:Dimmer", "3:4:Heating", "4:5:Scene", "5:6:" }, Devices(Restart()));
            Assert.Equal(new[] { "Heat", "Scene", "Empty" }, new[] { Graph(4).LibDeviceType, Graph(5).LibDeviceType, Graph(6).LibDeviceType });
        }

        [Fact]
        public void NoDeviceIsAddedOnceTheKnxObjectsRunOut()
        {
            Panel.Start();
            int id = 10;
            while (KeyTouchApplication.Com_CouldCreateDevice("Heating", "HeatAndAC"))
            {
                Assert.NotNull(Settings.AddDevice(id++, "Heating", "HeatAndAC"));
            }

            Assert.Null(Settings.AddDevice(id, "Heating", "HeatAndAC"));
            Assert.Null(Graph(id));
            Assert.DoesNotContain(Restart().Devices, d => d.DeviceId == id);
        }

        [Fact]
        public void RemovalRenumbersAndUnregistersWithTheLastDeviceOfTheId()
        {
            Panel.Start();
            Settings.CloneDevice(1, 2);

            Assert.True(Settings.RemoveDevice(1));
            Assert.Equal("Switch", Graph(1).LibDeviceType);
            Assert.True(Settings.RemoveDevice(1));
            Assert.Null(Graph(1));

            Assert.Equal(new[] { "1:2:Dimmer", "2:3:Shutter", "3:4:Heating" }, Devices(Settings));
            Assert.Equal(Devices(Settings), Devices(Restart()));
            Assert.Null(Graph(1));
        }

        [Fact]
        public void CloneSharesTheIdAndTheKnxDeviceOfItsSource()
        {
            Panel.Start();
            Device clone = Settings.CloneDevice(2, 3);

            Assert.Equal(new[] { "1:1:Light", "2:2:Dimmer", "3:2:Dimmer", "4:3:Shutter", "5:4:Heating" }, Devices(Settings));
            Assert.Equal(2, Settings.GetDeviceById(2).Count);
            Assert.Equal(clone.Descriptor.TypeName, Graph(2).LibDeviceType);
            Assert.Equal(Devices(Settings), Devices(Restart()));
        }

        [Fact]
        public void MovedDeviceTakesItsPlaceAndTheOthersAreRenumbered()
        {
            Panel.Start();
            Settings.MoveDeviceInUserListFile(4, 1);

            Assert.Equal(new[] { "1:4:Heating", "2:1:Light", "3:2:Dimmer", "4:3:Shutter" }, Devices(Settings));
            Assert.Equal(Devices(Settings), Devices(Restart()));
        }

        [Fact]
        public void NameImageAndWakeUpAreSavedAtTheRenumberedPosition()
        {
            Panel.Start();
            Settings.MoveDeviceInUserListFile(1, 4);
            Device light = Settings.Devices[3];

            light.SaveDeviceName("Kitchen");
            light.SaveDeviceImage("heat.png");
            Settings.SaveDisplayConfiguration(light.DevicePosition, "wakeup", true.ToString());

            UserSettings reloaded = Restart();
            Assert.Equal(new[] { "4:1:Kitchen", "heat.png", "True" }, new[] { Devices(reloaded)[3], reloaded.Devices[3].Image, reloaded.Devices[3].WakeUp.ToString() });
        }

        [Fact]
        public void SceneNameReachesTheButtonAndLabelOfTheSceneAndItsClone()
        {
            Panel.Start();
            Device scene = Settings.AddDevice(5, "Command Group", "Scene");
            Device clone = Settings.CloneDevice(5, 6);

            Settings.SaveParameterValue(5, Parameter(scene, "Param.SceneName"), "Movie");

            foreach (Device device in new[] { scene, clone, Restart().Devices[5] })
            {
                Assert.Equal("Movie", SceneButton(device).Label);
                Assert.Equal("Movie", device.Descriptor.Labels.Find(l => l.LabelID == "L1").Label);
            }
        }

        [Fact]
        public void PulseDurationFromTheListBecomesThePeriod()
        {
            Panel.Start();
            Device scene = Settings.AddDevice(5, "Command Group", "Scene");

            Settings.SaveParameterValue(5, Parameter(scene, "Param.PulseDuration"), "5");

            Assert.Equal(5f, ((PulseActionDescriptor)SceneButton(scene)).Period);
            Assert.Equal(5f, ((PulseActionDescriptor)SceneButton(Restart().Devices[4])).Period);
        }

        [Fact]
        public void SceneNumberIsKeptByTheTranscoder()
        {
            Panel.Start();
            Settings.AddDevice(5, "Command Group", "Scene");

            Assert.True(KeyTouchApplication.Com_SetKnxObjectParameter(5, "PRM_SCENE_NUMBER", "2"));

            Restart();
            Assert.Equal("2", KeyTouchApplication.Com_GetKnxObjectParameter(5, "PRM_SCENE_NUMBER"));
        }

        [Fact]
        public void QuickActionChoiceIsSavedAtOnce()
        {
            Panel.Start();
            Settings.TrivialCommand = true;
            Settings.TrivialCommandId = 3;
            Settings.Trivialcommandvalue = 1;

            UserSettings reloaded = Restart();
            Assert.Equal(new[] { 1, 3, 1 }, new[] { reloaded.TrivialCommand ? 1 : 0, reloaded.TrivialCommandId, reloaded.Trivialcommandvalue });
        }

        [Fact]
        public void TabTitlesAreKeptOrRestoredWhenTheTabViewCloses()
        {
            Panel.Start();
            Page kept = Settings.Pages[1];
            Page restored = Settings.Pages[2];
            Type tabView = typeof(KeyTouchApplication).Assembly.GetType("Braroren.KeyTouch.TabView");

            kept.PageTitle = "Garden";
            kept.PageTitleShort = "G";
            Widget view = (Widget)Activator.CreateInstance(tabView, restored);
            view.Visible = true;
            restored.PageTitle = "Attic";
            view.Visible = false;

            UserSettings reloaded = Restart();
            Assert.Equal(new[] { "Garden", "G", "Page 3" }, new[] { reloaded.Pages[1].PageTitle, reloaded.Pages[1].PageTitleShort, reloaded.Pages[2].PageTitle });
        }

        [Fact]
        public void LeavingPutsTheDevicesAndTheirKnxParametersInTheBinary()
        {
            string setupFiles = Panel.Start();
            Settings.AddDevice(5, "Command Group", "Scene");
            KeyTouchApplication.Com_SetKnxObjectParameter(5, "PRM_SCENE_NUMBER", "3");

            Assert.True(Settings.ToBinary());
            File.Delete(setupFiles + "TranscodageKnxCfg.xml");
            Assert.True(Settings.FromBinary(setupFiles));

            Assert.Contains("type=\"Scene\"", File.ReadAllText(setupFiles + Settings.UserSettingsFileBinExtractName));
            Restart();
            Assert.Equal("3", KeyTouchApplication.Com_GetKnxObjectParameter(5, "PRM_SCENE_NUMBER"));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Braroren.KeyTouch;
using KnxLinking;
using Xunit;

namespace KeyTouch.Tests
{
    /// <summary>
    /// Operating a device: the command descriptor of the catalog goes through KeyTouchApplication.Com_SendAction,
    /// the KNX queue, the transcoder and the stand-in bus, and the actuator's answer comes back to the device.
    /// </summary>
    public class OperatingTests : IDisposable
    {
        readonly List<string> received = new List<string>();

        public OperatingTests()
        {
            Panel.Start(dir => File.WriteAllText(dir + "UserSettings.xml", File.ReadAllText(dir + "UserSettings.xml").Replace("  </DisplayConfiguration>",
                "    <device deviceposition=\"5\" deviceid=\"5\" name=\"Scene\" description=\"\" category=\"Command Group\" type=\"Scene\" image=\"scene.png\" wakeup=\"False\" />\n" +
                "    <device deviceposition=\"6\" deviceid=\"6\" name=\"Forcing\" description=\"\" category=\"Lighting\" type=\"Forcing\" image=\"forcing.png\" wakeup=\"False\" />\n" +
                "    <device deviceposition=\"7\" deviceid=\"7\" name=\"Heating and cooling\" description=\"\" category=\"Heating\" type=\"HeatAndAC\" image=\"heatac.png\" wakeup=\"False\" />\n  </DisplayConfiguration>")));
            TranscoderKNX.theUniqueInstance.RUNTIME_GRAPH_EVT += Received;
        }

        public void Dispose()
        {
            TranscoderKNX.theUniqueInstance.RUNTIME_GRAPH_EVT -= Received;
        }

        void Received(object sender, GRAPH_TX_EVTEventArgs e)
        {
            lock (received) received.Add(e.GraphDeviceId + " " + e.DpName + " " + e.DpValue);
        }

        static Device Device(int id)
        {
            return KeyTouchApplication.UserSettings.GetDeviceById(id)[0];
        }

        static CommandDescriptor Command(int id, string actionId)
        {
            return Device(id).Descriptor.Actions.Find(a => a.ActionId == actionId).Commands[0];
        }

        static void Press(int id, string actionId)
        {
            KeyTouchApplication.Com_SendAction(Command(id, actionId), id, false);
        }

        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
            {
                Thread.Sleep(50);
                System.Windows.Forms.Application.DoEvents(); // the desktop redraws through Invoke on this thread
            }
            return condition();
        }

        bool Answered(string telegram)
        {
            return WaitFor(() => { lock (received) return received.Contains(telegram); });
        }

        [Fact]
        public void SwitchOnAndOffShowsTheLightState()
        {
            Press(1, "B1");
            Assert.True(Answered("1 DP_ON_OFF 1"));
            Assert.Equal("1", Device(1).IndicatorsValues["DP_ON_OFF"]);
            Press(1, "B2");
            Assert.True(Answered("1 DP_ON_OFF 0"));
            Assert.Equal("0", Device(1).IndicatorsValues["DP_ON_OFF"]);
        }

        [Fact]
        public void DimmerSliderSetsTheBrightness()
        {
            CommandDescriptor slide = Command(2, "S1");
            KeyTouchApplication.Com_SendAction(new CommandDescriptor(slide.DpName, slide.DpType, slide.Name, "60"), 2, false);
            Assert.True(Answered("2 DP_BRIGHTNESS 60"));
            Assert.Equal("60", Device(2).IndicatorsValues["DP_BRIGHTNESS"]);
        }

        [Fact]
        public void ShutterGoesUpDownAndStops()
        {
            Press(3, "B1");
            Press(3, "B2");
            Press(3, "B3");
            Assert.True(Answered("3 DP_UP_DOWN 0"));
            Assert.True(Answered("3 DP_UP_DOWN 1"));
            Assert.True(Answered("3 DP_STOP_STEP_UP_DOWN 1"));
        }

        /// <summary>The heating tile once the actuator has answered its comfort mode, and its + button.</summary>
        DeviceWidget HeatingInComfort(out DeviceButtonWidget plus)
        {
            Press(4, "B1");
            Assert.True(Answered("4 DP_HVAC_MODE_EFF 1"));
            DeviceWidget heat = KeyTouchApplication.Desktop.DevicesListWidget.Devices.Find(w => w.DeviceID == 4);
            plus = Button(heat, "B5");
            return heat;
        }

        static DeviceButtonWidget Button(DeviceWidget tile, string actionId)
        {
            return (DeviceButtonWidget)tile.Controls.Find(c => c is DeviceButtonWidget && ((DeviceButtonWidget)c).Descriptor.ActionId == actionId);
        }

        static void Tap(DeviceWidget tile, DeviceButtonWidget button)
        {
            Rectangle at = button.AbsoluteBounds;
            tile.RaiseOnMouseDown(new CustomMouseEventArgs(at.X + at.Width / 2, at.Y + at.Height / 2));
        }

        List<string> Setpoints(int id = 4)
        {
            lock (received) return received.FindAll(t => t.StartsWith(id + " DP_TEMP_ROOM_STEP_SET_HEAT_EFF "));
        }

        [Fact]
        public void HeatingSetpointPlusIsNotLockedAfterTheFirstPress()
        {
            DeviceButtonWidget plus;
            DeviceWidget heat = HeatingInComfort(out plus);
            KeyTouchApplication.Desktop.DevicesListWidget.ShowExpandedDevice(heat);
            double first = PressAndReadSetpoint(heat, plus, 1);
            Assert.Equal(first + 0.5, PressAndReadSetpoint(heat, plus, 2));
        }

        [Fact]
        public void ATapOnTheHeatingTilesPlusSendsOneSetpointTheNewOne()
        {
            DeviceButtonWidget plus;
            DeviceWidget heat = HeatingInComfort(out plus);

            Tap(heat, plus);     // the tile is not expanded

            Assert.True(Answered("4 DP_TEMP_ROOM_STEP_SET_HEAT_EFF 20,5"));
            Assert.Equal(new[] { "4 DP_TEMP_ROOM_STEP_SET_HEAT_EFF 20,5" }, Setpoints());
        }

        [Fact]
        public void ATapOnTheHeatingAndCoolingTilesPlusSendsOneSetpointTheNewOne()
        {
            DevicesListWidget list = KeyTouchApplication.Desktop.DevicesListWidget;
            DeviceWidget tile = list.Devices.Find(w => w.DeviceID == 7);
            list.ShowExpandedDevice(tile);
            Tap(tile, Button(tile, "B7"));   // Heat
            Tap(tile, Button(tile, "B1"));   // Comfort
            Assert.True(Answered("7 DP_HVAC_MODE_EFF 1"));
            list.ShowContracted();

            Tap(tile, Button(tile, "B5"));

            Assert.True(Answered("7 DP_TEMP_ROOM_STEP_SET_HEAT_EFF 20,5"));
            Assert.Equal(new[] { "7 DP_TEMP_ROOM_STEP_SET_HEAT_EFF 20,5" }, Setpoints(7));
        }

        double PressAndReadSetpoint(DeviceWidget heat, DeviceButtonWidget plus, int answers)
        {
            Tap(heat, plus);
            Assert.True(WaitFor(() => Setpoints().Count >= answers));
            return double.Parse(Setpoints()[Setpoints().Count - 1].Substring(33), System.Globalization.CultureInfo.GetCultureInfo("fr-FR"));
        }

        [Fact]
        public void ScenePulseIsSent()
        {
            Press(5, Device(5).Descriptor.Actions[0].ActionId);
            Assert.True(Answered("5 DP_SCENE 0"));
        }

        [Fact]
        public void ForcingIsSent()
        {
            Press(6, "B1");
            Assert.True(Answered("6 DP_FORCING 3"));
        }

        [Fact]
        public void QuickActionTogglesTheLightAndFromTheScreenSaverStopsTheShutterOnASecondPress()
        {
            UserSettings settings = KeyTouchApplication.UserSettings;
            settings.TrivialCommand = true;
            settings.Trivialcommandvalue = 0;
            settings.TrivialCommandId = 1;
            KeyTouchApplication.Desktop.CallTrivialCommand();
            Assert.True(Answered("1 DP_ON_OFF 1"));

            settings.TrivialCommandId = 3;
            for (int tap = 0; tap < 3; tap++)
            {
                KeyTouchApplication.Desktop.ScreenSaverWidget.RaiseOnMouseDown(new CustomMouseEventArgs(400, 240));
            }
            Assert.True(Answered("3 DP_UP_DOWN 0"));
            Assert.True(Answered("3 DP_STOP_STEP_UP_DOWN 1"));
        }

        [Fact]
        public void ValuesAreConvertedOnTheWayToTheBusAndBack()
        {
            List<string> telegrams = new List<string>();
            Action<byte, byte[], bool> onBus = (obj, value, consistent) => { lock (telegrams) telegrams.Add(BitConverter.ToString(value)); };
            KnxBus.Bus.ObjectValue += onBus;
            try
            {
                Press(1, "B1");
                KeyTouchApplication.Com_SendAction(new CommandDescriptor("DP_BRIGHTNESS", "DPT_SCALING", "onSlide", "50"), 2, false);
                KeyTouchApplication.Com_SendAction(new CommandDescriptor("DP_TEMP_ROOM_STEP_SET_HEAT_EFF", "DPT_TEMPERATURE", "onPress", "22,5"), 4, false);
                Assert.True(Answered("1 DP_ON_OFF 1") && Answered("2 DP_BRIGHTNESS 50") && Answered("4 DP_TEMP_ROOM_STEP_SET_HEAT_EFF 22,5"));
                Assert.Equal("22,5", Device(4).IndicatorsValues["DP_TEMP_ROOM_STEP_SET_HEAT_EFF"]);
                Assert.Equal("1", Device(1).IndicatorsValues["DP_ON_OFF"]);
                Assert.Equal("50", Device(2).IndicatorsValues["DP_BRIGHTNESS"]);
                lock (telegrams)
                {
                    Assert.Contains("01", telegrams);
                    Assert.Contains("80", telegrams);
                    Assert.Contains("0C-65", telegrams);
                }
            }
            finally
            {
                KnxBus.Bus.ObjectValue -= onBus;
            }
        }
    }
}

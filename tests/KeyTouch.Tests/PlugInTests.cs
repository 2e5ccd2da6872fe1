using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Braroren.KeyTouch;
using EIBA.Interop.EtecDOM;
using EtsStandIn;
using Device = EtsStandIn.Device;
using KeyTouchPlugInETS;
using Xunit;

namespace KeyTouch.Tests
{
    /// <summary>The ETS plug-in (002) on the stand-in ETS device (stubs/EtsInterop).</summary>
    public class PlugInTests
    {
        private static readonly Assembly PlugInAssembly = typeof(MainForm).Assembly;

        /// <summary>A KeyTouch device as the plug-in reads it: Objet_n lengths, Memory_n from 0x4900 (big-endian), UniqueName.</summary>
        private static Device NewDevice()
        {
            Project project = new Project(GroupAddressStyle.ThreeLevel);
            project.AddGroupAddress("0/0/1", "Light");
            Device device = new Device(project, "1.1.10");
            for (int n = 1; n <= 255; n++)
            {
                device.AddNumberParameter("Objet_" + n, 0, 15, 0);
                for (short length = 0; length < 15; length++) device.AddCommunicationObject((short)(n - 1), length, "Object " + (n - 1), "Objet_" + n, length + 1);
            }
            for (int n = 1; n <= 0x6400 / 4; n++)
            {
                device.AddNumberParameter("Memory_" + n, int.MinValue, int.MaxValue, -1);
                device.AddDownloadParameter("Memory_" + n, 0x4900 + 4 * (n - 1), 4);
            }
            device.AddTextParameter("UniqueName", 14, "00000000000000");
            return device;
        }

        /// <summary>DataBaseObjects on the device, as MainForm.Loadconfiguration makes it.</summary>
        private static object Dbo(Device device)
        {
            Type theDevice = PlugInAssembly.GetType("KeyTouch.TheDevice");
            theDevice.GetProperty("EibDevice").SetValue(theDevice.GetMethod("Instance").Invoke(null, null), device);
            return Activator.CreateInstance(PlugInAssembly.GetType("KeyTouch.DataBaseObjects"), true);
        }

        private static object Call(object target, string method, params object[] args)
        {
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (m.Name == method && m.GetParameters().Length == args.Length) return m.Invoke(target, args);
            }
            throw new MissingMethodException(method);
        }

        [Fact]
        public void MemoryDataRoundTripsThroughMemoryParameters()
        {
            Device device = NewDevice();
            byte[] data = new byte[0x6400];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i * 7 + 1);

            Assert.True((bool)Call(Dbo(device), "SetMemoryData", (ushort)0x4900, data));
            object[] args = { (ushort)0x4900, (ushort)0x6400, null };
            Assert.True((bool)Call(Dbo(device), "GetMemoryData", args));

            Assert.Equal(data, (byte[])args[2]);
            Assert.Equal(new[] { data[0x63FC], data[0x63FD], data[0x63FE], data[0x63FF] }, device.ReadMemory(0x4900 + 0x63FC, 4));
        }

        [Fact]
        public void ObjectPropertiesAndGroupAddressesAreWrittenToTheDevice()
        {
            Device device = NewDevice();
            object dbo = Dbo(device);
            object oneByte = Enum.ToObject(dbo.GetType().GetNestedType("tParamObjectLength", BindingFlags.NonPublic), 8);
            Dictionary<string, bool> flags = new Dictionary<string, bool> { { "CommunicationEnabled", true }, { "TransmissionEnabled", false }, { "UpdateEnabled", true }, { "WriteEnabled", true } };

            Assert.True((bool)Call(dbo, "SetObjectProperties", (byte)5, flags, oneByte, "1 Lamp: 5 On", "On", new List<string> { "0/0/1", "2/3/4" }));
            Assert.True((bool)Call(dbo, "SetObjectProperties", (byte)5, flags, oneByte, "1 Lamp: 5 On", "On", new List<string> { "1/0/1" }));

            Assert.Equal(8, device.GetParameter("Objet_6").Value);
            IDeviceCommunicationObject written = null;
            foreach (IDeviceCommunicationObject o in device.DeviceCommunicationObjects) if (o.Visible && o.CommunicationObjectNumber == 5) written = o;
            Assert.Equal("On", written.Name);
            Assert.False(written.TransmissionEnabled);
            Assert.Equal("1/0/1", written.AssociationsText);     // the earlier associations are all gone
        }

        /// <summary>
        /// Opens the plug-in on a blank device and runs job as in ETS: no panel UART on the PC,
        /// and ETS's window stays open when the stopped panel quits the application.
        /// </summary>
        private static void InEts(Action<Device, MainForm> job)
        {
            Panel.Stop();       // ETS runs no panel of its own: the plug-in starts the only one
            int connectDelay = KnxBus.Bus.ConnectDelay;
            KnxBus.Bus.ConnectDelay = Timeout.Infinite;
            Form ets = new Form();
            ets.FormClosing += (sender, e) => e.Cancel = e.CloseReason == CloseReason.ApplicationExitCall;
            ets.Show();
            try
            {
                Device device = NewDevice();
                MainForm form = new MainForm();
                form.StartForThisDevice(device);
                job(device, form);
            }
            finally
            {
                KnxBus.Bus.ConnectDelay = connectDelay;
                ets.Dispose();
            }
        }

        /// <summary>The descriptions of the device's objects the plug-in made visible.</summary>
        private static List<string> WrittenObjects(Device device)
        {
            return device.DeviceCommunicationObjects.Cast<IDeviceCommunicationObject>().Where(o => o.Visible).Select(o => o.Description).ToList();
        }

        [Fact]
        public void LoadEditAndCloseWriteTheConfigurationIntoTheDevice()
        {
            InEts((device, form) =>
            {
                PictureBox host = (PictureBox)typeof(MainForm).GetField("pictureBox1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                Assert.Same(host, KeyTouchApplication.Desktop.Parent);                         // the panel runs inside the designer
                ComboBox size = (ComboBox)typeof(MainForm).GetField("comboBox1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                ApplicationResolution other = KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight ? ApplicationResolution.Five : ApplicationResolution.Eight;
                size.SelectedIndex = other == ApplicationResolution.Eight ? 1 : 0;            // Display size
                Assert.Equal(other, KeyTouchApplication.UserSettings.CurrentResolution);

                KeyTouchApplication.UserSettings.Devices[0].Name = "Hall";                    // an edit in the panel,
                Call(form, "updatePlugInControlsView");                                       // seen when its files change

                Call(form, "MainForm_Closing");                                               // ETS closes the plug-in
                IDeviceCommunicationObject written = null;
                foreach (IDeviceCommunicationObject o in device.DeviceCommunicationObjects) if (o.Visible && o.CommunicationObjectNumber == 0) written = o;
                Assert.Equal("1 Hall: 0 DP_ON_OFF", written.Description);
                Assert.Matches("^[0-9]{14}$", (string)device.GetParameter("UniqueName").Value);
                Assert.NotEqual("00000000000000", device.GetParameter("UniqueName").Value);
                Assert.NotEqual(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, device.ReadMemory(0x4900, 4));
            });
        }

        [Fact]
        public void ADeviceAddedInThePlugInsPanelIsWrittenToTheDeviceOnClose()
        {
            InEts((device, form) =>
            {
                Assert.Equal(ApplicationMode.Configuration, KeyTouchApplication.ApplicationMode);     // the designer's panel edits its devices

                // what the footer's Add view does with Command Group -> Scene
                Braroren.KeyTouch.Device scene = KeyTouchApplication.UserSettings.AddDevice(KeyTouchApplication.UserSettings.Devices.Count + 1, "Command Group", "Scene");
                KeyTouchApplication.Desktop.DevicesListWidget.AddNewDevice(scene);
                Call(form, "updatePlugInControlsView");
                Call(form, "MainForm_Closing");

                Assert.Contains(WrittenObjects(device), description => description.StartsWith(scene.DeviceId + " " + scene.Name + ": "));
            });
        }

        [Fact]
        public void AClosingWithoutChangesWritesThePanelsObjectsIntoABlankDevice()
        {
            InEts((device, form) =>
            {
                string[] devices = KeyTouchApplication.UserSettings.Devices.Select(d => d.DeviceId + " " + d.Name + ": ").ToArray();

                Call(form, "MainForm_Closing");

                List<string> written = WrittenObjects(device);
                Assert.All(devices, prefix => Assert.Contains(written, description => description.StartsWith(prefix)));
            });
        }

        [Fact]
        public void AProjectSavedByThePlugInOpensAgain()
        {
            MainForm form = new MainForm();
            string working = form.WorkingLocalData.Replace('\\', '/');
            Directory.CreateDirectory(working + "SetupFiles");
            Directory.CreateDirectory(working + "CustomImages/Icons");
            File.WriteAllText(working + "SetupFiles/UserSettings.xml", "saved");
            File.WriteAllText(working + "CustomImages/Icons/Lamp.png", "icon");
            form.ProjectFilesToSave = new List<string> { "UserSettings.xml" };
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Type compression = PlugInAssembly.GetType("KeyTouchPlugInETS.Compression");
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 300 };    // the user closes "project saved"
            answer.Tick += (sender, e) => { foreach (Form open in new List<Form>(Application.OpenForms.Cast<Form>())) open.Close(); };
            answer.Start();

            compression.GetMethod("ZipFiles").Invoke(null, new object[] { form, folder + "\\", Activator.CreateInstance(PlugInAssembly.GetType("KeyTouchPlugInETS.StartUp"), true) });   // Files -> Save project
            answer.Dispose();
            File.WriteAllText(working + "SetupFiles/UserSettings.xml", "changed");
            File.Delete(working + "CustomImages/Icons/Lamp.png");
            compression.GetMethod("UnzipFiles").Invoke(null, new object[] { form, folder + "\\" });                                // Files -> Open project

            Assert.True(File.Exists(Path.Combine(folder, "KeyTouch.hg")));
            Assert.Equal("saved", File.ReadAllText(working + "SetupFiles/UserSettings.xml"));
            Assert.Equal("icon", File.ReadAllText(working + "CustomImages/Icons/Lamp.png"));
        }

        [Fact]
        public void KnxCommandWorksAfterThePanelIsRestarted()
        {
            Panel.Start();
            KeyTouchApplication.Dispose();      // the plug-in stops and starts the panel
            Panel.Start();
            KeyTouchApplication.Com_SendAction(new CommandDescriptor("dp", "1.001", "On", "1"), 1, false);
        }
    }
}

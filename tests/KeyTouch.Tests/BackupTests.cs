using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Braroren.KeyTouch;
using ICSharpCode.SharpZipLib.Zip;
using KnxLinking;
using Xunit;

namespace KeyTouch.Tests
{
    public class BackupTests
    {
        [Fact]
        public void BackupThenRestoreIntoAChangedPanelGivesBackTheSavedPanel()
        {
            AfterABackup(app =>
            {
                string saved = Describe();
                UserSettings settings = KeyTouchApplication.UserSettings;
                Assert.True(settings.RemoveDevice(1));
                settings.Pages[0].PageTitle = "Changed";
                settings.Pages[0].SavePageConfiguration();
                Assert.NotEqual(saved, Describe());

                // what RestorePopup_Closed runs on its thread after "Yes"
                KeyTouchApplication.RestoreUsb();
                Assert.Equal(saved, Describe());
            });
        }

        [Fact]
        public void ARestoreWhoseSettingsFileCannotBeReadKeepsThePanelsConfiguration()
        {
            AfterABackup(app =>
            {
                string current = Describe();
                // all its entries are there, its settings file is not XML
                string damaged = Path.GetTempFileName();
                File.WriteAllText(damaged, "not XML");
                ZipFile zip = new ZipFile(KeyTouchApplication.UsbDirectory + "KeyTouch.hg");
                zip.BeginUpdate();
                zip.Add(damaged, "Setup.Files/UserSettings.xml");
                zip.CommitUpdate();
                zip.Close();
                Assert.True(KeyTouchApplication.Desktop.IsKeyTouchHgValid());

                KeyTouchApplication.RestoreUsb();
                Assert.Equal(current, Describe());

                Panel.Stop();
                KeyTouchApplication.PluginInitialization(app);
                Assert.Equal(current, Describe());
            });
        }

        /// <summary>
        /// Starts the panel in the folders of KeyTouch.exe, where the restore unzips KeyTouch.hg (as on the panel),
        /// saves its backup and runs the test; the shipped SetupFiles the other tests copy are put back at the end.
        /// </summary>
        private static void AfterABackup(Action<string> test)
        {
            string app = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
            var shipped = Directory.GetFiles(app + "SetupFiles").ToDictionary(f => f, File.ReadAllBytes);
            try
            {
                Panel.Stop();
                KeyTouchApplication.PluginInitialization(app);
                Directory.CreateDirectory(KeyTouchApplication.UsbDirectory);
                File.Delete(KeyTouchApplication.UsbDirectory + "KeyTouch.hg");

                Handler("BackupPopup_Closed", new PopupClosedEventArgs(PopupResult.Yes));
                for (int i = 0; i < 100 && KeyTouchApplication.Desktop.Paused; i++)
                {
                    Thread.Sleep(100);
                    System.Windows.Forms.Application.DoEvents();
                }
                Assert.True(KeyTouchApplication.Desktop.IsKeyTouchHgValid());
                test(app);
            }
            finally
            {
                foreach (string file in Directory.GetFiles(app + "SetupFiles"))
                {
                    File.Delete(file);
                }
                foreach (var file in shipped)
                {
                    File.WriteAllBytes(file.Key, file.Value);
                }
            }
        }

        [Fact]
        public void AnInvalidBackupIsRefusedWithItsAlert()
        {
            Panel.Start();
            string saved = Describe();
            Directory.CreateDirectory(KeyTouchApplication.UsbDirectory);
            File.WriteAllText(KeyTouchApplication.UsbDirectory + "KeyTouch.hg", "not a zip file");
            // an alert left open by an earlier panel of the test run would hold this one back in the queue
            typeof(AlertPopup).GetField("popupIsDisplayed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

            Handler("RestoreBtn_MouseDown", null);

            AlertPopup alert = Assert.IsType<AlertPopup>(KeyTouchApplication.Desktop.Popup);
            Assert.Equal(KeyTouchApplication.Translation.GetText("Integrity.HG"), alert.Text);
            Assert.Equal(saved, Describe());
        }

        [Fact]
        public void AFactoryResetLeavesTheShippedDefaultsAtTheNextStart()
        {
            string setupFiles = Panel.Start();
            string shipped = Describe();
            UserSettings settings = KeyTouchApplication.UserSettings;
            Assert.True(settings.RemoveDevice(2));
            settings.Pages[1].PageTitle = "Changed";
            settings.Pages[1].SavePageConfiguration();
            string unusedImage = KeyTouchApplication.CustomDeviceImageDirectory + "unused.png";
            File.WriteAllText(unusedImage, string.Empty);

            // what FactoryResetPopup_Closed calls, then the next start
            settings.FactoryReset();
            Panel.Stop();
            KeyTouchApplication.PluginInitialization(Path.GetDirectoryName(Path.GetDirectoryName(setupFiles)) + "/");

            Assert.Equal(shipped, Describe());
            Assert.False(File.Exists(setupFiles + settings.FactoryResetName));
            Assert.False(File.Exists(unusedImage));
        }

        [Fact]
        public void AfterAnErrorTheBinaryGivesBackTheSavedDevices()
        {
            Panel.Start();
            UserSettings settings = KeyTouchApplication.UserSettings;
            Assert.True(settings.ToBinary());
            string saved = Describe();
            Assert.True(settings.RemoveDevice(3));

            KeyTouchApplication.EibInitialization(true);

            Assert.Equal(saved, Describe());
        }

        private static void Handler(string name, PopupClosedEventArgs e)
        {
            typeof(USConfigBackupWidget).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                .Invoke(new USConfigBackupWidget(), new object[] { null, e });
        }

        /// <summary>
        /// The devices and pages of the panel and the KNX objects of its devices.
        /// </summary>
        private static string Describe()
        {
            UserSettings settings = KeyTouchApplication.UserSettings;
            return string.Join(";", settings.Devices.Select(d => d.DevicePosition + ":" + d.DeviceId + ":" + d.Name + ":" + d.Descriptor.TypeName + ":"
                    + string.Join(",", TranscoderKNX.theUniqueInstance.m_GraphDevice[d.DeviceId].m_TrObject.Select(o => o.Name + "@" + o.AddressKnx))))
                + "|" + string.Join(";", settings.Pages.Select(p => p.PageTitle));
        }
    }
}

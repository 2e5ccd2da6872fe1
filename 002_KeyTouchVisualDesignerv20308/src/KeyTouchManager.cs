using System;
using System.Drawing;
using System.Windows.Forms;
using Braroren.KeyTouch;
using KeyTouch;

namespace KeyTouchPlugInETS
{
    /// <summary>
    /// Runs the KeyTouch panel program inside the designer: the panel works on the plug-in's working folder
    /// (setup files, custom images, and the plug-in's pictures as its USB stick) and its desktop is shown in a
    /// picture box of MainForm, where the user edits devices, pages and settings as on the panel.
    /// </summary>
    internal static class KeyTouchManager
    {
        private static volatile bool keyTouchIsStartingProcess = false;
        private static bool keyTouchIsRunning = false;

        /// <summary>True while the panel program starts (and rewrites its setup files).</summary>
        public static bool KeyTouchIsStartingProcess
        {
            get { return keyTouchIsStartingProcess; }
        }

        /// <summary>Starts the panel program on par_Owner's working folder and shows its desktop in par_Host.</summary>
        public static void StartKeyTouchEmulation(PictureBox par_Host, MainForm par_Owner)
        {
            StopKeyTouchEmulation();
            keyTouchIsStartingProcess = true;
            try
            {
                keyTouchIsRunning = true;
                KeyTouchApplication.PluginInitialization(par_Owner.WorkingLocalData);
                if (!KeyTouchApplication.Com_InitTranscodageKnx())     // KNX library and configuration files of the working folder
                {
                    KeyTouchApplication.Log("KeyTouchManager: KNX transcoding initialisation failed");
                }
                DesktopForm desktop = KeyTouchApplication.Desktop;
                if (desktop != null)
                {
                    KeyTouchApplication.ChangeLanguage(Ets3Helper.CurrentRunningEts3Language);
                    desktop.TopLevel = false;
                    desktop.Location = new Point(0, 0);
                    par_Host.Controls.Add(desktop);
                    desktop.Show();
                    KeyTouchApplication.ApplicationMode = ApplicationMode.Configuration;    // the designer edits the panel's devices: it never leaves configuration mode
                }
            }
            catch (Exception ex)
            {
                KeyTouchApplication.Log("KeyTouchManager: the panel program did not start", ex);
            }
            finally
            {
                keyTouchIsStartingProcess = false;
            }
        }//StartKeyTouchEmulation

        /// <summary>Stops the panel program and removes its desktop; does nothing when it does not run.</summary>
        public static void StopKeyTouchEmulation()
        {
            if (!keyTouchIsRunning) return;
            keyTouchIsRunning = false;
            try
            {
                DesktopForm desktop = KeyTouchApplication.Desktop;
                if (desktop != null && desktop.Parent != null)
                {
                    desktop.Parent.Controls.Remove(desktop);
                }
                KeyTouchApplication.Dispose();      // in ETS it does not quit the application
                if (desktop != null && !desktop.IsDisposed)
                {
                    desktop.Dispose();
                }
                KeyTouchApplication.Desktop = null;
            }
            catch (Exception ex)
            {
                KeyTouchApplication.Log("KeyTouchManager: the panel program did not stop", ex);
            }
        }//StopKeyTouchEmulation

        /// <summary>Releases the keyboard hook of the panel's on-screen keyboard, when the user leaves the panel.</summary>
        public static void DisableHook()
        {
            DesktopForm desktop = KeyTouchApplication.Desktop;
            if (desktop != null)
            {
                desktop.DisableHook();
            }
        }//DisableHook
    }
}

using System;
using System.IO;
using Braroren.KeyTouch;

namespace KeyTouch.Tests
{
    /// <summary>
    /// Starts the panel program on a copy of the shipped SetupFiles, through the program's own
    /// initialisation (KeyTouchApplication.PluginInitialization, as the ETS plug-in starts it).
    /// </summary>
    public static class Panel
    {
        /// <summary>
        /// Stops the panel of the previous start as the ETS plug-in stops it (KeyTouchManager), so that its widgets and threads end.
        /// </summary>
        public static void Stop()
        {
            if (KeyTouchApplication.Desktop != null)
            {
                KeyTouchApplication.Dispose();
            }
        }

        public static string Start()
        {
            return Start(null);
        }

        /// <param name="prepare">changes the copied SetupFiles folder before the start</param>
        public static string Start(Action<string> prepare)
        {
            string dir = Path.Combine(Path.GetTempPath(), "panel" + Guid.NewGuid().ToString("N")) + "/";
            string setupFiles = dir + "SetupFiles/";
            Directory.CreateDirectory(setupFiles);
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ShippedSetupFiles")))
            {
                File.Copy(file, setupFiles + Path.GetFileName(file));
            }
            if (prepare != null)
            {
                prepare(setupFiles);
            }
            Stop();
            KeyTouchApplication.PluginInitialization(dir);
            return setupFiles;
        }
    }
}

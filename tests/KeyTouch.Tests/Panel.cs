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
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SetupFiles")))
            {
                File.Copy(file, setupFiles + Path.GetFileName(file));
            }
            if (prepare != null)
            {
                prepare(setupFiles);
            }
            KeyTouchApplication.PluginInitialization(dir);
            return setupFiles;
        }
    }
}

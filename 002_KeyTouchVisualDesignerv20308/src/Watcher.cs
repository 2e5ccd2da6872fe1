using System;
using System.IO;

namespace KeyTouchPlugInETS
{
    /// <summary>
    /// Watches the folder where the panel program writes its configuration (the working SetupFiles folder)
    /// and raises FilesUpdated, from a thread of the watcher, when a file there is written, created, deleted or renamed.
    /// </summary>
    internal static class Watcher
    {
        private static readonly object watcherLock = new object();
        private static FileSystemWatcher fileWatcher;

        public static event EventHandler FilesUpdated;

        /// <summary>Watches par_Directory, instead of the folder watched so far.</summary>
        public static void InitFileWatcher(string par_Directory)
        {
            lock (watcherLock)
            {
                Dispose();
                fileWatcher = new FileSystemWatcher(par_Directory.Replace('\\', Path.DirectorySeparatorChar));
                fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size;
                fileWatcher.Changed += new FileSystemEventHandler(FileSystemChanged);
                fileWatcher.Created += new FileSystemEventHandler(FileSystemChanged);
                fileWatcher.Deleted += new FileSystemEventHandler(FileSystemChanged);
                fileWatcher.Renamed += new RenamedEventHandler(FileSystemChanged);
                fileWatcher.EnableRaisingEvents = true;
            }
        }//InitFileWatcher

        /// <summary>Stops watching.</summary>
        public static void Dispose()
        {
            lock (watcherLock)
            {
                if (fileWatcher != null)
                {
                    fileWatcher.EnableRaisingEvents = false;
                    fileWatcher.Dispose();
                    fileWatcher = null;
                }
            }
        }//Dispose

        private static void FileSystemChanged(object sender, FileSystemEventArgs e)
        {
            EventHandler handler = FilesUpdated;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }//FileSystemChanged
    }
}

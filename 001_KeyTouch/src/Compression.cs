/*
 * Moves a KeyTouch project between the application directory and a zip archive named by
 * KeyTouchProjectZipFileName. ZipFiles collects custom icons, wallpapers, screen-saver images and
 * up to three setup XML files into a new archive under the export path. UnzipFiles reads that
 * archive back from an import path and writes each entry under the application directory, first
 * dropping cached images of files it replaces. UnzipAppRessources extracts a whole archive given
 * by its full path. Both extraction paths check target paths with IsInsideApplicationDirectory and
 * skip any that resolve elsewhere. Paths are joined by plain concatenation, so importPath and
 * exportPath must end with a directory separator.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Threading;
using Braroren.KeyTouch.Plugin;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Est vise a compresser / decompresser un fichier a l'import / l'export du projet;
    /// </summary>
    public static class Compression
    {
        /// <summary>
        /// Held by ZipFiles for the whole export, so concurrent ZipFiles calls in this process run
        /// one after the other.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Nom du fichier du projet KeyTouch Zipé
        /// </summary>
        public static string KeyTouchProjectZipFileName
        {
            // Appended directly to the import or export path, e.g. an export path of X:\Export\
            // gives X:\Export\KeyTouch.hg.
            get { return "KeyTouch.hg"; }
        }

        /// <summary>
        /// Nom du fichier de transcodage KNX
        /// </summary>
        public static string TranscodageKnxCfgFileName
        {
            // ZipFiles joins this to SetupFilesDirectory by concatenation, so that directory value
            // must end with a separator.
            get { return "TranscodageKnxCfg.xml"; }
        }

        /// <summary>
        /// Dezip files into the desported directory.
        /// </summary>
        /// <param name="importPath">The directory holding the file to unzip.</param>
        internal static void UnzipFiles(string importPath)
        {
            // Only IOException is caught here, e.g. a missing archive raising
            // FileNotFoundException; other exceptions from reading the zip reach the caller.
            try
            {
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(importPath + Compression.KeyTouchProjectZipFileName)))
                {
                    ZipEntry thisEntry;
                    // GetNextEntry returns null after the last entry; the bytes of the current
                    // entry are read from s between calls.
                    while ((thisEntry = s.GetNextEntry()) != null)
                    {
                        // Dots are removed from the whole entry name before its directory is
                        // taken. For example, Custom.Images\Icons\a.png becomes
                        // CustomImages\Iconsapng, giving directory CustomImages\Icons. The file
                        // name on the next line comes from the unchanged name, a.png.
                        string directoryName = Path.GetDirectoryName(thisEntry.Name.Replace(".", string.Empty));
                        string fileName = Path.GetFileName(thisEntry.Name);
                        // Directory entries (empty file name), TebisCatalog.xml and
                        // Translation.xml are never extracted here. Neither is any entry whose
                        // target path resolves outside the application directory.
                        if (fileName != string.Empty && fileName != "TebisCatalog.xml" && fileName != "Translation.xml"
                            && IsInsideApplicationDirectory(Path.Combine(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName), fileName)))
                        {
                            // Delete files if exists
                            if (File.Exists(Path.Combine(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName), fileName)))
                            {
                                // Any failure while dropping cached images or deleting is logged
                                // and ignored; File.Create below still truncates the file if it
                                // remains.
                                try
                                {
                                    // Erase the disk cache -------------------------
                                    ResourceManager.RemoveAlphaImage(Path.Combine(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName), fileName));
                                    // Pauses 50 ms after each cache removal, so replacing an
                                    // existing file costs at least 100 ms per entry.
                                    Thread.Sleep(50);
                                    ResourceManager.RemoveBitmap(Path.Combine(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName), fileName));
                                    Thread.Sleep(50);

                                    // Erase the directory -------------------------
                                    File.Delete(Path.Combine(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName), fileName));
                                }
                                catch
                                {
                                   KeyTouchApplication.Log("Unzip method : Delete fail");
                                }
                            }

                            // The target folder, with any missing parents, must exist before
                            // File.Create below.
                            if (!Directory.Exists(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName)))
                            {
                                Directory.CreateDirectory(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName));
                            }

                            // A failed create or write is logged, and extraction continues with
                            // the next entry.
                            try
                            {
                                using (FileStream streamWriter = File.Create(Path.Combine(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName), fileName)))
                                {
                                    int size;
                                    // Copies the current entry in 2048-byte chunks until Read
                                    // returns 0 at the entry's end; e.g. a 5000-byte entry takes
                                    // reads of 2048, 2048 and 904 bytes.
                                    byte[] data = new byte[2048];
                                    while (true)
                                    {
                                        size = s.Read(data, 0, data.Length);
                                        if (size > 0)
                                        {
                                            streamWriter.Write(data, 0, size);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                               KeyTouchApplication.Log("Création du fichier impossible : " + e);
                            }
                        }
                    }
                }
            }
            catch (IOException ex)
            {
               KeyTouchApplication.Log("Exception in Compression.UnzipFiles", ex);
            }
        }

        /// <summary>
        /// Dzip files from the desported directory.
        /// </summary>
        internal static void UnzipAppRessources(string importPath)
        {
            // Unlike UnzipFiles, importPath is the full archive path, no file names are filtered
            // out and no exception is caught, so any IO failure reaches the caller.
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(importPath)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Same dot removal as in UnzipFiles: only the directory part loses its dots.
                    string directoryName = Path.GetDirectoryName(theEntry.Name.Replace(".", string.Empty));
                    string fileName = Path.GetFileName(theEntry.Name);
                    // The dot-stripped directory and the raw entry name are both checked; the
                    // entry is skipped if either one resolves outside the application directory.
                    if (!IsInsideApplicationDirectory(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName))
                        || !IsInsideApplicationDirectory(Path.Combine(KeyTouchApplication.ApplicationDirectory, theEntry.Name)))
                    {
                        KeyTouchApplication.Log("Unzip method : entry outside of the application directory skipped");
                        continue;
                    }
                    // Runs for every accepted entry, so a directory entry with an empty file name
                    // still gets its folder; an existing folder is left as is.
                    Directory.CreateDirectory(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName));
                    if (fileName != string.Empty)
                    {
                        using (FileStream streamWriter = File.Create(Path.Combine(Path.Combine(KeyTouchApplication.ApplicationDirectory, directoryName), fileName)))
                        {
                            int size;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks that a path resolves inside the application directory.
        /// </summary>
        private static bool IsInsideApplicationDirectory(string path)
        {
            // Any exception while resolving the paths, such as invalid path characters, makes the
            // path count as outside.
            try
            {
                string baseDir = KeyTouchApplication.ApplicationDirectory;
                string separator = Path.DirectorySeparatorChar.ToString();
                // A null or empty application directory falls back to the current working
                // directory.
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
                // Both sides end with a separator so that a sibling folder sharing the prefix does
                // not match. With root X:\App\, the path X:\AppData\f becomes X:\AppData\f\ and is
                // rejected, while X:\App\a\f.png becomes X:\App\a\f.png\ and is accepted.
                if (!root.EndsWith(separator))
                {
                    root += separator;
                }
                // The added separator also lets the application directory itself match: X:\App
                // becomes X:\App\, equal to root.
                string full = Path.GetFullPath(path) + separator;
                // Case is ignored, so x:\app\f\ matches a root of X:\App\.
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Zip files into the export directory.
        /// </summary>
        internal static void ZipFiles(string exportPath)
        {
            lock (_lock)
            {
                // Any previous archive is deleted first, so the result holds only what this call
                // adds; a failing delete throws to the caller.
                if (File.Exists(exportPath + Compression.KeyTouchProjectZipFileName))
                {
                    File.Delete(exportPath + Compression.KeyTouchProjectZipFileName);
                }

                if (!File.Exists(exportPath + Compression.KeyTouchProjectZipFileName))
                {
                    using (ZipFile zipFile = ZipFile.Create(exportPath + Compression.KeyTouchProjectZipFileName))
                    {
                        // Every Add below is only staged and is written to disk by CommitUpdate.
                        zipFile.BeginUpdate();
                        // The archive comment records the local creation time in the culture's
                        // general G format.
                        zipFile.SetComment("This zip was created at " + DateTime.Now.ToString("G"));
                        // Create the folder
                        if (Directory.Exists(KeyTouchApplication.CustomImagesDirectory))
                        {
                            // Only files directly in Icons are archived; its subfolders are not.
                            if (Directory.Exists(Path.Combine(KeyTouchApplication.CustomImagesDirectory, "Icons")))
                            {
                                foreach (string file in Directory.GetFiles(Path.Combine(KeyTouchApplication.CustomImagesDirectory, "Icons")))
                                {
                                    // Entry names use a fixed Custom.Images\ prefix whatever
                                    // CustomImagesDirectory is called on disk, e.g.
                                    // Custom.Images\Icons\bulb.png.
                                    zipFile.Add(file, Path.Combine("Custom.Images\\Icons", Path.GetFileName(file)));
                                }
                            }

                            if (Directory.Exists(Path.Combine(KeyTouchApplication.CustomImagesDirectory, "Wallpaper")))
                            {
                                foreach (string file in Directory.GetFiles(Path.Combine(KeyTouchApplication.CustomImagesDirectory, "Wallpaper")))
                                {
                                    zipFile.Add(file, Path.Combine("Custom.Images\\Wallpaper",Path.GetFileName(file)));
                                }
                                
                                // Wallpaper files are taken from the folder itself and from up to
                                // two subfolder levels below it; deeper files are left out.
                                foreach (string subFolder in Directory.GetDirectories(Path.Combine(KeyTouchApplication.CustomImagesDirectory, "Wallpaper")))
                                {
                                    foreach (string file in Directory.GetFiles(subFolder))
                                    {
                                        zipFile.Add(file, Path.Combine("Custom.Images\\Wallpaper\\" + Path.GetFileName(subFolder), Path.GetFileName(file)));
                                    }
                                    foreach (string subSubFolder in Directory.GetDirectories(subFolder))
                                    {
                                        foreach (string file in Directory.GetFiles(subSubFolder))
                                        {
                                            // A file two levels down keeps both folder names, e.g.
                                            // Wallpaper\A\B\f.jpg is stored as
                                            // Custom.Images\Wallpaper\A\B\f.jpg.
                                            zipFile.Add(file, Path.Combine("Custom.Images\\Wallpaper\\" + Path.GetFileName(subFolder), Path.GetFileName(subSubFolder)+ "\\" + Path.GetFileName(file)));
                                        }
                                    }
                                }
                            }

                            // ScreenSaver is walked the same way as Wallpaper, down to two
                            // subfolder levels.
                            if (Directory.Exists(Path.Combine(KeyTouchApplication.CustomImagesDirectory, "ScreenSaver")))
                            {
                                foreach (string file in Directory.GetFiles(Path.Combine(KeyTouchApplication.CustomImagesDirectory, "ScreenSaver")))
                                {
                                    zipFile.Add(file, Path.Combine("Custom.Images\\ScreenSaver", Path.GetFileName(file)));
                                }

                                foreach (string subFolder in Directory.GetDirectories(Path.Combine(KeyTouchApplication.CustomImagesDirectory, "ScreenSaver")))
                                {
                                    foreach (string file in Directory.GetFiles(subFolder))
                                    {
                                        zipFile.Add(file, Path.Combine("Custom.Images\\ScreenSaver\\" + Path.GetFileName(subFolder), Path.GetFileName(file)));
                                    }
                                    foreach (string subSubFolder in Directory.GetDirectories(subFolder))
                                    {
                                        foreach (string file in Directory.GetFiles(subSubFolder))
                                        {
                                            zipFile.Add(file, Path.Combine("Custom.Images\\ScreenSaver\\" + Path.GetFileName(subFolder), Path.GetFileName(subSubFolder) + "\\" + Path.GetFileName(file)));
                                        }
                                    }
                                }
                            }
                        }
                        // Only setup files that exist are added; a missing one is skipped
                        // silently.
                        List<string> filesToAdd = new List<string>();

                        if (File.Exists(KeyTouchApplication.SetupFilesDirectory + Compression.TranscodageKnxCfgFileName))
                        {
                            filesToAdd.Add(KeyTouchApplication.SetupFilesDirectory + Compression.TranscodageKnxCfgFileName);
                        }
                        if (File.Exists(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileName))
                        {
                            filesToAdd.Add(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileName);
                        }
                        if (File.Exists(KeyTouchApplication.SetupFilesDirectory + "GroupAddressCfg.xml"))
                        {
                            filesToAdd.Add(KeyTouchApplication.SetupFilesDirectory + "GroupAddressCfg.xml");
                        }

                        //Create Folder
                        zipFile.AddDirectory("Setup.Files");

                        // Setup files are stored flat under Setup.Files\, keeping only their file
                        // names.
                        foreach (string filePath in filesToAdd)
                        {
                            zipFile.Add(filePath, Path.Combine("Setup.Files", Path.GetFileName(filePath)));
                        }

                        // An IOException while writing the archive is ignored, and the method
                        // returns normally.
                        try
                        {
                            zipFile.CommitUpdate();
                        }
                        catch (IOException)
                        { }
                    }
                }
            }
        }
    }
}

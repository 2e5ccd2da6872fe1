using System;
using System.IO;
using System.Windows.Forms;
using Braroren.KeyTouch;
using ICSharpCode.SharpZipLib.Zip;

namespace KeyTouchPlugInETS
{
    /// <summary>
    /// Opens and saves a KeyTouch project (KeyTouch.hg, a zip) in the plug-in's working folder, while the panel
    /// program is stopped or paused. The layout is the panel's (Braroren.KeyTouch.Compression), so that either
    /// opens what the other saved: Setup.Files\ (the project files) and Custom.Images\{Icons, Wallpaper, ScreenSaver}\.
    /// Dots are left out of folder names on opening.
    /// </summary>
    internal static class Compression
    {
        private const string SETUP_FILES_ENTRY = "Setup.Files";
        private const string CUSTOM_IMAGES_ENTRY = "Custom.Images";
        private static readonly string[] CustomImagesFolders = { "Icons", "Wallpaper", "ScreenSaver" };
        private static readonly string[] FilesNotOpened = { "TebisCatalog.xml", "Translation.xml" };     // the plug-in's own are kept

        /// <summary>Extracts par_ImportPath\KeyTouch.hg into the working folder of par_MainForm.</summary>
        public static void UnzipFiles(MainForm par_MainForm, string par_ImportPath)
        {
            string workingDirectory = LocalPath(par_MainForm.WorkingLocalData);
            using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(ProjectFile(par_ImportPath))))
            {
                ZipEntry entry;
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    if (!entry.IsFile) continue;
                    string entryName = entry.Name.Replace('\\', '/');
                    int lastSlash = entryName.LastIndexOf('/');
                    string fileName = entryName.Substring(lastSlash + 1);
                    if (fileName.Length == 0 || Array.IndexOf(FilesNotOpened, fileName) >= 0) continue;
                    string directory = lastSlash < 0 ? "" : entryName.Substring(0, lastSlash).Replace(".", string.Empty).Replace(":", string.Empty).TrimStart('/');
                    string filePath = Path.Combine(Path.Combine(workingDirectory, LocalPath(directory)), fileName);
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    using (FileStream fileStream = File.Create(filePath))
                    {
                        zipStream.CopyTo(fileStream);
                    }
                }
            }
        }//UnzipFiles

        /// <summary>
        /// Writes par_ExportPath\KeyTouch.hg from the working folder of par_MainForm (its ProjectFilesToSave and its
        /// custom images), replacing any previous one, and tells the user how it went.
        /// </summary>
        public static void ZipFiles(MainForm par_MainForm, string par_ExportPath, StartUp par_Sup)
        {
            string workingDirectory = LocalPath(par_MainForm.WorkingLocalData);
            string projectFile = LocalPath(par_ExportPath) + Braroren.KeyTouch.Compression.KeyTouchProjectZipFileName;
            try
            {
                if (File.Exists(projectFile)) File.Delete(projectFile);
                using (ZipFile zipFile = ZipFile.Create(projectFile))
                {
                    zipFile.BeginUpdate();
                    zipFile.SetComment("This zip was created at " + DateTime.Now.ToString("G"));
                    string customImagesDirectory = Path.Combine(workingDirectory, LocalPath(par_MainForm.DirNameCustomImages));
                    foreach (string folder in CustomImagesFolders)
                    {
                        AddFolder(zipFile, Path.Combine(customImagesDirectory, folder), CUSTOM_IMAGES_ENTRY + "/" + folder);
                    }
                    zipFile.AddDirectory(SETUP_FILES_ENTRY);
                    string setupFilesDirectory = Path.Combine(workingDirectory, LocalPath(par_MainForm.DirNameSetupFiles));
                    foreach (string projectFileName in par_MainForm.ProjectFilesToSave)
                    {
                        string filePath = Path.Combine(setupFilesDirectory, projectFileName);
                        if (File.Exists(filePath)) zipFile.Add(filePath, SETUP_FILES_ENTRY + "/" + projectFileName);
                    }
                    zipFile.CommitUpdate();
                }
                MessageBox.Show(par_Sup.GetTextFromLabel("SaveConfigDone"));
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is UnauthorizedAccessException || ex is ZipException)) throw;
                KeyTouchApplication.Log("Compression: project not saved in " + par_ExportPath, ex);
                MessageBox.Show(par_Sup.GetTextFromLabel("ErrorMess12"));
            }
        }//ZipFiles

        /// <summary>Adds the files of directory and of its subfolders, under entryFolder.</summary>
        private static void AddFolder(ZipFile par_ZipFile, string par_Directory, string par_EntryFolder)
        {
            if (!Directory.Exists(par_Directory)) return;
            foreach (string file in Directory.GetFiles(par_Directory))
            {
                par_ZipFile.Add(file, par_EntryFolder + "/" + Path.GetFileName(file));
            }
            foreach (string subDirectory in Directory.GetDirectories(par_Directory))
            {
                AddFolder(par_ZipFile, subDirectory, par_EntryFolder + "/" + Path.GetFileName(subDirectory));
            }
        }//AddFolder

        /// <summary>The project file of directory: KeyTouch.hg, in whatever case MainForm accepted it.</summary>
        private static string ProjectFile(string par_Directory)
        {
            string directory = LocalPath(par_Directory);
            string projectFile = directory + Braroren.KeyTouch.Compression.KeyTouchProjectZipFileName;
            if (File.Exists(projectFile)) return projectFile;
            foreach (string file in Directory.GetFiles(directory))
            {
                if (string.Compare(Path.GetFileName(file), Braroren.KeyTouch.Compression.KeyTouchProjectZipFileName, StringComparison.OrdinalIgnoreCase) == 0) return file;
            }
            return projectFile;
        }//ProjectFile

        /// <summary>The plug-in builds Windows paths; this gives them the separator of the running system.</summary>
        private static string LocalPath(string par_Path)
        {
            return par_Path.Replace('\\', Path.DirectorySeparatorChar);
        }//LocalPath
    }
}

/*
 * Loads images by file path into two LRU caches, one of Bitmap and one of AlphaImage. Each cache
 * is built in the static constructor with a loader delegate that turns a key into an image. For
 * keys under the wallpaper or device image directories, the loader first tries a file of the same
 * name in the matching custom directory, then the key path itself, and falls back to a default
 * image when the file is missing or fails to load. Callers read images through the Get methods,
 * evict them with the Remove methods, and can resize bitmaps either stretched or fitted with black
 * bars. UnloadCustomImages backs up the custom files, points the settings back at default images,
 * then evicts the custom files from the caches and deletes them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

using Braroren.KeyTouch;
using ICSharpCode.SharpZipLib.Zip;


namespace Braroren.KeyTouch
{
    /// <summary>
    /// <b>STATIC</b> class. Simplify access to Bitmaps.
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// Cache of Bitmaps keyed by file path; its values come from the first loader in the static
        /// constructor.
        /// </summary>
        private static LRUCache<string, Bitmap> _bitmaps;
        private static LRUCache<string, AlphaImage> _alphaImages;

        /// <summary>
        /// Each read builds a new Bitmap from an embedded resource. GetCallingAssembly makes the
        /// resource lookup happen in the assembly of whichever method reads this property, so that
        /// assembly must contain the resource.
        /// </summary>
        public static Bitmap DefaultBitmap
        {
            get { return new Bitmap(Assembly.GetCallingAssembly().
                    GetManifestResourceStream("Braroren.KeyTouch.Plugin.Resources.default.image.png")); }
        }

        public static Bitmap DefaultWallpaper
        {
            get
            {
                // Resource choice: portrait orientation gets the portrait wallpaper, otherwise the
                // g07inch resolution gets the landscape wallpaper, and any other case gets the
                // generic default image.
                string defaultWallpaper = "Braroren.KeyTouch.Plugin.Resources.default.image.png";
                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                {
                    defaultWallpaper = "Braroren.KeyTouch.Plugin.Resources.default.wallpaper.portrait.png";
                }
                else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.g07inch)
                {
                    defaultWallpaper = "Braroren.KeyTouch.Plugin.Resources.default.wallpaper.landscape.png";
                }
                Bitmap b = new Bitmap(Assembly.GetCallingAssembly().
                    GetManifestResourceStream(defaultWallpaper));
                // The chosen resource is stretched to the current screen width and height without
                // keeping its aspect ratio.
                return ResourceManager.ResizeBitmap(b,KeyTouchApplication.UserSettings.CurrentWidth, KeyTouchApplication.UserSettings.CurrentHeight);
            }
        }

        /// <summary>
        /// Bypasses the caches and returns whatever AlphaImage.GetDefaultImage builds.
        /// </summary>
        public static AlphaImage DefaultAlphaImage
        {
            get { return AlphaImage.GetDefaultImage(); }
        }

        #region Constructor
        /// <summary>
        /// Both loaders share one lookup order, so a change to the directory rules has to be made
        /// in both delegates.
        /// </summary>
        static ResourceManager()
        {
            _bitmaps = new LRUCache<string, Bitmap>(
                delegate(string key)
                {
                    try
                    {
                        // Example: for a key of WallpaperDirectory plus "a.png", the loader first
                        // checks CustomWallpaperDirectory plus "a.png". The plain string
                        // concatenation only lands inside that directory if the directory string
                        // ends with a separator.
                        if (key.StartsWith(KeyTouchApplication.WallpaperDirectory))
                        {
                            if (File.Exists(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(key)))
                            {
                                // The file is read fully into a MemoryStream rather than opened as
                                // a file, so the Bitmap holds no handle on the file on disk. This
                                // lets UnloadCustomImages delete files whose images are still
                                // cached.
                                return new Bitmap(new MemoryStream(File.ReadAllBytes(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(key))));
                            }
                            else if (File.Exists(key))
                            {
                                return new Bitmap(new MemoryStream(File.ReadAllBytes(key)));
                            }
                            else
                            {
                                // A missing wallpaper returns the default image without a log
                                // entry, unlike the generic case further down.
                                return DefaultBitmap;
                            }
                        }
                        else if (key.StartsWith(KeyTouchApplication.DeviceImagesDirectory))
                        {
                            // Device image keys follow the same rule as wallpapers, but with the
                            // custom device image directory.
                            if (File.Exists(KeyTouchApplication.CustomDeviceImageDirectory + Path.GetFileName(key)))
                            {
                                return new Bitmap(new MemoryStream(File.ReadAllBytes(KeyTouchApplication.CustomDeviceImageDirectory + Path.GetFileName(key))));
                            }
                            else if (File.Exists(key))
                            {
                                return new Bitmap(new MemoryStream(File.ReadAllBytes(key)));
                            }
                            else
                            {
                                return DefaultBitmap;
                            }
                        }
                        else if (File.Exists(key))
                        {
                            // Keys outside both known directories are loaded straight from their
                            // path.
                            return new Bitmap(new MemoryStream(File.ReadAllBytes(key)));
                        }
                        else
                        {
                            // Only this generic branch logs a missing file before falling back to
                            // the default.
                            KeyTouchApplication.Log("No image at this adress: '" + key + "'");
                            return DefaultBitmap;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception during loading, such as unreadable image data, is logged
                        // with the key and turned into the default image, so the caller gets an
                        // image instead of an exception from the load.
                        KeyTouchApplication.Log("Exception when load the image at this adress: '" + key + "'.\n" + e.ToString());
                        return DefaultBitmap;
                    }
                }
            );
            // Same lookup order as the Bitmap loader, but files are handed by path to
            // AlphaImage.CreateFromFile and the fallback is AlphaImage.GetDefaultImage.
            _alphaImages = new LRUCache<string, AlphaImage>(
                delegate(string key)
                {
                    try
                    {
                        if (key.StartsWith(KeyTouchApplication.WallpaperDirectory))
                        {
                            if (File.Exists(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(key)))
                            {
                                return AlphaImage.CreateFromFile(KeyTouchApplication.CustomWallpaperDirectory + Path.GetFileName(key));
                            }
                            else if (File.Exists(key))
                            {
                                return AlphaImage.CreateFromFile(key);
                            }
                            else
                            {
                                // The wallpaper fallback again skips the log.
                                return AlphaImage.GetDefaultImage();
                            }
                        }
                        else if (key.StartsWith(KeyTouchApplication.DeviceImagesDirectory))
                        {
                            if (File.Exists(KeyTouchApplication.CustomDeviceImageDirectory + Path.GetFileName(key)))
                            {
                                return AlphaImage.CreateFromFile(KeyTouchApplication.CustomDeviceImageDirectory + Path.GetFileName(key));
                            }
                            else if (File.Exists(key))
                            {
                                return AlphaImage.CreateFromFile(key);
                            }
                            else
                            {
                                return AlphaImage.GetDefaultImage();
                            }
                        }
                        else if (File.Exists(key))
                        {
                            return AlphaImage.CreateFromFile(key);
                        }
                        else
                        {
                            // Missing generic file: logged, then the default AlphaImage is
                            // returned.
                            KeyTouchApplication.Log("No image at this adress: '" + key + "'");
                            return AlphaImage.GetDefaultImage();
                        }
                    }
                    catch (Exception e)
                    {
                        // Load exceptions are logged with the key and replaced by the default
                        // AlphaImage.
                        KeyTouchApplication.Log("Exception when load the image at this adress: '" + key + "'.\n" + e.ToString());
                        return AlphaImage.GetDefaultImage();
                    }
                }
            );
        }
        #endregion

        public static Bitmap GetBitmap(string fileName)
        {
            // Served through the cache, so a path that failed to load can come back as the default
            // image rather than null.
            return _bitmaps.GetItem(fileName);
        }

        public static AlphaImage GetAlphaImage(string fileName)
        {
            return _alphaImages.GetItem(fileName);
        }

        /// <summary>
        /// Does not use either cache; the name is passed straight to AlphaImage.GetResourcesImage.
        /// </summary>
        public static AlphaImage GetResourceAlphaImage(string fileName)
        {
            return AlphaImage.GetResourcesImage(fileName);
        }

        public static Size GetAlphaImageSize(AlphaImage img)
        {
            return img.Size;
        }

        public static Size GetAlphaImageSize(String imgPath)
        {
            // Measuring by path goes through GetAlphaImage, so it loads and caches the image. A
            // missing file reports the size of the default image.
            return GetAlphaImageSize(GetAlphaImage(imgPath));
        }

        public static Size GetImageSize(Image img)
        {
            return new Size() { Width = img.Width, Height = img.Height };
        }

        public static Size GetImageSize(String imgPath)
        {
            // Loads and caches the bitmap through GetBitmap, with the same default-image fallback
            // for missing files.
            return GetImageSize(GetBitmap(imgPath));
        }

        public static void RemoveBitmap(string imgPath)
        {
            // Evicts the path so that a later GetBitmap runs the loader again; UnloadCustomImages
            // calls this before deleting a file.
            _bitmaps.RemoveItem(imgPath);
        }

        public static void RemoveAlphaImage(string imgPath)
        {
            _alphaImages.RemoveItem(imgPath);
        }

        //resize a image and fit it width in new proportion
        public static Bitmap ResizeBitmapWithScale(Bitmap b, int nWidth, int nHeight)
        {
            // Fits the source inside nWidth by nHeight while keeping its aspect ratio, and centres
            // it on a black canvas of exactly the requested size.
            int oWidth = b.Width;
            int oHeight = b.Height;
            int xDestination = 0;
            int yDestination = 0;
            int xPosDestination = 0;
            int yPosDestination = 0;
            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            // The scale is the smaller of the two ratios. Example: 800x600 into 480x272 gives a
            // width ratio of 0.6 and a height ratio of about 0.4533, so height limits the scale
            // and the image fills the full height with bars left and right.
            nPercentW = ((float)nWidth / (float)oWidth);
            nPercentH = ((float)nHeight / (float)oHeight);
            if ((nPercentH < nPercentW))
            {
                nPercent = nPercentH;
                // The horizontal offset centres the narrower image. In the example, (480 - 362.67)
                // / 2 = 58.67, which Convert.ToInt16 rounds to 59.
                xPosDestination = System.Convert.ToInt16((nWidth - (oWidth * nPercent)) / 2);
            }
            else
            {
                nPercent = nPercentW;
                // When width limits the scale or both ratios are equal, the bars go above and
                // below instead, and the x offset stays 0.
                yPosDestination = System.Convert.ToInt16((nHeight - (oHeight * nPercent)) / 2);
            }

            // Truncating casts, so the drawn area can be one pixel smaller than the scaled size;
            // in the example the width becomes 362.
            int nDestWidth = (int)(oWidth * nPercent);
            int nDestHeight = (int)(oHeight * nPercent);

            Bitmap result = new Bitmap(nWidth, nHeight);
            try
            {
                using (Graphics g = Graphics.FromImage(result))
                {
                    // The black fill is what shows as the bars around the fitted image.
                    g.Clear(Color.Black);
                    g.DrawImage(b, new Rectangle(xPosDestination, yPosDestination, nDestWidth, nDestHeight),
                                     new Rectangle(xDestination, yDestination, oWidth, oHeight),
                            GraphicsUnit.Pixel);
                }
            }
            catch { }
            return result;
        }

        public static Bitmap ResizeBitmapWithScale(Bitmap b, Size s)
        {
            return ResizeBitmapWithScale(b, s.Width, s.Height);
        }

        public static Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight)
        {
            // Stretches the whole source onto a canvas of exactly nWidth by nHeight, ignoring
            // aspect ratio. The source bitmap is left as it is for the caller.
            Bitmap result = new Bitmap(nWidth, nHeight);

            try
            {
                using (Graphics g = Graphics.FromImage(result))
                {
                    g.DrawImage(b, new Rectangle(0, 0, nWidth, nHeight),
                                     new Rectangle(0, 0, b.Width, b.Height),
                            GraphicsUnit.Pixel);
                }
            }
            catch { }
            return result;
        }

        public static Bitmap ResizeBitmap(Bitmap b, Size s)
        {
            return ResizeBitmap(b, s.Width, s.Height);
        }

        public static void Dispose()
        {
            // The null checks cover the case where the static constructor never assigned a cache.
            // The static constructor runs only once, so after this call the fields keep the
            // disposed caches.
            if (_alphaImages != null)
            {
                _alphaImages.Dispose();
            }
            if (_bitmaps != null)
            {
                _bitmaps.Dispose();
            }
        }

        /// <summary>
        /// Returns true when the run reaches its end, even if some single file operations failed
        /// and were only logged, and false when an unhandled exception stops it part way.
        /// </summary>
        public static bool UnloadCustomImages()
        {
            try
            {
                string oldWallpaper = KeyTouchApplication.UserSettings.Background;
                string oldScreenSaver = KeyTouchApplication.UserSettings.ScreenSaverImage;
                string path, backup, currentFile;
                path = "";
                backup = "";
                currentFile = "";
                // Screen saver files are backed up, and the screen saver image reset, only when
                // the screen saver mode is Image.
                if (KeyTouchApplication.UserSettings.ScreenSaverMode == ScreenSaverMode.Image)
                {
                    KeyTouchApplication.UserSettings.ScreenSaverImage = "D000.png";
                    foreach (string nomFile in Directory.GetFileSystemEntries(KeyTouchApplication.CustomScreenSaverDirectory))
                    {
                        // The file name is cut after the last backslash, so this relies on
                        // Windows-style separators in the paths returned by the directory listing.
                        currentFile = nomFile.Substring(nomFile.LastIndexOf("\\") + 1);
                        path = KeyTouchApplication.CustomScreenSaverDirectory + currentFile;
                        backup = KeyTouchApplication.CustomImagesBackupDirectory + currentFile;
                        if (File.Exists(path))
                        {
                            // Wallpaper and screen saver backups overwrite an existing backup with
                            // the same name.
                            File.Copy(path, backup, true);
                        }
                    }
                }
                // The background setting is reset and the desktop redrawn before any wallpaper
                // file is deleted below.
                KeyTouchApplication.UserSettings.Background = "D000.png";
                KeyTouchApplication.Desktop.UpdateBackground();
                foreach (string nomFile in Directory.GetFiles(KeyTouchApplication.CustomWallpaperDirectory))
                {
                    currentFile = nomFile.Substring(nomFile.LastIndexOf("\\") + 1);
                    path = KeyTouchApplication.CustomWallpaperDirectory + currentFile;
                    backup = KeyTouchApplication.CustomImagesBackupDirectory + currentFile;
                    if (File.Exists(path))
                    {
                        File.Copy(path, backup, true);
                    }
                }
                string[] listFiles = Directory.GetFiles(KeyTouchApplication.CustomDeviceImageDirectory);
                foreach (string nomFile in listFiles)
                {
                    try
                    {
                        currentFile = nomFile.Substring(nomFile.LastIndexOf("\\") + 1);
                        path = KeyTouchApplication.CustomDeviceImageDirectory + currentFile;
                        backup = KeyTouchApplication.CustomImagesBackupDirectory + currentFile;
                        if (File.Exists(path))
                        {
                            // Device image backups are copied without overwrite, so an existing
                            // backup throws. That error is caught per file, logged, and the loop
                            // goes on to the next file.
                            File.Copy(path, backup);
                        }
                    }
                    catch (Exception e)
                    {
                        KeyTouchApplication.Log("Erreur Restore KeyTouch.hg\n" + e.StackTrace);
                    }
                }
                // Devices whose Image string begins with 'c' are pointed back at their
                // descriptor's image, and the device list widget is then rebuilt from the
                // settings.
                foreach (Device d in KeyTouchApplication.UserSettings.Devices)
                {
                    if (!String.IsNullOrEmpty(d.Image))
                        if (d.Image[0] == 'c')
                        {
                            d.Image = d.Descriptor.Image;
                        }
                }
                KeyTouchApplication.Desktop.DevicesListWidget.PopulateFromUserSettingsDevices();

                if (Directory.Exists(KeyTouchApplication.CustomWallpaperDirectory))
                {
                    string[] fileList = Directory.GetFiles(KeyTouchApplication.CustomWallpaperDirectory);
                    if (fileList.Length > 0)
                    {
                        foreach (string file in fileList)
                        {
                            //delete all file in custom folder wallpaper
                            if (File.Exists(file))
                            {
                                try
                                {
                                    // Each wallpaper is evicted from the Bitmap cache before
                                    // deletion, so a later request reloads it and falls back to
                                    // the default. An IOException skips only that file.
                                    RemoveBitmap(file);
                                    File.Delete(file);
                                }
                                catch (IOException)
                                {
                                    KeyTouchApplication.Log("IOException in RessourceManager.UnloadCustom image custom wall paper " + file);
                                }
                            }
                        }
                    }
                }

                if (Directory.Exists(KeyTouchApplication.CustomScreenSaverDirectory))
                {
                    string[] fileList = Directory.GetFiles(KeyTouchApplication.CustomScreenSaverDirectory);
                    if (fileList.Length > 0)
                    {
                        foreach (string file in fileList)
                        {
                            //delete all file in custom screensaver folder
                            if (File.Exists(file))
                            {
                                try
                                {
                                    // Screen saver files are evicted from both caches, since
                                    // either kind of image may have been loaded from them.
                                    RemoveAlphaImage(file);
                                    RemoveBitmap(file);
                                    File.Delete(file);
                                }
                                catch (IOException)
                                {
                                    KeyTouchApplication.Log("IOException in RessourceManager.UnloadCustom custom screen saver" + file);
                                }
                            }
                        }
                    }
                }

                if (Directory.Exists(KeyTouchApplication.CustomDeviceImageDirectory))
                {
                    string[] fileList = Directory.GetFiles(KeyTouchApplication.CustomDeviceImageDirectory);
                    if (fileList.Length > 0)
                    {
                        foreach (string file in fileList)
                        {
                            //delete all file in custom device image folder
                            if (File.Exists(file))
                            {
                                try
                                {
                                    // Device images are evicted only from the AlphaImage cache
                                    // before deletion.
                                    RemoveAlphaImage(file);
                                    File.Delete(file);
                                }
                                catch (IOException)
                                {
                                    KeyTouchApplication.Log("IOException in RessourceManager.UnloadCustom custom device image" + file);
                                }
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception other than the per-file ones caught above ends the run here.
                // Settings changes, copies and deletions already made stay in place.
                KeyTouchApplication.Log("Exception in UserSettings.RemoveCustomImagesNotUsed", e);
                return false;
            }
        }

        /// <summary>
        /// Reload a Bitmap.
        /// </summary>
        /// <param name="fileName"> The name of the bitmap.</param>
        public static Bitmap ReloadBitmap(string fileName)
        {
            return _bitmaps.ReloadItem(fileName);
        }

        /// <summary>
        /// Reload an Alphaimage.
        /// </summary>
        /// <param name="fileName"> The name of the alphaimage.</param>
        public static AlphaImage ReloadAlphaImage(string fileName)
        {
            return _alphaImages.ReloadItem(fileName);
        }
    }
}

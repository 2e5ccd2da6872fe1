/*
 * Lets the user choose the screen saver: a black screen, a date/time display, or an image from the
 * USB directory, the screen-saver directory or the device's custom screen-saver directory. Showing
 * the widget rebuilds the picker in that order, skips paths already listed, and preselects the
 * entry matching UserSettings.ScreenSaverMode and ScreenSaverImage. Hiding it releases the
 * picker's resources, except on the first hide. A selection pauses the desktop and does its work
 * on a background thread, which updates UserSettings. For custom images the thread copies a
 * resized variant into CustomScreenSaverDirectory, first generating variants for three layouts
 * when the image comes from USB. The thread clears Desktop.Paused when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;

namespace Braroren.KeyTouch
{
    public class USConfigScreenSaverWidget : Widget
    {

        /// <summary>
        /// Together with _bgExt, this forms the names "s000.jpg" to "s255.jpg" handed out by
        /// GetNewBackgroundUniqName.
        /// </summary>
        private readonly string _bgPrefix = "s";
        private readonly string _bgExt = ".jpg";
        private ImagePickerWidget _imagePicker;

        /// <summary>
        /// Makes only the first assignment of false to Visible skip ReleaseResources. Every later
        /// hide releases them.
        /// </summary>
        private bool firstCall = true;

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }

            set
            {
                base.Visible = value;

                if (value)
                {
                    KeyTouchApplication.LogWithTimeDebug("******* START DISPLAYING SCREENSAVER *******");

                    _imagePicker.Clear();

                    // Holds the full paths already added. The ordinal Contains checks below use it
                    // so that a file present under several scans, such as D000.png in the
                    // screen-saver directory, is listed once.
                    List<string> images = new List<string>();

                    // The black option is represented by D000.png in the screen-saver directory
                    // and sits at index 0.
                    if (_imagePicker.AddFile(KeyTouchApplication.ScreenSaverDirectory + "D000.png", "ScreenSaver.Black"))
                    {
                        KeyTouchApplication.LogWithTimeDebug("******* Adding D000.png *******");
                        images.Add(KeyTouchApplication.ScreenSaverDirectory + "D000.png");

                        if (KeyTouchApplication.UserSettings.ScreenSaverMode == ScreenSaverMode.Black)
                        {
                            KeyTouchApplication.LogWithTimeDebug("******* ScreenSaverMode == ScreenSaverMode.Black *******");
                            _imagePicker.SelectedImage = KeyTouchApplication.ScreenSaverDirectory + "D000.png";
                            _imagePicker.SelectedIndex = 0;
                        }
                    }

                    // The date/time option is represented by DateTime.png from the skins directory
                    // and sits at index 1.
                    if (_imagePicker.AddFile(KeyTouchApplication.SkinsDirectory + "DateTime.png", "ScreenSaver.DateTime"))
                    {
                        KeyTouchApplication.LogWithTimeDebug("******* Adding DateTime.png *******");
                        images.Add(KeyTouchApplication.SkinsDirectory + "DateTime.png");

                        if (KeyTouchApplication.UserSettings.ScreenSaverMode == ScreenSaverMode.DateTime)
                        {
                            KeyTouchApplication.LogWithTimeDebug("******* ScreenSaverMode == ScreenSaverMode.DateTime *******");
                            _imagePicker.SelectedImage = KeyTouchApplication.SkinsDirectory + "DateTime.png";
                            _imagePicker.SelectedIndex = 1;
                        }
                    }

                    // Folder images are numbered from 2, after the two fixed entries. The counter
                    // only advances when AddFile accepts a file.
                    int selectedItemIndex = 2;

                    // USB errors only drop the USB entries. USB images are never preselected,
                    // since the saved setting names a copy stored under a new file name.
                    try
                    {
                        if (Directory.Exists(KeyTouchApplication.UsbDirectory))
                        {
                            DirectoryInfo USBdirInfo = new DirectoryInfo(KeyTouchApplication.UsbDirectory);
                            foreach (FileInfo fileInfo in USBdirInfo.GetFiles())
                            {
                                if ((!images.Contains(fileInfo.FullName)) && (_imagePicker.AddFile(fileInfo.FullName, Path.GetFileNameWithoutExtension(fileInfo.FullName) + " (USB)")))
                                {
                                    KeyTouchApplication.LogWithTimeDebug("******* Adding (UsbDirectory) " + fileInfo.FullName + " *******");
                                    images.Add(fileInfo.FullName);

                                    selectedItemIndex++;
                                }
                            }
                        }
                    }
                    catch (DirectoryNotFoundException) { }
                    catch (IOException) { }

                    DirectoryInfo dirInfo = new DirectoryInfo(KeyTouchApplication.ScreenSaverDirectory);
                    foreach (FileInfo fileInfo in dirInfo.GetFiles())
                    {
                        if ((!images.Contains(fileInfo.FullName)) && (_imagePicker.AddFile(fileInfo.FullName, Path.GetFileNameWithoutExtension(fileInfo.FullName))))
                        {
                            // The file name is compared ignoring case, so a stored "S003.JPG"
                            // matches "s003.jpg". It only becomes the selection when the mode is
                            // Image.
                            if (String.Equals(KeyTouchApplication.UserSettings.ScreenSaverImage, Path.GetFileName(fileInfo.FullName), StringComparison.InvariantCultureIgnoreCase))
                            {
                                KeyTouchApplication.LogWithTimeDebug("******* Adding (ScreenSaverDirectory) " + fileInfo.FullName + "  at index " + selectedItemIndex + " *******");

                                if (KeyTouchApplication.UserSettings.ScreenSaverMode == ScreenSaverMode.Image)
                                {
                                    _imagePicker.SelectedImage = fileInfo.FullName;
                                    _imagePicker.SelectedIndex = selectedItemIndex;
                                    KeyTouchApplication.LogWithTimeDebug("******* Selecting (ScreenSaverDirectory) " + fileInfo.FullName + "  at index " + selectedItemIndex + " *******");
                                }
                            }

                            images.Add(fileInfo.FullName);
                            selectedItemIndex++;
                        }
                    }

                    // The custom images listed here come from the device-specific folder, not from
                    // CustomScreenSaverDirectory itself.
                    DirectoryInfo dirInfoCustom = new DirectoryInfo(KeyTouchApplication.CustomScreenSaverDirectoryForDevice);
                    foreach (FileInfo fileInfo in dirInfoCustom.GetFiles())
                    {
                        if ((!images.Contains(fileInfo.FullName)) && (_imagePicker.AddFile(fileInfo.FullName, Path.GetFileNameWithoutExtension(fileInfo.FullName))))
                        {
                            if (String.Equals(KeyTouchApplication.UserSettings.ScreenSaverImage, Path.GetFileName(fileInfo.FullName), StringComparison.InvariantCultureIgnoreCase))
                            {
                                KeyTouchApplication.LogWithTimeDebug("******* Adding (CustomScreenSaverDirectory) " + fileInfo.FullName + "  at index " + selectedItemIndex + " *******");

                                if (KeyTouchApplication.UserSettings.ScreenSaverMode == ScreenSaverMode.Image)
                                {
                                    _imagePicker.SelectedImage = fileInfo.FullName;
                                    _imagePicker.SelectedIndex = selectedItemIndex;
                                    KeyTouchApplication.LogWithTimeDebug("******* Selecting (CustomScreenSaverDirectory) " + fileInfo.FullName + "  at index " + selectedItemIndex + " *******");
                                }
                            }

                            images.Add(fileInfo.FullName);
                            selectedItemIndex++;
                        }
                    }
                    KeyTouchApplication.LogWithTimeDebug("******* END DISPLAYING SCREENSAVER *******");
                }
                else
                {
                    if (firstCall)
                    {
                        firstCall = false;
                        return;
                    }
                    // Frees the picker's image resources while it is hidden. The next show refills
                    // it.
                    _imagePicker.ReleaseResources();
                }
            }
        }

        public USConfigScreenSaverWidget()
        {
            Font = StyleSheet.Fonts.Arial15R;
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;

            InitializeWidgets();
        }

        public override void InitializeWidgets()
        {
            _imagePicker = new ImagePickerWidget();
            _imagePicker.OnImageSelected += OnImageSelected;
            Controls.Add(_imagePicker);
        }

        /// <summary>
        /// The desktop is paused and refreshed on the calling thread, then the work moves to a new
        /// thread. The parent switches back to view 0 at once, without waiting. The outer catch
        /// covers only this setup and the thread start, not exceptions raised inside the thread.
        /// </summary>
        void OnImageSelected(object sender, ImageSelectedEventArgs e)
        {
            try
            {
                KeyTouchApplication.Desktop.Paused = true;
                KeyTouchApplication.Desktop.Refresh();

                Thread thread = new Thread(() =>
                {
                    if (!String.IsNullOrEmpty(e.SelectedImage))
                    {
                        // The checks run in order: black, date/time, an image already in the
                        // screen-saver directory (only its name is stored), then custom or USB
                        // images, which need files copied.
                        if (String.Equals(e.SelectedImage, KeyTouchApplication.ScreenSaverDirectory + "D000.png", StringComparison.InvariantCultureIgnoreCase))
                        {
                            KeyTouchApplication.UserSettings.ScreenSaverMode = ScreenSaverMode.Black;
                            KeyTouchApplication.UserSettings.ScreenSaverImage = String.Empty;
                        }
                        else if (String.Equals(e.SelectedImage, KeyTouchApplication.SkinsDirectory + "DateTime.png", StringComparison.InvariantCultureIgnoreCase))
                        {
                            KeyTouchApplication.UserSettings.ScreenSaverMode = ScreenSaverMode.DateTime;
                            KeyTouchApplication.UserSettings.ScreenSaverImage = String.Empty;
                        }
                        else if (String.Equals(Path.GetDirectoryName(e.SelectedImage), Path.GetDirectoryName(KeyTouchApplication.ScreenSaverDirectory), StringComparison.InvariantCultureIgnoreCase))
                        {
                            string filename = Path.GetFileName(e.SelectedImage);
                            KeyTouchApplication.UserSettings.ScreenSaverImage = filename;
                            KeyTouchApplication.UserSettings.ScreenSaverMode = ScreenSaverMode.Image;
                        }
                        else
                        {
                            string newFilename = Path.GetFileName(e.SelectedImage);
                            if (Path.GetDirectoryName(e.SelectedImage) == Path.GetDirectoryName(KeyTouchApplication.UsbDirectory))
                            {
                                newFilename = GetNewBackgroundUniqName();
                                // All 256 names are taken. The user is alerted, the settings are
                                // left unchanged and execution falls through to unpause.
                                if (String.IsNullOrEmpty(newFilename))
                                {
                                    AlertPopup popup = new AlertPopup();

                                    popup.Closed += (b, d) => this.Refresh();
                                    popup.Show("ImagePicker.Number.Max.Reached");
                                    this.Refresh();
                                }
                                else
                                {
                                    try
                                    {
                                        // If generation fails, the error is logged, the desktop is
                                        // unpaused and the thread returns before the settings are
                                        // touched.
                                        GenerateAllImage(e.SelectedImage, newFilename);
                                    }
                                    catch (Exception exception)
                                    {
                                        KeyTouchApplication.Log("USConfigScreenSaverWidget : GenerateAllImage " + exception.ToString());
                                        KeyTouchApplication.Desktop.Paused = false;
                                        return;
                                    }

                                    // The settings point at the new name before the copy, and a
                                    // failed copy is only logged. The file is deleted first
                                    // because File.Copy without overwrite throws when the
                                    // destination exists, while File.Delete ignores a missing
                                    // file. ScaleImage picks the plain or the "Expanded" variant.
                                    KeyTouchApplication.UserSettings.ScreenSaverImage = newFilename;
                                    KeyTouchApplication.UserSettings.ScreenSaverMode = ScreenSaverMode.Image;
                                    try
                                    {
                                        File.Delete(KeyTouchApplication.CustomScreenSaverDirectory + newFilename);
                                        if (e.ScaleImage)
                                        {
                                            File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + newFilename, KeyTouchApplication.CustomScreenSaverDirectory + newFilename);
                                        }
                                        else
                                        {
                                            File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + "Expanded\\" + newFilename, KeyTouchApplication.CustomScreenSaverDirectory + newFilename);
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        KeyTouchApplication.Log("USConfigScreenSaverWidget : OnImageSelected " + exception.ToString());
                                    }
                                }
                            }
                            else
                            {
                                // For an image already in the device folder, the running screen
                                // saver is disposed and rebuilt on the UI thread using D001.jpg.
                                // The cached bitmap and alpha image for the destination path are
                                // dropped, and after 200 ms the destination file is replaced. All
                                // of this happens before the setting is switched to the new name.
                                if (e.ScaleImage)
                                {
                                    try
                                    {
                                        Action recreateScreenSaver = new Action(() => { KeyTouchApplication.Desktop.ScreenSaverWidget = new ScreenSaverWidget(); });
                                        KeyTouchApplication.Desktop.ScreenSaverWidget.Dispose();
                                        KeyTouchApplication.UserSettings.ScreenSaverImage = "D001.jpg";
                                        KeyTouchApplication.Desktop.Invoke(recreateScreenSaver);

                                        ResourceManager.RemoveAlphaImage(KeyTouchApplication.CustomScreenSaverDirectory + newFilename);
                                        ResourceManager.RemoveBitmap(KeyTouchApplication.CustomScreenSaverDirectory + newFilename);

                                        Thread.Sleep(200);

                                        File.Delete(KeyTouchApplication.CustomScreenSaverDirectory + newFilename);
                                        File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + newFilename, KeyTouchApplication.CustomScreenSaverDirectory + newFilename);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Any failure during the swap is logged only. The settings
                                        // are still pointed at newFilename afterwards.
                                        KeyTouchApplication.Log("Erreur durant la suppression ou la copie du screensaver : " + exception.ToString());
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        Action recreateScreenSaver = new Action(() => { KeyTouchApplication.Desktop.ScreenSaverWidget = new ScreenSaverWidget(); });
                                        KeyTouchApplication.Desktop.ScreenSaverWidget.Dispose();
                                        KeyTouchApplication.UserSettings.ScreenSaverImage = "D001.jpg";
                                        KeyTouchApplication.Desktop.Invoke(recreateScreenSaver);

                                        ResourceManager.RemoveAlphaImage(KeyTouchApplication.CustomScreenSaverDirectory + newFilename);
                                        ResourceManager.RemoveBitmap(KeyTouchApplication.CustomScreenSaverDirectory + newFilename);

                                        Thread.Sleep(200);

                                        File.Delete(KeyTouchApplication.CustomScreenSaverDirectory + newFilename);
                                        File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + "Expanded\\" + newFilename, KeyTouchApplication.CustomScreenSaverDirectory + newFilename);
                                    }
                                    catch (Exception exception)
                                    {
                                        KeyTouchApplication.Log("Erreur durant la suppression ou la copie du screensaver : " + exception.ToString());
                                    }
                                }
                                KeyTouchApplication.UserSettings.ScreenSaverImage = newFilename;
                                KeyTouchApplication.UserSettings.ScreenSaverMode = ScreenSaverMode.Image;
                            }
                        }
                    }

                    // Reached by every branch that does not return early, including the one where
                    // all names are taken.
                    if (KeyTouchApplication.Desktop.Paused)
                    {
                        KeyTouchApplication.Desktop.Paused = false;
                    }
                });

                thread.Start();

                ((ViewContainerWidget)Parent).SelectedWidgetIndex = 0;
            }
            catch (Exception exc)
            {
                KeyTouchApplication.Log("GDI +, image used by an other processus", exc);
            }
        }

        /// <summary>
        /// Writes six JPEGs named imageGeneratedName from one source image. For each of the 5L, 5P
        /// and 8L subfolders, the ResizeBitmapWithScale result goes into the folder and the
        /// ResizeBitmap result into its "Expanded" child. Exceptions reach the caller, and the
        /// source bitmap is always disposed.
        /// </summary>
        private void GenerateAllImage(string selectedImage, string imageGeneratedName)
        {
            Bitmap bmp;
            Bitmap bmpOrigin = new Bitmap(new MemoryStream(File.ReadAllBytes(selectedImage)));
            try
            {
            string filename = Path.GetFileName(selectedImage);
            // Creating the "Expanded" path also creates its parent layout folder, so every target
            // folder exists before writing.
            if (!Directory.Exists(KeyTouchApplication.CustomScreenSaverDirectory + "5L\\Expanded\\"))
            {
                Directory.CreateDirectory(KeyTouchApplication.CustomScreenSaverDirectory + "5L\\Expanded\\");
            }
            if (!Directory.Exists(KeyTouchApplication.CustomScreenSaverDirectory + "5P\\Expanded\\"))
            {
                Directory.CreateDirectory(KeyTouchApplication.CustomScreenSaverDirectory + "5P\\Expanded\\");
            }
            if (!Directory.Exists(KeyTouchApplication.CustomScreenSaverDirectory + "8L\\Expanded\\"))
            {
                Directory.CreateDirectory(KeyTouchApplication.CustomScreenSaverDirectory + "8L\\Expanded\\");
            }
            // Sizes for the 5L layout: 420x272.
            Size size = new Size(420, 272);
            using (bmp = ResourceManager.ResizeBitmapWithScale(bmpOrigin, size))
            using (Stream stream = File.Create(KeyTouchApplication.CustomScreenSaverDirectory + "5L\\" + imageGeneratedName)) bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
            using (bmp = ResourceManager.ResizeBitmap(bmpOrigin, size))
            using (Stream stream = File.Create(KeyTouchApplication.CustomScreenSaverDirectory + "5L\\Expanded\\" + imageGeneratedName)) bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
            // Sizes for the 5P layout: 272x380.
            size = new Size(272, 380);
            using (bmp = ResourceManager.ResizeBitmapWithScale(bmpOrigin, size))
            using (Stream stream = File.Create(KeyTouchApplication.CustomScreenSaverDirectory + "5P\\" + imageGeneratedName)) bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
            using (bmp = ResourceManager.ResizeBitmap(bmpOrigin, size))
            using (Stream stream = File.Create(KeyTouchApplication.CustomScreenSaverDirectory + "5P\\Expanded\\" + imageGeneratedName)) bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
            // Sizes for the 8L layout: 800x388.
            size = new Size(800, 388);
            using (bmp = ResourceManager.ResizeBitmapWithScale(bmpOrigin, size))
            using (Stream stream = File.Create(KeyTouchApplication.CustomScreenSaverDirectory + "8L\\" + imageGeneratedName)) bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
            using (bmp = ResourceManager.ResizeBitmap(bmpOrigin, size))
            using (Stream stream = File.Create(KeyTouchApplication.CustomScreenSaverDirectory + "8L\\Expanded\\" + imageGeneratedName)) bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

            }
            finally
            {
                bmpOrigin.Dispose();
            }
        }

        /// <summary>
        /// Returns the first name from s000.jpg to s255.jpg not present in
        /// CustomScreenSaverDirectory, or an empty string when all 256 exist. For example, with
        /// s000 and s001 present, it returns "s002.jpg". The copy step in OnImageSelected later
        /// places a file under that name there.
        /// </summary>
        private string GetNewBackgroundUniqName()
        {
            for (int i = 0; i <= 255; i++)
            {
                if (!File.Exists(KeyTouchApplication.CustomScreenSaverDirectory + _bgPrefix + i.ToString("D3") + _bgExt))
                {
                    return _bgPrefix + i.ToString("D3") + _bgExt;
                }
            }
            return String.Empty;
        }

        public override void Draw(Graphics gx)
        {
            if (this.CanDraw)
            {
                // Only the picker is drawn, with no clip check.
                _imagePicker.DrawInternal(gx);
            }
        }

        public override void Dispose()
        {
            if (_imagePicker != null)
            {
                // Detaches the handler so a disposed widget no longer receives selections.
                _imagePicker.OnImageSelected -= OnImageSelected;
            }
            base.Dispose();
        }
    }
}

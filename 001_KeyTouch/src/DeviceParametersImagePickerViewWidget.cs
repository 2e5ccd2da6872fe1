/*
 * Shows an image picker for choosing the picture of the device selected in the desktop's device
 * list. Each time the widget is shown, the picker is refilled from the USB directory, the
 * device-image directory and the custom device-image directory, in that order. The entry whose
 * file name equals the selected device's DeviceImage is preselected. When an image is picked and
 * it came from USB, a 180x180 JPEG copy is saved under a new "cNNN.png" name in the custom
 * directory. Every device widget with the selected device's ID then gets the new file name and
 * redraws.
 */
using System;
using System.Drawing;
using System.IO;

namespace Braroren.KeyTouch
{
    public class DeviceParametersImagePickerViewWidget : Widget
    {
        private ImagePickerWidget _imagePicker;

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                // The list is rebuilt only when the widget is shown. Hiding it leaves the picker's
                // entries as they are.
                if (value)
                {
                    _imagePicker.Clear();

                    // Counts only the entries AddFile accepted, so it matches the picker's
                    // position. For example, with two USB files accepted, a non-matching device
                    // image at index 2 and a matching one after it, SelectedIndex becomes 3.
                    int selectedItemIndex = 0;

                    // A missing or removed USB directory only skips the USB entries, and the local
                    // folders are still listed. USB entries are never preselected.
                    try
                    {
                        if (Directory.Exists(KeyTouchApplication.UsbDirectory))
                        {
                            DirectoryInfo USBdirInfo = new DirectoryInfo(KeyTouchApplication.UsbDirectory);
                            foreach (FileInfo fileInfo in USBdirInfo.GetFiles())
                            {
                                if (_imagePicker.AddFile(fileInfo.FullName, Path.GetFileNameWithoutExtension(fileInfo.FullName) + " (USB)"))
                                {
                                    selectedItemIndex++;
                                }
                            }
                        }
                    }
                    catch (DirectoryNotFoundException) { }
                    catch (IOException) { }

                    // Unlike the USB scan, errors reading the two local folders are not caught
                    // here.
                    DirectoryInfo dirInfo = new DirectoryInfo(KeyTouchApplication.DeviceImagesDirectory);
                    foreach (FileInfo fileInfo in dirInfo.GetFiles())
                    {
                        if (_imagePicker.AddFile(fileInfo.FullName, Path.GetFileNameWithoutExtension(fileInfo.FullName)))
                        {
                            // The match is on the bare file name and is case-sensitive. If both
                            // local folders hold a match, the custom folder's entry wins because
                            // it is set last.
                            if (Path.GetFileName(fileInfo.FullName) == KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceImage)
                            {
                                _imagePicker.SelectedImage = fileInfo.FullName;
                                _imagePicker.SelectedIndex = selectedItemIndex;
                            }
                            selectedItemIndex++;
                        }
                    }

                    DirectoryInfo dirInfoCustom = new DirectoryInfo(KeyTouchApplication.CustomDeviceImageDirectory);
                    foreach (FileInfo fileInfo in dirInfoCustom.GetFiles())
                    {
                        if (_imagePicker.AddFile(fileInfo.FullName, Path.GetFileNameWithoutExtension(fileInfo.FullName)))
                        {
                            if (Path.GetFileName(fileInfo.FullName) == KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceImage)
                            {
                                _imagePicker.SelectedImage = fileInfo.FullName;
                                _imagePicker.SelectedIndex = selectedItemIndex;
                            }
                            selectedItemIndex++;
                        }
                    }
                }
            }
        }

        public DeviceParametersImagePickerViewWidget()
        {
            RelativeTop = 0;
            RelativeLeft = 0;
            Width = KeyTouchApplication.Desktop.MiddleBounds.Width;
            Height = KeyTouchApplication.Desktop.MiddleBounds.Height;

            InitializeWidgets();
        }

        public override void InitializeWidgets()
        {
            _imagePicker = new ImagePickerWidget();
            // Thumbnails are drawn at 114x114 without scaling.
            _imagePicker.ImageSize = new Size(114, 114);
            _imagePicker.ScaleImage = false;
            _imagePicker.OnImageSelected += _imagePicker_OnImageSelected;
            Controls.Add(_imagePicker);
        }

        /// <summary>
        /// Empty selections also end here. Either way the parent, which must be a
        /// ViewContainerWidget or the cast throws, switches back to view 0.
        /// </summary>
        void _imagePicker_OnImageSelected(object sender, ImageSelectedEventArgs e)
        {
            if (!String.IsNullOrEmpty(e.SelectedImage))
            {
                // Because the Bitmap is built from an in-memory copy of the bytes, it holds the
                // MemoryStream rather than the file.
                Bitmap bmpDisplayedDeviceImage = new Bitmap(new MemoryStream(File.ReadAllBytes(e.SelectedImage)));
                string newFilename = Path.GetFileName(e.SelectedImage);
                Size sizeImage = new Size(180, 180);
                if (e.ScaleImage)
                {
                    bmpDisplayedDeviceImage = ResourceManager.ResizeBitmapWithScale(bmpDisplayedDeviceImage, sizeImage);
                }
                else
                {
                    bmpDisplayedDeviceImage = ResourceManager.ResizeBitmap(bmpDisplayedDeviceImage, sizeImage);
                }

                // A file counts as USB when its directory equals Path.GetDirectoryName of
                // UsbDirectory. If that path ends with a separator, this is the USB folder itself.
                if (Path.GetDirectoryName(e.SelectedImage) == Path.GetDirectoryName(KeyTouchApplication.UsbDirectory))
                {
                    newFilename = GetNewDeviceImageUniqName();
                    // An empty name means c000 to c255 all exist. The user gets an alert, nothing
                    // is saved and the device image stays unchanged.
                    if (String.IsNullOrEmpty(newFilename))
                    {
                        AlertPopup popup = new AlertPopup();

                        popup.Closed += (b, d) => this.Refresh();
                        popup.Show("ImagePicker.Number.Max.Reached");
                        this.Refresh();
                    }
                    else
                    {
                        // Plain string concatenation, so CustomDeviceImageDirectory must end with
                        // a path separator.
                        using (Stream stream = File.Create(KeyTouchApplication.CustomDeviceImageDirectory + newFilename)) bmpDisplayedDeviceImage.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                        ChangeDevicesImages(newFilename, KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID);
                    }
                }
                else
                {
                    ChangeDevicesImages(newFilename, KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID);
                }
                bmpDisplayedDeviceImage.Dispose();
            }
            ((ViewContainerWidget)Parent).SelectedWidgetIndex = 0;
        }

        /// <summary>
        /// Sets a bare file name on every device widget carrying deviceId. It invalidates their
        /// buffers before refreshing them so the new image is redrawn.
        /// </summary>
        private void ChangeDevicesImages(string imageFilename, int deviceId)
        {
            foreach (DeviceWidget widget in KeyTouchApplication.Desktop.DevicesListWidget.Devices)
            {
                if (widget.DeviceID == deviceId)
                {
                    widget.DeviceImage = imageFilename;
                    widget.InvalidateBuffers(true, true, true);
                    widget.RefreshBuffers(false, false);
                }
            }
        }

        /// <summary>
        /// Returns the first of the 256 names c000.png to c255.png not present in the custom
        /// directory, or an empty string when all exist. For example, with c000 and c001 taken, it
        /// returns "c002.png".
        /// </summary>
        private string GetNewDeviceImageUniqName()
        {
            for (int i = 0; i <= 255; i++)
            {
                if (!File.Exists(KeyTouchApplication.CustomDeviceImageDirectory + "c" + i.ToString("D3") + ".png"))
                {
                    return "c" + i.ToString("D3") + ".png";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Only children whose bounds intersect the current clip rectangle are drawn.
        /// </summary>
        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                Rectangle clipRect = Rectangle.Round(gx.ClipBounds);

                for (int i = 0; i < Controls.Count; i++)
                {
                    Widget widget = Controls[i];

                    Rectangle surf = Rectangle.Intersect(clipRect, widget.AbsoluteBounds);

                    if (!surf.IsEmpty)
                    {
                        widget.DrawInternal(gx);
                    }
                }
            }
        }

        public override void Dispose()
        {
            if (_imagePicker != null)
            {
                // Detaches the handler so the picker no longer calls back into a disposed widget.
                _imagePicker.OnImageSelected -= _imagePicker_OnImageSelected;
            }
            base.Dispose();
        }
    }
}

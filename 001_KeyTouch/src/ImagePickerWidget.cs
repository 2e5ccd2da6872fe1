/*
 * Lets the user pick a PNG or JPEG from a button list and preview it above the expand button, then
 * reports the choice through OnImageSelected when OK is pressed. Callers fill the list with
 * AddFile. Clicking an item loads that file on a background thread, and the expand and resize
 * buttons reload the current selection with ScaleImage set to false or true. _imageToDraw and
 * _selectedImage are shared by the setter, the three thread bodies, Draw and ReleaseResources, and
 * a null or empty _selectedImage means the preview shows the default skin picture. Each background
 * load pauses the desktop first and unpauses it when done.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
    public class ImagePickerWidget : Widget
    {
        /// <summary>
        /// Backing delegate for OnImageSelected. OkBtn_MouseDown invokes it, and Dispose drops
        /// every subscriber by setting it to null.
        /// </summary>
        private EventHandler<ImageSelectedEventArgs> _onImageSelected;
        protected ButtonWidget _okBtn;
        protected ButtonWidget _cancelBtn;
        protected ButtonWidget _redimBtn;
        protected ButtonWidget _expandBtn;
        /// <summary>
        /// Preview bitmap. It is disposed only while _selectedImage is non-empty, so bitmaps handed
        /// out by ResourceManager.GetBitmap for the default picture are not disposed by this class.
        /// </summary>
        protected Bitmap _imageToDraw;
        /// <summary>
        /// Target size for every resize and for the bevel drawn in Draw. It starts as the size of
        /// the default picture chosen in InitializeWidgets.
        /// </summary>
        protected Size _imageSize;
        private string _selectedImage;
        private ButtonListWidget _btnList;
        /// <summary>
        /// Top-left of the preview relative to the widget's bounds. It is set by InitializeWidgets
        /// and again by the ImageSize setter.
        /// </summary>
        private Point _imagePos;
        /// <summary>
        /// Skin path of the placeholder picture, chosen from orientation and resolution in
        /// InitializeWidgets.
        /// </summary>
        private string _defaultImage;

        public event EventHandler<ImageSelectedEventArgs> OnImageSelected
        {
            add { _onImageSelected += value; }
            remove { _onImageSelected -= value; }
        }

        public bool ShowResizeButtons { get; set; }

        public Size ImageSize
        {
            get { return _imageSize; }
            // Centres the preview horizontally over the expand button and places it 15 px above
            // it. Example: button left 10, button width 200, image width 180 gives X = 10 + 100 -
            // 90 = 20. The portrait shift of -230 + 200 is a net -30, the same offset
            // InitializeWidgets uses. In horizontal mode with a resolution other than Four or
            // Eight, X is left unchanged. The current bitmap is not resized here, so set this
            // before loading an image.
            set
            {
                _imageSize = value;
                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                {
                    _imagePos.X = _expandBtn.RelativeLeft + (_expandBtn.Width / 2) - (_imageSize.Width / 2) - 230 + 200;
                }
                else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
                {
                    _imagePos.X = _expandBtn.RelativeLeft + (_expandBtn.Width / 2) - (_imageSize.Width / 2);
                }
                else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    _imagePos.X = _expandBtn.RelativeLeft + (_expandBtn.Width / 2) - (_imageSize.Width / 2);
                }
                _imagePos.Y = _expandBtn.RelativeTop - _imageSize.Height - 15;
            }
        }
        public bool ScaleImage { get; set; }

        public string SelectedImage
        {
            get { return _selectedImage; }
            // Reads ScaleImage and _imageSize at assignment time, so set those first. The bytes
            // are read into a MemoryStream, so the Bitmap holds no handle on the file. GDI+
            // reports an unreadable image as OutOfMemoryException, which falls back to the default
            // picture and clears the selection, as a missing path does. Other exceptions propagate
            // to the caller.
            set
            {
                // dispose image
                if (_imageToDraw != null && (!string.IsNullOrEmpty(_selectedImage)))
                {
                    _imageToDraw.Dispose();
                    _imageToDraw = null;
                }
                if (File.Exists(value))
                {
                    try
                    {
                        var tmpBmp = new Bitmap(new MemoryStream(File.ReadAllBytes(value)));
                        if (ScaleImage)
                        {
                            _imageToDraw = ResourceManager.ResizeBitmapWithScale(tmpBmp, _imageSize);
                        }
                        else
                        {
                            _imageToDraw = ResourceManager.ResizeBitmap(tmpBmp, _imageSize);
                        }
                        tmpBmp.Dispose();
                        _selectedImage = value;
                    }
                    catch (OutOfMemoryException)
                    {
                        _imageToDraw = ResourceManager.GetBitmap(_defaultImage);
                        _selectedImage = null;
                    }
                }
                else
                {
                    _imageToDraw = ResourceManager.GetBitmap(_defaultImage);
                    _selectedImage = null;
                }
            }
        }

        public int SelectedIndex
        {
            get { return _btnList.SelectedIndex; }
            set { _btnList.SelectedIndex = value; }
        }

        /// <summary>
        /// The widget covers the desktop's middle area. InitializeWidgets runs before the
        /// ScaleImage and ShowResizeButtons defaults are set, so it must not depend on them.
        /// </summary>
        public ImagePickerWidget()
        {
            AbsoluteBounds = new Rectangle(0, 0, KeyTouchApplication.Desktop.MiddleBoundsWithoutNavigationArrows.Width, KeyTouchApplication.Desktop.MiddleBoundsWithoutNavigationArrows.Height);

            InitializeWidgets();

            ScaleImage = true;
            ShowResizeButtons = true;
        }

        private void OnItemClick(object sender, DeviceListButtonEventArgs e)
        {
            // Pauses the desktop and repaints before the thread starts; the thread body clears the
            // pause again after its own Refresh.
            KeyTouchApplication.Desktop.Paused = true;
            KeyTouchApplication.Desktop.Refresh();

            Thread t = new Thread(() =>
            {
                string newImagePath = e.Value;

                // Dispose
                if (_imageToDraw != null && (!string.IsNullOrEmpty(_selectedImage)))
                {
                    _imageToDraw.Dispose();
                    _imageToDraw = null;
                }

                if (File.Exists(newImagePath))
                {
                    FileInfo file = new FileInfo(newImagePath);
                    // Rejects files of 1048576 bytes (1024 × 1024) or more with an alert. The
                    // previous owned bitmap has already been disposed and nulled, so Draw then
                    // outlines an empty rectangle until another load.
                    if (file.Length < 1048576)
                    {
                        try
                        {
                            var tmpBmp = new Bitmap(new MemoryStream(File.ReadAllBytes(newImagePath)));
                            if (ScaleImage)
                            {
                                // Scaled mode only; the expanded-variant lookup below applies only
                                // when ScaleImage is false.
                                _imageToDraw = ResourceManager.ResizeBitmapWithScale(tmpBmp, _imageSize);
                            }
                            else
                            {
                                //Switch to expanded image if available
                                if (Path.GetDirectoryName(newImagePath) == Path.GetDirectoryName(KeyTouchApplication.CustomScreenSaverDirectoryForDevice)
                                    && File.Exists(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + @"Expanded\" + Path.GetFileName(newImagePath)))
                                {
                                    // GetDirectoryName of a path ending in a separator returns
                                    // that directory itself, so the comparison above matches files
                                    // sitting directly in the custom screensaver directory. The
                                    // same-named file under its Expanded subfolder is then decoded
                                    // instead.
                                    tmpBmp = new Bitmap(new MemoryStream(File.ReadAllBytes(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + @"Expanded\" + Path.GetFileName(newImagePath))));
                                }

                                _imageToDraw = ResourceManager.ResizeBitmap(tmpBmp, _imageSize);
                            }
                            tmpBmp.Dispose();
                            _selectedImage = newImagePath;
                        }
                        catch (OutOfMemoryException)
                        {
                            // The placeholder here is chosen by orientation alone, not from
                            // _defaultImage.
                            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Horizontal)
                            {
                                _imageToDraw = ResourceManager.GetBitmap(KeyTouchApplication.SkinsDirectory + "pictureNoH.png");
                            }
                            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                            {
                                _imageToDraw = ResourceManager.GetBitmap(KeyTouchApplication.SkinsDirectory + "pictureNoV.png");
                            }
                            _selectedImage = null;
                        }
                        catch (ArgumentException ex)
                        {
                            (new AlertPopup()).Show("Error.Image.Valide");
                            // An ArgumentException from decoding shows an alert and is logged, and
                            // _selectedImage keeps its previous value.
                            KeyTouchApplication.Log(ex.ToString());
                        }
                    }
                    else
                    {
                        (new AlertPopup()).Show("Error.Image.Size");
                    }
                }
                else
                {
                    if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Horizontal)
                    {
                        _imageToDraw = ResourceManager.GetBitmap(KeyTouchApplication.SkinsDirectory + "pictureNoH.png");
                    }
                    else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                    {
                        _imageToDraw = ResourceManager.GetBitmap(KeyTouchApplication.SkinsDirectory + "pictureNoV.png");
                    }
                    _selectedImage = null;
                }

                Refresh();

                // Unpauses only if nothing else has already done so.
                if (KeyTouchApplication.Desktop.Paused) KeyTouchApplication.Desktop.Paused = false;
            });

            t.Start();
        }

        public bool AddFile(string fullPath, string fileName)
        {
            // Path.GetExtension returns null for a null path, which becomes an empty extension and
            // is rejected. Example: "a.JPG" is lowered to ".jpg" and accepted, while "a.gif"
            // returns false. fileName is the visible label, and fullPath comes back as e.Value in
            // OnItemClick.
            var extension = Path.GetExtension(fullPath) != null ? Path.GetExtension(fullPath).ToLower() : string.Empty;
            if (extension == ".png" || extension == ".jpg" || extension == ".jpeg")
            {
                _btnList.Add(fileName, fullPath);
                return true;
            }
            return false;
        }

        public override void InitializeWidgets()
        {
            //Image list
            _btnList = new ButtonListWidget();

            _okBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_OK.png"));
            _okBtn.MouseDown += OkBtn_MouseDown;
            Controls.Add(_okBtn);

            _cancelBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_close.png"));
            _cancelBtn.MouseDown += delegate
            {
                KeyTouchApplication.Desktop.Header.PressBack();
            };
            Controls.Add(_cancelBtn);

            _redimBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "configBtR_200.png"), 0, 0, "ImagePicker.Resize", true);
            _redimBtn.MouseDown += RedimBtn_MouseDown;
            _redimBtn.Font = StyleSheet.Fonts.Arial11B;
            Controls.Add(_redimBtn);

            _expandBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "configBtR_200.png"), 0, 0, "ImagePicker.Expand", true);
            _expandBtn.MouseDown += ExpandBtn_MouseDown;
            _expandBtn.Font = StyleSheet.Fonts.Arial11B;
            Controls.Add(_expandBtn);


            // Only three orientation and resolution pairs are laid out. For portrait at resolution
            // Eight none of the branches run, so _btnList keeps the placeholder and _defaultImage,
            // _imageToDraw and _imageSize stay unset.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Horizontal && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                _defaultImage = KeyTouchApplication.SkinsDirectory + "pictureNoH.png";
                _imageToDraw = ResourceManager.GetBitmap(_defaultImage);
                _imageSize = ResourceManager.GetImageSize(_imageToDraw);

                _cancelBtn.RelativeLocation = new Point(370, 190);
                // OK sits 50 px to the left of Cancel on the same row in every layout.
                _okBtn.RelativeLocation = new Point(_cancelBtn.RelativeLeft - 50, _cancelBtn.RelativeTop);

                _expandBtn.RelativeLocation = new Point(10, 140);
                _redimBtn.RelativeLocation = new Point(10, 190);

                _btnList = new ButtonListWidget(250, 20, 160, 150) { ArrowPosition = ArrowPosition.Right };
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                _defaultImage = KeyTouchApplication.SkinsDirectory + "pictureNoV.png";
                _imageToDraw = ResourceManager.GetBitmap(_defaultImage);
                _imageSize = ResourceManager.GetImageSize(_imageToDraw);

                // Cancel goes to the bottom-right corner using _okBtn's size, since both buttons
                // are built from the same square skin.
                _cancelBtn.RelativeLocation = new Point(Width - _okBtn.Width - 10, Height - _okBtn.Height);
                _okBtn.RelativeLocation = new Point(_cancelBtn.RelativeLeft - 50, _cancelBtn.RelativeTop);

                _expandBtn.RelativeLocation = new Point(10, 230);
                _redimBtn.RelativeLocation = new Point(10, 280);

                _btnList = new ButtonListWidget(150, 20, 160, 160) { ArrowPosition = ArrowPosition.TopBottom };
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Horizontal && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                _defaultImage = KeyTouchApplication.SkinsDirectory + "pictureNoH.png";
                _imageToDraw = ResourceManager.GetBitmap(_defaultImage);
                _imageSize = ResourceManager.GetImageSize(_imageToDraw);

                _cancelBtn.RelativeLocation = new Point(562, 263);
                _okBtn.RelativeLocation = new Point(_cancelBtn.RelativeLeft - 50, _cancelBtn.RelativeTop);

                _expandBtn.RelativeLocation = new Point(202, 213);
                _redimBtn.RelativeLocation = new Point(202, 263);

                _btnList = new ButtonListWidget(442, 93, 160, 150) { ArrowPosition = ArrowPosition.Right };
            }

            // The list is added and subscribed only after layout, so the handler is attached to
            // the instance actually shown.
            Controls.Add(_btnList);

            _btnList.OnItemClick += OnItemClick;
            _btnList.DrawOutline = true;

            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                // The portrait offset of -30 matches the net offset in the ImageSize setter, so
                // both calculations agree.
                _imagePos.X = _expandBtn.RelativeLeft + (_expandBtn.Width / 2) - (_imageSize.Width / 2) - 30;
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                _imagePos.X = _expandBtn.RelativeLeft + (_expandBtn.Width / 2) - (_imageSize.Width / 2);
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                _imagePos.X = _expandBtn.RelativeLeft + (_expandBtn.Width / 2) - (_imageSize.Width / 2);
            }

            // Example in horizontal Four: the expand button sits at Y 140, so a preview of height
            // h starts at 125 - h.
            _imagePos.Y = _expandBtn.RelativeTop - _imageSize.Height - 15;

        }

        private void ExpandBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            KeyTouchApplication.Desktop.Paused = true;
            KeyTouchApplication.Desktop.Refresh();

            Thread t = new Thread(() =>
            {
                // Unscaled mode is also what OkBtn_MouseDown reports afterwards.
                ScaleImage = false;

                // Redimensionne l'image selectionn?e
                if (string.IsNullOrEmpty(_selectedImage))
                {
                    _imageToDraw = ResourceManager.GetBitmap(_defaultImage);
                }
                else
                {
                    try
                    {
                    //Switch to expanded image if available
                    Bitmap tmpBmp;
                    // Unlike OnItemClick, the Expanded variant is read without checking that it
                    // exists. A missing file throws, and the catch below shows the default picture
                    // and logs, while _selectedImage stays set.
                    if (Path.GetDirectoryName(_selectedImage) == Path.GetDirectoryName(KeyTouchApplication.CustomScreenSaverDirectoryForDevice))
                    {
                        tmpBmp = new Bitmap(new MemoryStream(File.ReadAllBytes(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + @"Expanded\" + Path.GetFileName(_selectedImage))));
                    }
                    else if (Path.GetDirectoryName(_selectedImage) == Path.GetDirectoryName(KeyTouchApplication.CustomWallpaperDirectoryForDevice))
                    {
                        tmpBmp = new Bitmap(new MemoryStream(File.ReadAllBytes(KeyTouchApplication.CustomWallpaperDirectoryForDevice + @"Expanded\" + Path.GetFileName(_selectedImage))));
                    }
                    else
                    {
                        tmpBmp = new Bitmap(new MemoryStream(File.ReadAllBytes(_selectedImage)));
                    }

                    _imageToDraw = ResourceManager.ResizeBitmap(tmpBmp, _imageSize);
                    tmpBmp.Dispose();
                    }
                    catch (Exception ex)
                    {
                        _imageToDraw = ResourceManager.GetBitmap(_defaultImage);
                        KeyTouchApplication.Log(ex.ToString());
                    }
                }

                Refresh();

                if (KeyTouchApplication.Desktop.Paused) KeyTouchApplication.Desktop.Paused = false;
            });

            t.Start();
        }

        private void RedimBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            KeyTouchApplication.Desktop.Paused = true;
            KeyTouchApplication.Desktop.Refresh();

            Thread t = new Thread(() =>
            {
                // Reloads the original file, never an Expanded variant, resized with
                // ResizeBitmapWithScale.
                ScaleImage = true;

                if (String.IsNullOrEmpty(_selectedImage))
                {
                    _imageToDraw = ResourceManager.GetBitmap(_defaultImage);
                }
                else
                {
                    try
                    {
                    var tmpBmp = new Bitmap(new MemoryStream(File.ReadAllBytes(_selectedImage)));
                    _imageToDraw = ResourceManager.ResizeBitmapWithScale(tmpBmp, _imageSize);
                    tmpBmp.Dispose();
                    }
                    catch (Exception ex)
                    {
                        _imageToDraw = ResourceManager.GetBitmap(_defaultImage);
                        KeyTouchApplication.Log(ex.ToString());
                    }
                }

                Refresh();

                if (KeyTouchApplication.Desktop.Paused) KeyTouchApplication.Desktop.Paused = false;
            });

            t.Start();
        }

        private void OkBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Valide la photo selectionn?e
            var handler = _onImageSelected;
            if (handler != null)
            {
                if (String.IsNullOrEmpty(_selectedImage))
                {
                    // With no selection, the default picture path is reported instead of null.
                    handler(this, new ImageSelectedEventArgs(ScaleImage, _defaultImage));
                }
                else
                {
                    handler(this, new ImageSelectedEventArgs(ScaleImage, SelectedImage));
                }
            }
        }

        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                try
                {
                    // A null bitmap, for example after a rejected oversized file, is drawn as a
                    // black outline of the target size.
                    if (_imageToDraw == null)
                    {
                        using (var tmpPen = new Pen(Color.Black))
                        {
                            gx.DrawRectangle(tmpPen, AbsoluteBounds.X + _imagePos.X, AbsoluteBounds.Y + _imagePos.Y, _imageSize.Width, _imageSize.Height);
                        }
                    }
                    else
                        gx.DrawImage(_imageToDraw, AbsoluteBounds.X + _imagePos.X, AbsoluteBounds.Y + _imagePos.Y);
                }
                catch (ObjectDisposedException)
                {
                    if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Horizontal)
                    {
                        gx.DrawImage(ResourceManager.GetBitmap(KeyTouchApplication.SkinsDirectory + "pictureNoH.png"), AbsoluteBounds.X + _imagePos.X, AbsoluteBounds.Y + _imagePos.Y);
                    }
                    else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                    {
                        gx.DrawImage(ResourceManager.GetBitmap(KeyTouchApplication.SkinsDirectory + "pictureNoV.png"), AbsoluteBounds.X + _imagePos.X, AbsoluteBounds.Y + _imagePos.Y);
                    }
                }
                catch (ArgumentException)
                {
                    if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Horizontal)
                    {
                        gx.DrawImage(ResourceManager.GetBitmap(KeyTouchApplication.SkinsDirectory + "pictureNoH.png"), AbsoluteBounds.X + _imagePos.X, AbsoluteBounds.Y + _imagePos.Y);
                    }
                    else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                    {
                        gx.DrawImage(ResourceManager.GetBitmap(KeyTouchApplication.SkinsDirectory + "pictureNoV.png"), AbsoluteBounds.X + _imagePos.X, AbsoluteBounds.Y + _imagePos.Y);
                    }
                }


                // Draws a bevel: gray along the top and left edges, white along the right and
                // bottom edges. The frame is drawn at _imageSize even when the bitmap differs in
                // size.
                using (var darkPen = new Pen(Color.Gray))
                {
                    using (var brightPen = new Pen(Color.White))
                    {
                        // Dark border
                        gx.DrawLine(darkPen, AbsoluteBounds.X + _imagePos.X, AbsoluteBounds.Y + _imagePos.Y, AbsoluteBounds.X + _imagePos.X + _imageSize.Width, AbsoluteBounds.Y + _imagePos.Y);
                        gx.DrawLine(darkPen, AbsoluteBounds.X + _imagePos.X, AbsoluteBounds.Y + _imagePos.Y, AbsoluteBounds.X + _imagePos.X, AbsoluteBounds.Y + _imagePos.Y + _imageSize.Height);
                        // Bright border
                        gx.DrawLine(brightPen, AbsoluteBounds.X + _imagePos.X + _imageSize.Width, AbsoluteBounds.Y + _imagePos.Y, AbsoluteBounds.X + _imagePos.X + _imageSize.Width, AbsoluteBounds.Y + _imagePos.Y + _imageSize.Height);
                        gx.DrawLine(brightPen, AbsoluteBounds.X + _imagePos.X, AbsoluteBounds.Y + _imagePos.Y + _imageSize.Height, AbsoluteBounds.X + _imagePos.X + _imageSize.Width, AbsoluteBounds.Y + _imagePos.Y + _imageSize.Height);

                        // Children are painted here explicitly in this order, so later buttons
                        // draw over earlier ones where they overlap.
                        _btnList.DrawInternal(gx);
                        _expandBtn.DrawInternal(gx);
                        _redimBtn.DrawInternal(gx);
                        _okBtn.DrawInternal(gx);
                        _cancelBtn.DrawInternal(gx);
                    }
                }
            }
        }

        public void Clear()
        {
            // Empties the file list only. The preview and the selection are left as they are.
            _btnList.Clear();
        }

        public void ReleaseResources()
        {
            // Does nothing while the default picture is shown; otherwise it frees the owned bitmap
            // and returns to the default with no selection.
            if (_imageToDraw != null && (!string.IsNullOrEmpty(_selectedImage)))
            {
                _imageToDraw.Dispose();
                _imageToDraw = null;
                _imageToDraw = ResourceManager.GetBitmap(_defaultImage);
                _selectedImage = null;
            }
        }

        public override void Dispose()
        {
            // Drops subscribers and detaches the OK and expand handlers before the base class
            // releases the rest.
            _onImageSelected = null;
            _okBtn.MouseDown -= OkBtn_MouseDown;
            _expandBtn.MouseDown -= ExpandBtn_MouseDown;

            base.Dispose();
        }
    }
}

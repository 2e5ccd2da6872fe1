/*
 * Offers wallpapers from a USB key, the built-in wallpaper folder and the device's custom folder
 * in an image picker, and applies the user's pick as the desktop background. Each time the widget
 * is shown, the picker is refilled and the entry matching the saved background is preselected. A
 * USB pick is first rendered by GenerateAllImage into filtered copies for the 5L, 5P and 8L
 * layouts, under a new name from GetNewBackgroundUniqName. For any pick, a background thread then
 * copies a device file into CustomWallpaperDirectory, saves the setting, updates the background
 * and redraws every device while the desktop is paused.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

namespace Braroren.KeyTouch
{
  public class USSettingsWallpaperWidget : Widget
  {
    #region Fields

    protected ImagePickerWidget _imagePicker;

    /// <summary>
    /// Prefix and extension of generated custom names, as in b000.jpg.
    /// </summary>
    private readonly string _bgPrefix = "b";

    private readonly string _bgExt = ".jpg";
    /// <summary>
    /// Lets the first hide skip releasing the picker's resources; every later hide releases them.
    /// </summary>
    private bool firstCall = true;

    #endregion

    #region Constructors and Destructors

    public USSettingsWallpaperWidget()
    {
      AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;

      InitializeWidgets();
    }

    #endregion

    #region Public Properties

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
          // The picker is rebuilt on every show. count tracks the index of each file the picker
          // accepts, so SelectedIndex matches the entry's position.
          this._imagePicker.Clear();
          int count = 0;

          //USB key wallpapers
          try
          {
            if (Directory.Exists(KeyTouchApplication.UsbDirectory))
            {
              DirectoryInfo di = new DirectoryInfo(KeyTouchApplication.UsbDirectory);
              foreach (FileInfo file in di.GetFiles())
              {
                // USB files are listed with a " (USB)" suffix and are never preselected.
                if (_imagePicker.AddFile(file.FullName, Path.GetFileNameWithoutExtension(file.FullName) + " (USB)"))
                {
                  count++;
                }
              }
            }
          }
          catch (DirectoryNotFoundException)
          {
            //OK, no wallpapers (USB-key removed?)
          }
          catch (IOException)
          {
            // USB cable probably unplugged while accessing it... do nothing
          }

          //Original device wallpapers
          DirectoryInfo dinfo = new DirectoryInfo(KeyTouchApplication.WallpaperDirectory);
          // A built-in or custom file is preselected when its file name equals the saved
          // Background, ignoring case. The custom folder is scanned last, so a match there wins
          // over one in the built-in folder.
          foreach (FileInfo file in dinfo.GetFiles())
          {
            if (_imagePicker.AddFile(file.FullName, Path.GetFileNameWithoutExtension(file.FullName)))
            {
              if (String.Equals(Path.GetFileName(file.FullName), KeyTouchApplication.UserSettings.Background, StringComparison.InvariantCultureIgnoreCase))
              {
                _imagePicker.SelectedImage = file.FullName;
                _imagePicker.SelectedIndex = count;
              }
              count++;
            }
          }
          DirectoryInfo dinfoCustomResized = new DirectoryInfo(KeyTouchApplication.CustomWallpaperDirectoryForDevice);
          foreach (FileInfo file in dinfoCustomResized.GetFiles())
          {
            if (_imagePicker.AddFile(file.FullName, Path.GetFileNameWithoutExtension(file.FullName)))
            {
              if (String.Equals(Path.GetFileName(file.FullName), KeyTouchApplication.UserSettings.Background, StringComparison.InvariantCultureIgnoreCase))
              {
                _imagePicker.SelectedImage = file.FullName;
                _imagePicker.SelectedIndex = count;
              }

              count++;
            }
          }
        }
        else
        {
          //ne fait pas le visible false au premier affichage du panel
          if (firstCall)
          {
            firstCall = false;
            return;
          }
          this._imagePicker.ReleaseResources();
        }
      }
    }
    #endregion

    #region Public Methods

    public override void InitializeWidgets()
    {
      _imagePicker = new ImagePickerWidget();
      _imagePicker.Visible = true;
      // The selection handler is hooked once here and removed in Dispose.
      _imagePicker.OnImageSelected += this.ImagePicker_OnImageSelected;
      this.Controls.Add(this._imagePicker);
    }

    #endregion

    #region Methods

    private void ImagePicker_OnImageSelected(object sender, ImageSelectedEventArgs e)
    {
      Bitmap bitmapModified = new Bitmap(new MemoryStream(File.ReadAllBytes(e.SelectedImage)));
      string imageFileName = Path.GetFileName(e.SelectedImage);
      // A file whose directory equals the directory part of UsbDirectory goes through the
      // generate-and-copy path. Any other pick only copies an existing device file.
      if (Path.GetDirectoryName(e.SelectedImage) == Path.GetDirectoryName(KeyTouchApplication.UsbDirectory))
      {
        using (Graphics gx = Graphics.FromImage(bitmapModified))
        {
          AlphaImage blackFilter = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "BlackFilter.png");
          blackFilter.Draw(
              gx, new Rectangle(0, 0, KeyTouchApplication.UserSettings.CurrentWidth, KeyTouchApplication.UserSettings.CurrentHeight));
        }

        // An empty name means b000.jpg through b254.jpg all exist, so an alert is shown and
        // nothing is applied.
        imageFileName = GetNewBackgroundUniqName();

        if (imageFileName == string.Empty)
        {
          //no place in memory, too many CustomPics.. 
          AlertPopup popup = new AlertPopup();
          popup.Closed += new System.EventHandler<PopupClosedEventArgs>((senderpop, e2) =>
          {
            this.Refresh();
          });
          popup.Show("ImagePicker.Number.Max.Reached");
          this.Refresh();
        }
        else
        {
          // Paused is set before the thread starts and cleared at its end. If generation throws,
          // the error is logged, Paused is cleared and Background is left unchanged.
          KeyTouchApplication.Desktop.Paused = true;
          KeyTouchApplication.Desktop.Refresh();
          new Thread(
              () =>
              {
                try
                {
                  this.GenerateAllImage(e.SelectedImage, imageFileName);
                }
                catch (Exception ex)
                {
                  KeyTouchApplication.Log(ex.ToString());
                  KeyTouchApplication.Desktop.Paused = false;
                  return;
                }

                // ScaleImage picks the source file: the one in CustomWallpaperDirectoryForDevice
                // itself, or the one in its Expanded subfolder. Any file of that name in
                // CustomWallpaperDirectory is deleted first. A failed delete or copy is logged,
                // and the setting is still updated.
                if (e.ScaleImage)
                {
                  try
                  {
                    File.Delete(KeyTouchApplication.CustomWallpaperDirectory + imageFileName);
                    File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + imageFileName, KeyTouchApplication.CustomWallpaperDirectory + imageFileName);
                  }
                  catch (Exception ex)
                  {
                    KeyTouchApplication.Log(ex.ToString());
                  }
                }
                else
                {
                  try
                  {
                    File.Delete(KeyTouchApplication.CustomWallpaperDirectory + imageFileName);
                    File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + "Expanded\\" + imageFileName,
                      KeyTouchApplication.CustomWallpaperDirectory + imageFileName);
                  }
                  catch (Exception ex)
                  {
                    KeyTouchApplication.Log(ex.ToString());
                  }
                }


                // Saves the name, rebuilds the background, and queues each listed device for
                // refresh with its buffers invalidated. This step is skipped when the devices list
                // or its Devices is null.
                KeyTouchApplication.Desktop.ConfigChangedRebuildBinary = true;
                KeyTouchApplication.UserSettings.Background = imageFileName;
                KeyTouchApplication.Desktop.UpdateBackground();
                if (KeyTouchApplication.Desktop.DevicesListWidget != null && KeyTouchApplication.Desktop.DevicesListWidget.Devices !=null) 
                {
                  for (int i=0;i < KeyTouchApplication.Desktop.DevicesListWidget.Devices.Count; i++)
                  {
                    KeyTouchApplication.AddDeviceToRefresh(KeyTouchApplication.Desktop.DevicesListWidget.Devices[i]);
                    KeyTouchApplication.Desktop.DevicesListWidget.Devices[i].InvalidateBuffers(true, true, false);
                  }
                }
                if (KeyTouchApplication.Desktop.Paused)
                {
                  KeyTouchApplication.Desktop.Paused = false;
                }
              }).Start();

        }
      }
      else
      {
        KeyTouchApplication.Desktop.Paused = true;
        KeyTouchApplication.Desktop.Refresh();
        new Thread(
            () =>
            {
              // For a non-USB pick, the cached bitmap for the target path is dropped and a 200 ms
              // wait follows before the file is replaced. The rest mirrors the USB path from the
              // copy onwards.
              ResourceManager.RemoveBitmap(KeyTouchApplication.CustomWallpaperDirectory + imageFileName);
              System.Threading.Thread.Sleep(200);
              if (e.ScaleImage)
              {
                try
                {
                  File.Delete(KeyTouchApplication.CustomWallpaperDirectory + imageFileName);
                  File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + imageFileName, KeyTouchApplication.CustomWallpaperDirectory + imageFileName);
                }
                catch (Exception ex)
                {
                  KeyTouchApplication.Log(ex.ToString());
                }
              }
              else
              {
                try
                {
                  File.Delete(KeyTouchApplication.CustomWallpaperDirectory + imageFileName);
                  File.Copy(KeyTouchApplication.CustomWallpaperDirectoryForDevice + "Expanded\\" + imageFileName,
                    KeyTouchApplication.CustomWallpaperDirectory + imageFileName);
                }
                catch (Exception ex)
                {
                  KeyTouchApplication.Log(ex.ToString());
                }
              }


              KeyTouchApplication.Desktop.ConfigChangedRebuildBinary = true;
              KeyTouchApplication.UserSettings.Background = imageFileName;
              KeyTouchApplication.Desktop.UpdateBackground();

              if (KeyTouchApplication.Desktop.DevicesListWidget != null && KeyTouchApplication.Desktop.DevicesListWidget.Devices != null)
              {
                for (int i = 0; i < KeyTouchApplication.Desktop.DevicesListWidget.Devices.Count; i++)
                {
                  KeyTouchApplication.AddDeviceToRefresh(KeyTouchApplication.Desktop.DevicesListWidget.Devices[i]);
                  KeyTouchApplication.Desktop.DevicesListWidget.Devices[i].InvalidateBuffers(true, true, false);
                }
              }
              if (KeyTouchApplication.Desktop.Paused)
              {
                KeyTouchApplication.Desktop.Paused = false;
              }

            }).Start();
      }
      (this.Parent as ViewContainerWidget).SelectedWidgetIndex = 0;
    }

    /// <summary>
    /// Writes two JPEGs named imageGeneratedName for each of 5L, 5P and 8L. The one in the layout
    /// folder comes from ResizeBitmapWithScale, and the one in its Expanded subfolder from
    /// ResizeBitmap. Each has that layout's BlackFilter drawn over it. The source is read fully
    /// into memory first. Any exception propagates to the caller, whose thread logs it.
    /// </summary>
    private void GenerateAllImage(string selectedImage, string imageGeneratedName)
    {
      Bitmap bitmapModified;
      Bitmap bitmapMemory = new Bitmap(new MemoryStream(File.ReadAllBytes(selectedImage)));
      // CreateDirectory also creates the layout folder above each Expanded folder when that folder
      // is missing.
      if (!Directory.Exists(KeyTouchApplication.CustomWallpaperDirectory + "5L\\Expanded\\"))
      {
        Directory.CreateDirectory(KeyTouchApplication.CustomWallpaperDirectory + "5L\\Expanded\\");
      }
      if (!Directory.Exists(KeyTouchApplication.CustomWallpaperDirectory + "5P\\Expanded\\"))
      {
        Directory.CreateDirectory(KeyTouchApplication.CustomWallpaperDirectory + "5P\\Expanded\\");
      }
      if (!Directory.Exists(KeyTouchApplication.CustomWallpaperDirectory + "8L\\Expanded\\"))
      {
        Directory.CreateDirectory(KeyTouchApplication.CustomWallpaperDirectory + "8L\\Expanded\\");
      }

      //5Landscape

      Size panelSize = new Size(420, 272);
      AlphaImage blackFilter = ResourceManager.GetAlphaImage(KeyTouchApplication.ApplicationDirectory + "Skins5L\\BlackFilter.png");

      bitmapModified = ResourceManager.ResizeBitmapWithScale(bitmapMemory, panelSize);
      using (Graphics gx = Graphics.FromImage(bitmapModified))
      {
        blackFilter.Draw(
            gx, new Rectangle(0, 0, 480, 272));
        using (Stream stream = File.Create(KeyTouchApplication.CustomWallpaperDirectory + "5L\\" + imageGeneratedName)) bitmapModified.Save(stream, ImageFormat.Jpeg);
      }
      // Each intermediate bitmap is disposed before the next one is created, and the source bitmap
      // is disposed after the last save.
      bitmapModified.Dispose();
      bitmapModified = ResourceManager.ResizeBitmap(bitmapMemory, panelSize);
      using (Graphics gx = Graphics.FromImage(bitmapModified))
      {
        blackFilter.Draw(
            gx, new Rectangle(0, 0, 480, 272));
        using (Stream stream = File.Create(KeyTouchApplication.CustomWallpaperDirectory + "5L\\Expanded\\" + imageGeneratedName)) bitmapModified.Save(stream, ImageFormat.Jpeg);
      }

      //5Portrait
      panelSize = new Size(272, 420);
      blackFilter = ResourceManager.GetAlphaImage(KeyTouchApplication.ApplicationDirectory + "Skins5P\\BlackFilter.png");
      bitmapModified.Dispose();
      bitmapModified = ResourceManager.ResizeBitmapWithScale(bitmapMemory, panelSize);
      using (Graphics gx = Graphics.FromImage(bitmapModified))
      {
        blackFilter.Draw(
            gx, new Rectangle(0, 0, 272, 480));
        using (Stream stream = File.Create(KeyTouchApplication.CustomWallpaperDirectory + "5P\\" + imageGeneratedName)) bitmapModified.Save(stream, ImageFormat.Jpeg);
      }
      bitmapModified.Dispose();
      bitmapModified = ResourceManager.ResizeBitmap(bitmapMemory, panelSize);
      using (Graphics gx = Graphics.FromImage(bitmapModified))
      {
        blackFilter.Draw(
            gx, new Rectangle(0, 0, 272, 480));
        using (Stream stream = File.Create(KeyTouchApplication.CustomWallpaperDirectory + "5P\\Expanded\\" + imageGeneratedName)) bitmapModified.Save(stream, ImageFormat.Jpeg);
      }

      //8Landscape

      panelSize = new Size(800, 430);
      blackFilter = ResourceManager.GetAlphaImage(KeyTouchApplication.ApplicationDirectory + "Skins8L\\BlackFilter.png");
      bitmapModified.Dispose();
      bitmapModified = ResourceManager.ResizeBitmapWithScale(bitmapMemory, panelSize);
      using (Graphics gx = Graphics.FromImage(bitmapModified))
      {
        blackFilter.Draw(
            gx, new Rectangle(0, 0, 800, 480));
        using (Stream stream = File.Create(KeyTouchApplication.CustomWallpaperDirectory + "8L\\" + imageGeneratedName)) bitmapModified.Save(stream, ImageFormat.Jpeg);
      }
      bitmapModified.Dispose();
      bitmapModified = ResourceManager.ResizeBitmap(bitmapMemory, panelSize);
      using (Graphics gx = Graphics.FromImage(bitmapModified))
      {
        blackFilter.Draw(
            gx, new Rectangle(0, 0, 800, 480));
        using (Stream stream = File.Create(KeyTouchApplication.CustomWallpaperDirectory + "8L\\Expanded\\" + imageGeneratedName)) bitmapModified.Save(stream, ImageFormat.Jpeg);
      }

      bitmapModified.Dispose();
      bitmapMemory.Dispose();

    }

    /// <summary>
    /// Returns the first name from b000.jpg to b254.jpg that does not exist in
    /// CustomWallpaperDirectory; "D3" pads the index to three digits. When b000.jpg and b001.jpg
    /// exist, the result is b002.jpg. When all 255 exist, the result is an empty string.
    /// </summary>
    private string GetNewBackgroundUniqName()
    {
      for (int i = 0; i < 255; ++i)
      {
        if (File.Exists(KeyTouchApplication.CustomWallpaperDirectory + _bgPrefix + i.ToString("D3") + _bgExt) == false)
        {
          return (_bgPrefix + i.ToString("D3") + _bgExt);
        }
      }
      return string.Empty;
    }
    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// Draws only the picker, and nothing while CanDraw is false.
    /// </summary>
    public override void Draw(Graphics gx)
    {
      if (!this.CanDraw)
      {
        return;
      }

      this._imagePicker.DrawInternal(gx);
    }

    /// <summary>
    /// Unhooks the selection handler, if the picker exists, before the base dispose.
    /// </summary>
    public override void Dispose()
    {
      if (this._imagePicker != null)
        this._imagePicker.OnImageSelected -= this.ImagePicker_OnImageSelected;

      base.Dispose();
    }
    #endregion
  }
}

/*
 * Holds board-level settings (backlight, clock, time zone, LEDs, USB host, language, zone
 * borderlines, screen-saver and standby waits) and persists them by binary-serializing the whole
 * object to one file in the setup directory. The constructor starts board power, then reads a
 * saved instance from that file if it exists and copies its fields into this one; any read failure
 * leaves the field defaults. Every property setter stores its value and immediately rewrites the
 * file, and Dispose writes it once more. The clock is stored as an offset, so each read of the
 * current time is computed through BoardClock from the offset, time zone and daylight flag.
 */
namespace Braroren.KeyTouch
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Windows.Forms;
  using System.Runtime.CompilerServices;
  using System.Runtime.Serialization.Formatters.Binary;

  using Braroren.KeyTouch;

  /// <summary>
  /// Provides the BSP interface to all BSP infos
  /// </summary>
  [Serializable]
  public class BSP : IDisposable
  {
    /// <summary>
    /// The name is appended straight to SetupFilesDirectory with no separator, so that directory
    /// string has to end with a path separator.
    /// </summary>
    private readonly string _fileName = "bsp.bin";

    private int _backlightLevel;
    private bool _backlightMode;
    private float _tempLocal = 37.0F;
    private DateTime _currentDateTime = DateTime.Now;
    private TimeSpan _clockOffset;
    private string _infoBootLoader = string.Empty;
    private string _infoOS = string.Empty;
    private string _sensorFirmware = string.Empty;
    private string _serialNumber = string.Empty;
    private bool _dayLightAdjust;
    /// <summary>
    /// The time zone list is built at construction and is replaced by the saved list whenever the
    /// file loads.
    /// </summary>
    private List<TimeZone> _timeZones = BoardClock.TimeZones();
    private TimeZone _timeZone = TimeZone.CurrentTimeZone;
    private bool _whiteLedStatus = true;
    private bool _USBHost = true;
    private bool _whiteLedMode;
    private CultureInfo _language;
    private int _onZoneBorderline;
    private int _screenSaverZoneBorderline;
    private int _ultrasonicValue;
    private uint _screenSaverWaitTimeInSeconds;
    private uint _standbyWaitTimeInSeconds;

    public BSP()
    {
      // Board power is started before and regardless of whether saved settings exist.
      BoardPower.Start();
      if (File.Exists(KeyTouchApplication.SetupFilesDirectory + _fileName))
      {
        try
        {
          Stream input_Stream = File.Open(KeyTouchApplication.SetupFilesDirectory + _fileName, FileMode.Open);
          BinaryFormatter formatter = new BinaryFormatter();
          // The file holds a complete BSP; BinaryFormatter does not run this constructor while
          // deserializing, so loading does not start board power again or reread the file.
          BSP bsp = (BSP)formatter.Deserialize(input_Stream);
          input_Stream.Close();
          _backlightLevel = bsp._backlightLevel;
          this._backlightMode = bsp._backlightMode;
          this._currentDateTime = bsp._currentDateTime;
          this._clockOffset = bsp._clockOffset;
          this._infoBootLoader = bsp._infoBootLoader;
          this._infoOS = bsp._infoOS;
          this._sensorFirmware = bsp._sensorFirmware;
          this._serialNumber = bsp._serialNumber;
          this._tempLocal = bsp._tempLocal;
          this._dayLightAdjust = bsp._dayLightAdjust;
          this._timeZone = bsp._timeZone;
          this._timeZones = bsp._timeZones;
          this._whiteLedMode = bsp._whiteLedMode;
          this._whiteLedStatus = bsp._whiteLedStatus;
          this._USBHost = bsp._USBHost;
          this._language = bsp._language;
          this._onZoneBorderline = bsp._onZoneBorderline;
          this._screenSaverZoneBorderline = bsp._screenSaverZoneBorderline;

          // This value is not taken from the file: it becomes 1 after a successful load and stays
          // 0 when no file was read.
          this._ultrasonicValue = 1;

          this._screenSaverWaitTimeInSeconds = bsp._screenSaverWaitTimeInSeconds;
          this._standbyWaitTimeInSeconds = bsp._standbyWaitTimeInSeconds;
        }
        catch (Exception) { }
      }
    }

    /// <summary>
    /// Writes the entire object over the previous file; exceptions are swallowed, so the in-memory
    /// value set by a property remains even when saving fails.
    /// </summary>
    private void SerializeThis()
    {
      try
      {
        using (Stream output_Stream = File.Create(KeyTouchApplication.SetupFilesDirectory + _fileName))
        {
          new BinaryFormatter().Serialize(output_Stream, this);
        }
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Gets or sets the backlight level.
    /// </summary>
    public int BSP_BackLightLevel
    {
      get { return _backlightLevel; }
      set
      {
        _backlightLevel = value;
        // Every assignment rewrites the whole file, even when the value is unchanged.
        SerializeThis();
      }
    }

    public int BSP_OnZoneBorderline
    {
      get { return _onZoneBorderline; }
      set
      {
        _onZoneBorderline = value;
        SerializeThis();
      }
    }

    public int BSP_ScreenSaverZoneBorderline
    {
      get { return _screenSaverZoneBorderline; }
      set
      {
        _screenSaverZoneBorderline = value;
        SerializeThis();
      }
    }

    public int BSP_UltrasonicValue
    {
      get
      {
        return _ultrasonicValue;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether backlight mode is enabled.
    /// </summary>
    public bool BSP_BackLightMode
    {
      get { return _backlightMode; }
      set
      {
        _backlightMode = value;
        SerializeThis();
      }
    }

    /// <summary>
    /// Gets the temperature local.
    /// </summary>
    public float BSP_TemperatureLocal
    {
      // Read-only here: 37.0 unless a loaded file supplied another value.
      get { return _tempLocal; }
    }

    public DateTime BSP_CurrentSystemDateTime
    {
      // Computed on each read from the stored offset rather than returning _currentDateTime, so
      // the reported time keeps advancing.
      get { return BoardClock.LocalTime(_clockOffset, _timeZone, _dayLightAdjust); }
      set
      {
        _currentDateTime = value;
        // The offset is derived with the zone and daylight flag current at this moment; changing
        // either later does not recompute it, so later reads combine the old offset with the new
        // settings.
        _clockOffset = BoardClock.ClockOffset(value, _timeZone, _dayLightAdjust);
        SerializeThis();
      }
    }

    /// <summary>
    /// Gets the BSP_ bootloader version information.
    /// </summary>
    public string BSP_PlatformInfoBootloader
    {
      // The version and serial strings have no setters here; they stay empty unless the loaded
      // file carried values.
      get { return _infoBootLoader; }
    }

    /// <summary>
    /// Gets the BSP_ operating system version information.
    /// </summary>
    public string BSP_PlatformInfoOS
    {
      get { return _infoOS; }
    }

    /// <summary>
    /// Gets the BSP_ sensor firmware version.
    /// </summary>
    public string BSP_PlatformSensorFirmware
    {
      get { return _sensorFirmware; }
    }

    /// <summary>
    /// Gets the BSP_ device serial number.
    /// </summary>
    public string BSP_SerialNumber
    {
      get { return _serialNumber; }
    }

    /// <summary>
    /// This value determines whether the clock is switched to day light saving time.
    /// </summary>
    public bool BSP_DayLightAdjust
    {
      get { return _dayLightAdjust; }
      set
      {
        _dayLightAdjust = value;
        SerializeThis();
      }
    }

    /// <summary>
    /// Returns the list itself, so changes made by callers alter the stored state but are only
    /// written on the next setter call or Dispose.
    /// </summary>
    public List<TimeZone> BSP_SystemTimeZones
    {
      get { return _timeZones; }
    }

    public TimeZone BSP_TimeZoneInformation
    {
      get { return _timeZone; }
      set
      {
        _timeZone = value;
        SerializeThis();
      }
    }

    /// <summary>
    /// Represents the White LED status
    /// </summary>
    public bool BSP_WhiteLEDStatus
    {
      get { return _whiteLedStatus; }
      set
      {
        _whiteLedStatus = value;
        SerializeThis();
      }
    }

    /// <summary>
    /// Represents the White LED mode
    /// </summary>
    public bool BSP_WhiteLEDMode
    {
      get { return _whiteLedMode; }
      set
      {
        _whiteLedMode = value;
        SerializeThis();
      }
    }

    /// <summary>
    /// Represents the USB host
    /// </summary>
    public bool BSP_USBHost
    {
      get { return _USBHost; }
      set
      {
        _USBHost = value;
        SerializeThis();
      }
    }

    /// <summary>
    /// Gets or sets the device language.
    /// </summary>
    public CultureInfo BSP_Language
    {
      get { return _language; }
      set
      {
        _language = value;
        SerializeThis();
      }
    }

    public uint BSP_ScreenSaverWaitTimeInSeconds
    {
      get { return _screenSaverWaitTimeInSeconds; }
      set
      {
        _screenSaverWaitTimeInSeconds = value;
        SerializeThis();
      }
    }

    public uint BSP_StandbyWaitTimeInSeconds
    {
      get { return _standbyWaitTimeInSeconds; }
      set
      {
        _standbyWaitTimeInSeconds = value;
        SerializeThis();
      }
    }

    #region IDisposable Members

    /// <summary>
    /// Saves the current state once more; nothing else is released.
    /// </summary>
    public void Dispose()
    {
      SerializeThis();
    }

    #endregion
  }
}

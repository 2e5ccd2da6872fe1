using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Settings of the panel kept in SetupFiles\UserSettings.xml (the "master configuration file"):
    /// the master configuration, the pages (tabs) and the devices of the desktop.
    /// The BSP_* members are the settings of the board, kept by the BSP class in SetupFiles\bsp.bin.
    /// </summary>
    /// <remarks>
    /// UserSettings.xml:
    /// <code>
    /// &lt;UserSettings version="v001"&gt;
    ///   &lt;MasterConfiguration currentResolution="1" currentOrientation="0" language="EN" background="D000.png" ... /&gt;
    ///   &lt;PageConfiguration&gt;
    ///     &lt;page pageNumber="1" pageTitle="Page 1" shortTitle="1" /&gt;
    ///   &lt;/PageConfiguration&gt;
    ///   &lt;DisplayConfiguration&gt;
    ///     &lt;device deviceposition="1" deviceid="1" name="Light" description="" category="Lighting" type="Switch" image="" wakeup="False"&gt;
    ///       &lt;parameter index="0" value="..." /&gt;
    ///     &lt;/device&gt;
    ///   &lt;/DisplayConfiguration&gt;
    /// &lt;/UserSettings&gt;
    /// </code>
    /// Enumerations are kept as numbers, booleans as "True"/"False". Positions of the devices start at 1;
    /// a cloned device has the id of its source (both drive the same KNX device).
    /// </remarks>
    public class UserSettings
    {
        #region Const

        private const string RootElementName = "UserSettings";
        private const string MasterConfigurationName = "MasterConfiguration";
        private const string PageConfigurationName = "PageConfiguration";
        private const string DisplayConfigurationName = "DisplayConfiguration";
        private const string PageElementName = "page";
        private const string DeviceElementName = "device";
        private const string ParameterElementName = "parameter";
        private const string DefaultFileVersion = "v001";
        private const int DefaultPagesNumber = 5;

        /// <summary>
        /// Master attributes kept as one character in the binary file (numbers; enumerations as their numbers).
        /// </summary>
        private static readonly string[] _binaryValueAttributes = new string[]
        {
            "currentResolution", "currentOrientation", "dateFormat", "timeFormat", "screenSaverMode", "temperatureUnit",
            "screenSaverOutTimer", "screenSaverTimerDisplayOff", "screenSaverTimerStandBy", "temperature", "trivialcommandid", "trivialcommandvalue"
        };

        /// <summary>
        /// Master attributes kept as one character 0/1 in the binary file.
        /// </summary>
        private static readonly string[] _binaryBoolAttributes = new string[]
        {
            "trivialcommand", "displayParamSecurity", "paramSecurity", "shutdownSecurity"
        };

        /// <summary>
        /// Master attributes kept as a text (one character of length then the characters) in the binary file.
        /// </summary>
        private static readonly string[] _binaryTextAttributes = new string[]
        {
            "language", "background", "screenSaverImage", "userPassword"
        };

        #endregion

        #region Fields

        private BSP _bsp;

        private List<Device> _devices;
        private List<Page> _pages;

        private string _userSettingsFileVersion = DefaultFileVersion;

        private ApplicationResolution _currentResolution = ApplicationResolution.Eight;
        private ApplicationOrientation _currentOrientation = ApplicationOrientation.Landscape;
        private int _currentWidth;
        private int _currentHeight;
        private int _devicesPerPage;

        private string _language = "EN";
        private string _background = "D000.png";
        private DateFormat _dateFormat = KeyTouchApplication._savedDateFormat;
        private TimeFormat _timeFormat = KeyTouchApplication._savedTimeFormat;

        private ScreenSaverMode _screenSaverMode = ScreenSaverMode.DateTime;
        private string _screenSaverImage = string.Empty;
        private int _screenSaverOutTimer = KeyTouchApplication._savedScreensaverouttimer;
        private int _screenSaverTimerDisplayOff = KeyTouchApplication._savedScreensavertimerdisplayoff;
        private int _screenSaverTimerStandBy = KeyTouchApplication._savedScreensavertimerstandBy;

        private int _temperature;
        private TempUnit _temperatureUnit = TempUnit.C;

        private bool _trivialCommand;
        private int _trivialCommandId;
        private int _trivialCommandValue;

        private string _userPassword = string.Empty;
        private bool _displayParamSecurityValue;
        private bool _paramSecurityValue;
        private bool _shutdownSecurityValue;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the user settings.
        /// </summary>
        /// <param name="isLoadedByPlugin">false: the master configuration is read at once from SetupFiles\UserSettings.xml
        /// (the catalog needs the resolution and the orientation before LoadDisplayConfiguration);
        /// true: nothing is read (the ETS plug-in only uses the file names and FromBinary).</param>
        public UserSettings(bool isLoadedByPlugin)
        {
            _devices = new List<Device>();
            _pages = new List<Page>();
            _bsp = new BSP();

            if (!isLoadedByPlugin)
            {
                LoadMasterConfiguration();
            }
        }

        #endregion

        #region File names

        public string UserSettingsFileName
        {
            get { return "UserSettings.xml"; }
        }

        public string UserSettingsWorkingFileName
        {
            get { return "UserSettingsWorking.xml"; }
        }

        public string UserSettingsFileBinName
        {
            get { return "UserSettingsBin.txt"; }
        }

        public string UserSettingsFileArchName
        {
            get { return "UserSettingsBinArchive.txt"; }
        }

        public string UserSettingsFileBinExtractName
        {
            get { return "UserSettingsBinExtract.xml"; }
        }

        /// <summary>
        /// Marker file left in SetupFiles by FactoryReset, handled at the next start.
        /// </summary>
        public string FactoryResetName
        {
            get { return "FactoryReset.txt"; }
        }

        /// <summary>
        /// Version of the file UserSettings.xml.
        /// </summary>
        public string UserSettingsFileVersion
        {
            get { return _userSettingsFileVersion; }
        }

        #endregion

        #region Display

        public ApplicationResolution CurrentResolution
        {
            get { return _currentResolution; }
        }

        public ApplicationOrientation CurrentOrientation
        {
            get
            {
                return _currentOrientation;
            }
            set
            {
                if (value != _currentOrientation)
                {
                    _currentOrientation = value;
                    SaveMasterConfiguration("currentOrientation", ((int)value).ToString());
                }
            }
        }

        /// <summary>
        /// Width of the screen, set by the application from the resolution and the orientation.
        /// </summary>
        public int CurrentWidth
        {
            get { return _currentWidth; }
            set { _currentWidth = value; }
        }

        /// <summary>
        /// Height of the screen, set by the application from the resolution and the orientation.
        /// </summary>
        public int CurrentHeight
        {
            get { return _currentHeight; }
            set { _currentHeight = value; }
        }

        /// <summary>
        /// Number of devices shown on a page, set by the application from the resolution and the orientation.
        /// </summary>
        public int DevicesPerPage
        {
            get { return _devicesPerPage; }
            set { _devicesPerPage = value; }
        }

        /// <summary>
        /// File name of the wallpaper.
        /// </summary>
        public string Background
        {
            get
            {
                return _background;
            }
            set
            {
                if (value != _background)
                {
                    _background = value;
                    SaveMasterConfiguration("background", value);
                }
            }
        }

        /// <summary>
        /// Code of the language ("Lang" of Translation.xml). Changing it reloads the translations.
        /// </summary>
        public string Language
        {
            get
            {
                return _language;
            }
            set
            {
                if (value != _language)
                {
                    _language = value;
                    SaveMasterConfiguration("language", value);
                    if (KeyTouchApplication.Translation != null)
                    {
                        KeyTouchApplication.Translation.Language = value;
                    }
                }
            }
        }

        public DateFormat DateFormat
        {
            get
            {
                return _dateFormat;
            }
            set
            {
                if (value != _dateFormat)
                {
                    _dateFormat = value;
                    SaveMasterConfiguration("dateFormat", ((int)value).ToString());
                }
            }
        }

        public TimeFormat TimeFormat
        {
            get
            {
                return _timeFormat;
            }
            set
            {
                if (value != _timeFormat)
                {
                    _timeFormat = value;
                    SaveMasterConfiguration("timeFormat", ((int)value).ToString());
                }
            }
        }

        #endregion

        #region Screen saver

        public ScreenSaverMode ScreenSaverMode
        {
            get
            {
                return _screenSaverMode;
            }
            set
            {
                if (value != _screenSaverMode)
                {
                    _screenSaverMode = value;
                    SaveMasterConfiguration("screenSaverMode", ((int)value).ToString());
                }
            }
        }

        /// <summary>
        /// File name of the image shown by the screen saver (ScreenSaverMode.Image).
        /// </summary>
        public string ScreenSaverImage
        {
            get
            {
                return _screenSaverImage;
            }
            set
            {
                if (value != _screenSaverImage)
                {
                    _screenSaverImage = value;
                    SaveMasterConfiguration("screenSaverImage", value);
                }
            }
        }

        /// <summary>
        /// Delay in seconds of the quick action when leaving the screen saver.
        /// </summary>
        public int ScreenSaverOutTimer
        {
            get
            {
                return _screenSaverOutTimer;
            }
            set
            {
                if (value != _screenSaverOutTimer)
                {
                    _screenSaverOutTimer = value;
                    SaveMasterConfiguration("screenSaverOutTimer", value.ToString());
                }
            }
        }

        public int ScreenSaverTimerDisplayOff
        {
            get { return _screenSaverTimerDisplayOff; }
        }

        public int ScreenSaverTimerStandBy
        {
            get { return _screenSaverTimerStandBy; }
        }

        #endregion

        #region Temperature

        /// <summary>
        /// Id of the device giving the temperature, 0 for the local sensor.
        /// </summary>
        public int Temperature
        {
            get
            {
                return _temperature;
            }
            set
            {
                if (value != _temperature)
                {
                    _temperature = value;
                    SaveMasterConfiguration("temperature", value.ToString());
                }
            }
        }

        public TempUnit TemperatureUnit
        {
            get
            {
                return _temperatureUnit;
            }
            set
            {
                if (value != _temperatureUnit)
                {
                    _temperatureUnit = value;
                    SaveMasterConfiguration("temperatureUnit", ((int)value).ToString());
                }
            }
        }

        #endregion

        #region Trivial command (quick action)

        public bool TrivialCommand
        {
            get
            {
                return _trivialCommand;
            }
            set
            {
                if (value != _trivialCommand)
                {
                    _trivialCommand = value;
                    SaveMasterConfiguration("trivialcommand", value.ToString());
                }
            }
        }

        /// <summary>
        /// Id of the device of the quick action.
        /// </summary>
        public int TrivialCommandId
        {
            get
            {
                return _trivialCommandId;
            }
            set
            {
                if (value != _trivialCommandId)
                {
                    _trivialCommandId = value;
                    SaveMasterConfiguration("trivialcommandid", value.ToString());
                }
            }
        }

        /// <summary>
        /// Index of the quick action in the TrivialCommands of the device.
        /// </summary>
        public int Trivialcommandvalue
        {
            get
            {
                return _trivialCommandValue;
            }
            set
            {
                if (value != _trivialCommandValue)
                {
                    _trivialCommandValue = value;
                    SaveMasterConfiguration("trivialcommandvalue", value.ToString());
                }
            }
        }

        #endregion

        #region Security

        /// <summary>
        /// MD5 hash of the user password, empty when no password was created.
        /// </summary>
        public string UserPassword
        {
            get
            {
                return _userPassword;
            }
            set
            {
                if (value != _userPassword)
                {
                    _userPassword = value;
                    SaveMasterConfiguration("userPassword", value);
                }
            }
        }

        public bool DisplayParamSecurityValue
        {
            get
            {
                return _displayParamSecurityValue;
            }
            set
            {
                if (value != _displayParamSecurityValue)
                {
                    _displayParamSecurityValue = value;
                    SaveMasterConfiguration("displayParamSecurity", value.ToString());
                }
            }
        }

        public bool ParamSecurityValue
        {
            get
            {
                return _paramSecurityValue;
            }
            set
            {
                if (value != _paramSecurityValue)
                {
                    _paramSecurityValue = value;
                    SaveMasterConfiguration("paramSecurity", value.ToString());
                }
            }
        }

        public bool ShutdownSecurityValue
        {
            get
            {
                return _shutdownSecurityValue;
            }
            set
            {
                if (value != _shutdownSecurityValue)
                {
                    _shutdownSecurityValue = value;
                    SaveMasterConfiguration("shutdownSecurity", value.ToString());
                }
            }
        }

        #endregion

        #region Devices and pages

        /// <summary>
        /// Devices of the desktop, in the order of their position.
        /// </summary>
        public List<Device> Devices
        {
            get { return _devices; }
        }

        /// <summary>
        /// Pages (tabs) of the desktop.
        /// </summary>
        public List<Page> Pages
        {
            get { return _pages; }
        }

        /// <summary>
        /// Gives the devices having this id (a device and its clones).
        /// </summary>
        public List<Device> GetDeviceById(int deviceId)
        {
            return _devices.FindAll(d => d.DeviceId == deviceId);
        }

        /// <summary>
        /// Gives the devices that can give the temperature (id, name), one per id.
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> GetTemperatureList()
        {
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            foreach (Device device in _devices)
            {
                if ((device.IndicatorsValues.ContainsKey("DP_TEMP_ROOM") || device.IndicatorsValues.ContainsKey("DP_TEMP_X"))
                    && !list.Exists(item => item.Key == device.DeviceId))
                {
                    list.Add(new KeyValuePair<int, string>(device.DeviceId, device.Name));
                }
            }
            return list;
        }

        #endregion

        #region BSP

        public int BSP_BackLightLevel
        {
            get { return _bsp.BSP_BackLightLevel; }
            set { _bsp.BSP_BackLightLevel = value; }
        }

        public bool BSP_BackLightMode
        {
            get { return _bsp.BSP_BackLightMode; }
            set { _bsp.BSP_BackLightMode = value; }
        }

        public DateTime BSP_CurrentSystemDateTime
        {
            get { return _bsp.BSP_CurrentSystemDateTime; }
            set { _bsp.BSP_CurrentSystemDateTime = value; }
        }

        public TimeZone BSP_CurrentTimeZone
        {
            get { return _bsp.BSP_TimeZoneInformation; }
            set { _bsp.BSP_TimeZoneInformation = value; }
        }

        public List<TimeZone> BSP_SystemTimeZones
        {
            get { return _bsp.BSP_SystemTimeZones; }
        }

        public bool BSP_DayLightAdjust
        {
            get { return _bsp.BSP_DayLightAdjust; }
            set { _bsp.BSP_DayLightAdjust = value; }
        }

        public CultureInfo BSP_Language
        {
            get { return _bsp.BSP_Language; }
            set { _bsp.BSP_Language = value; }
        }

        public int BSP_OnZoneBorderline
        {
            get { return _bsp.BSP_OnZoneBorderline; }
            set { _bsp.BSP_OnZoneBorderline = value; }
        }

        public int BSP_ScreenSaverZoneBorderline
        {
            get { return _bsp.BSP_ScreenSaverZoneBorderline; }
            set { _bsp.BSP_ScreenSaverZoneBorderline = value; }
        }

        public string BSP_PlatformInfoBootloader
        {
            get { return _bsp.BSP_PlatformInfoBootloader; }
        }

        public string BSP_PlatformInfoOS
        {
            get { return _bsp.BSP_PlatformInfoOS; }
        }

        public string BSP_PlatformSensorFirmware
        {
            get { return _bsp.BSP_PlatformSensorFirmware; }
        }

        public string BSP_SerialNumber
        {
            get { return _bsp.BSP_SerialNumber; }
        }

        public uint BSP_ScreenSaverWaitTimeInSeconds
        {
            get { return _bsp.BSP_ScreenSaverWaitTimeInSeconds; }
            set { _bsp.BSP_ScreenSaverWaitTimeInSeconds = value; }
        }

        public uint BSP_StandbyWaitTimeInSeconds
        {
            get { return _bsp.BSP_StandbyWaitTimeInSeconds; }
            set { _bsp.BSP_StandbyWaitTimeInSeconds = value; }
        }

        public float BSP_TemperatureLocal
        {
            get { return _bsp.BSP_TemperatureLocal; }
        }

        public bool BSP_USBHost
        {
            get { return _bsp.BSP_USBHost; }
            set { _bsp.BSP_USBHost = value; }
        }

        public bool BSP_WhiteLEDStatus
        {
            get { return _bsp.BSP_WhiteLEDStatus; }
            set { _bsp.BSP_WhiteLEDStatus = value; }
        }

        public bool BSP_WhiteLEDMode
        {
            get { return _bsp.BSP_WhiteLEDMode; }
            set { _bsp.BSP_WhiteLEDMode = value; }
        }

        #endregion

        #region Loading

        /// <summary>
        /// Loads the pages and the devices of SetupFiles\UserSettings.xml and registers the devices on the KNX side.
        /// </summary>
        /// <returns>0: done;
        /// 1: the file cannot be read;
        /// 2: the KNX configuration (TranscodageKnxCfg.xml) cannot be loaded, the configuration is to be rebuilt from the binary file;
        /// 3: the same while restoring from USB, the previous configuration is to be taken back from the binary file;
        /// 4: the KNX library (the catalog) cannot be loaded;
        /// 5: a device cannot be loaded on the KNX side;
        /// 6: the KNX configuration holds devices that the file does not hold;
        /// 13: the file does not exist.</returns>
        public int LoadDisplayConfiguration(InitializationMode initMode)
        {
            string fileName = KeyTouchApplication.SetupFilesDirectory + UserSettingsFileName;
            List<string[]> knxTypes = new List<string[]>();
            List<int> loadedIds = new List<int>();
            int result = 0;

            _devices.Clear();
            _pages.Clear();

            if (!File.Exists(fileName))
            {
                return 13;
            }

            try
            {
                XmlDocument dom = new XmlDocument();
                dom.XmlResolver = null;
                dom.Load(fileName);

                ReadMasterConfiguration(dom);

                foreach (XmlNode node in GetSection(dom, PageConfigurationName).SelectNodes(PageElementName))
                {
                    XmlElement element = (XmlElement)node;
                    _pages.Add(new Page(
                        int.Parse(element.GetAttribute("pageNumber")),
                        element.GetAttribute("pageTitle"),
                        element.GetAttribute("shortTitle")));
                }

                foreach (XmlElement element in GetDeviceElements(dom))
                {
                    string category = element.GetAttribute("category");
                    string type = element.GetAttribute("type");
                    Device device = new Device(
                        int.Parse(element.GetAttribute("deviceposition")),
                        int.Parse(element.GetAttribute("deviceid")),
                        element.GetAttribute("name"),
                        element.GetAttribute("description"),
                        element.GetAttribute("image"),
                        ParseBool(element.GetAttribute("wakeup")),
                        KeyTouchApplication.DeviceCatalog.GetDeviceDescriptor(category, type));

                    foreach (XmlNode parameter in element.SelectNodes(ParameterElementName))
                    {
                        SetParameterValue(device, ((XmlElement)parameter).GetAttribute("index"), ((XmlElement)parameter).GetAttribute("value"));
                    }

                    _devices.Add(device);
                    knxTypes.Add(new string[] { category, type });
                }
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.LoadDisplayConfiguration", e);
                return (initMode == InitializationMode.FromUSB) ? 3 : 1;
            }

            if (!KeyTouchApplication.Com_InitTranscodageKnx())
            {
                return 4;
            }

            if (KeyTouchApplication.Com_InitBackUpContext(initMode) != 0)
            {
                return (initMode == InitializationMode.FromUSB) ? 3 : 2;
            }

            for (int i = 0; i < _devices.Count; i++)
            {
                // a clone shares the KNX device of its source
                if (!loadedIds.Contains(_devices[i].DeviceId))
                {
                    loadedIds.Add(_devices[i].DeviceId);
                    if (!LoadKnxDevice(knxTypes[i][0], knxTypes[i][1], _devices[i].DeviceId))
                    {
                        KeyTouchApplication.Log("UserSettings.LoadDisplayConfiguration: KNX loading failed for device " + _devices[i].DeviceId);
                        result = 5;
                    }
                }
            }

            if ((result == 0) && !KeyTouchApplication.Com_CheckIfInitDllContextIsOk())
            {
                result = 6;
            }

            return result;
        }

        /// <summary>
        /// Loads a device from the KNX configuration. When the KNX configuration holds no (more) device,
        /// the device is new for the KNX side and is registered there as AddDevice does.
        /// </summary>
        private static bool LoadKnxDevice(string category, string type, int deviceId)
        {
            try
            {
                if (KeyTouchApplication.Com_CheckIfInitDllContextIsOk())
                {
                    return KeyTouchApplication.Com_AddDevice(category, type, deviceId);
                }

                bool groupAddressError;
                return KeyTouchApplication.Com_LoadDeviceFromXmlConfigurationFile(category, type, deviceId, out groupAddressError);
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.LoadKnxDevice", e);
                return false;
            }
        }

        /// <summary>
        /// Reads the master configuration of the file, if it can be read (the values stay as they are otherwise).
        /// </summary>
        private void LoadMasterConfiguration()
        {
            string fileName = KeyTouchApplication.SetupFilesDirectory + UserSettingsFileName;

            try
            {
                if (File.Exists(fileName))
                {
                    XmlDocument dom = new XmlDocument();
                    dom.XmlResolver = null;
                    dom.Load(fileName);
                    ReadMasterConfiguration(dom);
                }
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.LoadMasterConfiguration", e);
            }
        }

        private void ReadMasterConfiguration(XmlDocument dom)
        {
            if (dom.DocumentElement.HasAttribute("version"))
            {
                _userSettingsFileVersion = dom.DocumentElement.GetAttribute("version");
            }

            foreach (XmlAttribute attribute in GetSection(dom, MasterConfigurationName).Attributes)
            {
                string value = attribute.Value;
                switch (attribute.Name)
                {
                    case "currentResolution":
                        _currentResolution = (ApplicationResolution)Enum.Parse(typeof(ApplicationResolution), value, true);
                        break;
                    case "currentOrientation":
                        _currentOrientation = (ApplicationOrientation)Enum.Parse(typeof(ApplicationOrientation), value, true);
                        break;
                    case "language":
                        _language = value;
                        break;
                    case "background":
                        _background = value;
                        break;
                    case "dateFormat":
                        _dateFormat = (DateFormat)Enum.Parse(typeof(DateFormat), value, true);
                        break;
                    case "timeFormat":
                        _timeFormat = (TimeFormat)Enum.Parse(typeof(TimeFormat), value, true);
                        break;
                    case "screenSaverMode":
                        _screenSaverMode = (ScreenSaverMode)Enum.Parse(typeof(ScreenSaverMode), value, true);
                        break;
                    case "screenSaverImage":
                        _screenSaverImage = value;
                        break;
                    case "screenSaverOutTimer":
                        _screenSaverOutTimer = int.Parse(value);
                        break;
                    case "screenSaverTimerDisplayOff":
                        _screenSaverTimerDisplayOff = int.Parse(value);
                        break;
                    case "screenSaverTimerStandBy":
                        _screenSaverTimerStandBy = int.Parse(value);
                        break;
                    case "temperature":
                        _temperature = int.Parse(value);
                        break;
                    case "temperatureUnit":
                        _temperatureUnit = (TempUnit)Enum.Parse(typeof(TempUnit), value, true);
                        break;
                    case "trivialcommand":
                        _trivialCommand = ParseBool(value);
                        break;
                    case "trivialcommandid":
                        _trivialCommandId = int.Parse(value);
                        break;
                    case "trivialcommandvalue":
                        _trivialCommandValue = int.Parse(value);
                        break;
                    case "userPassword":
                        _userPassword = value;
                        break;
                    case "displayParamSecurity":
                        _displayParamSecurityValue = ParseBool(value);
                        break;
                    case "paramSecurity":
                        _paramSecurityValue = ParseBool(value);
                        break;
                    case "shutdownSecurity":
                        _shutdownSecurityValue = ParseBool(value);
                        break;
                }
            }
        }

        /// <summary>
        /// Values of all the master attributes, as they are in memory.
        /// </summary>
        private Dictionary<string, string> GetMasterValues()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();

            values["currentResolution"] = ((int)_currentResolution).ToString();
            values["currentOrientation"] = ((int)_currentOrientation).ToString();
            values["language"] = _language;
            values["background"] = _background;
            values["dateFormat"] = ((int)_dateFormat).ToString();
            values["timeFormat"] = ((int)_timeFormat).ToString();
            values["screenSaverMode"] = ((int)_screenSaverMode).ToString();
            values["screenSaverImage"] = _screenSaverImage;
            values["screenSaverOutTimer"] = _screenSaverOutTimer.ToString();
            values["screenSaverTimerDisplayOff"] = _screenSaverTimerDisplayOff.ToString();
            values["screenSaverTimerStandBy"] = _screenSaverTimerStandBy.ToString();
            values["temperature"] = _temperature.ToString();
            values["temperatureUnit"] = ((int)_temperatureUnit).ToString();
            values["trivialcommand"] = _trivialCommand.ToString();
            values["trivialcommandid"] = _trivialCommandId.ToString();
            values["trivialcommandvalue"] = _trivialCommandValue.ToString();
            values["userPassword"] = _userPassword;
            values["displayParamSecurity"] = _displayParamSecurityValue.ToString();
            values["paramSecurity"] = _paramSecurityValue.ToString();
            values["shutdownSecurity"] = _shutdownSecurityValue.ToString();

            return values;
        }

        #endregion

        #region Saving

        /// <summary>
        /// Sets an attribute of the master configuration in the file.
        /// </summary>
        /// <returns>true if the file was saved</returns>
        public bool SaveMasterConfiguration(string attributeName, string value)
        {
            try
            {
                XmlDocument dom = LoadWorkingDocument();
                GetSection(dom, MasterConfigurationName).SetAttribute(attributeName, value);
                SaveWorkingDocument(dom);
                return true;
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.SaveMasterConfiguration", e);
                return false;
            }
        }

        /// <summary>
        /// Sets an attribute of the device at this position in the file.
        /// </summary>
        /// <returns>true if the file was saved</returns>
        public bool SaveDisplayConfiguration(int devicePosition, string attributeName, string value)
        {
            try
            {
                XmlDocument dom = LoadWorkingDocument();
                XmlElement element = GetDeviceElements(dom).Find(e => GetPosition(e) == devicePosition);
                if (element == null)
                {
                    return false;
                }
                element.SetAttribute(attributeName, value);
                SaveWorkingDocument(dom);
                return true;
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.SaveDisplayConfiguration", e);
                return false;
            }
        }

        /// <summary>
        /// Sets the value of a parameter of the device (and of its clones) in the file and in memory:
        /// the value also becomes the label of the elements the parameter is for.
        /// </summary>
        /// <returns>true if the file was saved</returns>
        public bool SaveParameterValue(int deviceId, int parameterIndex, string value)
        {
            string index = parameterIndex.ToString();

            foreach (Device device in GetDeviceById(deviceId))
            {
                SetParameterValue(device, index, value);
            }

            try
            {
                XmlDocument dom = LoadWorkingDocument();
                foreach (XmlElement element in GetDeviceElements(dom))
                {
                    if (element.GetAttribute("deviceid") == deviceId.ToString())
                    {
                        XmlElement parameter = (XmlElement)element.SelectSingleNode(ParameterElementName + "[@index='" + index + "']");
                        if (parameter == null)
                        {
                            parameter = dom.CreateElement(ParameterElementName);
                            parameter.SetAttribute("index", index);
                            element.AppendChild(parameter);
                        }
                        parameter.SetAttribute("value", value);
                    }
                }
                SaveWorkingDocument(dom);
                return true;
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.SaveParameterValue", e);
                return false;
            }
        }

        /// <summary>
        /// Keeps the value of a parameter of the device and gives it to the elements the parameter is for
        /// (catalog "forElementID"), as their label or, for a pulse, as its period (catalog "attribute").
        /// </summary>
        private static void SetParameterValue(Device device, string index, string value)
        {
            device.ParametersValues[index] = value;

            foreach (ParameterDescriptor parameter in device.Descriptor.Parameters)
            {
                if ((parameter.Index == index) && !(parameter is ListParameterKNXDescriptor) && (parameter.ForElementId != null))
                {
                    bool isPeriod = string.Equals(parameter.Attribute, "period", StringComparison.OrdinalIgnoreCase);
                    bool isLabel = string.Equals(parameter.Attribute, "label", StringComparison.OrdinalIgnoreCase);

                    foreach (string id in parameter.ForElementId.Split(';', '.'))
                    {
                        foreach (ActionDescriptor action in device.Descriptor.Actions)
                        {
                            ButtonActionDescriptor button = action as ButtonActionDescriptor;
                            if ((button != null) && (button.ActionId == id))
                            {
                                if (isLabel)
                                {
                                    button.Label = value;
                                }
                                else if (isPeriod && (button is PulseActionDescriptor))
                                {
                                    ((PulseActionDescriptor)button).Period = ConvertionHelper.StringToFloat(value);
                                }
                            }
                        }
                        if (isLabel)
                        {
                            foreach (LabelDescriptor label in device.Descriptor.Labels)
                            {
                                if (label.LabelID == id)
                                {
                                    label.Label = value;
                                }
                            }
                            foreach (IndicatorDescriptor indicator in device.Descriptor.Indicators)
                            {
                                if (indicator.IndicatorID == id)
                                {
                                    indicator.Label = value;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Devices management

        /// <summary>
        /// Adds a device of the catalog at the end of the desktop and registers it on the KNX side.
        /// </summary>
        /// <returns>the new device, null if it could not be added</returns>
        public Device AddDevice(int deviceId, string category, string type)
        {
            // the id the screen proposes (number of devices + 1) may be in use after a removal: the next free one is taken
            while (_devices.Exists(d => d.DeviceId == deviceId))
            {
                deviceId++;
            }

            if (!KeyTouchApplication.Com_AddDevice(category, type, deviceId))
            {
                return null;
            }

            try
            {
                DeviceDescriptor descriptor = KeyTouchApplication.DeviceCatalog.GetDeviceDescriptor(category, type);
                Device device = new Device(_devices.Count + 1, deviceId, descriptor.DefaultName ?? string.Empty, string.Empty, descriptor.Image ?? string.Empty, false, descriptor);

                XmlDocument dom = LoadWorkingDocument();
                XmlElement element = dom.CreateElement(DeviceElementName);
                element.SetAttribute("deviceposition", device.DevicePosition.ToString());
                element.SetAttribute("deviceid", deviceId.ToString());
                element.SetAttribute("name", device.Name);
                element.SetAttribute("description", device.Description);
                element.SetAttribute("category", category);
                element.SetAttribute("type", type);
                element.SetAttribute("image", device.Image);
                element.SetAttribute("wakeup", device.WakeUp.ToString());
                GetSection(dom, DisplayConfigurationName).AppendChild(element);
                SaveWorkingDocument(dom);

                _devices.Add(device);
                return device;
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.AddDevice", e);
                KeyTouchApplication.Com_RemoveDevice(deviceId);
                return null;
            }
        }

        /// <summary>
        /// Clones the device at a position. The clone shares the id (and so the KNX device) of its source,
        /// the devices from the new position on move one position further.
        /// </summary>
        /// <returns>the clone, null if it could not be made</returns>
        public Device CloneDevice(int devicePosition, int newDevicePosition)
        {
            try
            {
                Device source = _devices.Find(d => d.DevicePosition == devicePosition);
                XmlDocument dom = LoadWorkingDocument();
                List<XmlElement> elements = GetDeviceElements(dom);
                XmlElement sourceElement = elements.Find(e => GetPosition(e) == devicePosition);
                if ((source == null) || (sourceElement == null))
                {
                    return null;
                }

                DeviceDescriptor descriptor = KeyTouchApplication.DeviceCatalog.GetDeviceDescriptor(sourceElement.GetAttribute("category"), sourceElement.GetAttribute("type"));
                Device clone = new Device(newDevicePosition, source.DeviceId, source.Name, source.Description, source.Image, source.WakeUp, descriptor,
                    new Dictionary<string, string>(source.IndicatorsValues), new Dictionary<string, string>());
                foreach (KeyValuePair<string, string> parameter in source.ParametersValues)
                {
                    SetParameterValue(clone, parameter.Key, parameter.Value);
                }

                elements.Insert(newDevicePosition - 1, (XmlElement)sourceElement.CloneNode(true));
                _devices.Insert(newDevicePosition - 1, clone);
                Renumber(dom, elements);
                SaveWorkingDocument(dom);

                return clone;
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.CloneDevice", e);
                return null;
            }
        }

        /// <summary>
        /// Removes the device at a position; the following devices move one position back.
        /// The KNX device is removed with the last device having its id.
        /// </summary>
        /// <returns>true if the file was saved</returns>
        public bool RemoveDevice(int devicePosition)
        {
            try
            {
                Device device = _devices.Find(d => d.DevicePosition == devicePosition);
                XmlDocument dom = LoadWorkingDocument();
                List<XmlElement> elements = GetDeviceElements(dom);
                XmlElement element = elements.Find(e => GetPosition(e) == devicePosition);
                if ((device == null) || (element == null))
                {
                    return false;
                }

                elements.Remove(element);
                element.ParentNode.RemoveChild(element);
                _devices.Remove(device);
                Renumber(dom, elements);
                SaveWorkingDocument(dom);

                if (!_devices.Exists(d => d.DeviceId == device.DeviceId))
                {
                    KeyTouchApplication.Com_RemoveDevice(device.DeviceId);
                }
                return true;
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.RemoveDevice", e);
                return false;
            }
        }

        /// <summary>
        /// Moves the device at a position to another position; the devices in between shift by one.
        /// </summary>
        public void MoveDeviceInUserListFile(int oldDevicePosition, int newDevicePosition)
        {
            try
            {
                Device device = _devices.Find(d => d.DevicePosition == oldDevicePosition);
                XmlDocument dom = LoadWorkingDocument();
                List<XmlElement> elements = GetDeviceElements(dom);
                XmlElement element = elements.Find(e => GetPosition(e) == oldDevicePosition);
                if ((device == null) || (element == null))
                {
                    return;
                }

                elements.Remove(element);
                elements.Insert(newDevicePosition - 1, element);
                _devices.Remove(device);
                _devices.Insert(newDevicePosition - 1, device);
                Renumber(dom, elements);
                SaveWorkingDocument(dom);
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.MoveDeviceInUserListFile", e);
            }
        }

        /// <summary>
        /// Gives the positions 1, 2, ... to the devices in memory and in the file, in the order of the lists.
        /// </summary>
        private void Renumber(XmlDocument dom, List<XmlElement> elements)
        {
            XmlElement display = GetSection(dom, DisplayConfigurationName);

            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].SetAttribute("deviceposition", (i + 1).ToString());
                display.AppendChild(elements[i]);
            }

            for (int i = 0; i < _devices.Count; i++)
            {
                _devices[i].DevicePosition = i + 1;
            }
        }

        #endregion

        #region Factory reset

        /// <summary>
        /// Writes a user settings file without device, with the default pages;
        /// the resolution, the orientation and the language of the panel are kept.
        /// </summary>
        public void CreateUserDeviceDefaultXMLFile(string fullPath)
        {
            try
            {
                XmlDocument dom = new XmlDocument();
                dom.AppendChild(dom.CreateXmlDeclaration("1.0", "utf-8", null));
                XmlElement root = dom.CreateElement(RootElementName);
                root.SetAttribute("version", DefaultFileVersion);
                dom.AppendChild(root);

                XmlElement master = GetSection(dom, MasterConfigurationName);
                master.SetAttribute("currentResolution", ((int)_currentResolution).ToString());
                master.SetAttribute("currentOrientation", ((int)_currentOrientation).ToString());
                master.SetAttribute("language", _language);

                XmlElement pages = GetSection(dom, PageConfigurationName);
                for (int i = 1; i <= DefaultPagesNumber; i++)
                {
                    XmlElement page = dom.CreateElement(PageElementName);
                    page.SetAttribute("pageNumber", i.ToString());
                    page.SetAttribute("pageTitle", "Page " + i);
                    page.SetAttribute("shortTitle", i.ToString());
                    pages.AppendChild(page);
                }

                GetSection(dom, DisplayConfigurationName);

                dom.Save(fullPath);
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.CreateUserDeviceDefaultXMLFile", e);
            }
        }

        /// <summary>
        /// Puts back the default user settings (no device) and an empty KNX configuration.
        /// </summary>
        public void FactoryResetLight()
        {
            CreateUserDeviceDefaultXMLFile(KeyTouchApplication.SetupFilesDirectory + UserSettingsFileName);
            KnxLinking.TranscoderKNX.theUniqueInstance.AI_DeleteXmlConfigFile();
        }

        /// <summary>
        /// Factory reset: no user settings file and no KNX configuration, and the marker file that makes the next start
        /// write the shipped user settings, tell the user and remove the custom images no more used.
        /// </summary>
        public void FactoryReset()
        {
            KnxLinking.TranscoderKNX.theUniqueInstance.AI_DeleteXmlConfigFile();
            try
            {
                File.Delete(KeyTouchApplication.SetupFilesDirectory + UserSettingsFileName);
                File.Create(KeyTouchApplication.SetupFilesDirectory + FactoryResetName).Close();
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.FactoryReset", e);
            }
        }

        /// <summary>
        /// Deletes the custom wallpapers, screen saver images and device images that the settings do not use.
        /// </summary>
        public void RemoveCustomImagesNotUsed()
        {
            try
            {
                List<string> usedImages = new List<string>();
                usedImages.Add(_background);
                usedImages.Add(_screenSaverImage);
                foreach (Device device in _devices)
                {
                    usedImages.Add(device.Image);
                }

                RemoveImagesNotUsed(KeyTouchApplication.CustomWallpaperDirectory, usedImages);
                RemoveImagesNotUsed(KeyTouchApplication.CustomScreenSaverDirectory, usedImages);
                RemoveImagesNotUsed(KeyTouchApplication.CustomDeviceImageDirectory, usedImages);
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.RemoveCustomImagesNotUsed", e);
            }
        }

        private static void RemoveImagesNotUsed(string directory, List<string> usedImages)
        {
            foreach (string file in Directory.GetFiles(directory))
            {
                string fileName = file.Substring(Math.Max(file.LastIndexOf('\\'), file.LastIndexOf('/')) + 1);
                if (!usedImages.Contains(fileName))
                {
                    ResourceManager.RemoveAlphaImage(file);
                    ResourceManager.RemoveBitmap(file);
                    File.Delete(file);
                }
            }
        }

        #endregion

        #region Binary file

        /// <summary>
        /// Writes the user settings in SetupFiles\UserSettingsBin.txt, then lets the KNX side complete it
        /// (it puts the size in front and its own configuration behind).
        /// </summary>
        /// <remarks>
        /// Text file of characters 0..255: a value is one character, a text is one character of length then the characters.
        /// Version (text); the master values (currentResolution ... trivialcommandvalue), booleans (trivialcommand ... shutdownSecurity)
        /// and texts (language, background, screenSaverImage, userPassword); the number of pages, then for each page:
        /// pageNumber, pageTitle (text), shortTitle (text); the number of devices, then for each device: deviceposition, deviceid,
        /// name, description, category, type, image (texts), wakeup, the number of parameters, then for each parameter: index, value (texts).
        /// </remarks>
        /// <returns>true if the KNX side completed the file</returns>
        public bool ToBinary()
        {
            try
            {
                XmlDocument dom = new XmlDocument();
                dom.XmlResolver = null;
                dom.Load(KeyTouchApplication.SetupFilesDirectory + UserSettingsFileName);

                Dictionary<string, string> master = GetMasterValues();
                foreach (XmlAttribute attribute in GetSection(dom, MasterConfigurationName).Attributes)
                {
                    master[attribute.Name] = attribute.Value;
                }

                StringBuilder data = new StringBuilder();
                AppendText(data, dom.DocumentElement.GetAttribute("version"));
                for (int i = 0; i < _binaryValueAttributes.Length; i++)
                {
                    data.Append((char)int.Parse(master[_binaryValueAttributes[i]]));
                }
                foreach (string name in _binaryBoolAttributes)
                {
                    data.Append((char)(ParseBool(master[name]) ? 1 : 0));
                }
                foreach (string name in _binaryTextAttributes)
                {
                    AppendText(data, master[name]);
                }

                XmlNodeList pages = GetSection(dom, PageConfigurationName).SelectNodes(PageElementName);
                data.Append((char)pages.Count);
                foreach (XmlNode node in pages)
                {
                    XmlElement page = (XmlElement)node;
                    data.Append((char)int.Parse(page.GetAttribute("pageNumber")));
                    AppendText(data, page.GetAttribute("pageTitle"));
                    AppendText(data, page.GetAttribute("shortTitle"));
                }

                List<XmlElement> devices = GetDeviceElements(dom);
                data.Append((char)devices.Count);
                foreach (XmlElement device in devices)
                {
                    data.Append((char)int.Parse(device.GetAttribute("deviceposition")));
                    data.Append((char)int.Parse(device.GetAttribute("deviceid")));
                    AppendText(data, device.GetAttribute("name"));
                    AppendText(data, device.GetAttribute("description"));
                    AppendText(data, device.GetAttribute("category"));
                    AppendText(data, device.GetAttribute("type"));
                    AppendText(data, device.GetAttribute("image"));
                    data.Append((char)(ParseBool(device.GetAttribute("wakeup")) ? 1 : 0));
                    XmlNodeList parameters = device.SelectNodes(ParameterElementName);
                    data.Append((char)parameters.Count);
                    foreach (XmlNode parameter in parameters)
                    {
                        AppendText(data, ((XmlElement)parameter).GetAttribute("index"));
                        AppendText(data, ((XmlElement)parameter).GetAttribute("value"));
                    }
                }

                using (StreamWriter writer = new StreamWriter(KeyTouchApplication.SetupFilesDirectory + UserSettingsFileBinName, false))
                {
                    writer.Write(data.ToString());
                }

                return KeyTouchApplication.Com_CompleteBinaryFile(UserSettingsFileBinName);
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.ToBinary", e);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds from directory\UserSettingsBin.txt the user settings file directory\UserSettingsBinExtract.xml,
        /// then lets the KNX side rebuild its configuration from the rest of the binary file.
        /// </summary>
        /// <returns>true if both were rebuilt (the extract is written only then)</returns>
        public bool FromBinary(string directory)
        {
            try
            {
                string data;
                File.Delete(directory + UserSettingsFileBinExtractName);
                using (StreamReader reader = new StreamReader(directory + UserSettingsFileBinName))
                {
                    data = reader.ReadToEnd();
                }

                // the size written by the KNX side
                int index = KeyTouchApplication.Com_DATA_FILE_SIZE + KeyTouchApplication.Com_CRC16_SIZE;

                XmlDocument dom = new XmlDocument();
                dom.AppendChild(dom.CreateXmlDeclaration("1.0", "utf-8", null));
                XmlElement root = dom.CreateElement(RootElementName);
                root.SetAttribute("version", ReadText(data, ref index));
                dom.AppendChild(root);

                XmlElement master = GetSection(dom, MasterConfigurationName);
                foreach (string name in _binaryValueAttributes)
                {
                    master.SetAttribute(name, ((int)data[index++]).ToString());
                }
                foreach (string name in _binaryBoolAttributes)
                {
                    master.SetAttribute(name, (data[index++] != 0).ToString());
                }
                foreach (string name in _binaryTextAttributes)
                {
                    master.SetAttribute(name, ReadText(data, ref index));
                }

                XmlElement pages = GetSection(dom, PageConfigurationName);
                int count = data[index++];
                for (int i = 0; i < count; i++)
                {
                    XmlElement page = dom.CreateElement(PageElementName);
                    page.SetAttribute("pageNumber", ((int)data[index++]).ToString());
                    page.SetAttribute("pageTitle", ReadText(data, ref index));
                    page.SetAttribute("shortTitle", ReadText(data, ref index));
                    pages.AppendChild(page);
                }

                XmlElement display = GetSection(dom, DisplayConfigurationName);
                count = data[index++];
                for (int i = 0; i < count; i++)
                {
                    XmlElement device = dom.CreateElement(DeviceElementName);
                    device.SetAttribute("deviceposition", ((int)data[index++]).ToString());
                    device.SetAttribute("deviceid", ((int)data[index++]).ToString());
                    device.SetAttribute("name", ReadText(data, ref index));
                    device.SetAttribute("description", ReadText(data, ref index));
                    device.SetAttribute("category", ReadText(data, ref index));
                    device.SetAttribute("type", ReadText(data, ref index));
                    device.SetAttribute("image", ReadText(data, ref index));
                    device.SetAttribute("wakeup", (data[index++] != 0).ToString());
                    int parametersCount = data[index++];
                    for (int j = 0; j < parametersCount; j++)
                    {
                        XmlElement parameter = dom.CreateElement(ParameterElementName);
                        parameter.SetAttribute("index", ReadText(data, ref index));
                        parameter.SetAttribute("value", ReadText(data, ref index));
                        device.AppendChild(parameter);
                    }
                    display.AppendChild(device);
                }

                // the KNX part follows the user settings; it needs the paths given by the initialization of the KNX side
                KeyTouchApplication.Com_InitTranscodageKnx();
                if (!KeyTouchApplication.Com_ReloadXmlCfgFileFromBinaryFile(index, directory + UserSettingsFileBinName))
                {
                    return false;
                }

                dom.Save(directory + UserSettingsFileBinExtractName);
                return true;
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in UserSettings.FromBinary", e);
                return false;
            }
        }

        private static void AppendText(StringBuilder data, string text)
        {
            data.Append((char)text.Length);
            data.Append(text);
        }

        private static string ReadText(string data, ref int index)
        {
            int length = data[index++];
            string text = data.Substring(index, length);
            index += length;
            return text;
        }

        #endregion

        #region Xml helpers

        /// <summary>
        /// Copies the file to the working file and loads the working file (as Page.SavePageConfiguration does).
        /// </summary>
        private XmlDocument LoadWorkingDocument()
        {
            string workingFileName = KeyTouchApplication.SetupFilesDirectory + UserSettingsWorkingFileName;

            File.Delete(workingFileName);
            File.Copy(KeyTouchApplication.SetupFilesDirectory + UserSettingsFileName, workingFileName);

            XmlDocument dom = new XmlDocument();
            dom.XmlResolver = null;
            dom.Load(workingFileName);
            return dom;
        }

        /// <summary>
        /// Saves the working file and copies it over the file.
        /// </summary>
        private void SaveWorkingDocument(XmlDocument dom)
        {
            string workingFileName = KeyTouchApplication.SetupFilesDirectory + UserSettingsWorkingFileName;

            dom.Save(workingFileName);
            File.Copy(workingFileName, KeyTouchApplication.SetupFilesDirectory + UserSettingsFileName, true);
        }

        /// <summary>
        /// Gives the child of the root having this name, created if missing.
        /// </summary>
        private static XmlElement GetSection(XmlDocument dom, string name)
        {
            XmlElement section = (XmlElement)dom.DocumentElement.SelectSingleNode(name);
            if (section == null)
            {
                section = dom.CreateElement(name);
                dom.DocumentElement.AppendChild(section);
            }
            return section;
        }

        /// <summary>
        /// Gives the device elements, in the order of their position.
        /// </summary>
        private static List<XmlElement> GetDeviceElements(XmlDocument dom)
        {
            List<XmlElement> elements = new List<XmlElement>();
            foreach (XmlNode node in GetSection(dom, DisplayConfigurationName).SelectNodes(DeviceElementName))
            {
                elements.Add((XmlElement)node);
            }
            elements.Sort((a, b) => GetPosition(a).CompareTo(GetPosition(b)));
            return elements;
        }

        private static int GetPosition(XmlElement element)
        {
            return int.Parse(element.GetAttribute("deviceposition"));
        }

        private static bool ParseBool(string value)
        {
            return string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}

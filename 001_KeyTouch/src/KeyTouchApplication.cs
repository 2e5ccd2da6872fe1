/*
 * Holds the panel application's shared state and drives its start-up and reloads. Directory paths,
 * the device catalog, user settings, translations, the desktop form and the KNX command queues
 * live in static fields behind static properties. Run or PluginInitialization calls Initialize,
 * which recreates and loads settings and catalog and passes any failure to ErrorManagement as an
 * error code. ErrorManagement repairs or regenerates files in the setup folder and calls
 * Initialize again, usually with a more severe code, so the two recurse until a load passes or is
 * accepted after a light factory reset. InitializeStandard then picks the screen layout, builds or
 * refreshes the desktop and subscribes to the transcoder's bus, data-point and download events.
 * USB restores, configuration-download completion or timeout, and bus connect or disconnect
 * re-enter Initialize or refresh state, while Dispose unsubscribes and clears it.
 */
using System;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using Braroren.KeyTouch.BU;
using KnxLinking;
using System.Reflection;
using System.IO.Compression;
using System.Threading;
using log4net;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
    #region Public Static Class

    public static class KeyTouchApplication
    {
        #region Fields

        #region Private Const
        #endregion

        #region Private Static

        /// <summary>
        /// Taken only in UpdateIndicators, so concurrent data-point updates are serialized while a
        /// widget's buffers are invalidated and the device's state change is raised.
        /// </summary>
        private static readonly object _keyTouchlockObject = new object();

        /// <summary>
        /// Backing list for DeviceIdsToRefresh; it starts null and is created on the first read of
        /// the property, so code that reads this field directly can still see null.
        /// </summary>
        public static List<int> _deviceIdsToRefresh = null;

        /// <summary>
        /// Main form; created by InitializeStandard on an AppStart pass and reused by every later
        /// pass, which only rebuild its device list. Dispose clears it only when the form has a
        /// background.
        /// </summary>
        private static DesktopForm	  _desktop = null;
		/// <summary>
		/// Changed through the ApplicationMode property so listeners are told about the new value.
		/// </summary>
		private static ApplicationMode     _mode = ApplicationMode.Initialization; // mode par défaut de l'application.

        /// <summary>
        /// Catalog and settings are replaced by new instances on every Initialize pass, so
        /// references taken from an earlier pass go stale; the translation manager is created once
        /// and afterwards only has its language changed.
        /// </summary>
        private static DeviceCatalog  _deviceCatalog = null;
        private static UserSettings   _userSettings = null;
        private static TranslationManager _translation = null;

        /// <summary>
        /// All folder paths are built by string concatenation so that they end with a backslash,
        /// and file names are appended to them directly.
        /// </summary>
        private static string _appDirectory = string.Empty;
        /// <summary>
        /// Folder with the catalog, its archive, the user-settings XML, binary, archive and extract
        /// files, the language file and the factory-reset marker that Initialize and
        /// ErrorManagement read, copy and rebuild. Empty until PluginInitialization or the first
        /// Initialize pass fills it.
        /// </summary>
        private static string _setupFilesDirectory = string.Empty;
        private static string _imagesDirectory = null;
        private static string _iconsDirectory = null;
        /// <summary>
        /// Layout-specific folders such as this one are assigned by InitializeStandard from
        /// orientation and resolution and stay null until a layout has been chosen.
        /// </summary>
        private static string _iconsContractedDirectory = null;
        private static string _iconsExpandedDirectory = null;
        private static string _skinsDirectory = null;
        private static string _resourcesDirectory = null;
        private static string _wallpaperDirectory = null;
        private static string _deviceImagesDirectory = null;
        /// <summary>
        /// The custom folders hang under _customImagesDirectory and are assigned by Initialize;
        /// their per-layout subfolders (5L, 5P, 8L) are added by InitializeStandard.
        /// </summary>
        private static string _customWallpaperDirectory = null;
        private static string _customWallpaperDirectoryForDevice = null;
        private static string _screensaverDirectory = null;
        private static string _customScreensaverDirectory = null;
        private static string _customScreensaverDirectoryForDevice = null;
        private static string _customDeviceImageDirectory = null;
        private static string _customImagesDirectory = null;
        /// <summary>
        /// Deleted with its contents and recreated empty by UsbInitialization before a USB import
        /// unpacks new images.
        /// </summary>
        private static string _customImagesBackupDirectory = null;
        /// <summary>
        /// Source folder for USB imports; PluginInitialization points it at the working folder,
        /// otherwise Initialize defaults it to a fixed drive path.
        /// </summary>
        private static string _usbDirectory = null;

        /// <summary>
        /// Filled from the translation manager when that manager is first created, and cleared and
        /// released by Dispose.
        /// </summary>
        private static Dictionary<string, string> _languages=null;

		/// <summary>
		/// Start-up durations measured with DateTime.Now: Run stores the time of the first
		/// Initialize pass and InitializeStandard the time of its layout selection.
		/// </summary>
		public static TimeSpan _etalon_LoadDeviceCatalog;
		public static TimeSpan _etalon_LoadDeviceList;
		public static TimeSpan _etalon_LoadTranslation;
		public static TimeSpan _etalon_LoadInitialization;

        /// <summary>
        /// Null until Initialize creates the logger, so Log calls made before that are dropped
        /// unless a logger was assigned through Log4Net.
        /// </summary>
        private static ILog _log = null;
        private static CultureInfo _currentCulture = null;

        public static int ETALON_DeviceListViewWidget_LastRenderedFrameCount = 0;
        public static double ETALON_DeviceListViewWidget_LastFramePerSecond = 0;
        /// <summary>
        /// Receives every Com_SendAction command; PluginInitialization disposes it and creates a
        /// new one, and Dispose disposes it.
        /// </summary>
        private static QueueManager _queueKNX = new QueueManager();
        /// <summary>
        /// Second command queue, built with its own constructor arguments; within this class it is
        /// only disposed, in Dispose.
        /// </summary>
        private static QueueManager _queueKNXTrivial = new QueueManager(100 ,true);
		/// <summary>
		/// Error code of the last initialization pass; UsbInitialization returns it and RestoreUsb
		/// and EibInitialization choose their message from it.
		/// </summary>
		public static InitErrorCode     _errorDuringInstallation = InitErrorCode.None;
        public static bool             _isInWakeUp = false;
        public static bool              _usbStickPlugged = false;
        /// <summary>
        /// Written by BusConnected and BusDisconnected, and seeded from the transcoder's
        /// UARTBusAvailable on each AppStart layout pass.
        /// </summary>
        public static bool             _busStatusConnected = false;

        /// <summary>
        /// Kept so that Dispose can remove the exact delegate InitializeStandard added to the
        /// runtime graph event.
        /// </summary>
        private static EventHandler<KnxLinking.GRAPH_TX_EVTEventArgs> UpdateIndicatorsHandler = null;
        #endregion

        #region Public Static

        public static Action<bool> Touchscreen_CalibrationDone_Action;
        private static Action<float> Thermometer_TemperatureAlarmFired_Action;

        #endregion

        #endregion

        #region	Properties

        #region Public Static

        /// <summary>
        /// Gets or sets the log4Net.
        /// </summary>
        /// <value>The log4Net.</value>
        public static ILog Log4Net
        {
            // A logger assigned here before Initialize makes Initialize skip its own log4net
            // configuration, which runs only while the logger is null.
            get { return _log; }
            set { _log = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [clean screen in progress].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [clean screen in progress]; otherwise, <c>false</c>.
        /// </value>
        public static bool CleanScreenInProgress
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [restoration in progress].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [restoration in progress]; otherwise, <c>false</c>.
        /// </value>
        public static bool RestorationInProgress
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ids of the devices to refresh.
        /// </summary>
        /// <value>The ids of the devices to refresh.</value>
        public static List<int> DeviceIdsToRefresh
        {
            // Creates the list on first read; assigning null resets it, so the next read starts
            // from a fresh empty list.
            get { return _deviceIdsToRefresh ?? (_deviceIdsToRefresh = new List<int>()); }
            set { _deviceIdsToRefresh = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [refreshing buffer].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [refreshing buffer]; otherwise, <c>false</c>.
        /// </value>
        public static bool RefreshingBuffer
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the desktop.
        /// </summary>
        /// <value>The desktop.</value>
        public static DesktopForm Desktop
        {
            get { return _desktop; }
            set { _desktop = value; }
        }

        /// <summary>
        /// Gets or sets the error during installation.
        /// </summary>
        /// <value>The error during installation.</value>
        public static InitErrorCode ErrorDuringInstallation
        {
            get { return _errorDuringInstallation; }
            set
            {
                // The code is stored only when it differs; no event is raised either way.
                if (value != _errorDuringInstallation)
                {
                    _errorDuringInstallation = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
		/// <value>The mode.</value>
		public static ApplicationMode ApplicationMode
		{
			get { return _mode; }
			// Assigning the current value does nothing. While SuppressRedraw is true the mode
			// still changes but ApplicationModeChanged is not raised, so listeners miss that
			// transition and are not told about it later.
			set
			{
				if (value != _mode)
				{
					_mode = value;
                    if (!SuppressRedraw)
                    {
                        OnApplicationModeChanged();
                    }
				}
			}
		}

        /// <summary>
        /// Gets the interf KNX version.
        /// </summary>
        /// <value>The interf KNX version.</value>
        public static string InterfKNXVersion
        {
            // Asks the transcoder for both versions and keeps only the interface one; an exception
            // is logged and an empty string is returned.
            get
            {
                string interfaceVersion = string.Empty;
                string transcodageVersion = string.Empty;
                try
                {
                    TranscoderKNX.theUniqueInstance.AC_GetSoftwareVersion( out interfaceVersion, out transcodageVersion);
                }
                catch (Exception ex)
                {
                    Log(string.Format("InterfKNXVersion - {0}", ex));
                }
                return interfaceVersion;
            }
        }

        /// <summary>
        /// Gets the transcodage version.
        /// </summary>
        /// <value>The transcodage version.</value>
        public static string TranscodageVersion
        {
            // Same transcoder call as InterfKNXVersion, keeping the transcoding version instead,
            // so reading both properties makes two calls.
            get
            {
                string transcodageVersion = string.Empty;
                string interfaceVersion = string.Empty;
                try
                {
                    TranscoderKNX.theUniqueInstance.AC_GetSoftwareVersion( out interfaceVersion, out transcodageVersion);
                }
                catch (Exception ex)
                {
                    Log(string.Format("TranscodageVersion - {0}", ex));
                }
                return transcodageVersion;
            }
        }

        /// <summary>
        /// Gets the application directory.
        /// </summary>
        /// <value>The application directory.</value>
        public static string ApplicationDirectory { get { return _appDirectory; } }

        /// <summary>
        /// Gets the application version.
        /// </summary>
        /// <value>The application version.</value>
        public static string ApplicationVersion { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }

        /// <summary>
        /// Gets the setup files directory.
        /// </summary>
        /// <value>The setup files directory.</value>
        public static string SetupFilesDirectory { get { return _setupFilesDirectory; } }

        /// <summary>
        /// Gets the images directory.
        /// </summary>
        /// <value>The images directory.</value>
        public static string ImagesDirectory { get { return _imagesDirectory; } }

        /// <summary>
        /// Gets the icons directory.
        /// </summary>
        /// <value>The icons directory.</value>
        public static string IconsDirectory { get { return _iconsDirectory; } }

        /// <summary>
        /// Gets the icons expanded directory.
        /// </summary>
        /// <value>The icons expanded directory.</value>
        public static string IconsExpandedDirectory { get { return _iconsExpandedDirectory; } }

        /// <summary>
        /// Gets the icons contracted directory.
        /// </summary>
        /// <value>The icons contracted directory.</value>
        public static string IconsContractedDirectory { get { return _iconsContractedDirectory; } }

        /// <summary>
        /// Gets the skins directory.
        /// </summary>
        /// <value>The skins directory.</value>
        public static string SkinsDirectory { get { return _skinsDirectory; } }

        /// <summary>
        /// Gets the resources directory.
        /// </summary>
        /// <value>The resources directory.</value>
        public static string ResourcesDirectory { get { return _resourcesDirectory; } }

        /// <summary>
        /// Gets the wallpaper directory.
        /// </summary>
        /// <value>The wallpaper directory.</value>
        public static string WallpaperDirectory {
            // Creates the folder on demand so callers can write into it at once. Read before
            // InitializeStandard has chosen a layout, the path is null and
            // Directory.CreateDirectory throws ArgumentNullException.
            get
            {
                if (!Directory.Exists(_wallpaperDirectory))
                {
                    Directory.CreateDirectory(_wallpaperDirectory);
                }
                return _wallpaperDirectory;
            }
        }

        /// <summary>
        /// Same create-on-read pattern as WallpaperDirectory, for the layout's built-in screensaver
        /// folder.
        /// </summary>
        public static string ScreenSaverDirectory
        {
            get
            {
                if (!Directory.Exists(_screensaverDirectory))
                {
                    Directory.CreateDirectory(_screensaverDirectory);
                }
                return _screensaverDirectory;
            }
        }

        /// <summary>
        /// Gets the custom screenSaver directory.
        /// </summary>
        /// <value>The custom screenSaver directory.</value>
        public static string CustomScreenSaverDirectory
        {
            // Created on read; Initialize sets the path as the ScreenSaver subfolder of the custom
            // images folder.
            get
            {
                if (!System.IO.Directory.Exists(_customScreensaverDirectory))
                {
                    System.IO.Directory.CreateDirectory(_customScreensaverDirectory);
                }
                return _customScreensaverDirectory;
            }
        }

        public static string CustomScreenSaverDirectoryForDevice
        {
            // Per-layout subfolder of the custom screensaver folder, for example
            // ...\ScreenSaver\8L\ for the Eight resolution in landscape.
            get
            {
                if (!System.IO.Directory.Exists(_customScreensaverDirectoryForDevice))
                {
                    System.IO.Directory.CreateDirectory(_customScreensaverDirectoryForDevice);
                }
                return _customScreensaverDirectoryForDevice;
            }
        }
        
        /// <summary>
        /// Gets the device images directory.
        /// </summary>
        /// <value>The device images directory.</value>
        public static string DeviceImagesDirectory
        {
            // Created on read; InitializeStandard points it at the DeviceImages folder beside the
            // assembly for each of the three layouts.
            get
            {
                if (!Directory.Exists(_deviceImagesDirectory))
                {
                    Directory.CreateDirectory(_deviceImagesDirectory);
                }
                return _deviceImagesDirectory;
            }
        }

        /// <summary>
        /// Gets the custom images directory.
        /// </summary>
        /// <value>The custom images directory.</value>
        public static string CustomImagesDirectory
        {
            // Because reading this property creates the folder, any Directory.Exists test made
            // through it, such as the one in UsbInitialization, finds the folder whenever creation
            // succeeds.
            get
            {
                if (!Directory.Exists(_customImagesDirectory))
                {
                    Directory.CreateDirectory(_customImagesDirectory);
                }
                return _customImagesDirectory;
            }
        }

        /// <summary>
        /// Gets the custom wallpaper directory.
        /// </summary>
        /// <value>The custom wallpaper directory.</value>
        public static string CustomWallpaperDirectory
        {
            // Created on read; the Wallpaper subfolder of the custom images folder.
            get
            {
                if (!System.IO.Directory.Exists(_customWallpaperDirectory))
                {
                    System.IO.Directory.CreateDirectory(_customWallpaperDirectory);
                }
                return _customWallpaperDirectory;
            }
        }

        public static string CustomWallpaperDirectoryForDevice
        {
            get
            {
                // Per-layout wallpaper subfolder chosen by InitializeStandard, for example
                // ...\Wallpaper\5P\ for the Five resolution in portrait.
                if (!System.IO.Directory.Exists(_customWallpaperDirectoryForDevice))
                {
                    System.IO.Directory.CreateDirectory(_customWallpaperDirectoryForDevice);
                }
                return _customWallpaperDirectoryForDevice;
            }
        }

        /// <summary>
        /// Gets the custom device image directory.
        /// </summary>
        /// <value>The custom device image directory.</value>
        public static string CustomDeviceImageDirectory
        {
            // Created on read; the Icons subfolder of the custom images folder.
            get
            {
                if (!System.IO.Directory.Exists(_customDeviceImageDirectory))
                {
					System.IO.Directory.CreateDirectory(_customDeviceImageDirectory);
                }
                return _customDeviceImageDirectory;
            }
        }

        /// <summary>
        /// Gets the USB directory.
        /// </summary>
        /// <value>The USB directory.</value>
        public static string UsbDirectory
		{
			// UsbInitialization appends KeyTouch.hg directly to this value, so any path assigned
			// here must end with a separator.
			get
			{
				return _usbDirectory;
			}
			set
			{
				_usbDirectory = value;
			}
		}

        public static string CustomImagesBackupDirectory
        {
            // Unlike the other custom folders it is not created on read; UsbInitialization creates
            // it itself.
            get { return _customImagesBackupDirectory; }
        }
                
        /// <summary>
        /// Gets the device catalog.
        /// </summary>
        /// <value>The device catalog.</value>
        public static DeviceCatalog DeviceCatalog
        {
            // Null before the first Initialize pass and after Dispose, and a new instance after
            // each pass.
            get { return _deviceCatalog; }
        }

        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <value>The user settings.</value>
        public static UserSettings UserSettings
        {
            // Null before the first Initialize pass and after Dispose; each pass replaces it with
            // a new instance.
            get { return _userSettings; }
        }

        /// <summary>
        /// Gets the translation.
        /// </summary>
        /// <value>The translation.</value>
        public static TranslationManager Translation
        {
            get { return _translation; }
        }

        #region Const

        /// <summary>
        /// Gets the max length string.
        /// </summary>
        /// <value>The max length string.</value>
        public static int MaxLengthTitle { get { return 15; } }

        public static int MaxLengthDescription { get { return 15; } }

        public static int MaxLengthButtonLabel { get { return 15; } }

        /// <summary>
        /// Gets the max number of devices.
        /// </summary>
        /// <value>The max number of devices.</value>
        public static int MaxNumberOfDevices { get { return 128; } }

        /// <summary>
        /// Gets the max length page name.
        /// </summary>
        /// <value>The max length page name.</value>
        public static int MaxLengthPageName { get { return 15; } }

        /// <summary>
        /// Gets the max length page short name.
        /// </summary>
        /// <value>The max length page short name.</value>
        public static int MaxLengthPageShortName
        {
            get
            {
                // Short page names are limited to 8 characters on the Eight resolution and to 3 on
                // every other one; reading this requires settings to exist.
                return ((KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight) ? 8 : 3);
            }
        }

        #endregion


        public static Dictionary<string, string> Languages { get { return _languages; } }

        public static int Com_CRC16_SIZE { get { return 0; } }

        public static int Com_DATA_FILE_SIZE { get { return 4; } }

        public static CultureInfo CurrentCulture { get { return _currentCulture; } set { _currentCulture = value; } }

        #endregion

        #endregion

		#region Events

		#region Public Events

		/// <summary>
		/// Occurs when [bus status changed].
		/// </summary>
		public static event EventHandler<BusStatusChangedEventArgs> BusStatusChanged;

		/// <summary>
		/// Occurs when [application mode changed].
		/// </summary>
		public static event EventHandler ApplicationModeChanged;

		/// <summary>
		/// Occurs when [on hide splash].
		/// </summary>
		public static event EventHandler OnHideSplash;

		/// <summary>
		/// Occurs when [on close splash].
		/// </summary>
		public static event EventHandler OnCloseSplash;

		/// <summary>
		/// Occurs when [on show splash].
		/// </summary>
		public static event EventHandler OnShowSplash;

		/// <summary>
		/// Occurs when [time format change].
		/// </summary>
		public static event EventHandler TimeFormatChange;

		/// <summary>
		/// Raised only through WakeMeUp, with the given id; Dispose clears its subscribers.
		/// </summary>
		public static event EventHandler<WakeUpEventArgs> WakeUp;

        /// <summary>
        /// Occurs when [USB init evt].
        /// </summary>
		public static event EventHandler UsbInitEvt;

        #endregion

        #endregion

		#region TEST
        public static bool DebugMode { get; set; }

        #endregion

        #region Public methods

        public static bool UsbStickPlugged
        {
            get { return _usbStickPlugged; }
            set { _usbStickPlugged = value; }
        }
                
        public static bool BusStatusConnected
        {
            get { return _busStatusConnected; }
            set { _busStatusConnected = value; }
        }

        /// <summary>
        /// Switches the user-settings language from a numeric culture id and marks every listed
        /// device widget for a redraw of its buffers. For example 1036 builds the fr-FR culture; if
        /// CultureInfoToLang has that name its entry is used, otherwise the en-US one. An unknown
        /// id or a missing desktop ends in the catch, which logs and sets en-US.
        /// </summary>
        public static void ChangeLanguage(uint pEts3Lcid)
        {
            try
            {
                // The uint passes through its decimal text to reach the int constructor, so a
                // value above int.MaxValue makes int.Parse throw OverflowException, which the
                // catch turns into the en-US fallback.
                CultureInfo cultureLanguage = new CultureInfo(int.Parse(pEts3Lcid.ToString()));

                if (Desktop.DevicesListWidget.Devices != null)
                {
                    for (int i = 0; i < Desktop.DevicesListWidget.Devices.Count; i++)
                    {
                        AddDeviceToRefresh(Desktop.DevicesListWidget.Devices[i]);
                        Desktop.DevicesListWidget.Devices[i].InvalidateBuffers(true, true, false);
                    }
                }

                // Indexing with a missing name would throw, so ContainsKey swaps in en-US before
                // the lookup.
                UserSettings.Language = TranslationManager.CultureInfoToLang[TranslationManager.CultureInfoToLang.ContainsKey(cultureLanguage.Name) ? cultureLanguage.Name : "en-US"];
            }
            catch (Exception ex)
            {
                Log(string.Format("Exception during language initialization. Default language set: en-US ({0})", ex.Message));
                UserSettings.Language = TranslationManager.CultureInfoToLang["en-US"];
            }
        }

        /// <summary>
        /// Null widgets are ignored and an id already queued is not added again, so entries made
        /// through this method are unique.
        /// </summary>
        public static void AddDeviceToRefresh(DeviceWidget pDeviceWidget)
        {
            if (pDeviceWidget != null)
            {
                if (!DeviceIdsToRefresh.Contains(pDeviceWidget.DeviceID))
                {
                    DeviceIdsToRefresh.Add(pDeviceWidget.DeviceID);
                }
            }
        }
        /// <summary>
        /// Sets the working folders before Initialize so its empty-path checks keep them instead of
        /// applying defaults beside the assembly. The argument must end with a separator: D:\Work\
        /// gives D:\Work\SetupFiles\. The first Log call is lost when no logger exists yet, since
        /// Initialize is what creates it.
        /// </summary>
        public static void PluginInitialization(string pathOfWorkingFileDirectory)
        {
            Log("Plugin initialization");

			_setupFilesDirectory = pathOfWorkingFileDirectory + "SetupFiles\\";
			_usbDirectory = pathOfWorkingFileDirectory + "PlugInCustomImages\\";
            _customImagesDirectory = pathOfWorkingFileDirectory + "CustomImages\\";
            _queueKNX.Dispose(); _queueKNX = new QueueManager();    // Dispose() stops the KNX command queue for good, and the ETS plug-in starts the panel again

            // Runs as an AppStart pass, which builds a new desktop form and subscribes the
            // transcoder events again.
            Initialize(InitializationMode.AppStart, InitErrorCode.None);
        }

		/// <summary>
		/// Writes at debug level only when a logger exists and debug output is enabled; otherwise
		/// the message is discarded without error.
		/// </summary>
		public static void Log(string message)
		{
            if (_log != null)
            {
                if (_log.IsDebugEnabled)
			    {
				    _log.Debug(message);
			    }
            }
		}

		public static void LogWithTimeDebug(string pMessage)
		{
		}

        	public static void SaveBitmapDebug(Bitmap pBitmap, string pFileName)
		{
		}

		/// <summary>
		/// Both checks must pass, a logger present and its error level enabled; the exception is
		/// passed along with the message so log4net records it too.
		/// </summary>
		public static void Log(string message, Exception ex)
		{
            if (_log != null)
            {
                if (_log.IsErrorEnabled)
			    {
				    _log.Debug(message, ex);
			    }
            }
		}

        /// <summary>
        /// Sends the time format changed.
        /// </summary>
        public static void SendTimeFormatChanged()
		{
			// The delegate is copied to a local first so that a subscriber removed on another
			// thread between the null test and the call cannot cause a NullReferenceException; the
			// other static raisers here follow the same pattern.
			EventHandler handler = TimeFormatChange;
			if (handler != null)
			{
				handler(null, new EventArgs());
			}
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public static void Dispose()
		{
            // Subscribers are cleared first, so the switch to Runtime made near the end of this
            // method reaches no listener.
            ApplicationModeChanged = null;
            WakeUp = null;
            TimeFormatChange = null;
            BusStatusChanged = null;
            OnHideSplash = null;
            OnCloseSplash = null;
            OnShowSplash = null;

            // Removal works with freshly built delegates because delegate equality compares target
            // and method; each line removes one subscription, matching one AppStart pass of
            // InitializeStandard.
            KnxLinking.TranscoderKNX.theUniqueInstance.RUNTIME_GRAPH_EVT -= UpdateIndicatorsHandler;
            KnxLinking.TranscoderKNX.theUniqueInstance.UART_CONNECTED_EVT -= new EventHandler(BusConnected);
            KnxLinking.TranscoderKNX.theUniqueInstance.UART_DISCONNECTED_EVT -= new EventHandler(BusDisconnected);
            KnxLinking.TranscoderKNX.theUniqueInstance.ETS_DOWNLOADING -= new EventHandler(ETSDownloadingRunning);

            if (_desktop != null)
            {
                // The form is disposed and released only when it has a background; otherwise
                // _desktop keeps its reference.
                if (Desktop.Background != null)
                {
                    Desktop.ResetBackground();

                    _desktop.doDispose();
                    _desktop = null;
                }
            }

            // Only these six paths are reset; the layout and custom folders keep their values
            // until the next Initialize or InitializeStandard overwrites them.
            _appDirectory = string.Empty;
            _iconsDirectory = string.Empty;
            _imagesDirectory = string.Empty;
            _resourcesDirectory = string.Empty;
            _setupFilesDirectory = string.Empty;
            _skinsDirectory = string.Empty;

            _deviceCatalog = null;

            if (_languages != null)
            {
                _languages.Clear();
                _languages = null;
            }


            _translation = null;
            _userSettings = null;

            // Resource cache and both command queues are disposed; only _queueKNX is recreated, by
            // PluginInitialization.
            ResourceManager.Dispose();
            _queueKNX.Dispose();
            _queueKNXTrivial.Dispose();

            try
            {
                // A host whose product name contains ETS or equals Test keeps running and only has
                // the mode set back to Runtime; any other host is asked to close its forms and end
                // its message loop.
                if (Application.ProductName.Contains("ETS") || Application.ProductName == "Test")
                {
                    ApplicationMode = ApplicationMode.Runtime;
                }
                else
                {
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                Log("une exception a ete attrapee au dispose", ex);
                // Logged and then rethrown to the caller.
                throw;
            }
        }

        /// <summary>
        /// Times a full AppStart Initialize into _etalon_LoadInitialization, clears the
        /// transcoder's ApplicationMode flag that this pass had set, and then runs the WinForms
        /// message loop on the desktop form until it closes; an exception escaping the loop is
        /// logged and not rethrown.
        /// </summary>
        public static void Run()
        {
			DateTime dt1 = new DateTime();
			DateTime dt2 = new DateTime();

			dt1 = DateTime.Now;
			Initialize(InitializationMode.AppStart, InitErrorCode.None);
			TranscoderKNX.theUniqueInstance.ApplicationMode = false;
			dt2 = DateTime.Now;
			_etalon_LoadInitialization = dt2 - dt1;
            try
             {
				string heure = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"); KeyTouchApplication.Log(string.Format("{0} / Etape 5: Démarrage de l'application", heure));
                Application.Run(_desktop);
            }
            catch (Exception ex)
            {
                Log("Exception dans Run()", ex);
            }
        }

        /// <summary>
        /// Communication methods.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="type">The type.</param>
        /// <param name="deviceid">The deviceid.</param>
        /// <returns></returns>
        public static bool Com_AddDevice(string category, string type, int deviceid)
        {
            bool res = true;

            // When the first attempt returns false the add is tried once more, and that second
            // result is returned as is; exceptions from the transcoder are not caught here.
            res = TranscoderKNX.theUniqueInstance.AC_AddGraphDevice(category, type, deviceid);
            if (!res)
            {
                res = TranscoderKNX.theUniqueInstance.AC_AddGraphDevice(category, type, deviceid);
            }
            return res;
        }

        public static void Com_RemoveDevice(int deviceid)
        {
            TranscoderKNX.theUniqueInstance.AC_RemoveGraphDevice(deviceid);
        }

		/// <summary>
		/// Queues a new CommandDescriptor built from the data-point name, type, name and value of
		/// the given command, so the caller's descriptor object itself never goes into the queue.
		/// </summary>
		public static void Com_SendAction(CommandDescriptor command, int deviceid, bool synchronous)
		{
            _queueKNX.Add(new CommandDescriptor(command.DpName, command.DpType, command.Name, command.Value), deviceid);
		}
        public static void Com_SendActionTrivial(CommandDescriptor command, int deviceid, bool synchronous)
        {
        }

        /// <summary>
        /// Cheks if component library can create device.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static bool Com_CouldCreateDevice(string category, string type)
        {
            return TranscoderKNX.theUniqueInstance.AC_CouldCreateDevice(category, type);
        }

        /// <summary>
        /// Gets the knx object parameter.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="paramName">Name of the param.</param>
        /// <returns></returns>
        public static string Com_GetKnxObjectParameter(int deviceId, string paramName)
        {
            return TranscoderKNX.theUniqueInstance.AC_GetKnxObjectParameter(deviceId, paramName);
        }

        /// <summary>
        /// Sets the knx object parameter.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="paramValue">The param value.</param>
        /// <returns></returns>
        public static bool Com_SetKnxObjectParameter(int deviceId, string paramName, string paramValue)
        {
            return TranscoderKNX.theUniqueInstance.AC_SetKnxObjectParameter(deviceId, paramName, paramValue);
        }

        /// <summary>
        /// Reloads the XML CFG file from binary file.
        /// </summary>
        /// <param name="beginIndex">Index of the begin.</param>
        /// <param name="configFilePath">The config file path.</param>
        /// <returns></returns>
        public static bool Com_ReloadXmlCfgFileFromBinaryFile(int beginIndex, string configFilePath)
        {
            return TranscoderKNX.theUniqueInstance.AI_ReloadXmlCfgFileFromBinaryFile(beginIndex, configFilePath);
        }

        /// <summary>
        /// Completes the binary file.
        /// </summary>
        /// <param name="binFileName">Name of the bin file.</param>
        /// <returns></returns>
        public static bool Com_CompleteBinaryFile(string binFileName)
        {
            return TranscoderKNX.theUniqueInstance.AI_CompleteBinaryFile(binFileName);
        }

        /// <summary>
        /// Exports the binary file.
        /// </summary>
        /// <returns></returns>
        public static void Com_ExportBinaryFile()
        {
            TranscoderKNX.theUniqueInstance.AI_ExportBinaryFile();
        }

        /// <summary>
        /// Checks if initialisation context is ok.
        /// </summary>
        /// <returns></returns>
        public static bool Com_CheckIfInitDllContextIsOk()
        {
            return TranscoderKNX.theUniqueInstance.AI_CheckIfInitDllContextIsOk();
        }

        /// <summary>
        /// Comms the init transcodage KNX.
        /// </summary>
        /// <returns></returns>
        public static bool Com_InitTranscodageKnx()
        {
            // Passes the setup folder plus the catalog and user-settings binary and archive file
            // names, so the folder must already have been set by PluginInitialization or
            // Initialize.
            return TranscoderKNX.theUniqueInstance.AI_InitTranscodageKnx(
                SetupFilesDirectory, 
                DeviceCatalog.CatalogDeviceFileName,
                UserSettings.UserSettingsFileBinName,
                UserSettings.UserSettingsFileArchName
                );
        }

        /// <summary>
        /// Com_S the init backup context.
        /// </summary>
        /// <returns></returns>
        public static int Com_InitBackUpContext(InitializationMode TypeModeInit)
        {
            // FromUSB and FromCOM map to their transcoder counterparts; AppStart, FromTableStatus
            // and any other mode map to AppStart.
            if (TypeModeInit== InitializationMode.FromUSB)
            {
                return TranscoderKNX.theUniqueInstance.AI_InitBackUpContext(TranscoderKNX.InitializationModeKNX.FromUSB);
            }
            else if (TypeModeInit == InitializationMode.FromCOM)
            {
                return TranscoderKNX.theUniqueInstance.AI_InitBackUpContext(TranscoderKNX.InitializationModeKNX.FromCOM);
            }
            else
            {
                return TranscoderKNX.theUniqueInstance.AI_InitBackUpContext(TranscoderKNX.InitializationModeKNX.AppStart);
            }            
        }

        /// <summary>
        /// Com_s the load device from XML configuration file.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="type">The type.</param>
        /// <param name="deviceId">The device id.</param>
        /// <param name="groupAddressError">if set to <c>true</c> [group address error].</param>
        /// <returns></returns>
        public static bool Com_LoadDeviceFromXmlConfigurationFile(string category, string type, int deviceID, out bool groupAddressError)
        {
            return TranscoderKNX.theUniqueInstance.AI_LoadDeviceFromXmlConfigurationFile(category, type, deviceID, out groupAddressError);
        }

        /// <summary>
        /// Gets the graph object info.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="dpName">Name of the dp.</param>
        /// <param name="HasConsistentState">if set to <c>true</c> [has consistent state].</param>
        /// <returns></returns>
        public static string Com_GetGraphObjectInfo(int deviceId, string dpName, out bool HasConsistentState)
        {
            return TranscoderKNX.theUniqueInstance.AI_GetGraphObjectInfo(deviceId, dpName, out HasConsistentState);
        }

        /// <summary>
        /// Runs a USB import and reports the outcome in a popup. isImportingConfig is true only
        /// while UsbInitialization runs, and disconnectCounter is read before and after so a bus
        /// disconnection during the import can be told apart, although both error cases show the
        /// same USBImport.Error text.
        /// </summary>
        public static void RestoreUsb()
        {

            #region test

            KeyTouchApplication.isImportingConfig = true;
            // BusDisconnected increments this counter on each transcoder disconnect event, so a
            // changed value means at least one disconnection happened during the import.
            uint disconnectsBefore = disconnectCounter;
            InitErrorCode result = UsbInitialization();
            uint disconnectsAfter = disconnectCounter;
            KeyTouchApplication.isImportingConfig = false;

            // Assigning the property its own value runs its setter again with the current wait
            // time once the import is finished.
            UserSettings.BSP_ScreenSaverWaitTimeInSeconds = UserSettings.BSP_ScreenSaverWaitTimeInSeconds;

            // ETSDownloadingRunning pauses the desktop; the import ends by clearing that pause if
            // it is set.
            if (Desktop.Paused)
            {
                Desktop.Paused = false;
            }

            KeyTouchApplication.Log("Fin de la restauration");

            // Interface bloquee avec effet sur popup du meme code d'erreur
            if (result == InitErrorCode.HgNotFoundError)
            {
                // No KeyTouch.hg file in the USB folder yields HgNotFoundError and the no-backup
                // message.
                AlertPopup alert = new AlertPopup();
                // Each popup redraws only its own area of the desktop when it closes.
                alert.Closed += (object sender2, PopupClosedEventArgs e2) =>
                {
                    Desktop.DesktopInvalidate(alert.AbsoluteBounds, false);
                };
                alert.Show(Translation.GetText("UserSettings.RestoreBackupNoBackup"));
            }
            else if (result == InitErrorCode.InitRestoreBackupConf)
            {
                // Initialize sets InitRestoreBackupConf when the USB load returned 3 and the
                // settings extracted from the local binary then reloaded with result 0.
                AlertPopup alert = new AlertPopup();
                alert.Closed += (object sender2, PopupClosedEventArgs e2) =>
                {
                    Desktop.DesktopInvalidate(alert.AbsoluteBounds, false);
                };
                alert.Show(Translation.GetText("USBImport.Error.NoImpact"));
                Desktop.DesktopInvalidate();

            }
            else if (((disconnectsBefore == disconnectsAfter) && (result != InitErrorCode.None)))
            {
                // Any other error while the disconnect count stayed the same.
                AlertPopup alert = new AlertPopup();
                alert.Closed += (object sender2, PopupClosedEventArgs e2) =>
                {
                    Desktop.DesktopInvalidate(alert.AbsoluteBounds, false);
                };
                alert.Show(Translation.GetText("USBImport.Error"));
                Desktop.DesktopInvalidate();
            }
            else if (disconnectsBefore != disconnectsAfter && result != InitErrorCode.None)
            {
                // Same message as the case above; this case only adds a log line about the
                // disconnection.
                KeyTouchApplication.Log("import error + deco ");
                AlertPopup alert = new AlertPopup();
                alert.Closed += (object sender2, PopupClosedEventArgs e2) =>
                {
                    Desktop.DesktopInvalidate(alert.AbsoluteBounds, false);
                };
                alert.Show(Translation.GetText("USBImport.Error"));
                Desktop.DesktopInvalidate();
            }

            else
            {
                // Success: the screensaver widget rechecks its state against the new settings
                // before the done message appears.
                Desktop.ScreenSaverWidget.checkScreensaver();
                AlertPopup alert = new AlertPopup();
                alert.Closed += (object sender2, PopupClosedEventArgs e2) =>
                {
                    Desktop.DesktopInvalidate(alert.AbsoluteBounds, false);
                };

                alert.Show(Translation.GetText("UserSettings.RestoreConfig.Done"));
            }

            #endregion
            // Device positions and the whole desktop are refreshed after every outcome, the error
            // ones included.
            Desktop.DevicesListWidget.ManagePosition();
            Desktop.DesktopInvalidate();
        }
        #endregion

		#region Event Firing methods (protected virtual)
		/// <summary>
		/// Called when [application mode changed].
		/// </summary>
		public static void OnApplicationModeChanged()
		{
			// Public so that other code can raise the event directly; it sends a null sender and
			// empty arguments, so listeners must read the new value from ApplicationMode.
			EventHandler handler = ApplicationModeChanged;
			if (handler != null)
			{
				handler(null, new EventArgs());
			}
		}
		#endregion

        #region Static methods
        /// <summary>
        /// Recovery step paired with Initialize: for the mode and code it deletes, restores or
        /// regenerates files in the setup folder and calls Initialize again, often with the same
        /// code so Initialize can escalate if loading still fails. After the recursive call
        /// returns, ErrorDuringInstallation is overwritten with this method's code, so after a
        /// chain of calls the outermost code is what callers see. Codes without a case in a mode's
        /// switch are only recorded and logged.
        /// </summary>
        private static void ErrorManagement(InitializationMode initMode, InitErrorCode initErrorCode)
        {

            switch (initMode)
            {
                // On application start the catalog, its archive, the settings XML, binary and
                // archive, and the language file are each recreated from the defaults in
                // UserSettingsBackup if missing, so the repairs below find these files unless a
                // write fails.
                case InitializationMode.AppStart:
                    {
                        #region NiveauDeCreation
                        //Les fichiers suivant "TebisCatalog.xml", "TouchCatalog.bin" , "TouchCatalog.arch
						//"LanguageFile.xml", "LanguageFile.bin" , "LanguageFile.arch" ," UserSettings.xml", "UserSettingsCytrix.bin"
                        // , "UserSettingsCytrix.arch" qui contiennent des valeurs indiquées dans 
                        //le BU viennent d'être crées
                        //sont copies dans SetupFiles
                        if (!Directory.Exists(SetupFilesDirectory))
                        {
                            Directory.CreateDirectory(SetupFilesDirectory);
                        }
                        // Archive and working catalog receive the same default catalog text, so on
                        // a fresh folder they start out identical.
                        if (!File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceArchiveFileName))
                        {
                            KeyTouchApplication.Log(SetupFilesDirectory + DeviceCatalog.CatalogDeviceArchiveFileName);
							// File.CreateText writes the default text as UTF-8 without a
							// byte-order mark, replacing nothing since the file was just found
							// missing.
							StreamWriter outputStreamArchive = File.CreateText(SetupFilesDirectory + DeviceCatalog.CatalogDeviceArchiveFileName);
							outputStreamArchive.Write(UserSettingsBackup.TebisCatalog);
							outputStreamArchive.Flush();
							outputStreamArchive.Close();
                        }

                        if (!File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName))
                        {
							KeyTouchApplication.Log(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName);
							StreamWriter outputStreamConfig = File.CreateText(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName);
							outputStreamConfig.Write(UserSettingsBackup.TebisCatalog);
							outputStreamConfig.Flush();
							outputStreamConfig.Close();
                        }

                        #region Mantis 0062007 La restauration usine masque l'erreur "Chargement de la configuration réalisé avec succès"

                        // Settings XML comes from its embedded default; the binary and its archive
                        // below are both written from the same embedded binary value.
                        if (!File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileName))
                        {
							KeyTouchApplication.Log(SetupFilesDirectory + UserSettings.UserSettingsFileName);
							StreamWriter outputStreamArchive = File.CreateText(SetupFilesDirectory + UserSettings.UserSettingsFileName);
							outputStreamArchive.Write(UserSettingsBackup.UserSettings);
							outputStreamArchive.Flush();
							outputStreamArchive.Close();
						}
                        if (!File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileBinName))
                        {
							KeyTouchApplication.Log(SetupFilesDirectory + UserSettings.UserSettingsFileBinName);
							// BinaryWriter writes the embedded value into a newly created file;
							// the archive copy below uses the same source, so a fresh folder
							// starts with matching binary and archive.
							FileStream fs = File.Create(SetupFilesDirectory + UserSettings.UserSettingsFileBinName);
							BinaryWriter bwbin = new BinaryWriter(fs);
							bwbin.Write(UserSettingsBackup.UserSettingsBin);
							bwbin.Flush();
							bwbin.Close();
						}
                        if (!File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileArchName))
                        {
                            KeyTouchApplication.Log(SetupFilesDirectory + UserSettings.UserSettingsFileArchName);
							FileStream fs = File.Create(SetupFilesDirectory + UserSettings.UserSettingsFileArchName);							
							BinaryWriter bwarch = new BinaryWriter(fs);
							bwarch.Write(UserSettingsBackup.UserSettingsBin);
							bwarch.Flush();
							bwarch.Close();
                        }
                        #endregion
						// The language file is restored last, also from UserSettingsBackup.
						if (!File.Exists(SetupFilesDirectory + TranslationManager.TranslationFileNameStatic))
						{
							KeyTouchApplication.Log(SetupFilesDirectory + TranslationManager.TranslationFileNameStatic);
							StreamWriter outputStreamArchive = File.CreateText(SetupFilesDirectory + TranslationManager.TranslationFileNameStatic);
							outputStreamArchive.Write(UserSettingsBackup.Language);
							outputStreamArchive.Flush();
							outputStreamArchive.Close();
						}
                        switch (initErrorCode)
                        {
                                #region case InitErrorCode.CatalogError:
                            // The working catalog is deleted and, when an archive exists, replaced
                            // by a copy before retrying with the same code. Since the block above
                            // wrote an archive if none existed, the reset branch runs only if that
                            // archive is still absent.
                            case InitErrorCode.CatalogError:
                                {
                                    #region Mantis 0051531: Radio Clock pas prises en compte en restauration usine 

                                    if (File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName))
                                    {
                                        File.Delete(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName);
                                    }

                                    if (File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceArchiveFileName))
                                    {
                                        // File.Copy without overwrite needs the target gone, which
                                        // the delete just above ensures.
                                        File.Copy(SetupFilesDirectory + DeviceCatalog.CatalogDeviceArchiveFileName, SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName);
                                        // If the catalog still fails to load, Initialize escalates
                                        // an AppStart CatalogError to CatalogArchiveError.
                                        Initialize(initMode, initErrorCode);
                                    }

                                    else
                                    {
                                        // Without an archive the settings get a light factory
                                        // reset and the pass is marked InitBackUpContextError.
                                        _userSettings.FactoryResetLight();
                                        Initialize(initMode, InitErrorCode.InitBackUpContextError);
                                    }

                                    #endregion

                                    break;
                                }
                                #endregion
                                #region case InitErrorCode.CatalogArchiveError:
                            // A failing archive leads to a light factory reset and a retry with
                            // the same code; on AppStart, Initialize accepts a failed catalog load
                            // under CatalogArchiveError, so the catalog check does not recurse
                            // again.
                            case InitErrorCode.CatalogArchiveError:
                                {
                                    _userSettings.FactoryResetLight();
                                    Initialize(initMode, initErrorCode);
                                    break;
                                }
                                #endregion
                                #region case InitErrorCode.DeviceError:
                            // The settings XML is dropped, FromBinary is run on the setup folder,
                            // and if an extract file then exists it is copied in as the new XML
                            // before retrying. If no extract appears, DeviceErrorBin is handled
                            // directly without another Initialize pass.
                            case InitErrorCode.DeviceError:
                                {
                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileName))
                                    {
                                        File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileName);
                                    }

                                    UserSettings.FromBinary(SetupFilesDirectory);

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName))
                                    {
                                        File.Copy(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName, SetupFilesDirectory + UserSettings.UserSettingsFileName);
                                        Initialize(initMode, initErrorCode);
                                    }

                                    else

                                    {
                                        ErrorManagement(initMode, InitErrorCode.DeviceErrorBin);

                                    }
			
                                    break;
                                }
                                #endregion
                                #region case InitErrorCode.DeviceErrorBin:
                            // Like DeviceError, but the binary is first replaced by its archive
                            // copy, so the extract is rebuilt from the archived binary; without an
                            // archive, FromBinary runs with no binary file present.
                            case InitErrorCode.DeviceErrorBin:
                                {
                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileName))
                                    {
                                        File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileName);
                                    }

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileBinName))
                                    {
                                        File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileBinName);
                                    }

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileArchName))
                                    {
                                        // Copy without overwrite relies on the binary having been
                                        // deleted just above.
                                        File.Copy(SetupFilesDirectory + UserSettings.UserSettingsFileArchName, SetupFilesDirectory + UserSettings.UserSettingsFileBinName);
                                    }


                                    UserSettings.FromBinary(SetupFilesDirectory);

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName))
                                    {
                                        File.Copy(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName, SetupFilesDirectory + UserSettings.UserSettingsFileName);
                                        Initialize(initMode, initErrorCode);
                                    }

                                    else

                                    {
                                        ErrorManagement(initMode, InitErrorCode.DeviceErrorArchBin);

                                    }

                                    break;
                                }
                                #endregion
                                #region case InitErrorCode.DeviceErrorArchBin:
                            // Last file-level step: a default device XML is generated and the
                            // transcoder's XML configuration file is deleted before retrying. If
                            // AppStart loading still fails under this code, Initialize resets the
                            // settings and retries with InitBackUpContextError.
                            case InitErrorCode.DeviceErrorArchBin:
                                {


                                    _userSettings.CreateUserDeviceDefaultXMLFile(SetupFilesDirectory + UserSettings.UserSettingsFileName);

                                    #region Mantis 0060492:Suppression d'un périphérique du projet ETS
                                    TranscoderKNX.theUniqueInstance.AI_DeleteXmlConfigFile();
                                    #endregion
                                    Initialize(initMode, initErrorCode);

                                    break;
                                }
                                #endregion
                                #region Default
                            // Any other code, InitBackUpContextError included, resets the settings
                            // and retries as InitBackUpContextError.
                            default:
                                {
                                    _userSettings.FactoryResetLight();
                                    Initialize(initMode, InitErrorCode.InitBackUpContextError);

                                    break;
                                }
                                #endregion
                        }
                        #endregion
                        break;
                    }
                // A USB import repairs a narrower set of files; codes with no case here are only
                // recorded.
                case InitializationMode.FromUSB:
                    {
                        switch (initErrorCode)
                        {
                            #region case InitErrorCode.CatalogError:
                            // The imported catalog is deleted and replaced by the embedded default
                            // catalog, not by the local archive, before retrying with the same
                            // code; a second catalog failure on USB escalates to
                            // InitBackUpContextError in Initialize.
                            case InitErrorCode.CatalogError:
                                {
                                    #region NiveauDeCreation

                                    if (File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName))
                                    {
                                        File.Delete(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName);
                                    }

                                    if (!File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName))
                                    {
                                        KeyTouchApplication.Log(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName);
                                        StreamWriter outputStreamConfig = File.CreateText(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName);
                                        outputStreamConfig.Write(UserSettingsBackup.TebisCatalog);
                                        outputStreamConfig.Flush();
                                        outputStreamConfig.Close();
                                    }

                                    #endregion
                                    Initialize(initMode, initErrorCode);
                                    break;
                                }
                                #endregion
                                #region case InitErrorCode.CatalogArchiveError:
                            // Resets the settings and retries as InitBackUpContextError, which
                            // ends the catalog escalation.
                            case InitErrorCode.CatalogArchiveError:
                                {
                                    _userSettings.FactoryResetLight();
                                    Initialize(initMode, InitErrorCode.InitBackUpContextError);
                                    break;
                                }
                                #endregion
                                #region case InitErrorCode.DeviceError:
                            // Both the imported catalog and the settings XML are removed, and the
                            // catalog is restored from the local archive before retrying; without
                            // an archive the settings get a light factory reset instead.
                            case InitErrorCode.DeviceError:
                                {
                                    #region Mantis 0052559: Mise à jour NV* avec le F8L

                                    if (File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName))
                                    {
                                        File.Delete(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName);
                                    }

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileName))
                                    {
                                        File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileName);
                                    }

                                    #endregion

                                    #region Mantis 0062007 La restauration usine masque l'erreur "Chargement de la configuration réalisé avec succès"

                                    // The archive file name differs from the working one, so the
                                    // archive survives the delete above and can be copied back.
                                    if (File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceArchiveFileName))
                                    {
                                        File.Copy(SetupFilesDirectory + DeviceCatalog.CatalogDeviceArchiveFileName, SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName);
                                        Initialize(initMode, initErrorCode);
                                    }

                                    else
                                    {
                                        _userSettings.FactoryResetLight();
                                        Initialize(initMode, InitErrorCode.InitBackUpContextError);
                                    }
                                    #endregion

                                    break;
                                }


                                #endregion
                                #region case InitErrorCode.DeviceErrorBin:
                            // Same recovery as the AppStart DeviceErrorBin case: restore the
                            // binary from its archive, extract it, copy the extract over the XML,
                            // retry.
                            case InitErrorCode.DeviceErrorBin:
                                {
                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileName))
                                    {
                                        File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileName);
                                    }

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileBinName))
                                    {
                                        File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileBinName);
                                    }

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileArchName))
                                    {
                                        File.Copy(SetupFilesDirectory + UserSettings.UserSettingsFileArchName, SetupFilesDirectory + UserSettings.UserSettingsFileBinName);
                                    }


                                    UserSettings.FromBinary(SetupFilesDirectory);

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName))
                                    {
                                        File.Copy(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName, SetupFilesDirectory + UserSettings.UserSettingsFileName);
                                        Initialize(initMode, initErrorCode);
                                    }

                                    else

                                    {
                                        ErrorManagement(initMode, InitErrorCode.DeviceErrorArchBin);

                                    }
			


                                    break;

                                }
                                #endregion
                                #region case InitErrorCode.DeviceErrorArchBin:
                            // Writes a default device XML and deletes the transcoder's XML
                            // configuration before retrying, as on AppStart.
                            case InitErrorCode.DeviceErrorArchBin:
                                {
                                    #region NiveauDeCreation

                                    #region Comparaison avec la version 5l

                                    _userSettings.CreateUserDeviceDefaultXMLFile(SetupFilesDirectory + UserSettings.UserSettingsFileName);

                                    #endregion

                                    #region Mantis 0060492:Suppression d'un périphérique du projet ETS
                                    TranscoderKNX.theUniqueInstance.AI_DeleteXmlConfigFile();
                                    #endregion
                                    Initialize(initMode, initErrorCode);
                                    #endregion
                                    break;
                                }
                                #endregion
                                #region case InitErrorCode.InitBackUpContextError:
                            // After a light factory reset the pass retries with
                            // InitBackUpContextError, which Initialize accepts on a failed catalog
                            // load and, for any nonzero display result other than 3, turns into
                            // InitBackUpContextFactoryError without recursing.
                            case InitErrorCode.InitBackUpContextError:
                                {
                                    _userSettings.FactoryResetLight();
                                    Initialize(initMode, initErrorCode);
                                    break;
                                }
                                #endregion
                        }
                        break;
                    }
                // Configuration downloads over the bus only repair the user-settings files; the
                // catalog is left as it is.
                case InitializationMode.FromCOM:
                    {
                        switch (initErrorCode)
                        {
                            #region case InitErrorCode.DeviceErrorBin:
                            // Same binary-from-archive recovery as in the other modes.
                            case InitErrorCode.DeviceErrorBin:
                                {
                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileName))
                                    {
                                        File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileName);
                                    }

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileBinName))
                                    {
                                        File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileBinName);
                                    }

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileArchName))
                                    {
                                        File.Copy(SetupFilesDirectory + UserSettings.UserSettingsFileArchName, SetupFilesDirectory + UserSettings.UserSettingsFileBinName);
                                    }


                                    UserSettings.FromBinary(SetupFilesDirectory);

                                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName))
                                    {
                                        File.Copy(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName, SetupFilesDirectory + UserSettings.UserSettingsFileName);
                                        Initialize(initMode, initErrorCode);
                                    }

                                    else

                                    {
                                        ErrorManagement(initMode, InitErrorCode.DeviceErrorArchBin);

                                    }
			


                                    break;

                                }
                                #endregion
                                #region case InitErrorCode.DeviceErrorArchBin:
                            // Unlike the AppStart and USB cases, the transcoder's XML
                            // configuration file is kept; only a default device XML is written
                            // before the retry.
                            case InitErrorCode.DeviceErrorArchBin:
                                {
                                    #region Comparaison avec la version 5l
                                    UserSettings.CreateUserDeviceDefaultXMLFile(SetupFilesDirectory + UserSettings.UserSettingsFileName);

                                    Initialize(initMode, initErrorCode);
                                    #endregion
                                    break;
                                }
                                #endregion
                                #region case InitErrorCode.InitBackUpContextError:
                            case InitErrorCode.InitBackUpContextError:
                                {
                                    _userSettings.FactoryResetLight();
                                    Initialize(initMode, initErrorCode);
                                    break;
                                }
                                #endregion
                        }
                        break;
                    }
                // Table-status initialization handles only InitBackUpContextError; every other
                // code is just recorded.
                case InitializationMode.FromTableStatus:
                    {
                        switch (initErrorCode)
                        {
                            #region case InitErrorCode.InitBackUpContextError:
                            case InitErrorCode.InitBackUpContextError:
                                {
                                    _userSettings.FactoryResetLight();
                                    Initialize(initMode, initErrorCode);
                                    break;
                                }
                                #endregion

                        }
                        break;
                    }


            }

            // Also reached for codes without a case, which are therefore recorded and logged
            // without any retry.
            ErrorDuringInstallation = initErrorCode;

            KeyTouchApplication.Log("ErrorManagement " + initErrorCode);
        }

        //Initialisation différé selon événements externes
        private static void Initialize(InitializationMode initMode, InitErrorCode initErrorCode)
        {
            // Loads catalog and settings for the given mode; the code passed in says how far
            // recovery has already gone, and each failure escalates through ErrorManagement. A
            // pass that succeeds or accepts its error builds the layout and desktop via
            // InitializeStandard, shows pending messages and switches to Runtime. Exceptions are
            // logged and swallowed, so a pass that throws after the first mode change leaves
            // ApplicationMode at Initialization.
            try
            {   
                KeyTouchApplication.Log("initmode : " + initMode.ToString() + " initErrorCode : " + initErrorCode.ToString());

                UpdateDatasProductionSoftware();
                // Raises ApplicationModeChanged unless the mode already was Initialization or
                // SuppressRedraw is set.
                ApplicationMode = ApplicationMode.Initialization;

                // The transcoder flag is true only for AppStart passes; Run clears it again after
                // the first pass.
                TranscoderKNX.theUniqueInstance.ApplicationMode = (initMode == InitializationMode.AppStart);

                // Logging is configured once, from log4net.config beside the assembly; the
                // transcoder gets its own named logger only if it has none yet.
                if (_log == null)
                {
                    string logFile = string.Empty;
                    _log = log4net.LogManager.GetLogger("Plugin");
                    logFile = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\log4net.config";
                    if (KnxLinking.TranscoderKNX.Log4Net == null)
                    {
                        KnxLinking.TranscoderKNX.Log4Net = log4net.LogManager.GetLogger("TranscodageKNXPlugin");
                    }


                    log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo(logFile));
                }

                // Folder of the executing assembly's first module plus a trailing backslash, e.g.
                // C:\Panel\ for C:\Panel\App.dll.
                _appDirectory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\";
                
                if (initMode == InitializationMode.AppStart)
                {
                    // The unhandled-exception handler is attached on AppStart passes only; USB,
                    // COM and table-status passes leave subscriptions as they are.
                    System.AppDomain currentDomain = System.AppDomain.CurrentDomain;
                    currentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandldedExceptionHandler);
                }

                // A resource archive found beside the application is unpacked and then deleted, so
                // later passes skip this step.
                if (File.Exists(_appDirectory + @"\AppRessources.zip"))
                {
                    Compression.UnzipAppRessources(_appDirectory + @"\AppRessources.zip");

                    File.Delete(_appDirectory + @"\AppRessources.zip");
                }

                // _appDirectory already ends with a backslash, so LastIndexOf finds that final
                // character and the substring is the whole path: C:\Panel\ gives
                // C:\Panel\KeyTouch.Resources\.
                _resourcesDirectory = _appDirectory.Substring(0, (_appDirectory.LastIndexOf(@"\") + 1)) + @"KeyTouch.Resources\";

                _iconsDirectory = _appDirectory + @"Icons\";

                // Custom images, setup and USB folders set earlier by PluginInitialization are
                // kept; only empty ones receive defaults.
                if (string.IsNullOrEmpty(_customImagesDirectory))
                {
                    _customImagesDirectory = _appDirectory + @"CustomImages\";
                }
                _customImagesBackupDirectory = _appDirectory + @"CustomImagesBackup\";
                _customWallpaperDirectory = _customImagesDirectory + @"Wallpaper\";
                _customDeviceImageDirectory = _customImagesDirectory + @"Icons\";
                _customScreensaverDirectory = _customImagesDirectory + @"ScreenSaver\";

                
                if (string.IsNullOrEmpty(_setupFilesDirectory))
                {
                    _setupFilesDirectory = _appDirectory + @"SetupFiles\";
                }

                if (string.IsNullOrEmpty(_usbDirectory))
                {
                    _usbDirectory = Path.GetFullPath(@"C:\USBStorage\");
                }

                // Only the two back-up-context codes carry over as the starting error state; every
                // other pass starts at None, and ErrorManagement records its own code once it
                // returns.
                if (initErrorCode == InitErrorCode.InitBackUpContextError || initErrorCode == InitErrorCode.InitBackUpContextFactoryError)
                {
                    ErrorDuringInstallation = initErrorCode;
                }
                else
                {
                    ErrorDuringInstallation = InitErrorCode.None;
                }

				// Both branches snapshot a few display settings and then replace settings and
				// catalog with new, unloaded instances; the USB catalog-error branch also writes
				// the embedded default catalog if no catalog file exists.
				if (initMode == InitializationMode.FromUSB && initErrorCode == InitErrorCode.CatalogError)
				{
				    saveUserSettings();
		            _userSettings = new UserSettings(false);
				    _deviceCatalog = new DeviceCatalog();

				if (initMode == InitializationMode.FromUSB && initErrorCode == InitErrorCode.CatalogError && !File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName))
				{
						KeyTouchApplication.Log(SetupFilesDirectory +DeviceCatalog.CatalogDeviceFileName);
						StreamWriter outputStreamConfig = File.CreateText(SetupFilesDirectory +DeviceCatalog.CatalogDeviceFileName);
						outputStreamConfig.Write(UserSettingsBackup.TebisCatalog);
						outputStreamConfig.Flush();
						outputStreamConfig.Close();
					}
				}
				else
				{
					#region Sauvegarde de la valeur de certains parametres après factory reset

					saveUserSettings();
					#endregion
                    _userSettings = new UserSettings(false);
                    _deviceCatalog = new DeviceCatalog();
				}
                #region Chargement des configurations BU (STD & USER)

                // A failed catalog load escalates by mode: on USB, COM and table status, None
                // becomes CatalogError and a second catalog failure becomes
                // InitBackUpContextError; on AppStart, None becomes CatalogError, then
                // CatalogArchiveError, which is accepted. Codes not listed continue with whatever
                // was loaded.
                if (!_deviceCatalog.LoadDeviceCatalog())
                {
                    if (initMode == InitializationMode.FromUSB ||
                        initMode == InitializationMode.FromCOM ||
                        initMode == InitializationMode.FromTableStatus)
                    {
                        switch (initErrorCode)
                        {
                            #region case InitErrorCode.None:
                            case InitErrorCode.None:
                                {
                                    ErrorManagement(initMode, InitErrorCode.CatalogError);
                                    return;

                                }
                            #endregion
                            #region case InitErrorCode.CatalogError:
                            case InitErrorCode.CatalogError:
                                {
                                    // Recorded here as well as by ErrorManagement, which stores
                                    // the same code when it returns.
                                    ErrorDuringInstallation = InitErrorCode.InitBackUpContextError;
                                    ErrorManagement(initMode, InitErrorCode.InitBackUpContextError);

                                    return;
                                }
                            #endregion
                            #region case InitErrorCode.CatalogArchiveError:
                            case InitErrorCode.CatalogArchiveError:
                                {
                                    ErrorDuringInstallation = InitErrorCode.InitBackUpContextError;
                                    ErrorManagement(initMode, InitErrorCode.InitBackUpContextError);

                                    return;
                                }
                                #endregion
                        }
                    }
                    else
                    {
                        switch (initErrorCode)
                        {
                            #region case InitErrorCode.CatalogArchiveError:
                            // On AppStart a catalog still failing after the archive step is
                            // accepted and loading carries on.
                            case InitErrorCode.CatalogArchiveError:
                                {
                                    break;
                                }
                                #endregion
                            #region case InitErrorCode.None:
                            case InitErrorCode.None:
                                {
                                    ErrorManagement(initMode, InitErrorCode.CatalogError);
                                    return;

                                }
                            #endregion
                            #region case InitErrorCode.CatalogError:
                            case InitErrorCode.CatalogError:
                                {
                                    ErrorManagement(initMode, InitErrorCode.CatalogArchiveError);

                                    return;
                                }
                            #endregion
                        }
                    }

                }
                
				// Result 0 skips all the recovery below; 3 on USB, 2 on AppStart, and 13 on
				// AppStart with a factory-reset marker each have their own path, and any other
				// nonzero value is handled as an error by mode and code.
				int loadResult = _userSettings.LoadDisplayConfiguration(initMode);

                if (loadResult == 3 && initMode == InitializationMode.FromUSB)
                {

                    #region Mantis 0062007 La restauration usine masque l'erreur "Chargement de la configuration réalisé avec succès"

                    // A USB load returning 3 falls back to the local binary: its extract replaces
                    // the settings XML and fresh settings are loaded. Unlike most error paths, the
                    // ErrorManagement calls here are not followed by return, so this pass still
                    // runs the backup step, InitializeStandard and the switch to Runtime.
                    if (UserSettings.FromBinary(SetupFilesDirectory))
                    {
						if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName))
						{
							if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileName))
							{
								File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileName);

							}

							File.Copy(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName, SetupFilesDirectory + UserSettings.UserSettingsFileName);
							saveUserSettings();
							_userSettings = new UserSettings(false);
							// Reloaded as AppStart even though the pass itself is FromUSB.
							int reloadResult = _userSettings.LoadDisplayConfiguration(InitializationMode.AppStart);
							if (reloadResult != 0)
							{
								ErrorDuringInstallation = InitErrorCode.InitBackUpContextError;
								ErrorManagement(initMode, InitErrorCode.InitBackUpContextError);
							}
							else
							{
								// RestoreUsb shows its own message for this code.
								ErrorDuringInstallation = InitErrorCode.InitRestoreBackupConf;
							}

						} 
						else
						{
							ErrorManagement(initMode, InitErrorCode.InitBackUpContextError);
						}

                    }
                    else
                    {
                        ErrorManagement(initMode, InitErrorCode.InitBackUpContextError);
                    }
                    #endregion
                }
                else
                {
					// Result 2 on AppStart hands over to the download path: the desktop is built
					// first because EibInitialization uses it, and EibInitialization then runs a
					// FromCOM pass that loads everything again.
					if ((loadResult == 2 && initMode == InitializationMode.AppStart))
						{
							InitializeStandard(InitializationMode.AppStart);
							EibInitialization(true);
							return;
						}
						else
						{
							// With a factory-reset marker present, result 13 on AppStart writes
							// the default settings XML if missing and restarts the same pass; the
							// marker is deleted only at the end of a pass that gets through.
							if (File.Exists(SetupFilesDirectory + UserSettings.FactoryResetName) && (initMode == InitializationMode.AppStart) && (loadResult==13)) 
							{
                            	if (!File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileName))
                                {
									KeyTouchApplication.Log(SetupFilesDirectory + UserSettings.UserSettingsFileName);
									StreamWriter outputStreamArchive = File.CreateText(SetupFilesDirectory + UserSettings.UserSettingsFileName);
									outputStreamArchive.Write(UserSettingsBackup.UserSettings);
									outputStreamArchive.Flush();
									outputStreamArchive.Close();
                                }
								
								Initialize(initMode, initErrorCode);
								return;
							}
							else
							{
								if (loadResult != 0)
								{
									// USB and COM passes accept a failure already under
									// InitBackUpContextError by upgrading it to the factory error;
									// any other code escalates straight to InitBackUpContextError.
									if (initMode == InitializationMode.FromUSB || initMode == InitializationMode.FromCOM)
									{
										switch (initErrorCode)
										{
											 case InitErrorCode.InitBackUpContextError:
											{
												ErrorDuringInstallation = InitErrorCode.InitBackUpContextFactoryError;

												break;
											}
											default:
											{
												ErrorDuringInstallation = InitErrorCode.InitBackUpContextError;
												ErrorManagement(initMode, InitErrorCode.InitBackUpContextError);

												return;
											}
										}
									}
									else
									{
										switch (initErrorCode)
										{
											case InitErrorCode.CatalogArchiveError:
											{
												break;
											}
											case InitErrorCode.None:
											{
												// With no earlier error, a settings file listing
												// devices while the catalog describes none is
												// accepted; every other combination starts the
												// DeviceError chain.
												if (_userSettings.Devices.Count != 0)
												{
													if (_deviceCatalog.DeviceDescriptors.Count == 0)
													{
														break;
													}
													else
													{
														ErrorManagement(initMode, InitErrorCode.DeviceError);
														return;
													}
												}
												else
												{
													ErrorManagement(initMode, InitErrorCode.DeviceError);
													return;
												}
											}
											// Each code moves one step on: CatalogError to
											// DeviceError, DeviceError to DeviceErrorBin,
											// DeviceErrorBin to DeviceErrorArchBin, and
											// DeviceErrorArchBin to a light factory reset with
											// InitBackUpContextError.
											case InitErrorCode.CatalogError:
											{
												ErrorManagement(initMode, InitErrorCode.DeviceError);
												return;
											}
											case InitErrorCode.DeviceError:
											{
												ErrorManagement(initMode, InitErrorCode.DeviceErrorBin);
                                                return;
											}
											case InitErrorCode.DeviceErrorBin:
											{
												ErrorManagement(initMode, InitErrorCode.DeviceErrorArchBin);

												return;
											}
											case InitErrorCode.DeviceErrorArchBin:
											{
												UserSettings.FactoryResetLight();
												Initialize(initMode, InitErrorCode.InitBackUpContextError);
												return;
											}
											// End of the chain: the failed load is accepted and
											// flagged, which on AppStart triggers the
											// USBImport.Error popup below.
											case InitErrorCode.InitBackUpContextError:
											{ 
												ErrorDuringInstallation = InitErrorCode.InitBackUpContextFactoryError;
												break;
											}
											default:
											{ 
												UserSettings.FactoryResetLight();
												Initialize(initMode, InitErrorCode.InitBackUpContextError);
												return;
											}
									    }
									}
								}
							}
						}
				}
                #endregion

                // Only passes that started without an error refresh the backups: a clean USB
                // import makes the current catalog the new archive and writes the settings binary;
                // a clean COM load copies the settings binary over its archive.
                switch (initMode)
                {
                    #region case InitializationMode.FromUSB:
                    case InitializationMode.FromUSB:
                        {
							if (initErrorCode == InitErrorCode.None)
							{
								if (File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceArchiveFileName))
								{
									// The old archive is deleted first because File.Copy without
									// overwrite fails when the target exists.
									File.Delete(SetupFilesDirectory + DeviceCatalog.CatalogDeviceArchiveFileName);

								}

								if (File.Exists(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName))
								{
									File.Copy(SetupFilesDirectory + DeviceCatalog.CatalogDeviceFileName, SetupFilesDirectory + DeviceCatalog.CatalogDeviceArchiveFileName);
								}

								UserSettings.ToBinary();
							}
                            break;
                        }
                    #endregion
                    #region case InitializationMode.FromCOM:
                    case InitializationMode.FromCOM:
                        {
                            if (initErrorCode == InitErrorCode.None)
                            {
                                if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileArchName))
                                {
                                    File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileArchName);

                                }

                                if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileBinName))
                                {
                                    File.Copy(SetupFilesDirectory + UserSettings.UserSettingsFileBinName, SetupFilesDirectory + UserSettings.UserSettingsFileArchName);
                                }
                            }
                            break;
                        }
                    #endregion
                }

                // Builds or refreshes layout and desktop; on AppStart this is where the desktop
                // form is created, which the Desktop calls below rely on.
                InitializeStandard(initMode);
                
                Desktop.AddHock();

                #region Gestion des erreurs a afficher
				if (initMode == InitializationMode.AppStart)
				{					
					if (ErrorDuringInstallation == InitErrorCode.InitBackUpContextError || ErrorDuringInstallation == InitErrorCode.InitBackUpContextFactoryError)
					{
						AlertPopup alert = new AlertPopup();
						alert.Show(Translation.GetText("USBImport.Error"));
                    }
                }
                // The factory-reset marker is consumed here: after the popup and removal of unused
                // custom images it is deleted, so the message appears once per reset.
                if (File.Exists(SetupFilesDirectory + UserSettings.FactoryResetName)) 
                {
                    AlertPopup alert = new AlertPopup();
                    alert.Show(Translation.GetText("UserSettings.FactoryReset.Reboot.PopUpContent"));

                    KeyTouchApplication.Log("Factory reset done after reboot");

                    // Suppression des fichiers custom images non utilisés
                    UserSettings.RemoveCustomImagesNotUsed();
       
                    File.Delete(SetupFilesDirectory + UserSettings.FactoryResetName);
                   
                }
  
                #endregion
                // Switching to Runtime last raises ApplicationModeChanged only after loading and
                // desktop setup are done, unless SuppressRedraw is set.
                Desktop.Header.TitleWidth = Desktop.Header.TitleWidthInRuntime;
                ApplicationMode = ApplicationMode.Runtime;

            }
            catch (Exception ex)
            {
                Log("Exception in KeyTouchApplication.Initialize", ex);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Logs the unhandled exception and disposes the desktop form, marshalling to its UI thread
        /// with Invoke when needed. The two steps have separate try blocks so a failed cast or log
        /// does not prevent the disposal; the runtime still ends the process after this handler.
        /// </summary>
        private static void UnhandldedExceptionHandler(Object sender, UnhandledExceptionEventArgs args)
        {
            try
            {
                Exception e = (System.Exception)args.ExceptionObject;
                Log("UnhandldedExceptionHandler : ", e);
            }
            catch (Exception ex)
            {
                Log("UnhandldedExceptionHandler", ex);
            }

            try
            {
                Action dispose = new Action(	() =>
                                                    {
                                                        Desktop.Dispose();

                                                    }
                                            );
                
                if (Desktop.InvokeRequired)
                {
                    // Invoke blocks until the UI thread has run the disposal.
                    Desktop.Invoke(dispose);
                }
                else
                {
                    dispose();
                }
            }
            catch (Exception ex)
            {
                Log("UnhandldedExceptionHandler", ex);
            }
        }
        /// <summary>
        /// Derives the layout from the settings' orientation and resolution, then builds the
        /// desktop on AppStart or refreshes the existing one otherwise. Only three layouts are
        /// handled; any other combination throws into the catch below, which logs it and leaves
        /// paths, translation and desktop as they were.
        /// </summary>
        private static void InitializeStandard(InitializationMode initMode)
        {
            try
            {
                DateTime dt1 = new DateTime();
				DateTime dt2 = new DateTime();

                dt1 = DateTime.Now;
                // Five in landscape: 3 devices per page on a 480×272 surface, with its own skin,
                // wallpaper and screensaver folders.
                if (UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && UserSettings.CurrentResolution == ApplicationResolution.Five)
                {
                    UserSettings.DevicesPerPage = 3;
                    _skinsDirectory = _appDirectory + @"Skins5L\";
                    _iconsContractedDirectory = _appDirectory + @"Icons5\Contracted\";
                    _iconsExpandedDirectory = _appDirectory + @"Icons5\Expanded\";
                    _wallpaperDirectory = _appDirectory + @"Wallpapers5L\";
                    _deviceImagesDirectory = _appDirectory + @"DeviceImages\";
                    _screensaverDirectory = _appDirectory + @"ScreenSavers5L\";
                    _customScreensaverDirectoryForDevice = _customScreensaverDirectory + @"5L\";
                    _customWallpaperDirectoryForDevice = _customWallpaperDirectory + @"5L\";
                    UserSettings.CurrentWidth = 480;
                    UserSettings.CurrentHeight = 272;
                }
                else if (UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && UserSettings.CurrentResolution == ApplicationResolution.Five)
                {
                    // Five in portrait: the same size turned to 272×480 with 4 devices per page;
                    // icons are shared with the landscape variant.
                    UserSettings.DevicesPerPage = 4;
                    _iconsContractedDirectory = _appDirectory + @"Icons5\Contracted\";
                    _iconsExpandedDirectory = _appDirectory + @"Icons5\Expanded\";
                    _skinsDirectory = _appDirectory + @"Skins5P\";
                    _wallpaperDirectory = _appDirectory + @"Wallpapers5P\";
                    _deviceImagesDirectory = _appDirectory + @"DeviceImages\";
                    _screensaverDirectory = _appDirectory + @"ScreenSavers5P\";
                    _customScreensaverDirectoryForDevice = _customScreensaverDirectory + @"5P\";
                    _customWallpaperDirectoryForDevice = _customWallpaperDirectory + @"5P\";
                    UserSettings.CurrentWidth = 272;
                    UserSettings.CurrentHeight = 480;
                }
                else if (UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    // Eight in landscape: 6 devices per page on 800×480 with the 8 icon set.
                    UserSettings.DevicesPerPage = 6;
                    _iconsContractedDirectory = _appDirectory + @"Icons8\Contracted\";
                    _iconsExpandedDirectory = _appDirectory + @"Icons8\Expanded\";
                    _skinsDirectory = _appDirectory + @"Skins8L\";
                    _wallpaperDirectory = _appDirectory + @"Wallpapers8L\";
                    _deviceImagesDirectory = _appDirectory + @"DeviceImages\";
                    _screensaverDirectory = _appDirectory + @"ScreenSavers8L\";
                    _customScreensaverDirectoryForDevice = _customScreensaverDirectory + @"8L\";
                    _customWallpaperDirectoryForDevice = _customWallpaperDirectory + @"8L\";
                    UserSettings.CurrentWidth = 800;
                    UserSettings.CurrentHeight = 480;
                }
                else
                {
                    throw new Exception("The application handle only 5\" portrait / landscape and 8\" landscape");
                }
				dt2 = DateTime.Now;
				// Holds only the time spent selecting the layout above.
				_etalon_LoadTranslation = dt2 - dt1;
                if (initMode == InitializationMode.AppStart)
                {                   
                    // The translation manager is created once; later passes only switch its
                    // language.
                    if (_translation == null)
                    {
                        _translation = new TranslationManager(false);
                        _languages = _translation.GetAvailableLanguages();
                    }
                    else
                    {
                        _translation.Language = UserSettings.Language;
                    }

                    BusStatusConnected = TranscoderKNX.theUniqueInstance.UARTBusAvailable;

                    // A new form is built on every AppStart pass and the subscriptions below are
                    // added each time; Dispose removes one of each.
                    _desktop = new DesktopForm();

                    _desktop.InitializeWidgets();

                    UpdateIndicatorsHandler = new EventHandler<KnxLinking.GRAPH_TX_EVTEventArgs>(UpdateIndicators);
                    TranscoderKNX.theUniqueInstance.RUNTIME_GRAPH_EVT += UpdateIndicatorsHandler;
                    TranscoderKNX.theUniqueInstance.UART_CONNECTED_EVT += new EventHandler(BusConnected);
                    TranscoderKNX.theUniqueInstance.UART_DISCONNECTED_EVT += new EventHandler(BusDisconnected);
                    TranscoderKNX.theUniqueInstance.ETS_DOWNLOADING += new EventHandler(ETSDownloadingRunning);
                }
                else
                {
                   if (_translation == null)
                    {
                        _translation = new TranslationManager(false);
                        _languages = _translation.GetAvailableLanguages();
                    }
                    else
                    {
                        _translation.Language = UserSettings.Language;
                    }
                    // Other passes reuse the existing form, so an AppStart pass must have run
                    // first: the background is refreshed and the device list widget is disposed
                    // and replaced by a new one.
                    _desktop.UpdateBackground();

                    _desktop.DevicesListWidget.Dispose();
                    _desktop.DevicesListWidget = null;
                    _desktop.DevicesListWidget = new DevicesListWidget();

                    _desktop.DevicesListWidget.Visible = true;

                    // RaiseModeChange(false) is called on each device widget of the new list.
                    foreach (DeviceWidget ele in _desktop.DevicesListWidget.Devices)
                    {
                        ele.RaiseModeChange(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Exception in KeyTouchApplication.InitializeStandard", ex);
            }
        }

        public static void HideSplash()
        {
            // Splash events carry a null sender; nothing happens when no listener is attached,
            // which also holds for CloseSplash and ShowSplash.
            EventHandler handler = OnHideSplash;

            if (handler != null)
            {
                handler(null, new EventArgs());
            }
        }

        public static void CloseSplash()
        {
            EventHandler handler = OnCloseSplash;

            if (handler != null)
            {
                handler(null, new EventArgs());
            }
        }

        public static void ShowSplash()
        {
            EventHandler handler = OnShowSplash;

            if (handler != null)
            {
                handler(null, new EventArgs());
            }
        }

        /// <summary>
        /// Copies date format, time format and the three screensaver timers into the public _saved
        /// fields just before Initialize replaces the settings object; without settings the fields
        /// keep their previous or initial values.
        /// </summary>
        public static void saveUserSettings()
        {
            if (UserSettings != null)
            {
                _savedDateFormat = UserSettings.DateFormat;
                _savedTimeFormat = UserSettings.TimeFormat;
                _savedScreensaverouttimer = UserSettings.ScreenSaverOutTimer;
                _savedScreensavertimerdisplayoff = UserSettings.ScreenSaverTimerDisplayOff;
                _savedScreensavertimerstandBy = UserSettings.ScreenSaverTimerStandBy;
            }
        }
        #region Changement état RUNTIME

        /// <summary>
        /// Handles the transcoder's runtime graph events; only received data points are processed.
        /// Every settings device with the event's id and an indicator of that name gets the new
        /// value, then, under the lock, its widget's buffers are invalidated and the device's state
        /// change is raised.
        /// </summary>
        public static void UpdateIndicators(object sender, KnxLinking.GRAPH_TX_EVTEventArgs e)
        {
            if (e.Graph_Evt_Types == KnxLinking.GRAPH_EVT_TYPES.GE_DP_RECEIVED)
            {
                // FindAll returns an empty list, not null, when no device matches.
                List<Device> deviceList = KeyTouchApplication.UserSettings.Devices.FindAll(dev => dev.DeviceId == e.GraphDeviceId);
                if (deviceList != null)
                {
                    foreach (Device device in deviceList)
                    {
                        if (device.IndicatorsValues.ContainsKey(e.DpName))
                        {
                            device.IndicatorsValues[e.DpName] = e.DpValue;
                            lock (_keyTouchlockObject)
                            {
                                if (KeyTouchApplication.Desktop.DevicesListWidget != null && KeyTouchApplication.Desktop.DevicesListWidget.Devices != null)
                                {
                                    // Widgets are matched by device id; a device without a widget
                                    // still gets its state-change call.
                                    DeviceWidget widget = KeyTouchApplication.Desktop.DevicesListWidget.Devices.Find(pDeviceWidget => pDeviceWidget.DeviceID == device.DeviceId);
                                    if (widget != null)
                                    {
                                        widget.InvalidateBuffers(true, false, true);
                                    }
                                }
                                device.OnStateChanged(e.DpName, e.DpValue);
                                LogWithTimeDebug("device.OnStateChanged(e.DpName, e.DpValue)");
                            }
                        }
                    }
                }
                // Logged for every received data point, matched or not.
                Log(string.Format("UpdateIndicators {0} : {1} {2}", e.GraphDeviceId, e.DpName, e.DpValue));
            }
        }
        #endregion

        private static void WakeMeUp(int id)
        {
            // Raises WakeUp with the given id and a null sender.
            EventHandler<WakeUpEventArgs> handler = WakeUp;

            if (handler != null)
            {
                handler(null, new WakeUpEventArgs() { Id = id });
            }
        }

        #region Chargement état USB

        #region Mantis 0062170 Gestion du ETS download
        public static void StopETSTimer()
        {
        }

        public static bool IsETSTimerRunning()
        {
			return false;
        }

        /// <summary>
        /// Completes a configuration download. True rebuilds the settings XML from the binary and
        /// runs a FromCOM pass, or resets and runs under InitBackUpContextError if the binary
        /// cannot be read; false waits, resets and runs the same error pass. The popup depends on
        /// ErrorDuringInstallation after the pass, and device list, footer and title are rebuilt at
        /// the end.
        /// </summary>
        public static void EibInitialization(bool Result)
        {
            isImportingConfig = true;

			Log("EibInitialization");
            if (Result)
            {
				Log("EibInitialization : true");
                #region Success

                // When FromBinary reports success the extract file must exist, because it is
                // copied over the settings XML without a check.
                if (UserSettings.FromBinary(SetupFilesDirectory))
                {
                    if (File.Exists(SetupFilesDirectory + UserSettings.UserSettingsFileName))
                    {
                        File.Delete(SetupFilesDirectory + UserSettings.UserSettingsFileName);

                    }

                    File.Copy(SetupFilesDirectory + UserSettings.UserSettingsFileBinExtractName, SetupFilesDirectory + UserSettings.UserSettingsFileName);
                    Initialize(InitializationMode.FromCOM, InitErrorCode.None);

                    Log("EibInitialization : true : true");
                }
                else
                {
					Log("EibInitialization : true : false");
                    _userSettings.FactoryResetLight();
                    Initialize(InitializationMode.FromCOM, InitErrorCode.InitBackUpContextError);
                }

                // A clean FromCOM pass leaves None; any code recorded by the pass or its
                // ErrorManagement chain selects the load-error message.
                if (ErrorDuringInstallation == InitErrorCode.None)
				{
					Log("EibInitialization : true : error : none");
                    AlertPopup alert = new AlertPopup();
                    alert.Show(Translation.GetText("UserSettings.RestoreConfig.Done"));
                }
                else
                {
					Log("EibInitialization : true : error : yes");
                    AlertPopup alert = new AlertPopup();
                    alert.Show(Translation.GetText("EtsLoading.ErrorDuringLoad"));
                }

                #endregion
            }
            else
            {
				// Blocks the calling thread for 3000 ms before resetting; on the timer path that
				// is the timer's own thread.
				System.Threading.Thread.Sleep(3000);
				Log("EibInitialization : false");
                _userSettings.FactoryResetLight();
                Initialize(InitializationMode.FromCOM, InitErrorCode.InitBackUpContextError);
                #region Failure
                AlertPopup alert = new AlertPopup();
                alert.Show(Translation.GetText("EtsLoading.ErrorDuringLoad"));
                #endregion
            }

			Log("EibInitialization : fin");

			// Needs the desktop built by an earlier AppStart pass.
			Desktop.DevicesListWidget.PopulateFromUserSettingsDevices();
			Desktop.Footer.SwitchBackToNormalView();
            Desktop.DevicesListWidget.ChangeTitleFromCurrentTab();
            Desktop.DesktopInvalidate();
            isImportingConfig = false;
        }
        #endregion
        /// <summary>
        /// Imports a configuration from the USB folder. Without KeyTouch.hg it returns
        /// HgNotFoundError; with an invalid one it shows the integrity popup and returns
        /// InitBackUpContextError; otherwise it releases custom images, unpacks the archives, runs
        /// a FromUSB pass and returns the code that pass left in ErrorDuringInstallation.
        /// </summary>
        public static InitErrorCode UsbInitialization()
        {
            if( File.Exists(	_usbDirectory+"KeyTouch.hg")){
                if(Desktop.IsKeyTouchHgValid())     {
                    // The previous backup folder is deleted with its contents, then recreated
                    // empty when custom images exist.
                    if (Directory.Exists(CustomImagesBackupDirectory))
                    {
                        Directory.Delete(CustomImagesBackupDirectory, true);
                    }
                    
                    // Reading CustomImagesDirectory creates the folder when needed, so this test
                    // passes whenever that creation succeeds.
                    if (Directory.Exists(CustomImagesDirectory))
                    {
                        Directory.CreateDirectory(CustomImagesBackupDirectory);

                        Action disposeImage = new Action(() =>
                        {
                            Desktop.ScreenSaverWidget = new ScreenSaverWidget();
                        });

                        // Order: dispose the screensaver widget, point it at D001.jpg, build the
                        // replacement on the UI thread through Invoke, then unload cached custom
                        // images, all before UnzipFiles writes the new images.
                        Desktop.ScreenSaverWidget.Dispose();

                        UserSettings.ScreenSaverImage = "D001.jpg";
                        Desktop.Invoke(disposeImage);
                        ResourceManager.UnloadCustomImages();
                    }

                    Compression.UnzipFiles(_usbDirectory);

					// Header temperature is reset before the pass and refreshed after it, together
					// with the date-time bar, device list and footer.
					Desktop.Header.ResetTemperatureValue();
                    Initialize(InitializationMode.FromUSB, InitErrorCode.None);
                    Desktop.DevicesListWidget.PopulateFromUserSettingsDevices();
                    Desktop.Footer.InitializeWidgets();
					Desktop.DateTimeBar.RefreshTemperature();
					Desktop.Header.RefreshTemperatureDevice();
                    Desktop.DevicesListWidget.ChangeTitleFromCurrentTab();
					DevicesListViewWidget.RefreshAllBuffers(true, true);


				}
			
                else
                {
					AlertPopup alert = new AlertPopup();
					Desktop.Popup = alert;
					alert.Show(Translation.GetText("Integrity.HG"));
					return InitErrorCode.InitBackUpContextError;
                   
                }
                return ErrorDuringInstallation;
            }
           
            return InitErrorCode.HgNotFoundError;
        }

        /// <summary>
        /// When true, the next bus connection asks the transcoder to reset its links and clears
        /// this flag only if that succeeds.
        /// </summary>
        public static bool resetLinksIsNeeded = false;
        /// <summary>
        /// Marks the bus connected and, only when BusStatusChanged has listeners, raises it with
        /// SOFT as cause and then re-reads every indicator of every settings device from the
        /// transcoder, replacing the cached values.
        /// </summary>
        private static void BusConnected(object sender, System.EventArgs e)
        {
            
            if (resetLinksIsNeeded)
            {
                if (TranscoderKNX.theUniqueInstance.ResetLinks())
                {
                    KeyTouchApplication.Log("resetLinksIsNeeded : false : busdico");
                    resetLinksIsNeeded = false;
                }
                else
                {
                    KeyTouchApplication.Log("resetLinksIsNeeded : true : busdico");
                    resetLinksIsNeeded = true;
                }
            }
                       
            BusStatusConnected = true;

            var handler = BusStatusChanged;
            if (handler != null)
            {
                handler(null, new BusStatusChangedEventArgs(true, KnxLinking.TranscoderKNX.EDisconnectionCause.SOFT));
                UpdateDatasProductionSoftware();
                try
                {
                    foreach (Device device in _userSettings.Devices)
                    {
                        // Keys are copied first because writing through the indexer while
                        // enumerating Keys can invalidate the enumerator.
                        List<string> lst = new List<string>(device.IndicatorsValues.Keys);
                        foreach (string key in lst)
                        {
                            bool HasConsistentState = false;
                            // The info string returned by the transcoder becomes the indicator's
                            // value.
                            device.IndicatorsValues[key] = KnxLinking.TranscoderKNX.theUniqueInstance.AI_GetGraphObjectInfo(device.DeviceId, key, out HasConsistentState);
                        }

                    }
                }
                catch (Exception ex)
                {
                    KeyTouchApplication.Log("Exception in KeyTouchApplication.BusConnected", ex);
                }
            }
        }
        private static void UpdateDatasProductionSoftware()
        {
        }
        /// <summary>
        /// Counts disconnections since start; RestoreUsb compares it before and after an import.
        /// </summary>
        public static uint disconnectCounter = 0;
        /// <summary>
        /// Cause reported by the transcoder at the last disconnection; starts as SOFT.
        /// </summary>
        public static KnxLinking.TranscoderKNX.EDisconnectionCause lastDisconnectionReason = KnxLinking.TranscoderKNX.EDisconnectionCause.SOFT;
        /// <summary>
        /// Reacts to the transcoder's download event: pauses the desktop, leaves the settings menu
        /// or configuration mode for Runtime and arms a loading timer. When that timer runs out,
        /// etsTimerProcessing handles the download as failed.
        /// </summary>
        private static void ETSDownloadingRunning(object sender, System.EventArgs e)
        {
			if (!Desktop.Paused)
			{
				Desktop.Paused = true;
			}
			// Mantis 0062170 Gestion du ETS download
			if (isUserSettingsWidget || ApplicationMode == ApplicationMode.Configuration)
			{
				isUserSettingsWidget = false;
				ApplicationMode = ApplicationMode.Runtime;
				Desktop.Header.TitleTranslationKey = "Title.Menu";
				Desktop.ShowUserSettings = true;
				Desktop.DevicesListWidget.ManagePosition();
				Desktop.DesktopInvalidate();
			}

			// A timer is created only while the field is null, and nothing in this class sets it
			// back to null.
			if (_etsLoadingTimer == null)
            {
                // _etsTimerInterval is 30, so the timer thread sleeps 30 × 60000 ms = 1,800,000 ms
                // before raising TimedOut.
                _etsLoadingTimer = new EtsLoadingTimer(_etsTimerInterval);
				
                _etsLoadingTimer.TimedOut += new EventHandler(etsTimerProcessing);
                _etsLoadingTimer.LoadedWell += new EventHandler(etsTimerProcessingEndsGood);

                _etsLoadingTimer.start();
                if (!_etsLoadingTimer.TimerActivated)
                {
                    Log("Timer Initialisation fail");
                }
				
            }
        }

        /// <summary>
        /// Counts the disconnection, stores the transcoder's reason and raises BusStatusChanged
        /// with it; counter, reason and flag are updated even without listeners.
        /// </summary>
        private static void BusDisconnected(object sender, System.EventArgs e)
        {
            KeyTouchApplication.Log("BusDisconnected : KeyTouchapplication");
            disconnectCounter++;
            lastDisconnectionReason = TranscoderKNX.theUniqueInstance.GetDisonnectionReason();
            BusStatusConnected = false;
            var handler = BusStatusChanged;
            if (handler != null)
            {
				
                handler(null, new BusStatusChangedEventArgs(false, lastDisconnectionReason));
                
            }
        }
		/// <summary>
		/// Minute-based countdown on its own thread: start launches a thread that sleeps one minute
		/// per unit of length, then raises TimedOut and clears TimerActivated. TimedOut therefore
		/// runs on that thread, not on the UI thread.
		/// </summary>
		public class EtsLoadingTimer
		{
            /// <summary>
            /// Construction time in DateTime ticks of 100 ns; -1 stands for not set.
            /// </summary>
            private long startTicks = -1;
	 		/// <summary>
	 		/// Ticks since construction; 10,000,000 ticks make one second, so 600,000,000 is one
	 		/// minute.
	 		/// </summary>
	 		public long getElapsedTicks
			 {
				get
				{
					if (startTicks != -1)
					{
                        return (DateTime.Now.Ticks - startTicks);
					}
						return -1;
				}
			}
		 
			/// <summary>
			/// Set on construction and by start, cleared after the time-out or by stop.
			/// </summary>
			public bool TimerActivated;
			private int TimerLength;

			/// <summary>
			/// Plain delegate fields rather than events, so the owner can assign or invoke them
			/// directly.
			/// </summary>
			public EventHandler TimedOut;
			public EventHandler LoadedWell;
		 
			private System.Threading.Thread _thread;
					 
		 
			/// <summary>
			/// The argument is the length in minutes.
			/// </summary>
			public EtsLoadingTimer(int minutes)
			{
                startTicks = DateTime.Now.Ticks;
                TimerActivated = true;
		 		TimerLength = minutes;
			}
		 
			public void start()
			{
				try
				{
					// Once the thread exists, further calls to start on this instance do nothing.
					if (this._thread == null)
					{
                        this._thread = new Thread
                        (
							() => 
                            {
                                // One-minute sleeps: with a length of 30 the loop runs 30 times.
                                for (int i = 0; i < TimerLength; i++)
                                {
                                    System.Threading.Thread.Sleep(60000);
                                }
                                RaiseTimedOut();
                                TimerActivated = false;
                            }
						);

						this._thread.Start();
						this.TimerActivated = true;
					}
				}
				catch (Exception ex)
				{
					// Logs the handler and length when the thread cannot be created or started.
					Log(string.Format("MyTimer initialisation fail for: {0} - {1}", TimedOut, TimerLength), ex);
				}
			}
		 
			/// <summary>
			/// Invokes TimedOut directly, so a handler must be attached before the timer expires.
			/// </summary>
			public void RaiseTimedOut()
			{						 
				var handler = TimedOut;
				handler(null, new EventArgs());	
			}	
			
			/// <summary>
			/// Invokes LoadedWell directly; a handler must be attached before this is called.
			/// </summary>
			public void RaiseLoadedWell ()
			{						 
				var handler = LoadedWell;
				handler(null, new EventArgs());	
			}			
			
		 
			/// <summary>
			/// On .NET Framework Thread.Abort raises ThreadAbortException inside the sleeping
			/// thread, so TimedOut is not raised afterwards.
			/// </summary>
			public void stop()
			{   
                if (this._thread != null)
                {
                    this._thread.Abort();
                }
				 
				this.TimerActivated = false;
			}   
		 
		 
		 
			/// <summary>
			/// The finalizer only drops the thread reference; a running thread keeps going.
			/// </summary>
			~EtsLoadingTimer()
			{
				this._thread = null;
			}
			  
		}

        /// <summary>
        /// When true, a download event returns the desktop from the settings menu to Runtime and
        /// clears this flag.
        /// </summary>
        public static bool isUserSettingsWidget = false;

        /// <summary>
        /// Overwritten by saveUserSettings; these initial values hold until it first runs with
        /// settings present.
        /// </summary>
        public static DateFormat _savedDateFormat = DateFormat.French;
        public static TimeFormat _savedTimeFormat = TimeFormat.H24;

        public static int _savedScreensaverouttimer = 5;
        public static int _savedScreensavertimerdisplayoff = 5;
        public static int _savedScreensavertimerstandBy = 19;

        private static EtsLoadingTimer _etsLoadingTimer = null;
        /// <summary>
        /// Length of the download timer in minutes.
        /// </summary>
        private static int _etsTimerInterval = 30;


        public static bool isSavingConfig = false;
        /// <summary>
        /// True while RestoreUsb or EibInitialization imports a configuration.
        /// </summary>
        public static bool isImportingConfig = false;
        /// <summary>
        /// Timer time-out: unpauses the desktop and runs the failure path of EibInitialization on
        /// the timer thread.
        /// </summary>
        private static void etsTimerProcessing(object myObject, EventArgs myEventArgs)
        {
			if (Desktop.Paused)
			{
				Desktop.Paused = false;
			}
            EibInitialization(false);
        }
        /// <summary>
        /// Unpauses the desktop and shows the done message, redrawing the popup area when it
        /// closes.
        /// </summary>
        private static void etsTimerProcessingEndsGood(object myObject, EventArgs myEventArgs)
        {
			if (Desktop.Paused)
			{
				Desktop.Paused = false;
			}
            AlertPopup alert = new AlertPopup();
            alert.Closed += (object sender2, PopupClosedEventArgs e2) =>
            {
                Desktop.DesktopInvalidate(alert.AbsoluteBounds, false);
            };
            alert.Show(Translation.GetText("UserSettings.RestoreConfig.Done"));
		}     
	#endregion
    #endregion
    #region Mantis 0057274 - Timeouts KNX à réduire
    /// <summary>
    /// While true, ApplicationMode changes are stored without raising ApplicationModeChanged.
    /// </summary>
    public static bool SuppressRedraw = false;

    #endregion
    }

    #endregion
}

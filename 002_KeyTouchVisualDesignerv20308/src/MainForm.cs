/*
 * Drives a Windows Forms plug-in window that edits a touch-panel configuration for one device and
 * stores that configuration in the device's memory. StartForThisDevice clears a working folder
 * under roaming application data. It then reads the configuration bytes from device memory or
 * restores a saved backup folder, decodes them into setup files, and starts the panel emulation in
 * pictureBox1, while a progress window runs on its own thread. A file watcher on the SetupFiles
 * folder, debounced by a timer, reloads the XML context, reconciles _PlugInObjectsList against it
 * and redraws the device tree. On closing, the configuration is encoded back into memory and new
 * or deleted objects are written to the device; the working folder is then copied into a backup
 * folder named by the device's unique name. Most steps publish a percentage through
 * DataBaseObjects.ProgressionPercent, and many swallow exceptions so that loading and closing
 * carry on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.Falcon;
using Braroren.KeyTouch;
using KeyTouch;
using KnxLinking;

namespace KeyTouchPlugInETS
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Roaming application data folder, returned without a trailing separator; every working,
        /// backup and unique-name path in this class is built by appending to it.
        /// </summary>
        public static string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Begins with a backslash so it can be appended straight to ApplicationDataPath;
        /// InitConfiguratorCfg and MainForm_Closing clear the folder it names and
        /// InitConfiguratorCfg recreates it.
        /// </summary>
        public static string WorkingLocalDataDriectoryName = @"\w_BrarorenKeyTouch";   //name of the driectory in application data
        /// <summary>
        /// Accumulates the per-object shares of the increment passed to UpdateVD; nothing in this
        /// class resets it between calls.
        /// </summary>
        public static double actionProgressionPercent = 0.0;

        private static bool opened = false;

        /// <summary>
        /// Shown in the about dialog as the plug-in's software version, next to the application
        /// version, by InitControlsLanguageText.
        /// </summary>
        internal const string PLUG_IN_SOFTWARE_VERSION = "V1.1";
        /// <summary>
        /// Also slept once at the very end of Loadconfiguration and of MainForm_Closing, so the
        /// progress window stays on its final value for that long before it is closed.
        /// </summary>
        internal const int WATECHER_BOUNCED_TEMPO = 1000; /* delay between the end of transfert writting is detected and the effective beginning in milli seconds */
        //VD addr data : cf TheVD.ChgConfig()
        internal const ushort MEMORY_DATA_ADDR = 0x4900;
        /// <summary>
        /// Passed with MEMORY_DATA_ADDR as the size of that region, and it is also the byte count
        /// that VdEnvironementSaving pads the encoded configuration up to.
        /// </summary>
        internal const ushort MAX_MEMORY_DATA = 0x6400;
        /// <summary>
        /// Sentinel stored in foundMarker by UpdatePlugInObjectList once an object is matched; the
        /// marker otherwise holds an object index, so it only tells the two apart while indexes
        /// stay below this value.
        /// </summary>
        internal const int OBJECT_FOUND_MARKER = 7777;

        #region private members
        Boolean MainFormProcAlreadyCalled = false;
        Boolean ConfiguratorIsRunningFlg = true;
        /// <summary>
        /// True until Loadconfiguration has finished Initialisation; while set, UpdateVD writes
        /// nothing for new objects and TimerWatcher_Elapsed ignores its ticks, so file writes made
        /// during startup cause no reload.
        /// </summary>
        Boolean StartOfPlugInContextApplication = true;
        /// <summary>
        /// Set true by Loadconfiguration and left true by the normal decode path, set by
        /// InitConfiguratorCfg according to which decode succeeded; UpdateTreeVeiw consumes it
        /// once, marking every tracked object as downloaded, and then clears it.
        /// </summary>
        Boolean AllKnxObjectIsUpToDate = false;
        /// <summary>
        /// Set by UpdateTreeVeiw on each rebuild that does not consume AllKnxObjectIsUpToDate.
        /// </summary>
        Boolean PlugInConfigurationIsModify = false;
        /// <summary>
        /// When true, MainForm_Closing skips the whole save-and-backup sequence and only releases
        /// the watcher and the timer.
        /// </summary>
        Boolean HasBeenSaved = false;
        /// <summary>
        /// Status icons for treeView1; InitPlugInRessources adds Ok first and Warning second, so
        /// indexes 0 and 1 line up with the keys and indexes that UpdateTreeVeiw assigns to nodes.
        /// </summary>
        ImageList statusImages = new ImageList();
        /// <summary>
        /// Text table looked up by label key; StartForThisDevice fills it with ReadCSV for the
        /// running host's language before any GetTextFromLabel call in this class.
        /// </summary>
        StartUp sup = new StartUp();
        /// <summary>
        /// About dialog, filled once by InitControlsLanguageText and shown modally from the help
        /// menu.
        /// </summary>
        SoftInfo SoftInfoForm = new SoftInfo();

        /// <summary>
        /// Working folder with a trailing backslash, so folder constants such as DirNameSetupFiles
        /// append directly; every edit, watch and backup in this class happens under it.
        /// </summary>
        public string WorkingLocalData = ApplicationDataPath + WorkingLocalDataDriectoryName + @"\";

        /// <summary>
        /// Folder of the loaded plug-in assembly with a trailing backslash; default setup files and
        /// the status icons are copied or read from here and are only ever read in this class.
        /// </summary>
        public string PlugInApplicationDatas = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\";
        /// <summary>
        /// Subfolder names end with a backslash so file names append directly;
        /// PlugInCustomImagesFileName names a folder too, the one holding the pictures listed in
        /// treeView2.
        /// </summary>
        public string DirNameCustomImages = @"CustomImages\";
        public string DirNameSetupFiles = @"SetupFiles\";
        string PlugInCustomImagesFileName = @"PlugInCustomImages\";
        /// <summary>
        /// Status icon paths relative to PlugInApplicationDatas, each paired with the image-list
        /// key that UpdateTreeVeiw sets on tree nodes.
        /// </summary>
        string PlugIn_Rcs_OK_FileName = @"PlugIn_Rcs\Ok.png";
        string OK_KeyName = "Ok";
        string PlugIn_Rcs_Warning_FileName = @"PlugIn_Rcs\Warning.png";
        string Warning_KeyName = "Warning";
        /// <summary>
        /// Device memory held as text, one char per byte with codes 0 to 255, appended by
        /// LoadCfgFileFromVd and decoded by InitConfiguratorCfg; in the decode error path an empty
        /// or all-0xFF value raises no message.
        /// </summary>
        public string BinConfigFileDatas = "";

        public string CSV_FileName = @"KeyTouch.csv";

        /// <summary>
        /// Memory uploaded over the bus by UploadConfigFileByEIB; when non-empty,
        /// InitConfiguratorCfg decodes it first and keeps BinConfigFileDatas only as the archive
        /// copy or the fallback.
        /// </summary>
        string ConfigurationFileUploadedByEIB = "";

        /// <summary>
        /// One tracking entry per object address, reconciled with PlugInContext.CfgDeviceInfoPlugIn
        /// by UpdatePlugInObjectList and drained by UpdateVD, which writes the new entries and
        /// removes the deleted ones.
        /// </summary>
        public List<PlugInDeviceList> _PlugInObjectsList = new List<PlugInDeviceList>();
        /// <summary>
        /// Rebuilt by InitConfiguratorCfg on every call with the user settings, configuration and
        /// group address file names.
        /// </summary>
        public List<string> ProjectFilesToSave;
        public delegate void Functionptr();
        private delegate void TreeView2AddImageDelegateHandler(string Image);
        private delegate void TreeView2ClearImageDelegateHandler();

        /// <summary>
        /// Debounce timer for the file watcher: Watcher_FilesUpdated starts it, and
        /// TimerWatcher_Elapsed reloads the view one interval later.
        /// </summary>
        System.Timers.Timer TimerWatcher = new System.Timers.Timer();

        #endregion

        #region nested types
        /// <summary>
        /// Tracking record for one object address; its flags decide what UpdateVD writes to the
        /// device and which icon treeView1 shows.
        /// </summary>
        public class PlugInDeviceList
        {
            /// <summary>
            /// Key that matches entries to context objects; it is converted to a byte when written,
            /// so a value above 255 makes that write throw, and the write is then skipped.
            /// </summary>
            public int ObjectAddress;
            /// <summary>
            /// GraphDeviceId of the owning device; UpdateVD finds the device again in the context
            /// by comparing against it.
            /// </summary>
            public int PlugInDeviceId;
            /// <summary>
            /// Set when the object is new or its device data changed; UpdateVD writes its
            /// properties to the device only while this is set and startup is over.
            /// </summary>
            public bool IsNewObject;
            /// <summary>
            /// Set when the object left the context; UpdateVD then turns all its flags off on the
            /// device and drops the entry.
            /// </summary>
            public bool IsDeletedObject;
            /// <summary>
            /// Selects the Ok icon in treeView1; every change that UpdatePlugInObjectList detects
            /// clears it.
            /// </summary>
            public bool IsDownloadedObject;
            /// <summary>
            /// Scratch flag for one UpdatePlugInObjectList pass: cleared first, set for each
            /// matched entry, and entries still clear at the end become deleted.
            /// </summary>
            public bool IsInContextObject;
            /// <summary>
            /// Group addresses last known for the object; null after a delete, and null for a
            /// re-added or newly found object until addresses are assigned.
            /// </summary>
            public List<string> GroupAddress;
            /// <summary>
            /// Device record the entry was last matched to; compared field by field on the next
            /// pass to detect a changed device.
            /// </summary>
            public PlugInContext.DeviceContext DeviceContext;
            /// <summary>
            /// Baseline copies of the device's parameters, wake-up flag and image, compared on the
            /// next reconcile; ParametersValues is copied into a new dictionary, whereas
            /// KnxParameters refers to the same array as the context.
            /// </summary>
            public string[] KnxParameters;
            public Dictionary<string, string> ParametersValues;
            public string DeviceImage;
            public bool WakeUpFlg;

            public PlugInDeviceList()
            {
            }
        }
        #endregion

        #region events
        public event EventHandler EtsVdWrintingFinished;
        #endregion

        /// <summary>
        /// Only builds the controls; the device, the database objects and the configuration are
        /// loaded later by StartForThisDevice.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        #region new progress bar
        /// <summary>
        /// Disables this form and shows the progress window modally on a separate STA thread, which
        /// WinForms dialogs need, so this thread can keep loading while the window stays
        /// responsive; endProgressBar must follow to close it and re-enable the form.
        /// </summary>
        private void setupNewProgressBar()
        {
            Enabled = false;
            DataBaseObjects.ProgressionPercent = 0;
            DataBaseObjects.loadingWindow = new ProgressWindow();
            DataBaseObjects.loadingWindow.TopMost = true;
            DataBaseObjects.loadingWindow.titleRoot = sup.GetTextFromLabel("LoadingForm");
            DataBaseObjects.loadingWindow.Text = sup.GetTextFromLabel("LoadingForm");
            // Background so the window thread can't keep the process alive, and lowest priority so
            // it yields to the loading work on the calling thread.
            DataBaseObjects.showProgressBarThread = new System.Threading.Thread(new System.Threading.ThreadStart(showProgressBar));
            DataBaseObjects.showProgressBarThread.ApartmentState = System.Threading.ApartmentState.STA;
            DataBaseObjects.showProgressBarThread.IsBackground = true;
            DataBaseObjects.showProgressBarThread.Name = "ProgressBarThread";
            DataBaseObjects.showProgressBarThread.Priority = System.Threading.ThreadPriority.Lowest;
            DataBaseObjects.showProgressBarThread.Start();
        }//setupNewProgressBar

        private delegate void VoidCloser();

        /// <summary>
        /// Undoes setupNewProgressBar: closes the window on its own thread, waits for that thread
        /// to end, and re-enables the form even if the wait throws.
        /// </summary>
        private void endProgressBar()
        {
            // The window is shown on the progress thread, so Close is marshalled through Invoke
            // whenever the caller is another thread.
            if (DataBaseObjects.loadingWindow.InvokeRequired)
            {
                DataBaseObjects.loadingWindow.Invoke(new VoidCloser(DataBaseObjects.loadingWindow.Close));
            }
            else
            {
                DataBaseObjects.loadingWindow.Close();
            }
            try
            {
                // ShowDialog on the progress thread returns once the window closes, so this join
                // only waits for that to finish.
                DataBaseObjects.showProgressBarThread.Join();
            }
            finally
            {
                DataBaseObjects.showProgressBarThread = null;
                Enabled = true;
            }
        }//endProgressBar

        /// <summary>
        /// Display Progress Bar in a separated thread
        /// </summary>
        private void showProgressBar()
        {
            // ShowDialog blocks this thread until endProgressBar closes the window; if showing
            // fails the window is still closed, so the join in endProgressBar can complete.
            try { DataBaseObjects.loadingWindow.ShowDialog(); }
            catch (Exception)
            {
                DataBaseObjects.loadingWindow.Close();
            }
        }//showProgressBar
        #endregion

        /// <summary>
        /// Entry point for one device: the text table is loaded first, since the progress window
        /// title and every label come from it, then the configuration loads behind the progress
        /// window.
        /// </summary>
        public void StartForThisDevice(IDevice Device)
        {
            theDevice = Device;
            uint language = Ets3Helper.CurrentRunningEts3Language;
            sup.ReadCSV(language);
            setupNewProgressBar();
            Loadconfiguration();
            endProgressBar();
        }//StartForThisDevice

        #region Init code of application
        /// <summary>
        /// Runs the whole startup sequence on the calling thread: clear the working folder, get the
        /// configuration from device memory or a backup, initialise files and controls, and attach
        /// the file watcher, moving the progress percentage on between steps.
        /// </summary>
        private void Loadconfiguration()
        {
            KeyTouchApplication.Log("Load configuration, start bar progress");
            // Hands the device to the shared singleton before DataBaseObjects is created below.
            TheDevice.Instance().EibDevice = theDevice;


            MainFormProcAlreadyCalled = false;
            dbo = new DataBaseObjects();    /* database objects IHM connection initialisation & busmonitor connection initialisation */
            
            //----- check FCI process status -----
            try
            {
                // Scans running processes for the first name starting with the tested prefix and
                // stops there; the bar then ramps by one point per 200 ms over eleven steps, about
                // 2.2 s in all.
                System.Diagnostics.Process[] theProcesses = System.Diagnostics.Process.GetProcesses();
                System.Diagnostics.Process p = null;
                int i = 0;
                for (; i < theProcesses.Length; i++)
                {
                    p = theProcesses[i];
                    if (p.ProcessName.StartsWith("Falcon"))
                        break;
                }
                for (int step = 0; step < 11; step++)
                {
                    DataBaseObjects.ProgressionPercent = DataBaseObjects.GroupAddressesIndexedPercent + step;
                    System.Threading.Thread.Sleep(200);
                }
            }
            catch (Exception)
            {
            }
            //-----                                 -----
            DataBaseObjects.ProgressionPercent = DataBaseObjects.FalconProcessCheckedPercent;
            Text = sup.GetTextFromLabel("MainFormTitle");
            AllKnxObjectIsUpToDate = true;

            string sUniqueName = "";
            if (Directory.Exists(WorkingLocalData))
            {
                int elementCount = CountElement(WorkingLocalData);
                // Share of the progress span per counted entry, or -1 for an empty folder, passed
                // on to RecursiveDelete.
                double deleteStep = elementCount == 0 ? -1d : (DataBaseObjects.WorkingDataClearedPercent - DataBaseObjects.FalconProcessCheckedPercent) / elementCount;
                RecursiveDelete(WorkingLocalData, deleteStep);
                for (int step = 0; step < elementCount; step++)
                {
                    // Ramps from the process-check percentage towards the cleared percentage, one
                    // step and 200 ms per counted entry; for example a span of 8 over 4 entries
                    // shows +0, +2, +4 and +6.
                    DataBaseObjects.ProgressionPercent = DataBaseObjects.FalconProcessCheckedPercent + (DataBaseObjects.WorkingDataClearedPercent - DataBaseObjects.FalconProcessCheckedPercent) * step / elementCount;
                    System.Threading.Thread.Sleep(200);
                }
            }
            DataBaseObjects.ProgressionPercent = DataBaseObjects.WorkingDataClearedPercent;

            // A unique name stored in the device names the backup folder that MainForm_Closing
            // wrote at the last close.
            bool searchUniqueNameResult = dbo.GetUniqueName(out sUniqueName);	            //search unique name

            bool backupFromDirectory = true;
            // TestInitDirectory returns true when that backup folder is missing or incomplete;
            // without a unique name the flag stays true, so in both cases device memory is read.
            if (searchUniqueNameResult) backupFromDirectory = TestInitDirectory(ApplicationDataPath + @"\" + sUniqueName);

            DataBaseObjects.ProgressionPercent = DataBaseObjects.BackupDirectoryCheckedPercent;
            if (backupFromDirectory)
            {
                LoadCfgFileFromVd();	    //recover configuration file stored on VD
            }
            else
            {
                // With a complete backup the device memory is not read; ten 100 ms steps move the
                // bar to the initialised percentage instead.
                for (int step = 0; step < 10; step++)
                {
                    DataBaseObjects.ProgressionPercent = DataBaseObjects.BackupDirectoryCheckedPercent + (DataBaseObjects.PlugInInitialisedPercent - DataBaseObjects.BackupDirectoryCheckedPercent) * step / 10d;
                    System.Threading.Thread.Sleep(100);
                }
            }

            // The backup is restored only when a non-empty unique name was found and
            // TestInitDirectory found every expected file.
            bool restartBackup = (searchUniqueNameResult && (!backupFromDirectory) && !string.IsNullOrEmpty(sUniqueName));

            Initialisation(restartBackup, sUniqueName);
            DataBaseObjects.ProgressionPercent = DataBaseObjects.PlugInInitialisedPercent;

            // From here on, file-watcher ticks may reload the view and UpdateVD may write new
            // objects.
            StartOfPlugInContextApplication = false;

            // This branch re-decodes the configuration and restarts the emulation and the watcher;
            // the else branch only advances the bar to the done percentage.
            if (InitByEIBConfigurationFile())
            {
                // Each progress point takes 75 ms here, so a span of 10 points lasts 0.75 s.
                for (int step = 0; step < DataBaseObjects.EibConfigurationReadPercent - DataBaseObjects.PlugInInitialisedPercent; step++)
                {
                    DataBaseObjects.ProgressionPercent = DataBaseObjects.PlugInInitialisedPercent + step;
                    System.Threading.Thread.Sleep(75);
                }
                DataBaseObjects.ProgressionPercent = DataBaseObjects.EibConfigurationReadPercent;
                // The watcher is detached during the rebuild and attached again afterwards, so the
                // files rewritten by InitConfiguratorCfg trigger no reload.
                Watcher.FilesUpdated -= new EventHandler(Watcher_FilesUpdated);
                KeyTouchManager.StopKeyTouchEmulation();
                InitConfiguratorCfg();
                InitKeyTouchConfigurator();
                for (int step = 0; step < DataBaseObjects.ConfiguratorRestartedPercent - DataBaseObjects.EibConfigurationReadPercent; step++)
                {
                    DataBaseObjects.ProgressionPercent = DataBaseObjects.EibConfigurationReadPercent + step;
                    System.Threading.Thread.Sleep(75);
                }
                DataBaseObjects.ProgressionPercent = DataBaseObjects.ConfiguratorRestartedPercent;
                updatePlugInControlsView();
                TimerWatcher.Stop();

                Watcher.InitFileWatcher(WorkingLocalData + DirNameSetupFiles);
                Watcher.FilesUpdated += new EventHandler(Watcher_FilesUpdated);
                for (int step = 0; step < DataBaseObjects.LoadingDonePercent - DataBaseObjects.ConfiguratorRestartedPercent; step++)
                {
                    DataBaseObjects.ProgressionPercent = DataBaseObjects.ConfiguratorRestartedPercent + step;
                    System.Threading.Thread.Sleep(75);
                }
                DataBaseObjects.ProgressionPercent = DataBaseObjects.LoadingDonePercent;
            }
            else
            {
                for (int step = 0; step < DataBaseObjects.LoadingDonePercent - DataBaseObjects.PlugInInitialisedPercent; step++)
                {
                    DataBaseObjects.ProgressionPercent = DataBaseObjects.PlugInInitialisedPercent + step;
                    System.Threading.Thread.Sleep(75);
                }
                DataBaseObjects.ProgressionPercent = DataBaseObjects.LoadingDonePercent;
            }
            System.Threading.Thread.Sleep(WATECHER_BOUNCED_TEMPO);
        }//

        /// <summary>
        /// Builds fresh working files from device memory and then, when asked, copies the backup
        /// folder over them so the saved files win; here the parameter backupFromDirectory means
        /// restore, the opposite of the local with that name in Loadconfiguration.
        /// </summary>
        private void Initialisation(bool backupFromDirectory, string sUniqueName)
        {
            InitConfiguratorCfg();

            if (backupFromDirectory)	//on the other hand, when communications is failed (no answer from VD) we do not use config on VD, we use config file saved in directory, 
            {						    //but in this case we must copy all config files in the working directory in appdata (because dont call configurator)
                try
                {
                    backupDirectory(ApplicationDataPath + @"\" + sUniqueName + "\\", WorkingLocalData, 0d);
                }
                catch (Exception)
                {
                    // If copying fails, the backup and working folders are both cleared and the
                    // working files are rebuilt from device memory, so the session goes on with
                    // those.
                    try
                    {
                        RecursiveDelete(ApplicationDataPath + @"\" + sUniqueName, -1d);
                        RecursiveDelete(WorkingLocalData, -1d);
                        InitConfiguratorCfg();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // Controls, emulation, picture list and combos are set up only once the working files
            // are final.
            PlugInInitialisation();

        }//Initialisation

        private bool InitByEIBConfigurationFile()
        {
            return false;
        }
        /// <summary>
        /// Order matters: labels and status icons come first, then the emulation and the XML
        /// context that InitVirtualDeviceContext reads; the watcher is attached last, so the writes
        /// made by these steps cause no reload.
        /// </summary>
        private void PlugInInitialisation()
        {
            InitControlsLanguageText();			    //control language : labels, tree labels
            InitPlugInRessources();				    //packing label, treeview icons,..
            InitPlugInContext();			        //start configurator and read xml context files in appdata
            InitCustomImagesList();                 //alimentate list with availbles images
            InitDisplayModeSelection();		        //combo box initialisation (orientation and res) according in specif languages
            InitVirtualDeviceContext();             //set group adress according to Knx Device trey
            
            TimerWatcher.Stop();
            Watcher.InitFileWatcher(WorkingLocalData + DirNameSetupFiles);
            Watcher.FilesUpdated += new EventHandler(Watcher_FilesUpdated);
        }//PlugInInitialisation

        /// <summary>
        /// Fills the resolution combo and the orientation combo from the stored settings: comboBox1
        /// index 1 is Resolution8, which offers a single orientation entry, index 0 offers two, and
        /// comboBox2 index 1 is Portrait and index 0 landscape.
        /// </summary>
        private void InitDisplayModeSelection()
        {		//combo box initialisation (orientation and res) according in specif languages
            comboBox1.Items.Add(sup.GetTextFromLabel("ComboBoxText1"));
            comboBox1.Items.Add(sup.GetTextFromLabel("ComboBoxText2"));

            comboBox2.Items.Clear();
            PlugInContext._currentResolution = KeyTouchApplication.UserSettings.CurrentResolution;
            if (PlugInContext._currentResolution == ApplicationResolution.Resolution8)
            {
                // Changing SelectedIndex here raises comboBox1_SelectedIndexChanged, which finds
                // the stored resolution already matching and so does not restart the emulation.
                comboBox1.SelectedIndex = 1;
                comboBox2.Items.Clear();
                comboBox2.Items.Add(sup.GetTextFromLabel("ComboBox2Text1"));
            }
            else
            {
                comboBox1.SelectedIndex = 0;
                comboBox2.Items.Clear();
                comboBox2.Items.Add(sup.GetTextFromLabel("ComboBox2Text1"));
                comboBox2.Items.Add(sup.GetTextFromLabel("ComboBox2Text2"));
            }

            PlugInContext.currentOrientation = KeyTouchApplication.UserSettings.CurrentOrientation;
            if (PlugInContext.currentOrientation == ApplicationOrientation.Portrait)
            {
                comboBox2.SelectedIndex = 1;
            }
            else if(PlugInContext.currentOrientation == ApplicationOrientation.Lanscape)
            {
                comboBox2.SelectedIndex = 0;
            }
        }//InitDisplayModeSelection

        /// <summary>
        /// Unlike InitDisplayModeSelection, this leaves the combo items as they are and changes no
        /// selection for a resolution other than 5 or 8.
        /// </summary>
        private void RefreshComboBox()
        {	//refresh value in combox according to config files in appdata (used in save and restore project
            PlugInContext._currentResolution = KeyTouchApplication.UserSettings.CurrentResolution;

            if (PlugInContext._currentResolution == ApplicationResolution.Resolution8)
            {
                comboBox1.SelectedIndex = 1;
            }
            else if (PlugInContext._currentResolution == ApplicationResolution.Resolution5)
            {
                comboBox1.SelectedIndex = 0;
            }
            PlugInContext.currentOrientation = KeyTouchApplication.UserSettings.CurrentOrientation;
            if (PlugInContext.currentOrientation == ApplicationOrientation.Portrait)
            {
                comboBox2.SelectedIndex = 1;
            }
            else if (PlugInContext.currentOrientation == ApplicationOrientation.Lanscape)
            {
                comboBox2.SelectedIndex = 0;
            }
        }//RefreshComboBox

		/// <summary>
		/// Gives each context object without group addresses the addresses read through dbo by
		/// object address, and copies them, with the device's parameters, wake-up flag and image,
		/// into the first tracking entry with the same address.
		/// </summary>
		private void InitVirtualDeviceContext()
		{
			int i;
			int j;
			int k;

			for (i=0; i <PlugInContext.CfgDeviceInfoPlugIn.Count; i++)
			{
				for (j=0; j<PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject.Length ; j++)
				{
                    if (PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].GroupAddress == null)
					{
                        // The object address is converted to a byte, so an address above 255
                        // throws here and ends the whole pass.
                        dbo.GetObjectGroupAddresses(Convert.ToByte(PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].KnxObjectAddress), out PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].GroupAddress);
                        for (k = 0 ; k < _PlugInObjectsList.Count ; k++)
						{
                            if (PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].KnxObjectAddress == _PlugInObjectsList[k].ObjectAddress)
							{
								_PlugInObjectsList[k].GroupAddress = new List<string>();
                                // After this the tracking entry and the context object share one
                                // list instance, so later edits made through either one are seen
                                // by both.
                                _PlugInObjectsList[k].GroupAddress = PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].GroupAddress;

                                _PlugInObjectsList[k].KnxParameters = PlugInContext.CfgDeviceInfoPlugIn[i].KnxParameters;
                                // Parameter values are copied, giving the entry a baseline that
                                // UpdatePlugInObjectList compares against on later passes.
                                _PlugInObjectsList[k].ParametersValues = new Dictionary<string, string>(PlugInContext.CfgDeviceInfoPlugIn[i].ParametersValues);
                                _PlugInObjectsList[k].WakeUpFlg = PlugInContext.CfgDeviceInfoPlugIn[i].WakeUpFlg;
                                _PlugInObjectsList[k].DeviceImage = PlugInContext.CfgDeviceInfoPlugIn[i].DeviceImage;
                                break;
							}
						}
					}
				}
			}
		}//InitVirtualDeviceContext

        /// <summary>
        /// Starts the emulation and shows its tab, then loads the XML context and redraws the tree.
        /// </summary>
        public void InitPlugInContext()
        {
            InitKeyTouchConfigurator();					//selected tab 2, launched IHM, refresh singleton & label,..
            updatePlugInControlsView();					// udte xml from VD
        }//InitPlugInContext

        /// <summary>
        /// Rebuilds the working folder from scratch and decodes the device configuration into its
        /// setup files: defaults come from the plug-in folder and the binary image comes from the
        /// bus upload or from BinConfigFileDatas; the outcome also sets AllKnxObjectIsUpToDate. The
        /// emulation runs only while the decode is in progress.
        /// </summary>
        private void InitConfiguratorCfg()
        {
            UserSettings userSettings = new UserSettings(true);
            Boolean cfgFileReadFromVDEnvironement = false;

			string sUserSettingsBinArchiveFilePath = WorkingLocalData + DirNameSetupFiles + userSettings.UserSettingsFileArchName;	//  \AppData\Roaming\w_BrarorenKeyTouch\SetupFiles\UserSettingsBinArchive.txt
			string sUserSettingsBinFilePath = WorkingLocalData + DirNameSetupFiles + userSettings.UserSettingsFileBinName;	    //  \AppData\Roaming\w_BrarorenKeyTouch\SetupFiles\UserSettingsBin.txt
			string sUserSettingsBinExtractFilePath = WorkingLocalData + DirNameSetupFiles + userSettings.UserSettingsFileBinExtractName;	    //  \AppData\Roaming\w_BrarorenKeyTouch\SetupFiles\UserSettingsBinExtract.xml
			string sUserSettingsFilePath = WorkingLocalData + DirNameSetupFiles + userSettings.UserSettingsFileName;	//  \AppData\Roaming\w_BrarorenKeyTouch\SetupFiles\UserSettingsWorking.xml

			try
			{
				if (Directory.Exists(ApplicationDataPath + WorkingLocalDataDriectoryName))
				{
					RecursiveDelete(ApplicationDataPath + WorkingLocalDataDriectoryName, -1d);	//delete directory in \appdata\Roaming
				}
			}
			catch (Exception)
			{
			}
			// The root and its three subfolders are recreated so that the copies below have a
			// target.
			Directory.CreateDirectory(ApplicationDataPath + WorkingLocalDataDriectoryName);
			Directory.CreateDirectory(ApplicationDataPath + WorkingLocalDataDriectoryName + @"\" + DirNameCustomImages);
			Directory.CreateDirectory(ApplicationDataPath + WorkingLocalDataDriectoryName + @"\" + DirNameSetupFiles);
			Directory.CreateDirectory(ApplicationDataPath + WorkingLocalDataDriectoryName + @"\" + PlugInCustomImagesFileName);

            // files to save with user settings 
            if (ProjectFilesToSave != null)
            {
                ProjectFilesToSave.Clear();
            }
            else
            {
                ProjectFilesToSave = new List<string>();
            }
            ProjectFilesToSave.Add(userSettings.UserSettingsFileName);						    //     file saved for project
            ProjectFilesToSave.Add(TranscoderKNX.theUniqueInstance.CfgFiles.ConfigurationFileName);					    //     file saved for project
            ProjectFilesToSave.Add(TranscoderKNX.theUniqueInstance.CfgFiles.GroupAddressCfgFileName);					    //     file saved for project


            // Only the user settings copy overwrites; File.Copy without the overwrite flag throws
            // for the other three if the target already exists.
            File.Copy(PlugInApplicationDatas + DirNameSetupFiles + userSettings.UserSettingsFileName, sUserSettingsFilePath, true);	//also copied in directory in appdata
            File.Copy(PlugInApplicationDatas + DirNameSetupFiles + "Translation.xml", WorkingLocalData + DirNameSetupFiles + "Translation.xml");
            File.Copy(PlugInApplicationDatas + DirNameSetupFiles + "TebisCatalog.xml", WorkingLocalData + DirNameSetupFiles + "TebisCatalog.xml");
            File.Copy(PlugInApplicationDatas + DirNameSetupFiles + "TebisCatalogArchive.xml", WorkingLocalData + DirNameSetupFiles + "TebisCatalogArchive.xml");
            // The decode steps below run between this start and the stop at the end of the method.
            KeyTouchManager.StartKeyTouchEmulation(pictureBox1, this);					// launch Configurator

            #region init cfg configLog management
			if (ConfigurationFileUploadedByEIB != "")	//if uploaded from EIB bus or open (saved project)
			{
                PlugInContext.WriteBinCfgFileFromVirtualDevice(ConfigurationFileUploadedByEIB, sUserSettingsBinFilePath);							//   UserSettingsBin.txt
                // When the upload decodes, the memory read at startup becomes the archive and
                // every object is shown as not yet downloaded.
                if (userSettings.FromBinary(WorkingLocalData + DirNameSetupFiles))		//from UserSettingsBin.txt 
                {																		// to get UserSettingsWorking
					// When present, the extracted XML replaces the working user settings file.
					if (File.Exists(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileBinExtractName))
					{
                        File.Copy(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileBinExtractName, KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileName, true);
					}

					PlugInContext.WriteBinCfgFileFromVirtualDevice(BinConfigFileDatas, sUserSettingsBinArchiveFilePath);					//from vd to userSettingsBinArchive, used in datahase for check if 
																																		//VD data has been modified (2 case : initialized or modified from ETC
					AllKnxObjectIsUpToDate = false;
				}
				else //error in devicen try other read method before display content problem	
				{
                    PlugInContext.WriteBinCfgFileFromVirtualDevice(BinConfigFileDatas, sUserSettingsBinFilePath); //uploaded from the VD, wriite in temp file binCfgFile
                    if (userSettings.FromBinary(WorkingLocalData + DirNameSetupFiles))	    //USU file
					{
						if (File.Exists(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileBinExtractName))
						{
                            File.Copy(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileBinExtractName, KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileName, true);
						}

						if (File.Exists(sUserSettingsBinFilePath))		//UserSettingsBin.txt
						{
                            File.Copy(sUserSettingsBinFilePath, sUserSettingsBinArchiveFilePath, true);		//UserSettingsBinArchive
						}

						// Here the bin file and the archive hold the same bytes, so the objects
						// are taken as already being on the device.
						AllKnxObjectIsUpToDate = true;
					}
					else //other error in devicen try other read method before display content problem	
					{
						cfgFileReadFromVDEnvironement = true;
					}
				}
			}
			else        // ConfigurationFileUploadedByEIB == ""
			{			// uploaded from VD
                // Normal path: the memory read at startup is decoded and also kept as the archive
                // copy.
                PlugInContext.WriteBinCfgFileFromVirtualDevice(BinConfigFileDatas, sUserSettingsBinFilePath);
                if (userSettings.FromBinary(WorkingLocalData + DirNameSetupFiles))
				{
					if (File.Exists(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileBinExtractName))
					{
                        File.Copy(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileBinExtractName, KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileName, true);
					}

					if (File.Exists(sUserSettingsBinFilePath))
					{
                        File.Copy(sUserSettingsBinFilePath, sUserSettingsBinArchiveFilePath);
					}
				}
				else
				{
					cfgFileReadFromVDEnvironement = true;
				}

			}//if(ConfigurationFileUploadedByEIB != "")	//if uploaded from EIB ou open (saved project)


			if (cfgFileReadFromVDEnvironement)		//display error message if device can't found device and origin of prb is not corrupted device
			{
				Boolean displayerrorMessage = false;
				AllKnxObjectIsUpToDate = false;		// the device holds no configuration: none of the panel's objects is in it

				// Any byte other than 0xFF shows ErrorMess1; memory that is empty or all 0xFF,
				// which is what VdEnvironementSaving pads unused bytes with, is treated as blank
				// and shows nothing.
				for (int i=0 ; i<BinConfigFileDatas.Length; i++)
				{
					if (BinConfigFileDatas[i] != 0xFF)
					{
						displayerrorMessage = true;
					}
				}
				if (displayerrorMessage)
				{
					MessageBox.Show(sup.GetTextFromLabel("ErrorMess1"));
				}
				else
				{//no device
				}
				//if error occured init UserSettings and UserSettings archive in directory for all cases
                File.Copy(PlugInApplicationDatas + DirNameSetupFiles + userSettings.UserSettingsFileBinName, sUserSettingsBinFilePath, true);//UserSettingsBin
                File.Copy(PlugInApplicationDatas + DirNameSetupFiles + userSettings.UserSettingsFileArchName, sUserSettingsBinArchiveFilePath, true);//UserSettingsBinArchive

			}


            #endregion

            KeyTouchManager.StopKeyTouchEmulation();				// stop configurator (use TheDevice)
		}//InitConfiguratorCfg

        /// <summary>
        /// Used after the emulation has been stopped, and it also brings the emulation tab to the
        /// front.
        /// </summary>
        private void InitKeyTouchConfigurator()
        {
            KeyTouchManager.StartKeyTouchEmulation(pictureBox1, this);
            tabControl1.SelectTab(tabPage2);
        }//InitKeyTouchConfigurator

        /// <summary>
        /// Reads each icon's bytes first, so a memory stream rather than the file backs the image;
        /// the keys Ok and Warning land at indexes 0 and 1 in that order.
        /// </summary>
        private void InitPlugInRessources()
        {
            Image imOk = Image.FromStream(new MemoryStream(File.ReadAllBytes(this.PlugInApplicationDatas + PlugIn_Rcs_OK_FileName)));
            statusImages.Images.Add(OK_KeyName, imOk);
            Image imWarning = Image.FromStream(new MemoryStream(File.ReadAllBytes(this.PlugInApplicationDatas + PlugIn_Rcs_Warning_FileName)));
            statusImages.Images.Add(Warning_KeyName, imWarning);
            treeView1.ImageList = statusImages;
        }//InitPlugInRessources

        /// <summary>
        /// Sets every visible caption, and the about dialog texts, from the text table by label
        /// key.
        /// </summary>
        private void InitControlsLanguageText()
        {
            //     /**** init tab ****/
            tabPage1.Text = sup.GetTextFromLabel("tabPage1");
            tabPage2.Text = sup.GetTextFromLabel("tabPage2");
            tabPage3.Text = sup.GetTextFromLabel("tabPage3");
            //     /**** toolstrip ****/
            toolStripSplitButton1.Text = sup.GetTextFromLabel("toolStripSplitButton1");
            toolStripSplitButton2.Text = sup.GetTextFromLabel("toolStripSplitButton2");
            openProjectToolStripMenuItem.Text = sup.GetTextFromLabel("openProjectToolStripMenuItem");
            saveProjectToolStripMenuItem.Text = sup.GetTextFromLabel("saveProjectToolStripMenuItem");
            exitToolStripMenuItem.Text = sup.GetTextFromLabel("exitToolStripMenuItem");
            aboutToolStripMenuItem.Text = sup.GetTextFromLabel("aboutToolStripMenuItem");

            //     /**** panel 1 ****/
            BpExportEib.Text = sup.GetTextFromLabel("BpExportEib");
            BpImportEib.Text = sup.GetTextFromLabel("BpImportEib");
            //     /**** panel 2 ****/
            label2.Text = sup.GetTextFromLabel("CustImClassic");
            label1.Text = sup.GetTextFromLabel("CustImKeyTouch");
            radioButton3.Text = sup.GetTextFromLabel("radioButton3");
            radioButton4.Text = sup.GetTextFromLabel("radioButton4");
            groupBox2.Text = sup.GetTextFromLabel("groupBox2");
            //     /**** button ****/
            button1.Text = sup.GetTextFromLabel("BoutonPicture");
            //     /**** info for setup ****/
            SoftInfoForm.WidgetInitialize(sup.GetTextFromLabel("SoftInfoForm"), sup.GetTextFromLabel("SoftInfoLabel1"), sup.GetTextFromLabel("SoftInfoLabel2"), PLUG_IN_SOFTWARE_VERSION, KeyTouchApplication.ApplicationVersion, sup.GetTextFromLabel("richTextBox1Text"));
        }//InitControlsLanguageText

		/// <summary>
		/// Lists the files of the picture folder in treeView2 by bare file name and deletes any
		/// file that cannot be decoded; the node text is later joined to the folder path to reopen
		/// the file.
		/// </summary>
		private void InitCustomImagesList()
		{
			string[] imageFiles;
			string[] pathParts;
			Image image;
			Bitmap resizedImage;


			imageFiles = Directory.GetFiles(WorkingLocalData + PlugInCustomImagesFileName);

			if (treeView2.Nodes != null)
			{
				treeView2.ImageList = null;
				treeView2.Nodes.Clear();
			}
			treeView2.ImageList = new ImageList();		//create new one

			foreach (string imageFile in imageFiles)
			{
				// Splitting on backslash keeps only the last part, so a full path ending in
				// \logo.png gives the node text logo.png.
				pathParts = imageFile.Split('\\');	// filename without path
				// A file that fails to load or resize ends up in the catch, where it is deleted
				// and its node removed, so only decodable pictures stay listed.
				try
				{
					treeView2.Nodes.Add(pathParts[pathParts.Length - 1]);
					image = Image.FromStream(new MemoryStream(File.ReadAllBytes(WorkingLocalData + PlugInCustomImagesFileName + treeView2.Nodes[treeView2.Nodes.Count-1].Text)));
                    resizedImage = ResizeBitmap(new Bitmap(image), pictureBox2.Width, pictureBox2.Height);
					image.Dispose();
					image = null;
				}
				catch (Exception)
				{
					try
					{
						File.Delete(WorkingLocalData + PlugInCustomImagesFileName + treeView2.Nodes[treeView2.Nodes.Count-1].Text);
					}
					catch (Exception)
					{
					}
					treeView2.Nodes.RemoveAt(treeView2.Nodes.Count -1);
				}
			}
		}//InitCustomImagesList

		/// <summary>
		/// Answers whether a full reload from device memory is needed: true when the backup folder,
		/// its SetupFiles subfolder or any of nine expected setup files is missing, and false when
		/// all exist. Missing image subfolders are created along the way, and an exception also
		/// gives false.
		/// </summary>
		public bool TestInitDirectory(string DirectoryUniqueName)
		{

			try
			{
				if(Directory.Exists(DirectoryUniqueName))
				{
	                if(!Directory.Exists(DirectoryUniqueName + @"\" + PlugInCustomImagesFileName ))
						Directory.CreateDirectory(DirectoryUniqueName + @"\" + PlugInCustomImagesFileName);
					if(!Directory.Exists(DirectoryUniqueName + @"\" + DirNameCustomImages ))
						Directory.CreateDirectory(DirectoryUniqueName + @"\" + DirNameCustomImages);
					if(!Directory.Exists(DirectoryUniqueName + @"\" + DirNameSetupFiles ) )
						return true;
					else
					{
						string setupfilepath = DirectoryUniqueName + @"\" + DirNameSetupFiles + @"\";
					    if (!File.Exists(setupfilepath + "TebisCatalog.xml") ||
							!File.Exists(setupfilepath + "TebisCatalogArchive.xml") ||
							!File.Exists(setupfilepath + "TranscodageKnxCfg.xml") ||
							!File.Exists(setupfilepath + "Translation.xml") ||
							!File.Exists(setupfilepath + "UserSettings.xml") ||
							!File.Exists(setupfilepath + "UserSettingsBinExtract.xml") ||
							!File.Exists(setupfilepath + "UserSettingsWorking.xml") ||
							!File.Exists(setupfilepath + "UserSettingsBin.txt") ||
							!File.Exists(setupfilepath + "UserSettingsBinArchive.txt"))
							return true;
					}
				}
				else
					return true;
			}
			catch
			{
			}
			return false;
		}//TestInitDirectory

        #endregion

        #region virtual device exchanges
        /// <summary>
        /// Uploads the memory region over the bus and appends it, one char per byte, to
        /// ConfigurationFileUploadedByEIB; a failed upload empties the string.
        /// </summary>
        internal bool UploadConfigFileByEIB()
        {
            byte[] memoryData;
            if (dbo.UploadMemoryDataFromEib(MEMORY_DATA_ADDR, MAX_MEMORY_DATA, out memoryData))
            {
                for (int i = 0; i < memoryData.Length; i++)
                {
                    // Convert.ToChar on a byte gives the char with the same code, 0 to 255, so
                    // each char stands for exactly one memory byte; for example 0x41 becomes 'A'.
                    ConfigurationFileUploadedByEIB += Convert.ToChar(memoryData[i]).ToString();
                }
            }
            else
            {
                ConfigurationFileUploadedByEIB = "";
            }
            return true;
        }//UploadConfigFileByEIB

        /// <summary>
        /// Reads the memory region into BinConfigFileDatas, one char per byte, while moving the bar
        /// from the cleared percentage to the backup-checked percentage; an error keeps whatever
        /// was appended so far.
        /// </summary>
        public void LoadCfgFileFromVd()
        {
            try
            {
                byte[] memoryData;
                if (dbo.GetMemoryData(MEMORY_DATA_ADDR, MAX_MEMORY_DATA, out memoryData))
                {
                    for (int i = 0; i < memoryData.Length; i++)
                    {
                        BinConfigFileDatas += Convert.ToChar(memoryData[i]);
                        // Progress is interpolated by byte index; with a span of 10 and 1000 bytes
                        // it rises by 1 every 100 bytes.
                        DataBaseObjects.ProgressionPercent = DataBaseObjects.WorkingDataClearedPercent + (DataBaseObjects.BackupDirectoryCheckedPercent - DataBaseObjects.WorkingDataClearedPercent) * i / memoryData.Length;
                    }
                }
            }
            catch (Exception)
            {
            }
        }//LoadCfgFileFromVd

        /// <summary>
        /// Reconciles the tracking list with the current context: entries matched by object address
        /// take the context's latest data and are flagged new when anything differs, unmatched
        /// context objects become new entries, and entries that no context object matched become
        /// deleted. Any exception stops the pass and is logged.
        /// </summary>
        public void UpdatePlugInObjectList()
        {
            try
            {
                for (int i = 0; i < _PlugInObjectsList.Count; i++)
                {
                    // Cleared first so that the final loop can tell which entries nothing in the
                    // context matched.
                    _PlugInObjectsList[i].IsInContextObject = false;
                }

                for (int deviceIndex = 0; deviceIndex < PlugInContext.CfgDeviceInfoPlugIn.Count; deviceIndex++)
                {
                    for (int objectIndex = 0; objectIndex < PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxObject.Length; objectIndex++)
                    {
                        // Starts as the object index and becomes the sentinel only when a match is
                        // recorded below.
                        int foundMarker = objectIndex;
                        for (int k = 0; k < _PlugInObjectsList.Count; k++)
                        {
                            if (_PlugInObjectsList[k].ObjectAddress == PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxObject[objectIndex].KnxObjectAddress)
                            {
                                if (_PlugInObjectsList[k].IsDeletedObject)
                                {	//object deleted then added again
                                    // A re-added object loses its old group addresses and takes
                                    // the new device id, so UpdateVD writes it afresh.
                                    _PlugInObjectsList[k].IsNewObject = true;
                                    _PlugInObjectsList[k].GroupAddress = null;
                                    _PlugInObjectsList[k].IsDeletedObject = false;
                                    _PlugInObjectsList[k].IsDownloadedObject = false;
                                    _PlugInObjectsList[k].PlugInDeviceId = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].GraphDeviceId;
                                }
                                else
                                {
                                    // Any change of name, type, category or id counts as a
                                    // different device.
                                    if (_PlugInObjectsList[k].DeviceContext.DeviceName != PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].DeviceName ||
                                        _PlugInObjectsList[k].DeviceContext.DeviceType != PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].DeviceType ||
                                        _PlugInObjectsList[k].DeviceContext.DeviceCategory != PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].DeviceCategory ||
                                        _PlugInObjectsList[k].DeviceContext.GraphDeviceId != PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].GraphDeviceId)
                                    {	//device has changed
                                        _PlugInObjectsList[k].IsNewObject = true;
                                        _PlugInObjectsList[k].IsDownloadedObject = false;
                                        _PlugInObjectsList[k].PlugInDeviceId = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].GraphDeviceId;
                                    }
                                    else
                                    {
                                        // Same device: the image, wake-up flag, parameter list and
                                        // parameter values are compared in turn, and any
                                        // difference marks the object new and not downloaded.
                                        if (_PlugInObjectsList[k].DeviceImage != PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].DeviceImage)
                                        {
                                            _PlugInObjectsList[k].IsNewObject = true;
                                            _PlugInObjectsList[k].IsDownloadedObject = false;
                                        }
                                        if (_PlugInObjectsList[k].WakeUpFlg != PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].WakeUpFlg)
                                        {
                                            _PlugInObjectsList[k].IsNewObject = true;
                                            _PlugInObjectsList[k].IsDownloadedObject = false;
                                        }
                                        if (_PlugInObjectsList[k].KnxParameters != null)
                                        {
                                            for (int p = 0; p < _PlugInObjectsList[k].KnxParameters.Length; p++)
                                            {
                                                try
                                                {
                                                    // A length difference counts as a change at once;
                                                    // otherwise the first differing element does, so [a,
                                                    // b] against [a, c] stops at index 1.
                                                    if (_PlugInObjectsList[k].KnxParameters.Length == PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxParameters.Length)
                                                    {
                                                        if (_PlugInObjectsList[k].KnxParameters[p] != PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxParameters[p])
                                                        {
                                                            _PlugInObjectsList[k].IsNewObject = true;
                                                            _PlugInObjectsList[k].IsDownloadedObject = false;
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        _PlugInObjectsList[k].IsNewObject = true;
                                                        _PlugInObjectsList[k].IsDownloadedObject = false;
                                                        break;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    KeyTouchApplication.Log("In UpdatePlugInObjectList", ex);
                                                }
                                            }
                                        }
                                        if (_PlugInObjectsList[k].ParametersValues != null)
                                        {
                                            // When the counts are equal, each stored key is looked
                                            // up in the context's dictionary and its value
                                            // compared, stopping at the first difference.
                                            List<string> currentKeys = new List<string>(_PlugInObjectsList[k].ParametersValues.Keys);
                                            List<string> contextKeys = new List<string>(PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].ParametersValues.Keys);
                                            if (currentKeys.Count != contextKeys.Count)
                                            {
                                                _PlugInObjectsList[k].IsNewObject = true;
                                                _PlugInObjectsList[k].IsDownloadedObject = false;
                                            }
                                            else
                                            {
                                                foreach (string key in currentKeys)
                                                {
                                                    if (_PlugInObjectsList[k].ParametersValues[key] != PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].ParametersValues[key])
                                                    {
                                                        _PlugInObjectsList[k].IsNewObject = true;
                                                        _PlugInObjectsList[k].IsDownloadedObject = false;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Whatever the outcome, the entry now holds the context's current
                                // data, which becomes the baseline for the next pass.
                                _PlugInObjectsList[k].DeviceImage = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].DeviceImage;
                                _PlugInObjectsList[k].WakeUpFlg = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].WakeUpFlg;
                                _PlugInObjectsList[k].ParametersValues = new Dictionary<string, string>(PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].ParametersValues);
                                _PlugInObjectsList[k].KnxParameters = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxParameters;
                                _PlugInObjectsList[k].IsInContextObject = true;
                                _PlugInObjectsList[k].DeviceContext = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex];
                                foundMarker = OBJECT_FOUND_MARKER;
                                break;
                            }
                        }

                        if (foundMarker != OBJECT_FOUND_MARKER)
                        {	//object not found : new one
                            // A new entry starts without group addresses and is written by
                            // UpdateVD once startup is over.
                            PlugInDeviceList newObject = new PlugInDeviceList();
                            newObject.DeviceContext = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex];
                            newObject.PlugInDeviceId = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].GraphDeviceId;
                            newObject.ObjectAddress = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxObject[objectIndex].KnxObjectAddress;
                            newObject.IsDeletedObject = false;
                            newObject.IsNewObject = true;
                            newObject.IsDownloadedObject = false;
                            newObject.IsInContextObject = true;
                            newObject.GroupAddress = null;
                            _PlugInObjectsList.Add(newObject);
                        }
                    }
                }

                for (int i = 0; i < _PlugInObjectsList.Count; i++)
                {
                    if (!_PlugInObjectsList[i].IsInContextObject)
                    {	//object no more in context : deleted
                        // Deleted entries lose their addresses and their other flags, so UpdateVD
                        // turns them off on the device.
                        _PlugInObjectsList[i].GroupAddress = null;
                        _PlugInObjectsList[i].IsDeletedObject = true;
                        _PlugInObjectsList[i].IsDownloadedObject = false;
                        _PlugInObjectsList[i].IsNewObject = false;
                    }
                }
            }
            catch (Exception ex)
            {
                KeyTouchApplication.Log("In UpdatePlugInObjectList", ex);
            }
        }//UpdatePlugInObjectList

        /// <summary>
        /// Writes pending changes to the device: for new entries, the flags, size, description and
        /// group addresses come from the context; deleted entries get all flags off and are then
        /// removed. Walking from the end lets RemoveAt(i) run without skipping the next entry.
        /// </summary>
        private void UpdateVD(double increment)
        {
            // A count of 0 is replaced by 1 only to keep the division defined; the loop does not
            // run in that case.
            double objectCount = _PlugInObjectsList.Count == 0 ? 1 : _PlugInObjectsList.Count;
            for (int i = _PlugInObjectsList.Count - 1; i >= 0; i--)
            {
                // Each entry adds an equal share, so an increment of 6 over 3 entries adds 2 per
                // entry.
                actionProgressionPercent += increment / objectCount;
                EObjectType objectType = EObjectType.Bit1;
                string deviceName = "";
                string objectName = "";

                // New objects are skipped while startup is still running.
                if (_PlugInObjectsList[i].IsNewObject && !StartOfPlugInContextApplication)
                {
                    for (int deviceIndex = 0; deviceIndex < PlugInContext.CfgDeviceInfoPlugIn.Count; deviceIndex++)
                    {
                        if (PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].GraphDeviceId == _PlugInObjectsList[i].PlugInDeviceId)
                        {
                            Dictionary<string, bool> flags = new Dictionary<string, bool>();
                            for (int objectIndex = 0; objectIndex < PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxObject.Length; objectIndex++)
                            {
                                if (PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxObject[objectIndex].KnxObjectAddress == _PlugInObjectsList[i].ObjectAddress)
                                {
                                    objectType = TranscoderKNX.theUniqueInstance.ConvertFormat.ObjectTypeToKnx(PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxObject[objectIndex].DPTypeName);
                                    deviceName = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].DeviceName;
                                    objectName = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxObject[objectIndex].ObjectName;
                                    // Flags follow the direction: a transmitting object gets
                                    // transmission on and write off, and a receiving one the
                                    // reverse; read is always off, while update and communication
                                    // are on.
                                    bool isTransmitter = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxObject[objectIndex].DPdirection;
                                    flags.Add(DataBaseObjects.TRANSMISSION_FLAG, isTransmitter);
                                    flags.Add(DataBaseObjects.READ_FLAG, false);
                                    flags.Add(DataBaseObjects.UPDATE_FLAG, true);
                                    flags.Add(DataBaseObjects.COMMUNICATION_FLAG, true);
                                    flags.Add(DataBaseObjects.WRITE_FLAG, !isTransmitter);
                                    try
                                    {
                                        // An object address above 255 throws here; the catch skips
                                        // that object, and its entry stays flagged new.
                                        byte objectAddress = Convert.ToByte(_PlugInObjectsList[i].ObjectAddress);
                                        // The description reads like "12 Lamp: 3 label" for device
                                        // 12 named Lamp and object 3.
                                        string objectDescription = string.Format("{0} {1}: {2} {3}", _PlugInObjectsList[i].PlugInDeviceId.ToString(), deviceName, _PlugInObjectsList[i].ObjectAddress.ToString(), sup.GetTextFromLabel(objectName));
                                        DataBaseObjects.tParamObjectLength objectLength = GetObectTypeEtsEnumFormat(objectType);
                                        List<string> groupAddresses = new List<string>();
                                        // A null context list is sent as an empty list.
                                        if (PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxObject[objectIndex].GroupAddress != null)
                                            groupAddresses = PlugInContext.CfgDeviceInfoPlugIn[deviceIndex].KnxObject[objectIndex].GroupAddress;
                                        dbo.SetObjectProperties(objectAddress, flags, objectLength, objectDescription, sup.GetTextFromLabel(objectName), groupAddresses);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (_PlugInObjectsList[i].IsDeletedObject)
                {
                    Dictionary<string, bool> flags = new Dictionary<string, bool>();
                    flags.Add(DataBaseObjects.TRANSMISSION_FLAG, false);
                    flags.Add(DataBaseObjects.READ_FLAG, false);
                    flags.Add(DataBaseObjects.UPDATE_FLAG, false);
                    flags.Add(DataBaseObjects.COMMUNICATION_FLAG, false);
                    flags.Add(DataBaseObjects.WRITE_FLAG, false);
                    try
                    {
                        // Writes every flag off with the default size and empty texts; the entry
                        // is removed afterwards even if this write threw.
                        dbo.SetObjectProperties(Convert.ToByte(_PlugInObjectsList[i].ObjectAddress), flags, default(DataBaseObjects.tParamObjectLength), "", "", new List<string>());
                    }
                    catch (Exception)
                    {
                    }
                    _PlugInObjectsList.RemoveAt(i);
                }
            }
        }//UpdateVD

        /// <summary>
        /// Gives UpdateVD its share of the bar, the span between the memory-written and
        /// objects-info-written percentages, and absorbs any exception.
        /// </summary>
        public bool UpdateVD()
        {
            double increment = DataBaseObjects.ObjectsInfoWrittenPercent - DataBaseObjects.MemoryDataWrittenPercent;
            try
            {
                UpdateVD(increment);
            }
            catch (Exception)
            {
            }
            return false;
        }//UpdateVD

        /// <summary>
        /// Encodes the configuration text back into one byte per char, pads it with 0xFF up to
        /// MAX_MEMORY_DATA bytes and writes it to the memory region; a failed write shows
        /// ErrorMess5.
        /// </summary>
        internal void VdEnvironementSaving(string par_BinCfgFileDatas)
        {
            System.Text.UnicodeEncoding unicodeEncoding = new System.Text.UnicodeEncoding();
            // The text goes from UTF-16 to UTF-8 bytes and back to chars, which gives the same
            // chars for well-formed text, so cfgChars mirrors the input one to one.
            char[] cfgChars = System.Text.Encoding.UTF8.GetChars(System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.UTF8, unicodeEncoding.GetBytes(par_BinCfgFileDatas.ToCharArray())));
            List<byte> memoryData = new List<byte>();
            int i;
            for (i = 0; i < cfgChars.Length; i++)
            {
                DataBaseObjects.ProgressionPercent = DataBaseObjects.BinConfigReadPercent + i * (DataBaseObjects.MemoryDataWrittenPercent - DataBaseObjects.BinConfigReadPercent) / cfgChars.Length;
                try
                {
                    // Chars 0 to 255 become the byte of the same value, matching the char-per-byte
                    // reading in LoadCfgFileFromVd; a higher char makes Convert.ToByte throw and
                    // is left out, which shifts all later bytes down by one.
                    memoryData.Add(Convert.ToByte(cfgChars[i]));
                }
                catch (Exception)
                {
                }
            }
            // For example, 100 encoded bytes get MAX_MEMORY_DATA minus 100 padding bytes; text
            // longer than the region gives a negative count and no padding.
            int paddingCount = MAX_MEMORY_DATA - memoryData.Count;	//fill the rest of the memory
            for (i = 0; i < paddingCount; i++)
            {
                memoryData.Add(0xFF);
            }
            try
            {
                if (!dbo.SetMemoryData(MEMORY_DATA_ADDR, memoryData.ToArray()))
                {
                    MessageBox.Show(sup.GetTextFromLabel("ErrorMess5"));
                }
            }
            catch (Exception)
            {
            }
        }//VdEnvironementSaving

        /// <summary>
        /// Writes object information for new and deleted objects; MainForm_Closing calls it right
        /// after the memory has been written.
        /// </summary>
        internal void VdObjectsInfoWriting()
        {
            UpdateVD();
        }//VdObjectsInfoWriting

        /// <summary>
        /// Writes the group addresses of every context object that has any, one device per progress
        /// step; an exception skips only the rest of that device.
        /// </summary>
        internal void VdObjectGroupsAddressesWriting()
        {
            for (int i = 0; i < PlugInContext.CfgDeviceInfoPlugIn.Count; i++)
            {
                // The division only runs inside the loop, so an empty context never divides by
                // zero.
                DataBaseObjects.ProgressionPercent = DataBaseObjects.ParametersIndexedPercent + i * (DataBaseObjects.DownloadParametersIndexedPercent - DataBaseObjects.ParametersIndexedPercent) / PlugInContext.CfgDeviceInfoPlugIn.Count;
                try
                {
                    for (int j = 0; j < PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject.Length; j++)
                    {
                        if (PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].GroupAddress != null)
                        {
                            dbo.SetObjectGroupAddresses(Convert.ToByte(PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].KnxObjectAddress), PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].GroupAddress);
                        }
                    }
                }
                catch
                {
                }
            }
        }//VdObjectGroupsAddressesWriting

        /// <summary>
        /// Maps each object type to the database's size enumeration one to one; any type not listed
        /// becomes t_Invisible.
        /// </summary>
        private DataBaseObjects.tParamObjectLength GetObectTypeEtsEnumFormat(EObjectType par_ObjectType)
        {
            switch (par_ObjectType)
            {
                case EObjectType.Byte10:
                    return DataBaseObjects.tParamObjectLength.t_10BYTE;
                case EObjectType.Byte14:
                    return DataBaseObjects.tParamObjectLength.t_14BYTE;
                case EObjectType.Bit1:
                    return DataBaseObjects.tParamObjectLength.t_1BIT;
                case EObjectType.Byte1:
                    return DataBaseObjects.tParamObjectLength.t_1BYTE;
                case EObjectType.Bit2:
                    return DataBaseObjects.tParamObjectLength.t_2BIT;
                case EObjectType.Byte2:
                    return DataBaseObjects.tParamObjectLength.t_2BYTE;
                case EObjectType.Bit3:
                    return DataBaseObjects.tParamObjectLength.t_3BIT;
                case EObjectType.Byte3:
                    return DataBaseObjects.tParamObjectLength.t_3BYTE;
                case EObjectType.Bit4:
                    return DataBaseObjects.tParamObjectLength.t_4BIT;
                case EObjectType.Byte4:
                    return DataBaseObjects.tParamObjectLength.t_4BYTE;
                case EObjectType.Bit5:
                    return DataBaseObjects.tParamObjectLength.t_5BIT;
                case EObjectType.Bit6:
                    return DataBaseObjects.tParamObjectLength.t_6BIT;
                case EObjectType.Byte6:
                    return DataBaseObjects.tParamObjectLength.t_6BYTE;
                case EObjectType.Bit7:
                    return DataBaseObjects.tParamObjectLength.t_7BIT;
                case EObjectType.Byte8:
                    return DataBaseObjects.tParamObjectLength.t_8BYTE;
                default:
                    return DataBaseObjects.tParamObjectLength.t_Invisible;
            }
        }//GetObectTypeEtsEnumFormat
        #endregion

        #region configurator display
        /// <summary>
        /// Restarts the emulation so that it picks up settings just written to XML, then brings its
        /// tab forward and syncs the combos with the stored settings.
        /// </summary>
        private void RestartConfigurator()
        {
            KeyTouchManager.StopKeyTouchEmulation();
            KeyTouchManager.StartKeyTouchEmulation(pictureBox1, this);
            tabControl1.SelectTab(tabPage2);
            RefreshComboBox();
        }//RestartConfigurator

        /// <summary>
        /// Reloads the XML context from SetupFiles and redraws the tree and the panel size; it does
        /// nothing while the loading widget is open or the emulation is starting. It can be reached
        /// from the timer's thread, so the redraw is marshalled to the form's thread when needed.
        /// </summary>
        private void updatePlugInControlsView()
        {
            if (LoadingWdt == null && !KeyTouchManager.KeyTouchIsStartingProcess)
            {
                try
                {
                    if (PlugInContext.UploadXmlFilesContext(WorkingLocalData + DirNameSetupFiles))
                    {
                        Braroren.KeyTouch.Action updateView = () =>
                        {
                            UpdateTreeVeiw();
                            SetDisplayKeyTouchMode(PlugInContext.currentOrientation);
                        };
                        if (InvokeRequired)
                        {
                            Invoke(updateView);
                        }
                        else
                        {
                            updateView();
                        }
                    }
                }
                catch (Exception ex)
                {
                    KeyTouchApplication.Log(ex.Message);
                    MessageBox.Show(ex.ToString());
                }
            }
        }//updatePlugInControlsView

        /// <summary>
        /// Sizes the emulation picture box and, unless the form is maximized, the form itself:
        /// resolution 5 landscape is 480x272 in a 1000x500 form and portrait 272x480 in a 1000x700
        /// form, and any other resolution is 800x480 in a 1100x700 form in either orientation.
        /// </summary>
        private void SetDisplayKeyTouchMode(ApplicationOrientation par_Orientation)
        {
            PlugInContext._currentResolution = KeyTouchApplication.UserSettings.CurrentResolution;
            if (PlugInContext._currentResolution == ApplicationResolution.Resolution5)
            {
                if (par_Orientation == ApplicationOrientation.Lanscape)
                {
                    pictureBox1.Width = 480;
                    pictureBox1.Height = 272;
                    if (WindowState != FormWindowState.Maximized)
                    {
                        Width = 1000;
                        Height = 500;
                    }
                }
                else
                {
                    pictureBox1.Width = 272;
                    pictureBox1.Height = 480;
                    if (WindowState != FormWindowState.Maximized)
                    {
                        Width = 1000;
                        Height = 700;
                    }
                }
            }
            else
            {
                if (par_Orientation == ApplicationOrientation.Lanscape)
                {
                    pictureBox1.Width = 800;
                    pictureBox1.Height = 480;
                    if (WindowState != FormWindowState.Maximized)
                    {
                        Width = 1100;
                        Height = 700;
                    }
                }
                else
                {
                    pictureBox1.Width = 800;
                    pictureBox1.Height = 480;
                    if (WindowState != FormWindowState.Maximized)
                    {
                        Width = 1100;
                        Height = 700;
                    }
                }
            }
        }//SetDisplayKeyTouchMode

        /// <summary>
        /// Shows the loading widget modally; LoadingWdt stays set until the widget closes, which
        /// holds off updatePlugInControlsView for that time.
        /// </summary>
        private void LoadingForm(Braroren.KeyTouch.Action action, bool isMarquee)
        {
            LoadingWdt = new LoadingWidget(false, this, action, isMarquee);
            LoadingWdt.Text = sup.GetTextFromLabel("LoadingForm");
            LoadingWdt.ShowDialog();
            LoadingWdt = null;
        }//LoadingForm
        #endregion

        #region controls events
        private void BpImportEib_Click(object sender, EventArgs e)
        {
        }

        private void BpExportEib_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Applies a resolution pick: index 1 selects Resolution8, writing landscape to XML first
        /// and then the resolution, and index 0 stores its resolution and offers both orientations.
        /// The emulation restarts only when the stored resolution differs, and the panel is resized
        /// in every case.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            comboBox2.Items.Clear();
            PlugInContext._currentResolution = KeyTouchApplication.UserSettings.CurrentResolution;
            if (comboBox1.SelectedIndex == 1)
            {
                comboBox2.Items.Add(sup.GetTextFromLabel("ComboBox2Text1"));
                // Landscape is written before the resolution because this resolution offers only
                // that orientation; if either XML write fails, nothing restarts.
                if (PlugInContext._currentResolution != ApplicationResolution.Resolution8)
                {
                    if (PlugInContext.SetLandscapeDisplayModeInXmlCfgFile())
                    {
                        if (PlugInContext.SetCurrentResolutionInXmlCfgFile(comboBox1.SelectedIndex))
                        {
                            RestartConfigurator();
                        }
                    }
                }
                else
                {
                    comboBox1.SelectedIndex = 1;
                }
            }
            else
            {
                comboBox2.Items.Add(sup.GetTextFromLabel("ComboBox2Text1"));
                comboBox2.Items.Add(sup.GetTextFromLabel("ComboBox2Text2"));
                if (PlugInContext._currentResolution != ApplicationResolution.Resolution5)
                {
                    if (PlugInContext.SetCurrentResolutionInXmlCfgFile(comboBox1.SelectedIndex))
                    {
                        RestartConfigurator();
                    }
                }
                else
                {
                    // With the same resolution, the selections are put back in line with the
                    // stored orientation instead of restarting.
                    comboBox1.SelectedIndex = 0;
                    comboBox2.SelectedIndex = PlugInContext.currentOrientation == ApplicationOrientation.Portrait ? 1 : 0;
                }
            }
            SetDisplayKeyTouchMode(PlugInContext.currentOrientation);
        }//comboBox1_SelectedIndexChanged

        /// <summary>
        /// Applies an orientation pick, where index 1 is Portrait and index 0 landscape; the XML
        /// write and the restart happen only on a real change, and with Resolution8 landscape is
        /// always forced.
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (KeyTouchApplication.UserSettings.CurrentResolution != ApplicationResolution.Resolution8)
            {
                PlugInContext.currentOrientation = KeyTouchApplication.UserSettings.CurrentOrientation;
                if (comboBox2.SelectedIndex == 1)
                {
                    if (PlugInContext.currentOrientation != ApplicationOrientation.Portrait)
                    {
                        if (PlugInContext.SetPortraitDisplayModeInXmlCfgFile())
                        {
                            RestartConfigurator();
                        }
                    }
                    else
                    {
                        comboBox2.SelectedIndex = 1;
                    }
                }
                else
                {
                    if (PlugInContext.currentOrientation != ApplicationOrientation.Lanscape)
                    {
                        if (PlugInContext.SetLandscapeDisplayModeInXmlCfgFile())
                        {
                            RestartConfigurator();
                        }
                    }
                    else
                    {
                        comboBox2.SelectedIndex = 0;
                    }
                }
            }
            else
            {	//only landscape mode for this resolution
                PlugInContext.SetLandscapeDisplayModeInXmlCfgFile();
                comboBox2.SelectedIndex = 0;
            }
            SetDisplayKeyTouchMode(PlugInContext.currentOrientation);
        }//comboBox2_SelectedIndexChanged

        /// <summary>
        /// KeyUp runs after the arrow key has moved the selection, so the preview shows the newly
        /// selected picture.
        /// </summary>
        private void treeView2_KeyUp(object sender, KeyEventArgs e)
        {
            if (treeView2.SelectedNode != null)
            {
                switch (e.KeyCode)
                {
                    case Keys.Delete:
                        deleteSelectedPicture();
                        break;
                    case Keys.Up:
                    case Keys.Down:
                        // The picture is decoded from its bytes and disposed once both resized
                        // copies exist.
                        Image selectedImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(WorkingLocalData + PlugInCustomImagesFileName + treeView2.SelectedNode.Text)));
                        pictureBox2.Image = ResizeBitmap(new Bitmap(selectedImage), pictureBox2.Width, pictureBox2.Height);
                        pictureBox3.Image = ResizeBitmap(new Bitmap(selectedImage), pictureBox3.Width, pictureBox3.Height);
                        selectedImage.Dispose();
                        break;
                }
            }
            else
            {
                pictureBox2.Image = null;
                pictureBox3.Image = null;
            }
        }//treeView2_KeyUp

        /// <summary>
        /// Deletes the selected picture file and node and moves the selection to a neighbour: the
        /// new first node when the first was removed, the node that took its place when that is not
        /// the last, and otherwise the last node. Deleting index 1 of four nodes selects the new
        /// index 1, and deleting index 3 selects the last.
        /// </summary>
        private void deleteSelectedPicture()
        {
            try
            {
                // A file that can't be deleted is ignored, and the node is removed anyway.
                File.Delete(WorkingLocalData + PlugInCustomImagesFileName + treeView2.SelectedNode.Text);
            }
            catch (Exception)
            {
            }
            int deletedIndex = treeView2.SelectedNode.Index;
            treeView2.SelectedNode.Remove();
            if (treeView2.Nodes.Count > 0)
            {
                TreeNode nextNode = null;
                if (deletedIndex == 0)
                {
                    nextNode = treeView2.Nodes[0];
                }
                else if (deletedIndex < treeView2.Nodes.Count - 1)
                {
                    nextNode = treeView2.Nodes[deletedIndex];
                }
                if (nextNode == null)
                {
                    nextNode = treeView2.Nodes[treeView2.Nodes.Count - 1];
                }
                treeView2.ContextMenuStrip = null;
                treeView2.SelectedNode = nextNode;
                Image selectedImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(WorkingLocalData + PlugInCustomImagesFileName + treeView2.SelectedNode.Text)));
                pictureBox2.Image = ResizeBitmap(new Bitmap(selectedImage), pictureBox2.Width, pictureBox2.Height);
                pictureBox3.Image = ResizeBitmap(new Bitmap(selectedImage), pictureBox3.Width, pictureBox3.Height);
                selectedImage.Dispose();
            }
            else
            {
                // With no node left, both previews and the tree's image list are reset.
                pictureBox2.Image = null;
                pictureBox3.Image = null;
                if (treeView2.Nodes != null)
                {
                    treeView2.ImageList = null;
                    treeView2.Nodes.Clear();
                }
                treeView2.ImageList = new ImageList();
            }
        }//deleteSelectedPicture

        /// <summary>
        /// A right click attaches the delete menu to the tree; a left click detaches it and
        /// previews the picture.
        /// </summary>
        private void treeView2_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            treeView2.SelectedNode = e.Node;
            if (treeView2.SelectedNode != null)
            {
                if (e.Button == MouseButtons.Right)
                {
                    treeView2.ContextMenuStrip = contextMenuStrip2;
                }
                else
                {
                    treeView2.ContextMenuStrip = null;
                    Image selectedImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(WorkingLocalData + PlugInCustomImagesFileName + treeView2.SelectedNode.Text)));
                    pictureBox2.Image = ResizeBitmap(new Bitmap(selectedImage), pictureBox2.Width, pictureBox2.Height);
                    pictureBox3.Image = ResizeBitmap(new Bitmap(selectedImage), pictureBox3.Width, pictureBox3.Height);
                    selectedImage.Dispose();
                }
            }
        }//treeView2_NodeMouseClick

        private void treeView2_MouseDown_1(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Redraws both previews with the resize mode now chosen, or clears them when nothing is
        /// selected.
        /// </summary>
        private void RadioButtonSelectionEvtHandler()
        {
            if (treeView2.SelectedNode == null)
            {
                pictureBox2.Image = null;
                pictureBox3.Image = null;
            }
            else
            {
                Image selectedImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(WorkingLocalData + PlugInCustomImagesFileName + treeView2.SelectedNode.Text)));
                pictureBox2.Image = ResizeBitmap(new Bitmap(selectedImage), pictureBox2.Width, pictureBox2.Height);
                pictureBox3.Image = ResizeBitmap(new Bitmap(selectedImage), pictureBox3.Width, pictureBox3.Height);
                selectedImage.Dispose();
            }
        }//RadioButtonSelectionEvtHandler

        private void radioButton3_MouseUp(object sender, MouseEventArgs e)
        {
            RadioButtonSelectionEvtHandler();
        }

        private void radioButton4_MouseUp(object sender, MouseEventArgs e)
        {
            RadioButtonSelectionEvtHandler();
        }

        private void radioButton3_KeyUp(object sender, KeyEventArgs e)
        {
            RadioButtonSelectionEvtHandler();
        }

        private void radioButton4_KeyUp(object sender, KeyEventArgs e)
        {
            RadioButtonSelectionEvtHandler();
        }

        /// <summary>
        /// Opens the same dialog as the Add Picture menu item.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            ajouterNouvelleImageToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Fills listView1 with one row per object of the device selected in treeView1, or of the
        /// parent device when an object node is selected. The device is found by node index, so the
        /// root order must match PlugInContext.CfgDeviceInfoPlugIn, as UpdateTreeVeiw builds it.
        /// </summary>
        private void UpdateListView()
        {
            if (treeView1.SelectedNode != null)
            {
                listView1.Items.Clear();
                listView1.Columns.Clear();
                // The seven headers match the item text plus the six sub-items added per row.
                string[] columnLabels = new string[] { "ListViewC1", "ListViewC2", "ListViewC3", "ListViewC4", "ListViewC4_1", "ListViewC5", "ListViewC6" };
                foreach (string columnLabel in columnLabels)
                {
                    listView1.Columns.Add(sup.GetTextFromLabel(columnLabel));
                }
                for (int i = 0; i < listView1.Columns.Count; i++)
                {
                    listView1.Columns[i].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                }

                // A selected root without children leaves deviceNode null, and the list then keeps
                // only its headers.
                TreeNode deviceNode = new TreeNode();
                if (treeView1.SelectedNode.Nodes.Count != 0)
                {	//device node selected
                    deviceNode = treeView1.SelectedNode;
                }
                else if (treeView1.SelectedNode.Parent != null)
                {	//object node selected
                    if (treeView1.SelectedNode.Parent.Nodes.Count != 0)
                    {
                        deviceNode = treeView1.SelectedNode.Parent;
                    }
                }
                else
                {
                    deviceNode = null;
                }

                if (deviceNode != null)
                {
                    try
                    {
                        for (int i = 0; i < PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].KnxObject.Length; i++)
                        {
                            ListViewItem item = new ListViewItem();
                            item.Text = Convert.ToString(PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].GraphDeviceId);

                            ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                            subItem.Text = PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].DeviceName;
                            item.SubItems.Add(subItem);

                            subItem = new ListViewItem.ListViewSubItem();
                            subItem.Text = KeyTouchApplication.Translation.GetText("Type." + PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].DeviceType);
                            item.SubItems.Add(subItem);

                            subItem = new ListViewItem.ListViewSubItem();
                            subItem.Text = Convert.ToString(PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].KnxObject[i].KnxObjectAddress);
                            item.SubItems.Add(subItem);

                            subItem = new ListViewItem.ListViewSubItem();
                            // Direction is shown as TX for a transmitting object and RX otherwise,
                            // the same flag that sets transmission in UpdateVD.
                            subItem.Text = PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].KnxObject[i].DPdirection ? "TX" : "RX";
                            item.SubItems.Add(subItem);

                            subItem = new ListViewItem.ListViewSubItem();
                            subItem.Text = sup.GetTextFromLabel(PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].KnxObject[i].ObjectName);
                            item.SubItems.Add(subItem);

                            subItem = new ListViewItem.ListViewSubItem();
                            if (PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].KnxObject[i].GroupAddress != null)
                            {
                                // Several addresses are joined with " , ", so 1/0/1 and 1/0/2 give
                                // "1/0/1 , 1/0/2".
                                if (PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].KnxObject[i].GroupAddress.Count > 0)
                                {
                                    subItem.Text = PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].KnxObject[i].GroupAddress[0];
                                    for (int j = 1; j < PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].KnxObject[i].GroupAddress.Count; j++)
                                    {
                                        subItem.Text = subItem.Text + " , " + PlugInContext.CfgDeviceInfoPlugIn[deviceNode.Index].KnxObject[i].GroupAddress[j];
                                    }
                                }
                            }
                            else
                            {
                                subItem.Text = "";
                            }
                            item.SubItems.Add(subItem);
                            listView1.Items.Add(item);
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        MessageBox.Show("exception");
                    }
                }
            }
        }//UpdateListView

        /// <summary>
        /// Rebuilds treeView1 after reconciling the tracking list: one root per device and one
        /// child per object, each child marked Ok only when its entry is downloaded, and a root
        /// turning Warning as soon as any of its children does.
        /// </summary>
        private void UpdateTreeVeiw()
        {
            string imageKey = "Warning";
            int imageIndex = 1;
            UpdatePlugInObjectList();
            treeView1.Nodes.Clear();
            try
            {
                // One-shot flag: after a load that matched the device, every entry counts as
                // downloaded; the flag is cleared so later redraws use the real per-object flags.
                if (AllKnxObjectIsUpToDate)
                {
                    AllKnxObjectIsUpToDate = false;
                    for (int k = 0; k < _PlugInObjectsList.Count; k++)
                    {
                        _PlugInObjectsList[k].IsDownloadedObject = true;
                        _PlugInObjectsList[k].IsNewObject = false;
                    }
                }
                else
                {
                    // Otherwise the tracked group addresses are copied into the context objects by
                    // address, so the list view and the writes made on close see them.
                    PlugInConfigurationIsModify = true;
                    for (int i = 0; i < PlugInContext.CfgDeviceInfoPlugIn.Count; i++)
                    {
                        for (int j = 0; j < PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject.Length; j++)
                        {
                            for (int k = 0; k < _PlugInObjectsList.Count; k++)
                            {
                                if (PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].KnxObjectAddress == _PlugInObjectsList[k].ObjectAddress)
                                {
                                    PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].GroupAddress = _PlugInObjectsList[k].GroupAddress;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                treeView1.BeginUpdate();
                for (int i = 0; i < PlugInContext.CfgDeviceInfoPlugIn.Count; i++)
                {
                    // Root text is "name: id"; roots are added in context order, which
                    // UpdateListView relies on.
                    treeView1.Nodes.Add(PlugInContext.CfgDeviceInfoPlugIn[i].DeviceName + ": " + PlugInContext.CfgDeviceInfoPlugIn[i].GraphDeviceId);
                    treeView1.Nodes[i].ImageKey = "Ok";
                    treeView1.Nodes[i].ImageIndex = 0;
                    treeView1.Nodes[i].SelectedImageIndex = 0;
                    treeView1.Nodes[i].SelectedImageKey = "Ok";
                    for (int j = 0; j < PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject.Length; j++)
                    {
                        // Child text is "address: label"; its icon stays Warning unless a tracking
                        // entry with the same address is downloaded.
                        treeView1.Nodes[i].Nodes.Add(Convert.ToString(PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].KnxObjectAddress) + ": " + sup.GetTextFromLabel(PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].ObjectName));
                        for (int k = 0; k < _PlugInObjectsList.Count; k++)
                        {
                            imageKey = "Warning";
                            imageIndex = 1;
                            if (PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].KnxObjectAddress == _PlugInObjectsList[k].ObjectAddress)
                            {
                                if (_PlugInObjectsList[k].IsDownloadedObject)
                                {
                                    imageKey = "Ok";
                                    imageIndex = 0;
                                }
                                break;
                            }
                        }
                        treeView1.Nodes[i].Nodes[j].ImageKey = imageKey;
                        treeView1.Nodes[i].Nodes[j].ImageIndex = imageIndex;
                        treeView1.Nodes[i].Nodes[j].SelectedImageIndex = imageIndex;
                        treeView1.Nodes[i].Nodes[j].SelectedImageKey = imageKey;
                        if (imageIndex == 1)
                        {	//warning on device node if one object is not downloaded
                            treeView1.Nodes[i].ImageKey = imageKey;
                            treeView1.Nodes[i].ImageIndex = imageIndex;
                            treeView1.Nodes[i].SelectedImageIndex = imageIndex;
                            treeView1.Nodes[i].SelectedImageKey = imageKey;
                        }
                    }
                }
                treeView1.EndUpdate();
            }
            catch (Exception)
            {
            }
        }//UpdateTreeVeiw

        /// <summary>
        /// Opening the list tab selects the first device and fills the list; an empty tree, or an
        /// index error while filling, leaves the list cleared.
        /// </summary>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPageIndex == 0)
            {
                if (treeView1.Nodes.Count != 0)
                {
                    treeView1.SelectedNode = treeView1.Nodes[0];
                    try
                    {
                        UpdateListView();
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        listView1.Clear();
                    }
                }
                else
                {
                    listView1.Clear();
                }
            }
        }//tabControl1_Selecting

        /// <summary>
        /// Hit-tests the release point: a node becomes selected and the list follows it, while
        /// empty space clears the selection.
        /// </summary>
        private void treeView1_MouseUp_1(object sender, MouseEventArgs e)
        {
            try
            {
                TreeNode clickedNode = treeView1.GetNodeAt(e.X, e.Y);
                if (clickedNode != null)
                {
                    treeView1.SelectedNode = clickedNode;
                    treeView1.ContextMenuStrip = null;
                    UpdateListView();
                }
                else
                {
                    treeView1.ContextMenuStrip = null;
                    treeView1.SelectedNode = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }//treeView1_MouseUp_1

        /// <summary>
        /// Arrow keys move the selection before KeyUp, so the list follows the new node.
        /// </summary>
        private void treeView1_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    if (treeView1.SelectedNode != null)
                    {
                        UpdateListView();
                    }
                    break;
            }
        }//treeView1_KeyUp

        /// <summary>
        /// Detaches the watcher handler and disposes the form; a freshly created delegate removes
        /// the earlier one because delegates compare by target and method.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Watcher.FilesUpdated -= new EventHandler(Watcher_FilesUpdated);
            base.Dispose();
        }

        /// <summary>
        /// Restores a saved project: once the chosen file is a valid project named keytouch.hg in
        /// any letter case, it unzips the folder into the working data and copies icons and
        /// wallpapers into the picture folder. It then restarts the emulation, reloads the context
        /// and group addresses, and flags every tracked object new so that its addresses are
        /// written on close.
        /// </summary>
        private void openProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog projectFileDialog = new OpenFileDialog();
            projectFileDialog.Filter = "Braroren Files (*.hg)|*.hg";
            projectFileDialog.Title = "Browse braroren file";
            if (projectFileDialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }
            try
            {
                string projectPath = projectFileDialog.FileName;
                if (!KeyTouchApplication.Desktop.IsKeyTouchHgValid(projectPath))
                {
                    MessageBox.Show(sup.GetTextFromLabel("ErrorMess3"));
                    return;
                }
                try
                {
                    string[] pathParts = projectPath.Split('\\', Path.DirectorySeparatorChar);     // the dialog gives the running system's separator
                    if (pathParts[pathParts.Length - 1].ToLower().CompareTo("keytouch.hg") != 0)
                    {
                        MessageBox.Show(sup.GetTextFromLabel("ErrorMess3"));
                        return;
                    }
                }
                catch
                {
                    MessageBox.Show(sup.GetTextFromLabel("ErrorMess3"));
                    return;
                }
                // Removing the file name leaves the folder path, and a backslash is appended again
                // for Compression.UnzipFiles.
                projectPath = projectPath.Replace(projectFileDialog.SafeFileName, "");
                Watcher.FilesUpdated -= new EventHandler(Watcher_FilesUpdated);

                // The folder tree is created up front so the unzip and the copies below have
                // targets.
                Directory.CreateDirectory(WorkingLocalData + DirNameCustomImages + "Icons");
                Directory.CreateDirectory(WorkingLocalData + DirNameCustomImages + "ScreenSaver\\5L\\Expanded\\");
                Directory.CreateDirectory(WorkingLocalData + DirNameCustomImages + "ScreenSaver\\5P\\Expanded\\");
                Directory.CreateDirectory(WorkingLocalData + DirNameCustomImages + "ScreenSaver\\8L\\Expanded\\");
                Directory.CreateDirectory(WorkingLocalData + DirNameCustomImages + "Wallpaper\\5L\\Expanded\\");
                Directory.CreateDirectory(WorkingLocalData + DirNameCustomImages + "Wallpaper\\5P\\Expanded\\");
                Directory.CreateDirectory(WorkingLocalData + DirNameCustomImages + "Wallpaper\\8L\\Expanded\\");
                Directory.CreateDirectory(WorkingLocalData + DirNameSetupFiles);
                Directory.CreateDirectory(WorkingLocalData + PlugInCustomImagesFileName);

                KeyTouchManager.StopKeyTouchEmulation();
                Compression.UnzipFiles(this, projectPath + "\\");

                // Only files directly inside Icons and Wallpaper are copied, overwriting
                // same-named pictures; their subfolders, such as the resolution folders, are not
                // copied.
                foreach (string iconFile in Directory.GetFiles(WorkingLocalData + DirNameCustomImages + "Icons"))
                {
                    File.Copy(iconFile, iconFile.Replace(DirNameCustomImages + "Icons", PlugInCustomImagesFileName), true);
                }
                foreach (string wallpaperFile in Directory.GetFiles(WorkingLocalData + DirNameCustomImages + "Wallpaper"))
                {
                    File.Copy(wallpaperFile, wallpaperFile.Replace(DirNameCustomImages + "Wallpaper", PlugInCustomImagesFileName), true);
                }

                InitKeyTouchConfigurator();
                updatePlugInControlsView();
                RefreshComboBox();
                PlugInContext.LoadGroupeAddressXmlFile();
                KeyTouchApplication.Log("Number of device : " + PlugInContext.CfgDeviceInfoPlugIn.Count);

                // Each tracked entry takes the group addresses of the context object with its
                // address and is flagged new; an entry with no match ends with an empty list.
                for (int k = 0; k < _PlugInObjectsList.Count; k++)
                {
                    _PlugInObjectsList[k].GroupAddress = new List<string>();
                    for (int i = 0; i < PlugInContext.CfgDeviceInfoPlugIn.Count; i++)
                    {
                        for (int j = 0; j < PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject.Length; j++)
                        {
                            if (_PlugInObjectsList[k].ObjectAddress == PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].KnxObjectAddress)
                            {
                                _PlugInObjectsList[k].GroupAddress = PlugInContext.CfgDeviceInfoPlugIn[i].KnxObject[j].GroupAddress;
                                _PlugInObjectsList[k].IsNewObject = true;
                            }
                        }
                    }
                }

                InitCustomImagesList();
                TimerWatcher.Stop();
                Watcher.InitFileWatcher(WorkingLocalData + DirNameSetupFiles);
                Watcher.FilesUpdated += new EventHandler(Watcher_FilesUpdated);
                MessageBox.Show(sup.GetTextFromLabel("RestoreConfigDone"));
            }
            catch (Exception ex)
            {
                KeyTouchApplication.Log(ex.Message);
                MessageBox.Show(sup.GetTextFromLabel("ErrorMess3"));
            }
        }//openProjectToolStripMenuItem_Click

        /// <summary>
        /// Writes the group address XML and zips the project into the chosen folder while
        /// KeyTouchApplication.Desktop is paused and the watcher is detached, so the files written
        /// here cause no reload; the finally block restores both.
        /// </summary>
        private void saveProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            if (folderDialog.ShowDialog() == DialogResult.Cancel) return;
            KeyTouchApplication.Desktop.Paused = true;
            try
            {
                Watcher.FilesUpdated -= new EventHandler(Watcher_FilesUpdated);
                if (!PlugInContext.CreateGroupeAddressXmlFile())
                {
                    MessageBox.Show(sup.GetTextFromLabel("ErrorMess11"));
                }
                else
                {
                    Compression.ZipFiles(this, folderDialog.SelectedPath + "\\", sup);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Watcher.FilesUpdated += new EventHandler(Watcher_FilesUpdated);
                KeyTouchApplication.Desktop.Paused = false;
            }
        }//saveProjectToolStripMenuItem_Click

        /// <summary>
        /// Copies the chosen PNG or JPEG files into the picture folder and lists each one: files of
        /// 1 MB or more are refused, undecodable ones show ErrorMess10, a name already present is
        /// skipped without a message, and the last picture added is selected and previewed.
        /// </summary>
        private void ajouterNouvelleImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openFileDialog1.Reset();
            openFileDialog1.Multiselect = true;
            openFileDialog1.Filter = "(*.PNG;*.JPG;*.JPEG)|*.PNG;*.JPG;*.JPEG";
            openFileDialog1.Title = sup.GetTextFromLabel("InfoTitle2");
            openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            if (openFileDialog1.ShowDialog() == DialogResult.Cancel) return;

            treeView2.ContextMenuStrip = null;
            string[] fileNames = openFileDialog1.FileNames;
            string[] safeFileNames = openFileDialog1.SafeFileNames;
            for (int i = 0; i < safeFileNames.Length; i++)
            {
                FileInfo fileInfo = new FileInfo(fileNames[i]);
                // 1048576 is 1024 x 1024 bytes.
                if (fileInfo.Length < 1048576L)	//picture size limited to 1 MB
                {
                    try
                    {
                        // Constructing a Bitmap throws ArgumentException for data that isn't an
                        // image, and that exception is caught below.
                        Bitmap testBitmap = new Bitmap(fileNames[i]);	//check picture format
                        testBitmap.Dispose();
                        if (!File.Exists(WorkingLocalData + PlugInCustomImagesFileName + safeFileNames[i]))
                        {
                            File.Copy(fileNames[i], WorkingLocalData + PlugInCustomImagesFileName + safeFileNames[i]);
                            Image copiedImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(WorkingLocalData + PlugInCustomImagesFileName + safeFileNames[i])));
                            copiedImage.Dispose();
                            if (treeView2.Nodes.Count == 0)
                            {
                                if (treeView2.Nodes != null)
                                {
                                    treeView2.ImageList = null;
                                    treeView2.Nodes.Clear();
                                }
                                treeView2.ImageList = new ImageList();
                            }
                            treeView2.Nodes.Add(safeFileNames[i]);
                            TreeNode addedNode = treeView2.Nodes[treeView2.Nodes.Count - 1];
                            if (addedNode != null)
                            {
                                treeView2.Focus();
                                treeView2.TopNode = treeView2.Nodes[treeView2.Nodes.Count - 1];
                                treeView2.SelectedNode = treeView2.Nodes[treeView2.Nodes.Count - 1];
                                Image selectedImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(WorkingLocalData + PlugInCustomImagesFileName + treeView2.SelectedNode.Text)));
                                pictureBox2.Image = ResizeBitmap(new Bitmap(selectedImage), pictureBox2.Width, pictureBox2.Height);
                                pictureBox3.Image = ResizeBitmap(new Bitmap(selectedImage), pictureBox3.Width, pictureBox3.Height);
                                selectedImage.Dispose();
                            }
                        }
                    }
                    catch (ArgumentException)
                    {
                        MessageBox.Show(sup.GetTextFromLabel("ErrorMess10"), sup.GetTextFromLabel("ErrorInfo4"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    catch (Exception)
                    {
                        // Any other failure deletes the copied file, so no half-added picture
                        // stays in the folder.
                        MessageBox.Show(sup.GetTextFromLabel("ErrorMess4"), sup.GetTextFromLabel("ErrorInfo4"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        try
                        {
                            File.Delete(WorkingLocalData + PlugInCustomImagesFileName + safeFileNames[i]);
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            if (File.Exists(WorkingLocalData + DirNameCustomImages + treeView2.SelectedNode.Text))
                            {
                                File.Delete(WorkingLocalData + DirNameCustomImages + treeView2.SelectedNode.Text);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    MessageBox.Show(sup.GetTextFromLabel("ErrorMess9"), sup.GetTextFromLabel("ErrorMess9Title"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }//ajouterNouvelleImageToolStripMenuItem_Click

        private void supprimerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deleteSelectedPicture();
            treeView2.ContextMenuStrip = null;
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SoftInfoForm.ShowDialog();
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            KeyTouchManager.DisableHook();
        }

        private void panel1_MouseClick(object sender, MouseEventArgs e)
        {
            KeyTouchManager.DisableHook();
        }
        #endregion

        #region file watcher
        /// <summary>
        /// Debounces file changes: the first event starts the one-second timer, and later events
        /// are absorbed while it runs, so a burst of writes leads to one reload.
        /// </summary>
        private void Watcher_FilesUpdated(object sender, EventArgs e)
        {
            if (!TimerWatcher.Enabled)
            {
                TimerWatcher.Elapsed += new System.Timers.ElapsedEventHandler(TimerWatcher_Elapsed);
                TimerWatcher.Interval = 1000d;
                TimerWatcher.Start();
            }
        }//Watcher_FilesUpdated

        /// <summary>
        /// Runs on a timer thread; during startup the tick is ignored and, because the timer is
        /// still running, the next tick tries again. Otherwise the timer stops and the view
        /// reloads.
        /// </summary>
        private void TimerWatcher_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (TimerWatcher.Enabled && !StartOfPlugInContextApplication)
            {
                TimerWatcher.Stop();
                updatePlugInControlsView();
            }
        }//TimerWatcher_Elapsed
        #endregion

        #region tools
        /// <summary>
        /// Runs a command through cmd.exe /C without a window and waits up to Timeout milliseconds;
        /// on timeout the process is killed and false is returned, otherwise the result is whether
        /// the exit code is 0.
        /// </summary>
        public static bool ExecuteCommand(string Command, int Timeout)
        {
            System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo("cmd.exe", "/C " + Command);
            processInfo.CreateNoWindow = true;
            processInfo.UseShellExecute = false;
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(processInfo);
            if (!process.WaitForExit(Timeout))
            {
                process.Kill();
                process.Close();
                return false;
            }
            int exitCode = process.ExitCode;
            process.Close();
            return exitCode == 0;
        }//ExecuteCommand

        /// <summary>
        /// Returns false when dir doesn't exist or listing it throws, and true otherwise; a file
        /// that can't be deleted is skipped without stopping the pass.
        /// </summary>
        public bool RecursiveDelete(string dir, double step)
        {
            bool result = false;
            try
            {
                if (!Directory.Exists(dir))
                {
                    result = false;
                }
                else
                {
                    string[] subDirectories = Directory.GetDirectories(dir);
                    for (int i = 0; i < subDirectories.Length; i++)
                    {
                        string[] subDirectoryFiles = Directory.GetFiles(subDirectories[i]);
                        string[] directoryFiles = Directory.GetFiles(dir);
                        foreach (string file in directoryFiles)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch
                            {
                            }
                        }
                        foreach (string file in subDirectoryFiles)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        foreach (string subDirectory in subDirectories)
                        {
                            RecursiveDelete(subDirectory, step);
                        }
                    }
                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }//RecursiveDelete

        /// <summary>
        /// Resizes with the mode chosen by the radio buttons, plain for radioButton3 and
        /// scale-keeping for radioButton4; with neither checked, radioButton3 is selected and the
        /// plain resize is used.
        /// </summary>
        private Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight)
        {
            if (radioButton3.Checked)
            {
                return ResourceManager.ResizeBitmap(b, nWidth, nHeight);
            }
            else if (radioButton4.Checked)
            {
                return ResourceManager.ResizeBitmapWithScale(b, nWidth, nHeight);
            }
            else
            {
                radioButton3.Select();
                return ResourceManager.ResizeBitmap(b, nWidth, nHeight);
            }
        }//ResizeBitmap

        /// <summary>
        /// Returns true unless the user answers No.
        /// </summary>
        private bool AskConfirmQuitAppli()
        {
            if (MessageBox.Show(sup.GetTextFromLabel("InfoMess4"), sup.GetTextFromLabel("InfoTitle4"), MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return false;
            }
            else return true;
        }//AskConfirmQuitAppli

        /// <summary>
        /// Builds a fourteen-digit name from local time: a four-digit year, then two digits each
        /// for month, day, hour, minute and second.
        /// </summary>
        private void GenerateUniqueName(out string sUName)
        {
            DateTime now = DateTime.Now;
            sUName = string.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }//GenerateUniqueName

        /// <summary>
        /// Copies Src into Dst recursively, overwriting files, creating folders and adding step to
        /// the progress for each entry; the first exception ends the copy without a message,
        /// leaving what was copied so far.
        /// </summary>
        public static void backupDirectory(string Src, string Dst, double step)
        {
            try
            {
                // Dst gets a trailing separator so that entry names append to it directly.
                if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
                    Dst = Dst + Path.DirectorySeparatorChar;
                if (!Directory.Exists(Dst))
                    Directory.CreateDirectory(Dst);
                string[] entries = Directory.GetFileSystemEntries(Src);
                // For example, a.txt and a folder img holding b.png give Dst\a.txt and
                // Dst\img\b.png and add step three times.
                foreach (string entry in entries)
                {
                    DataBaseObjects.ProgressionPercent += step;
                    if (Directory.Exists(entry))
                        backupDirectory(entry, Dst + Path.GetFileName(entry), step);
                    else
                        File.Copy(entry, Dst + Path.GetFileName(entry), true);
                }
            }
            catch
            {
            }
        }//backupDirectory

        /// <summary>
        /// Counts files and folders below path recursively, where a folder and its contents each
        /// count; two files and a folder holding three files give 6. An unreadable folder adds
        /// nothing.
        /// </summary>
        private int CountElement(string path)
        {
            int count = 0;
            try
            {
                string[] entries = Directory.GetFileSystemEntries(path);
                foreach (string entry in entries)
                {
                    count++;
                    if (Directory.Exists(entry))
                        count += CountElement(entry);
                }
            }
            catch (Exception)
            {
            }
            return count;
        }//CountElement

        /// <summary>
        /// Copies both picture folders under Path, spreading 85 progress points over all their
        /// entries; 17 entries add 5 each.
        /// </summary>
        private void SavePictures(string Path)
        {
            Directory.CreateDirectory(Path);
            int elementCount = CountElement(WorkingLocalData + "PlugInCustomImages") + CountElement(WorkingLocalData + "CustomImages");
            double step = elementCount == 0 ? 0d : 85d / elementCount;
            backupDirectory(WorkingLocalData + "PlugInCustomImages", Path + "PlugInCustomImages", step);
            backupDirectory(WorkingLocalData + "CustomImages", Path + "CustomImages", step);
        }//SavePictures
        #endregion

        #region closing
        /// <summary>
        /// Saves everything when the form closes. It detaches the watcher, makes sure the device
        /// has a unique name, clears the backup folder of that name, encodes the configuration into
        /// device memory and writes changed objects. It then shuts down the emulation and the
        /// connection, copies the working folder into the backup and clears it, all behind the
        /// progress window.
        /// </summary>
        private void MainForm_Closing()
        {
            Watcher.FilesUpdated -= new EventHandler(Watcher_FilesUpdated);
            Watcher.Dispose();
            TimerWatcher.Elapsed -= new System.Timers.ElapsedEventHandler(TimerWatcher_Elapsed);
            TimerWatcher.Dispose();
            if (!HasBeenSaved)
            {
                setupNewProgressBar();
                string sUniqueName = "";
                bool searchUniqueNameResult = dbo.GetUniqueName(out sUniqueName);
                // Fourteen zeros, an empty name or a failed read count as no name; a fresh name is
                // then generated and written to the device, so the next load finds this backup.
                bool uniqueNameIsValid = searchUniqueNameResult && sUniqueName.CompareTo("00000000000000") != 0 && sUniqueName.CompareTo("") != 0;
                if (!uniqueNameIsValid)
                {
                    GenerateUniqueName(out sUniqueName);
                    dbo.SetUniqueName(sUniqueName);
                }

                string backupPath = ApplicationDataPath + @"\" + sUniqueName + @"\";
                double elementCount = CountElement(backupPath);
                int deleteCount = Convert.ToInt32(elementCount);
                // Progress per deleted entry, or -1 for an empty folder, where the ramp below
                // doesn't run.
                double deleteStep = elementCount == 0d ? -1d : DataBaseObjects.OldBackupDeletedPercent / elementCount;
                RecursiveDelete(backupPath, deleteStep);
                for (int i = 0; i < deleteCount; i++)
                {
                    DataBaseObjects.ProgressionPercent += deleteStep;
                    System.Threading.Thread.Sleep(100);
                }

                Watcher.FilesUpdated -= new EventHandler(Watcher_FilesUpdated);
                TimerWatcher.Stop();
                try
                {
                    if (KeyTouchApplication.UserSettings != null)
                    {
                        // The binary is produced first and then read back as text for the device;
                        // an empty result shows ErrorMess7, and nothing is written.
                        if (KeyTouchApplication.UserSettings.ToBinary())
                        {
                            string binCfgFileDatas = PlugInContext.ReadBinCfgFileFromConfigurator();
                            DataBaseObjects.ProgressionPercent = DataBaseObjects.BinConfigReadPercent;
                            if (binCfgFileDatas != "")
                            {
                                VdEnvironementSaving(binCfgFileDatas);
                                DataBaseObjects.ProgressionPercent = DataBaseObjects.MemoryDataWrittenPercent;
                                VdObjectsInfoWriting();
                                DataBaseObjects.ProgressionPercent = DataBaseObjects.ObjectsInfoWrittenPercent;
                            }
                            else
                            {
                                MessageBox.Show(sup.GetTextFromLabel("ErrorMess7"));
                            }
                        }
                        else
                        {
                            // A failed encode is reported only when the settings contain devices.
                            if (KeyTouchApplication.UserSettings.Devices.Count != 0)
                            {
                                MessageBox.Show(sup.GetTextFromLabel("ErrorMess8"));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Stops the emulation, closes the bus connection and disposes the controls before
                // the working folder is backed up.
                LocalDispose();

                int workingElementCount = CountElement(WorkingLocalData);
                // An empty working folder gives a step of 0 rather than dividing by zero.
                double step = workingElementCount == 0 ? workingElementCount : (DataBaseObjects.WorkingDataBackedUpPercent - DataBaseObjects.ObjectsInfoWrittenPercent) / workingElementCount;
                backupDirectory(WorkingLocalData, backupPath, step);
                step = workingElementCount == 0 ? workingElementCount : (DataBaseObjects.ClosingDonePercent - DataBaseObjects.WorkingDataBackedUpPercent) / workingElementCount;
                // The working folder is cleared only after it has been copied into the backup
                // folder.
                RecursiveDelete(ApplicationDataPath + WorkingLocalDataDriectoryName, step);
                for (int i = 0; i < workingElementCount; i++)
                {
                    DataBaseObjects.ProgressionPercent = DataBaseObjects.WorkingDataBackedUpPercent + (DataBaseObjects.ClosingDonePercent - DataBaseObjects.WorkingDataBackedUpPercent) * i / workingElementCount;
                    System.Threading.Thread.Sleep(50);
                }
                DataBaseObjects.ProgressionPercent = DataBaseObjects.ClosingDonePercent;
                System.Threading.Thread.Sleep(WATECHER_BOUNCED_TEMPO);
                endProgressBar();
            }
        }//MainForm_Closing

        /// <summary>
        /// Runs the save sequence on every close request; the close itself is never cancelled.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            MainForm_Closing();
        }

        /// <summary>
        /// Releases the emulation, the loading widget, the timer, the watcher, the status icons,
        /// the text table and the bus connection, then disposes the main controls and the form and
        /// asks the form to close.
        /// </summary>
        private void LocalDispose()
        {
            KeyTouchManager.StopKeyTouchEmulation();
            if (LoadingWdt != null)
            {
                LoadingWdt.Dispose();
            }
            TimerWatcher.Stop();
            Watcher.FilesUpdated -= new EventHandler(Watcher_FilesUpdated);
            Watcher.Dispose();
            if (statusImages != null)
            {
                statusImages.Dispose();
            }
            statusImages = null;
            sup = null;
            LoadingWdt = null;
            try
            {
                // A failure to close the connection is ignored, so disposal carries on.
                dbo.CloseEIBConnection();
            }
            catch
            {
            }
            dbo = null;
            listView1.Dispose();
            treeView1.Dispose();
            treeView2.Dispose();
            pictureBox1.Dispose();
            pictureBox2.Dispose();
            pictureBox3.Dispose();
            base.Dispose();
            Close();
        }//LocalDispose
        #endregion

		/// <summary>
		/// Container for designer components such as the context menus, disposed together with the
		/// form.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Standard designer disposal: the components container is disposed only when disposing is
		/// true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer-generated layout that creates and places the controls and wires their events;
		/// the bus upload and download buttons start hidden and disabled, and the resize radio
		/// buttons start hidden.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.openProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSplitButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.BpImportEib = new System.Windows.Forms.Button();
            this.BpExportEib = new System.Windows.Forms.Button();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.listView1 = new System.Windows.Forms.ListView();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.treeView2 = new System.Windows.Forms.TreeView();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.supprimerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip3 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ajouterNouvelleImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.toolStrip1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.contextMenuStrip3.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSplitButton1,
            this.toolStripSeparator1,
            this.toolStripSplitButton2});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1003, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripSplitButton1
            // 
            this.toolStripSplitButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripSplitButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openProjectToolStripMenuItem,
            this.saveProjectToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.toolStripSplitButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton1.Image")));
            this.toolStripSplitButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton1.Name = "toolStripSplitButton1";
            this.toolStripSplitButton1.Size = new System.Drawing.Size(43, 22);
            this.toolStripSplitButton1.Text = "Files";
            // 
            // openProjectToolStripMenuItem
            // 
            this.openProjectToolStripMenuItem.Name = "openProjectToolStripMenuItem";
            this.openProjectToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.openProjectToolStripMenuItem.Text = "Open project";
            this.openProjectToolStripMenuItem.Click += new System.EventHandler(this.openProjectToolStripMenuItem_Click);
            // 
            // saveProjectToolStripMenuItem
            // 
            this.saveProjectToolStripMenuItem.Name = "saveProjectToolStripMenuItem";
            this.saveProjectToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.saveProjectToolStripMenuItem.Text = "Save project";
            this.saveProjectToolStripMenuItem.Click += new System.EventHandler(this.saveProjectToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSplitButton2
            // 
            this.toolStripSplitButton2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSplitButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripSplitButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.toolStripSplitButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton2.Image")));
            this.toolStripSplitButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton2.Name = "toolStripSplitButton2";
            this.toolStripSplitButton2.Size = new System.Drawing.Size(25, 22);
            this.toolStripSplitButton2.Text = "?";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(248, 444);
            this.treeView1.TabIndex = 3;
            this.treeView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseUp_1);
            this.treeView1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView1_KeyUp);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.panel1);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(743, 418);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.splitContainer4);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(737, 412);
            this.panel1.TabIndex = 4;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox1.Location = new System.Drawing.Point(16, 76);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(480, 272);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBox2);
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Location = new System.Drawing.Point(16, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(261, 55);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // comboBox2
            // 
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Location = new System.Drawing.Point(133, 19);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(121, 21);
            this.comboBox2.TabIndex = 1;
            this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(6, 19);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(121, 21);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // splitContainer4
            // 
            this.splitContainer4.Location = new System.Drawing.Point(295, 11);
            this.splitContainer4.Name = "splitContainer4";
            // 
            // splitContainer4.Panel1
            // 
            this.splitContainer4.Panel1.Controls.Add(this.BpImportEib);
            // 
            // splitContainer4.Panel2
            // 
            this.splitContainer4.Panel2.Controls.Add(this.BpExportEib);
            this.splitContainer4.Size = new System.Drawing.Size(201, 32);
            this.splitContainer4.SplitterDistance = 98;
            this.splitContainer4.TabIndex = 0;
            // 
            // BpImportEib
            // 
            this.BpImportEib.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BpImportEib.Enabled = false;
            this.BpImportEib.Location = new System.Drawing.Point(0, 0);
            this.BpImportEib.Name = "BpImportEib";
            this.BpImportEib.Size = new System.Drawing.Size(98, 32);
            this.BpImportEib.TabIndex = 0;
            this.BpImportEib.Text = "UPLOAD";
            this.BpImportEib.UseVisualStyleBackColor = true;
            this.BpImportEib.Visible = false;
            this.BpImportEib.Click += new System.EventHandler(this.BpImportEib_Click);
            // 
            // BpExportEib
            // 
            this.BpExportEib.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BpExportEib.Enabled = false;
            this.BpExportEib.Location = new System.Drawing.Point(0, 0);
            this.BpExportEib.Name = "BpExportEib";
            this.BpExportEib.Size = new System.Drawing.Size(99, 32);
            this.BpExportEib.TabIndex = 1;
            this.BpExportEib.Text = "DOWNLOAD";
            this.BpExportEib.UseVisualStyleBackColor = true;
            this.BpExportEib.Visible = false;
            this.BpExportEib.Click += new System.EventHandler(this.BpExportEib_Click);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.listView1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(743, 418);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Location = new System.Drawing.Point(3, 3);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(737, 412);
            this.listView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(751, 444);
            this.tabControl1.TabIndex = 2;
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.panel2);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(743, 418);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.button1);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.treeView2);
            this.panel2.Controls.Add(this.groupBox2);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.pictureBox3);
            this.panel2.Controls.Add(this.pictureBox2);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(737, 412);
            this.panel2.TabIndex = 9;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(234, 11);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(175, 23);
            this.button1.TabIndex = 9;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(233, 117);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Image View";
            // 
            // treeView2
            // 
            this.treeView2.Location = new System.Drawing.Point(3, 0);
            this.treeView2.Name = "treeView2";
            this.treeView2.Size = new System.Drawing.Size(219, 407);
            this.treeView2.TabIndex = 0;
            this.treeView2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView2_MouseDown_1);
            this.treeView2.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView2_KeyUp);
            this.treeView2.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView2_NodeMouseClick);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radioButton4);
            this.groupBox2.Controls.Add(this.radioButton3);
            this.groupBox2.Location = new System.Drawing.Point(406, 53);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(233, 55);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "groupBox2";
            this.groupBox2.Visible = false;
            // 
            // radioButton4
            // 
            this.radioButton4.AutoSize = true;
            this.radioButton4.Location = new System.Drawing.Point(129, 32);
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.Size = new System.Drawing.Size(85, 17);
            this.radioButton4.TabIndex = 1;
            this.radioButton4.TabStop = true;
            this.radioButton4.Text = "radioButton4";
            this.radioButton4.UseVisualStyleBackColor = true;
            this.radioButton4.Visible = false;
            this.radioButton4.KeyUp += new System.Windows.Forms.KeyEventHandler(this.radioButton4_KeyUp);
            this.radioButton4.MouseUp += new System.Windows.Forms.MouseEventHandler(this.radioButton4_MouseUp);
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(6, 32);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(85, 17);
            this.radioButton3.TabIndex = 0;
            this.radioButton3.TabStop = true;
            this.radioButton3.Text = "radioButton3";
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.Visible = false;
            this.radioButton3.KeyUp += new System.Windows.Forms.KeyEventHandler(this.radioButton3_KeyUp);
            this.radioButton3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.radioButton3_MouseUp);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(233, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Icone View";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Location = new System.Drawing.Point(234, 134);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(480, 272);
            this.pictureBox3.TabIndex = 5;
            this.pictureBox3.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Location = new System.Drawing.Point(236, 53);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(55, 55);
            this.pictureBox2.TabIndex = 4;
            this.pictureBox2.TabStop = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Size = new System.Drawing.Size(1003, 444);
            this.splitContainer1.SplitterDistance = 248;
            this.splitContainer1.TabIndex = 4;
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.supprimerToolStripMenuItem});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.Size = new System.Drawing.Size(108, 26);
            // 
            // supprimerToolStripMenuItem
            // 
            this.supprimerToolStripMenuItem.Name = "supprimerToolStripMenuItem";
            this.supprimerToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.supprimerToolStripMenuItem.Text = "Delete";
            this.supprimerToolStripMenuItem.Click += new System.EventHandler(this.supprimerToolStripMenuItem_Click);
            // 
            // contextMenuStrip3
            // 
            this.contextMenuStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ajouterNouvelleImageToolStripMenuItem});
            this.contextMenuStrip3.Name = "contextMenuStrip3";
            this.contextMenuStrip3.Size = new System.Drawing.Size(137, 26);
            // 
            // ajouterNouvelleImageToolStripMenuItem
            // 
            this.ajouterNouvelleImageToolStripMenuItem.Name = "ajouterNouvelleImageToolStripMenuItem";
            this.ajouterNouvelleImageToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.ajouterNouvelleImageToolStripMenuItem.Text = "Add Picture";
            this.ajouterNouvelleImageToolStripMenuItem.Click += new System.EventHandler(this.ajouterNouvelleImageToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1003, 469);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel2.ResumeLayout(false);
            this.splitContainer4.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.contextMenuStrip3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region used objects
		private ToolStrip toolStrip1;
		private TreeView treeView1;
        private ToolStripSeparator toolStripSeparator1;
		private ToolStripDropDownButton toolStripSplitButton2;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private TabPage tabPage1;
		private TabPage tabPage2;
        private TabControl tabControl1;
        /// <summary>
        /// Bus and device database access, created in Loadconfiguration and nulled in LocalDispose;
        /// every device read or write in this class goes through it.
        /// </summary>
        private DataBaseObjects dbo;
		private ListView listView1;
        private ToolStripDropDownButton toolStripSplitButton1;
		private ToolStripMenuItem openProjectToolStripMenuItem;
		private ToolStripMenuItem saveProjectToolStripMenuItem;
		private ToolStripMenuItem exitToolStripMenuItem;
		private SplitContainer splitContainer1;
        private SplitContainer splitContainer4;
		/// <summary>
		/// Non-null only while LoadingForm is showing its widget.
		/// </summary>
		LoadingWidget LoadingWdt;
        /// <summary>
        /// Device passed to StartForThisDevice and handed to the TheDevice singleton in
        /// Loadconfiguration.
        /// </summary>
        EIBA.Interop.EtecDOM.IDevice theDevice;

        private Boolean updateUsb;
        #endregion

        #region used panels
        private TabPage tabPage3;
		private Panel panel1;
		private PictureBox pictureBox1;
		private GroupBox groupBox1;
        private Button BpImportEib;
        private Button BpExportEib;
        private Label label2;
        private Label label1;
        private PictureBox pictureBox3;
        private PictureBox pictureBox2;
        private ComboBox comboBox2;
        private ComboBox comboBox1;
        private Button button1;
        private OpenFileDialog openFileDialog1;
        private GroupBox groupBox2;
        private RadioButton radioButton4;
        private RadioButton radioButton3;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem supprimerToolStripMenuItem;
        private TreeView treeView2;
        private Panel panel2;
        private ContextMenuStrip contextMenuStrip3;
        private ToolStripMenuItem ajouterNouvelleImageToolStripMenuItem;
		#endregion
	}
}

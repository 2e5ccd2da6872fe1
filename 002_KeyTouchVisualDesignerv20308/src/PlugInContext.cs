/*
 * Builds and keeps the plug-in's view of a KeyTouch panel configuration in static state. Panel
 * settings are copied from KeyTouchApplication.UserSettings, and a list of DeviceContext entries
 * is built by joining each user-settings device with the transcoder's configuration entries on
 * GraphDeviceId. UploadXmlFilesContext must run before LoadGroupeAddressXmlFile and
 * CreateGroupeAddressXmlFile, because both walk _cfgDeviceInfoPlugIn. The first fills each KNX
 * object's group addresses from the configuration file, and the second writes them back. Other
 * methods save orientation and resolution as master-configuration keys, and move the binary
 * configuration between string segments, a file and a fixed-size byte buffer.
 */
using System;
using System.Collections.Generic;
using Braroren.KeyTouch;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.InteropServices;
using KnxLinking;
using KeyTouch;
using System.Windows.Forms;

namespace KeyTouchPlugInETS
{
    public static class PlugInContext
    {
        /// <summary>
        /// Local language.
        /// </summary>
        private static String _language;

        /// <summary>
        /// Wallpaper name.
        /// </summary>
        private static String _background;

        /// <summary>
        /// Temperature.
        /// </summary>
        private static Int32 _temperature;

        /// <summary>
        /// Temperature unit.
        /// </summary>
        private static TempUnit _temperatureunit;

        /// <summary>
        /// Screen saver timer in mn.
        /// </summary>
        private static Int32 _screensavertimer;

        /// <summary>
        /// Screen saver unlock after timer in mn (if is used + use of _screensavertimer)
        /// </summary>
        private static Int32 _screensaverouttimer;

        /// <summary>
        /// Status of the trivial command.
        /// True - enabled, False - disabled.
        /// </summary>
        private static Boolean _trivialcommand;

        /// <summary>
        /// Unique ID of the trivial command page.
        /// </summary>
        private static Int32 _trivialcommandid;

        /// <summary>
        /// Panel display mode.
        /// </summary>
        public static ApplicationOrientation currentOrientation;

        /// <summary>
        /// Panel resolution mode.
        /// </summary>
        public static ApplicationResolution _currentResolution;

        /// <summary>
        /// Array of device descriptors from Master configuration file.
        /// </summary>
        private static List<Device> _devices;

        /// <summary>
        /// Maximum number of devices per page.
        /// </summary>
        private static Int32 _devicesPerPage;

        /// <summary>
        /// Array of pages from Master configuration file.
        /// </summary>
        private static List<Page> _pages;



        //--------------------- for configuration upload 26/07/2012 - Begin ---------------------
        /// <summary>
        /// Global variable name that represents the version of the file UserSettings.xml.
        /// </summary>
        public static String _userSettingsFileVersion;

        /// <summary>
        /// Getter/Setter for the entire list of the KNX objects against KeyTouch devices of the master configuration file
        /// </summary>
        public static List<Device> Devices
        {
            get { return _devices; }
            set
            {
                // The comparison is by reference, so assigning the list already held changes
                // nothing; null is accepted and stored.
                if (value != _devices)
                {
                    _devices = value;
                }
            }
        }



        /// <summary>
        /// Getter/Setter for the entire list of the pages of the master configuration file
        /// </summary>
        public static List<Page> Pages
        {
            get { return _pages; }
            set
            {
                // Same reference test as Devices: only a different list object replaces the stored
                // one.
                if (value != _pages)
                {
                    _pages = value;
                }
            }
        }

        //--------------------- for configuration upload 26/07/2012 - End ---------------------




        /// <summary>
        /// Conatains at least the data from the xml Configuration File (CFG_DEVINFO)
        /// </summary>
        private static List<FilesManager.ConfigFileContext> _cfgDeviceInfo;

        /// <summary>
        /// Getter/Setter for the list of the ConfigFileContext of the configuration file name
        /// </summary>
        public static List<FilesManager.ConfigFileContext> CfgDeviceInfo
        {
            get { return _cfgDeviceInfo; }
            set { _cfgDeviceInfo = value; }
        }

        /// <summary>
        /// Contains the full informations about the context of a knx device for this the plug in. It is a superset of the ConfigFileContext
        /// </summary>
        private static List<DeviceContext> _cfgDeviceInfoPlugIn;

        /// <summary>
        /// Getter/Setter for the list of the DeviceContext
        /// </summary>
        public static List<DeviceContext> CfgDeviceInfoPlugIn
        {
            get { return _cfgDeviceInfoPlugIn; }
            set { _cfgDeviceInfoPlugIn = value; }
        }

        /// <summary>
        /// Enter global variables specific to this Plug In in the application
        /// </summary>
        internal static bool UploadXmlFilesContext(String par_WorkingLocalDataSetupFiles)
        {
            // A new list is created on every call, so contexts from a previous upload never mix
            // with the new ones, even when this method later returns false.
            CfgDeviceInfoPlugIn = new List<DeviceContext>();  // equals to null each call of this method, to void the previous data

            DeviceContext context = new DeviceContext();
            // _devices is reset to an empty list here and is not refilled in this method, so
            // Devices returns an empty list after an upload.
            _devices = new List<Device>();

            // Copies the panel settings into the static fields first, so they are refreshed even
            // if the KNX file loading below throws and the method returns false.
            LoadMasterConfigurationInPlugIn();

            try
            {
                // Any exception here or in the loops outside the inner try blocks reaches the
                // outer catch, which returns false and leaves _cfgDeviceInfoPlugIn holding only
                // the contexts added so far.
                TranscoderKNX.theUniqueInstance.CfgFiles.LoadXmlFileContext();  // Loads the xml cfg files and rebuild the knx network configuration

                // Both branches build contexts the same way. When the counts differ, the else
                // branch also drops devices whose GraphDeviceId has already been added; when they
                // match, every device is added as is.
                if (TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Count == KeyTouchApplication.UserSettings.Devices.Count) // test if the token is still in the KNX Config.
                {
                    for (int i = 0; i < KeyTouchApplication.UserSettings.Devices.Count; i++)
                    {
                        // KnxObject starts as an empty array, so a device with no matching
                        // configuration entry still has a non-null array with Length 0 for the
                        // group-address loops to walk.
                        context = new DeviceContext { KnxObject = new KnxObjectType[0] };
                        // The catch swallows errors from a missing descriptor. Fields assigned
                        // before the failure keep their values and the rest stay at their
                        // defaults, yet the context is still added.
                        try
                        { 
                                context.DeviceCategory = KeyTouchApplication.UserSettings.Devices[i].Descriptor.CategoryName;
                                context.DeviceType = KeyTouchApplication.UserSettings.Devices[i].Descriptor.TypeName;
                                context.DeviceName = KeyTouchApplication.UserSettings.Devices[i].Name;
                                context.GraphDeviceId = KeyTouchApplication.UserSettings.Devices[i].DeviceId;
                                context.ParametersValues = KeyTouchApplication.UserSettings.Devices[i].ParametersValues;
                                context.DeviceImage = KeyTouchApplication.UserSettings.Devices[i].Image;
                                context.WakeUpFlg = KeyTouchApplication.UserSettings.Devices[i].WakeUp;


                        }
                            catch (Exception)
                            {
                        }

                            // Matching is by GraphDeviceId. If several configuration entries share
                            // the id, each match rebuilds KnxObject, so the last one wins.
                            for (int j = 0; j < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Count; j++)
                            {
                                if (TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[j].GraphDeviceId == KeyTouchApplication.UserSettings.Devices[i].DeviceId)
                                {
                                    try
                                    {
                                        context.KnxParameters = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[j].ParamValue;
                                        // The object array is sized to the entry's address count,
                                        // and each slot is filled at the same index k below.
                                        context.KnxObject = new KnxObjectType[TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[j].ObjectAddress.Length];
                                    }
                                    catch (Exception)
                                    {
                                    }
                        
                                    // k is both the index into ObjectAddress and the object index
                                    // passed to the library lookups, so the library must list the
                                    // objects in the same order as the configuration entry.
                                    for (int k = 0; k < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[j].ObjectAddress.Length; k++)
                                    {
                                        try
                                        {
                                            context.KnxObject[k].KnxObjectAddress = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[j].ObjectAddress[k];
                                            // DPTypeName must be set before the direction lookup
                                            // on the next line, which takes it as an argument. If
                                            // any lookup throws, the remaining fields of that
                                            // object stay at their defaults.
                                            context.KnxObject[k].DPTypeName = TranscoderKNX.theUniqueInstance.ReadLibrary.GetInKnxObjectSizeLibrary(KeyTouchApplication.UserSettings.Devices[i].Descriptor.CategoryName, KeyTouchApplication.UserSettings.Devices[i].Descriptor.TypeName, k);
                                            context.KnxObject[k].ObjectName = TranscoderKNX.theUniqueInstance.ReadLibrary.GetNameInLibrary(KeyTouchApplication.UserSettings.Devices[i].Descriptor.CategoryName, KeyTouchApplication.UserSettings.Devices[i].Descriptor.TypeName, k);
                                            context.KnxObject[k].DPdirection = TranscoderKNX.theUniqueInstance.ReadLibrary.GetObjectDirection(KeyTouchApplication.UserSettings.Devices[i].Descriptor.CategoryName, KeyTouchApplication.UserSettings.Devices[i].Descriptor.TypeName, k, context.KnxObject[k].DPTypeName);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                }
                            }
                            // DeviceContext is a struct, so a copy is added. The KnxObject array
                            // inside it is still shared with that copy.
                            _cfgDeviceInfoPlugIn.Add(context);
                    }
                }
                else // if the token is cleared in the plug in save the lost KNX configuration
                {

                    // Records the ids already added, so only the first device with a given
                    // GraphDeviceId is kept. For example, devices with ids 3, 5, 3 produce
                    // contexts for 3 and 5 only.
                    List<int> addedDeviceIds = new List<int>();

                    for (int i = 0; i < KeyTouchApplication.UserSettings.Devices.Count; i++)
                    {
                         context = new DeviceContext { KnxObject = new KnxObjectType[0] };
                         try
                         {
                                context.DeviceCategory = KeyTouchApplication.UserSettings.Devices[i].Descriptor.CategoryName;
                                context.DeviceType = KeyTouchApplication.UserSettings.Devices[i].Descriptor.TypeName;
                                context.DeviceName = KeyTouchApplication.UserSettings.Devices[i].Name;
                                context.GraphDeviceId = KeyTouchApplication.UserSettings.Devices[i].DeviceId;
                                context.ParametersValues = KeyTouchApplication.UserSettings.Devices[i].ParametersValues;
                                context.DeviceImage = KeyTouchApplication.UserSettings.Devices[i].Image;
                                context.WakeUpFlg = KeyTouchApplication.UserSettings.Devices[i].WakeUp;
                        }
                        
                        catch (Exception)
                        {
                        }


                        for (int j = 0; j < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Count; j++)
                        {
                            if (TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[j].GraphDeviceId == KeyTouchApplication.UserSettings.Devices[i].DeviceId)
                            {
                                try
                                {
                                    context.KnxParameters = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[j].ParamValue;
                                    context.KnxObject = new KnxObjectType[TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[j].ObjectAddress.Length];
                                }
                                catch (Exception)
                                {
                                }

                                for (int k = 0; k < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[j].ObjectAddress.Length; k++)
                                {
                                    try
                                    {
                                     context.KnxObject[k].KnxObjectAddress = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[j].ObjectAddress[k];
                                     context.KnxObject[k].DPTypeName = TranscoderKNX.theUniqueInstance.ReadLibrary.GetInKnxObjectSizeLibrary(KeyTouchApplication.UserSettings.Devices[i].Descriptor.CategoryName, KeyTouchApplication.UserSettings.Devices[i].Descriptor.TypeName, k);
                                     context.KnxObject[k].ObjectName = TranscoderKNX.theUniqueInstance.ReadLibrary.GetNameInLibrary(KeyTouchApplication.UserSettings.Devices[i].Descriptor.CategoryName, KeyTouchApplication.UserSettings.Devices[i].Descriptor.TypeName, k);
                                     context.KnxObject[k].DPdirection = TranscoderKNX.theUniqueInstance.ReadLibrary.GetObjectDirection(KeyTouchApplication.UserSettings.Devices[i].Descriptor.CategoryName, KeyTouchApplication.UserSettings.Devices[i].Descriptor.TypeName, k, context.KnxObject[k].DPTypeName);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                            }
                        }

                        // On the first device the id list is empty and the context is always
                        // added. After that, a context is added only if its id is not yet present.
                        if(addedDeviceIds.Count!=0)
                        {
                            if (!addedDeviceIds.Contains(context.GraphDeviceId))
                            {
                                addedDeviceIds.Add(context.GraphDeviceId);
                                _cfgDeviceInfoPlugIn.Add(context);
                            }

                        }
                        else
                        {
                            addedDeviceIds.Add(context.GraphDeviceId);
                            _cfgDeviceInfoPlugIn.Add(context);

                        }
                    }
                }
                // True means the files were loaded and every context was built, even if some
                // fields were left at their defaults by the swallowed inner errors.
                return true;
            }
            catch (Exception)
            {
                return false;


            }

        }

        /// <summary>
        /// Load all the master configuration XML file 
        /// </summary>
        internal static void LoadMasterConfigurationInPlugIn()
        {
            // Of these fields, only _userSettingsFileVersion, currentOrientation and
            // _currentResolution are visible outside the class.
            _userSettingsFileVersion = KeyTouchApplication.UserSettings.UserSettingsFileVersion;
            _background = KeyTouchApplication.UserSettings.Background;
            currentOrientation = KeyTouchApplication.UserSettings.CurrentOrientation;
            _currentResolution = KeyTouchApplication.UserSettings.CurrentResolution;
            _devicesPerPage = KeyTouchApplication.UserSettings.DevicesPerPage;
            _language = KeyTouchApplication.UserSettings.Language;
            _screensaverouttimer = KeyTouchApplication.UserSettings.ScreenSaverOutTimer;
            _screensavertimer = KeyTouchApplication.UserSettings.ScreenSaverTimerDisplayOff;
            _temperature = KeyTouchApplication.UserSettings.Temperature;
            _temperatureunit = KeyTouchApplication.UserSettings.TemperatureUnit;
            _trivialcommand = KeyTouchApplication.UserSettings.TrivialCommand;
            _trivialcommandid = KeyTouchApplication.UserSettings.TrivialCommandId;

        }
        /// <summary>
        /// Needs _cfgDeviceInfoPlugIn to be filled by UploadXmlFilesContext first, or the first
        /// loop throws on a null list.
        /// </summary>
        internal static void LoadGroupeAddressXmlFile()
        {
            KeyTouchApplication.Log("Load group adress from xml file");

            int i, l;
            // Every object first gets an empty list, so objects with no record in the file end
            // with an empty GroupAddress rather than null.
            for (i = 0; i < _cfgDeviceInfoPlugIn.Count; i++)
            {
                for (l = 0; l < _cfgDeviceInfoPlugIn[i].KnxObject.Length; l++)
                {
                    _cfgDeviceInfoPlugIn[i].KnxObject[l].GroupAddress = new List<string>();
                }
            }

            
            // Any records left over from an earlier load are not used when this returns false; the
            // objects keep the empty lists set above.
            if (TranscoderKNX.theUniqueInstance.CfgFiles.LoadXmlFileKnxObjectGroupeAddress())
            {

                KeyTouchApplication.Log("Number of group adress : " + TranscoderKNX.theUniqueInstance.CfgFiles.m_KnxGrpeAddress.Count);

                // For each record, it finds the context with the same device id, then every object
                // whose KnxObjectAddress equals the record's ObjectId. A later record for the same
                // object replaces the list set by an earlier one.
                for (int m = 0; m < TranscoderKNX.theUniqueInstance.CfgFiles.m_KnxGrpeAddress.Count; m++)
                {
                    for (i = 0; i < _cfgDeviceInfoPlugIn.Count; i++)
                    {
                        if (_cfgDeviceInfoPlugIn[i].GraphDeviceId == TranscoderKNX.theUniqueInstance.CfgFiles.m_KnxGrpeAddress[m].DeviceId)
                        {
                            for (l = 0; l < _cfgDeviceInfoPlugIn[i].KnxObject.Length; l++)
                            {
                                if (_cfgDeviceInfoPlugIn[i].KnxObject[l].KnxObjectAddress == TranscoderKNX.theUniqueInstance.CfgFiles.m_KnxGrpeAddress[m].ObjectId)
                                {
                                    // The list indexer returns a copy of the DeviceContext, but
                                    // KnxObject is an array reference, so this writes into the
                                    // array held in the list. The record's list is assigned
                                    // directly and is shared, not copied.
                                    _cfgDeviceInfoPlugIn[i].KnxObject[l].GroupAddress = TranscoderKNX.theUniqueInstance.CfgFiles.m_KnxGrpeAddress[m].ListOfGrpeAddress;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                KeyTouchApplication.Log("No group adress");
            }

            // The group-address file is deleted whether or not loading succeeded.
            TranscoderKNX.theUniqueInstance.CfgFiles.DeleteGroupAddressCfgFile();

        }
        /// <summary>
        /// Returns false, without writing any file, as soon as any object has more than one group
        /// address. Objects with a null GroupAddress are left out, while objects with an empty list
        /// are written.
        /// </summary>
        internal static bool CreateGroupeAddressXmlFile()
        {

            List<FilesManager.KnxGrpeAddress> grpeAddressList = new List<FilesManager.KnxGrpeAddress>();
            FilesManager.KnxGrpeAddress grpAddress = new FilesManager.KnxGrpeAddress();


            for (int i = 0; i < _cfgDeviceInfoPlugIn.Count; i++)
            {
                for (int j = 0; j < _cfgDeviceInfoPlugIn[i].KnxObject.Length; j++)
                {
                    if(_cfgDeviceInfoPlugIn[i].KnxObject[j].GroupAddress != null)
                    {
                        if(_cfgDeviceInfoPlugIn[i].KnxObject[j].GroupAddress.Count > 1)
                        {
                            return false;

                        }
                        grpAddress.ListOfGrpeAddress = _cfgDeviceInfoPlugIn[i].KnxObject[j].GroupAddress;
                        grpAddress.DeviceId = _cfgDeviceInfoPlugIn[i].GraphDeviceId;
                        grpAddress.ObjectId = _cfgDeviceInfoPlugIn[i].KnxObject[j].KnxObjectAddress;

                        // m_GraphDevice is indexed by GraphDeviceId. The transcoder object whose
                        // AddressKnx equals the object address supplies the direction, EIS type
                        // and size. If several match, the last one wins, and if none matches these
                        // fields are not set.
                        for (int l = 0; l < TranscoderKNX.theUniqueInstance.m_GraphDevice[_cfgDeviceInfoPlugIn[i].GraphDeviceId].m_TrObject.Length; l++)
                        {
                            if (TranscoderKNX.theUniqueInstance.m_GraphDevice[_cfgDeviceInfoPlugIn[i].GraphDeviceId].m_TrObject[l].AddressKnx == grpAddress.ObjectId)
                            {
                                grpAddress.ObjectDir = TranscoderKNX.theUniqueInstance.m_GraphDevice[_cfgDeviceInfoPlugIn[i].GraphDeviceId].m_TrObject[l].ObjetDirection;
                                grpAddress.ObjectEisType = TranscoderKNX.theUniqueInstance.m_GraphDevice[_cfgDeviceInfoPlugIn[i].GraphDeviceId].m_TrObject[l].eisType;
                                grpAddress.ObjectSize = TranscoderKNX.theUniqueInstance.m_GraphDevice[_cfgDeviceInfoPlugIn[i].GraphDeviceId].m_TrObject[l].ObjectTypeFormat;

                            }
                        }
                        
                        grpeAddressList.Add(grpAddress);
                    }
                }

            }


            // Reached only when every object had at most one group address; the whole list is
            // written in one call.
            TranscoderKNX.theUniqueInstance.CfgFiles.CreateKnxObjectGroupeAddressXlmCfgFile(grpeAddressList);
            return true;
        }

        /// <summary>
        /// Set panel resolution mode in the master configuration file.
        /// </summary>
        /// <param name="Par_CurrentResolution">Resolution mode</param>
        /// <returns>True or false, if the method succeeded or failed</returns>
        internal static bool SetCurrentResolutionInXmlCfgFile(Int32 Par_CurrentResolution)
        {
            // The resolution is stored as its decimal string under the "currentResolution" key,
            // and the save result is returned unchanged.
            if (KeyTouchApplication.UserSettings.SaveMasterConfiguration("currentResolution", Convert.ToString(Par_CurrentResolution)))

            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Set panel display mode in the master configuration file to Landscape mode.
        /// </summary>
        /// <returns>True or false, if the method succeeded or failed</returns>
        internal static bool SetLandscapeDisplayModeInXmlCfgFile()
        {

            // Landscape is stored as "0" under the "currentOrientation" key; portrait uses "1"
            // under the same key.
            if (KeyTouchApplication.UserSettings.SaveMasterConfiguration("currentOrientation", "0"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Set panel display mode in the master configuration file to Portrait mode. 
        /// </summary>
        /// <returns>True or false, if the method succeeded or failed</returns>
        internal static bool SetPortraitDisplayModeInXmlCfgFile()
        {
            if (KeyTouchApplication.UserSettings.SaveMasterConfiguration("currentOrientation", "1"))
            {
                return true; 
            }
            else
            {
                return false;
            }
        }

       

        /// <summary>
        /// Get List Objects, List Devices... form cfg file and convert binary
        /// </summary>
        /// <returns></returns>
        internal static string ReadBinCfgFileFromConfigurator()
        {
            
            String RxDevBinaryDatas = "";
            // The configuration comes back as string segments, which are concatenated in order to
            // rebuild the full data string.
            String[] VirtualBufferSplitted = TranscoderKNX.theUniqueInstance.CfgFiles.GetBinConfigData();
            if (RxDevBinaryDatas != null)
            {
                for (int index = 0; index < VirtualBufferSplitted.Length; index++)
                {
                    RxDevBinaryDatas += VirtualBufferSplitted[index];
                    // Progress moves linearly from StartPercent toward EndPercent by segment
                    // index. For example, with 20 and 80 and four segments, the values are 20, 35,
                    // 50 and 65, so EndPercent itself is not reached inside the loop.
                    DataBaseObjects.ProgressionPercent = DataBaseObjects.StartPercent + (DataBaseObjects.EndPercent - DataBaseObjects.StartPercent) * index / VirtualBufferSplitted.Length;
                    // Each segment waits 50 ms on the calling thread, so n segments take at least
                    // n × 50 ms.
                    System.Threading.Thread.Sleep(50);
                }
            }
            return RxDevBinaryDatas;
        }

        /// <summary>
        /// From cfg data string , convert to binary file
        /// </summary>
        /// <param name="par_BinCfgFileDatas"> Cfg file data</param>
        /// <param name="par_PathOfFileBinExtractName"> Path to </param>
        internal static void WriteBinCfgFileFromVirtualDevice(string par_BinCfgFileDatas, string par_PathOfFileBinExtractName)
        {
            // Splits the string into chunks of ComUartMaxMemorySegmentSize, the same size
            // ExportCfgFileToKnx uses for its offsets, before they are converted and written to
            // the given path.
            string[] VirtualBufferSplitted = TranscoderKNX.theUniqueInstance.CfgFiles.SplitStringEachBytesPeach(par_BinCfgFileDatas, TranscoderKNX.ComUartMaxMemorySegmentSize);
            TranscoderKNX.theUniqueInstance.CfgFiles.ConvertRxBuffToBinary(VirtualBufferSplitted, par_PathOfFileBinExtractName);
        }

        /// <summary>
        ///  Export cfg data file into data for KNX at Il_KNXEXPORTCFGxx
        /// </summary>
        /// <returns></returns>
        public static byte[] ExportCfgFileToKnx()
        {
            // The buffer is always MAX_MEMORY_DATA bytes, whatever the size of the configuration.
            // Unused space is filled with 0xFF at the end.
            byte[] RxBufferKnx = new byte[MainForm.MAX_MEMORY_DATA];

            int exportedByteCount = 0;

            string[] VirtualBufferSplitted = TranscoderKNX.theUniqueInstance.CfgFiles.GetBinConfigData();

            for (int index = 0; index < VirtualBufferSplitted.Length; index++)
            {
                // Segment index times the segment size gives the segment's start in the buffer.
                // Convert.ToUInt16 throws OverflowException if the offset exceeds 65535.
                UInt16 p_SegmentOffset = Convert.ToUInt16((index) * TranscoderKNX.ComUartMaxMemorySegmentSize);
                byte[] segmentBytes = new byte[VirtualBufferSplitted[index].Length];

                //Convert to byte array
                for (int j = 0; j < VirtualBufferSplitted[index].Length; j++)
                {
                    // Each character holds one byte. Convert.ToByte(char) throws OverflowException
                    // for a character above 255.
                    segmentBytes[j] = Convert.ToByte(VirtualBufferSplitted[index][j]);
                }

                //convert to received buffer to knx
                for (int j = 0; j < segmentBytes.Length; j++)
                {
                    // The data stays contiguous only while every segment but the last is exactly
                    // the segment size, because the padding below starts at exportedByteCount.
                    // Data beyond the buffer end throws IndexOutOfRangeException.
                    RxBufferKnx[p_SegmentOffset + j] = segmentBytes[j];
                }

                exportedByteCount += segmentBytes.Length;
            }


            // Pads from the end of the exported data to the end of the buffer. For example, with a
            // 10-byte buffer and 7 exported bytes, indices 7 to 9 become 0xFF. When nothing
            // remains, the loop does not run.
            for (int j = 0; j < MainForm.MAX_MEMORY_DATA - exportedByteCount; j++)
            {
                RxBufferKnx[exportedByteCount + j] = 0xFF;
            }

            return RxBufferKnx;
        }

        /// <summary>
        /// A value type: copying a DeviceContext copies its fields, but KnxObject, KnxParameters
        /// and ParametersValues remain shared references between the copies.
        /// </summary>
        public struct DeviceContext
        {
            public string DeviceCategory;
            public string DeviceType;
            public string DeviceName;

            public Int32 GraphDeviceId;
            /// <summary>
            /// Set to an empty array by UploadXmlFilesContext and replaced with one slot per object
            /// address when a configuration entry matches.
            /// </summary>
            public KnxObjectType[] KnxObject;
            public string[] KnxParameters;
            public Dictionary<string, string> ParametersValues;

            public string DeviceImage;
            public bool WakeUpFlg;
        }

        /// <summary>
        /// A value type stored in an array, so assignments through KnxObject[k] change the element
        /// in place.
        /// </summary>
        public struct KnxObjectType
        {
            public Int32 KnxObjectAddress;
            public string ObjectName;
            /// <summary>
            /// Stays null until LoadGroupeAddressXmlFile sets it. CreateGroupeAddressXmlFile skips
            /// null lists and rejects lists with more than one entry.
            /// </summary>
            public List<string> GroupAddress;
            public string DPTypeName;
            /// <summary>
            /// Set from the library from the object's index and DPTypeName.
            /// </summary>
            public bool DPdirection;
        }
    }
}

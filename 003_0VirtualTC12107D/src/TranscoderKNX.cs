/*
 * Maps graphic devices, built from library definitions, onto a fixed table of 255 KNX object slots
 * and forwards their values to the KNX bus through one shared instance. A device is added either
 * fresh through AC_AddGraphDevice or from saved configuration through
 * AI_LoadDeviceFromXmlConfigurationFile; both read object and parameter definitions from
 * LibraryManager, lock one association slot per object and store the device in m_GraphDevice,
 * while FilesManager keeps the XML and binary configuration files in step. AI_InitTranscodageKnx
 * has to run first, because ReadLibrary stays null until it creates it, and it also sets the file
 * paths and starts the bus. User commands go from AR_GraphDeviceCmd through value checks to
 * KR_KnxObjectCmd and KnxBus.Bus.Write. Several notifications reach subscribers on new threads,
 * and logging goes through a static log4net logger that writes nothing until Log4Net is set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;
using log4net.Config;

namespace KnxLinking
{
    #region struct
    /// <summary>
    /// Event payload for INIT_BY_EIB_EVT, carrying only the success flag passed to
    /// SetupEventInitByEIB.
    /// </summary>
    public class EIBEventArgs : EventArgs
    {
        public bool Result { get; private set; }

        public EIBEventArgs(bool result)
        {
            Result = result;
        }
    }
    #endregion struct

    /// <summary>
    /// Singleton that owns the graphic device array, the KNX association table and the
    /// configuration file manager, reached through theUniqueInstance since the constructor is
    /// private.
    /// </summary>
    public class TranscoderKNX
    {
        #region Definition_des_constantes

        /// <summary>
        /// Length of m_GraphDevice, so valid graphic device IDs run from 0 to 254 and every method
        /// that takes a device ID checks it against this bound first.
        /// </summary>
        public const int MAX_NUMBER_OF_GRAPHIC_DEVICES = 255;

        /// <summary>
        /// Length of the association table, so valid KNX object addresses run from 0 to 254; the
        /// value 255 itself is returned as the "no slot" or "not found" sentinel by the lookup
        /// methods below.
        /// </summary>
        public const int MAX_NUMBER_OF_KNX_OBJECTS = 255;

        /// <summary>
        /// Parameter indices returned by GetParamIdOfDevice at or above this count are treated as
        /// "parameter not found" by AC_GetKnxObjectParameter and AC_SetKnxObjectParameter.
        /// </summary>
        public const int MAX_NUMBER_OF_OBJECT_PARAMETERS = 3;

        /// <summary>
        /// Default for DeleteAllGroupsAddress; AI_InitBackUpContext in USB mode and
        /// AI_CheckIfInitDllContextIsOk both put the flag back to this value.
        /// </summary>
        public const bool DELETE_ALL_GROUPS_ADDRESSES = true;

        public const int CRC16_SIZE = 0x00;

        public const int DATA_FILE_SIZE = 0x04;

        /// <summary>
        /// Reported as the transcoder version by AC_GetSoftwareVersion.
        /// </summary>
        private const string SoftwareVersion = "1.3.4";

        #endregion Definition_des_constantes

        #region Definition_des_Enum
        public enum EDisconnectionCause
        {
            SystemReset,
            ETSReset,
            ApplicationReset,
            PowerFail,
            ApplicationError,
            ApplicationDisconnection,
            Other,
            SOFT,
            Normal,
        };

        public enum InitializationModeKNX
        {
            AppStart,
            FromUSB,
            FromCOM,
        };

        /// <summary>
        /// State of one slot of the association table: PROTECTED means a graphic object holds that
        /// KNX address, REALESED means the slot is free. PROTECTED is the first member, so it is
        /// also the default value of a new array element.
        /// </summary>
        private enum OBJECT_ACCESS_TYPE
        {
            OBJECT_PROTECTED,
            OBJECT_REALESED,
        };

        #endregion Definition_des_Enum

        #region Variables_prives_de_la_classe

        public static readonly byte ComUartMaxMemorySegmentSize = 59;

        private static TranscoderKNX  _theUniqueInstance          = null;

        /// <summary>
        /// True only after AI_InitBackUpContext runs in USB mode; AI_CheckIfInitDllContextIsOk sets
        /// it back to false once every saved device has been consumed.
        /// </summary>
        public  bool WriteObjectTypeInInitialization             = false;

        /// <summary>
        /// Guards the subscription to KnxBus.Bus.Connected so that repeated calls to
        /// AI_InitTranscodageKnx add the handler only once.
        /// </summary>
        public bool UARTSystemEvtAlreadysubscribed               = false;
        private  bool firstConnection                            = false;
        /// <summary>
        /// Counts consecutive "bus unavailable" reports in the UARTBusAvailable setter; a true
        /// report resets it to zero.
        /// </summary>
        private  UInt16 DeconnectionCount                        = 0;
        /// <summary>
        /// Number of extra false reports tolerated before the bus is marked unavailable; with 0 the
        /// first false report already takes effect.
        /// </summary>
        private  UInt16 MAX_DECONNECTION_FOR_TIMEOUT             = 0;
        private static int ConnectedCounter                      = 0;        

        /// <summary>
        /// Selects which flag the UARTBusAvailable getter reports: returnDisconnectedWhileInit in
        /// application mode, m_UARTBusAvailable otherwise.
        /// </summary>
        public  bool ApplicationMode                                 = false;
        /// <summary>
        /// Set only by the UARTBusAvailable setter when the disconnection threshold is reached in
        /// application mode; a later true report does not clear it.
        /// </summary>
        private  bool returnDisconnectedWhileInit                    = false;        
        public   bool ConnectedEvtHandlerRunning                     = false;
        
        /// <summary>
        /// Indexed by graphic device ID; a null entry means no device exists with that ID, and the
        /// add methods refuse an ID whose entry is already set.
        /// </summary>
        public  GraphDevice[] m_GraphDevice                      = null;
        public  LibraryManager ReadLibrary                       = null;
        public  FilesManager  CfgFiles                           = null;
        public  FormatConverter ConvertFormat                    = null;

        /// <summary>
        /// One entry per KNX object address 0..254, telling whether a graphic object already holds
        /// that address.
        /// </summary>
        private OBJECT_ACCESS_TYPE[] AssociationTablePointer     = null;
        private bool ETSDownload                                 = false;
        private bool ExportCfgFileToKnxRunning                   = false;

        // Log 4 Net manipulation : 
        private static ILog _log                                 = null;
        #endregion Variables_prives_de_la_classe

        #region Variable_exportees_pour_l_application

        // A Garder 

        public bool DeleteAllGroupsAddress                       = DELETE_ALL_GROUPS_ADDRESSES;

        private bool m_UARTBusAvailable = true;
        /// <summary>
        /// Reports bus availability while filtering short drops: a false assignment only takes
        /// effect after MAX_DECONNECTION_FOR_TIMEOUT earlier false reports in a row, and a true
        /// assignment applies at once.
        /// </summary>
        public  bool UARTBusAvailable
        {
            get
            {
                // In application mode the answer ignores m_UARTBusAvailable and depends only on
                // the latched disconnection flag.
                if (ApplicationMode == true)
                {
                    return !returnDisconnectedWhileInit;
                }
                else
                {
                    return m_UARTBusAvailable;
                }
            }
            set
            {
                // A good report makes the bus available, marks the first connection and restarts
                // the drop count.
                if (value == true)
                {
                    m_UARTBusAvailable = value;
                    firstConnection = value;
                    DeconnectionCount = 0;
                }
                else
                {
                    // With MAX_DECONNECTION_FOR_TIMEOUT at 0 the count is 0 at the first false
                    // report, so the bus is marked unavailable straight away; with a limit of 2
                    // the reports would go count 0 to 1, 1 to 2, and the third one would take
                    // effect.
                    if (DeconnectionCount == MAX_DECONNECTION_FOR_TIMEOUT)
                    {
                        if (ApplicationMode == true)
                        {
                            returnDisconnectedWhileInit = true;
                        }
                        m_UARTBusAvailable = value;
                    }
                    else
                    {
                        DeconnectionCount++;
                    }
                }
            }
        }

        public string LibraryFilePath { get; set; }
        public string WorkingDirectoryPath { get; set; }

        #region EVENT_DEFINITIONS

        /// <summary>
        /// Raised by TR_SetupEventGraphDeviceInfo, each time on its own new thread.
        /// </summary>
        public event EventHandler<GRAPH_TX_EVTEventArgs> RUNTIME_GRAPH_EVT;

            
        /// <summary>
        /// Raised by SetupEventInitByEIB on a new thread with the initialisation result.
        /// </summary>
        public event EventHandler<EIBEventArgs> INIT_BY_EIB_EVT;
            

        /// <summary>
        /// Raised synchronously by ConnectedEvtHandler, which AI_InitTranscodageKnx subscribes to
        /// KnxBus.Bus.Connected.
        /// </summary>
        public event EventHandler UART_CONNECTED_EVT;

            
        /// <summary>
        /// Raised synchronously by SetAddressingMode; the event carries no data, so listeners read
        /// the new mode through GetAddressingMode.
        /// </summary>
        public event EventHandler UART_ADDRESS_MODE_CHANGED;
            

        public event EventHandler UART_DISCONNECTED_EVT;

            
        /// <summary>
        /// Raised on a new thread by ETSDownloadStartEvtHandler, which also sets ETSDownload.
        /// </summary>
        public event EventHandler ETS_DOWNLOADING;

            
        /// <summary>
        /// Raised by TablesStatusChangedEvtHandler only when the reported table status is false.
        /// </summary>
        public event EventHandler TABLE_STATUS_CHANGED;


            
        #endregion

        #endregion Variable_exportees_pour_l_application

        #region Singleton pattern
        /// <summary>
        /// This class is a Singleton, to get the only instance use this static parameter :
        /// TranscoderKNX.theUniqueInstance
        /// </summary>
        /// 
        public static TranscoderKNX theUniqueInstance
        {
            // Creates the instance on the first access and hands the same object back on every
            // later access.
            get
            {
                if (_theUniqueInstance == null)
                {
                    return _theUniqueInstance = new TranscoderKNX();
                }
                else
                {
                    return _theUniqueInstance;
                }
            }
        }
        #endregion
        #region Constructeur

        /// <summary>
        /// Builds the empty state: all KNX slots free, no graphic devices, and fresh converter and
        /// file manager objects; LibraryManager is created later by AI_InitTranscodageKnx.
        /// </summary>
        private TranscoderKNX()
        {
            AssociationTablePointer     = new OBJECT_ACCESS_TYPE[MAX_NUMBER_OF_KNX_OBJECTS];

            // Needed because the default enum value of a new array element is OBJECT_PROTECTED, so
            // without this loop every address would look already taken and no device could be
            // added.
            for(int i = 0; i < MAX_NUMBER_OF_KNX_OBJECTS; i++)
            {
                RealeseObjectKnxAddress(i);
            }

            ConvertFormat               = new FormatConverter();

            m_GraphDevice               = new GraphDevice[MAX_NUMBER_OF_GRAPHIC_DEVICES];

            CfgFiles                    = new FilesManager();
        }
        #endregion Constructeur

        private bool ImportCfgFileFromKnx()
        {
            return false;
        }

        public bool ResetLinks()
        {
            return true;
        }

        /// <summary>
        /// Logs the reset and then blocks the calling thread for three seconds before returning.
        /// </summary>
        public void ResetStack()
        {
            Log("ResetStack");

            System.Threading.Thread.Sleep(3000);

            return;
        }

        public  void ExportCfgFileToKnx()
        {
            return;
        }

        #region EVENTS_FUNCTIONS

        /// <summary>
        /// This private function should only called by the Knx UART, to inform the caller that the initialisation is done.
        /// </summary>
        /// <param name="result"></param>
        private void SetupEventInitByEIB(bool result)
        {
            // Raising on a separate thread lets the caller continue at once instead of waiting for
            // the subscribers' handlers.
            if (INIT_BY_EIB_EVT != null)
            {
                new Thread(delegate()
                {
                    INIT_BY_EIB_EVT(this, new EIBEventArgs(result));
                }).Start();
            }
        }

        /// <summary>
        /// Runs on whatever thread KnxBus raises Connected on, and subscribers run on that same
        /// thread before this returns.
        /// </summary>
        private void ConnectedEvtHandler()
        {
            if (UART_CONNECTED_EVT != null)
            {
                UART_CONNECTED_EVT(this, new EventArgs());
            }
        }

        
        /// <summary>
        /// ETSDownload is set to true only when at least one subscriber exists; with no subscriber
        /// neither the flag nor the event changes.
        /// </summary>
        private void ETSDownloadStartEvtHandler()
        {
            if (ETS_DOWNLOADING != null)
            {
                Log("ETS_DOWNLOADING -> ETSDownload = true");
                ETSDownload = true;
                new Thread(delegate()
                {
                    ETS_DOWNLOADING(this, new EventArgs());
                }).Start();
            }
        }

        public bool AI_CheckInterfKNXContext()
        {
            bool KnxToolboxIsOk = false;

            return KnxToolboxIsOk;
        }

        /// <summary>
        /// The mode value is not forwarded in the event arguments; subscribers get an empty
        /// EventArgs.
        /// </summary>
        private void AddressingModeChangedEvtHandler(bool par_AddressingMode)
        {            
            if (UART_ADDRESS_MODE_CHANGED != null)
            {
                UART_ADDRESS_MODE_CHANGED(this, new EventArgs());
                    
            }
        }

        #endregion EVENTS_FUNCTIONS


        /// <summary>
        /// Knx Address Q_0 Functions
        /// </summary>
        /// <returns></returns>     
        private int GetFreeKnxObjectAddressNumber()
        {
            int NbrOfFreeKnxAddress          = 0;

            // Counts the released slots, giving a number from 0 (table full) to 255 (table empty);
            // the add methods compare it with the object count of a library type before locking
            // anything.
            for (int i = 0; i < MAX_NUMBER_OF_KNX_OBJECTS; i++)
            {
                if (AssociationTablePointer[i] == OBJECT_ACCESS_TYPE.OBJECT_REALESED)
                {
                    NbrOfFreeKnxAddress++;
                }
            }
            return NbrOfFreeKnxAddress;
        }

        private void TablesStatusChangedEvtHandler(bool par_TabStatus)
        {
            // Only a false status is reported to subscribers; a true status is ignored.
            if ((par_TabStatus == false) && (TABLE_STATUS_CHANGED != null))
            {
                TABLE_STATUS_CHANGED(this, new EventArgs());
            }
            return;
        }


        /// <summary>
        /// Knx Address Q_1 Functions
        /// </summary>
        /// <returns></returns>
        private int GetAndLockFreeObjectKnxAddress()
        {
            // Scans from address 0 upward, locks the first free slot and returns its index; for
            // example with slots 0 and 1 protected and slot 2 free it protects 2 and returns 2,
            // and when all 255 slots are protected it returns 255.
            for (int i = 0; i < MAX_NUMBER_OF_KNX_OBJECTS; i++)
            {
                if (AssociationTablePointer[i] == OBJECT_ACCESS_TYPE.OBJECT_REALESED)
                {
                    AssociationTablePointer[i] = OBJECT_ACCESS_TYPE.OBJECT_PROTECTED;
                    return i;
                }
            }
            return MAX_NUMBER_OF_KNX_OBJECTS;
        }

        /// <summary>
        /// Knx Address Q_2 Functions
        /// </summary>
        /// <param name="par_AddressToLock"></param>
        /// <returns></returns>
        private int LockFreeObjectKnxAddress(int par_AddressToLock)
        {
            // Locks one specific address chosen by the caller, returning that address on success
            // and 255 if it is already protected; the index must be 0..254, since the array access
            // itself throws for anything outside that range.
            if (AssociationTablePointer[par_AddressToLock] == OBJECT_ACCESS_TYPE.OBJECT_REALESED)
            {
                AssociationTablePointer[par_AddressToLock] = OBJECT_ACCESS_TYPE.OBJECT_PROTECTED;
                return par_AddressToLock;
            }
            else
            {
                return MAX_NUMBER_OF_KNX_OBJECTS;
            }
        }

        /// <summary>
        /// Knx Address Q_3 Functions
        /// </summary>
        /// <param name="ObjectKnxID"></param>
        public void RealeseObjectKnxAddress(int ObjectKnxID)
        {
            // Addresses of 255 or more are ignored, so passing the sentinel returned by a failed
            // lock is harmless.
            if (ObjectKnxID < MAX_NUMBER_OF_KNX_OBJECTS)
            {
                AssociationTablePointer[ObjectKnxID] = OBJECT_ACCESS_TYPE.OBJECT_REALESED;
            }
            return;
        }

        /// <summary>
        /// Knx Address Q_5 Functions
        /// </summary>
        /// <returns></returns>
        private int GetFreeObjectKnxAddressNumber()
        {
            int NbrOfFreeKnxAddress          = 0;

            // Same count as GetFreeKnxObjectAddressNumber, used by AC_CouldCreateDevice: the
            // number of released slots, from 0 to 255.
            for (int i = 0; i < MAX_NUMBER_OF_KNX_OBJECTS; i++)
            {
                if (AssociationTablePointer[i] == OBJECT_ACCESS_TYPE.OBJECT_REALESED)
                {
                    NbrOfFreeKnxAddress++;
                }
            }
            return NbrOfFreeKnxAddress;
        }


        /// <summary>
        /// Knx Init Start Functions  : use by launcher to config dll
        /// </summary>
        /// <param name="par_WorkingDirectoryPath"></param>
        /// <param name="par_LibraryFileName"></param>
        /// <param name="par_UserSettingsFileBinName"></param>
        /// <param name="par_UserSettingsFileArchName"></param>
        /// <returns></returns>
        public bool AI_InitTranscodageKnx(string par_WorkingDirectoryPath, string par_LibraryFileName, string par_UserSettingsFileBinName, string par_UserSettingsFileArchName)
        {
            // The paths are joined by plain string concatenation, so the working directory must
            // already end with a path separator for the file names to land inside it.
            WorkingDirectoryPath            = par_WorkingDirectoryPath;

            CfgFiles._PathBinCfgFile        = WorkingDirectoryPath + par_UserSettingsFileBinName;
            CfgFiles._ArchCfgFilePath       = WorkingDirectoryPath + par_UserSettingsFileArchName;

            LibraryFilePath                 = par_WorkingDirectoryPath + par_LibraryFileName;
            ReadLibrary                     = new LibraryManager();

            // The subscription is done once only, whereas the bus is started on every call.
            if (UARTSystemEvtAlreadysubscribed == false)
            {
                KnxBus.Bus.Connected        += ConnectedEvtHandler;
                UARTSystemEvtAlreadysubscribed = true;
            }
            KnxBus.Bus.Start();

            // The library is reloaded only when its CRC check fails; the method then returns false
            // only if that reload fails, and true in every other case.
            if (ReadLibrary.CheckCrc() == false)
            {
                if (ReadLibrary.Load() == false)
                {
                    Log("AI_InitTranscodageKnx Library read Crash");
                    return false;
                }
            }

            return true;
        }

        public bool IA_ResetKnxLinks()
        {
            bool Result         = true;
            return Result;
        }

        public int AI_InitBackUpContext(InitializationModeKNX TypeModeInit)
        {
            // Returns 0 when the saved context loads, 1 when it does not, and 5 when the USB group
            // address file cannot be read.
            WriteObjectTypeInInitialization = false;

            // USB mode ends with WriteObjectTypeInInitialization true and DeleteAllGroupsAddress
            // at its default, and it is the only mode that reads the group address file into
            // CfgFiles.m_KnxGrpeAddress.
            if (InitializationModeKNX.FromUSB == TypeModeInit)
            {
                WriteObjectTypeInInitialization = true;
                DeleteAllGroupsAddress                                                          = false;

                DeleteAllGroupsAddress                                                          = DELETE_ALL_GROUPS_ADDRESSES;

                if (CfgFiles.LoadXmlFileKnxObjectGroupeAddress()==false)
                {
                    Log("Transcodage KNX AI_InitBackUpContext Err 5");
                    return 5;
                }
            }
            else if (InitializationModeKNX.FromCOM == TypeModeInit)
            {
                // The COM and application start modes both leave the object type write off and
                // keep existing group addresses.
                WriteObjectTypeInInitialization = false;
                DeleteAllGroupsAddress                                                          = false;
            }
            else
            {
                WriteObjectTypeInInitialization = false;
                DeleteAllGroupsAddress                                                          = false;
            }

            // Every existing graphic device is disposed and cleared so that the saved
            // configuration can be reloaded into empty IDs; the association slots themselves are
            // not released here.
            for (byte GraphDeviceId = 0; GraphDeviceId < MAX_NUMBER_OF_GRAPHIC_DEVICES; GraphDeviceId++)
            {
                if (m_GraphDevice[GraphDeviceId] != null)
                {
                    m_GraphDevice[GraphDeviceId].Dispose();
                    m_GraphDevice[GraphDeviceId]  = null;
                }
            }
            // Lorsqu'on initialise le contexte, on force le nettoyage de la liste
            // En effet, le fait de faire un Clean List ne permet pas de supprimer les éléments de la liste
            // en cours d'initialisation.
            // Si c'est le cas, on plante.
            // En mettant un if ici, je vérifie qu'il n'y pas d'élément non effacé correctement dans CfgDeviceInfo.
            if (CfgFiles.CfgDeviceInfo != null)
            {
                CfgFiles.CfgDeviceInfo.Clear();
            }

            // LoadXmlFileContext is expected to refill CfgDeviceInfo, which
            // AI_LoadDeviceFromXmlConfigurationFile then consumes device by device.
            if (theUniqueInstance.CfgFiles.LoadXmlFileContext() == true)
            {
                Log("Transcodage KNX AI_InitBackUpContext Err 0");
                return 0;
            }
            else
            {
                Log("Transcodage KNX AI_InitBackUpContext Err 1");
            }
            return 1;
        }

        public bool AI_LoadDeviceFromXmlConfigurationFile(string par_LibDeviceCategory, string par_LibDeviceType, int par_GraphDeviceId, out bool GroupAddressError)
        {
            string ObjectName                                                                   = null;
            string ObjectType                                                                   = null;
            string ObjectDefaultValue                                                           = null;
            string ObjectKnxSize                                                                = null;
            int AssociatedKnxObjectId                                                        = MAX_NUMBER_OF_KNX_OBJECTS;
            int NbrOfObject                                                                  = 0;
            bool Direction;
            bool ErrorFound =false;
            string EisType = null;
            GraphDevice.KnxParameter[] TableOfParams;
            GroupAddressError                           = false;
            int NbrOfParams                                                                  = 0;
            int CfgDeviceInfoIndex =0;

            // Rebuilds one device from its saved entry in CfgDeviceInfo, reusing the exact KNX
            // addresses recorded there instead of taking the next free ones; an ID that is already
            // loaded returns true without doing anything.
            if (par_GraphDeviceId < MAX_NUMBER_OF_GRAPHIC_DEVICES)
            {
                if (m_GraphDevice[par_GraphDeviceId] == null)
                {
                    // An empty CfgDeviceInfo means there is no saved configuration left to restore
                    // from, so the load fails.
                    if (CfgFiles.CfgDeviceInfo.Count != 0)
                    {
                        NbrOfObject = ReadLibrary.GetObjetctNumberInLibbrary(par_LibDeviceCategory, par_LibDeviceType);
                        // Checks capacity before anything is built; for a type with 4 objects and
                        // only 3 free slots the method returns false and changes nothing.
                        if (NbrOfObject <= GetFreeKnxObjectAddressNumber())
                        {
                            // Finds the saved entry whose GraphDeviceId matches; if the loop runs
                            // to the end the ID has no saved entry and the method returns false.
                            for (CfgDeviceInfoIndex = 0; CfgDeviceInfoIndex < CfgFiles.CfgDeviceInfo.Count; CfgDeviceInfoIndex++)
                            {
                                if (CfgFiles.CfgDeviceInfo[CfgDeviceInfoIndex].GraphDeviceId == par_GraphDeviceId)
                                {
                                    break;
                                }
                            }

                            if (CfgDeviceInfoIndex == CfgFiles.CfgDeviceInfo.Count)
                            {
                                return false;
                            }

                            // Names and links come from the library, while values come from the
                            // saved entry; when the saved entry holds fewer values than the
                            // library has parameters, the remaining ones keep the default of the
                            // parameter structure.
                            NbrOfParams = ReadLibrary.GetParametersNumbers(par_LibDeviceCategory, par_LibDeviceType);
                            TableOfParams = new GraphDevice.KnxParameter[NbrOfParams];
                            for (int i = 0; i < NbrOfParams; i++)
                            {
                                TableOfParams[i].ObjectLinked = ReadLibrary.GetParamObjectLinked(par_LibDeviceCategory, par_LibDeviceType, i);
                                TableOfParams[i].Name = ReadLibrary.GetParamName(par_LibDeviceCategory, par_LibDeviceType, i);

                                if (CfgFiles.CfgDeviceInfo[CfgDeviceInfoIndex].ParamValue.Length > i)
                                {
                                    TableOfParams[i].Value = CfgFiles.CfgDeviceInfo[CfgDeviceInfoIndex].ParamValue[i];
                                }
                            }

                            Log("Transcodage KNX add device ID" + par_GraphDeviceId.ToString());
                            // The device is stored before its objects are created, so any failure
                            // below has to go through AC_RemoveGraphDevice to clear the half-built
                            // entry.
                            m_GraphDevice[par_GraphDeviceId] = new GraphDevice(par_LibDeviceCategory, par_GraphDeviceId, par_LibDeviceType, NbrOfObject, NbrOfParams, TableOfParams);
                            for (int idx = 0; idx < NbrOfObject; idx++)
                            {
                                ObjectName                                                  = ReadLibrary.GetNameInLibrary(par_LibDeviceCategory, par_LibDeviceType, idx);
                                ObjectType                                                  = ReadLibrary.GetTypeInLibrary(par_LibDeviceCategory, par_LibDeviceType, idx);
                                ObjectDefaultValue                                          = ReadLibrary.GetDefaultValueInLibrary(par_LibDeviceCategory, par_LibDeviceType, idx);
                                EisType                                                     = ReadLibrary.GetEisTypeInLibrary(par_LibDeviceCategory, par_LibDeviceType, idx);

                                // Locks the saved address for this object; a return value that
                                // differs from it means that address is already held, and the load
                                // is aborted.
                                AssociatedKnxObjectId                                   = LockFreeObjectKnxAddress(CfgFiles.CfgDeviceInfo[CfgDeviceInfoIndex].ObjectAddress[idx]);
                                if (AssociatedKnxObjectId != CfgFiles.CfgDeviceInfo[CfgDeviceInfoIndex].ObjectAddress[idx])
                                {
                                    ErrorFound = true;
                                    break;
                                }

                                ObjectKnxSize                                           = ReadLibrary.GetInKnxObjectSizeLibrary(par_LibDeviceCategory, par_LibDeviceType, idx);

                                // Only a locked address below 255 leads to a graphic object;
                                // anything else sets ErrorFound and stops the loop.
                                if (AssociatedKnxObjectId < MAX_NUMBER_OF_KNX_OBJECTS)
                                {
                                    Direction                                           = ReadLibrary.GetObjectDirection(par_LibDeviceCategory, par_LibDeviceType, idx, ObjectKnxSize);
                                    Log("Transcodage KNX add Object Idx = " + idx.ToString());
                                    Boolean GroupAddressErrorObject;
                                    m_GraphDevice[par_GraphDeviceId].m_TrObject[idx] = new GraphObject(par_GraphDeviceId, ObjectName, ObjectKnxSize, ObjectType, ObjectDefaultValue, AssociatedKnxObjectId, Direction, EisType, out GroupAddressErrorObject);

                                    Boolean AddressError = GroupAddressErrorObject;
                                    Boolean DirectionError = false;
                                    // Imported group address entries that belong to this object's
                                    // address are dropped from m_KnxGrpeAddress, so the list only
                                    // keeps entries with no local object.
                                    if (theUniqueInstance.CfgFiles.m_KnxGrpeAddress != null)
                                    {
                                        for (int groupAddressIndex = 0; groupAddressIndex < theUniqueInstance.CfgFiles.m_KnxGrpeAddress.Count; groupAddressIndex++)
                                        {
                                            // Pour chaque objectKnx de la liste importée, je vérifie que j'ai un objetKnx pincant en local
                                            if (theUniqueInstance.CfgFiles.m_KnxGrpeAddress[groupAddressIndex].ObjectId == m_GraphDevice[par_GraphDeviceId].m_TrObject[idx].AddressKnx)
                                            {
                                                // On enleve l objet de la liste importée
                                                theUniqueInstance.CfgFiles.m_KnxGrpeAddress.RemoveAt(groupAddressIndex);
                                            }
                                        }
                                    }

                                    // DirectionError is always false here, so only a group address
                                    // error reported by GraphObject aborts the device at this
                                    // point.
                                    if (AddressError || DirectionError)
                                    {
                                        Log("Transcodage KNX add device error");
                                        KC_RemoveKnxObjectLinks(AssociatedKnxObjectId);
                                        ErrorFound = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    ErrorFound = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            } 

            // On error the partly built device is removed; on success its saved entry is removed
            // from CfgDeviceInfo, and once all entries are consumed AI_CheckIfInitDllContextIsOk
            // reports true.
            if(ErrorFound)
            {
                AC_RemoveGraphDevice(par_GraphDeviceId);
                return false;
            }
            else
            {       
                CfgFiles.CfgDeviceInfo.RemoveAt(CfgDeviceInfoIndex);
                return true;
            }
        }

        public string AI_GetGraphObjectInfo(int GraphDeviceId, string DpName, out bool HasConsistentState)
        {
            string ObjectInformation                                                             = "ERROR";
            int GraphObjectId                                                                   = MAX_NUMBER_OF_KNX_OBJECTS;
            HasConsistentState                                                                  = false;
            // Returns "ERROR" when the device or the data point is missing, "NOK" when reading the
            // object throws, and the object's current value otherwise. GraphDeviceId must be below
            // 255, because the array access happens before the try block.
            if ((m_GraphDevice != null) && (m_GraphDevice[GraphDeviceId] != null))
            {
                GraphObjectId                                                                   = m_GraphDevice[GraphDeviceId].GetObjectIdofDevice(DpName);
                // 255 from GetObjectIdofDevice is treated as "data point name not found".
                if ((GraphObjectId != MAX_NUMBER_OF_KNX_OBJECTS) && (m_GraphDevice[GraphDeviceId].m_TrObject != null) && (m_GraphDevice[GraphDeviceId].m_TrObject[GraphObjectId] != null))
                {
                    try
                    {
                        // The value is returned in both branches; only HasConsistentState tells
                        // the caller whether the KNX side answered "OK".
                        if (KI_GetKnxObjectInfo(GraphDeviceId, GraphObjectId, out HasConsistentState) == "OK")
                        {
                            ObjectInformation                                                   = m_GraphDevice[GraphDeviceId].m_TrObject[GraphObjectId].Value;
                        }
                        else
                        {
                            ObjectInformation                                                   = m_GraphDevice[GraphDeviceId].m_TrObject[GraphObjectId].Value;
                            HasConsistentState                                                  = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log("Object was cleared, may be an EIB intialisation is running", ex);
                        return "NOK";
                    }
                }
            }
            return ObjectInformation;
        }

        /// <summary>
        /// This function check if the context of the dll is Ok
        /// </summary>
        /// <returns></returns>
        public bool AI_CheckIfInitDllContextIsOk()
        {
            // An empty CfgDeviceInfo means every saved device was loaded, so the USB and
            // initialisation flags are put back to their normal values.
            if (CfgFiles.CfgDeviceInfo.Count == 0)
            {
                DeleteAllGroupsAddress = DELETE_ALL_GROUPS_ADDRESSES;
                WriteObjectTypeInInitialization = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Document file De transco knx
        /// </summary>
        /// <returns></returns>
        public bool AI_DeleteXmlConfigFile()
        {
            return CfgFiles.DeleteXmlConfigFile();
        }

        /// <summary>
        /// Document file De transco knx
        /// </summary>
        /// <returns></returns>
        public String AI_GetPathOfTranscodageKNXCfgFile()
        {
            // Concatenation again, so WorkingDirectoryPath must end with a separator; the result
            // is only meaningful after AI_InitTranscodageKnx has set the directory.
            return WorkingDirectoryPath + CfgFiles.ConfigurationFileName;
        }

        /// <summary>
        ///rentre aussi dans document de transfert d'objet knx
        /// </summary>
        /// <returns></returns>
        public string AI_GetPathOfKnxObjectsCfgFile()
        {
            // Built the same way as the transcoder configuration path, but with the group address
            // file name.
            return WorkingDirectoryPath + CfgFiles.GroupAddressCfgFileName;
        }

        /// <summary>
        /// To archive historic
        /// </summary>
        /// <param name="par_ArchiveFileName"></param>
        /// <returns></returns>
        public bool AI_ArchiveBinaryFile(string par_ArchiveFileName)
        {
            // The archive name is made relative to the working directory before being handed to
            // the file manager.
            string BinaryFilePath = WorkingDirectoryPath + par_ArchiveFileName;
            return CfgFiles.ArchiveBinCfFile(BinaryFilePath);
        }

        /// <summary>
        /// To reload historu
        /// </summary>
        /// <param name="par_BinFileName"></param>
        /// <param name="par_ArchiveFileName"></param>
        /// <returns></returns>
        public bool AI_ReloadBinaryFileFromArchive(string par_BinFileName, string par_ArchiveFileName)
        {
            // The archived file is restored first, and ExportCfgFileToKnx runs only when that
            // restore succeeds.
            if (CfgFiles.RecupFromArchiveBinCfFile(par_BinFileName, par_ArchiveFileName) == true)
            {
                ExportCfgFileToKnx();
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// endres fucntion to manage the cfg file file (tranferbasis)
        /// </summary>
        /// <param name="par_BinFileName"></param>
        public bool AI_CompleteBinaryFile(string par_BinFileName)
        {
            string BinaryFilePath = WorkingDirectoryPath + par_BinFileName;
            // Converts the XML configuration into the binary file at the given name inside the
            // working directory, returning the converter's result.
            if (CfgFiles.ConvertXmlToBinary(BinaryFilePath) == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// upload la cfg vers bus KNX a partir du fichier binaire
        /// </summary>
        public void AI_ExportBinaryFile()
        {
            ExportCfgFileToKnx();
        }

        /// <summary>
        /// Functions to recup cfg from bus Knx transfert observateur, refaire du offine avec ce binare cf l'observateur
        /// </summary>
        /// <param name="par_PtrReadIndex"></param>
        /// <param name="par_PathBinCfgFile"></param>
        /// <returns></returns>
        public bool AI_ReloadXmlCfgFileFromBinaryFile(Int32 par_PtrReadIndex, String par_PathBinCfgFile)
        {
            // The read index and the binary file path are passed to the converter unchanged.
            return CfgFiles.ConvertBinaryToXml(par_PtrReadIndex, par_PathBinCfgFile);
        }

        #region Computing tools


        /// <summary>
        /// Get object information function
        /// </summary>
        /// <returns></returns>        
        public string KI_GetKnxObjectInfo(int par_GraphDeviceId, int par_ObjectId, out bool HasConsistentState)
        {
            #region Function_Code
            // Returns "OK" with HasConsistentState true when the device and object exist and their
            // KNX address can be read; any failure, such as a null device, a null object or an
            // index outside the arrays, is caught, logged and reported as "NOK".
            string ObjectInformation  = "NOK";
            int KnxObjectId               = MAX_NUMBER_OF_KNX_OBJECTS;
            HasConsistentState            = false;
            try
            {
                KnxObjectId               = m_GraphDevice[par_GraphDeviceId].m_TrObject[par_ObjectId].AddressKnx;
                HasConsistentState           = true;
                ObjectInformation         = "OK";
            }
            catch (Exception ex)
            {
                Log("Error KNX Objects Info", ex);
                HasConsistentState = false;
                return "NOK";
            }
			return ObjectInformation;
            #endregion
        }

        #endregion computing

        public bool AI_CreateGroupAddressXmlFileForUSBExportation()
        {
            // the group addresses of the KNX objects, as the transcoder loaded them (none before a USB initialisation)
            return CfgFiles.CreateKnxObjectGroupeAddressXlmCfgFile(CfgFiles.m_KnxGrpeAddress ?? new List<FilesManager.KnxGrpeAddress>());
        }

        /// <summary>
        /// The transcoder version comes from SoftwareVersion, while the interface version is always
        /// reported as "UNKOW".
        /// </summary>
        public void AC_GetSoftwareVersion(out string INTERFKNX_SfwVer, out string TRANSCODAGE_SfwVer)
        {
            INTERFKNX_SfwVer = "UNKOW";
            TRANSCODAGE_SfwVer = TranscoderKNX.SoftwareVersion;
        }


        /// <summary>
        /// Automatique function
        /// </summary>
        /// <param name="par_LibDeviceCategory"></param>
        /// <param name="par_LibDeviceType"></param>
        /// <param name="par_GraphDeviceId"></param>
        /// <returns></returns>
        public bool AC_AddGraphDevice(string par_LibDeviceCategory, string par_LibDeviceType, int par_GraphDeviceId)
        {
            #region Function_Code
            string  ObjectName                                                                   = null;
            string  ObjectType                                                                   = null;
            string  ObjectDefaultValue                                                           = null;
            string  ObjectKnxSize                                                                = null;
            int     AssociatedKnxObjectId                                                        = MAX_NUMBER_OF_KNX_OBJECTS;
            int     NbrOfObject                                                                  = 0;
            bool    Direction;
            bool    ErrorFound                                                                   = false;
            string EisType                                                                       = null;
            GraphDevice.KnxParameter[]  TableOfParams;
            int       NbrOfParams                                                                = 0;
            
            
            // Creates a new device with fresh defaults, taking the next free KNX addresses in
            // ascending order, and records it in the XML configuration; for a type with 3 objects
            // while slots 0 to 4 are taken, its objects get addresses 5, 6 and 7.
            if (par_GraphDeviceId < MAX_NUMBER_OF_GRAPHIC_DEVICES)
            {
                if (m_GraphDevice[par_GraphDeviceId] == null)
                {
                    
                    NbrOfObject = ReadLibrary.GetObjetctNumberInLibbrary(par_LibDeviceCategory, par_LibDeviceType);
                    // The capacity check runs before any slot is locked, so a refused device
                    // leaves the table unchanged.
                    if (NbrOfObject <= GetFreeKnxObjectAddressNumber())
                    {
                        NbrOfParams = ReadLibrary.GetParametersNumbers(par_LibDeviceCategory, par_LibDeviceType);
                        TableOfParams = new GraphDevice.KnxParameter[NbrOfParams];
                        // Unlike the XML load, every parameter value here is the library default.
                        for (int i = 0; i < NbrOfParams; i++)
                        {
                            TableOfParams[i].ObjectLinked   = ReadLibrary.GetParamObjectLinked(par_LibDeviceCategory, par_LibDeviceType, i);
                            TableOfParams[i].Name           = ReadLibrary.GetParamName(par_LibDeviceCategory, par_LibDeviceType, i);
                            TableOfParams[i].Value          = ReadLibrary.GetParamDefaultValue(par_LibDeviceCategory, par_LibDeviceType, i);
                        }

                        m_GraphDevice[par_GraphDeviceId]    = new GraphDevice(par_LibDeviceCategory, par_GraphDeviceId, par_LibDeviceType, NbrOfObject, NbrOfParams, TableOfParams);
                        for (int idx = 0; idx < NbrOfObject; idx++)
                        {
                            ObjectName                                                  = ReadLibrary.GetNameInLibrary(par_LibDeviceCategory, par_LibDeviceType, idx);
                            ObjectType                                                  = ReadLibrary.GetTypeInLibrary(par_LibDeviceCategory, par_LibDeviceType, idx);
                            ObjectDefaultValue                                          = ReadLibrary.GetDefaultValueInLibrary(par_LibDeviceCategory, par_LibDeviceType, idx);
                            EisType                                                     = ReadLibrary.GetEisTypeInLibrary(par_LibDeviceCategory, par_LibDeviceType, idx);
                            
                                // A slot is locked per object as it is created; the earlier
                                // capacity check means 255 is returned here only if the table
                                // changed in between.
                                AssociatedKnxObjectId                                   = GetAndLockFreeObjectKnxAddress();
                                ObjectKnxSize                                           = ReadLibrary.GetInKnxObjectSizeLibrary(par_LibDeviceCategory, par_LibDeviceType, idx);
                                if (AssociatedKnxObjectId < MAX_NUMBER_OF_KNX_OBJECTS)
                                {
                                    Direction                                           = ReadLibrary.GetObjectDirection(par_LibDeviceCategory, par_LibDeviceType, idx, ObjectKnxSize);
                                    Boolean GroupAddressErrorObject;
                                    m_GraphDevice[par_GraphDeviceId].m_TrObject[idx] = new GraphObject(par_GraphDeviceId, ObjectName, ObjectKnxSize, ObjectType, ObjectDefaultValue, AssociatedKnxObjectId, Direction, EisType, out GroupAddressErrorObject);
                                    // A group address error marks the device as failed but the
                                    // loop still creates the remaining objects; only a failed lock
                                    // stops it at once.
                                    if(GroupAddressErrorObject == true)
                                    {
                                        ErrorFound = true;
                                    }

                                }
                                else
                                {
                                    ErrorFound = true;
                                    break;
                                }

                        }
                        // The device is written to the XML configuration only when every object
                        // succeeded, and a failed write also counts as an error.
                        if (ErrorFound == false)
                        {
                            if (CfgFiles.AddDeviceToXmlConfigFile(par_GraphDeviceId) == true)
                            {
                                ErrorFound = false;
                            }
                            else
                            {
                                ErrorFound = true;
                            }
                        }
                    } 
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            
            // Any failure removes the device from memory and from the XML configuration through
            // AC_RemoveGraphDevice.
            if (ErrorFound == true)
            {
                AC_RemoveGraphDevice(par_GraphDeviceId);
                Log("Add device fail: ID" + par_GraphDeviceId.ToString() + " " + par_LibDeviceCategory + " " + par_LibDeviceType);
                return false;
            }

            Log("Add device OK: ID" + par_GraphDeviceId.ToString() + " " + par_LibDeviceCategory + " " + par_LibDeviceType);
            return true;
            #endregion
        }

        /// <summary>
        /// Used only by the transfert tool
        /// Allows to remove a device graphiquement
        /// </summary>
        /// <returns></returns>        
        public bool AC_RemoveGraphDevice(int par_GraphDeviceId)
        {
            #region Function_Code
            bool Result = false;
            // Returns true only when the device existed and its XML entry was deleted; the
            // in-memory device is cleared even when the XML deletion fails, and then the result is
            // false.
            if ((par_GraphDeviceId < MAX_NUMBER_OF_GRAPHIC_DEVICES) && (m_GraphDevice[par_GraphDeviceId] != null))
            {
                m_GraphDevice[par_GraphDeviceId].Dispose();
                m_GraphDevice[par_GraphDeviceId] = null;

                if (CfgFiles.DeleteDeviceInXmlConfigFile(par_GraphDeviceId) == true)
                {
                    Result = true;
                }
            }
            return Result;
            #endregion // Function_Code
        }

        /// <summary>
        /// Used only by the tranfert tool
        /// Allow to get the list of graphic object created by the tools
        /// </summary>
        /// <param name="par_LibDeviceCategory"></param>
        /// <param name="par_LibDeviceType"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<Int32> AC_GetExistingDevices(string par_LibDeviceCategory, string par_LibDeviceType)
        {
            #region Function_Code
            System.Collections.Generic.List<Int32> List         = new System.Collections.Generic.List<Int32>();
            GraphDevice GraphDeviceInfo                                  = null;
            // Scans every ID from 0 upward, so the returned list is in ascending order and is
            // empty when no device matches both category and type.
            for (int GraphicObjectId = 0; GraphicObjectId < MAX_NUMBER_OF_GRAPHIC_DEVICES; GraphicObjectId++)
            {
                GraphDeviceInfo                                          = m_GraphDevice[GraphicObjectId];
                if ((GraphDeviceInfo != null) && (GraphDeviceInfo.LibDeviceCategory == par_LibDeviceCategory) && (GraphDeviceInfo.LibDeviceType == par_LibDeviceType))
                {
                    List.Add(GraphicObjectId);
                }
            }
            return List;
            #endregion // Function_Code
        }

        /// <summary>
        /// Used Only yb the transfert tool
        /// This files allows the check the possible of nw device creation : 
        /// Ksx Object availables vs KNX object required by the device to create
        /// </summary>
        /// <param name="LibDeviceCategory"></param>
        /// <param name="LibDeviceType"></param>
        /// <returns></returns>
        public bool AC_CouldCreateDevice(string LibDeviceCategory, string LibDeviceType)
        {
            int NbrOfObject     = MAX_NUMBER_OF_KNX_OBJECTS;
            int NbrOfFreeObject = 0;
            // Applies the same capacity rule as the add methods: true when the library object
            // count of the type is no larger than the number of free KNX slots.
            NbrOfObject         = ReadLibrary.GetObjetctNumberInLibbrary(LibDeviceCategory, LibDeviceType);
            NbrOfFreeObject     = GetFreeObjectKnxAddressNumber();
            if (NbrOfObject <= NbrOfFreeObject)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Manual Modofication Function
        /// This function allow to get the object params from librray in string
        /// </summary>
        /// <param name="par_GraphDeviceId"></param>
        /// <param name="par_ParamName"></param>
        /// <returns></returns>
        public string AC_GetKnxObjectParameter(int par_GraphDeviceId, string par_ParamName)
        {
            int Idx                 = MAX_NUMBER_OF_OBJECT_PARAMETERS;
            // The device must exist, since the lookup runs on m_GraphDevice without a null check;
            // any index of 3 or more gives "ERROR".
            Idx                     = m_GraphDevice[par_GraphDeviceId].GetParamIdOfDevice(par_ParamName);
            if (Idx < MAX_NUMBER_OF_OBJECT_PARAMETERS)
            {
                    return m_GraphDevice[par_GraphDeviceId].Parameter[Idx].Value;
            }
            return "ERROR";
        }

        /// <summary>
        /// Manual Modification Function
        /// This function allow to modify the object parameter
        /// </summary>
        /// <returns></returns>        
        public bool AC_SetKnxObjectParameter(int par_GraphDeviceId, string par_ParamName, string par_ParamValue)
        {
            int Idx = MAX_NUMBER_OF_OBJECT_PARAMETERS;
            // Same precondition as the getter: the device must exist, and an unknown parameter
            // name returns false.
            Idx = m_GraphDevice[par_GraphDeviceId].GetParamIdOfDevice(par_ParamName);
            if (Idx >= MAX_NUMBER_OF_OBJECT_PARAMETERS)
            {
                return false;
            }

            // Only values listed in the library for this parameter are accepted; an accepted value
            // is stored on the device and then written to the XML configuration, whose own result
            // is not checked.
            if (ReadLibrary.ParamValueExistInList(m_GraphDevice[par_GraphDeviceId].LibDeviceCategory, m_GraphDevice[par_GraphDeviceId].LibDeviceType, Idx, par_ParamValue) == true)
            {
                m_GraphDevice[par_GraphDeviceId].Parameter[Idx].Value = par_ParamValue;
                CfgFiles.ModifyDeviceDeviceParamInXMlConfigFile(par_GraphDeviceId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Manual modification function
        /// Add an object KNX in the association list
        /// </summary>
        /// <param name="par_AddressKnx"></param>
        /// <param name="par_TypeKnxFormat"></param>
        /// <param name="par_ObjetDirection"></param>
        /// <returns></returns>       
        public bool KC_AddKnxObject(int par_AddressKnx, EObjectType par_TypeKnxFormat, bool par_ObjetDirection)
        {
            #region Function_Code
            bool ErrorFound = false;
            // The result is an error flag rather than a success flag: true for an address of 255
            // or more, otherwise the result of KC_RemoveKnxObjectLinks when DeleteAllGroupsAddress
            // is set, and false when it is not.
            if (par_AddressKnx < MAX_NUMBER_OF_KNX_OBJECTS)
            {
                if (DeleteAllGroupsAddress == true)
                {
                                        /* Delete all link in knx component with this Group Address */
                    ErrorFound = KC_RemoveKnxObjectLinks(par_AddressKnx);
                }
            }
            else
            {
                ErrorFound = true;
            }
            return ErrorFound;
            #endregion // Function_Code
        }

        /// <summary>
        /// This functions permit to remove the free a knx object and remove it in Knx Configurtion
        /// </summary>
        /// <param name="par_AddressKnx"></param>
        /// <returns></returns>
        public bool KC_RemoveKnxObjectLinks(int par_AddressKnx)
        {
            bool ErrorFound = false;
            return ErrorFound;
        }

        #region DAT_File_management_Function

        public ushort KC_ComputeCheckSum(byte[] BinaryFileDatas)
        {
            ushort CheckSum = 0;
            return CheckSum;
        }
        #endregion

        #region Software_Infos

        public string GetPhysicalAddress()
        {
            return "0.0.0";
        }

        // the addressing (programming) mode of the KNX interface, which answers each change with the mode changed event
        private bool m_AddressingMode;

        /// <summary>
        /// Returns the last value given to SetAddressingMode, false before any call.
        /// </summary>
        public bool GetAddressingMode()
        {
            return m_AddressingMode;
        }

        public void SetAddressingMode(bool AddressingMode)
        {
            // The mode is stored before the event is raised, so a subscriber calling
            // GetAddressingMode inside its handler already sees the new value.
            m_AddressingMode = AddressingMode;
            AddressingModeChangedEvtHandler(AddressingMode);
        }

        #region UC_2_Prepare_to_send_function

        public void TR_SetupEventGraphDeviceInfo(int GraphDeviceId, string DpName, string DpValue)
        {
            // One new thread per call, so two calls made close together can reach subscribers in
            // either order.
            if (RUNTIME_GRAPH_EVT != null)
            {
                new Thread(delegate()
                {
                    RUNTIME_GRAPH_EVT(this, new GRAPH_TX_EVTEventArgs(GRAPH_EVT_TYPES.KR_DEVICE_INFO, GraphDeviceId, DpName, DpValue));
                }).Start();
            }
        }
        /// <summary>
        ///  Interface Graphique cote Admin, declenche automatiquement 
        ///                                  ou sur action utilisateur (menu contextuel ou modif des valeur max,min,act,unit)
        /// </summary>
        /// <param name="GraphDeviceId"></param>
        /// <param name="DpName"></param>
        /// <param name="DpValue"></param>
        public void AR_GraphDeviceCmd(int GraphDeviceId, string DpName, string DpValue)
        {
            // Handles a value set from the graphic interface: the device ID must be in range, the
            // device must exist, the data point must resolve to an object, that object must have
            // ObjetDirection true, and the value must pass StringObjectValueIsOk. Failing any of
            // these ends the call silently, with only the debug log showing how far it got.
            int ObjectId = MAX_NUMBER_OF_KNX_OBJECTS;
            Log("AR_GraphDeviceCmd : entree");
            if (GraphDeviceId < MAX_NUMBER_OF_GRAPHIC_DEVICES)
            {
                Log("AR_GraphDeviceCmd : bon nombre");
                if (m_GraphDevice[GraphDeviceId] != null)
                {
                    Log("AR_GraphDeviceCmd : device instancie");
                    ObjectId                               = m_GraphDevice[GraphDeviceId].GetObjectIdofDevice(DpName);
                    // 255 from GetObjectIdofDevice is treated as "data point name not found".
                    if (ObjectId != MAX_NUMBER_OF_KNX_OBJECTS)
                    {
                        Log("AR_GraphDeviceCmd : ObjectId != MAX_NUMBER_OF_KNX_OBJECTS");
                        if (m_GraphDevice[GraphDeviceId].m_TrObject[ObjectId].ObjetDirection == true)
                        {
                            Log("AR_GraphDeviceCmd : Direction ok");
                            if (theUniqueInstance.ConvertFormat.StringObjectValueIsOk(m_GraphDevice[GraphDeviceId].m_TrObject[ObjectId].eisType, m_GraphDevice[GraphDeviceId].m_TrObject[ObjectId].ObjectTypeName, DpValue, m_GraphDevice[GraphDeviceId].m_TrObject[ObjectId].ObjectTypeKnxFormat) == true)
                            {
                                Log("AR_GraphDeviceCmd : Valeur ok");
                                // The new value is stored on the graphic object before sending,
                                // and KR_KnxObjectCmd then sends the object's ValueKnxFormat.
                                m_GraphDevice[GraphDeviceId].m_TrObject[ObjectId].Value = DpValue;
                                KR_KnxObjectCmd(GraphDeviceId, ObjectId);
                                Log("AR_GraphDeviceCmd : Apres envoi");
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The goal of this function is to forward data to the interface Knx which can forward it
        /// </summary>
        /// <param name="par_GraphDeviceId"></param>
        /// <param name="par_ObjectId"></param>
        public void KR_KnxObjectCmd(int par_GraphDeviceId, int par_ObjectId)
        {
            // Nothing is sent when the KNX formatted value does not have the size its EIS type and
            // format require; the caller must pass a device and object that exist, since none of
            // the lookups here are checked.
            if(theUniqueInstance.ConvertFormat.ObjectValueSizeIsOk(m_GraphDevice[par_GraphDeviceId].m_TrObject[par_ObjectId].eisType, m_GraphDevice[par_GraphDeviceId].m_TrObject[par_ObjectId].ValueKnxFormat.Length, m_GraphDevice[par_GraphDeviceId].m_TrObject[par_ObjectId].ObjectTypeKnxFormat) == false)
            {
                return;
            }
            // The value is written to the KNX object address locked for this graphic object when
            // its device was added.
            int KnxObjectId     = m_GraphDevice[par_GraphDeviceId].m_TrObject[par_ObjectId].AddressKnx;
            KnxBus.Bus.Write(KnxObjectId, m_GraphDevice[par_GraphDeviceId].m_TrObject[par_ObjectId].ValueKnxFormat);
        }

        #endregion

        public TranscoderKNX.EDisconnectionCause GetDisonnectionReason()
        {
            return TranscoderKNX.EDisconnectionCause.Other;
        }

        #endregion

        #region LOGGER
        /// <summary>
        /// Null by default, so both Log overloads write nothing until a logger is assigned here.
        /// </summary>
        public static ILog Log4Net
        {
            get
            {
                return _log;
            }
            set
            {
                _log = value;
            }
        }
        
        /// <summary>
        /// Written at debug level, and only when the logger has debug enabled.
        /// </summary>
        public static void Log(string message)
        {
            if (_log != null && _log.IsDebugEnabled)
            {
                _log.Debug(message);
            }
        }
        /// <summary>
        /// Written at error level together with the exception, and only when the logger has error
        /// enabled.
        /// </summary>
        public static void  Log(string message, Exception ex)
        {
            if (_log != null && _log.IsErrorEnabled)
            {
                _log.Error(message, ex);
            }
        }        
        #endregion


    }
}

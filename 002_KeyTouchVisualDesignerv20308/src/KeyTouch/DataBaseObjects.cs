/*
 * Indexes one project device and lets the rest of the program read and change it. The constructor
 * loads the device's communication objects, parameters, download parameters and group address tree
 * into dictionaries, reporting progress through a shared static percentage, and every later call
 * looks things up in those dictionaries. Object settings, object lengths and group associations
 * are changed through the project model, and any main, middle or sub group that does not exist yet
 * is created and added to the cached tree. Device memory is held in parameters named Memory_ plus
 * a number, each carrying four big-endian bytes, and GetMemoryData and SetMemoryData map a byte
 * range onto them. Bus access to the device needs OpenEIBConnection to succeed before
 * IsKeyTouchUpToDate, DownloadMemoryDataByEib or UploadMemoryDataFromEib can do anything, and
 * CloseEIBConnection releases it again; most methods report failure by returning false rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using EIBA.Interop.EtecDOM;
using EIBA.Interop.EtecFwk;
using EIBA.Interop.EtecHawk;
using EIBA.Interop.Falcon;

namespace KeyTouch
{
    internal class DataBaseObjects
    {
        // Variables de type statique
        // Public
        public static ProgressWindow loadingWindow;
        public static Thread showProgressBarThread;
        /// <summary>
        /// Guards privateProgressionPercent so the value can be read from one thread while another
        /// sets it.
        /// </summary>
        public static object progressLock = new object();
        // Private
        private static double privateProgressionPercent = 0;
        /// <summary>
        /// Loading milestones, in percent. The constructor covers the bands 0–10, 10–20, 20–30 and
        /// 30–40; the later milestones up to LoadingDonePercent are not set by this class's shown
        /// code.
        /// </summary>
        public static readonly double ObjectsIndexedPercent = 10; public static readonly double ParametersIndexedPercent = 20; public static readonly double DownloadParametersIndexedPercent = 30;
        public static readonly double GroupAddressesIndexedPercent = 40; public static readonly double FalconProcessCheckedPercent = 50; 
        public static readonly double WorkingDataClearedPercent = 65;
        public static readonly double BackupDirectoryCheckedPercent = 70; public static readonly double s71 = 70; 
        public static readonly double PlugInInitialisedPercent = 85;
        public static readonly double EibConfigurationReadPercent = 90; public static readonly double ConfiguratorRestartedPercent = 95; public static readonly double LoadingDonePercent = 100;
        /// <summary>
        /// A second, separate scale of milestones, again ending at 100, with StartPercent and
        /// EndPercent aliasing its 20–40 band.
        /// </summary>
        public static readonly double OldBackupDeletedPercent = 20; public static readonly double BinConfigReadPercent = 40; public static readonly double MemoryDataWrittenPercent = 60; 
        public static readonly double ObjectsInfoWrittenPercent = 80; public static readonly double WorkingDataBackedUpPercent = 90; public static readonly double ClosingDonePercent = 100; 
        public static readonly double StartPercent = OldBackupDeletedPercent; public static readonly double EndPercent = BinConfigReadPercent;     // ReadBinCfgFileFromConfigurator, between OldBackupDeletedPercent and BinConfigReadPercent

        // Variables de type privé
        // Constantes
        private static readonly byte MAX_OBJECTS = 254;
        /// <summary>
        /// Byte value that IsKeyTouchUpToDate compares against the single flag byte it reads from
        /// the device.
        /// </summary>
        private static readonly byte KEYTOUCHISUPTODATE = 255;
        /// <summary>
        /// Lowest memory address accepted by SetMemoryData and GetMemoryData; memory parameters are
        /// aligned in 4-byte blocks counted from this address.
        /// </summary>
        private static readonly ushort START_ADDR_FOR_MEM = 18688;
        /// <summary>
        /// Prefix of the parameter that holds an object's length, followed by the object number
        /// plus one.
        /// </summary>
        private static readonly string OBJET = "Objet_";
        /// <summary>
        /// Prefix of the parameters that each hold four bytes of device memory, followed by a
        /// number that rises by one per 4-byte block.
        /// </summary>
        private static readonly string MEMORY = "Memory_";
        private static readonly string UPDATEDBYKEYTOUCH = "UpdatedByKeyTouch";
        private static readonly string UNIQUENAME = "UniqueName";
        // Internals, visibles par la classe uniquement et dans l'assembly
        internal static readonly string COMMUNICATION_FLAG = "CommunicationEnabled";
        internal static readonly string READ_FLAG = "ReadEnabled";
        internal static readonly string TRANSMISSION_FLAG = "TransmissionEnabled";
        internal static readonly string UPDATE_FLAG = "UpdateEnabled";
        internal static readonly string WRITE_FLAG = "WriteEnabled";
        /// <summary>
        /// Object length as stored in the length parameter: each size is one more than the matching
        /// communication object length, and 0 marks an invisible object. Example: t_1BYTE = 8
        /// matches an object length of 7.
        /// </summary>
        internal enum tParamObjectLength : byte
        {
            t_Invisible = 0, t_1BIT = 1, t_2BIT = 2, t_3BIT = 3, t_4BIT = 4, t_5BIT = 5, t_6BIT = 6, t_7BIT = 7,
            /// <summary>
            /// t_5BYTE is 16 and sits out of numeric order, so the values cannot be compared to
            /// rank sizes.
            /// </summary>
            t_1BYTE = 8, t_2BYTE = 9, t_3BYTE = 10, t_4BYTE = 11, t_5BYTE = 16, t_6BYTE = 12, t_8BYTE = 13, t_10BYTE = 14,
            /// <summary>
            /// Error results: 254 from ToParamObjectLength for an unknown byte, 255 from
            /// GetObjectLength when the parameter is missing or unreadable.
            /// </summary>
            t_14BYTE = 15, t_ERROR_CORRESPONDING_LENGTH_UNSUPPORTED = 254, t_ERROR_CORRESPONDING_PARAMETER_NOT_FOUND = 255
        };
        /// <summary>
        /// Communication object lengths as the device object reports them; each value is its
        /// tParamObjectLength counterpart minus one.
        /// </summary>
        private enum tTrueObjectLength : byte
        {
            t_1BIT = 0, t_2BIT = 1, t_3BIT = 2, t_4BIT = 3, t_5BIT = 4, t_6BIT = 5, t_7BIT = 6,
            t_1BYTE = 7, t_2BYTE = 8, t_3BYTE = 9, t_4BYTE = 10, t_5BYTE = 15, t_6BYTE = 11, t_8BYTE = 12, t_10BYTE = 13,
            t_14BYTE = 14
        } ;

        // Variables de type privé
        private IDeviceCommunicationObjects DeviceObjects;
        /// <summary>
        /// Every communication object keyed by (number, length), so the same number may appear once
        /// per length; the setters pick the object whose length matches the requested one.
        /// </summary>
        private Dictionary<KeyValuePair<short, short>, IDeviceCommunicationObject> m_deviceObjectsByNumberAndLength;
        /// <summary>
        /// Only objects that were visible at construction, keyed by number; later visibility
        /// changes do not update it, and a second visible object with the same number would make
        /// the constructor throw.
        /// </summary>
        private Dictionary<short, IDeviceCommunicationObject> m_visibleDeviceObjectsByNumber;
        private IDeviceParameters DeviceParameters;
        /// <summary>
        /// Device parameters keyed by the unique number of their underlying parameter;
        /// SetMemoryData and GetMemoryData use it to go from a download parameter to its device
        /// parameter.
        /// </summary>
        private Dictionary<int, IDeviceParameter> m_deviceParametersByUniqueNumber;
        /// <summary>
        /// Device parameters keyed by name; holds the Objet_, Memory_ and UniqueName parameters
        /// used below.
        /// </summary>
        private Dictionary<string, IDeviceParameter> m_deviceParametersByParameterName;
        /// <summary>
        /// Download parameters keyed by memory address; the memory methods look up the aligned
        /// start address here.
        /// </summary>
        private Dictionary<int, IDownloadParameter> m_downloadParametersByAddress;
        /// <summary>
        /// Download parameters keyed by name; IsKeyTouchUpToDate uses it to find the flag's
        /// address.
        /// </summary>
        private Dictionary<string, IDownloadParameter> m_downloadParametersByName;
        /// <summary>
        /// Three-level tree: main group number → (main group, middle group number → (middle group,
        /// sub number → group address)). It is filled by the constructor and extended whenever an
        /// association needs a group that does not exist yet.
        /// </summary>
        private Dictionary<byte, KeyValuePair<IMainGroup, Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>>>> m_groupAddressesByComponents;
        /// <summary>
        /// Non-null only while a bus connection opened by OpenEIBConnection is in place; the bus
        /// methods return false when it is null.
        /// </summary>
        private IMemoryAccess _ptrMemoryAccess;
        private IMemoryAccess2 _ptrMemoryAccess2;
        /// <summary>
        /// Connection parameters and interface guid saved by OpenFalconConnectionManager and passed
        /// to Open2 when the connection is opened.
        /// </summary>
        private String sConnectionParameter;
        private Guid m_guidEdi;

        // Accesseurs
        public static double ProgressionPercent
        {
            // Reads the value under the lock so a polling thread never sees a torn double.
            get { lock (progressLock) { return privateProgressionPercent; } }
            set { lock (progressLock) { privateProgressionPercent = value; }
                // The window is stepped outside the lock, using the value passed in rather than
                // the stored one.
                try
                {
                    // Truncates to int, so 7.9 percent shows as 7.
                    loadingWindow.StepTo((int)value);
                }
                catch
                {
                }
            }
        }

        // Constructeurs et destructeurs
        internal DataBaseObjects()
        {
            // Count of items handled in the current stage; it is reset to 0 before each stage so
            // each band is filled from its start.
            double progressionPercent = 0;

            // Every index below comes from this single device instance, read once here.
            IDevice EibDevice = TheDevice.Instance().EibDevice;
            DeviceObjects = EibDevice.DeviceCommunicationObjects;
            m_deviceObjectsByNumberAndLength = new Dictionary<KeyValuePair<short, short>, IDeviceCommunicationObject>(DeviceObjects.Count);
            m_visibleDeviceObjectsByNumber = new Dictionary<short, IDeviceCommunicationObject>();
            // Any failure here, such as two objects sharing a number and length, throws out of the
            // constructor, since no step of it is wrapped in try.
            foreach (IDeviceCommunicationObject DeviceObject in DeviceObjects)
            {
				progressionPercent++;
				// Objects fill 0 to ObjectsIndexedPercent. With 50 objects, after the 25th the
				// value is 10 * 25 / 50 = 5. The counter is incremented first, so the division
				// never runs with a zero count.
				ProgressionPercent = ObjectsIndexedPercent * progressionPercent / DeviceObjects.Count;
				m_deviceObjectsByNumberAndLength.Add(new KeyValuePair<short, short>(DeviceObject.CommunicationObjectNumber, DeviceObject.CommunicationObjectLength), DeviceObject);
                // Only visible objects can later be read by GetObjectProperties or given addresses
                // by SetObjectGroupAddresses.
                if (DeviceObject.Visible) { m_visibleDeviceObjectsByNumber.Add(DeviceObject.CommunicationObjectNumber, DeviceObject); }
            }
            ProgressionPercent = ObjectsIndexedPercent;
            progressionPercent = 0;
            DeviceParameters = EibDevice.DeviceParameters;
            m_deviceParametersByParameterName = new Dictionary<string, IDeviceParameter>(DeviceParameters.Count);
            m_deviceParametersByUniqueNumber = new Dictionary<int, IDeviceParameter>(DeviceParameters.Count);
            foreach (IDeviceParameter DeviceParameter in DeviceParameters)
            {
				progressionPercent++;
				// Parameters fill the 10–20 band. With 40 parameters, after the 10th the value is
				// 10 + 10 * 10 / 40 = 12.5.
				ProgressionPercent = ObjectsIndexedPercent + (ParametersIndexedPercent - ObjectsIndexedPercent) * progressionPercent / DeviceParameters.Count;
				// A parameter name or unique number seen twice throws from Add and aborts
				// construction.
				m_deviceParametersByParameterName.Add(DeviceParameter.Parameter.Name, DeviceParameter);
                m_deviceParametersByUniqueNumber.Add(DeviceParameter.Parameter.UniqueNumber, DeviceParameter);
            }
            ProgressionPercent = ParametersIndexedPercent;
            progressionPercent = 0;
            // Download parameters fill the 20–30 band; two with the same address or name throw
            // from Add.
            m_downloadParametersByAddress = new Dictionary<int, IDownloadParameter>(EibDevice.ApplicationProgram.DownloadParameters.Count);
            m_downloadParametersByName = new Dictionary<string, IDownloadParameter>(EibDevice.ApplicationProgram.DownloadParameters.Count);
            foreach (IDownloadParameter DownloadParameter in EibDevice.ApplicationProgram.DownloadParameters)
            {
				progressionPercent++;
				ProgressionPercent = ParametersIndexedPercent + (DownloadParametersIndexedPercent - ParametersIndexedPercent) * progressionPercent / EibDevice.ApplicationProgram.DownloadParameters.Count;
				m_downloadParametersByAddress.Add(DownloadParameter.Address, DownloadParameter);
                m_downloadParametersByName.Add(DownloadParameter.Name, DownloadParameter);
            }
            ProgressionPercent = DownloadParametersIndexedPercent;
            progressionPercent = 0;
            // Group addresses fill the 30–40 band, advancing once per main group whatever the
            // number of middle groups and addresses inside it.
            m_groupAddressesByComponents = new Dictionary<byte, KeyValuePair<IMainGroup, Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>>>>(TheDevice.Instance().EibDevice.Project.MainGroups.Count);
            foreach (IMainGroup CurrentMainGroup in EibDevice.Project.MainGroups)
            {
				progressionPercent++;
				ProgressionPercent = DownloadParametersIndexedPercent + (GroupAddressesIndexedPercent - DownloadParametersIndexedPercent) * progressionPercent / EibDevice.Project.MainGroups.Count;
				// Pauses 200 ms per main group, so this stage takes at least 200 ms times the
				// number of main groups.
				Thread.Sleep(200);
                KeyValuePair<IMainGroup, Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>>> NewMainGroupKVP = new KeyValuePair<IMainGroup, Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>>>(
                    CurrentMainGroup, new Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>>(CurrentMainGroup.MiddleGroups.Count));
                // Keys are obtained by parsing the group's Address text as a byte; a value outside
                // 0–255 or non-numeric text throws and aborts construction.
                m_groupAddressesByComponents.Add(byte.Parse(CurrentMainGroup.Address.ToString()), NewMainGroupKVP);
                foreach (IMiddleGroup CurrentMiddleGroup in CurrentMainGroup.MiddleGroups)
                {
                    KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>> NewMiddleGroupKVP = new KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>(
                        CurrentMiddleGroup, new Dictionary<byte, IGroupAddress>(CurrentMiddleGroup.GroupAddresses.Count));
                    NewMainGroupKVP.Value.Add(byte.Parse(CurrentMiddleGroup.Address.ToString()), NewMiddleGroupKVP);
                    foreach (IGroupAddress CurrentGroupAddress in CurrentMiddleGroup.GroupAddresses)
                    {
                        // Sub group numbers are parsed the same way; a duplicate address within
                        // one middle group throws from Add.
                        NewMiddleGroupKVP.Value.Add(byte.Parse(CurrentGroupAddress.Address.ToString()), CurrentGroupAddress);
                    }
                }
            }
            // Sets the band's end exactly, as the running quotient may stop just short of it.
            ProgressionPercent = GroupAddressesIndexedPercent;
        }

        // Accesseurs
        private tParamObjectLength ToParamObjectLength(byte cByte)
        {
            // Returns the byte unchanged as an enum if it is one of the 17 sizes 0–16, otherwise
            // the unsupported-length error. Example: 12 gives t_6BYTE, 17 or 255 gives
            // t_ERROR_CORRESPONDING_LENGTH_UNSUPPORTED.
            switch (cByte)
            {
                case (byte)tParamObjectLength.t_Invisible:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_1BIT:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_2BIT:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_3BIT:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_4BIT:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_5BIT:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_6BIT:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_7BIT:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_1BYTE:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_2BYTE:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_3BYTE:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_4BYTE:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_5BYTE:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_6BYTE:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_8BYTE:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_10BYTE:
                    return (tParamObjectLength)cByte;
                case (byte)tParamObjectLength.t_14BYTE:
                    return (tParamObjectLength)cByte;
                default:
                    return tParamObjectLength.t_ERROR_CORRESPONDING_LENGTH_UNSUPPORTED;
            }
        }

        /// <summary>
        /// Writes the requested length into the object's length parameter. Returns false when the
        /// parameter does not exist or the write throws; only numbers above 254 throw to the
        /// caller.
        /// </summary>
        private bool SetObjectLength(byte cObjNr, tParamObjectLength tLength)
        {
            if (cObjNr > MAX_OBJECTS) { throw new ArgumentOutOfRangeException("cObjNr", "Object number must be smaller than or equal to " + MAX_OBJECTS); }
            try
            {
                IDeviceParameter CorrespondingParamObjLength;
                // The parameter name uses the number plus one, so object 0 uses Objet_1 and object
                // 254 uses Objet_255.
                if (this.m_deviceParametersByParameterName.TryGetValue(OBJET + (cObjNr + 1), out CorrespondingParamObjLength))
                {
                    CorrespondingParamObjLength.Value = tLength; // object length
                    return true;
                }
            }
                #pragma warning disable 0168
            catch (Exception doNothing) { }
                #pragma warning restore 0168
            // Reached when the parameter is missing or the write threw.
            return false;
        }

        /// <summary>
        /// Reads an object's length from its length parameter; both a missing parameter and a value
        /// that cannot be parsed give t_ERROR_CORRESPONDING_PARAMETER_NOT_FOUND.
        /// </summary>
        private tParamObjectLength GetObjectLength(byte cObjNr)
        {
            if (cObjNr > MAX_OBJECTS) { throw new ArgumentOutOfRangeException("cObjNr", "Object number must be smaller than or equal to " + MAX_OBJECTS); }
            try
            {
                IDeviceParameter CorrespondingParamObjLength;
                if (this.m_deviceParametersByParameterName.TryGetValue(OBJET + (cObjNr + 1), out CorrespondingParamObjLength))
                {
                    // The value is parsed as a byte through its text, so a value above 255 throws
                    // here and is reported as not found.
                    return ToParamObjectLength(byte.Parse(CorrespondingParamObjLength.Value.ToString()));
                }
            }
                #pragma warning disable 0168
            catch (Exception doNothing) { }
                #pragma warning restore 0168
            return tParamObjectLength.t_ERROR_CORRESPONDING_PARAMETER_NOT_FOUND;
        }

        /// <summary>
        /// Checks the three-level main/middle/sub text form that the association code below
        /// expects; it returns false whenever two-level addresses are in use.
        /// </summary>
        private static bool IsValidGroupAddress(string sGroupAddress)
        {
            // Spaces are removed before splitting on '/', so " 1 / 2 / 3 " becomes "1", "2", "3".
            string[] Components = sGroupAddress.Replace(" ", "").Split(new char[] { '/' });
            byte mainGroupNumber, middleGroupNumber, subGroupNumber;
            // Needs exactly three parts, main 0–15, middle 0–7 and sub 0–255. Examples: "1/2/3" is
            // valid; "16/0/0", "1/8/0", "1/2" and "1/2/256" are not.
            return Components.Length == 3 && !Ets3Helper.UsesTwoLevelGroupaddresses
                && byte.TryParse(Components[0], out mainGroupNumber) && mainGroupNumber <= 15 && byte.TryParse(Components[1], out middleGroupNumber) && middleGroupNumber <= 7 && byte.TryParse(Components[2], out subGroupNumber);
        }

        // Propriétés
        /*
         * La fonction ne spécifie pas la longueur souhaitée des objets, si la longueur est changée par programme, alors le masque de saisie il faut le recréer
         * S'il est impossible de changer la longueur des objets pour une raison ou pour une autre alors la fonction retourne la valeur false
         */
        internal bool SetObjectProperties(byte cObjNr, Dictionary<String, bool> dCommunicationFlags, tParamObjectLength cLength, string sDescription, string sName)
        {
            // The range check sits inside the try, so an object number above 254 returns false
            // here instead of throwing.
            try
            {
                if (cObjNr > MAX_OBJECTS) { throw new ArgumentOutOfRangeException("cObjNr", "Object number must be smaller than or equal to " + MAX_OBJECTS); }
                // The length is written first because the object lookup below is keyed by length;
                // if no object matches after that, the length parameter keeps its new value and
                // false is returned.
                if (!SetObjectLength(cObjNr, cLength)) return false;
                IDeviceCommunicationObject DeviceObject;
                // The key's length is the requested size minus one. Example: object 3 with t_2BYTE
                // (9) is looked up as (3, 8).
                if (m_deviceObjectsByNumberAndLength.TryGetValue(new KeyValuePair<short, short>(cObjNr, (short)(((byte)cLength) - 1)), out DeviceObject))
                {
                    bool value;
                    // A flag missing from the dictionary leaves the object's current setting; the
                    // READ_FLAG entry is never read, as read is always forced off.
                    if (dCommunicationFlags.TryGetValue(COMMUNICATION_FLAG, out value)) DeviceObject.CommunicationEnabled = value;
                    DeviceObject.ReadEnabled = false; // Résolution de l'incident de communication Keytouch-ETS, enable dès qu'une action permettant de lire un groupe
                    if (dCommunicationFlags.TryGetValue(TRANSMISSION_FLAG, out value)) DeviceObject.TransmissionEnabled = value;
                    if (dCommunicationFlags.TryGetValue(UPDATE_FLAG, out value)) DeviceObject.UpdateEnabled = value;
                    if (dCommunicationFlags.TryGetValue(WRITE_FLAG, out value)) DeviceObject.WriteEnabled = value;
                    // Description and name are always overwritten, with null if the caller passes
                    // null.
                    DeviceObject.Description = sDescription;
                    DeviceObject.Name = sName;
                    return true;
                }
            }
                #pragma warning disable 0168
                catch (Exception doNothing) { }
                #pragma warning restore 0168
            return false;
        }
        /// <summary>
        /// Fills the outputs from the visible object with this number; when none is found or an
        /// exception occurs, false is returned with an empty flag dictionary, t_Invisible and null
        /// strings.
        /// </summary>
        internal bool GetObjectProperties(byte cObjNr, 
                out Dictionary<String, bool> dCommunicationFlags, out tParamObjectLength cLength, out string sFunction, out string sDescription, out string sName, out string sAssoc)
        {
            if (cObjNr > MAX_OBJECTS) { throw new ArgumentOutOfRangeException("cObjNr", "Object number must be smaller than or equal to " + MAX_OBJECTS); }
            // Defaults are set before the try so every out value is assigned even on failure.
            dCommunicationFlags = new Dictionary<String, bool>();
            cLength = tParamObjectLength.t_Invisible;
            sFunction = null;
            sDescription = null;
            sName = null;
            sAssoc = null;
            try
            {
                IDeviceCommunicationObject DeviceObject;
                // Uses the visible-object snapshot taken at construction, so an object made
                // visible since then is not found.
                if (m_visibleDeviceObjectsByNumber.TryGetValue(cObjNr, out DeviceObject))
                {
                    dCommunicationFlags.Add(COMMUNICATION_FLAG, DeviceObject.CommunicationEnabled);
                    // Read is always reported as false, matching the setters, which always switch
                    // it off.
                    dCommunicationFlags.Add(READ_FLAG, false);
                    dCommunicationFlags.Add(TRANSMISSION_FLAG, DeviceObject.TransmissionEnabled);
                    dCommunicationFlags.Add(UPDATE_FLAG, DeviceObject.UpdateEnabled);
                    dCommunicationFlags.Add(WRITE_FLAG, DeviceObject.WriteEnabled);
                    // Converts back by adding one. Example: an object length of 7 gives t_1BYTE
                    // (8).
                    cLength = (tParamObjectLength)(DeviceObject.CommunicationObjectLength + 1);
                    sFunction = DeviceObject.CommunicationObjectFunction;
                    sDescription = DeviceObject.Description;
                    sName = DeviceObject.Name;
                    sAssoc = DeviceObject.AssociationsText;
                    return true;
                }
            }
#pragma warning disable 0168
            catch (Exception doNothing) { }
#pragma warning restore 0168
            return false;
        }
        /// <summary>
        /// Same as the overload above, then replaces the object's group associations with the given
        /// addresses. When the object has no association collection, the addresses are ignored and
        /// true is returned.
        /// </summary>
        internal bool SetObjectProperties(byte cObjNr, Dictionary<String, bool> dCommunicationFlags, tParamObjectLength cLength, string sDescription, string sName, List<string> lGroupAddresses)
        {
            try
            {
                if (cObjNr > MAX_OBJECTS) { throw new ArgumentOutOfRangeException("cObjNr", "Object number must be smaller than or equal to " + MAX_OBJECTS); }
                if (!SetObjectLength(cObjNr, cLength)) return false;
                IDeviceCommunicationObject DeviceObject;
                if (m_deviceObjectsByNumberAndLength.TryGetValue(new KeyValuePair<short, short>(cObjNr, (short)(((byte)cLength) - 1)), out DeviceObject))
                {
                    bool value;
                    if (dCommunicationFlags.TryGetValue(COMMUNICATION_FLAG, out value)) DeviceObject.CommunicationEnabled = value;
                    DeviceObject.ReadEnabled = false; // Résolution de l'incident de communication Keytouch-ETS, enable dès qu'une action permettant de lire un groupe
                    if (dCommunicationFlags.TryGetValue(TRANSMISSION_FLAG, out value)) DeviceObject.TransmissionEnabled = value;
                    if (dCommunicationFlags.TryGetValue(UPDATE_FLAG, out value)) DeviceObject.UpdateEnabled = value;
                    if (dCommunicationFlags.TryGetValue(WRITE_FLAG, out value)) DeviceObject.WriteEnabled = value;
                    DeviceObject.Description = sDescription;
                    DeviceObject.Name = sName;
                    // With an empty list, every existing association is removed and none is added.
                    if (DeviceObject.Associations != null)
                    {
                        // All addresses are checked before any association is deleted, so an
                        // invalid one leaves the old associations in place, although flags, name
                        // and description are already changed. Deletion then runs from the last
                        // index down to 1, so removing one entry does not shift the indices still
                        // to visit.
                        foreach (string sGroupAddress in lGroupAddresses) { if (!IsValidGroupAddress(sGroupAddress)) { return false; } }
                        // Suppression des anciennes associations de groupe, puis création d'un nouveau lot
                        for (int i = DeviceObject.Associations.Count; i >= 1; i--) { ((IAssociation)DeviceObject.Associations[i]).Delete(); }
                        for (int i = 0; i < lGroupAddresses.Count; i++)
                        {
                            // Each address is split again to get its three numbers, using the same
                            // rules as IsValidGroupAddress.
                            string[] Components = lGroupAddresses[i].Replace(" ", "").Split(new char[] { '/' });
                            if (Components.Length == 3 && !Ets3Helper.UsesTwoLevelGroupaddresses)
                            {
                                byte mainGroupNumber, middleGroupNumber, subGroupNumber;
                                if (!byte.TryParse(Components[0], out mainGroupNumber) || mainGroupNumber > 15 || !byte.TryParse(Components[1], out middleGroupNumber) || middleGroupNumber > 7 || !byte.TryParse(Components[2], out subGroupNumber)) { return false; }
                                // Finds the deepest level already cached and creates the rest.
                                // Example: for "2/3/10" with no main group 2, main group 2, middle
                                // group 3 and sub group 10 are all created in the project and
                                // cached in one step.
                                if (!m_groupAddressesByComponents.ContainsKey(mainGroupNumber))
                                {
                                    // Le groupe principal n'existe pas, on le crée ainsi que ses enfants et celui qui doit être affecté
                                    IMainGroup NewMainGroup = TheDevice.Instance().EibDevice.Project.MainGroups.Add(Components[0], null);
                                    IMiddleGroup NewMiddleGroup = NewMainGroup.MiddleGroups.Add(Components[1], null);
                                    Dictionary<byte, IGroupAddress> NewGroupAddressDictionary = new Dictionary<byte, IGroupAddress>(1) { { subGroupNumber, NewMiddleGroup.GroupAddresses.Add(Components[2], null) } };
                                    Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>> NewMiddleGroupDictionary = new Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>>(1) {
                                        { middleGroupNumber, new KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>(NewMiddleGroup, NewGroupAddressDictionary) } };
                                    // The cache is updated together with the project so later
                                    // addresses in the same list find the new groups instead of
                                    // creating them again.
                                    m_groupAddressesByComponents.Add(mainGroupNumber, new KeyValuePair<IMainGroup, Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>>>(NewMainGroup, NewMiddleGroupDictionary));
                                }
                                else if (!m_groupAddressesByComponents[mainGroupNumber].Value.ContainsKey(middleGroupNumber))
                                {
                                    // Le groupe intermédiaire n'existe pas, on le crée ainsi que ses enfants et celui qui doit être affecté
                                    IMiddleGroup NewMiddleGroup = m_groupAddressesByComponents[mainGroupNumber].Key.MiddleGroups.Add(Components[1], null);
                                    // Main group exists but the middle group does not: the middle
                                    // group and the sub group are created under the cached main
                                    // group.
                                    Dictionary<byte, IGroupAddress> NewGroupAddressDictionary = new Dictionary<byte, IGroupAddress>(1) { { subGroupNumber, NewMiddleGroup.GroupAddresses.Add(Components[2], null) } };
                                    m_groupAddressesByComponents[mainGroupNumber].Value.Add(middleGroupNumber, new KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>(NewMiddleGroup, NewGroupAddressDictionary));
                                }
                                else if (!m_groupAddressesByComponents[mainGroupNumber].Value[middleGroupNumber].Value.ContainsKey(subGroupNumber))
                                {
                                    // Le groupe n'existe pas, on le crée et on l'affecte
                                    m_groupAddressesByComponents[mainGroupNumber].Value[middleGroupNumber].Value.Add(subGroupNumber, m_groupAddressesByComponents[mainGroupNumber].Value[middleGroupNumber].Key.GroupAddresses.Add(Components[2], null));
                                }
                                // At this point all three levels are cached, so the lookup cannot
                                // miss.
                                DeviceObject.Associations.Add(m_groupAddressesByComponents[mainGroupNumber].Value[middleGroupNumber].Value[subGroupNumber]);
                            }
                            else { return false; }
                        }
                    }
                    // Also reached when the object has no association collection, so true does not
                    // mean any address was assigned.
                    return true;
                }
            }
#pragma warning disable 0168
            catch (Exception doNothing) { }
#pragma warning restore 0168
            return false;
        }

        /// <summary>
        /// Replaces only the group associations of a visible object, without touching length, flags
        /// or names. Unlike SetObjectProperties, it returns false when the object has no
        /// association collection; numbers above 254 throw, as the check sits outside the try.
        /// </summary>
        internal bool SetObjectGroupAddresses(byte cObjNr, List<string> lGroupAddresses)
        {
            if (cObjNr > MAX_OBJECTS) { throw new ArgumentOutOfRangeException("cObjNr", "Object number must be smaller than or equal to " + MAX_OBJECTS); }
            try
            {
                IDeviceCommunicationObject DeviceObject;
                // Uses the visible-object snapshot taken at construction.
                if (m_visibleDeviceObjectsByNumber.TryGetValue(cObjNr, out DeviceObject))
                {
                    if (DeviceObject.Associations != null)
                    {
                        // Validation runs before any deletion, so one bad address leaves every
                        // existing association untouched.
                        foreach (string sGroupAddress in lGroupAddresses) { if (!IsValidGroupAddress(sGroupAddress)) { return false; } }
                        // Suppression des anciennes associations de groupe, puis création d'un nouveau lot
                        for (int i = DeviceObject.Associations.Count; i >= 1; i--) { ((IAssociation)DeviceObject.Associations[i]).Delete(); }
                        for (int i = 0; i < lGroupAddresses.Count; i++)
                        {
                            string[] Components = lGroupAddresses[i].Replace(" ", "").Split(new char[] { '/' });
                            if (Components.Length == 3 && !Ets3Helper.UsesTwoLevelGroupaddresses)
                            {
                                byte mainGroupNumber, middleGroupNumber, subGroupNumber;
                                if (!byte.TryParse(Components[0], out mainGroupNumber) || mainGroupNumber > 15 || !byte.TryParse(Components[1], out middleGroupNumber) || middleGroupNumber > 7 || !byte.TryParse(Components[2], out subGroupNumber)) { return false; }
                                if (!m_groupAddressesByComponents.ContainsKey(mainGroupNumber))
                                {
                                    // Le groupe principal n'existe pas, on le crée ainsi que ses enfants et celui qui doit être affecté
                                    IMainGroup NewMainGroup = TheDevice.Instance().EibDevice.Project.MainGroups.Add(Components[0], null);
                                    IMiddleGroup NewMiddleGroup = NewMainGroup.MiddleGroups.Add(Components[1], null);
                                    Dictionary<byte, IGroupAddress> NewGroupAddressDictionary = new Dictionary<byte, IGroupAddress>(1) { { subGroupNumber, NewMiddleGroup.GroupAddresses.Add(Components[2], null) } };
                                    Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>> NewMiddleGroupDictionary = new Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>>(1) { { middleGroupNumber, new KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>(NewMiddleGroup, NewGroupAddressDictionary) } };
                                    m_groupAddressesByComponents.Add(mainGroupNumber, new KeyValuePair<IMainGroup, Dictionary<byte, KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>>>(NewMainGroup, NewMiddleGroupDictionary));
                                }
                                else if (!m_groupAddressesByComponents[mainGroupNumber].Value.ContainsKey(middleGroupNumber))
                                {
                                    // Le groupe intermédiaire n'existe pas, on le crée ainsi que ses enfants et celui qui doit être affecté
                                    IMiddleGroup NewMiddleGroup = m_groupAddressesByComponents[mainGroupNumber].Key.MiddleGroups.Add(Components[1], null);
                                    Dictionary<byte, IGroupAddress> NewGroupAddressDictionary = new Dictionary<byte, IGroupAddress>(1) { { subGroupNumber, NewMiddleGroup.GroupAddresses.Add(Components[2], null) } };
                                    m_groupAddressesByComponents[mainGroupNumber].Value.Add(middleGroupNumber, new KeyValuePair<IMiddleGroup, Dictionary<byte, IGroupAddress>>(NewMiddleGroup, NewGroupAddressDictionary));
                                }
                                else if (!m_groupAddressesByComponents[mainGroupNumber].Value[middleGroupNumber].Value.ContainsKey(subGroupNumber))
                                {
                                    // Le groupe n'existe pas, on le crée et on l'affecte
                                    m_groupAddressesByComponents[mainGroupNumber].Value[middleGroupNumber].Value.Add(subGroupNumber, m_groupAddressesByComponents[mainGroupNumber].Value[middleGroupNumber].Key.GroupAddresses.Add(Components[2], null));
                                }
                                // Adds the association using the cached group, whether it existed
                                // before or was created in the branch above.
                                DeviceObject.Associations.Add(m_groupAddressesByComponents[mainGroupNumber].Value[middleGroupNumber].Value[subGroupNumber]);
                            }
                            else { return false; }
                        }
                        // An empty list ends here with all old associations removed.
                        return true;
                    }
                }
            }
#pragma warning disable 0168
            catch (Exception doNothing) { }
#pragma warning restore 0168
            return false;
        }

        /*
         * Si une exception a lieu, et/ou si l'objet contient aucun groupe d'adresse, alors la fonction retourne un tableau vide
         */
        internal bool GetObjectGroupAddresses(byte cObjNr, out List<String> lGroupAddresses)
        {
            if (cObjNr > MAX_OBJECTS) { throw new ArgumentOutOfRangeException("cObjNr", "Object number must be smaller than or equal to " + MAX_OBJECTS); }
            // Starts with an empty list so the out value is defined even when false is returned.
            lGroupAddresses = new List<String>();
            try
            {
                IDeviceCommunicationObject DeviceObject;
                if (m_visibleDeviceObjectsByNumber.TryGetValue(cObjNr, out DeviceObject))
                {
                    if (DeviceObject.AssociationsText != null)
                    {
                        // Entries are split on commas only and are not trimmed, so any spaces in
                        // the association text stay in the returned strings.
                        lGroupAddresses = new List<String>(DeviceObject.AssociationsText.Split(new char[] { ',' }));
                        return true;
                    }
                }
            }
#pragma warning disable 0168
            catch (Exception doNothing) { }
#pragma warning restore 0168
            return false;
        }

        /// <summary>
        /// Writes a byte range into the Memory_ parameters, each of which holds four bytes of
        /// memory in big-endian order. The first and last parameters are read, patched and written
        /// back, and the ones between are overwritten whole. Returns false if the aligned start has
        /// no download parameter, its device parameter is not found, or the first or last value is
        /// null.
        /// </summary>
        internal bool SetMemoryData(ushort iStartAddress, byte[] aData)
        {
            // Only addresses below the base are rejected; the check sits outside any try, so it
            // throws to the caller.
            if (iStartAddress < START_ADDR_FOR_MEM) { throw new ArgumentOutOfRangeException("iStartAddress", "Start address must be greater than " + START_ADDR_FOR_MEM); }
            IDownloadParameter FirstDownloadParameter;
            // Rounds the address down to its 4-byte block. Example: 18694 is 6 past the base, 6 %
            // 4 = 2, so the block at 18692 is looked up.
            if (m_downloadParametersByAddress.TryGetValue((ushort)(iStartAddress - (iStartAddress - START_ADDR_FOR_MEM) % 4), out FirstDownloadParameter))
            {
                IDeviceParameter FirstDeviceParameter;
                if (m_deviceParametersByUniqueNumber.TryGetValue(FirstDownloadParameter.UIParameter.UniqueNumber, out FirstDeviceParameter))
                {
                    // First parameter
                    ushort FirstMemoryParameterNumber = ushort.Parse(FirstDeviceParameter.Name.Substring(MEMORY.Length));
                    // The number after Memory_ in the found parameter's name is the first block;
                    // later blocks are taken as that number plus one, two, and so on.
                    if (m_deviceParametersByParameterName[MEMORY + FirstMemoryParameterNumber].Value == null) { return false; }
                    // The stored int is turned into bytes and reversed on little-endian machines,
                    // so index 0 is the byte at the lowest address.
                    byte[] temp4bValues = BitConverter.GetBytes(int.Parse(m_deviceParametersByParameterName[MEMORY + FirstMemoryParameterNumber].Value.ToString()));
                    if (BitConverter.IsLittleEndian) { Array.Reverse(temp4bValues); }
                    // Fills the first block from its offset to its end, or less if the data is
                    // shorter. Example: offset 2 with 7 bytes copies 2 bytes into positions 2 and
                    // 3.
                    Array.Copy(
                        aData, 0,
                        temp4bValues, (iStartAddress - START_ADDR_FOR_MEM) % 4, Math.Min(4 - (iStartAddress - START_ADDR_FOR_MEM) % 4, aData.Length));
                    if (BitConverter.IsLittleEndian) { Array.Reverse(temp4bValues); }       // toutes les valeurs int32 de la memoire du device sont big endian
                    m_deviceParametersByParameterName[MEMORY + FirstMemoryParameterNumber].Value = BitConverter.ToInt32(temp4bValues, 0);
                    // The loop below writes a full block while that block ends before the data
                    // does. Continuing the example (first block 5, offset 2, 7 bytes), block 6
                    // takes data bytes 2–5, then block 7 fails the test because it would end at
                    // 10.
                    ushort i;
                    // Middle parameter(s)
                    for (i = (ushort)(FirstMemoryParameterNumber + 1); (i - FirstMemoryParameterNumber + 1) * 4 - (iStartAddress - START_ADDR_FOR_MEM) % 4 < aData.Length; i++)
                    {
                        // Middle blocks are overwritten entirely, so their old values are never
                        // read.
                        Array.Copy(
                            aData, (i - FirstMemoryParameterNumber) * 4 - (iStartAddress - START_ADDR_FOR_MEM) % 4,
                            temp4bValues, 0, temp4bValues.Length);
                        if (BitConverter.IsLittleEndian) { Array.Reverse(temp4bValues); }   // toutes les valeurs int32 de la memoire du device sont big endian      
                        m_deviceParametersByParameterName[MEMORY + i].Value = BitConverter.ToInt32(temp4bValues, 0);
                    }
                    // Last parameter
                    if (m_deviceParametersByParameterName[MEMORY + i].Value == null) { return false; }
                    // The block after the last full one is always read and written back, even when
                    // no data byte lands in it, so it must exist and have a value.
                    temp4bValues = BitConverter.GetBytes(int.Parse(m_deviceParametersByParameterName[MEMORY + i].Value.ToString()));
                    if (BitConverter.IsLittleEndian) { Array.Reverse(temp4bValues); } // toutes les valeurs int32 de la memoire du device sont big endian 
                    // Copies the remaining bytes to the start of the last block. In the example,
                    // data byte 6 goes to position 0 of block 7, giving 2 + 4 + 1 = 7 bytes.
                    Array.Copy(
                        aData, (i - FirstMemoryParameterNumber) * 4 - (iStartAddress - START_ADDR_FOR_MEM) % 4,
                        temp4bValues, 0, Math.Max(0, aData.Length - ((i - FirstMemoryParameterNumber) * 4 - (iStartAddress - START_ADDR_FOR_MEM) % 4)));
                    if (BitConverter.IsLittleEndian) { Array.Reverse(temp4bValues); } // toutes les valeurs int32 de la memoire du device sont big endian 
                    m_deviceParametersByParameterName[MEMORY + i].Value = BitConverter.ToInt32(temp4bValues, 0);
                    // The Memory_ indexer throws if a block number has no parameter, and this
                    // method has no try, so that exception reaches the caller.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a byte range from the Memory_ parameters using the same block layout as
        /// SetMemoryData; the output array has the requested length even when false is returned.
        /// </summary>
        internal bool GetMemoryData(ushort iStartAddress, ushort iLength, out byte[] aData)
        {
            if (iStartAddress < START_ADDR_FOR_MEM) { throw new ArgumentOutOfRangeException("iStartAddress", "Start address must be greater than " + START_ADDR_FOR_MEM); }
            // Bytes past what could be read stay 0.
            aData = new byte[iLength];
            IDownloadParameter FirstDownloadParameter;
            // Example: start 18694 with length 7 rounds down to the block at 18692 and starts 2
            // bytes into it.
            if (m_downloadParametersByAddress.TryGetValue((ushort)(iStartAddress - (iStartAddress - START_ADDR_FOR_MEM) % 4), out FirstDownloadParameter))
            {
                IDeviceParameter FirstDeviceParameter;
                if (m_deviceParametersByUniqueNumber.TryGetValue(FirstDownloadParameter.UIParameter.UniqueNumber, out FirstDeviceParameter))
                {
                    //First parameter 
                    ushort FirstMemoryParameterNumber = ushort.Parse(FirstDeviceParameter.Name.Substring(MEMORY.Length));
                    // A null value in any block visited makes the whole read fail, although aData
                    // may already be partly filled.
                    if (m_deviceParametersByParameterName[MEMORY + FirstMemoryParameterNumber].Value == null) { return false; }
                    byte[] temp4bValues = BitConverter.GetBytes(int.Parse(m_deviceParametersByParameterName[MEMORY + FirstMemoryParameterNumber].Value.ToString()));
                    if (BitConverter.IsLittleEndian) { Array.Reverse(temp4bValues); } // toutes les valeurs int32 ETS sont big endian
                    // Copies from the start offset to the end of the first block, or fewer bytes
                    // if the length is smaller.
                    Array.Copy(
                        temp4bValues, (iStartAddress - START_ADDR_FOR_MEM) % 4,
                        aData, 0,
                        Math.Min(4 - (iStartAddress - START_ADDR_FOR_MEM) % 4, iLength));
                    // The loop below copies whole blocks using the same end test as SetMemoryData;
                    // with start offset 2 and length 7, only the next block is copied whole.
                    ushort i;
                    // Middle parameter(s)
                    for (i = (ushort)(FirstMemoryParameterNumber + 1); (i - FirstMemoryParameterNumber + 1) * 4 - (iStartAddress - START_ADDR_FOR_MEM) % 4 < iLength; i++)
                    {
                        if (m_deviceParametersByParameterName[MEMORY + i].Value == null) { return false; }
                        temp4bValues = BitConverter.GetBytes(int.Parse(m_deviceParametersByParameterName[MEMORY + i].Value.ToString()));
                        if (BitConverter.IsLittleEndian) { Array.Reverse(temp4bValues); } // toutes les valeurs int32 ETS sont be
                        // Each middle block lands at its distance from the start: block index
                        // minus first block, times 4, minus the offset.
                        temp4bValues.CopyTo(aData, (i - FirstMemoryParameterNumber) * 4 - (iStartAddress - START_ADDR_FOR_MEM) % 4);
                    }
                    // Last parameter
                    if (m_deviceParametersByParameterName[MEMORY + i].Value == null) { return false; }
                    temp4bValues = BitConverter.GetBytes(int.Parse(m_deviceParametersByParameterName[MEMORY + i].Value.ToString()));
                    if (BitConverter.IsLittleEndian) { Array.Reverse(temp4bValues); } // toutes les valeurs int32 ETS sont be
                    // Copies whatever is left into the tail of aData; when nothing is left the
                    // count is 0, but the block is still read and must not be null.
                    Array.Copy(
                        temp4bValues, 0,
                        aData, (i - FirstMemoryParameterNumber) * 4 - (iStartAddress - START_ADDR_FOR_MEM) % 4,
                        Math.Max(0, iLength - ((i - FirstMemoryParameterNumber) * 4 - (iStartAddress - START_ADDR_FOR_MEM) % 4)));
                    // Missing Memory_ parameters throw out of this method, as it has no try.
                    return true;
                }
            }
            return false;
        }
        /*
         * This flag is true if KeyTouchSoft has already updated the KeyTouch in order to Ets use the datas
         * this flag reinitializes when updating occurs (from other source)
         */
        internal bool IsKeyTouchUpToDate(out bool bStatus)
        {
            // The return value says whether the flag could be read; bStatus holds the answer and
            // is false unless the byte read equals KEYTOUCHISUPTODATE.
            bStatus = false;
            try
            {
                // Needs a connection opened by OpenEIBConnection; without one, false is returned.
                if (_ptrMemoryAccess == null) { return false; }
                IDownloadParameter UpdatedByKeyTouchParameter;
                if (m_downloadParametersByName.TryGetValue(UPDATEDBYKEYTOUCH, out UpdatedByKeyTouchParameter))
                {
                    // Reads one byte from the device at the address of the UpdatedByKeyTouch
                    // download parameter.
                    byte[] flag = _ptrMemoryAccess.Read(1, UpdatedByKeyTouchParameter.Address) as byte[];
                    // A null or empty result counts as not up to date; an empty array throws and
                    // is reported as false.
                    bStatus = (flag != null && flag[0] == KEYTOUCHISUPTODATE);
                    return true;
                }
            }
#pragma warning disable 0168
            catch (Exception doNothing) { }
#pragma warning restore 0168
            return false;
        }

        /// <summary>
        /// Returns the UniqueName parameter's value as text; a missing parameter gives false, and a
        /// null value throws inside the try, which also gives false.
        /// </summary>
        internal bool GetUniqueName(out string sUName)
        {
            sUName = null;
            try
            {
                IDeviceParameter UniqueNameParameter;
                if (m_deviceParametersByParameterName.TryGetValue(UNIQUENAME, out UniqueNameParameter))
                {
                    sUName = UniqueNameParameter.Value.ToString();
                    return true;
                }
            }
#pragma warning disable 0168
            catch (Exception doNothing) { }
#pragma warning restore 0168
            return false;
        }
        /*
         *to use as this in if (SetUniqueName(UniqueName))
         */
        internal bool SetUniqueName(string sUName)
        {
            // Null or empty names throw to the caller, as this check sits outside the try.
            if (string.IsNullOrEmpty(sUName)) { throw new ArgumentOutOfRangeException("sUName", "Unique name cannot be null or empty"); }
            try
            {
                IDeviceParameter UniqueNameParameter;
                if (m_deviceParametersByParameterName.TryGetValue(UNIQUENAME, out UniqueNameParameter))
                {
                    UniqueNameParameter.Value = sUName;
                    return true;
                }
            }
#pragma warning disable 0168
            catch (Exception doNothing) { }
#pragma warning restore 0168
            return false;
        }

        /// <summary>
        /// Picks the bus connection to use and saves its parameters and interface guid for
        /// OpenEIBConnection; a connection with null or empty parameters is treated as unusable and
        /// gives false.
        /// </summary>
        private bool OpenFalconConnectionManager()
        {
            try
            {
                IConnectionManager ConnectionManagerObject = new ConnectionManagerClass();
                bool convalid = false;
                // The default connection is tried first; the URemote connection type is only the
                // fallback.
                FalconConnection con = ConnectionManagerObject.GetDefaultConnection();
                if (con.Equals(null)) con = ConnectionManagerObject.GetConnection("", (int)ConnectionType.URemote);	// fallback
                if ((con.Parameters != null) && (con.Parameters != ""))
                {
                    this.sConnectionParameter = con.Parameters;
                    m_guidEdi = con.guidEdi;
                    convalid = true;
                }
                return convalid;
            }
#pragma warning disable 0168
            catch (Exception doNothing) { return false; }
#pragma warning restore 0168
        }

        /// <summary>
        /// Creates the connection object as a local-server COM instance through the licensed class
        /// creator; any failure returns null.
        /// </summary>
        private IConnectionCustom CreateConnection()
        {
            IConnectionCustom oConnection = null;
            try
            {
                string strKeyString = "FALCON_LICENSE_KEY_PLACEHOLDER";
                ClassCreatorClass oClassCreator = new ClassCreatorClass();
                oConnection = (IConnectionCustom)oClassCreator.CreateInstanceLic("Falcon.ConnectionObject", tagCLSCTX.CLSCTX_LOCAL_SERVER, "", strKeyString);
            }
#pragma warning disable 0168
            catch (Exception doNothing) { }
#pragma warning restore 0168
            return oConnection;
        }

        /// <summary>
        /// Opens the bus connection used by the memory and flag methods. It returns false without
        /// doing anything if one is already open, so CloseEIBConnection must be called before
        /// opening again.
        /// </summary>
        internal bool OpenEIBConnection()
        {
            try
            {
                // Any earlier failure that cleared the field allows a new attempt here.
                if (_ptrMemoryAccess != null) { return false; }
                _ptrMemoryAccess = new MemoryAccessClass();
                if (_ptrMemoryAccess == null) { return false; }
                IConnectionCustom oConnection = CreateConnection();
                if (oConnection == null) { return false; }
                // The mode and target are set before Open2, which then connects to the device's
                // individual address.
                oConnection.Mode = ConnectionMode.Download;
                // The saved connection parameters and guid must be refreshed before Open2 uses
                // them.
                if (!OpenFalconConnectionManager()) { _ptrMemoryAccess = null; return false; }
                oConnection.TargetAddress = TheDevice.Instance().EibDevice.IndividualAddress;
                DeviceOpenError oError = oConnection.Open2(m_guidEdi, sConnectionParameter);
                if (oError != DeviceOpenError.NoError) { _ptrMemoryAccess = null; return false; }
                // The memory access object keeps the connection, so the local reference is
                // released right after it is handed over.
                _ptrMemoryAccess.Connection = (IConnection)oConnection;
                Marshal.ReleaseComObject(oConnection);
                if (_ptrMemoryAccess.Equals(0)) { _ptrMemoryAccess = null; return false; }
                // The second interface is obtained from the same object, and CloseEIBConnection
                // releases both.
                _ptrMemoryAccess2 = (IMemoryAccess2)_ptrMemoryAccess;
                return true;
            }
#pragma warning disable 0168
            catch (Exception doNothing) { _ptrMemoryAccess = null; return false; }
#pragma warning restore 0168
        }

        /// <summary>
        /// Releases both interfaces and clears them so OpenEIBConnection can run again; when
        /// nothing is open it does nothing, and exceptions are ignored.
        /// </summary>
        internal void CloseEIBConnection()
        {
            try
            {
                if (_ptrMemoryAccess2 != null)
                {
                    Marshal.ReleaseComObject(_ptrMemoryAccess2);
                    _ptrMemoryAccess2 = null;
                }
                if (_ptrMemoryAccess != null)
                {
                    Marshal.ReleaseComObject(_ptrMemoryAccess);
                    _ptrMemoryAccess = null;
                }
            }
#pragma warning disable 0168
            catch (Exception doNothing) { }
#pragma warning restore 0168
        }

        /// <summary>
        /// Writes bytes to the device over the open connection; returns false with no connection,
        /// null or empty data, or when the write throws. Unlike SetMemoryData, it does not check
        /// the address against the memory base.
        /// </summary>
        internal bool DownloadMemoryDataByEib(ushort iStartAddress, byte[] aData)
        {
            try
            {
                if (_ptrMemoryAccess == null) { return false; }
                // Nothing is written and the download time is left as is unless there is at least
                // one byte.
                if (aData != null && aData.Length > 0)
                {
                    _ptrMemoryAccess.Write(iStartAddress, aData, false);
                    TheDevice.Instance().EibDevice.LastDownload = DateTime.Now;     // La propriété TheDevice.Instance().EibDevice.LastDownload doit juste etre assigné, ETS est sensé gérer cette propriété
                    return true;
                }
                return false;
            }
#pragma warning disable 0168
            catch (Exception doNothing) { return false; }
#pragma warning restore 0168
        }
        /// <summary>
        /// Reads iLength bytes from the device at the given address; aData stays null whenever
        /// false is returned.
        /// </summary>
        internal bool UploadMemoryDataFromEib(ushort iStartAddress, ushort iLength, out byte[] aData)
        {
            aData = null;
            try
            {
                if (_ptrMemoryAccess == null) { return false; }
                // A length of 0 returns false without reading.
                if (iLength > 0)
                {
                    // A result that is not a byte array throws on the cast and is reported as
                    // false.
                    aData = (byte[])_ptrMemoryAccess.Read(iLength, iStartAddress);
                    return true;
                }
                return false;
            }
#pragma warning disable 0168
            catch (Exception doNothing) { return false; }
#pragma warning restore 0168
        }
    }
}

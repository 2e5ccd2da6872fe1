// Part of the stand-in for ETS's interop assemblies (ETS, the plug-in's host program, is not in this repository):
// an in-memory ETS device. It holds what ETS would hold for one device of a project: the parameters of its
// application program with their values, the download parameters that map them into device memory,
// the communication objects (one per number and length; parameters decide which one is visible) with their
// flags, names and group-address associations, and the memory image ETS would download.
// A host builds the device with the Add... methods and hands it to the plug-in as an IDevice.
using System;
using System.Collections.Generic;
using System.Globalization;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.EtecHawk;

namespace EtsStandIn
{
    public class Device : IDevice
    {
        private readonly Project _project;
        private readonly string _individualAddress;
        private readonly CommunicationObjects _objects = new CommunicationObjects();
        private readonly DeviceParameters _parameters = new DeviceParameters();
        private readonly ApplicationProgram _program = new ApplicationProgram();
        private readonly Dictionary<string, DeviceParameter> _parametersByName = new Dictionary<string, DeviceParameter>();

        public Device(Project project, string individualAddress)
        {
            _project = project;
            _individualAddress = individualAddress;
        }

        #region IDevice
        public IDeviceCommunicationObjects DeviceCommunicationObjects
        {
            get { return _objects; }
        }

        public IDeviceParameters DeviceParameters
        {
            get { return _parameters; }
        }

        public IApplicationProgram ApplicationProgram
        {
            get { return _program; }
        }

        public IProject Project
        {
            get { return _project; }
        }

        public string IndividualAddress
        {
            get { return _individualAddress; }
        }

        public DateTime LastDownload { get; set; }
        #endregion

        #region building the device
        /// <summary>Adds a numeric parameter whose values run from minimum to maximum.</summary>
        public DeviceParameter AddNumberParameter(string name, int minimum, int maximum, int defaultValue)
        {
            return AddParameter(new DeviceParameter(new Parameter(name, _parameters.Count + 1), minimum, maximum, defaultValue));
        }

        /// <summary>Adds a text parameter of at most maxLength characters.</summary>
        public DeviceParameter AddTextParameter(string name, int maxLength, string defaultValue)
        {
            return AddParameter(new DeviceParameter(new Parameter(name, _parameters.Count + 1), maxLength, defaultValue));
        }

        /// <summary>Maps a numeric parameter into device memory: size bytes, big-endian, from address on.</summary>
        public DownloadParameter AddDownloadParameter(string parameterName, int address, int size)
        {
            DownloadParameter downloadParameter = new DownloadParameter(GetParameter(parameterName), address, size);
            _program.Download.List.Add(downloadParameter);
            return downloadParameter;
        }

        /// <summary>
        /// Adds a communication object, visible while the parameter conditionParameter holds conditionValue.
        /// </summary>
        public CommunicationObject AddCommunicationObject(short number, short length, string function, string conditionParameter, int conditionValue)
        {
            CommunicationObject communicationObject = new CommunicationObject(number, length, function, GetParameter(conditionParameter), conditionValue);
            _objects.List.Add(communicationObject);
            return communicationObject;
        }

        public DeviceParameter GetParameter(string name)
        {
            return _parametersByName[name];
        }

        private DeviceParameter AddParameter(DeviceParameter parameter)
        {
            _parametersByName.Add(parameter.Name, parameter);
            _parameters.List.Add(parameter);
            return parameter;
        }
        #endregion

        /// <summary>
        /// The device memory as ETS would download it: each download parameter's value, big-endian;
        /// bytes no parameter covers read 0xFF.
        /// </summary>
        public byte[] ReadMemory(int address, int length)
        {
            byte[] memory = new byte[length];
            for (int i = 0; i < length; i++) { memory[i] = 0xFF; }
            foreach (DownloadParameter parameter in _program.Download.List)
            {
                if (parameter.Address >= address + length || parameter.Address + parameter.Size <= address) { continue; }
                uint value = unchecked((uint)Convert.ToInt32(parameter.Parameter.Value, CultureInfo.InvariantCulture));
                for (int b = 0; b < parameter.Size; b++)
                {
                    int at = parameter.Address + b - address;
                    if (at >= 0 && at < length)
                    {
                        memory[at] = (byte)(value >> (8 * (parameter.Size - 1 - b)));
                    }
                }
            }
            return memory;
        }
    }

    public class ApplicationProgram : IApplicationProgram
    {
        internal readonly DownloadParameters Download = new DownloadParameters();

        public IDownloadParameters DownloadParameters
        {
            get { return Download; }
        }
    }

    /// <summary>A parameter of the application program: its name and unique number.</summary>
    public class Parameter : IParameter
    {
        private readonly string _name;
        private readonly int _uniqueNumber;

        internal Parameter(string name, int uniqueNumber)
        {
            _name = name;
            _uniqueNumber = uniqueNumber;
        }

        public string Name
        {
            get { return _name; }
        }

        public int UniqueNumber
        {
            get { return _uniqueNumber; }
        }
    }

    /// <summary>A parameter's value in this device.</summary>
    public class DeviceParameter : IDeviceParameter
    {
        private readonly Parameter _parameter;
        private readonly bool _isText;
        private object _value;

        internal DeviceParameter(Parameter parameter, int minimum, int maximum, int defaultValue)
        {
            _parameter = parameter;
            Value = defaultValue;
        }

        internal DeviceParameter(Parameter parameter, int maxLength, string defaultValue)
        {
            _parameter = parameter;
            _isText = true;
            Value = defaultValue;
        }

        public IParameter Parameter
        {
            get { return _parameter; }
        }

        public string Name
        {
            get { return _parameter.Name; }
        }

        internal bool IsText
        {
            get { return _isText; }
        }

        /// <summary>An int for a numeric parameter, a string for a text parameter.</summary>
        public object Value
        {
            get { return _value; }
            set { _value = _isText ? (object)ToText(value) : ToNumber(value); }
        }

        private int ToNumber(object value)
        {
            // numbers, numeric strings and enumeration values alike
            return (int)Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        private string ToText(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }

    /// <summary>A numeric parameter as it sits in device memory.</summary>
    public class DownloadParameter : IDownloadParameter
    {
        private readonly DeviceParameter _parameter;
        private readonly int _address;
        private readonly int _size;

        internal DownloadParameter(DeviceParameter parameter, int address, int size)
        {
            _parameter = parameter;
            _address = address;
            _size = size;
        }

        public int Address
        {
            get { return _address; }
        }

        public string Name
        {
            get { return _parameter.Name; }
        }

        public IParameter UIParameter
        {
            get { return _parameter.Parameter; }
        }

        internal int Size
        {
            get { return _size; }
        }

        internal DeviceParameter Parameter
        {
            get { return _parameter; }
        }
    }

    /// <summary>A communication object with its flags, texts and group-address associations.</summary>
    public class CommunicationObject : IDeviceCommunicationObject
    {
        private readonly short _number;
        private readonly short _length;
        private readonly string _function;
        private readonly DeviceParameter _condition;
        private readonly int _conditionValue;
        private readonly Associations _associations;

        internal CommunicationObject(short number, short length, string function, DeviceParameter condition, int conditionValue)
        {
            _number = number;
            _length = length;
            _function = function;
            _condition = condition;
            _conditionValue = conditionValue;
            _associations = new Associations();
            CommunicationEnabled = true;
            WriteEnabled = true;
            TransmissionEnabled = true;
            Description = string.Empty;
            Name = string.Empty;
        }

        public short CommunicationObjectNumber
        {
            get { return _number; }
        }

        public short CommunicationObjectLength
        {
            get { return _length; }
        }

        public bool Visible
        {
            get { return !_condition.IsText && (int)_condition.Value == _conditionValue; }
        }

        public bool CommunicationEnabled { get; set; }
        public bool ReadEnabled { get; set; }
        public bool TransmissionEnabled { get; set; }
        public bool UpdateEnabled { get; set; }
        public bool WriteEnabled { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }

        public string CommunicationObjectFunction
        {
            get { return _function; }
        }

        public string AssociationsText
        {
            get
            {
                if (_associations.List.Count == 0) { return null; }
                return string.Join(",", _associations.List.ConvertAll(a => a.GroupAddress.ToString()).ToArray());
            }
        }

        public IAssociations Associations
        {
            get { return _associations; }
        }
    }

    public class Associations : IAssociations
    {
        internal readonly List<Association> List = new List<Association>();

        public int Count
        {
            get { return List.Count; }
        }

        public object this[int index]
        {
            get { return List[index - 1]; }
        }

        public IAssociation Add(IGroupAddress groupAddress)
        {
            Association association = new Association(this, (GroupAddress)groupAddress);
            List.Add(association);
            return association;
        }
    }

    /// <summary>The link between a communication object and a group address.</summary>
    public class Association : IAssociation
    {
        private readonly Associations _owner;
        private readonly GroupAddress _groupAddress;

        internal Association(Associations owner, GroupAddress groupAddress)
        {
            _owner = owner;
            _groupAddress = groupAddress;
        }

        public GroupAddress GroupAddress
        {
            get { return _groupAddress; }
        }

        public void Delete()
        {
            _owner.List.Remove(this);
        }
    }
}

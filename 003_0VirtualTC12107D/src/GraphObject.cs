using System;

namespace KnxLinking
{
    public enum EObjectType : byte
    {
        DPT_1BIT_TYPE = 0x00,
        DPT_2BITS_TYPE = 0x01,
        DPT_3BITS_TYPE = 0x02,
        DPT_4BITS_TYPE = 0x03,
        DPT_5BITS_TYPE = 0x04,
        DPT_6BITS_TYPE = 0x05,
        DPT_7BITS_TYPE = 0x06,
        DPT_1BYTE_TYPE = 0x07,
        DPT_2BYTES_TYPE = 0x08,
        DPT_3BYTES_TYPE = 0x09,
        DPT_4BYTES_TYPE = 0x0A,
        DPT_6BYTES_TYPE = 0x0B,
        DPT_8BYTES_TYPE = 0x0C,
        DPT_10BYTES_TYPE = 0x0D,
        DPT_14BYTES_TYPE = 0x0E,
        // names the ETS plug-in (002) uses
        Bit1 = 0, Bit2 = 1, Bit3 = 2, Bit4 = 3, Bit5 = 4, Bit6 = 5, Bit7 = 6,
        Byte1 = 7, Byte2 = 8, Byte3 = 9, Byte4 = 10, Byte6 = 11, Byte8 = 12, Byte10 = 13, Byte14 = 14
    }
    public class GraphObject : IDisposable
    {
        const int ADD_UNEXPECTED = 256;

        private int _AddressKnx;
        private string _Name;
        private string _ObjectTypeName;
        private bool _ObjetDirection; //_ObjetDirection = true is an ouput command, false is a stat indicator
        private string _Value;
        private byte[] _ValueKnxFormat;
        private string _ObjectTypeFormat;
        private EObjectType _ObjectTypeKnxFormat;
        public string _eisType;
        private int _GraphDeviceId;

        public int AddressKnx
        {
            get { return _AddressKnx; }
            set { _AddressKnx = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string ObjectTypeName
        {
            get { return _ObjectTypeName; }
            set { _ObjectTypeName = value; }
        }


        public bool ObjetDirection
        {
            get { return _ObjetDirection; }
            set { _ObjetDirection = value; }
        }
        
        public string Value
        {
            get {return _Value;}
            set
            {
                // ATTENTION : _eisType is the KNX standard for the data type such as 1bit, 1byte, string, time, date ...
                // If not there is something wrong
                if (TranscoderKNX.theUniqueInstance.ConvertFormat.StringObjectValueIsOk(_eisType, _ObjectTypeName, value, ObjectTypeKnxFormat))
                {
                    _Value = value;
                    // Update the KNX byte format as well
                    _ValueKnxFormat = TranscoderKNX.theUniqueInstance.ConvertFormat.ObjectValueToKnx(_eisType, _ObjectTypeName, _Value, TranscoderKNX.theUniqueInstance.m_GraphDevice[_GraphDeviceId].GetParamValue(Name));
                }
            }
        }

        public byte[] ValueKnxFormat
        {
            get { return _ValueKnxFormat; }
            set
            {
                // ATTENTION : _eisType is the KNX standard for the data type such as 1bit, 1byte, string, time, date ...
                // If not there is something wrong

                if (TranscoderKNX.theUniqueInstance.ConvertFormat.ObjectValueSizeIsOk(_eisType, value.Length, ObjectTypeKnxFormat))
                {   //Update the KNX value to write in the KNX device internal memory, changing the value for the graphic object is not compulsory
                    _ValueKnxFormat = value;
                    // Update the graphic value according to the dpt size
                    _Value = TranscoderKNX.theUniqueInstance.ConvertFormat.ObjectValueToString(_ObjectTypeName, _eisType, _ValueKnxFormat, TranscoderKNX.theUniqueInstance.m_GraphDevice[_GraphDeviceId].GetParamValue(Name));
                }
            }
        }

        public string ObjectTypeFormat
        {
            get { return _ObjectTypeFormat; }
            set 
            {
                // Update the knx format as well
                _ObjectTypeFormat = value;
                _ObjectTypeKnxFormat = TranscoderKNX.theUniqueInstance.ConvertFormat.ObjectTypeToKnx(_ObjectTypeFormat);
            }
        }

        public EObjectType ObjectTypeKnxFormat
        {
            get { return _ObjectTypeKnxFormat; }
            set 
            {
                // Update the knx format as well
                 _ObjectTypeKnxFormat = value;
                _ObjectTypeFormat = TranscoderKNX.theUniqueInstance.ConvertFormat.ObjectTypeToString(_ObjectTypeKnxFormat);
                
            }
        }
        public string eisType
        {
            get {return _eisType; }
            set { _eisType = value; }
        }
        
        public GraphObject(int par_GraphDeviceId, string par_Name, string par_ObjectTypeFormat, string par_ObjectTypeName, string par_Value, int par_AddressKnx, bool par_ObjetDirection, string par_eisType, out bool Error)
        {
            Error = false;
             //All this values represent the object and must be updated in the GUI also            
            AddressKnx = par_AddressKnx;
            eisType = par_eisType; // :KNX data point type such as 1bit, 1byte, string, time, date...
            Name = par_Name;
            ObjectTypeName = par_ObjectTypeName;
            ObjetDirection = par_ObjetDirection;
            // Need to make the link between the data poiut and the device
            _GraphDeviceId = par_GraphDeviceId;
            ObjectTypeFormat = par_ObjectTypeFormat;
            Value = par_Value;

            Error = TranscoderKNX.theUniqueInstance.KC_AddKnxObject(AddressKnx, _ObjectTypeKnxFormat, ObjetDirection);
            KnxBus.Bus.ObjectValue += ObjectValueEvtHandler;
    }


        private void ObjectValueEvtHandler(byte par_ObjecNumber, byte[] KnxObjetValue, bool par_Consistent)
        {
            if (par_ObjecNumber  == _AddressKnx)
            {
                // Only accept the correct value length
                if (TranscoderKNX.theUniqueInstance.ConvertFormat.ObjectValueSizeIsOk(eisType, KnxObjetValue.Length, ObjectTypeKnxFormat))
                {
                    ValueKnxFormat = KnxObjetValue;
                    // Raise the event to the GUI to update the graphic colors
                    TranscoderKNX.theUniqueInstance.TR_SetupEventGraphDeviceInfo(_GraphDeviceId, _Name, _Value);
                    TranscoderKNX.Log("Tanscodage KNX : Object  " + this.Name + " RX : Device ID" + _GraphDeviceId.ToString() + "Name" + _Name.ToString() + "Value" + _Value.ToString());
                }
                else
                {
                    TranscoderKNX.Log("Tanscodage KNX : Object  " + this.Name + " value format error: " + par_ObjecNumber.ToString() + "Values : " + System.Convert.ToBase64String(KnxObjetValue));
                }

            }
            else // Wrong knx address
            {
                TranscoderKNX.Log("Tanscodage KNX : Object " + this.Name + "  KNX address error : Object Number " + par_ObjecNumber.ToString());
            }

            if (par_Consistent == false)
            {
                TranscoderKNX.Log("Tanscodage KNX : Object " + this.Name + "  KNX UARTAPI UnConsistent flag");
            }
        }
        private void ObjectValueMismatchEvtHandler(EObjectType KnxObjetType)
        {
             TranscoderKNX.Log("Tanscodage KNX : Object " + this.Name + " KNX UARTAPI Value Mismatch Evt : " + KnxObjetType.ToString() + " != " + ObjectTypeKnxFormat.ToString());

        }
        public void Dispose()
        {
            KnxBus.Bus.ObjectValue -= ObjectValueEvtHandler;
            if (TranscoderKNX.theUniqueInstance.DeleteAllGroupsAddress)
            {
                TranscoderKNX.theUniqueInstance.KC_RemoveKnxObjectLinks(_AddressKnx);
            }
            TranscoderKNX.theUniqueInstance.RealeseObjectKnxAddress(AddressKnx);
            AddressKnx = ADD_UNEXPECTED;
            _Name = null;
            _ObjectTypeName = null;
            _ObjectTypeFormat = null;
            _Value = null;
            _GraphDeviceId = ADD_UNEXPECTED;
        }
    }
}

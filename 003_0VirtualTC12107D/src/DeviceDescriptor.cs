using System.Collections.Generic;
namespace KnxLinking
{
    /// <summary>
    /// One device type of the KNX library, as LibraryManager reads it: its KNX objects and its KNX parameters
    /// </summary>
    public class DeviceDescriptor
    {
        public struct KnxObjets
        {
            public string KnxObjectName;
            public string KnxObjectType;
            public string KnxObjectObjectSize;
            public string EisType;
            public bool KnxObjectDirection;
            public string DefaultKnxObjectValue;
        }

        public struct KnxParameter
        {
            public string Name;
            public string ObjectLinked;
            public string DefaultValue;
            public List<string> ParametersList;
        }

        public string LibDeviceCategory;
        public string LibDeviceType;
        public int KnxObjectNumber;
        public KnxObjets[] StrKnxObject = new KnxObjets[0];
        public int KnxParametersNumber;
        public KnxParameter[] KnxParameters = new KnxParameter[0];
    }
}

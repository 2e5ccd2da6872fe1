// Part of the stand-in for ETS's interop assemblies (ETS, the plug-in's host program, is not in this repository):
// the collections of the in-memory ETS device and project.
using System.Collections;
using System.Collections.Generic;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.EtecHawk;

namespace EtsStandIn
{
    /// <summary>A read-only view on a list, enumerable like ETS's COM collections.</summary>
    public class Items<T> : IEnumerable
    {
        internal readonly List<T> List = new List<T>();

        public int Count
        {
            get { return List.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    public class CommunicationObjects : Items<CommunicationObject>, IDeviceCommunicationObjects
    {
    }

    public class DeviceParameters : Items<DeviceParameter>, IDeviceParameters
    {
    }

    public class DownloadParameters : Items<DownloadParameter>, IDownloadParameters
    {
    }
}

// Stand-in for ETS's interop assembly EIBA.Interop.EtecHawk.
// ETS is the host program of the KeyTouch Visual Designer plug-in and is not part of this repository.
// Which ETS assembly holds the download parameters is not visible from the plug-in's code.
// Only the members the plug-in calls (002 KeyTouch/DataBaseObjects.cs) are declared.
using System.Collections;
using EIBA.Interop.EtecDOM;

namespace EIBA.Interop.EtecHawk
{
    public interface IDownloadParameters : IEnumerable
    {
        int Count { get; }
    }

    /// <summary>A parameter as it is downloaded into the device memory.</summary>
    public interface IDownloadParameter
    {
        /// <summary>Memory address of the first byte.</summary>
        int Address { get; }
        string Name { get; }
        /// <summary>The application-program parameter this memory holds.</summary>
        IParameter UIParameter { get; }
    }
}

// Stand-in for ETS's interop assembly EIBA.Interop.EtecFwk (COM class creation).
// ETS is the host program of the KeyTouch Visual Designer plug-in and is not part of this repository.
// Which ETS assembly holds the class creator is not visible from the plug-in's code.
// Only the members the plug-in calls (002 KeyTouch/DataBaseObjects.cs) are declared.
using System.Runtime.InteropServices;

namespace EIBA.Interop.EtecFwk
{
    public enum tagCLSCTX
    {
        CLSCTX_LOCAL_SERVER = 4
    }

    public class ClassCreatorClass
    {
        private const int CLASS_E_NOTLICENSED = unchecked((int)0x80040112);

        /// <summary>
        /// Creates a licensed COM object. This stand-in holds no licence and reaches no bus,
        /// so every request is refused, whatever the key.
        /// </summary>
        public object CreateInstanceLic(string progId, tagCLSCTX context, string server, string licenseKey)
        {
            throw new COMException("Class is not licensed for use: " + progId, CLASS_E_NOTLICENSED);
        }
    }
}

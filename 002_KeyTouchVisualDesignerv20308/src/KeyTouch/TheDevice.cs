using EIBA.Interop.EtecDOM;

namespace KeyTouch
{
    /// <summary>
    /// The ETS device the plug-in edits, for every part of the plug-in (set by MainForm.Loadconfiguration).
    /// </summary>
    internal class TheDevice
    {
        private static readonly TheDevice instance = new TheDevice();

        private TheDevice()
        {
        }

        public static TheDevice Instance()
        {
            return instance;
        }

        public IDevice EibDevice { get; set; }
    }
}

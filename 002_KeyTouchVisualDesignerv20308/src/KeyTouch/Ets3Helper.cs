using System.Globalization;
using EIBA.Interop.EtecDOM;

namespace KeyTouch
{
    /// <summary>
    /// What the plug-in needs to know of the running ETS.
    /// </summary>
    internal static class Ets3Helper
    {
        /// <summary>
        /// LCID of the ETS user interface language: ETS runs its plug-ins on its own thread, in its own UI culture.
        /// </summary>
        public static uint CurrentRunningEts3Language
        {
            get { return (uint)CultureInfo.CurrentUICulture.LCID; }
        }

        /// <summary>
        /// True when the project of the edited device writes group addresses with two levels (main/sub);
        /// the plug-in writes 3-level addresses only.
        /// </summary>
        public static bool UsesTwoLevelGroupaddresses
        {
            get
            {
                IDevice device = TheDevice.Instance().EibDevice;
                return device != null && device.Project.GroupAddressStyle == GroupAddressStyle.TwoLevel;
            }
        }
    }
}

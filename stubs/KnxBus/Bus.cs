// Stand-in for the KNX bus and the actuators on it, which are devices that are not here.
// The transcoder (003, KnxLinking) hands it each object it writes (KNX object number + value bytes), as it
// handed them to the KNX UART. The actuator on that object's group address takes the value and answers on its
// status object; the panel's state indicator is linked to it by the catalog (same dpName = same object and
// group address), so the answer comes back to the same object number with the value the actuator now has
// (switch, dimmer brightness, heating mode and setpoint: the commanded value). Start() is the UART link
// coming up: it raises Connected once the link is up (after the time a KNX UART takes to connect), unless
// the link was started again meanwhile.
using System;
using System.Threading;

namespace KnxBus
{
    public static class Bus
    {
        /// <summary>time the UART link takes to come up after Start</summary>
        public static int ConnectDelay = 3000;

        /// <summary>a status telegram for a panel object: object number, value, consistent</summary>
        public static event Action<byte, byte[], bool> ObjectValue;

        /// <summary>the UART link to the bus is up</summary>
        public static event Action Connected;

        private static int _starts;

        public static void Start()
        {
            int start = Interlocked.Increment(ref _starts);
            new Thread(delegate()
            {
                Thread.Sleep(ConnectDelay);
                Action handler = Connected;
                if (handler != null && start == _starts)     // a later Start restarted the link: its own connect follows
                {
                    handler();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>a telegram the panel writes on the bus; the linked actuator answers on its status object</summary>
        public static void Write(int objectNumber, byte[] value)
        {
            Action<byte, byte[], bool> handler = ObjectValue;
            if (handler != null)
            {
                handler((byte)objectNumber, (byte[])value.Clone(), true);
            }
        }
    }
}

/*
 * Event data reporting whether the bus link is up and, using the KNX transcoder's own enumeration,
 * why it went down; both values stay settable after construction.
 */
using System;

namespace Braroren.KeyTouch
{
    public class BusStatusChangedEventArgs : EventArgs
    {
        public KnxLinking.TranscoderKNX.EDisconnectionCause DisconnectionCause 
        {
            get; set;
        }

        public bool IsConnected { get; set; }

        public BusStatusChangedEventArgs(bool isConnected,KnxLinking.TranscoderKNX.EDisconnectionCause disconnectionCause)
        {
            IsConnected = isConnected;
            DisconnectionCause = disconnectionCause;
        }
    }
}

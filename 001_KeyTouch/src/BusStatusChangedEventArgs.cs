using System;

namespace Braroren.KeyTouch
{
    public class BusStatusChangedEventArgs : EventArgs
    {
        public KnxLinking.TranscoderKNX.EDisconnectionCause DisconnectByETS 
        {
            get; set;
        }

        public bool IsConnected { get; set; }

        public BusStatusChangedEventArgs(bool isConnected,KnxLinking.TranscoderKNX.EDisconnectionCause disconnectByETS)
        {
            IsConnected = isConnected;
            DisconnectByETS = disconnectByETS;
        }
    }
}

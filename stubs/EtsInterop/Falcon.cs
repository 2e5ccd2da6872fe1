// Stand-in for ETS's interop assembly EIBA.Interop.Falcon (bus connections and device memory access).
// ETS is the host program of the KeyTouch Visual Designer plug-in and is not part of this repository.
// Only the members the plug-in calls (002 KeyTouch/DataBaseObjects.cs) are declared.
// No bus interface exists here: the default connection has no parameters, and a connection object can only
// be made through ClassCreatorClass.CreateInstanceLic, which always refuses; so memory access has no target.
using System;
using System.Runtime.InteropServices;

namespace EIBA.Interop.Falcon
{
    public enum ConnectionType
    {
        URemote
    }

    public enum ConnectionMode
    {
        Download
    }

    public enum DeviceOpenError
    {
        NoError
    }

    /// <summary>A bus interface configured in ETS.</summary>
    public struct FalconConnection
    {
        /// <summary>Interface parameters; empty when no interface is configured.</summary>
        public string Parameters;
        public Guid guidEdi;
    }

    public interface IConnectionManager
    {
        FalconConnection GetDefaultConnection();
        FalconConnection GetConnection(string name, int type);
    }

    public class ConnectionManagerClass : IConnectionManager
    {
        /// <summary>No bus interface is configured on this machine.</summary>
        public FalconConnection GetDefaultConnection()
        {
            return new FalconConnection { Parameters = string.Empty, guidEdi = Guid.Empty };
        }

        public FalconConnection GetConnection(string name, int type)
        {
            return GetDefaultConnection();
        }
    }

    public interface IConnection
    {
    }

    public interface IConnectionCustom
    {
        ConnectionMode Mode { get; set; }
        /// <summary>Individual address of the device to reach, "area.line.device".</summary>
        string TargetAddress { get; set; }
        DeviceOpenError Open2(Guid edi, string parameters);
    }

    public interface IMemoryAccess
    {
        IConnection Connection { set; }
        /// <summary>Reads length bytes from address; the result is a byte[].</summary>
        object Read(int length, int address);
        void Write(int address, byte[] data, bool verify);
    }

    public interface IMemoryAccess2 : IMemoryAccess
    {
    }

    public class MemoryAccessClass : IMemoryAccess2
    {
        private const int E_NOT_CONNECTED = unchecked((int)0x80040200);

        public IConnection Connection
        {
            set { }
        }

        public object Read(int length, int address)
        {
            throw NotConnected();
        }

        public void Write(int address, byte[] data, bool verify)
        {
            throw NotConnected();
        }

        // Reading or writing a device goes through an open bus connection; none can be opened here.
        private Exception NotConnected()
        {
            return new COMException("No connection is set.", E_NOT_CONNECTED);
        }
    }
}

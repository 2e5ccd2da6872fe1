// Stand-in for ETS's interop assembly EIBA.Interop.EtecDOM (ETS's project model: device, objects, parameters, group addresses).
// ETS is the host program of the KeyTouch Visual Designer plug-in and is not part of this repository.
// Written from the calls the plug-in makes (002 KeyTouch/DataBaseObjects.cs, MainForm.cs):
// only the members it calls are declared. The in-memory implementation is in the EtsStandIn namespace.
using System;
using System.Collections;
using EIBA.Interop.EtecHawk;

namespace EIBA.Interop.EtecDOM
{
    /// <summary>A device of the ETS project, as handed to the plug-in.</summary>
    public interface IDevice
    {
        IDeviceCommunicationObjects DeviceCommunicationObjects { get; }
        IDeviceParameters DeviceParameters { get; }
        IApplicationProgram ApplicationProgram { get; }
        IProject Project { get; }
        /// <summary>Individual address, "area.line.device".</summary>
        string IndividualAddress { get; }
        DateTime LastDownload { get; set; }
    }

    public interface IApplicationProgram
    {
        IDownloadParameters DownloadParameters { get; }
    }

    public interface IDeviceCommunicationObjects : IEnumerable
    {
        int Count { get; }
    }

    /// <summary>A communication object; one exists per (number, length) pair, and parameters decide which is visible.</summary>
    public interface IDeviceCommunicationObject
    {
        short CommunicationObjectNumber { get; }
        /// <summary>Length code: 0..6 = 1..7 bits, 7 = 1 byte, 8 = 2, 9 = 3, 10 = 4, 11 = 6, 12 = 8, 13 = 10, 14 = 14, 15 = 5 bytes.</summary>
        short CommunicationObjectLength { get; }
        bool Visible { get; }
        bool CommunicationEnabled { get; set; }
        bool ReadEnabled { get; set; }
        bool TransmissionEnabled { get; set; }
        bool UpdateEnabled { get; set; }
        bool WriteEnabled { get; set; }
        string Description { get; set; }
        string Name { get; set; }
        string CommunicationObjectFunction { get; }
        /// <summary>Associated group addresses, "main/middle/sub" separated by commas; null when there is none.</summary>
        string AssociationsText { get; }
        IAssociations Associations { get; }
    }

    public interface IAssociations
    {
        int Count { get; }
        /// <summary>1-based; the item is an IAssociation.</summary>
        object this[int index] { get; }
        IAssociation Add(IGroupAddress groupAddress);
    }

    public interface IAssociation
    {
        void Delete();
    }

    public interface IDeviceParameters : IEnumerable
    {
        int Count { get; }
    }

    public interface IDeviceParameter
    {
        IParameter Parameter { get; }
        string Name { get; }
        object Value { get; set; }
    }

    /// <summary>A parameter of the application program.</summary>
    public interface IParameter
    {
        string Name { get; }
        int UniqueNumber { get; }
    }

    public interface IProject
    {
        IMainGroups MainGroups { get; }
        /// <summary>How the project writes group addresses (read by the plug-in's Ets3Helper).</summary>
        GroupAddressStyle GroupAddressStyle { get; }
    }

    public enum GroupAddressStyle
    {
        TwoLevel,
        ThreeLevel
    }

    public interface IMainGroups : IEnumerable
    {
        int Count { get; }
        IMainGroup Add(string address, string name);
    }

    public interface IMainGroup
    {
        int Address { get; }
        IMiddleGroups MiddleGroups { get; }
    }

    public interface IMiddleGroups : IEnumerable
    {
        int Count { get; }
        IMiddleGroup Add(string address, string name);
    }

    public interface IMiddleGroup
    {
        int Address { get; }
        IGroupAddresses GroupAddresses { get; }
    }

    public interface IGroupAddresses : IEnumerable
    {
        int Count { get; }
        IGroupAddress Add(string address, string name);
    }

    public interface IGroupAddress
    {
        int Address { get; }
    }
}

// Stand-in for ETS, the host program of the KeyTouch Visual Designer plug-in (ETS is not part of this repository).
// It does ETS's part and no more: it builds a project with one KeyTouch device, whose application program is laid
// out as the plug-in reads it (002 KeyTouch/DataBaseObjects.cs), and calls the plug-in's entry with that device.
// ETS keeps its project between sessions: when the plug-in has closed, the device's parameter values, object names and
// object associations are written to EtsProject.txt beside the host, and read back at its next start when the file is there.
// Usage: EtsHost [culture]   e.g. "EtsHost fr-FR" runs ETS, and so the plug-in, in French.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using EIBA.Interop.EtecDOM;
using EtsStandIn;
using KeyTouchPlugInETS;

namespace EtsHost
{
    internal static class Program
    {
        // KeyTouch application program
        private const int OBJECT_COUNT = 255;                   // objects 0..254, lengths chosen by Objet_1..Objet_255
        private const int OBJECT_LENGTH_ADDRESS = 0x4800;       // Objet_n, 1 byte each
        private const int UPDATED_BY_KEYTOUCH_ADDRESS = 0x48FF;
        private const int MEMORY_ADDRESS = 0x4900;              // Memory_1..Memory_6400, 4 bytes each (big-endian)
        private const int MEMORY_SIZE = 0x6400;
        private const string INDIVIDUAL_ADDRESS = "1.1.10";
        // object lengths by length code (IDeviceCommunicationObject.CommunicationObjectLength); Objet_n holds code + 1, 0 hides the object
        private static readonly string ProjectFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EtsProject.txt");
        private static readonly string[] LengthNames =
        {
            "1 bit", "2 bits", "3 bits", "4 bits", "5 bits", "6 bits", "7 bits",
            "1 byte", "2 bytes", "3 bytes", "4 bytes", "6 bytes", "8 bytes", "10 bytes", "14 bytes", "5 bytes"
        };

        [STAThread]
        private static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(args[0]);
            }
            Project project = BuildProject();
            Device device = BuildKeyTouchDevice(project);
            if (File.Exists(ProjectFile))
            {
                LoadProject(device, project);
            }
            // ETS runs on a PC, where the panel's KNX UART is not: the link of the panel program never comes up (stubs/KnxBus)
            KnxBus.Bus.ConnectDelay = Timeout.Infinite;
            new PlugIn().Start(device);
            SaveProject(device);
            Report(device);
            // the panel program may leave foreground threads behind; ETS would go on running, this host ends here
            Environment.Exit(0);
        }

        private static Project BuildProject()
        {
            Project project = new Project(GroupAddressStyle.ThreeLevel);
            project.AddGroupAddress("0/0/1", "Living room light");
            project.AddGroupAddress("0/0/2", "Living room light state");
            project.AddGroupAddress("1/0/1", "Shutters");
            return project;
        }

        private static Device BuildKeyTouchDevice(Project project)
        {
            Device device = new Device(project, INDIVIDUAL_ADDRESS);
            for (int n = 1; n <= OBJECT_COUNT; n++)
            {
                device.AddNumberParameter("Objet_" + n, 0, LengthNames.Length, 0);
                device.AddDownloadParameter("Objet_" + n, OBJECT_LENGTH_ADDRESS + n - 1, 1);
            }
            device.AddNumberParameter("UpdatedByKeyTouch", 0, 255, 0);
            device.AddDownloadParameter("UpdatedByKeyTouch", UPDATED_BY_KEYTOUCH_ADDRESS, 1);
            for (int n = 1; n <= MEMORY_SIZE / 4; n++)
            {
                device.AddNumberParameter("Memory_" + n, int.MinValue, int.MaxValue, -1);   // blank memory: 0xFFFFFFFF
                device.AddDownloadParameter("Memory_" + n, MEMORY_ADDRESS + 4 * (n - 1), 4);
            }
            device.AddTextParameter("UniqueName", 14, "00000000000000");
            for (short number = 0; number < OBJECT_COUNT; number++)
            {
                for (short length = 0; length < LengthNames.Length; length++)
                {
                    device.AddCommunicationObject(number, length, "Object " + number + ", " + LengthNames[length], "Objet_" + (number + 1), length + 1);
                }
            }
            return device;
        }

        /// <summary>Lines "parameter, name, value", "name, object number, object length, name" and "association, object number, object length, group address".</summary>
        private static void SaveProject(Device device)
        {
            List<string> lines = new List<string>();
            foreach (IDeviceParameter parameter in device.DeviceParameters)
            {
                lines.Add("parameter\t" + parameter.Name + "\t" + Convert.ToString(parameter.Value, CultureInfo.InvariantCulture));
            }
            foreach (IDeviceCommunicationObject communicationObject in device.DeviceCommunicationObjects)
            {
                if (communicationObject.Name.Length > 0)
                {
                    lines.Add("name\t" + communicationObject.CommunicationObjectNumber + "\t" + communicationObject.CommunicationObjectLength + "\t" + communicationObject.Name);
                }
                for (int i = 1; i <= communicationObject.Associations.Count; i++)
                {
                    lines.Add("association\t" + communicationObject.CommunicationObjectNumber + "\t" + communicationObject.CommunicationObjectLength
                        + "\t" + ((Association)communicationObject.Associations[i]).GroupAddress);
                }
            }
            File.WriteAllLines(ProjectFile, lines.ToArray());
        }

        private static void LoadProject(Device device, Project project)
        {
            foreach (string line in File.ReadAllLines(ProjectFile))
            {
                string[] fields = line.Split('\t');
                if (fields[0] == "parameter")
                {
                    device.GetParameter(fields[1]).Value = fields[2];
                    continue;
                }
                foreach (IDeviceCommunicationObject communicationObject in device.DeviceCommunicationObjects)
                {
                    if (communicationObject.CommunicationObjectNumber.ToString() == fields[1] && communicationObject.CommunicationObjectLength.ToString() == fields[2])
                    {
                        if (fields[0] == "name")
                        {
                            communicationObject.Name = fields[3];
                        }
                        else
                        {
                            communicationObject.Associations.Add(project.AddGroupAddress(fields[3], null));
                        }
                    }
                }
            }
        }

        /// <summary>What the plug-in left in the device.</summary>
        private static void Report(Device device)
        {
            Console.WriteLine("UniqueName: {0}", device.GetParameter("UniqueName").Value);
            foreach (IDeviceCommunicationObject communicationObject in device.DeviceCommunicationObjects)
            {
                if (!communicationObject.Visible) continue;
                Console.WriteLine("Object {0} ({1}): {2} [{3}]", communicationObject.CommunicationObjectNumber,
                    LengthNames[communicationObject.CommunicationObjectLength], communicationObject.Name, communicationObject.AssociationsText);
            }
            Console.WriteLine("Memory 0x{0:X4}: {1}", MEMORY_ADDRESS, BitConverter.ToString(device.ReadMemory(MEMORY_ADDRESS, 16)));
        }
    }
}

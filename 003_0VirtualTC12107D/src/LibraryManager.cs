/*
 * Reads the device library XML named by TranscoderKNX.theUniqueInstance.LibraryFilePath into a
 * list of DeviceDescriptor entries, one per "type" element. Each entry takes its KNX objects from
 * command, stateindicator and valueindicator elements, and its parameters from list elements
 * inside parametersKNX. Load must run before any lookup. Every lookup scans the loaded entries in
 * order for the first one whose category and type both match, and returns a field from it. When
 * nothing matches, a lookup returns a sentinel instead: "ERROR", false, or a TranscoderKNX maximum
 * constant.
 */
using System.Collections.Generic;
using System.Xml;
namespace KnxLinking
{
    public class LibraryManager
    {
        /// <summary>
        /// Filled by Load in document order. Lookups read it only up to DeviceDescriptorNumber.
        /// </summary>
        public List<DeviceDescriptor> ReadDeviceDescriptor;
        /// <summary>
        /// Incremented together with each Add in Load, so it always equals
        /// ReadDeviceDescriptor.Count.
        /// </summary>
        int DeviceDescriptorNumber;
        public LibraryManager()
        {
            ReadDeviceDescriptor = new List<DeviceDescriptor>();
        }


        /// <summary>
        /// Returns false in every case.
        /// </summary>
        public bool CheckCrc()
        {
            bool checkError = false;
            return checkError;
        }

        /// <summary>
        /// Returns false after logging when creating the reader or parsing throws, and true once
        /// the whole document has been read.
        /// </summary>
        public bool Load()
        {
            XmlReader XmlReader;
            try
            {
                // An error opening the file may surface here or at the first Read; both places are
                // inside a try that logs and returns false.
                XmlTextReader l_TextReader = new XmlTextReader(TranscoderKNX.theUniqueInstance.LibraryFilePath);
                // With no resolver, DTDs or entities that the document references are not fetched.
                l_TextReader.XmlResolver = null;
                XmlReader = l_TextReader;
            }
            catch (System.Exception eCatch)
            {
                TranscoderKNX.Log("Library loading error :", eCatch);
                return false;
            }
            try
            {
                // Placeholder so the variable is never null; each "type" element replaces it with
                // a fresh descriptor.
                DeviceDescriptor theDeviceDescr = new DeviceDescriptor();
                // Carried across iterations: the category name applies to every following type
                // until the next category element.
                string LibDeviceCat = "";
                string DpName = "";
                // Next free slot in StrKnxObject for the current type; reset when the type closes.
                int ObjIndex = 0;
                int paramIndex = 0;
                // True only between a parametersKNX element and the next "parameters" element;
                // list elements are read as parameters only while it is set.
                bool arrayOfParameters = false;
                while (XmlReader.Read())
                {
                    ///////////////////////////////////////
                    ///// End of list for a device /////
                    /////////////////////////////////////
                    if ((XmlReader.NodeType == XmlNodeType.EndElement) && (XmlReader.Name == "type"))
                    {
                        // A descriptor is committed only on the closing type tag, so a
                        // self-closing <type/> yields no EndElement and is never added. The
                        // counters are then reset for the next type.
                        ReadDeviceDescriptor.Add(theDeviceDescr);
                        DeviceDescriptorNumber++;
                        ObjIndex = 0;
                        paramIndex = 0;
                        DpName = "";
                        arrayOfParameters = false;
                    }
                    ///////////////////////////////////////
                    ///////// New device to target /////////
                    /////////////////////////////////////
                    if (XmlReader.NodeType == XmlNodeType.Element)
                    {
                        if ((XmlReader.Name == "category") || (XmlReader.Name == "type"))
                        {
                            if (XmlReader.Name == "category")
                            {
                                // Remembered for all following types; the category itself gets no
                                // descriptor.
                                LibDeviceCat = XmlReader.GetAttribute("name");
                            }
                            if (XmlReader.Name == "type")
                            {
                                theDeviceDescr = new DeviceDescriptor();
                                theDeviceDescr.LibDeviceCategory = LibDeviceCat;
                                theDeviceDescr.LibDeviceType = XmlReader.GetAttribute("name");
                                // int.Parse throws on a missing or non-numeric knxObjectNb; the
                                // outer catch then makes Load return false.
                                theDeviceDescr.KnxObjectNumber = int.Parse(XmlReader.GetAttribute("knxObjectNb"));
                                // Fixed capacity. With knxObjectNb = 2, a third distinct data
                                // point is dropped by the ObjIndex check below.
                                theDeviceDescr.StrKnxObject = new DeviceDescriptor.KnxObjets[theDeviceDescr.KnxObjectNumber];
                            }
                        }
                    }
                    ///////////////////////////////////////
                    ///////// Commands dps /////////
                    /////////////////////////////////////
                    if ((XmlReader.NodeType == XmlNodeType.Element) && (XmlReader.Name == "command"))
                    {
                        // DpName keeps this value afterwards, and the indicator branch compares
                        // against it.
                        DpName = XmlReader.GetAttribute("dpName");
                        // Empty names, names already used in this type and objects beyond the
                        // declared count are all skipped without error.
                        if ((DpName != "") && (DpNameNotAlreadyExists(theDeviceDescr, DpName)) && (ObjIndex < theDeviceDescr.KnxObjectNumber))
                        {
                            theDeviceDescr.StrKnxObject[ObjIndex].KnxObjectName = DpName;
                            theDeviceDescr.StrKnxObject[ObjIndex].KnxObjectType = XmlReader.GetAttribute("dpType");
                            theDeviceDescr.StrKnxObject[ObjIndex].KnxObjectObjectSize = XmlReader.GetAttribute("dpSize");
                            theDeviceDescr.StrKnxObject[ObjIndex].EisType = XmlReader.GetAttribute("dpEisCode");
                            // True marks an object read from a command element.
                            theDeviceDescr.StrKnxObject[ObjIndex].KnxObjectDirection = true;
                            // Commands take their default from "value", while indicators use
                            // "defaultKNXValue".
                            theDeviceDescr.StrKnxObject[ObjIndex].DefaultKnxObjectValue = XmlReader.GetAttribute("value");
                            ObjIndex++;
                        }
                    }
                    ///////////////////////////////////////
                    ///////// state indicator dps and value indicator /////////
                    /////////////////////////////////////
                    if ((XmlReader.NodeType == XmlNodeType.Element) && (XmlReader.Name == "stateindicator")   ||
                        (XmlReader.NodeType == XmlNodeType.Element) && (XmlReader.Name == "valueindicator"))
                    {
                        // An indicator with the same dpName as the previous command or indicator
                        // is skipped, so a command followed by its own state indicator registers
                        // only once.
                        if (DpName != XmlReader.GetAttribute("dpName"))
                        {
                            DpName = XmlReader.GetAttribute("dpName");
                            // Same filters as for commands; DpNameNotAlreadyExists also catches
                            // duplicates that are not adjacent.
                            if ((DpName != "") && DpNameNotAlreadyExists(theDeviceDescr, DpName) && (ObjIndex < theDeviceDescr.KnxObjectNumber))
                            {
                                theDeviceDescr.StrKnxObject[ObjIndex].KnxObjectName = DpName;
                                theDeviceDescr.StrKnxObject[ObjIndex].KnxObjectType = XmlReader.GetAttribute("dpType");
                                theDeviceDescr.StrKnxObject[ObjIndex].KnxObjectObjectSize = XmlReader.GetAttribute("dpSize");
                                theDeviceDescr.StrKnxObject[ObjIndex].EisType = XmlReader.GetAttribute("dpEisCode");
                                // False marks an object read from a stateindicator or
                                // valueindicator element.
                                theDeviceDescr.StrKnxObject[ObjIndex].KnxObjectDirection = false;
                                theDeviceDescr.StrKnxObject[ObjIndex].DefaultKnxObjectValue = XmlReader.GetAttribute("defaultKNXValue");
                                ObjIndex++;
                            }
                        }
                    }
                    ///////////////////////////////////////
                    ///////// Parameters List /////////
                    /////////////////////////////////////
                    if ((XmlReader.NodeType == XmlNodeType.Element) && (XmlReader.Name == "parametersKNX"))
                    {
                        arrayOfParameters = true;
                        // Sizes the parameter array. A list beyond ParamNumber makes the index
                        // overflow, and Load returns false through the catch.
                        theDeviceDescr.KnxParametersNumber = int.Parse(XmlReader.GetAttribute("ParamNumber"));
                        theDeviceDescr.KnxParameters = new DeviceDescriptor.KnxParameter[theDeviceDescr.KnxParametersNumber];
                    }
                    if ((XmlReader.NodeType == XmlNodeType.Element) && (XmlReader.Name == "parameters"))
                    {
                        // Ends parameter collection, so later list elements are not stored as KNX
                        // parameters.
                        arrayOfParameters = false;
                    }

                    if (arrayOfParameters)
                    {
                        // Each list element is consumed up to its own end tag by the inner loop,
                        // and the outer loop then continues after it.
                        if ((XmlReader.NodeType == XmlNodeType.Element) && (XmlReader.Name == "list"))
                        {
                            theDeviceDescr.KnxParameters[paramIndex].Name = XmlReader.GetAttribute("name");
                            theDeviceDescr.KnxParameters[paramIndex].ObjectLinked = XmlReader.GetAttribute("ObjectLinked");
                            theDeviceDescr.KnxParameters[paramIndex].DefaultValue = XmlReader.GetAttribute("DefaultValue");
                            theDeviceDescr.KnxParameters[paramIndex].ParametersList = new List<string>();
                            // A self-closing <list/> produces no end tag, so without this guard
                            // the loop would consume the following nodes looking for </list>. Such
                            // a list keeps an empty ParametersList.
                            if (!XmlReader.IsEmptyElement)
                            do
                            {
                                // The first pass sees the list element itself, which does not
                                // match; only parameterKNXvalue children are collected.
                                if ((XmlReader.NodeType == XmlNodeType.Element) && (XmlReader.Name == "parameterKNXvalue"))
                                {
                                    // A value element without a value attribute is stored as an
                                    // empty string, so it still counts as a valid entry.
                                    theDeviceDescr.KnxParameters[paramIndex].ParametersList.Add(XmlReader.GetAttribute("value") ?? "");
                                }
                                XmlReader.Read();
                            }
                            while ((XmlReader.NodeType != XmlNodeType.EndElement) || (XmlReader.Name != "list"));
                            // Advances even for an empty list, keeping parameter indices aligned
                            // with document order.
                            paramIndex++;
                        }
                    }
                }
                XmlReader.Close();
            }
            catch (System.Exception eCatch)
            {
                TranscoderKNX.Log("Library loading error :", eCatch);
                // Descriptors added before the failure stay in ReadDeviceDescriptor.
                XmlReader.Close();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Scans every declared slot, filled or not, and returns false on the first slot whose name
        /// equals par_ObjectName.
        /// </summary>
        bool DpNameNotAlreadyExists(DeviceDescriptor par_DeviceDescr, string par_ObjectName)
        {
            for (int l_Index = 0; l_Index < par_DeviceDescr.KnxObjectNumber; l_Index++)
            {
                if (par_DeviceDescr.StrKnxObject[l_Index].KnxObjectName == par_ObjectName)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the size string of the first matching descriptor. l_objectIndex must be below
        /// that descriptor's object count, or the array access throws instead of returning "ERROR".
        /// </summary>
        public string GetInKnxObjectSizeLibrary(string par_LibDeviceCategory, string par_LibDeviceType, int l_objectIndex)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == par_LibDeviceCategory) &&
                    (ReadDeviceDescriptor[l_Index].LibDeviceType == par_LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].StrKnxObject[l_objectIndex].KnxObjectObjectSize;
                }
            }
            // Sentinel for an unknown category/type pair; callers compare the string against it.
            return "ERROR";
        }
        /// <summary>
        /// Same first-match scan as the size lookup, returning the stored EIS code.
        /// </summary>
        public string GetEisTypeInLibrary(string par_LibDeviceCategory, string par_LibDeviceType, int l_objectIndex)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == par_LibDeviceCategory) &&
                    (ReadDeviceDescriptor[l_Index].LibDeviceType == par_LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].StrKnxObject[l_objectIndex].EisType;
                }
            }
            return "ERROR";
        }
        /// <summary>
        /// When no descriptor matches, the result is MAX_NUMBER_OF_KNX_OBJECTS rather than a count,
        /// so callers must test for that constant.
        /// </summary>
        public int GetObjetctNumberInLibbrary(string LibDeviceCategory, string LibDeviceType)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == LibDeviceCategory) && (ReadDeviceDescriptor[l_Index].LibDeviceType == LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].KnxObjectNumber;
                }
            }
            return TranscoderKNX.MAX_NUMBER_OF_KNX_OBJECTS; // ERROR
        }
        /// <summary>
        /// Object name lookup; ObjectIndex has the same range precondition as the other per-object
        /// getters.
        /// </summary>
        public string GetNameInLibrary(string LibDeviceCategory, string LibDeviceType, int ObjectIndex)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == LibDeviceCategory) && (ReadDeviceDescriptor[l_Index].LibDeviceType == LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].StrKnxObject[ObjectIndex].KnxObjectName;
                }
            }
            return "ERROR";
        }
        public string GetTypeInLibrary(string LibDeviceCategory, string LibDeviceType, int ObjectIndex)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == LibDeviceCategory) && (ReadDeviceDescriptor[l_Index].LibDeviceType == LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].StrKnxObject[ObjectIndex].KnxObjectType;
                }
            }
            return "ERROR";
        }
        /// <summary>
        /// Returns the default that Load stored: "value" for commands, "defaultKNXValue" for
        /// indicators.
        /// </summary>
        public string GetDefaultValueInLibrary(string LibDeviceCategory, string LibDeviceType, int ObjectIndex)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == LibDeviceCategory) && (ReadDeviceDescriptor[l_Index].LibDeviceType == LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].StrKnxObject[ObjectIndex].DefaultKnxObjectValue;
                }
            }
            return "ERROR";
        }
        /// <summary>
        /// Also requires the stored object size to equal par_KnxObjectObjectSize. On a mismatch,
        /// the scan moves on to later descriptors and finally returns false, so false means either
        /// an indicator or no match.
        /// </summary>
        public bool GetObjectDirection(string LibDeviceCategory, string LibDeviceType, int ObjectIndex, string par_KnxObjectObjectSize)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == LibDeviceCategory) &&
                    (ReadDeviceDescriptor[l_Index].LibDeviceType == LibDeviceType) &&
                    (ReadDeviceDescriptor[l_Index].StrKnxObject[ObjectIndex].KnxObjectObjectSize == par_KnxObjectObjectSize)
                    )
                {
                    return ReadDeviceDescriptor[l_Index].StrKnxObject[ObjectIndex].KnxObjectDirection;
                }
            }
            return false;
        }



        /// <summary>
        /// Parameter lookups index KnxParameters; par_ParamIndex must be below that descriptor's
        /// parameter count.
        /// </summary>
        public string GetParamDefaultValue(string par_LibDeviceCategory, string par_LibDeviceType, int par_ParamIndex)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == par_LibDeviceCategory) && (ReadDeviceDescriptor[l_Index].LibDeviceType == par_LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].KnxParameters[par_ParamIndex].DefaultValue;
                }
            }
            return "ERROR";
        }

        /// <summary>
        /// Uses List.Contains with default string equality, so the match is exact and
        /// case-sensitive. Returns false both for an unknown pair and for a value that is not in
        /// the list.
        /// </summary>
        public bool ParamValueExistInList(string par_LibDeviceCategory, string par_LibDeviceType, int par_ParamIndex, string par_ParamValue)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == par_LibDeviceCategory) && (ReadDeviceDescriptor[l_Index].LibDeviceType == par_LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].KnxParameters[par_ParamIndex].ParametersList.Contains(par_ParamValue);
                }
            }
            return false;
        }

        public string GetParamName(string par_LibDeviceCategory, string par_LibDeviceType, int par_ParamIndex)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == par_LibDeviceCategory) && (ReadDeviceDescriptor[l_Index].LibDeviceType == par_LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].KnxParameters[par_ParamIndex].Name;
                }
            }
            return "ERROR";
        }

        /// <summary>
        /// Returns the array length, which Load sets from ParamNumber. When nothing matches, it
        /// returns MAX_NUMBER_OF_OBJECT_PARAMETERS.
        /// </summary>
        public int GetParametersNumbers(string par_LibDeviceCategory, string par_LibDeviceType)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == par_LibDeviceCategory) && (ReadDeviceDescriptor[l_Index].LibDeviceType == par_LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].KnxParameters.Length;
                }
            }
            return TranscoderKNX.MAX_NUMBER_OF_OBJECT_PARAMETERS;
        }

        /// <summary>
        /// Returns the ObjectLinked attribute exactly as read, which may be null if the list
        /// element lacked it.
        /// </summary>
        public string GetParamObjectLinked(string par_LibDeviceCategory, string par_LibDeviceType, int par_ParamIndex)
        {
            for (int l_Index = 0; l_Index < DeviceDescriptorNumber; l_Index++)
            {
                if ((ReadDeviceDescriptor[l_Index].LibDeviceCategory == par_LibDeviceCategory) && (ReadDeviceDescriptor[l_Index].LibDeviceType == par_LibDeviceType))
                {
                    return ReadDeviceDescriptor[l_Index].KnxParameters[par_ParamIndex].ObjectLinked;
                }
            }
            return "ERROR";
        }
    }
}

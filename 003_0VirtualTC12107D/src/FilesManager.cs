/*
 * Keeps a KNX device configuration in three forms and moves it between them: an XML file of
 * devices with their parameter values and KNX object addresses, an in-memory list of per-device
 * records, and a compact character file in which each value is one character. The XML is read by a
 * streaming reader into the record list, and it is rewritten through a DOM: an empty skeleton is
 * written or kept, the document is edited, saved to a temporary copy, and that copy is copied over
 * the real file. The character file is built from the record list with a four-hex-digit size
 * header, and it is parsed back into the list record by record. A second XML file stores which
 * group addresses each KNX object is bound to. Binary file paths are remembered in properties on
 * first use, and the character file can be archived, restored, cut into fixed-size segments and
 * compared segment by segment with its archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace KnxLinking
{
  /// <summary>
  /// Holds the loaded configuration state between calls: device records, group-address bindings and
  /// the two binary file paths. Its methods build every file path by appending a file name to the
  /// shared instance's WorkingDirectoryPath. That path must therefore be set, and must end with a
  /// separator, before any of them run.
  /// </summary>
  public class FilesManager
  {
    public const string _GroupAddressCfgFileName = "GroupAddressCfg.xml";
    /// <summary>
    /// Full path of the group-address file. It is rebuilt from the working directory each time that
    /// file is read or deleted, so it holds nothing before one of those calls.
    /// </summary>
    private string GroupAddressCfgFile;
    /// <summary>
    /// Joined to the working directory by the methods below. While the configuration file is
    /// rewritten, a Tmp_ prefixed copy of it sits in the same folder.
    /// </summary>
    public const string _ConfigurationFileName = "TranscodageKnxCfg.xml";
    public const string _UserSettingsFileName = "UserSettings.xml";

        /// <summary>
        /// Group-address bindings per KNX object. Each load replaces it with a new list, and a
        /// failed load resets it to empty. Writing the file makes it the caller's own list.
        /// </summary>
        public List<FilesManager.KnxGrpeAddress> m_KnxGrpeAddress { get; set; }

        public string GroupAddressCfgFileName
        {
            get
            {
                return FilesManager._GroupAddressCfgFileName;
            }
        }

        /// <summary>
        /// Device records shared between the XML and character forms. LoadXmlFileContext and
        /// ConvertBinaryToXml replace this list, and LoadBinaryInXmlFile writes the XML from it.
        /// </summary>
        public List<FilesManager.ConfigFileContext> CfgDeviceInfo { get; set; }

        public string ConfigurationFileName
        {
            get
            {
                return FilesManager._ConfigurationFileName;
            }
        }

        /// <summary>
        /// Path of the character-form configuration file. Methods below set it from their argument
        /// only while it equals the empty string, so the first such path stays for later calls.
        /// </summary>
        public string _PathBinCfgFile { get; set; }

        /// <summary>
        /// Path of the archive copy of that file, set under the same first-use rule as the binary
        /// path.
        /// </summary>
        public string _ArchCfgFilePath { get; set; }
        

    /// <summary>
    /// Rewrites the XML configuration file from CfgDeviceInfo, reached through the shared
    /// instance's CfgFiles. An empty skeleton is written first, so devices that are no longer in
    /// the list disappear. Then one device element is added per record. On any error it logs and
    /// returns false.
    /// </summary>
    private bool LoadBinaryInXmlFile()
    {
      string tmpConfigPath = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + "Tmp_TranscodageKnxCfg.xml";
      string configPath = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._ConfigurationFileName;
      try
      {
        // Deleting first and writing the bare skeleton drops every device the old file held.
        if (File.Exists(configPath))
          File.Delete(configPath);
        using (StreamWriter streamWriter = new StreamWriter(File.Create(configPath)))
        {
          streamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
          streamWriter.WriteLine("<TranscodageKnxCfg>");
          streamWriter.WriteLine("<KnxConfiguration>");
          streamWriter.WriteLine("</KnxConfiguration>");
          streamWriter.WriteLine("</TranscodageKnxCfg>");
        }
        if (File.Exists(tmpConfigPath))
          File.Delete(tmpConfigPath);
        // File.Copy without overwrite needs the delete above to avoid an IOException. This copy is
        // later overwritten by the save.
        File.Copy(configPath, tmpConfigPath);
        XmlDocument xmlDocument = new XmlDocument();
        // With a null resolver the document does not fetch any external DTD or entity the file
        // names.
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(configPath);
        XmlNode rootNode = xmlDocument.SelectSingleNode("TranscodageKnxCfg");
        XmlNode knxConfigurationNode = rootNode.SelectSingleNode("KnxConfiguration");
        for (int deviceIndex = 0; deviceIndex < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Count; ++deviceIndex)
        {
          int deviceId = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].GraphDeviceId;
          // 255 (byte.MaxValue) is the end marker of the character form, so a record with that id
          // gets no device element.
          if (deviceId != byte.MaxValue)
          {
            // Only the first record for a given id is written. Example: ids 4, 7, 4 give two
            // device elements, 4 and 7, and device 4 carries the first record's values.
            XmlNode existingDeviceNode = xmlDocument.SelectSingleNode("descendant::device[@DeviceId='" + deviceId + "']");
            if (existingDeviceNode == null)
            {
              XmlNode deviceNode = xmlDocument.CreateNode(XmlNodeType.Element, "device", null);
              XmlAttribute deviceIdAttribute = xmlDocument.CreateAttribute("DeviceId");
              deviceIdAttribute.Value = deviceId.ToString();
              deviceNode.Attributes.Append(deviceIdAttribute);
              XmlNode parameterListNode = xmlDocument.CreateNode(XmlNodeType.Element, "parameterKnxList", null);
              XmlAttribute paramNbAttribute = xmlDocument.CreateAttribute("ParamNb");
              // ParamNb and KnxObjectNb carry the array lengths so that LoadXmlFileContext can
              // size its arrays before reading the children. A child count above them makes that
              // load fail.
              paramNbAttribute.Value = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ParamValue.Length.ToString();
              parameterListNode.Attributes.Append(paramNbAttribute);
              int paramIndex = 0;
              while (paramIndex < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ParamValue.Length)
              {
                XmlNode parameterNode = xmlDocument.CreateNode(XmlNodeType.Element, "parameterKnx", null);
                XmlAttribute paramValAttribute = xmlDocument.CreateAttribute("ParamVal");
                paramValAttribute.Value = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ParamValue[paramIndex].ToString();
                parameterNode.Attributes.Append(paramValAttribute);
                parameterListNode.AppendChild(parameterNode);
                ++paramIndex;
              }
              XmlNode knxObjectsNode = xmlDocument.CreateNode(XmlNodeType.Element, "KnxObjects", null);
              XmlAttribute knxObjectNbAttribute = xmlDocument.CreateAttribute("KnxObjectNb");
              knxObjectNbAttribute.Value = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ObjectAddress.Length.ToString();
              knxObjectsNode.Attributes.Append(knxObjectNbAttribute);
              for (int objectIndex = 0; objectIndex < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ObjectAddress.Length; ++objectIndex)
              {
                XmlNode knxObjectNode = xmlDocument.CreateNode(XmlNodeType.Element, "KnxObject", null);
                XmlAttribute knxAddressAttribute = xmlDocument.CreateAttribute("KnxAddress");
                knxAddressAttribute.Value = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ObjectAddress[objectIndex].ToString();
                knxObjectNode.Attributes.Append(knxAddressAttribute);
                knxObjectsNode.AppendChild(knxObjectNode);
              }
              deviceNode.AppendChild(parameterListNode);
              deviceNode.AppendChild(knxObjectsNode);
              knxConfigurationNode.AppendChild(deviceNode);
            }
          }
        }
        // The document is saved to the temporary path, and only then copied with overwrite onto
        // the real file.
        xmlDocument.Save(tmpConfigPath);
        File.Copy(tmpConfigPath, configPath, true);
        return true;
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Convertion binary to XML configuration files error", ex);
        return false;
      }
    }

    /// <summary>
    /// Reads the XML configuration file with a forward-only reader into a fresh CfgDeviceInfo. It
    /// fills one record per device element and adds the record when that element closes. It returns
    /// true when the file is missing (leaving the list empty) or is fully read. It returns false
    /// after a logged error, and the list then holds only the devices closed before the error.
    /// </summary>
    public bool LoadXmlFileContext()
    {
      bool loaded = false;
      string path = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._ConfigurationFileName;
      int deviceCount = 0;
      int deviceId = 0;
      int paramIndex = 0;
      int objectCount = 0;
      int objectIndex = 0;
      int paramCount = 0;
      // The list is replaced before anything is read, so earlier records are dropped even when
      // loading fails.
      this.CfgDeviceInfo = new List<FilesManager.ConfigFileContext>();
      // A new value is started after each device, so a device with no list element keeps a null
      // ParamValue or ObjectAddress.
      FilesManager.ConfigFileContext cfgDeviceInfo = new FilesManager.ConfigFileContext();
      if (File.Exists(path))
      {
        try
        {
          // A null resolver keeps the reader from loading external resources named in the file.
          XmlReader xmlReader = new XmlTextReader(path) { XmlResolver = null };
          try
          {
            while (xmlReader.Read())
            {
              if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "device")
              {
                // A missing or non-numeric DeviceId throws here and ends the whole load with
                // false.
                deviceId = int.Parse(xmlReader.GetAttribute("DeviceId"));
                cfgDeviceInfo.GraphDeviceId = deviceId;
                // Both write positions restart at zero for each device, because children are
                // stored by position.
                objectIndex = 0;
                paramIndex = 0;
              }
              else if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "device")
              {
                // A record is kept only once its closing tag is read, so a file cut off inside a
                // device loses that device.
                this.CfgDeviceInfo.Add(cfgDeviceInfo);
                cfgDeviceInfo = new FilesManager.ConfigFileContext();
                ++deviceCount;
              }
              if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "parameterKnxList")
              {
                // The count attribute sizes the array before any parameterKnx child is read. A
                // child past that count overflows the array and fails the load. Example:
                // ParamNb="2" with three parameterKnx children fails on the third.
                paramCount = int.Parse(xmlReader.GetAttribute("ParamNb"));
                cfgDeviceInfo.ParamValue = new string[paramCount];
              }
              else if (paramCount != 0 && xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "parameterKnx")
              {
                // Values are kept as the attribute text, in document order. ConvertXmlToBinary
                // later parses each one as a 16-bit integer.
                cfgDeviceInfo.ParamValue[paramIndex] = xmlReader.GetAttribute("ParamVal");
                ++paramIndex;
              }
              if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "KnxObjects")
              {
                // The objects follow the same sizing rule as the parameters. A device with zero
                // objects is accepted only when UserSettings.xml marks it as empty.
                objectCount = int.Parse(xmlReader.GetAttribute("KnxObjectNb"));
                cfgDeviceInfo.ObjectAddress = new int[objectCount];
                // With zero objects, the device must appear under
                // UserSettings/DisplayConfiguration with both category and type equal to empty,
                // compared ignoring case. Otherwise the throw below aborts the load. A missing or
                // unreadable settings file counts as not empty.
                if (objectCount == 0)
                {
                  bool isEmptyDevice = false;
                  try
                  {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    if (File.Exists(TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._UserSettingsFileName))
                    {
                      xmlDocument.Load(TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._UserSettingsFileName);
                      // This XPath uses a lower-case deviceid attribute, unlike the DeviceId
                      // attribute of the configuration file.
                      XmlNode xmlNode = xmlDocument.SelectSingleNode("UserSettings/DisplayConfiguration/device[@deviceid='" + deviceId + "']");
                      if (xmlNode != null && xmlNode.Attributes != null && (xmlNode.Attributes["category"] != null && xmlNode.Attributes["category"].Value != null) && (xmlNode.Attributes["category"].Value.ToLower() == "empty" && xmlNode.Attributes["type"] != null && (xmlNode.Attributes["type"].Value != null && xmlNode.Attributes["type"].Value.ToLower() == "empty")))
                        isEmptyDevice = true;
                    }
                  }
                  catch (Exception ex)
                  {
                    // The settings error is only logged. isEmptyDevice stays false, so the throw
                    // below still fires.
                    TranscoderKNX.Log("Error while loading file " + TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + "UserSettings.xml for DeviceID " + deviceId, ex);
                  }
                  // The handler around the read loop catches this, so the method logs it and
                  // returns false.
                  if (!isEmptyDevice)
                    throw new Exception("empty device");
                }
              }
              else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "KnxObject")
              {
                // A missing or non-numeric KnxAddress aborts the load here.
                cfgDeviceInfo.ObjectAddress[objectIndex] = int.Parse(xmlReader.GetAttribute("KnxAddress"));
                ++objectIndex;
              }
            }
            // Reached only when the reader hits the end of the file without any exception.
            loaded = true;
          }
          catch (Exception ex)
          {
            TranscoderKNX.Log("XML files loading in context error :", ex);
          }
          finally
          {
            // The reader is closed whether or not the loop failed.
            xmlReader.Close();
          }
        }
        catch (Exception)
        {
        }
      }
      else
      {
        // A missing file is not an error: the result is true with an empty list.
        loaded = true;
      }
      return loaded;
    }

    /// <summary>
    /// Reads the group-address file into a new m_KnxGrpeAddress, one entry per KnxObject element.
    /// If the reader cannot be created, the list stays empty; if reading fails, it is reset to
    /// empty. Either way the method returns false, so callers never get a partly filled list after
    /// a failure.
    /// </summary>
    public bool LoadXmlFileKnxObjectGroupeAddress()
    {
      this.GroupAddressCfgFile = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._GroupAddressCfgFileName;
      this.m_KnxGrpeAddress = new List<FilesManager.KnxGrpeAddress>();
      // One struct value is reused for every element. Add stores a copy, and each element gets a
      // new ListOfGrpeAddress, so the entries do not share a list.
      FilesManager.KnxGrpeAddress knxGrpeAddress = new FilesManager.KnxGrpeAddress();
      XmlReader xmlReader;
      try
      {
        xmlReader = new XmlTextReader(this.GroupAddressCfgFile) { XmlResolver = null };
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Groupes addresses XML not read correctly :", ex);
        return false;
      }
      try
      {
        while (xmlReader.Read())
        {
          if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "KnxObject")
          {
            knxGrpeAddress.DeviceId = int.Parse(xmlReader.GetAttribute("DeviceId"));
            knxGrpeAddress.ObjectId = int.Parse(xmlReader.GetAttribute("KnxObjectAdress"));
            knxGrpeAddress.ObjectEisType = xmlReader.GetAttribute("EISType");
            knxGrpeAddress.ObjectSize = xmlReader.GetAttribute("ObjectSize");
            // ObjectDir is stored as an integer; only 1 maps to true.
            knxGrpeAddress.ObjectDir = int.Parse(xmlReader.GetAttribute("ObjectDir")) == 1;
            string groupAddresses = xmlReader.GetAttribute("GroupesAddresses");
            // Addresses are kept as text and split on commas without trimming. Example:
            // "1/2/3,1/2/4" gives two entries. An empty attribute gives one empty entry, and a
            // missing attribute throws and fails the load.
            string[] groupAddressArray = groupAddresses.Split(',');
            knxGrpeAddress.ListOfGrpeAddress = new List<string>();
            for (int index = 0; index < groupAddressArray.Length; ++index)
              knxGrpeAddress.ListOfGrpeAddress.Add(groupAddressArray[index]);
            TranscoderKNX.Log("Device id : " + knxGrpeAddress.DeviceId + ", KNX object adress : " + knxGrpeAddress.ObjectId + ", Group adresses : " + groupAddresses);
            this.m_KnxGrpeAddress.Add(knxGrpeAddress);
          }
        }
        xmlReader.Close();
        return true;
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Groups addresses XML files not loaded", ex);
        xmlReader.Close();
        // Discards the entries read before the error.
        this.m_KnxGrpeAddress = new List<FilesManager.KnxGrpeAddress>();
        return false;
      }
    }

    /// <summary>
    /// Removes the group-address file if it exists. The path field is refreshed from the working
    /// directory first.
    /// </summary>
    public void DeleteGroupAddressCfgFile()
    {
      this.GroupAddressCfgFile = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._GroupAddressCfgFileName;
      if (!File.Exists(this.GroupAddressCfgFile))
        return;
      File.Delete(this.GroupAddressCfgFile);
    }

    /// <summary>
    /// Appends one device element built from the shared instance's m_GraphDevice entry for this id.
    /// It returns true only when the element was added and saved. It returns false when the device
    /// is already in the file, which leaves the file unchanged, or after a logged error.
    /// </summary>
    public bool AddDeviceToXmlConfigFile(int par_GraphDeviceId)
    {
      string configPath = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._ConfigurationFileName;
      string tmpConfigPath = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + "Tmp_TranscodageKnxCfg.xml";
      try
      {
        // Unlike LoadBinaryInXmlFile, this keeps an existing file and writes a skeleton only when
        // the file is missing.
        if (!File.Exists(configPath))
        {
          using (StreamWriter streamWriter = new StreamWriter(File.Create(configPath)))
          {
            streamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            streamWriter.WriteLine("<TranscodageKnxCfg>");
            streamWriter.WriteLine("<KnxConfiguration>");
            streamWriter.WriteLine("</KnxConfiguration>");
            streamWriter.WriteLine("</TranscodageKnxCfg>");
          }
        }
        if (File.Exists(tmpConfigPath))
          File.Delete(tmpConfigPath);
        // When a device is added, the later save overwrites this temporary copy. When the device
        // already exists, the copy stays as a plain duplicate of the file.
        File.Copy(configPath, tmpConfigPath);
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(configPath);
        XmlNode rootNode = xmlDocument.SelectSingleNode("TranscodageKnxCfg");
        XmlNode knxConfigurationNode = rootNode.SelectSingleNode("KnxConfiguration");
        // The lookup covers the whole document, so any device element with this id counts as
        // existing.
        XmlNode existingDeviceNode = xmlDocument.SelectSingleNode("descendant::device[@DeviceId='" + par_GraphDeviceId + "']");
        if (existingDeviceNode == null)
        {
          XmlNode deviceNode = xmlDocument.CreateNode(XmlNodeType.Element, "device", null);
          XmlAttribute deviceIdAttribute = xmlDocument.CreateAttribute("DeviceId");
          deviceIdAttribute.Value = par_GraphDeviceId.ToString();
          deviceNode.Attributes.Append(deviceIdAttribute);
          XmlNode parameterListNode = xmlDocument.CreateNode(XmlNodeType.Element, "parameterKnxList", null);
          XmlAttribute paramNbAttribute = xmlDocument.CreateAttribute("ParamNb");
          // ParametersNumber and ObjectNumber of the graph device give both the count attributes
          // and the loop bounds, so each count matches its children.
          paramNbAttribute.Value = TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].ParametersNumber.ToString();
          parameterListNode.Attributes.Append(paramNbAttribute);
          for (int index = 0; index < TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].ParametersNumber; ++index)
          {
            XmlNode parameterNode = xmlDocument.CreateNode(XmlNodeType.Element, "parameterKnx", null);
            XmlAttribute paramValAttribute = xmlDocument.CreateAttribute("ParamVal");
            paramValAttribute.Value = TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].Parameter[index].Value.ToString();
            parameterNode.Attributes.Append(paramValAttribute);
            parameterListNode.AppendChild(parameterNode);
          }
          XmlNode knxObjectsNode = xmlDocument.CreateNode(XmlNodeType.Element, "KnxObjects", null);
          XmlAttribute knxObjectNbAttribute = xmlDocument.CreateAttribute("KnxObjectNb");
          knxObjectNbAttribute.Value = TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].ObjectNumber.ToString();
          knxObjectsNode.Attributes.Append(knxObjectNbAttribute);
          for (int index = 0; index < TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].ObjectNumber; ++index)
          {
            XmlNode knxObjectNode = xmlDocument.CreateNode(XmlNodeType.Element, "KnxObject", null);
            XmlAttribute knxAddressAttribute = xmlDocument.CreateAttribute("KnxAddress");
            knxAddressAttribute.Value = TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].m_TrObject[index].AddressKnx.ToString();
            knxObjectNode.Attributes.Append(knxAddressAttribute);
            knxObjectsNode.AppendChild(knxObjectNode);
          }
          deviceNode.AppendChild(parameterListNode);
          deviceNode.AppendChild(knxObjectsNode);
          knxConfigurationNode.AppendChild(deviceNode);
          // Save and copy sit inside the branch, so the file is untouched when the device already
          // exists.
          xmlDocument.Save(tmpConfigPath);
          File.Copy(tmpConfigPath, configPath, true);
          return true;
        }
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Error on adding devices to XML conguration file :", ex);
      }
      return false;
    }

    /// <summary>
    /// Removes the device element with this id and rewrites the file through the temporary copy. A
    /// missing file is first created as an empty skeleton. It returns true whether or not the
    /// device was present, and false only after a logged error.
    /// </summary>
    public bool DeleteDeviceInXmlConfigFile(int par_GraphDeviceId)
    {
      string configPath = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._ConfigurationFileName;
      string tmpConfigPath = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + "Tmp_TranscodageKnxCfg.xml";
      try
      {
        if (!File.Exists(configPath))
        {
          using (StreamWriter streamWriter = new StreamWriter(File.Create(configPath)))
          {
            streamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            streamWriter.WriteLine("<TranscodageKnxCfg>");
            streamWriter.WriteLine("<KnxConfiguration>");
            streamWriter.WriteLine("</KnxConfiguration>");
            streamWriter.WriteLine("</TranscodageKnxCfg>");
          }
        }
        if (File.Exists(tmpConfigPath))
          File.Delete(tmpConfigPath);
        File.Copy(configPath, tmpConfigPath);
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(configPath);
        XmlNode rootNode = xmlDocument.SelectSingleNode("TranscodageKnxCfg");
        XmlNode knxConfigurationNode = rootNode.SelectSingleNode("KnxConfiguration");
        // Only the first match is removed. RemoveChild throws when that element is not a direct
        // child of KnxConfiguration, and the catch then returns false.
        XmlNode deviceNode = xmlDocument.SelectSingleNode("descendant::device[@DeviceId='" + par_GraphDeviceId + "']");
        if (deviceNode != null)
          knxConfigurationNode.RemoveChild(deviceNode);
        xmlDocument.Save(tmpConfigPath);
        File.Copy(tmpConfigPath, configPath, true);
        return true;
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Error on deleting device in XML configuration Files", ex);
        return false;
      }
    }

    /// <summary>
    /// Refreshes a device entry by deleting it and adding it again from the current graph data. The
    /// add runs only when the delete succeeded, and both must succeed for true.
    /// </summary>
    public bool ModifyDeviceDeviceParamInXMlConfigFile(int par_GraphDeviceId)
    {
      if (this.DeleteDeviceInXmlConfigFile(par_GraphDeviceId) && this.AddDeviceToXmlConfigFile(par_GraphDeviceId))
        return true;
      return false;
    }

    /// <summary>
    /// Reloads CfgDeviceInfo from the XML file and writes it in character form with a size header.
    /// Each record is the id, the parameter count, the parameters, the object count and the
    /// addresses, each cast to one char. Example: id 5, parameters "1" and "0", and one object at
    /// 12 give chars 5, 2, 1, 0, 1, 12.
    /// </summary>
    public bool ConvertXmlToBinary(string par_PathBinCfgFile)
    {
      // The argument becomes the stored binary path only while the stored path equals the empty
      // string. The output itself always goes to the argument path.
      if (this._PathBinCfgFile == "")
        this._PathBinCfgFile = par_PathBinCfgFile;
      try
      {
        List<char> binCfgBuffer = new List<char>();
        // When the XML load fails, nothing is written and false is returned. A missing XML file
        // loads as an empty list, so no records are added.
        if (TranscoderKNX.theUniqueInstance.CfgFiles.LoadXmlFileContext())
        {
          for (int deviceIndex = 0; deviceIndex < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Count; ++deviceIndex)
          {
            binCfgBuffer.Add((char) TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].GraphDeviceId);
            // Counts come from the array lengths, so a record with a null ParamValue or
            // ObjectAddress throws and the method returns false.
            binCfgBuffer.Add((char) TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ParamValue.Length);
            for (int paramIndex = 0; paramIndex < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ParamValue.Length; ++paramIndex)
              binCfgBuffer.Add((char) Convert.ToInt16(TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ParamValue[paramIndex]));
            binCfgBuffer.Add((char) TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ObjectAddress.Length);
            for (int objectIndex = 0; objectIndex < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ObjectAddress.Length; ++objectIndex)
              binCfgBuffer.Add((char) TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[deviceIndex].ObjectAddress[objectIndex]);
          }
          // WriteCfgBinaryFile keeps any content already in the target file, appends the buffer
          // and puts the size header in front.
          this.WriteCfgBinaryFile(binCfgBuffer, par_PathBinCfgFile, true);
          return true;
        }
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Error during convertion of XML configuration file to Binary", ex);
      }
      return false;
    }

    public bool DeleteXmlConfigFile()
    {
      string path = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._ConfigurationFileName;
      if (File.Exists(path))
        File.Delete(path);
      return true;
    }

    /// <summary>
    /// Rewrites the group-address file from the given list and makes that list the current
    /// m_KnxGrpeAddress. Objects with no group address are left out. The skeleton is written
    /// outside the try, so a file-system error there reaches the caller instead of returning false.
    /// </summary>
    public bool CreateKnxObjectGroupeAddressXlmCfgFile(List<FilesManager.KnxGrpeAddress> par_ContexteOfGroupeAddresList)
    {
      string path = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._GroupAddressCfgFileName;
      if (File.Exists(path))
        File.Delete(path);
      using (StreamWriter streamWriter = new StreamWriter(File.Create(path)))
      {
        streamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
        streamWriter.WriteLine("<KnxObjects>");
        streamWriter.WriteLine("</KnxObjects>");
      }
      // Assigning the caller's list shares the same instance, so later changes by the caller show
      // up here too.
      this.m_KnxGrpeAddress = new List<FilesManager.KnxGrpeAddress>();
      this.m_KnxGrpeAddress = par_ContexteOfGroupeAddresList;
      try
      {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(path);
        XmlNode knxObjectsNode = xmlDocument.SelectSingleNode("KnxObjects");
        for (int index = 0; index < this.m_KnxGrpeAddress.Count; ++index)
        {
          // A null ListOfGrpeAddress throws here, and the catch returns false.
          if (this.m_KnxGrpeAddress[index].ListOfGrpeAddress.Count != 0)
          {
            XmlNode knxObjectNode = xmlDocument.CreateNode(XmlNodeType.Element, "KnxObject", null);
            XmlAttribute deviceIdAttribute = xmlDocument.CreateAttribute("DeviceId");
            deviceIdAttribute.Value = this.m_KnxGrpeAddress[index].DeviceId.ToString();
            knxObjectNode.Attributes.Append(deviceIdAttribute);
            XmlAttribute objectAddressAttribute = xmlDocument.CreateAttribute("KnxObjectAdress");
            objectAddressAttribute.Value = this.m_KnxGrpeAddress[index].ObjectId.ToString();
            knxObjectNode.Attributes.Append(objectAddressAttribute);
            XmlAttribute eisTypeAttribute = xmlDocument.CreateAttribute("EISType");
            eisTypeAttribute.Value = this.m_KnxGrpeAddress[index].ObjectEisType.ToString();
            knxObjectNode.Attributes.Append(eisTypeAttribute);
            XmlAttribute objectSizeAttribute = xmlDocument.CreateAttribute("ObjectSize");
            objectSizeAttribute.Value = this.m_KnxGrpeAddress[index].ObjectSize.ToString();
            knxObjectNode.Attributes.Append(objectSizeAttribute);
            XmlAttribute objectDirAttribute = xmlDocument.CreateAttribute("ObjectDir");
            // Convert.ToInt16 of a bool gives 1 or 0, the form that
            // LoadXmlFileKnxObjectGroupeAddress reads back.
            objectDirAttribute.Value = Convert.ToInt16(this.m_KnxGrpeAddress[index].ObjectDir).ToString();
            knxObjectNode.Attributes.Append(objectDirAttribute);
            XmlAttribute groupAddressesAttribute = xmlDocument.CreateAttribute("GroupesAddresses");
            string groupAddresses = "";
            for (int addressIndex = 0; addressIndex < this.m_KnxGrpeAddress[index].ListOfGrpeAddress.Count; ++addressIndex)
            {
              groupAddresses += this.m_KnxGrpeAddress[index].ListOfGrpeAddress[addressIndex].ToString();
              groupAddresses += ",";
            }
            // Each address is followed by a comma, and the last comma is dropped. Example: 1/0/1
            // and 1/0/2 give "1/0/1,1/0/2". The count check above keeps the string non-empty here.
            groupAddressesAttribute.Value = groupAddresses.Remove(groupAddresses.Length - 1, 1);
            knxObjectNode.Attributes.Append(groupAddressesAttribute);
            knxObjectsNode.AppendChild(knxObjectNode);
          }
        }
        // Saved straight over the same path, without a temporary copy.
        xmlDocument.Save(path);
        return true;
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Error during creation of group Addresses XML file ", ex);
        return false;
      }
    }

    /// <summary>
    /// Rebuilds a character-form file from received text segments. Their characters are joined in
    /// order and written to the given path without a size header. Any old file is deleted first, so
    /// nothing is appended to it.
    /// </summary>
    public void ConvertRxBuffToBinary(string[] par_ConfigFileReceived, string par_PathOfFileBinExtractName)
    {
      UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
      List<char> binCfgBuffer = new List<char>();
      for (int index = 0; index < par_ConfigFileReceived.Length; ++index)
      {
        // Each segment is encoded as UTF-16 bytes, re-encoded as UTF-8 and decoded again. This
        // gives back the same characters for well-formed text, which are then added one by one.
        foreach (char ch in Encoding.UTF8.GetChars(Encoding.Convert(Encoding.Unicode, Encoding.UTF8, unicodeEncoding.GetBytes(par_ConfigFileReceived[index].ToCharArray()))))
          binCfgBuffer.Add(ch);
      }
      if (File.Exists(par_PathOfFileBinExtractName))
        File.Delete(par_PathOfFileBinExtractName);
      this.WriteCfgBinaryFile(binCfgBuffer, par_PathOfFileBinExtractName, false);
    }

    /// <summary>
    /// Writes the buffer after any content already at the path, and computes a size over the old
    /// content plus the buffer. With WriteFileInfos set, that size goes in front as four upper-case
    /// hex digits. Example: an empty file and 42 chars give "002A" followed by the 42 chars.
    /// </summary>
    public void WriteCfgBinaryFile(List<char> par_BinCfgBuffer, string par_PathOfBincfgFile, bool WriteFileInfos)
    {
      string fileDatas = "";
      if (File.Exists(par_PathOfBincfgFile))
      {
        using (StreamReader streamReader = new StreamReader(par_PathOfBincfgFile))
          fileDatas = streamReader.ReadToEnd();
      }
      // The size counts characters, not bytes, and does not include the four header digits.
      int fileSize = fileDatas.Length + par_BinCfgBuffer.Count;
      string sizeHex = string.Format("{0:X}", fileSize);
      // Left-pads with zeros to four digits; a longer value is left as is.
      int missingDigits = 4 - sizeHex.Length;
      for (int index = 0; index < missingDigits; ++index)
        sizeHex = sizeHex.Insert(0, "0");
      for (int index = 0; index < par_BinCfgBuffer.Count; ++index)
        fileDatas += par_BinCfgBuffer[index].ToString();
      string crcHex = string.Format("{0:X}", this.ComputeCheckSumCrc(fileDatas));
      for (int index = 0; index < 4 - crcHex.Length; ++index)
        crcHex = crcHex.Insert(0, "0");
      if (WriteFileInfos)
        fileDatas = fileDatas.Insert(0, sizeHex);
      // StreamWriter(path) truncates the file and encodes it as UTF-8. The readers in this class
      // decode with the same default encoding.
      using (StreamWriter streamWriter = new StreamWriter(par_PathOfBincfgFile))
        streamWriter.Write(fileDatas);
    }

    /// <summary>
    /// Parses the character-form file into a new CfgDeviceInfo and rewrites the XML file from it.
    /// It returns false on a repeated device id, a failed XML rewrite or a logged error, and true
    /// otherwise.
    /// </summary>
    public bool ConvertBinaryToXml(int par_PtrReadIndex, string par_PathBinCfgFile)
    {
      // Only the first path is kept, and the file read below is always the stored path.
      if (this._PathBinCfgFile == "")
        this._PathBinCfgFile = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + par_PathBinCfgFile;
      try
      {
        using (StreamReader streamReader = new StreamReader(this._PathBinCfgFile))
        {
          // The size comes from the first four characters of the stored file, as written by
          // WriteCfgBinaryFile.
          int fileSize = this.GetSizeOfBinarayCfgFile(par_PathBinCfgFile);
          int readCount = 0;
          FilesManager.ConfigFileContext config = new FilesManager.ConfigFileContext();
          // The shared instance's list is replaced, so earlier records are gone even if parsing
          // fails.
          TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo = null;
          TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo = new List<FilesManager.ConfigFileContext>();
          // Skips par_PtrReadIndex characters before the first record. For a file written by
          // ConvertXmlToBinary, a value of 4 skips exactly the size header.
          for (int index = 0; index < par_PtrReadIndex; ++index)
            streamReader.Read();
          while (!streamReader.EndOfStream)
          {
            // readCount counts only record characters. Parsing stops once the header's size has
            // been consumed, at the end of the stream, or at a terminator.
            if (readCount >= fileSize)
              break;
            config.GraphDeviceId = streamReader.Read();
            ++readCount;
            // An id of 255 ends the list.
            if (config.GraphDeviceId != byte.MaxValue)
            {
              // Each count is one character, so array lengths range from 0 to 65535. Reading past
              // the end returns -1, which throws as an array length and is caught below.
              config.ParamValue = new string[streamReader.Read()];
              ++readCount;
              for (int index = 0; index < config.ParamValue.Length; ++index)
              {
                config.ParamValue[index] = Convert.ToInt16(streamReader.Read()).ToString();
                ++readCount;
              }
              config.ObjectAddress = new int[streamReader.Read()];
              ++readCount;
              for (int index = 0; index < config.ObjectAddress.Length; ++index)
              {
                config.ObjectAddress[index] = streamReader.Read();
                ++readCount;
              }
              // A repeated id makes the method return false without touching the XML. The
              // exception is an object count of 255, which, as for a new record, ends parsing and
              // keeps the records read so far.
              if (TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Exists(c => c.GraphDeviceId == config.GraphDeviceId))
              {
                if (config.ObjectAddress.Length == byte.MaxValue)
                  break;
                return false;
              }
              if (config.ObjectAddress.Length == byte.MaxValue)
                break;
              // config is a struct, so Add stores a copy. Each record gets new arrays on the next
              // pass, so stored records do not share them.
              TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Add(config);
            }
            else
              break;
          }
          // Writes the XML from the records just parsed; if that fails, the method fails.
          if (!this.LoadBinaryInXmlFile())
            return false;
          return true;
        }
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Error during convertion Binary configuration file to XML file", ex);
      }
      return false;
    }

    /// <summary>
    /// Copies the current binary file to the archive path, replacing any old archive. It returns
    /// false when there is no binary file or the copy fails.
    /// </summary>
    public bool ArchiveBinCfFile(string par_SrcBinFilePath)
    {
      // The argument becomes the archive path only while the stored one equals the empty string.
      if (this._ArchCfgFilePath == "")
        this._ArchCfgFilePath = par_SrcBinFilePath;
      try
      {
        if (File.Exists(this._PathBinCfgFile))
        {
          if (File.Exists(this._ArchCfgFilePath))
            File.Delete(this._ArchCfgFilePath);
          File.Copy(this._PathBinCfgFile, this._ArchCfgFilePath);
        }
        else
          return false;
        return true;
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Error during the archiving of cfg binary file :", ex);
        return false;
      }
    }

    /// <summary>
    /// Returns the binary file cut into segments of ComUartMaxMemorySegmentSize characters, or null
    /// when the file does not exist.
    /// </summary>
    public string[] GetBinConfigData()
    {
      if (File.Exists(this._PathBinCfgFile))
      {
        string fileDatas;
        using (StreamReader streamReader = new StreamReader(this._PathBinCfgFile))
          fileDatas = streamReader.ReadToEnd();
        return this.SplitStringEachBytesPeach(fileDatas, TranscoderKNX.ComUartMaxMemorySegmentSize);
      }
      return null;
    }

    /// <summary>
    /// Restores the binary file from its archive, the reverse of ArchiveBinCfFile. The given names
    /// are joined to the working directory, again only while the stored paths equal the empty
    /// string. It returns false when there is no archive or the copy fails.
    /// </summary>
    public bool RecupFromArchiveBinCfFile(string par_BinFileName, string par_ArchCfgFilePath)
    {
      if (this._PathBinCfgFile == "")
        this._PathBinCfgFile = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + par_BinFileName;
      if (this._ArchCfgFilePath == "")
        this._ArchCfgFilePath = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + par_ArchCfgFilePath;
      try
      {
        if (File.Exists(this._ArchCfgFilePath))
        {
          if (File.Exists(this._PathBinCfgFile))
            File.Delete(this._PathBinCfgFile);
          File.Copy(this._ArchCfgFilePath, this._PathBinCfgFile);
        }
        else
          return false;
        return true;
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Error during recuperation of archive file :", ex);
        return false;
      }
    }

    /// <summary>
    /// Cuts a string into consecutive pieces of par_BytePeach characters, with a shorter last piece
    /// when the length is not a multiple. Example: 10 characters in pieces of 4 give 10/4 = 2.5,
    /// rounded up to 3 pieces of 4, 4 and 2 characters. An empty string gives an empty array.
    /// </summary>
    public string[] SplitStringEachBytesPeach(string par_StringToSplit, int par_BytePeach)
    {
      // Dividing in double and adding one when a fraction remains gives the ceiling of the
      // division.
      double exactSegmentCount = (double) par_StringToSplit.Length / (double) par_BytePeach;
      int segmentCount = (int) exactSegmentCount;
      if (exactSegmentCount - (double) segmentCount > 0.0)
        ++segmentCount;
      // Elements start as null. Concatenating null with a string gives that string, so each piece
      // builds up from nothing.
      string[] segments = new string[segmentCount];
      for (int segmentIndex = 0; segmentIndex < segmentCount; ++segmentIndex)
      {
        int segmentLength;
        // A string shorter than one piece becomes a single piece holding all of it.
        if (par_StringToSplit.Length < par_BytePeach)
          segmentLength = par_StringToSplit.Length;
        else if (segmentIndex == segmentCount - 1)
          segmentLength = par_StringToSplit.Length - (segmentCount - 1) * par_BytePeach;
        else
          segmentLength = par_BytePeach;
        for (int charIndex = 0; charIndex < segmentLength; ++charIndex)
          segments[segmentIndex] = segments[segmentIndex] + par_StringToSplit[segmentIndex * par_BytePeach + charIndex].ToString();
      }
      return segments;
    }

    /// <summary>
    /// Lists the indices of the segments that differ between the binary file and its archive, using
    /// the same segment size as GetBinConfigData. Extra segments in the binary file count as
    /// changed, and extra archive segments are ignored. Without an archive, every segment is
    /// listed. Example: a binary of 5 segments against an archive of 3, where segment 1 differs,
    /// gives 1, 3, 4.
    /// </summary>
    public List<int> GetDiffFromArchiveBinaryFile()
    {
      List<int> intList = new List<int>();
      int index = 0;
      try
      {
        string binFileDatas;
        using (StreamReader streamReader = new StreamReader(this._PathBinCfgFile))
          binFileDatas = streamReader.ReadToEnd();
        string[] binSegments = this.SplitStringEachBytesPeach(binFileDatas, TranscoderKNX.ComUartMaxMemorySegmentSize);
        if (File.Exists(this._ArchCfgFilePath))
        {
          string archFileDatas;
          using (StreamReader streamReader = new StreamReader(this._ArchCfgFilePath))
            archFileDatas = streamReader.ReadToEnd();
          string[] archSegments = this.SplitStringEachBytesPeach(archFileDatas, TranscoderKNX.ComUartMaxMemorySegmentSize);
          if (binSegments.Length <= archSegments.Length)
          {
            for (int segmentIndex = 0; segmentIndex < binSegments.Length; ++segmentIndex)
            {
              if (binSegments[segmentIndex].CompareTo(archSegments[segmentIndex]) != 0)
                intList.Add(segmentIndex);
            }
          }
          else
          {
            for (; index < archSegments.Length; ++index)
            {
              if (archSegments[index].CompareTo(binSegments[index]) != 0)
                intList.Add(index);
            }
            while (index < binSegments.Length)
            {
              intList.Add(index);
              ++index;
            }
          }
        }
        else
        {
          while (index < binSegments.Length)
          {
            intList.Add(index);
            ++index;
          }
        }
      }
      catch (Exception ex)
      {
        // After an error, the list holds only the indices collected before it.
        TranscoderKNX.Log("GetDiffFromArchiveBin : Error of file loading, Nothing to update", ex);
      }
      return intList;
    }

    public ushort GetCRC16OfBinarayCfgFile(string Par_BinaryFilePath)
    {
      string crcHex = "";
      if (File.Exists(this._PathBinCfgFile))
      {
        using (StreamReader streamReader = new StreamReader(this._PathBinCfgFile))
        {
          for (int index = 0; index < 0; ++index)
            crcHex += Convert.ToString((char) streamReader.Read());
        }
      }
      return (ushort) Convert.ToInt32(crcHex, 16);
    }
    // Computing the CRC
    public ushort ComputeCheckSumCrc(string par_fileDatas)
    {
      // Each character goes through the same UTF-16 to UTF-8 round trip as received data and is
      // then narrowed to one byte. The bytes go to KC_ComputeCheckSum of the shared instance.
      UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
      char[] chars = Encoding.UTF8.GetChars(Encoding.Convert(Encoding.Unicode, Encoding.UTF8, unicodeEncoding.GetBytes(par_fileDatas.ToCharArray())));
      byte[] bytes = new byte[chars.Length];
      for (int index = 0; index < chars.Length; ++index)
      {
        try
        {
          // Convert.ToByte throws for a character above 255. The error is logged and that byte
          // stays 0, so the checksum input still has one byte per character.
          bytes[index] = Convert.ToByte(chars[index]);
        }
        catch (Exception ex)
        {
          TranscoderKNX.Log("Exception in Filemanager.ComputeCheckSumCrc", ex);
        }
      }
      return TranscoderKNX.theUniqueInstance.KC_ComputeCheckSum(bytes);
    }
    // Reading the size header of a Bin file
    public ushort GetSizeOfBinarayCfgFile(string Par_BinaryFilePath)
    {
      // Starting from "0" keeps the hex text parseable, and the four characters read are appended
      // to it. Example: the header "002A" gives "0002A", which is 42. A missing file gives 0.
      string sizeHex = "0";
      if (File.Exists(this._PathBinCfgFile))
      {
        using (StreamReader streamReader = new StreamReader(this._PathBinCfgFile))
        {
          for (int index = 0; index < 0; ++index)
            streamReader.Read();
          for (int index = 0; index < 4; ++index)
            sizeHex += Convert.ToString((char) streamReader.Read());
        }
      }
      // Non-hex header characters make Convert.ToInt32 throw to the caller.
      return (ushort) Convert.ToInt32(sizeHex, 16);
    }

        /// <summary>
        /// One device record: the graph device id, its parameter values and its KNX object
        /// addresses. The array lengths become the ParamNb and KnxObjectNb attributes and the count
        /// characters of the binary form.
        /// </summary>
        public struct ConfigFileContext
    {
      public int GraphDeviceId;
      public string[] ParamValue;
      public int[] ObjectAddress;
    }

        /// <summary>
        /// One KNX object's group-address binding as stored in the group-address file. ObjectDir is
        /// written as 1 or 0, and ListOfGrpeAddress as comma-joined text.
        /// </summary>
        public struct KnxGrpeAddress
    {
      public int DeviceId;
      public int ObjectId;
      public bool ObjectDir;
      public string ObjectSize;
      public string ObjectEisType;
      public List<string> ListOfGrpeAddress;
    }
  }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace KnxLinking
{
  public class FilesManager
  {
    public const string _GroupAddressCfgFileName = "GroupAddressCfg.xml";
    private string GroupAddressCfgFile;
    public const string _ConfigurationFileName = "TranscodageKnxCfg.xml";
    public const string _UserSettingsFileName = "UserSettings.xml";

        public List<FilesManager.KnxGrpeAddress> m_KnxGrpeAddress { get; set; }

        public string GroupAddressCfgFileName
        {
            get
            {
                return FilesManager._GroupAddressCfgFileName;
            }
        }

        public List<FilesManager.ConfigFileContext> CfgDeviceInfo { get; set; }

        public string ConfigurationFileName
        {
            get
            {
                return FilesManager._ConfigurationFileName;
            }
        }

        public string _PathBinCfgFile { get; set; }

        public string _ArchCfgFilePath { get; set; }
        

    private bool LoadBinaryInXmlFile()
    {
      string str1 = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + "Tmp_TranscodageKnxCfg.xml";
      string str2 = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._ConfigurationFileName;
      try
      {
        if (File.Exists(str2))
          File.Delete(str2);
        using (StreamWriter streamWriter = new StreamWriter(File.Create(str2)))
        {
          streamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
          streamWriter.WriteLine("<TranscodageKnxCfg>");
          streamWriter.WriteLine("<KnxConfiguration>");
          streamWriter.WriteLine("</KnxConfiguration>");
          streamWriter.WriteLine("</TranscodageKnxCfg>");
        }
        if (File.Exists(str1))
          File.Delete(str1);
        File.Copy(str2, str1);
        XmlDocument xmlDocument1 = new XmlDocument();
        xmlDocument1.XmlResolver = null;
        xmlDocument1.Load(str2);
        XmlNode xmlNode1 = xmlDocument1.SelectSingleNode("TranscodageKnxCfg");
        XmlNode xmlNode2 = xmlNode1.SelectSingleNode("KnxConfiguration");
        for (int index1 = 0; index1 < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Count; ++index1)
        {
          int num1 = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].GraphDeviceId;
          if (num1 != byte.MaxValue)
          {
            XmlNode xmlNode3 = xmlDocument1.SelectSingleNode("descendant::device[@DeviceId='" + num1 + "']");
            if (xmlNode3 == null)
            {
              XmlNode node1 = xmlDocument1.CreateNode(XmlNodeType.Element, "device", null);
              XmlAttribute attribute1 = xmlDocument1.CreateAttribute("DeviceId");
              attribute1.Value = num1.ToString();
              node1.Attributes.Append(attribute1);
              XmlNode node2 = xmlDocument1.CreateNode(XmlNodeType.Element, "parameterKnxList", null);
              XmlAttribute attribute2 = xmlDocument1.CreateAttribute("ParamNb");
              attribute2.Value = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ParamValue.Length.ToString();
              node2.Attributes.Append(attribute2);
              int index2 = 0;
              while (index2 < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ParamValue.Length)
              {
                XmlNode node3 = xmlDocument1.CreateNode(XmlNodeType.Element, "parameterKnx", null);
                XmlAttribute attribute3 = xmlDocument1.CreateAttribute("ParamVal");
                attribute3.Value = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ParamValue[index2].ToString();
                node3.Attributes.Append(attribute3);
                node2.AppendChild(node3);
                ++index2;
              }
              XmlNode node4 = xmlDocument1.CreateNode(XmlNodeType.Element, "KnxObjects", null);
              XmlAttribute attribute4 = xmlDocument1.CreateAttribute("KnxObjectNb");
              attribute4.Value = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ObjectAddress.Length.ToString();
              node4.Attributes.Append(attribute4);
              for (int index3 = 0; index3 < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ObjectAddress.Length; ++index3)
              {
                XmlNode node3 = xmlDocument1.CreateNode(XmlNodeType.Element, "KnxObject", null);
                XmlAttribute attribute3 = xmlDocument1.CreateAttribute("KnxAddress");
                attribute3.Value = TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ObjectAddress[index3].ToString();
                node3.Attributes.Append(attribute3);
                node4.AppendChild(node3);
              }
              node1.AppendChild(node2);
              node1.AppendChild(node4);
              xmlNode2.AppendChild(node1);
            }
          }
        }
        xmlDocument1.Save(str1);
        File.Copy(str1, str2, true);
        return true;
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Convertion binary to XML configuration files error", ex);
        return false;
      }
    }

    public bool LoadXmlFileContext()
    {
      bool flag1 = false;
      string path = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._ConfigurationFileName;
      int num1 = 0;
      int num2 = 0;
      int index = 0;
      int num3 = 0;
      int num4 = 0;
      int num5 = 0;
      this.CfgDeviceInfo = new List<FilesManager.ConfigFileContext>();
      FilesManager.ConfigFileContext cfgDeviceInfo = new FilesManager.ConfigFileContext();
      if (File.Exists(path))
      {
        try
        {
          XmlReader xmlReader = new XmlTextReader(path) { XmlResolver = null };
          try
          {
            while (xmlReader.Read())
            {
              if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "device")
              {
                num2 = int.Parse(xmlReader.GetAttribute("DeviceId"));
                cfgDeviceInfo.GraphDeviceId = num2;
                num4 = 0;
                index = 0;
              }
              else if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "device")
              {
                this.CfgDeviceInfo.Add(cfgDeviceInfo);
                cfgDeviceInfo = new FilesManager.ConfigFileContext();
                ++num1;
              }
              if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "parameterKnxList")
              {
                num5 = int.Parse(xmlReader.GetAttribute("ParamNb"));
                cfgDeviceInfo.ParamValue = new string[num5];
              }
              else if (num5 != 0 && xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "parameterKnx")
              {
                cfgDeviceInfo.ParamValue[index] = xmlReader.GetAttribute("ParamVal");
                ++index;
              }
              if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "KnxObjects")
              {
                num3 = int.Parse(xmlReader.GetAttribute("KnxObjectNb"));
                cfgDeviceInfo.ObjectAddress = new int[num3];
                if (num3 == 0)
                {
                  bool flag2 = false;
                  try
                  {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    if (File.Exists(TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._UserSettingsFileName))
                    {
                      xmlDocument.Load(TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._UserSettingsFileName);
                      XmlNode xmlNode = xmlDocument.SelectSingleNode("UserSettings/DisplayConfiguration/device[@deviceid='" + num2 + "']");
                      if (xmlNode != null && xmlNode.Attributes != null && (xmlNode.Attributes["category"] != null && xmlNode.Attributes["category"].Value != null) && (xmlNode.Attributes["category"].Value.ToLower() == "empty" && xmlNode.Attributes["type"] != null && (xmlNode.Attributes["type"].Value != null && xmlNode.Attributes["type"].Value.ToLower() == "empty")))
                        flag2 = true;
                    }
                  }
                  catch (Exception ex)
                  {
                    TranscoderKNX.Log("Error while loading file " + TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + "UserSettings.xml for DeviceID " + num2, ex);
                  }
                  if (!flag2)
                    throw new Exception("empty device");
                }
              }
              else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "KnxObject")
              {
                cfgDeviceInfo.ObjectAddress[num4] = int.Parse(xmlReader.GetAttribute("KnxAddress"));
                ++num4;
              }
            }
            flag1 = true;
          }
          catch (Exception ex)
          {
            TranscoderKNX.Log("XML files loading in context error :", ex);
          }
          finally
          {
            xmlReader.Close();
          }
        }
        catch (Exception)
        {
        }
      }
      else
      {
        flag1 = true;
      }
      return flag1;
    }

    public bool LoadXmlFileKnxObjectGroupeAddress()
    {
      this.GroupAddressCfgFile = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._GroupAddressCfgFileName;
      this.m_KnxGrpeAddress = new List<FilesManager.KnxGrpeAddress>();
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
            knxGrpeAddress.ObjectDir = int.Parse(xmlReader.GetAttribute("ObjectDir")) == 1;
            string attribute = xmlReader.GetAttribute("GroupesAddresses");
            string[] strArray = attribute.Split(',');
            knxGrpeAddress.ListOfGrpeAddress = new List<string>();
            for (int index = 0; index < strArray.Length; ++index)
              knxGrpeAddress.ListOfGrpeAddress.Add(strArray[index]);
            TranscoderKNX.Log("Device id : " + knxGrpeAddress.DeviceId + ", KNX object adress : " + knxGrpeAddress.ObjectId + ", Group adresses : " + attribute);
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
        this.m_KnxGrpeAddress = new List<FilesManager.KnxGrpeAddress>();
        return false;
      }
    }

    public void DeleteGroupAddressCfgFile()
    {
      this.GroupAddressCfgFile = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._GroupAddressCfgFileName;
      if (!File.Exists(this.GroupAddressCfgFile))
        return;
      File.Delete(this.GroupAddressCfgFile);
    }

    public bool AddDeviceToXmlConfigFile(int par_GraphDeviceId)
    {
      string str1 = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._ConfigurationFileName;
      string str2 = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + "Tmp_TranscodageKnxCfg.xml";
      try
      {
        if (!File.Exists(str1))
        {
          using (StreamWriter streamWriter = new StreamWriter(File.Create(str1)))
          {
            streamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            streamWriter.WriteLine("<TranscodageKnxCfg>");
            streamWriter.WriteLine("<KnxConfiguration>");
            streamWriter.WriteLine("</KnxConfiguration>");
            streamWriter.WriteLine("</TranscodageKnxCfg>");
          }
        }
        if (File.Exists(str2))
          File.Delete(str2);
        File.Copy(str1, str2);
        XmlDocument xmlDocument1 = new XmlDocument();
        xmlDocument1.XmlResolver = null;
        xmlDocument1.Load(str1);
        XmlNode xmlNode1 = xmlDocument1.SelectSingleNode("TranscodageKnxCfg");
        XmlNode xmlNode2 = xmlNode1.SelectSingleNode("KnxConfiguration");
        XmlNode xmlNode3 = xmlDocument1.SelectSingleNode("descendant::device[@DeviceId='" + par_GraphDeviceId + "']");
        if (xmlNode3 == null)
        {
          XmlNode node1 = xmlDocument1.CreateNode(XmlNodeType.Element, "device", null);
          XmlAttribute attribute1 = xmlDocument1.CreateAttribute("DeviceId");
          attribute1.Value = par_GraphDeviceId.ToString();
          node1.Attributes.Append(attribute1);
          XmlNode node2 = xmlDocument1.CreateNode(XmlNodeType.Element, "parameterKnxList", null);
          XmlAttribute attribute2 = xmlDocument1.CreateAttribute("ParamNb");
          attribute2.Value = TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].ParametersNumber.ToString();
          node2.Attributes.Append(attribute2);
          for (int index = 0; index < TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].ParametersNumber; ++index)
          {
            XmlNode node3 = xmlDocument1.CreateNode(XmlNodeType.Element, "parameterKnx", null);
            XmlAttribute attribute3 = xmlDocument1.CreateAttribute("ParamVal");
            attribute3.Value = TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].Parameter[index].Value.ToString();
            node3.Attributes.Append(attribute3);
            node2.AppendChild(node3);
          }
          XmlNode node4 = xmlDocument1.CreateNode(XmlNodeType.Element, "KnxObjects", null);
          XmlAttribute attribute4 = xmlDocument1.CreateAttribute("KnxObjectNb");
          attribute4.Value = TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].ObjectNumber.ToString();
          node4.Attributes.Append(attribute4);
          for (int index = 0; index < TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].ObjectNumber; ++index)
          {
            XmlNode node3 = xmlDocument1.CreateNode(XmlNodeType.Element, "KnxObject", null);
            XmlAttribute attribute3 = xmlDocument1.CreateAttribute("KnxAddress");
            attribute3.Value = TranscoderKNX.theUniqueInstance.m_GraphDevice[par_GraphDeviceId].m_TrObject[index].AddressKnx.ToString();
            node3.Attributes.Append(attribute3);
            node4.AppendChild(node3);
          }
          node1.AppendChild(node2);
          node1.AppendChild(node4);
          xmlNode2.AppendChild(node1);
          xmlDocument1.Save(str2);
          File.Copy(str2, str1, true);
          return true;
        }
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Error on adding devices to XML conguration file :", ex);
      }
      return false;
    }

    public bool DeleteDeviceInXmlConfigFile(int par_GraphDeviceId)
    {
      string str1 = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + FilesManager._ConfigurationFileName;
      string str2 = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + "Tmp_TranscodageKnxCfg.xml";
      try
      {
        if (!File.Exists(str1))
        {
          using (StreamWriter streamWriter = new StreamWriter(File.Create(str1)))
          {
            streamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            streamWriter.WriteLine("<TranscodageKnxCfg>");
            streamWriter.WriteLine("<KnxConfiguration>");
            streamWriter.WriteLine("</KnxConfiguration>");
            streamWriter.WriteLine("</TranscodageKnxCfg>");
          }
        }
        if (File.Exists(str2))
          File.Delete(str2);
        File.Copy(str1, str2);
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(str1);
        XmlNode xmlNode1 = xmlDocument.SelectSingleNode("TranscodageKnxCfg");
        XmlNode xmlNode2 = xmlNode1.SelectSingleNode("KnxConfiguration");
        XmlNode oldChild = xmlDocument.SelectSingleNode("descendant::device[@DeviceId='" + par_GraphDeviceId + "']");
        if (oldChild != null)
          xmlNode2.RemoveChild(oldChild);
        xmlDocument.Save(str2);
        File.Copy(str2, str1, true);
        return true;
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Error on deleting device in XML configuration Files", ex);
        return false;
      }
    }

    public bool ModifyDeviceDeviceParamInXMlConfigFile(int par_GraphDeviceId)
    {
      if (this.DeleteDeviceInXmlConfigFile(par_GraphDeviceId) && this.AddDeviceToXmlConfigFile(par_GraphDeviceId))
        return true;
      return false;
    }

    public bool ConvertXmlToBinary(string par_PathBinCfgFile)
    {
      if (this._PathBinCfgFile == "")
        this._PathBinCfgFile = par_PathBinCfgFile;
      try
      {
        List<char> chList1 = new List<char>();
        if (TranscoderKNX.theUniqueInstance.CfgFiles.LoadXmlFileContext())
        {
          for (int index1 = 0; index1 < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Count; ++index1)
          {
            chList1.Add((char) TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].GraphDeviceId);
            chList1.Add((char) TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ParamValue.Length);
            for (int index2 = 0; index2 < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ParamValue.Length; ++index2)
              chList1.Add((char) Convert.ToInt16(TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ParamValue[index2]));
            chList1.Add((char) TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ObjectAddress.Length);
            for (int index2 = 0; index2 < TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ObjectAddress.Length; ++index2)
              chList1.Add((char) TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo[index1].ObjectAddress[index2]);
          }
          this.WriteCfgBinaryFile(chList1, par_PathBinCfgFile, true);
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
      this.m_KnxGrpeAddress = new List<FilesManager.KnxGrpeAddress>();
      this.m_KnxGrpeAddress = par_ContexteOfGroupeAddresList;
      try
      {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(path);
        XmlNode xmlNode = xmlDocument.SelectSingleNode("KnxObjects");
        for (int index = 0; index < this.m_KnxGrpeAddress.Count; ++index)
        {
          if (this.m_KnxGrpeAddress[index].ListOfGrpeAddress.Count != 0)
          {
            XmlNode node = xmlDocument.CreateNode(XmlNodeType.Element, "KnxObject", null);
            XmlAttribute attribute1 = xmlDocument.CreateAttribute("DeviceId");
            attribute1.Value = this.m_KnxGrpeAddress[index].DeviceId.ToString();
            node.Attributes.Append(attribute1);
            XmlAttribute attribute2 = xmlDocument.CreateAttribute("KnxObjectAdress");
            attribute2.Value = this.m_KnxGrpeAddress[index].ObjectId.ToString();
            node.Attributes.Append(attribute2);
            XmlAttribute attribute3 = xmlDocument.CreateAttribute("EISType");
            attribute3.Value = this.m_KnxGrpeAddress[index].ObjectEisType.ToString();
            node.Attributes.Append(attribute3);
            XmlAttribute attribute4 = xmlDocument.CreateAttribute("ObjectSize");
            attribute4.Value = this.m_KnxGrpeAddress[index].ObjectSize.ToString();
            node.Attributes.Append(attribute4);
            XmlAttribute attribute5 = xmlDocument.CreateAttribute("ObjectDir");
            attribute5.Value = Convert.ToInt16(this.m_KnxGrpeAddress[index].ObjectDir).ToString();
            node.Attributes.Append(attribute5);
            XmlAttribute attribute6 = xmlDocument.CreateAttribute("GroupesAddresses");
            string str6 = "";
            for (int par_Index = 0; par_Index < this.m_KnxGrpeAddress[index].ListOfGrpeAddress.Count; ++par_Index)
            {
              str6 += this.m_KnxGrpeAddress[index].ListOfGrpeAddress[par_Index].ToString();
              str6 += ",";
            }
            attribute6.Value = str6.Remove(str6.Length - 1, 1);
            node.Attributes.Append(attribute6);
            xmlNode.AppendChild(node);
          }
        }
        xmlDocument.Save(path);
        return true;
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("Error during creation of group Addresses XML file ", ex);
        return false;
      }
    }

    public void ConvertRxBuffToBinary(string[] par_ConfigFileReceived, string par_PathOfFileBinExtractName)
    {
      UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
      List<char> chList = new List<char>();
      for (int index = 0; index < par_ConfigFileReceived.Length; ++index)
      {
        foreach (char ch in Encoding.UTF8.GetChars(Encoding.Convert(Encoding.Unicode, Encoding.UTF8, unicodeEncoding.GetBytes(par_ConfigFileReceived[index].ToCharArray()))))
          chList.Add(ch);
      }
      if (File.Exists(par_PathOfFileBinExtractName))
        File.Delete(par_PathOfFileBinExtractName);
      this.WriteCfgBinaryFile(chList, par_PathOfFileBinExtractName, false);
    }

    public void WriteCfgBinaryFile(List<char> par_BinCfgBuffer, string par_PathOfBincfgFile, bool WriteFileInfos)
    {
      string par_fileDatas = "";
      if (File.Exists(par_PathOfBincfgFile))
      {
        using (StreamReader streamReader = new StreamReader(par_PathOfBincfgFile))
          par_fileDatas = streamReader.ReadToEnd();
      }
      int num = par_fileDatas.Length + par_BinCfgBuffer.Count;
      string str = string.Format("{0:X}", num);
      int index1 = 4 - str.Length;
      for (int index2 = 0; index2 < index1; ++index2)
        str = str.Insert(0, "0");
      for (int index2 = 0; index2 < par_BinCfgBuffer.Count; ++index2)
        par_fileDatas += par_BinCfgBuffer[index2].ToString();
      string s = string.Format("{0:X}", this.ComputeCheckSumCrc(par_fileDatas));
      for (int index3 = 0; index3 < 4 - s.Length; ++index3)
        s = s.Insert(0, "0");
      if (WriteFileInfos)
        par_fileDatas = par_fileDatas.Insert(0, str);
      using (StreamWriter streamWriter = new StreamWriter(par_PathOfBincfgFile))
        streamWriter.Write(par_fileDatas);
    }

    public bool ConvertBinaryToXml(int par_PtrReadIndex, string par_PathBinCfgFile)
    {
      if (this._PathBinCfgFile == "")
        this._PathBinCfgFile = TranscoderKNX.theUniqueInstance.WorkingDirectoryPath + par_PathBinCfgFile;
      try
      {
        using (StreamReader streamReader = new StreamReader(this._PathBinCfgFile))
        {
          int num1 = this.GetSizeOfBinarayCfgFile(par_PathBinCfgFile);
          int num2 = 0;
          FilesManager.ConfigFileContext config = new FilesManager.ConfigFileContext();
          TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo = null;
          TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo = new List<FilesManager.ConfigFileContext>();
          for (int index = 0; index < par_PtrReadIndex; ++index)
            streamReader.Read();
          while (!streamReader.EndOfStream)
          {
            if (num2 >= num1)
              break;
            config.GraphDeviceId = streamReader.Read();
            ++num2;
            if (config.GraphDeviceId != byte.MaxValue)
            {
              config.ParamValue = new string[streamReader.Read()];
              ++num2;
              for (int index = 0; index < config.ParamValue.Length; ++index)
              {
                config.ParamValue[index] = Convert.ToInt16(streamReader.Read()).ToString();
                ++num2;
              }
              config.ObjectAddress = new int[streamReader.Read()];
              ++num2;
              for (int index = 0; index < config.ObjectAddress.Length; ++index)
              {
                config.ObjectAddress[index] = streamReader.Read();
                ++num2;
              }
              if (TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Exists(c => c.GraphDeviceId == config.GraphDeviceId))
              {
                if (config.ObjectAddress.Length == byte.MaxValue)
                  break;
                return false;
              }
              if (config.ObjectAddress.Length == byte.MaxValue)
                break;
              TranscoderKNX.theUniqueInstance.CfgFiles.CfgDeviceInfo.Add(config);
            }
            else
              break;
          }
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

    public bool ArchiveBinCfFile(string par_SrcBinFilePath)
    {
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

    public string[] GetBinConfigData()
    {
      if (File.Exists(this._PathBinCfgFile))
      {
        string s;
        using (StreamReader streamReader = new StreamReader(this._PathBinCfgFile))
          s = streamReader.ReadToEnd();
        return this.SplitStringEachBytesPeach(s, TranscoderKNX.ComUartMaxMemorySegmentSize);
      }
      return null;
    }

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

    public string[] SplitStringEachBytesPeach(string par_StringToSplit, int par_BytePeach)
    {
      double num1 = (double) par_StringToSplit.Length / (double) par_BytePeach;
      int Length = (int) num1;
      if (num1 - (double) Length > 0.0)
        ++Length;
      string[] strArray = new string[Length];
      for (int index1 = 0; index1 < Length; ++index1)
      {
        int num2;
        if (par_StringToSplit.Length < par_BytePeach)
          num2 = par_StringToSplit.Length;
        else if (index1 == Length - 1)
          num2 = par_StringToSplit.Length - (Length - 1) * par_BytePeach;
        else
          num2 = par_BytePeach;
        for (int index2 = 0; index2 < num2; ++index2)
          strArray[index1] = strArray[index1] + par_StringToSplit[index1 * par_BytePeach + index2].ToString();
      }
      return strArray;
    }

    public List<int> GetDiffFromArchiveBinaryFile()
    {
      List<int> intList = new List<int>();
      int index = 0;
      try
      {
        string s1;
        using (StreamReader streamReader = new StreamReader(this._PathBinCfgFile))
          s1 = streamReader.ReadToEnd();
        string[] strArray1 = this.SplitStringEachBytesPeach(s1, TranscoderKNX.ComUartMaxMemorySegmentSize);
        if (File.Exists(this._ArchCfgFilePath))
        {
          string s2;
          using (StreamReader streamReader = new StreamReader(this._ArchCfgFilePath))
            s2 = streamReader.ReadToEnd();
          string[] strArray2 = this.SplitStringEachBytesPeach(s2, TranscoderKNX.ComUartMaxMemorySegmentSize);
          if (strArray1.Length <= strArray2.Length)
          {
            for (int index1 = 0; index1 < strArray1.Length; ++index1)
            {
              if (strArray1[index1].CompareTo(strArray2[index1]) != 0)
                intList.Add(index1);
            }
          }
          else
          {
            for (; index < strArray2.Length; ++index)
            {
              if (strArray2[index].CompareTo(strArray1[index]) != 0)
                intList.Add(index);
            }
            while (index < strArray1.Length)
            {
              intList.Add(index);
              ++index;
            }
          }
        }
        else
        {
          while (index < strArray1.Length)
          {
            intList.Add(index);
            ++index;
          }
        }
      }
      catch (Exception ex)
      {
        TranscoderKNX.Log("GetDiffFromArchiveBin : Error of file loading, Nothing to update", ex);
      }
      return intList;
    }

    public ushort GetCRC16OfBinarayCfgFile(string Par_BinaryFilePath)
    {
      string par_fileDatas = "";
      if (File.Exists(this._PathBinCfgFile))
      {
        using (StreamReader streamReader = new StreamReader(this._PathBinCfgFile))
        {
          for (int index = 0; index < 0; ++index)
            par_fileDatas += Convert.ToString((char) streamReader.Read());
        }
      }
      return (ushort) Convert.ToInt32(par_fileDatas, 16);
    }
    // Computing the CRC
    public ushort ComputeCheckSumCrc(string par_fileDatas)
    {
      UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
      char[] chars = Encoding.UTF8.GetChars(Encoding.Convert(Encoding.Unicode, Encoding.UTF8, unicodeEncoding.GetBytes(par_fileDatas.ToCharArray())));
      byte[] bytes = new byte[chars.Length];
      for (int index = 0; index < chars.Length; ++index)
      {
        try
        {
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
      string par_fileDatas = "0";
      if (File.Exists(this._PathBinCfgFile))
      {
        using (StreamReader streamReader = new StreamReader(this._PathBinCfgFile))
        {
          for (int index = 0; index < 0; ++index)
            streamReader.Read();
          for (int index = 0; index < 4; ++index)
            par_fileDatas += Convert.ToString((char) streamReader.Read());
        }
      }
      return (ushort) Convert.ToInt32(par_fileDatas, 16);
    }

        public struct ConfigFileContext
    {
      public int GraphDeviceId;
      public string[] ParamValue;
      public int[] ObjectAddress;
    }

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

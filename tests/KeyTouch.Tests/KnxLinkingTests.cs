using System;
using System.IO;
using System.Xml;
using KnxLinking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KeyTouch.Tests
{
    public class KnxLinkingTests : IDisposable
    {
        readonly string dir;
        readonly TranscoderKNX tc = TranscoderKNX.theUniqueInstance;

        public KnxLinkingTests()
        {
            dir = Path.Combine(Path.GetTempPath(), "knx" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Library.xml"), dir + "Library.xml");
            Assert.True(tc.AI_InitTranscodageKnx(dir, "Library.xml", "Bin.txt", "Arch.txt"));
            Assert.Equal(0, tc.AI_InitBackUpContext(TranscoderKNX.InitializationModeKNX.AppStart));
        }

        public void Dispose()
        {
            tc.AI_InitBackUpContext(TranscoderKNX.InitializationModeKNX.AppStart);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LibraryDevicesAreAddedAndRemoved()
        {
            Assert.Equal(2, tc.ReadLibrary.ReadDeviceDescriptor.Count);
            Assert.True(tc.AC_CouldCreateDevice("Lighting", "Dimmer"));
            Assert.True(tc.AC_AddGraphDevice("Lighting", "Dimmer", 4));
            Assert.False(tc.AC_AddGraphDevice("Lighting", "Dimmer", 4));
            Assert.Equal(new[] { 4 }, tc.AC_GetExistingDevices("Lighting", "Dimmer").ToArray());
            GraphDevice device = tc.m_GraphDevice[4];
            Assert.Equal(3, device.ObjectNumber);
            Assert.Equal("DP_BRIGHTNESS_STATE", device.m_TrObject[2].Name);
            Assert.False(device.m_TrObject[2].ObjetDirection);
            Assert.Contains("DeviceId=\"4\"", File.ReadAllText(tc.AI_GetPathOfTranscodageKNXCfgFile()));

            Assert.True(tc.AC_RemoveGraphDevice(4));
            Assert.Null(tc.m_GraphDevice[4]);
            Assert.DoesNotContain("DeviceId=\"4\"", File.ReadAllText(tc.AI_GetPathOfTranscodageKNXCfgFile()));
        }

        [Fact]
        public void KnxParameterIsSetOnlyToAListedValueAndInvertsTheCommand()
        {
            Assert.True(tc.AC_AddGraphDevice("Lighting", "Switch", 1));
            Assert.Equal("0", tc.AC_GetKnxObjectParameter(1, "PRM_INVERT"));
            Assert.False(tc.AC_SetKnxObjectParameter(1, "PRM_INVERT", "7"));
            Assert.Equal("ERROR", tc.AC_GetKnxObjectParameter(1, "PRM_OTHER"));
            Assert.True(tc.AC_SetKnxObjectParameter(1, "PRM_INVERT", "1"));
            Assert.Equal("1", tc.AC_GetKnxObjectParameter(1, "PRM_INVERT"));
            Assert.Contains("ParamVal=\"1\"", File.ReadAllText(tc.AI_GetPathOfTranscodageKNXCfgFile()));

            tc.AR_GraphDeviceCmd(1, "DP_ON_OFF", "1");
            Assert.Equal(new byte[] { 0 }, tc.m_GraphDevice[1].m_TrObject[0].ValueKnxFormat);
        }

        [Theory]
        [InlineData("EIS1", "DPT_SWITCH", "1", "01", "1")]
        [InlineData("EIS2", "DPT_CONTROL_DIMMING", "1,1", "09", "1,1")]
        [InlineData("EIS3", "DPT_TIME", "2026-12-10 13:45:30", "8D2D1E", null)]
        [InlineData("EIS4", "DPT_DATE", "2026-12-10", "0A0C1A", null)]
        [InlineData("EIS5", "DPT_TEMPERATURE", "22,5", "0C65", "22,5")]
        [InlineData("EIS6", "DPT_SCALING", "50", "80", "50")]
        [InlineData("EIS6", "DPT_HVAC_MODE", "3", "03", "3")]
        [InlineData("EIS8", "DPT_PRIORITY", "3", "03", "3")]
        [InlineData("EIS11", "DPT_VALUE_4_COUNT", "-5", "FFFFFFFB", "-5")]
        [InlineData("EIS14", "DPT_VALUE_1_UCOUNT", "200", "C8", "200")]
        public void FormatConverterTranscodesBothWays(string eis, string dpType, string value, string knxHex, string back)
        {
            FormatConverter converter = tc.ConvertFormat;
            byte[] knx = converter.ObjectValueToKnx(eis, dpType, value, "ERROR");
            Assert.Equal(knxHex, BitConverter.ToString(knx).Replace("-", ""));
            string text = converter.ObjectValueToString(dpType, eis, knx, "ERROR");
            if (back != null)
            {
                Assert.Equal(back, text);
            }
            else
            {
                Assert.Equal(DateTime.Parse(value).ToString(eis == "EIS3" ? "HH:mm:ss" : "yyyy-MM-dd"), DateTime.Parse(text).ToString(eis == "EIS3" ? "HH:mm:ss" : "yyyy-MM-dd"));
            }
        }

        [Fact]
        public void BinaryConfigurationRebuildsTheXmlConfiguration()
        {
            Assert.True(tc.AC_AddGraphDevice("Lighting", "Switch", 1));
            Assert.True(tc.AC_SetKnxObjectParameter(1, "PRM_INVERT", "1"));
            Assert.True(tc.AC_AddGraphDevice("Lighting", "Dimmer", 2));
            string cfg = tc.AI_GetPathOfTranscodageKNXCfgFile();
            string saved = File.ReadAllText(cfg);

            Assert.True(tc.AI_CompleteBinaryFile("Bin.txt"));
            File.Delete(cfg);
            Assert.True(tc.AI_ReloadXmlCfgFileFromBinaryFile(TranscoderKNX.DATA_FILE_SIZE, dir + "Bin.txt"));
            XmlDocument rebuilt = new XmlDocument();
            rebuilt.Load(cfg);
            XmlDocument original = new XmlDocument();
            original.LoadXml(saved);
            Assert.Equal(original.OuterXml, rebuilt.OuterXml);

            Assert.Equal(0, tc.AI_InitBackUpContext(TranscoderKNX.InitializationModeKNX.AppStart));
            bool groupAddressError;
            Assert.True(tc.AI_LoadDeviceFromXmlConfigurationFile("Lighting", "Switch", 1, out groupAddressError));
            Assert.Equal("1", tc.AC_GetKnxObjectParameter(1, "PRM_INVERT"));
        }
    }
}

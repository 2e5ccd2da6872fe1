/*
 * Reads one icon header from the current XML element. value goes through byte.Parse, which throws
 * when it is absent, not a number, or outside 0 to 255.
 */
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
	public class CIconHeader
	{
		#region Properties

        public string IconId { get; set; }
        public string DpName { get; set; }
        public string Icon { get; set; }
		public byte   Value { get; set; }
	    #endregion

		#region Methods

		public CIconHeader Initialize(XmlReader pTebisCatelogReader)
		{
			IconId = pTebisCatelogReader.GetAttribute("iconId");
            DpName = pTebisCatelogReader.GetAttribute("dpName");
            Icon = pTebisCatelogReader.GetAttribute("icon");
			Value = byte.Parse(pTebisCatelogReader.GetAttribute("value"));

			return this;
		}

		#endregion
	}
}

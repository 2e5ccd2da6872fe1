/*
 * Reads a value indicator from the current XML element: first the common indicator attributes,
 * then unit and nbdecuse as raw strings. nbdec goes through byte.Parse, which throws when it is
 * missing, non-numeric or above 255.
 */
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public class CValueIndicator : CIndicator
    {
        #region Properties

        public string Unit { get; set; }
        public byte NbDec { get; set; }
        public string NbDecUse { get; set; }

        #endregion

        #region Methods

		public override CIndicator Initialize(XmlReader pTebisCatelogReader)
		{
            // Initialize the common properties
			InitializeCommon(pTebisCatelogReader);

            // Initialized the flags
            Unit = pTebisCatelogReader.GetAttribute("unit");
            NbDec = byte.Parse(pTebisCatelogReader.GetAttribute("nbdec"));
            NbDecUse = pTebisCatelogReader.GetAttribute("nbdecuse");

            return this;
		}

        #endregion

        #region Constructors

        public CValueIndicator()
        { }

        #endregion
    }
}

/*
 * Reads a pulse layout from the current XML element: first the common layout attributes, then
 * bkgnd and showlabel as raw strings. Returns the same instance for use in a single expression.
 */
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
	public class CPulseLayout : CLayout
    {
        #region Properties

		public string Bkgnd { get; set; }
        public string Showlabel { get; set; }

        #endregion

        #region Methods

		public override CLayout Initialize(XmlReader pTebisCatelogReader)
		{
            // Initialize the common properties
            InitializeCommon(pTebisCatelogReader);

            // Initialized the flags
            Bkgnd = pTebisCatelogReader.GetAttribute("bkgnd");
            Showlabel = pTebisCatelogReader.GetAttribute("showlabel");

            return this;
		}

        #endregion

        #region Constructors

        public CPulseLayout()
        { }

        #endregion
	}
}

/*
 * Reads a slider layout, which takes only the common layout attributes.
 */
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
	public class CSlidebarLayout : CLayout
    {
		public override CLayout Initialize(XmlReader pTebisCatelogReader)
		{
            // Initialize the common properties
            InitializeCommon(pTebisCatelogReader);

            return this;
		}

        public CSlidebarLayout()
        { }
    }
}

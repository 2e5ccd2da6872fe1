/*
 * Builds an image layout from a catalog XML element: it reads the common layout attributes, then
 * the background attribute.
 */
using System.Xml;
using Braroren.KeyTouch;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public class CImageLayout : CLayout
    {
        public string Bkgnd { get; set; }

        public override CLayout Initialize(XmlReader pTebisCatelogReader)
        {
            this.InitializeCommon(pTebisCatelogReader);

            // Stays null when the element has no bkgnd attribute.
            this.Bkgnd = pTebisCatelogReader.GetAttribute("bkgnd");

            return this;
        }
    }
}

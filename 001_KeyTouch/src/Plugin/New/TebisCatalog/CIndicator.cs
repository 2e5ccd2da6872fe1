/*
 * Abstract base for indicators read from the catalog XML. Each subclass's Initialize reads its own
 * child elements. It calls InitializeCommon first, while the reader still sits on the indicator's
 * start element, so the shared datapoint attributes are captured before the reader moves on.
 */
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public abstract class CIndicator
    {
        public string Id { get; set; }

        public string DpName { get; set; }

        public string DpType { get; set; }

        public string DpSize { get; set; }

        public string DpEisCode { get; set; }

        public string DefaultKNXValue { get; set; }

        public abstract CIndicator Initialize(XmlReader pTebisCatelogReader);

        protected void InitializeCommon(XmlReader pTebisCatelogReader)
        {
            // GetAttribute returns null for an absent attribute, so any of these properties may
            // end up null.
            Id = pTebisCatelogReader.GetAttribute("id");
            DpName = pTebisCatelogReader.GetAttribute("dpName");
            DpType = pTebisCatelogReader.GetAttribute("dpType");
            DpSize = pTebisCatelogReader.GetAttribute("dpSize");
            DpEisCode = pTebisCatelogReader.GetAttribute("dpEisCode");
            DefaultKNXValue = pTebisCatelogReader.GetAttribute("defaultKNXValue");          
        }

    }
}

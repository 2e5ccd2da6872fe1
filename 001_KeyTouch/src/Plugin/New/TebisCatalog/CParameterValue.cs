/*
 * Reads one catalog element's text into Value, which also moves the reader past that element;
 * Initialize returns the instance so creation and reading can be chained.
 */
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public class CParameterValue
    {
        #region Properties
        public string Value { get; set; }
        #endregion

        #region Public

        public CParameterValue Initialize(XmlReader pTebisCatelogReader)
        {
            this.Value = pTebisCatelogReader.ReadElementContentAsString();

            return this;
        }
        #endregion
    }

}

/*
 * Base for catalog actions read from XML: each subclass's Initialize reads from the reader and
 * returns the action, and can call InitializeCommon to take Id from the current element's "id"
 * attribute.
 */
using System.Xml;
using System;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public abstract class CAction
    {
        /// <summary>
        /// \~english The identifier.
        /// \~french L'identifiant.
        /// </summary>
        public String Id
        {
            get;
            set;
        }

        abstract public CAction Initialize(XmlReader pTebisCatelogReader);

        protected void InitializeCommon(
            XmlReader pTebisCatelogReader)
        {
            Id = pTebisCatelogReader.GetAttribute("id");
        }
    }
}

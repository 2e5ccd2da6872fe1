/*
 * Reads one parameter list from a catalog XmlReader. The id, name, forElementID, DefaultValue and
 * attribute values come from the node the reader is on, and any missing one becomes null. It then
 * reads forward, builds a CParameterValue for each parametervalue element, and returns itself so
 * that callers can chain.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public class CParameterList
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ForElementID { get; set; }
        public string DefaultValue { get; set; }
        public string Attribute { get; set; }

        public List<CParameterValue> ParameterValues { get; set; }

        public CParameterList Initialize(XmlReader pTebisCatelogReader)
        {
            Id = pTebisCatelogReader.GetAttribute("id");
            Name = pTebisCatelogReader.GetAttribute("name");
            ForElementID = pTebisCatelogReader.GetAttribute("forElementID");
            DefaultValue = pTebisCatelogReader.GetAttribute("DefaultValue");
            Attribute = pTebisCatelogReader.GetAttribute("attribute");

            ParameterValues = new List<CParameterValue>();

            // Reading stops at the first parameterlist end tag and leaves the reader on it for the
            // caller.
            while (pTebisCatelogReader.Read())
            {
                if (pTebisCatelogReader.NodeType == XmlNodeType.Element && pTebisCatelogReader.Name == "parametervalue")
                {
                    ParameterValues.Add(new CParameterValue().Initialize(pTebisCatelogReader));
                }

                if (pTebisCatelogReader.NodeType == XmlNodeType.EndElement && pTebisCatelogReader.Name == "parameterlist")
                {
                    break;
                }
            }
            return this;
        }
    }
}

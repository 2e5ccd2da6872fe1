/*
 * Reads a catalog "list" element with an XmlReader: first its attributes, then every nested
 * "parameterKNXvalue" child as a value/label pair. Reading stops on the closing "list" tag.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public class CList
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ForElementID { get; set; }
        public byte DefaultValue { get; set; }
        public string Attribute { get; set; }
        public string ObjectLinked { get; set; }
        public string Label { get; set; }

        public List<CParameterKNXValue> ParameterKNXValues { get; set; }

        public CList Initialize(XmlReader pTebisCatelogReader)
        {
            this.Id = pTebisCatelogReader.GetAttribute("id");
            this.Name = pTebisCatelogReader.GetAttribute("name");
            this.ForElementID = pTebisCatelogReader.GetAttribute("forElementID");
            // byte.Parse throws if DefaultValue is missing or is not an integer from 0 to 255, so
            // a list without it cannot be loaded.
            this.DefaultValue = byte.Parse(pTebisCatelogReader.GetAttribute("DefaultValue"));
            this.Attribute = pTebisCatelogReader.GetAttribute("attribute");
            this.ObjectLinked = pTebisCatelogReader.GetAttribute("ObjectLinked");
            this.Label = pTebisCatelogReader.GetAttribute("label");

            // The list is always created, so callers get an empty list rather than null when there
            // are no values.
            this.ParameterKNXValues = new List<CParameterKNXValue>();

            // A self-closing <list/> has no end tag, so reading on would consume the following
            // sibling nodes; it returns here with no values.
            if (pTebisCatelogReader.IsEmptyElement)
                return this;

            // Scans forward and collects matching elements at any depth, with case-sensitive
            // names. It ends on the list's own end tag, so the reader is left positioned there for
            // the caller.
            while (pTebisCatelogReader.Read())
            {
                if (pTebisCatelogReader.NodeType == XmlNodeType.Element)
                    if (pTebisCatelogReader.Name == "parameterKNXvalue")
                        this.ParameterKNXValues.Add(new CParameterKNXValue().Initialize(pTebisCatelogReader));

                if (pTebisCatelogReader.NodeType == XmlNodeType.EndElement)
                    if (pTebisCatelogReader.Name == "list")
                        break;
            }
            return this;
        }
    }

    /// <summary>
    /// A value of a KNX parameter list (element "parameterKNXvalue" of a "list").
    /// </summary>
    public class CParameterKNXValue
    {
        public string Value { get; set; }
        public string Label { get; set; }

        public CParameterKNXValue Initialize(XmlReader pTebisCatelogReader)
        {
            // Only attributes are read and the reader is not advanced, which lets the enclosing
            // list loop continue from the same node.
            this.Value = pTebisCatelogReader.GetAttribute("value");
            this.Label = pTebisCatelogReader.GetAttribute("label");

            return this;
        }
    }
}

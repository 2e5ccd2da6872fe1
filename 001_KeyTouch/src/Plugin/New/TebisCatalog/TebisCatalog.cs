/*
 * Builds Tebis catalog objects from a forward-only XmlReader positioned on an element. Each
 * Initialize first reads attributes from the current element. CLabel and CParameterKNX then
 * advance the shared reader through the child elements, hand nested elements to child types and
 * stop at their own closing tag, so the caller continues from there. Each Initialize returns the
 * same instance, which allows chained construction.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public class CLabel
    {
        public string Id
        {
            get;
            set;
        }
        public string Label
        {
            get;
            set;
        }
        public List<CLayout> Layouts
        {
            get;
            set;
        }
        public CLabel Initialize(XmlReader pTebisCatelogReader)
        {
            // Attributes are read before any call to Read, while the reader is still on the label
            // element. A missing attribute gives null.
            Id = pTebisCatelogReader.GetAttribute("id");
            Label = pTebisCatelogReader.GetAttribute("label");
            Layouts = new List<CLayout>();

            while (pTebisCatelogReader.Read())
            {
                if (pTebisCatelogReader.NodeType == XmlNodeType.Element && pTebisCatelogReader.Name == "layouts")
                {
                    // Each child element inside layouts becomes a CLabelLayout that reads from the
                    // same reader. The loop ends at the closing layouts tag or at the end of
                    // input.
                    while (pTebisCatelogReader.Read() && (pTebisCatelogReader.NodeType != XmlNodeType.EndElement || pTebisCatelogReader.Name != "layouts"))
                    {
                        if (pTebisCatelogReader.NodeType == XmlNodeType.Element)
                        {
                            Layouts.Add(new CLabelLayout().Initialize(pTebisCatelogReader));
                        }
                    }
                }
                else if (pTebisCatelogReader.NodeType == XmlNodeType.EndElement && pTebisCatelogReader.Name == "label")
                {
                    break;
                }
            }

            return this;
        }
    }

    public class CParameterKNX
    {
        public byte? ParamNumber
        {
            get;
            set;
        }
        public List<CList> Lists
        {
            get;
            set;
        }
        public CParameterKNX Initialize(XmlReader pTebisCatelogReader)
        {
            // ParamNumber stays null when the attribute is absent. A value that is not a number
            // from 0 to 255 makes byte.Parse throw.
            if (pTebisCatelogReader.GetAttribute("ParamNumber") != null)
            {
                ParamNumber = byte.Parse(pTebisCatelogReader.GetAttribute("ParamNumber"));
            }

            Lists = new List<CList>();

            while (pTebisCatelogReader.Read())
            {
                // Each list element is handed to CList, which reads from the shared reader.
                // Scanning continues until the closing parametersKNX tag.
                if (pTebisCatelogReader.NodeType == XmlNodeType.Element && pTebisCatelogReader.Name == "list")
                {
                    Lists.Add(new CList().Initialize(pTebisCatelogReader));
                }
                if (pTebisCatelogReader.NodeType == XmlNodeType.EndElement && pTebisCatelogReader.Name == "parametersKNX")
                {
                    break;
                }
            }

            return this;
        }
    }

    public class CParameterField
    {
        public string Id
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public string ForElementID
        {
            get;
            set;
        }
        public string DefaultValue
        {
            get;
            set;
        }
        public string Attribute
        {
            get;
            set;
        }
        public CParameterField Initialize(XmlReader pTebisCatelogReader)
        {
            // Only attributes are read, and the reader is not moved. Absent attributes stay null.
            // Attribute names are case-sensitive, so DefaultValue must be written with exactly
            // that casing.
            Id = pTebisCatelogReader.GetAttribute("id");
            Name = pTebisCatelogReader.GetAttribute("name");
            ForElementID = pTebisCatelogReader.GetAttribute("forElementID");
            DefaultValue = pTebisCatelogReader.GetAttribute("DefaultValue");
            Attribute = pTebisCatelogReader.GetAttribute("attribute");
            return this;
        }
    }
}

/*
 * Builds a category from the XML reader. Name and label come from the current element; the reader
 * is then advanced, and each type element met becomes a CType. Reading stops at the closing types
 * element or the end of input.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
	public class CCategory
	{
		#region Properties

		public string Name { get; set; }
		public string Label { get; set; }
		public List<CType> Types { get; set; }

		#endregion

		#region Methods

		public CCategory Initialize(XmlReader pTebisCatelogReader)
		{
			Name = pTebisCatelogReader.GetAttribute("name");
			Label = pTebisCatelogReader.GetAttribute("label");

			Types = new List<CType>();

			// Loop
			while (pTebisCatelogReader.Read())
			{
				// Type
				if (pTebisCatelogReader.NodeType == XmlNodeType.Element && pTebisCatelogReader.Name == "type")
				{
					Types.Add(new CType().Initialize(pTebisCatelogReader));
				}

				// Close node
				if (pTebisCatelogReader.NodeType == XmlNodeType.EndElement && pTebisCatelogReader.Name == "types")
				{
					break;
				}
			}

			return this;
		}

		#endregion
    }
}

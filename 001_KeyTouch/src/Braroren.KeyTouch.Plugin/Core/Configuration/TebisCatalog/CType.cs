using System;
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
	/// <summary>
	/// A device type of the Tebis catalog (element "type" of a category).
	/// </summary>
	public class CType
	{
		#region Properties

		public string Name { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Reads the type and moves the reader to its end element,
		/// so that the category goes on with the next type.
		/// </summary>
		/// <param name="pTebisCatelogReader"></param>
		/// <returns></returns>
		public CType Initialize(XmlReader pTebisCatelogReader)
		{
			Name = pTebisCatelogReader.GetAttribute("name");

			if (pTebisCatelogReader.IsEmptyElement)
			{
				return this;
			}

			int depth = pTebisCatelogReader.Depth;

			// Loop
			while (pTebisCatelogReader.Read())
			{
				// Close node
				if (pTebisCatelogReader.NodeType == XmlNodeType.EndElement && pTebisCatelogReader.Name == "type" && pTebisCatelogReader.Depth == depth)
				{
					break;
				}
			}

			return this;
		}

		#endregion
	}
}

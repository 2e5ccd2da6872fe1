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
		/// Reads the type.
		/// </summary>
		/// <param name="pTebisCatelogReader"></param>
		/// <returns></returns>
		public CType Initialize(XmlReader pTebisCatelogReader)
		{
			Name = pTebisCatelogReader.GetAttribute("name");

			return this;
		}

		#endregion
	}
}

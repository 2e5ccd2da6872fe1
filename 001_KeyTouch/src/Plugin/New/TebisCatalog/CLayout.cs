/*
 * Reads layout, state and command settings for the Tebis catalog from an XmlReader that the caller
 * has already placed on the matching element. Each Initialize method fills its properties from
 * that element's attributes and returns the same instance, so a call can be chained onto new.
 * CLayout.InitializeCommon parses the attributes that every layout shares, and CLabelLayout adds
 * font and color data on top. CStates is the only type that moves the reader forward: it builds
 * one CState for each nested state element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO.Compression;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
	/// <summary>
	/// Subclasses implement Initialize and should call InitializeCommon to fill the shared
	/// attributes.
	/// </summary>
	public abstract class CLayout
	{
		public byte Resolution { get; set; }
		public string Mode { get; set; }
		public byte Orientation { get; set; }
		public Rectangle Position { get; set; }
		public string Show { get; set; }

		/// <summary>
		/// Initialize the attributes from the Xml node from the Tebis catalog.
		/// </summary>
		/// <param name="pTebisCatelogReader"></param>
		/// <returns></returns>
		public abstract CLayout Initialize(XmlReader pTebisCatelogReader);

		/// <summary>
		/// Initialize the attributes similar for all layout.
		/// </summary>
		/// <param name="pTebisCatelogReader"></param>
		protected void InitializeCommon(XmlReader pTebisCatelogReader)
		{
			// Byte.Parse throws if the attribute is missing or outside 0 to 255.
			Resolution = Byte.Parse(pTebisCatelogReader.GetAttribute("resolution"));
			Mode = pTebisCatelogReader.GetAttribute("mode");
			Orientation = Byte.Parse(pTebisCatelogReader.GetAttribute("orientation"));

			// The position attribute is "x,y,width,height". For example, "10,-5,200,40" gives
			// Rectangle(10,-5,200,40). Int16 accepts a negative origin, while UInt16 rejects a
			// negative size.
			Int16 x = Int16.Parse(pTebisCatelogReader.GetAttribute("position").Split(',')[0]);
			Int16 y = Int16.Parse(pTebisCatelogReader.GetAttribute("position").Split(',')[1]);
			UInt16 width = UInt16.Parse(pTebisCatelogReader.GetAttribute("position").Split(',')[2]);
			UInt16 height = UInt16.Parse(pTebisCatelogReader.GetAttribute("position").Split(',')[3]);
			Position = new Rectangle(x, y, width, height);

			Show = pTebisCatelogReader.GetAttribute("show");
		}
	}

	public class CLabelLayout : CLayout
	{
		public Font Font { get; set; }
		public Color FontColor { get; set; }
		public string Align { get; set; }
		public string Bkgnd { get; set; }

		public override CLayout Initialize(XmlReader pTebisCatelogReader)
		{
			InitializeCommon(pTebisCatelogReader);

			// The font family is always Arial. Boolean.Parse accepts "true" or "false" in any
			// letter case and throws on anything else.
			Font = new Font("Arial", Single.Parse(pTebisCatelogReader.GetAttribute("fontSize")), Boolean.Parse(pTebisCatelogReader.GetAttribute("fontIsBold")) ? FontStyle.Bold : FontStyle.Regular);

			// The fontColor attribute is "r,g,b". Color.FromArgb throws if any part is outside 0
			// to 255, and alpha is left opaque.
			int r = Int32.Parse(pTebisCatelogReader.GetAttribute("fontColor").Split(',')[0]);
			int g = Int32.Parse(pTebisCatelogReader.GetAttribute("fontColor").Split(',')[1]);
			int b = Int32.Parse(pTebisCatelogReader.GetAttribute("fontColor").Split(',')[2]);
			FontColor = Color.FromArgb(r, g, b);

			Align = pTebisCatelogReader.GetAttribute("align");
			Bkgnd = pTebisCatelogReader.GetAttribute("bkgnd");

			return this;
		}
	}

	public class CStates
	{
		public string Type { get; set; }

		public List<CState> States { get; set; }

		public CStates Initialize(XmlReader pTebisCatelogReader)
		{
			Type = pTebisCatelogReader.GetAttribute("type");

			States = new List<CState>();
			// Reads forward until the closing states tag. CState.Initialize only reads attributes
			// and does not move the reader, so the loop keeps control of the position.
			while (pTebisCatelogReader.Read())
			{
				if(pTebisCatelogReader.NodeType == XmlNodeType.Element && pTebisCatelogReader.Name == "state")
				{
					States.Add(new CState().Initialize(pTebisCatelogReader));
				}
				if(pTebisCatelogReader.NodeType == XmlNodeType.EndElement && pTebisCatelogReader.Name == "states")
				{
					break;
				}
			}
			return this;
		}
	}

	public class CState
	{
		public string Image { get; set; }

		public string Label { get; set; }

		public UInt16 MinValue { get; set; }

		public UInt32 MaxValue { get; set; }

		public CState Initialize(XmlReader pTebisCatelogReader)
		{
			Image = pTebisCatelogReader.GetAttribute("image");

			Label = pTebisCatelogReader.GetAttribute("label");

			// The minimum is parsed as 16-bit and the maximum as 32-bit, so the allowed ranges
			// differ.
			MinValue = UInt16.Parse(pTebisCatelogReader.GetAttribute("minValue"));

			MaxValue = UInt32.Parse(pTebisCatelogReader.GetAttribute("maxValue"));

			return this;
		}
	}

	public class CCommand
	{
		public string Name { get; set; }

		public string Value { get; set; }

		public string DpName { get; set; }

		public string DpType { get; set; }

		public string DpSize { get; set; }

		public string DpEisCode { get; set; }

		public CCommand Initialize(XmlReader pTebisCatelogReader)
		{
			Name = pTebisCatelogReader.GetAttribute("name");

			Value = pTebisCatelogReader.GetAttribute("value");

			DpName = pTebisCatelogReader.GetAttribute("dpName");

			DpType = pTebisCatelogReader.GetAttribute("dpType");

			DpSize = pTebisCatelogReader.GetAttribute("dpSize");

			DpEisCode = pTebisCatelogReader.GetAttribute("dpEisCode");

			return this;
		}
	}
}

/*
 * Extends the layout descriptor with label text and separate font settings for the contracted and
 * expanded modes. These are size, bold flag, alignment, and colour held as three uint components.
 * Default starts from BaseDescriptor.Default through the copy constructor, then sets white, bold,
 * left-aligned text at the Arial13B size with an empty label. Most setters assign only when the
 * value changes; LabelID and Label assign directly.
 */
using System;
using System.Xml.Serialization;

namespace Braroren.KeyTouch
{
	[Serializable()]
	public class LabelDescriptor : BaseDescriptor
	{
		#region "Attributs"

		private int _contractedFontSize;
		/// <summary>
		/// Colour is stored as separate red, green and blue components. Default sets all three to
		/// 255, which is white.
		/// </summary>
		private uint _contractedFontColorR;
		private uint _contractedFontColorG;
		private uint _contractedFontColorB;
		private bool _contractedFontIsBold;
		/// <summary>
		/// Declared without an access modifier, so it is private like the other fields.
		/// </summary>
		LabelAlign _contractedLabelAlign;


		private int _expandedFontSize;
		private uint _expandedFontColorR;
		private uint _expandedFontColorG;
		private uint _expandedFontColorB;
		private bool _expandedFontIsBold;
		LabelAlign _expandedLabelAlign;
		private string _labelID;

		private string _label;

		#endregion

		#region "Propriétés"

		public int ContractedFontSize {
			get { return _contractedFontSize; }
			set {
				if (value != _contractedFontSize) {
					_contractedFontSize = value;
				}
			}
		}

		public uint ContractedFontColorR {
			get { return _contractedFontColorR; }
			set {
				if (value != _contractedFontColorR) {
					_contractedFontColorR = value;
				}
			}
		}

		public uint ContractedFontColorG {
			get { return _contractedFontColorG; }
			set {
				if (value != _contractedFontColorG) {
					_contractedFontColorG = value;
				}
			}
		}

		public uint ContractedFontColorB {
			get { return _contractedFontColorB; }
			set {
				if (value != _contractedFontColorB) {
					_contractedFontColorB = value;
				}
			}
		}

		public bool ContractedFontIsBold {
			get { return _contractedFontIsBold; }
			set {
				if (value != _contractedFontIsBold) {
					_contractedFontIsBold = value;
				}
			}
		}

		public int ExpandedFontSize {
			get { return _expandedFontSize; }
			set {
				if (value != _expandedFontSize) {
					_expandedFontSize = value;
				}
			}
		}

		public uint ExpandedFontColorR {
			get { return _expandedFontColorR; }
			set {
				if (value != _expandedFontColorR) {
					_expandedFontColorR = value;
				}
			}
		}

		public uint ExpandedFontColorG {
			get { return _expandedFontColorG; }
			set {
				if (value != _expandedFontColorG) {
					_expandedFontColorG = value;
				}
			}
		}

		public uint ExpandedFontColorB {
			get { return _expandedFontColorB; }
			set {
				if (value != _expandedFontColorB) {
					_expandedFontColorB = value;
				}
			}
		}

		public bool ExpandedFontIsBold {
			get { return _expandedFontIsBold; }
			set {
				if (value != _expandedFontIsBold) {
					_expandedFontIsBold = value;
				}
			}
		}

		public string LabelID {
			get { return _labelID; }
			set { _labelID = value; }
		}

		public string Label {
			get { return _label; }
			set { _label = value; }
		}

		public LabelAlign ContractedLabelAlign {
			get { return _contractedLabelAlign; }
			set {
				if (value != _contractedLabelAlign) {
					_contractedLabelAlign = value;
				}
			}
		}

		public LabelAlign ExpandedLabelAlign {
			get { return _expandedLabelAlign; }
			set {
				if (value != _expandedLabelAlign) {
					_expandedLabelAlign = value;
				}
			}
		}

		public static LabelDescriptor Default {
			get {
				// Built afresh on each read, so callers can change the result freely.
				LabelDescriptor _default = new LabelDescriptor(BaseDescriptor.Default);
				_default.ContractedLabelAlign = KeyTouch.LabelAlign.left;
				_default.ContractedFontIsBold = true;
				// The (int) cast drops any fractional part of the font's point size.
				_default.ContractedFontSize = (int)StyleSheet.Fonts.Arial13B.Size;
				_default.ContractedFontColorR = 255;
				_default.ContractedFontColorG = 255;
				_default.ContractedFontColorB = 255;
				_default.ExpandedLabelAlign = KeyTouch.LabelAlign.left;
				_default.ExpandedFontIsBold = true;
				_default.ExpandedFontSize = (int)StyleSheet.Fonts.Arial13B.Size;
				_default.ExpandedFontColorR = 255;
				_default.ExpandedFontColorG = 255;
				_default.ExpandedFontColorB = 255;
				_default.Label = string.Empty;
				return _default;
			}
		}


		#endregion

		#region "Constructeur"

		/// <summary>
		/// Leaves every field at its default value.
		/// </summary>
		public LabelDescriptor()
		{
		}

		/// <summary>
		/// Copies the ten layout values from b. Font and label fields stay at their type defaults:
		/// zero, false, null, or the enum's zero value.
		/// </summary>
		public LabelDescriptor(BaseDescriptor b)
		{
			GraphContractHeight = b.GraphContractHeight;
			GraphContractWidth = b.GraphContractWidth;
			GraphContractX = b.GraphContractX;
			GraphContractY = b.GraphContractY;
			ShowOnContractedMode = b.ShowOnContractedMode;
			GraphExpandHeight = b.GraphExpandHeight;
			GraphExpandWidth = b.GraphExpandWidth;
			GraphExpandX = b.GraphExpandX;
			GraphExpandY = b.GraphExpandY;
			ShowOnExpandedMode = b.ShowOnExpandedMode;
		}
		#endregion


	}
}

/*
 * Adds indicator data on top of the label settings: identifier, default value, graphic control,
 * data-point name and type. All are strings with compare-then-assign setters. The XmlInclude
 * attributes let XmlSerializer read and write StateIndicatorDescriptor and
 * ValueIndicatorDescriptor objects wherever an IndicatorDescriptor is declared.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Braroren.KeyTouch
{
	[Serializable()]
	[XmlInclude(typeof(StateIndicatorDescriptor))]
	[XmlInclude(typeof(ValueIndicatorDescriptor))]
	public class IndicatorDescriptor : LabelDescriptor
	{
		#region "Attributs"

		private string _defaultValue;

		private string _indicatorID;
		
		private string _graphicControl;

		private string _dpName;

		private string _dpType;

		#endregion

		#region "Propriétés"

		public string DefaultValue {
			get { return _defaultValue; }
			set {
				if (value != _defaultValue) {
					_defaultValue = value;
				}
			}
		}

		public string IndicatorID {
			get { return _indicatorID; }
			set {
				if (value != _indicatorID) {
					_indicatorID = value;
				}
			}
		}

		public string GraphicControl {
			get { return _graphicControl; }
			set {
				if (value != _graphicControl) {
					_graphicControl = value;
				}
			}
		}

		public string DpName {
			get { return _dpName; }
			set {
				if (value != _dpName) {
					_dpName = value;
				}
			}
		}

		public string DpType {
			get { return _dpType; }
			set {
				if (value != _dpType) {
					_dpType = value;
				}
			}
		}

		#endregion

		#region "Constructeur"

		public IndicatorDescriptor()
		{
			
		}
		#endregion
	}
}

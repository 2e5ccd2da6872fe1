/*
 * Indicator descriptor that also carries a dictionary of states. The constructor creates an empty
 * dictionary so a new instance has one ready; the setter replaces it only when a different object
 * is given.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Braroren.KeyTouch
{
	[Serializable()]
	public class StateIndicatorDescriptor : IndicatorDescriptor
	{
		#region "Attributs"

		StateSerializedDictionary _states;

		#endregion
		#region "Propriétés"

		#region "Propriétés"
		/// <summary>The list of state of this state indicator</summary>
		public StateSerializedDictionary States {
			get { return _states; }
			set {
				if ((value != _states)) {
					_states = value;
				}
			}
		}
		#endregion

		#endregion

		public StateIndicatorDescriptor()
		{
			_states = new StateSerializedDictionary();
		}
	}
}

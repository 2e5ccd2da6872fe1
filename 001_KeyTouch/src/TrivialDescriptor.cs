using System;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// With [Serializable] the private fields are serialized by name, so renaming them breaks
	/// reading previously serialized data.
	/// </summary>
	[Serializable()]
	public class TrivialDescriptor
	{
		#region private variables
		/// <summary>
		/// Holds the same six values CTrivialCommand reads from the catalog; none is validated, and
		/// any may be null.
		/// </summary>
		private string _actionId;
		private string _actionCommand;
		private string _actionIdStop;
		private string _actionCommandStop;

		private string _indicatorId;
		private string _label;
		#endregion

		#region properties
		/// <summary>
		/// ActionId of the Trivial function
		/// </summary>
		public string ActionId
		{
			get{return _actionId;}
			set{_actionId = value;}
		}

		/// <summary>
		/// ActionCommand of the Trivial function
		/// </summary>
		public string ActionCommand
		{
			get{return _actionCommand;}
			set{_actionCommand = value;}
		}

		/// <summary>
		/// ActionIdStop of the function.
		/// </summary>
		public string ActionIdStop
		{
			get{return _actionIdStop;}
			set{_actionIdStop = value;}
		}

		/// <summary>
		/// ActionCommandStop of the function.
		/// </summary>
		public string ActionCommandStop
		{
			get{return _actionCommandStop;}
			set{_actionCommandStop = value;}
		}

		/// <summary>
		/// Indicator ID of the function
		/// </summary>
		public string IndicatorId
		{
			get{return _indicatorId;}
			set{_indicatorId = value;}
		}

		/// <summary>
		/// Label of the Trivial function
		/// </summary>
		public string Label
		{
			get{return _label;}
			set{_label = value;}
		}
		#endregion
	}
}

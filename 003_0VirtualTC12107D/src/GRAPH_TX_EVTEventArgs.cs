namespace KnxLinking
{
	using System;

	/// <summary>
	/// Device event's parameters
	/// </summary>
	public class GRAPH_TX_EVTEventArgs : EventArgs
	{
		/// <summary>
		/// Obtient ou définit
		/// </summary>
		private GRAPH_EVT_TYPES _Graph_Evt_Types;

		/// <summary>
		/// Obtient ou définit
		/// </summary>
		private int _GraphDeviceId;

		/// <summary>
		/// Obtient ou définit
		/// </summary>
		private string _DpName;

		/// <summary>
		/// Obtient ou définit
		/// </summary>
		private string _DpValue;

		/// <summary>
		/// Gets or sets - event type
		/// </summary>
		/// <value>
		/// <para>GRAPH_EVT_TYPES</para>
		/// </value>
		public GRAPH_EVT_TYPES Graph_Evt_Types
		{
			get
			{
				return this._Graph_Evt_Types;
			}

			set
			{
				this._Graph_Evt_Types = value;
			}
		}

		/// <summary>
		/// Gets or sets - id device
		/// </summary>
		/// <value>
		/// <para>GraphDeviceId</para>
		/// </value>
		public int GraphDeviceId
		{
			get
			{
				return this._GraphDeviceId;
			}

			set
			{
				this._GraphDeviceId = value;
			}
		}

		/// <summary>
		/// Gets or sets - datapoint name
		/// </summary>
		/// <value>
		/// <para>DpName</para>
		/// </value>
		public string DpName
		{
			get
			{
				return this._DpName;
			}

			set
			{
				this._DpName = value;
			}
		}

		/// <summary>
		/// Gets or sets - datapoint value
		/// </summary>
		/// <value>
		/// <para>DpValue</para>
		/// </value>
		public string DpValue
		{
			get
			{
				return this._DpValue;
			}

			set
			{
				this._DpValue = value;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="Graph_Evt_Types">Events type</param>
		/// <param name="GraphDeviceId">Id device</param>
		/// <param name="DpName">Datapoint name</param>
		/// <param name="DpValue">Datapoint value</param>
		public GRAPH_TX_EVTEventArgs(GRAPH_EVT_TYPES Graph_Evt_Types, int GraphDeviceId, string DpName, string DpValue)
		{
			this._Graph_Evt_Types = Graph_Evt_Types;
			this._GraphDeviceId = GraphDeviceId;
			this._DpName = DpName;
			this._DpValue = DpValue;
		}
	}
}

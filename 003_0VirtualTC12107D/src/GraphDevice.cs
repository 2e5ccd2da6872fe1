namespace KnxLinking
{
	using System;

	/// <summary>
	/// Device.
	/// </summary>
	public class GraphDevice : IDisposable
	{
		/// <summary>
		/// Gets or sets the Array of Object
		/// </summary>
		public GraphObject[] m_TrObject;

		/// <summary>
		/// Gets or sets the Number of Objects
		/// </summary>
		/// <value>
		/// <para>ParametersNumber</para>
		/// </value>
		public int ParametersNumber
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the Array of parameters
		/// </summary>
		/// <value>
		/// <para>KnxParameter[] Parameter</para>
		/// </value>
		public KnxParameter[] Parameter
		{
			get;
			set;
		}

		/// <summary>
		/// Private data of Device type
		/// </summary>
		private string _LibDeviceType;

		/// <summary>
		/// Private data of LibDeviceCategory
		/// </summary>
		private string _LibDeviceCategory;

		/// <summary>
		/// Private data of AddressGraph
		/// </summary>
		private int _AddressGraph;

		/// <summary>
		/// Private data of ObjectNumber
		/// </summary>
		private int _ObjectNumber;

		/// <summary>
		/// Gets or sets the KNX Address of the device
		/// </summary>
		/// <value>
		/// <para>AddressGraph</para>
		/// </value>
		public int AddressGraph
		{
			set
			{
				this._AddressGraph = value;
			}
			get
			{
				return this._AddressGraph;
			}
		}

		/// <summary>
		/// Gets or sets the Device Category (name)
		/// </summary>
		/// <value>
		/// <para>LibDeviceCategory</para>
		/// </value>
		public string LibDeviceCategory
		{
			set
			{
				this._LibDeviceCategory = value;
			}
			get
			{
				return this._LibDeviceCategory;
			}
		}

		/// <summary>
		/// Gets or sets the device type (name)
		/// </summary>
		/// <value>
		/// <para>LibDeviceType</para>
		/// </value>
		public string LibDeviceType
		{
			set
			{
				this._LibDeviceType = value;
			}
			get
			{
				return this._LibDeviceType;
			}
		}

		/// <summary>
		/// Gets or sets the Number of Objects
		/// </summary>
		/// <value>
		/// <para>ObjectNumber</para>
		/// </value>
		public int ObjectNumber
		{
			set
			{
				this._ObjectNumber = value;
			}
			get
			{
				return this._ObjectNumber;
			}
		}

		/// <summary>
		/// KNX parameter structure
		/// </summary>
		public struct KnxParameter
		{
			/// <summary>
			/// Linked datapoint name
			/// </summary>
			public string ObjectLinked;

			/// <summary>
			/// Name of the parameter
			/// </summary>
			public string Name;

			/// <summary>
			/// Value of the parameter
			/// </summary>
			public string Value;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="par_LibDeviceCategory">Category of the device</param>
		/// <param name="par_AddressGraph">Address of the device</param>
		/// <param name="par_LibDeviceType">Type of the device</param>
		/// <param name="par_ObjectNumber">Number of objects</param>
		/// <param name="par_ParametersNumber">Number of parameters</param>
		/// <param name="par_ParameterList">List of parameters</param>
		public GraphDevice(string par_LibDeviceCategory, int par_AddressGraph, string par_LibDeviceType, int par_ObjectNumber, int par_ParametersNumber, KnxParameter[] par_ParameterList)
        {
            m_TrObject = new GraphObject[par_ObjectNumber];
            this.ParametersNumber = par_ParametersNumber;
            this.Parameter = new KnxParameter[this.ParametersNumber];
            this.Parameter = par_ParameterList;

            this._LibDeviceCategory = par_LibDeviceCategory;
            this._LibDeviceType = par_LibDeviceType;
            this._AddressGraph = par_AddressGraph;
            this._ObjectNumber = par_ObjectNumber;
		}

		/// <summary>
		/// Retrieve the rank of a parameter in the device parameter array
		/// </summary>
		/// <param name="par_ParamName">Name of the parameter</param>
		/// <returns>rank</returns>
		public int GetParamIdOfDevice(string par_ParamName)
		{
			for (int TmpCpt = 0; TmpCpt < this.ParametersNumber; TmpCpt++)
			{
				if (this.Parameter[TmpCpt].Name == par_ParamName)
				{
					return TmpCpt;
				}
			}

			return TranscoderKNX.MAX_NUMBER_OF_OBJECT_PARAMETERS;
		}

		/// <summary>
		/// Retrieve the rank of a KNX object in the device array of objects
		/// </summary>
		/// <param name="DpName">Name of the KNX object (datapoint)</param>
		/// <returns>rank</returns>
		public int GetObjectIdofDevice(string DpName)
		{
			for (int TmpCpt = 0; TmpCpt < this._ObjectNumber; TmpCpt++)
			{
				try
				{
					if (TranscoderKNX.theUniqueInstance.UARTBusAvailable && this.m_TrObject[TmpCpt].Name == DpName)
					{
						return TmpCpt;
					}
				}
				catch (Exception ex)
				{
					TranscoderKNX.Log("TimeOut Error on UartAPI", ex);
				}
			}

			return TranscoderKNX.MAX_NUMBER_OF_KNX_OBJECTS;
		}

		/// <summary>
		/// Retrieve the value of a parameter based on the name of the linked datapoint
		/// </summary>
		/// <param name="par_ObjectName">Name of the datapoint</param>
		/// <returns>Value of the parameter</returns>
		public string GetParamValue(string par_ObjectName)
		{
			for (int TmpCpt = 0; TmpCpt < this.ParametersNumber; TmpCpt++)
			{
				if (this.Parameter[TmpCpt].ObjectLinked == par_ObjectName)
				{
					return this.Parameter[TmpCpt].Value;
				}
			}

			return "ERROR";
		}

		/// <summary>
		/// Clear objects of the device
		/// </summary>
		public void Dispose()
		{
			for (int TmpCpt = 0; TmpCpt < this._ObjectNumber; TmpCpt++)
			{
				if (this.m_TrObject[TmpCpt] != null)
				{
					this.m_TrObject[TmpCpt].Dispose();
					this.m_TrObject[TmpCpt] = null;
				}
			}

			this.m_TrObject = null;

			this._AddressGraph = 0xFF;
			this._LibDeviceType = null;
			this._LibDeviceCategory = null;

			this._ObjectNumber = 0;
		}
	}
}

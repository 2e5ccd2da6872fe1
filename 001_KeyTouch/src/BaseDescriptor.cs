/*
 * Holds where one displayed element sits, how large it is and whether it is shown, for two
 * layouts: contracted and expanded. Each value is a plain get/set pair over a private field.
 * Default builds a fresh instance on every read, so callers can change the result without
 * affecting anyone else. LabelDescriptor.Default starts from it and copies these ten values
 * through its own constructor.
 */
namespace Braroren.KeyTouch
{
	public class BaseDescriptor
	{
		#region "Attributs"

		/// <summary>
		/// Contracted-layout geometry: height, width and X/Y offsets. It is kept apart from the
		/// expanded set below, so each mode can place the element differently.
		/// </summary>
		int _graphContractHeight;
		int _graphContractWidth;
		int _graphContractX;
		int _graphContractY;

		 
		int _graphExpandHeight;
		int _graphExpandWidth;
		int _graphExpandX;
		int _graphExpandY;
		bool _showOnContractedMode;
		bool _showOnExpandedMode;

		#endregion

		#region "Propriétés"

		public int GraphContractHeight {
			get { return _graphContractHeight; }
			set { _graphContractHeight = value; }
		}

		public int GraphContractWidth {
			get { return _graphContractWidth; }
			set { _graphContractWidth = value; }
		}

		public int GraphContractX {
			get { return _graphContractX; }
			set { _graphContractX = value; }
		}

		public int GraphContractY {
			get { return _graphContractY; }
			set { _graphContractY = value; }
		}

		public int GraphExpandHeight {
			get { return _graphExpandHeight; }
			set { _graphExpandHeight = value; }
		}

		public int GraphExpandWidth {
			get { return _graphExpandWidth; }
			set { _graphExpandWidth = value; }
		}

		public int GraphExpandX {
			get { return _graphExpandX; }
			set { _graphExpandX = value; }
		}

		public int GraphExpandY {
			get { return _graphExpandY; }
			set { _graphExpandY = value; }
		}

		public bool ShowOnContractedMode {
			get { return _showOnContractedMode; }
			set { _showOnContractedMode = value; }
		}

		public bool ShowOnExpandedMode {
			get { return _showOnExpandedMode; }
			set { _showOnExpandedMode = value; }
		}

		/// <summary>
		/// A 150 by 20 box at offset 0,0, shown in both modes, with identical contracted and
		/// expanded values.
		/// </summary>
		public static BaseDescriptor Default {
			get {
				BaseDescriptor _default = new BaseDescriptor();
				_default.GraphContractHeight = 20;
				_default.GraphContractWidth = 150;
				_default.GraphContractX = 0;
				_default.GraphContractY = 0;
				_default.ShowOnContractedMode = true;
				_default.GraphExpandHeight = 20;
				_default.GraphExpandWidth = 150;
				_default.GraphExpandX = 0;
				_default.GraphExpandY = 0;
				_default.ShowOnExpandedMode = true;
				return _default;
			}
		}

		#endregion

		#region "Constructeur"

		public BaseDescriptor()
		{
		}
		#endregion


	}
}

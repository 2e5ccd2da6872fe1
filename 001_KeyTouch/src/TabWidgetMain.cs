using System.Drawing;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// Widget asking the user to select a tab to change
	/// </summary>

	sealed class TabWidgetMain : Widget
	{
		#region Constructor

		/// <summary>
		/// Default constructor
		/// </summary>

		public TabWidgetMain()
		{
			AbsoluteBounds = new Rectangle(0, 0, KeyTouchApplication.Desktop.MiddleBounds.Width, KeyTouchApplication.Desktop.MiddleBounds.Height);

			InitializeWidgets();
		}

		#endregion

		#region Methods
		#region Overriden methods

		/// <summary>
		/// Called by the OS when the app has to be redrawn
		/// </summary>

		/// <param name="gx">Context to be used for drawing</param>

		public override void Draw(Graphics gx)
		{
			// _mainLabel exists only if CanDraw was true when InitializeWidgets ran; this check
			// mirrors that one.
			if(CanDraw)
				_mainLabel.DrawInternal(gx);
		}

		#endregion

		#region New methods

		/// <summary>
		/// Create the widget and its content
		/// </summary>

		public override void InitializeWidgets()
		{
			if (CanDraw)
			{
				LabelDescriptor labelDescriptor = LabelDescriptor.Default;
				labelDescriptor.ExpandedLabelAlign = LabelAlign.center;
				labelDescriptor.ContractedLabelAlign = LabelAlign.center;

				_mainLabel = new LabelWidget(labelDescriptor, LabelLayout.Wrap);
				_mainLabel.Width = Width;
				_mainLabel.Height = 60;
				_mainLabel.TranslationKey = "UserSettings.Tabs.Select";
				// Full-width label centered vertically. For a height of 300 it sits at y = (300 -
				// 60) / 2 = 120.
				_mainLabel.RelativeLocation = new Point(0, (Height - _mainLabel.Height) / 2);

				Controls.Add(_mainLabel);
			}
		}
		#endregion
		#endregion


		#region Fields
		LabelWidget _mainLabel;
		#endregion
	}
}

/*
 * Hosts the advanced device parameters screen as a view container with two child views, a
 * parameter view and a trivial command list view, each created with its own translation key.
 * Showing it turns off the header's user settings access and empties the footer; hiding it turns
 * that access back on and returns the footer to its configuration state.
 */
namespace Braroren.KeyTouch
{
	public class DeviceAdvancedParametersWidget : ViewContainerWidget
	{
		#region properties
		/// <summary>
		/// Visible of the widget
		/// </summary>
		public override bool Visible
		{
			get{return base.Visible;}
			set
			{
				base.Visible = value;
				// User settings in the header stay disabled for exactly as long as this widget is
				// visible.
				KeyTouchApplication.Desktop.Header.IsUserSettingsEnabled = !value;
				if (!value)
				{
					KeyTouchApplication.Desktop.Footer.SwitchToConfiguration(true);
				}
				else
				{
					KeyTouchApplication.Desktop.Footer.SwitchToFullEmpty();
				}
			}
		}
		#endregion
		#region constructors
		/// <summary>
		/// Create an instance of the DeviceAdvancedParametersWidget
		/// </summary>
		public DeviceAdvancedParametersWidget() : base()
		{
			AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
			RelativeTop = StyleSheet.Padding.Top;
			if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
			{
				// RelativeLeft becomes the negative of the forward button's width, so a 40 pixel
				// button gives -40.
				RelativeLeft = -KeyTouchApplication.Desktop.ForwardButton.Width;
			}
			InitializeWidgets();
		}
		#endregion
		#region overrides functions
		/// <summary>
		/// Initialize children widgets
		/// </summary>
		public override void InitializeWidgets()
		{
			base.InitializeWidgets();
			DeviceAdvancedParametersViewWidget advancedParametersView = new DeviceAdvancedParametersViewWidget{TranslationKey="Device.Advanced.Parameters"};
			AddView(advancedParametersView);
			DeviceAdvancedParametersTrivialCommandListViewWidget trivialCommandListView = new DeviceAdvancedParametersTrivialCommandListViewWidget{TranslationKey="Device.Advanced.Parameters.TrivialCommand"};
			AddView(trivialCommandListView);
		}
		#endregion
	}
}

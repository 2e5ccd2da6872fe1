using System;
using System.Collections.Generic;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// Widget container for "User settings" used to configure the tabs.
	/// </summary>


	public class USSettingsTabsWidget : ViewContainerWidget
	{

		List<TabWidget> _tabs = new List<TabWidget>();

		#region Constructor

		/// <summary>
		/// Default constructor
		/// </summary>

		public USSettingsTabsWidget()
		{
			AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
			InitializeWidgets();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates all the child widgets we need
		/// </summary>

		public override void InitializeWidgets()
		{
			base.InitializeWidgets();

			// The selection prompt is added first, so each page's TabView sits at its page index
			// plus one. OnFooterTabPressed and RefeshTabsOriginal rely on this offset.
			AddView(new TabWidgetMain() { Text = KeyTouchApplication.Translation.GetText("Settings.Tabs") });

			foreach (Page p in KeyTouchApplication.UserSettings.Pages)
			{
				AddView(new TabView(p));
			}
		}

		private void RefeshTabsOriginal()
		{
			// Starts at 1 to skip the prompt view. Pages are matched to views by position, and an
			// entry that is not a TabView is skipped but still uses up its index.
			int index = 1;
			foreach (Page p in KeyTouchApplication.UserSettings.Pages)
			{
				TabView tab = Controls[index] as TabView;
				if (tab != null)
				{
					tab.Page = p;
				}
				index++;
			}
		}

		/// <summary>
		/// When a press is made on the footer or the top icons, we need to switch to config mode
		/// to be able to config the tabs
		/// </summary>

		void OnFooterTabPressed(Object sender, TabPressedEventArgs e)
		{
			// Only the first press enters configuring mode and opens that tab's view. Further
			// presses while configuring are ignored.
			if (KeyTouchApplication.Desktop.Footer.TabMode != FooterWidget.TabConfigurationMode.CONFIGURING)
			{
				KeyTouchApplication.Desktop.Footer.TabMode = FooterWidget.TabConfigurationMode.CONFIGURING;

				SelectedWidgetIndex = e.Index + 1;
			}
		}

		/// <summary>
		/// If the user cancels the tab modification, switch back to the normal mode
		/// </summary>

		void OnHeaderBackPressed(Object sender, EventArgs e)
		{
			if (KeyTouchApplication.Desktop.Footer.TabMode == FooterWidget.TabConfigurationMode.CONFIGURING)
			{
				// Index 0 is the selection prompt, and the header goes back to this screen's
				// title.
				SelectedWidgetIndex = 0;

				KeyTouchApplication.Desktop.Header.IsBackEnabled = true;
				KeyTouchApplication.Desktop.Footer.TabMode = FooterWidget.TabConfigurationMode.CAN_CONFIGURE;

				KeyTouchApplication.Desktop.Header.TranslationKey = "Settings.Tabs";
				KeyTouchApplication.Desktop.Header.Text = KeyTouchApplication.Translation.GetText("Settings.Tabs");
				KeyTouchApplication.Desktop.Header.TitleText = KeyTouchApplication.Translation.GetText("Settings.Tabs");
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Show/hide this widget
		/// </summary>

		public override bool Visible
		{
			get
			{
				return base.Visible;
			}

			set
			{
				base.Visible = value;

				if (value == true)
				{
					// Views are rebound to the current Pages list before being shown.
					RefeshTabsOriginal();

					KeyTouchApplication.Desktop.Footer.TabMode = FooterWidget.TabConfigurationMode.CAN_CONFIGURE;
					// Handlers are attached on every show and detached on every hide. Both
					// branches must stay paired, or a handler would run more than once per press.
					KeyTouchApplication.Desktop.Footer.TabPressed += OnFooterTabPressed;

					KeyTouchApplication.Desktop.Header.BackPressed += OnHeaderBackPressed;
					KeyTouchApplication.Desktop.Footer.SwitchToMove();
				}
				else
				{
					KeyTouchApplication.Desktop.Footer.TabMode = FooterWidget.TabConfigurationMode.NOT_CONFIGURING;
					KeyTouchApplication.Desktop.Footer.SwitchToUserSetting(false, KeyTouchApplication.UserSettings.TrivialCommand);
					KeyTouchApplication.Desktop.Footer.TabPressed -= OnFooterTabPressed;
					KeyTouchApplication.Desktop.Header.BackPressed -= OnHeaderBackPressed;
				}
			}
		}
		#endregion
	}


}

/*
 * Builds a footer bar of tab widgets and changes which of them are shown for each application
 * view. InitializeWidgets, run from the constructor, creates the tabs into the keyed _allTabs
 * table and computes the slot points in _allPositions for the current orientation and resolution.
 * Each Switch method clears _tabs, calls ChangeTabPosition to recompute slots or reload page tabs,
 * then fills _tabs with tabs taken from the table and placed on slots. Draw paints the background
 * and every tab in _tabs, with a separator before each tab after the first. OnMouseDown hit-tests
 * the shown tabs and raises TabPressed with the index of the tapped tab's slot, not a page number.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Threading;

namespace Braroren.KeyTouch
{
	public class FooterWidget : Widget
	{
		#region Events & Delegates
		public event EventHandler<TabPressedEventArgs> TabPressed;
		#endregion

		#region Fields
		/// <summary>
		/// Tabs currently shown, in slot order; Draw and OnMouseDown walk only this list, and every
		/// Switch method clears and refills it.
		/// </summary>
		public List<TabWidget> _tabs;
		private AlphaImage _backgroundImage;
		private AlphaImage _separatorImage;
		private Rectangle _separatorBounds;
		
		/// <summary>
		/// Every tab built by InitializeWidgets, keyed "0".."n" for page tabs and by name ("Add",
		/// "Edit", "Empty1".."Empty5", "EmptyFirst", ...) for the fixed ones; the Switch methods
		/// only pick from it.
		/// </summary>
		private Dictionary<string, TabWidget> _allTabs;
		/// <summary>
		/// Top-left points of the layout slots; with the 50 px first slot in the Eight layout it
		/// holds 6 entries, otherwise 4 or 5.
		/// </summary>
		private List<Point> _allPositions;
		
		private int _totalTabsDisplayed;
		private int _tabSize;
		/// <summary>
		/// Width of the leading slot; 50 in the Eight layout, equal to _tabSize in the Four
		/// layouts.
		/// </summary>
		private int _firstTabSize;
		#endregion

		#region Nested enums
		public enum TabConfigurationMode{
			NOT_CONFIGURING = 0, CAN_CONFIGURE = 1, CONFIGURING = 2
		}
		#endregion

		#region Properties
		public TabConfigurationMode TabMode { get; set; }
		#endregion

		public FooterWidget()
		{
			_backgroundImage = ResourceManager.GetAlphaImage(StyleSheet.Footer.Background);

			Size = StyleSheet.Footer.Size;
			Name = "Footer";
			_separatorImage = ResourceManager.GetAlphaImage(StyleSheet.Footer.SeparatorImage);
			RelativeLocation = StyleSheet.Footer.Location;
			_separatorBounds = StyleSheet.Footer.SeparatorBounds;
			_tabs = new List<TabWidget>();
			TabMode = TabConfigurationMode.NOT_CONFIGURING;
			InitializeWidgets();
		}
		
		#region Methods
		/// <summary>
		/// Refreshes the footer's absolute bounds first, then those of the shown tabs, which hit
		/// testing and drawing read; tabs in _allTabs that are not shown are left as they are.
		/// </summary>
		protected override void ConsumeBoundChanged(object sender, EventArgs e)
		{
			RefreshAbsoluteBounds();
			if (_tabs != null)
				foreach (TabWidget tabWidget in _tabs)
					tabWidget.RefreshAbsoluteBounds();
		}

		/// <summary>
		/// Drops taps on retitled blank tabs while any shown tab carries a real title, and remaps
		/// the empty-device clone tab's index before forwarding.
		/// </summary>
		void OnTabPressed(int index, string title, string shortTitle)
		{
			List<TabWidget> widgetPages = _tabs.FindAll((TabWidget pTabWidget)
			                                     => pTabWidget.Page != null &&
			                                     pTabWidget.Page.PageTitle != null &&
			                                     pTabWidget.Page.PageTitle != string.Empty &&
			                                     pTabWidget.Page.PageTitle != "Empty/Type.Empty");
						
			// In the empty-device configuration view the Clone tab is titled "Clone/Type.Empty",
			// which passes the filter, so taps on the blank fillers there are ignored.
			if (title == "Empty/Type.Empty" && widgetPages.Count > 0) {
				return;
			}

			EventHandler<TabPressedEventArgs> handler = TabPressed;
			if (handler != null)
			{
				// The empty-device layout puts Clone on slot 1; adding 2 gives 3, the slot Clone
				// has in the regular device layout, so subscribers see one index for Clone.
				if (title == "Clone/Type.Empty" && index == 1){
					index += 2;
				}
				handler(this, new TabPressedEventArgs(index, title, shortTitle));
			}
		}		
		
		void Tab_MouseDown(object sender, CustomMouseEventArgs e)
		{
			TabWidget tabWidget = sender as TabWidget;
			// IndexOf compares the tab's location with each slot point, so the index is the slot
			// position; a tab placed off every slot yields -1.
			OnTabPressed(_allPositions.IndexOf(tabWidget.RelativeLocation), tabWidget.Page.PageTitle, tabWidget.Page.PageTitleShort);
		}
		
		TabWidget CreateTCTab(int tabWidth){
			TabWidget trivialCommandTab = new TabWidget(new Page(){PageId = 0, PageTitle = "Trivial Command", PageTitleShort = string.Empty}, tabWidth);
			trivialCommandTab.Icon = KeyTouchApplication.IconsDirectory + "btQuickAction.png";
			return trivialCommandTab;
		}
		
		TabWidget CreateEmptyTab(int tabWidth){
			TabWidget emptyTab = new TabWidget(new Page(){PageId = 0, PageTitle = string.Empty, PageTitleShort = string.Empty}, tabWidth);
			emptyTab.Icon = KeyTouchApplication.IconsDirectory + "btBlank.png";
			return emptyTab;
		}
		
		/// <summary>
		/// Replaces _allTabs and _allPositions with new collections, so it can be rerun
		/// (SwitchBackToNormalView does so) without duplicate-key errors from Add.
		/// </summary>
		public override void InitializeWidgets ()
		{
			CanDraw = false;
			
			_totalTabsDisplayed = -1;
			_firstTabSize = 50;
			_tabSize = 0;
			
			_allTabs = new Dictionary<string, TabWidget>();
			_allPositions = new List<Point>();
			
			// Portrait Four lays four slots left to right at y 5; page tab positions are set later
			// by the Switch methods, not here.
			if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait &&
			    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four){

				_totalTabsDisplayed = 4;

				int refSepW = _separatorBounds.Width + 1;
				int startX = 0;

				// Splits the width into four tabs and three separators of separator width + 1;
				// e.g. width 240 and separator width 1 give (240 - 3*2)/4 = 58, slots at x 0, 60,
				// 120, 180.
				_tabSize = (Width - (_totalTabsDisplayed - 1) * refSepW) / _totalTabsDisplayed;
				_firstTabSize = _tabSize;

				for (int i = 0; i < _totalTabsDisplayed; i++) {
					_allPositions.Add(new Point(startX, 5));
					startX += _tabSize + refSepW;

					TabWidget tabWidget = new TabWidget(KeyTouchApplication.UserSettings.Pages[i], _tabSize);
					_allTabs.Add(i.ToString(), tabWidget);
				}	
			}
			else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
			         KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four){

				_totalTabsDisplayed = 4;

				// Landscape Four stacks the slots vertically at x 5, dividing the height the same
				// way.
				int refSepH = _separatorBounds.Height + 1;
				int startY = 0;

				_tabSize = (Height - (_totalTabsDisplayed - 1) * refSepH) / _totalTabsDisplayed;
				_firstTabSize = _tabSize;

				for (int i = 0; i < _totalTabsDisplayed; i++) {
					_allPositions.Add(new Point(5, startY));
					startY += _tabSize + refSepH;

					TabWidget tabWidget = new TabWidget(KeyTouchApplication.UserSettings.Pages[i], _tabSize);
					_allTabs.Add(i.ToString(), tabWidget);
				}
			}
			else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
			         KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight){

				// The leading slot is reserved when the devices list is absent or visible.
				bool showFirst = KeyTouchApplication.Desktop.DevicesListWidget == null ||
					KeyTouchApplication.Desktop.DevicesListWidget.Visible;

				InitializeEight(showFirst, false);
			}
			
			// Fixed tabs used in place of the first slot (Add, AboutReducted, Edit,
			// TrivialCommand, EmptyFirst) get _firstTabSize; the others get the regular _tabSize.
			TabWidget addDeviceTab = CreateEmptyTab(_firstTabSize);
			addDeviceTab.Icon = KeyTouchApplication.IconsDirectory + "btAddDevice.png";
			_allTabs.Add("Add", addDeviceTab);
			
			TabWidget aboutTab = CreateEmptyTab(_tabSize);
			aboutTab.Icon = KeyTouchApplication.IconsDirectory + "btInformations.png";
			_allTabs.Add("About", aboutTab);
			
			TabWidget aboutReductedTab = CreateEmptyTab(_firstTabSize);
			aboutReductedTab.Icon = KeyTouchApplication.IconsDirectory + "btInformations.png";
			_allTabs.Add("AboutReducted", aboutReductedTab);
			
			TabWidget eidtTab = CreateEmptyTab(_firstTabSize);
			eidtTab.Icon = KeyTouchApplication.IconsDirectory + "editName.png";
			_allTabs.Add("Edit", eidtTab);
			
			TabWidget settingTab = CreateEmptyTab(_tabSize);
			settingTab.Icon = KeyTouchApplication.IconsDirectory + "parameters.png";
			_allTabs.Add("Setting", settingTab);
			
			TabWidget advSettTab = CreateEmptyTab(_tabSize);
			advSettTab.Icon = KeyTouchApplication.IconsDirectory + "advancedparameters.png";
			_allTabs.Add("AdvancedSetting", advSettTab);
			
			TabWidget cloneTab = CreateEmptyTab(_tabSize);
			cloneTab.Icon = KeyTouchApplication.IconsDirectory + "clone.png";
			_allTabs.Add("Clone", cloneTab);

			_allTabs.Add("TrivialCommand", CreateTCTab(_firstTabSize));
			_allTabs.Add("Empty1", CreateEmptyTab(_tabSize));
			_allTabs.Add("Empty2", CreateEmptyTab(_tabSize));
			_allTabs.Add("Empty3", CreateEmptyTab(_tabSize));
			_allTabs.Add("Empty4", CreateEmptyTab(_tabSize));
			_allTabs.Add("Empty5", CreateEmptyTab(_tabSize));
			_allTabs.Add("EmptyFirst", CreateEmptyTab(_firstTabSize));
			
			foreach (TabWidget tabWidget in _allTabs.Values)
				Controls.Add(tabWidget);

			CanDraw = true;
		}

		/// <summary>
		/// Recomputes the Eight layout with five page slots, optionally behind a 50 px leading
		/// slot, and rebuilds the page tabs when the slot count changes or addTabWidget is set.
		/// </summary>
		private void InitializeEight(bool showFirst, bool addTabWidget)
		{
			_totalTabsDisplayed = 5;
			// The previous slot count, compared at the end to decide whether the page tabs need
			// rebuilding.
			int allPositions = _allPositions.Count;
			_allPositions.Clear();

			int refSepW = _separatorBounds.Width + 1;
			int startX = 0;

			_firstTabSize = 50;
			_tabSize = (Width - (_totalTabsDisplayed - 1) * refSepW) / _totalTabsDisplayed;

			bool first = false;

			// Because of the trailing "|| showFirst", this branch is taken whenever showFirst is
			// true; the five tabs then share the width left after the 50 px slot, e.g. width 480
			// and separator width 1 give (480 - 50 - 8)/5 = 84 instead of (480 - 8)/5 = 94.
			if (KeyTouchApplication.UserSettings.TrivialCommand &&
				KeyTouchApplication.UserSettings.TrivialCommandId != 0 &&
				KeyTouchApplication.ApplicationMode == ApplicationMode.KeyTouch &&
				showFirst != false || showFirst) {

				_tabSize = (Width - _firstTabSize - (_totalTabsDisplayed - 1) * refSepW) / _totalTabsDisplayed;

				first = true;
			} else if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration) {
				if (showFirst) {
					_tabSize = (Width - _firstTabSize - (_totalTabsDisplayed - 1) * refSepW)/ _totalTabsDisplayed;
					first = true;
				}
			}

			// The leading slot is followed directly by the first page slot with no separator gap,
			// e.g. x 0, 50, 136, 222, 308, 394 for a 84 px tab.
			if (first) {
				_allPositions.Add(new Point(startX, 5));
				startX += _firstTabSize;
			}

			for (int i = 0; i < _totalTabsDisplayed; i++) {
				_allPositions.Add(new Point(startX, 5));
				startX += _tabSize + refSepW;
			}

			// An index past the Pages list throws ArgumentOutOfRangeException, an
			// ArgumentException, so the catches end the rebuild quietly with the tabs built so
			// far.
			try {
				if (allPositions != _allPositions.Count || addTabWidget) {
					if (_allTabs.Count > 0) {
						for (int i = 0; i < _totalTabsDisplayed; i++) {
							_allTabs.Remove(i.ToString());
							KeyTouchApplication.LogWithTimeDebug("Removing key tab : " + i + "...");
						}
					}

					addTabWidget = true;

					// Page tabs are rebuilt from UserSettings.Pages so their content matches the
					// current settings, and skip the leading slot when it exists.
					for (int i = 0; i < _totalTabsDisplayed; i++) {
						//Adding key pages
						Point relLoc = Point.Empty;

						if (first) {
							relLoc = _allPositions[i+1];
						} else {
							relLoc = _allPositions[i];
						}
						TabWidget tabWidget = null;
						if (addTabWidget) {
							if (!_allTabs.ContainsKey(i.ToString())) {
								tabWidget = new TabWidget(KeyTouchApplication.UserSettings.Pages[i], _tabSize);
								tabWidget.RelativeLocation = relLoc;
								_allTabs.Add(i.ToString(), tabWidget);
							} else {
								_allTabs[i.ToString()] = new TabWidget(KeyTouchApplication.UserSettings.Pages[i], _tabSize);
								_allTabs[i.ToString()].RelativeLocation = relLoc;
							}
							KeyTouchApplication.LogWithTimeDebug("Adding key tab : " + i + "...");
						}
						// Controls is cleared and refilled from the whole table on each pass, so
						// it ends holding exactly the tabs in _allTabs.
						Controls.Clear();
						foreach (TabWidget tabWidget2 in _allTabs.Values) {
							Controls.Add(tabWidget2);
						}
					}
				}
			} catch (ArgumentException) {
			} catch (InvalidOperationException) {}
		}
		
		#region OnEvents
		/// <summary>
		/// Leaves a consumed, disposed, hidden or disabled footer, or a tap outside its bounds,
		/// without dispatching to any tab.
		/// </summary>
		protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
		{
			if (e.IsUsed) {
				return;
			}
			if (_isDisposed) {
				return;
			}
			if (!Visible) {
				return;
			}
			if (!Enabled) {				
				return;
			}
			
			if (!HitTest(e.X, e.Y))
				return;
			
			// A TabPressed handler that calls a Switch method clears _tabs during this foreach,
			// which throws InvalidOperationException; the catch ends the loop there.
			try	{
				foreach (TabWidget tabWidget in _tabs) {
					if (tabWidget != null)
						if (tabWidget.HitTest(e.X, e.Y)) {
							Tab_MouseDown(tabWidget, e);
							
							// Only a tap on a leading "trivial command" tab stops the scan; other
							// hits keep checking the remaining tabs.
							if (tabWidget.Page.PageTitle == _tabs[0].Page.PageTitle &&
							   	tabWidget.Page.PageTitle.ToLower() == "trivial command") {
								break;
							}
						}
				}
			} catch (InvalidOperationException) {}
		}

		#endregion
		
		/// <summary>
		/// Shows the page tabs, with the TrivialCommand tab when that setting is on and its id is
		/// non-zero.
		/// </summary>
		public void SwitchBackToNormalView()
		{
			CanDraw = false;
			
			_tabs.Clear();

			int total = _totalTabsDisplayed;

			TabWidget tabTrivialCommand = null;

			// ChangeTabPosition(true, ...) gives the Eight layout its leading slot for the trivial
			// command tab.
			if (KeyTouchApplication.UserSettings.TrivialCommand &&
			    KeyTouchApplication.UserSettings.TrivialCommandId != 0) {
				_allTabs.TryGetValue("TrivialCommand", out tabTrivialCommand);
				ChangeTabPosition(true, false);
			}

			int index = -1;

			if (tabTrivialCommand != null) {
				// Landscape Four puts the trivial command on the last slot (3) in place of page
				// tab 3; other layouts put it first and shift page tabs one slot right.
				if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
				    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four) {
					index = 3;
				} else {
					index = 0;
					// Four has only four slots, so one page tab is dropped to make room; Eight has
					// six slots for five pages plus the leading one.
					if (KeyTouchApplication.UserSettings.CurrentResolution  == ApplicationResolution.Four) {
						total--;
					}

					_tabs.Add(tabTrivialCommand);
				}

				tabTrivialCommand.RelativeLocation = _allPositions[index];
			}

			// On any exception the method returns with CanDraw still false and without calling
			// Refresh.
			try {
				for (int i = 0; i < total; i++) {
					TabWidget tabWidget = null;
					_allTabs.TryGetValue(i.ToString(), out tabWidget);

					// A missing page tab triggers a full rebuild of the table before the lookup is
					// retried.
					if (tabWidget == null) {
						InitializeWidgets();
						_allTabs.TryGetValue(i.ToString(), out tabWidget);
					}

					if (index == 0 && tabTrivialCommand != null) {
						tabWidget.RelativeLocation = _allPositions[i+1];
					} else {
						tabWidget.RelativeLocation = _allPositions[i];
					}

					if (tabWidget != null) {
						_tabs.Add(tabWidget);
					}
				}

				// In Landscape Four, page tab 3 was added on slot 3 and is now swapped out for the
				// trivial command tab.
				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four){
					if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && tabTrivialCommand != null) {
						_tabs.RemoveAt(index);
						_tabs.Insert(index, tabTrivialCommand);
					}
				} else if (tabTrivialCommand != null) {
					_tabs.Add(tabTrivialCommand);
				}

				CanDraw = true;
				Refresh();
			} catch (Exception) {}
		}
		
		/// <summary>
		/// Shows blank tabs, optionally behind EmptyFirst in the leading slot, and optionally
		/// places an About tab over one of them.
		/// </summary>
		public void SwitchToUserSetting(bool showInfo, bool addFirst)
		{
			CanDraw = false;
			
			_tabs.Clear();
			
			int total = _totalTabsDisplayed;
			string infoTabTitle = "About";

			KeyTouchApplication.LogWithTimeDebug("" + KeyTouchApplication.UserSettings.CurrentOrientation + "\n" + KeyTouchApplication.UserSettings.CurrentResolution);
			// With an enabled trivial command in Eight the leading slot is always used and the
			// narrow "AboutReducted" tab is chosen; Four always uses slot 0 for EmptyFirst and
			// fills the other three with Empty1..Empty3.
			if (KeyTouchApplication.UserSettings.TrivialCommand &&
			    KeyTouchApplication.UserSettings.TrivialCommandId != 0 &&
			    	KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight) {
				addFirst = true;
				infoTabTitle = "AboutReducted";
			} else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four) {
				total--;
				addFirst = true;
			}
			
			ChangeTabPosition(addFirst, false);

			if (addFirst) {
				TabWidget firstTab = null;
				_allTabs.TryGetValue("EmptyFirst", out firstTab);
				firstTab.RelativeLocation = _allPositions[0];
				_tabs.Add(firstTab);
			}

			try {
				for (int i = 0; i < total; i++) {
					TabWidget emptyTab = null;
					string tabKey = string.Format("Empty{0}", i+1);
					_allTabs.TryGetValue(tabKey, out emptyTab);
					
					if (addFirst) {
						emptyTab.RelativeLocation = _allPositions[i+1];
					} else {
						emptyTab.RelativeLocation = _allPositions[i];
					}

					// _tabSize starts at 0 and is set by the layout code; only a negative value
					// leaves the tab width unchanged.
					if (_tabSize > -1) {
						emptyTab.Width = _tabSize;
					}
					_tabs.Add(emptyTab);
				}
			} catch (Exception) {}

			// The info tab goes to slot 0, or slot 3 in Portrait Four, and replaces the blank tab
			// already in _tabs at that index.
			if (showInfo) {
				int index = 0;
				
				if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait &&
				   KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four) {
					index = 3;
				}
				
				TabWidget infoTab = null;
				if (_allTabs.TryGetValue(infoTabTitle, out infoTab)) {
					infoTab.RelativeLocation = _allPositions[index];
					
					if (_tabSize > -1) {
						// The narrow width matches the narrow AboutReducted tab picked when the
						// trivial command is enabled.
						infoTab.Width = KeyTouchApplication.UserSettings.TrivialCommand &&
							KeyTouchApplication.UserSettings.TrivialCommandId != 0 ? _firstTabSize : _tabSize;
					}
					
					_tabs.RemoveAt(index);
					_tabs.Insert(index, infoTab);
				}
			}
			
			CanDraw = true;
			Refresh();
		}
		
		/// <summary>
		/// Shows the configuration tabs for the selected device when expanded, otherwise the Add
		/// tab with the page tabs.
		/// </summary>
		public void SwitchToConfiguration(bool isExpand)
		{
			CanDraw = false;
			
			_tabs.Clear();

			int total = _totalTabsDisplayed;

			// In Eight this always reserves the leading slot, giving six slots.
			ChangeTabPosition(true, false);

			// Expanded Eight counts six slots: Edit, Setting, AdvancedSetting and Clone take four,
			// leaving 6 - 4 = 2 blanks on slots 4 and 5; Four fills its four slots with no blanks.
			if (isExpand) {
				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight) {
					total++;
				}

				TabWidget editTab = null;
				_allTabs.TryGetValue("Edit", out editTab);
				editTab.RelativeLocation = _allPositions[0];
				_tabs.Add(editTab);

				// A device whose descriptor label is "Type.Empty" gets only Edit and Clone, with
				// blanks after them.
				if (KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.Device.Descriptor.TypeLabel != "Type.Empty") {
					TabWidget settingTab = null;
					_allTabs.TryGetValue("Setting", out settingTab);
					settingTab.RelativeLocation = _allPositions[1];
					_tabs.Add(settingTab);

					TabWidget advSettingTab = null;
					_allTabs.TryGetValue("AdvancedSetting", out advSettingTab);
					advSettingTab.RelativeLocation = _allPositions[2];
					_tabs.Add(advSettingTab);
					
					TabWidget cloneTab = null;
					_allTabs.TryGetValue("Clone", out cloneTab);
					cloneTab.RelativeLocation = _allPositions[3];
					_tabs.Add(cloneTab);
					
					if (total > 4) {
						total -= 4;

						for (int i = 0; i < total; i++) {
							TabWidget emptyTab = null;
							string tabKey = string.Format("Empty{0}", i+1);
							_allTabs.TryGetValue(tabKey, out emptyTab);
							emptyTab.Width = _tabSize;
							emptyTab.RelativeLocation = _allPositions[i+4];
							_tabs.Add(emptyTab);
						}
					}
				} else {
					TabWidget cloneTab = null;
					_allTabs.TryGetValue("Clone", out cloneTab);
					cloneTab.RelativeLocation = _allPositions[1];
					// These titles persist on the shared Page objects and are what OnTabPressed
					// checks to drop taps and remap the Clone index.
					cloneTab.Page.PageTitle = "Clone/Type.Empty";
					_tabs.Add(cloneTab);
					
					if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight) {
						if (total > 4) {
							// Eight: 6 - 2 = 4 blanks on slots 2..5; Four below: 4 - 2 = 2 blanks
							// on slots 2 and 3.
							total -= 2;

							for (int i = 0; i < total; i++) {
								TabWidget emptyTab = null;
								string tabKey = string.Format("Empty{0}", i+1);
								_allTabs.TryGetValue(tabKey, out emptyTab);
								emptyTab.Width = _tabSize;
								emptyTab.RelativeLocation = _allPositions[i+2];
								emptyTab.Page.PageTitle = "Empty/Type.Empty";
								_tabs.Add(emptyTab);
							}
						}
						
					} else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four &&
					          total > 3) {
						total -= 2;
						
						for (int i = 0; i < total; i++) {
							TabWidget emptyTab = null;
							string tabKey = string.Format("Empty{0}", i+1);
							_allTabs.TryGetValue(tabKey, out emptyTab);
							emptyTab.Width = _tabSize;
							emptyTab.RelativeLocation = _allPositions[i+2];
							emptyTab.Page.PageTitle = "Empty/Type.Empty";
							_tabs.Add(emptyTab);
						}
					}
				}
			} else {
				TabWidget addDeviceTab = null;
				_allTabs.TryGetValue("Add", out addDeviceTab);
				
				int index = 0;

				// As in SwitchBackToNormalView, Landscape Four puts Add on the last slot; other
				// layouts put it first and shift page tabs right.
				if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
				    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four) {
					index = 3;
				} else {
					index = 0;
					if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four) {
						total--;
					}

					_tabs.Add(addDeviceTab);
				}

				// Waits one second and looks the Add tab up again; slot 0 is reassigned at the end
				// so any null added above is replaced.
				if (addDeviceTab == null) {
					System.Threading.Thread.Sleep(1000);
					_allTabs.TryGetValue("Add", out addDeviceTab);
				}

				addDeviceTab.RelativeLocation = _allPositions[index];

				for (int i = 0; i < total; i++) {
					TabWidget pageTab = null;
					_allTabs.TryGetValue(i.ToString(), out pageTab);

					if (index == 0) {
						pageTab.RelativeLocation = _allPositions[i+1];
					} else {
						pageTab.RelativeLocation = _allPositions[i];
					}

					_tabs.Add(pageTab);
				}
				
				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four &&
				    KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape) {
					_tabs.RemoveAt(index);
					_tabs.Insert(index, addDeviceTab);
				} else {
					_tabs[index] = addDeviceTab;
				}
			}

			CanDraw = true;
			Refresh();
		}
		
		/// <summary>
		/// In Landscape Eight recomputes slots and, when addFirst is set or the slot count changes,
		/// rebuilds page tabs; otherwise reloads each page tab from UserSettings.Pages with
		/// positions unchanged.
		/// </summary>
		public void ChangeTabPosition(bool showFirst, bool addFirst)
		{
			CanDraw = false;

			if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
			    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight) {
				InitializeEight(showFirst, addFirst);
			} else {
				for (int i = 0; i < _totalTabsDisplayed; i++) {
					TabWidget tabWidget = null;
					if (_allTabs.TryGetValue(i.ToString(), out tabWidget)) {
						tabWidget.Refresh(KeyTouchApplication.UserSettings.Pages[i]);
					}
				}
			}
			
			CanDraw = true;
			Refresh();
		}
		
		/// <summary>
		/// Lays page tabs on consecutive slots from 0 with no leading slot, each at the regular
		/// width.
		/// </summary>
		public void SwitchToMove()
		{
			_tabs.Clear();

			int total = _totalTabsDisplayed;
			
			ChangeTabPosition(false, false);

			for (int i = 0; i < total; i++) {
				TabWidget pageTab = null;
				_allTabs.TryGetValue(i.ToString(), out pageTab);
				pageTab.RelativeLocation = _allPositions[i];
				
				if (_tabSize > -1) {
					pageTab.Width = _tabSize;
				}
				_tabs.Add(pageTab);
			}

			Refresh();
		}
		
		public void SwitchToFullEmpty()
		{
			_tabs.Clear();

			int total = _totalTabsDisplayed;
			
			// Six slots mean the Eight layout currently has its leading slot; the test runs before
			// ChangeTabPosition so the same layout is kept.
			bool first = _allPositions.Count == 6;
			
			// Passing true as addFirst forces the page tabs to be rebuilt even when the slot count
			// is unchanged.
			ChangeTabPosition(first, true);

			if (first) {
				TabWidget tabWidget = null;
				_allTabs.TryGetValue("EmptyFirst", out tabWidget);
				_tabs.Add(tabWidget);

				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four) {
					total--;
				}
			}
			
			for (int i = 0; i < total; i++) {
				TabWidget emptyTab = null;
				string tabKey = string.Format("Empty{0}", i+1);
				_allTabs.TryGetValue(tabKey, out emptyTab);
				
				if (first) {
					emptyTab.RelativeLocation = _allPositions[i+1];
				} else {
					emptyTab.RelativeLocation = _allPositions[i];
				}

				if (_tabSize > -1) {
					emptyTab.Width = _tabSize;
				}
				_tabs.Add(emptyTab);
			}

			Refresh();
		}
		#region Drawing
		/// <summary>
		/// Draws nothing while CanDraw is false, which the Switch methods use while refilling
		/// _tabs.
		/// </summary>
		public override void Draw(Graphics gx)
		{			
			if (CanDraw) {
				
				_backgroundImage.Draw(gx, AbsoluteBounds);
				
				if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait &&
				    KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four) {
					for(int i = 0; i < _tabs.Count; i++)
					{
						if(i > 0)
						{
							Rectangle rectTabs = _tabs[i].AbsoluteBounds;
							// The separator sits just left of each tab after the first, at the
							// footer's top plus the separator offset.
							Rectangle rect = new Rectangle(rectTabs.X - (_separatorBounds.Width), AbsoluteBounds.Y + _separatorBounds.Y, _separatorBounds.Width, _separatorBounds.Height);
							_separatorImage.Draw(gx, rect);
						}

						_tabs[i].DrawInternal(gx);
					}
				} else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
				           KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four) {
					for(int i = 0; i < _tabs.Count; i++)
					{
						if(i > 0)
						{
							// In the vertical Landscape Four bar the separator sits just above
							// each tab after the first.
							_separatorImage.Draw(gx, new Rectangle(AbsoluteBounds.X + _separatorBounds.X, _tabs[i].AbsoluteBounds.Y - _separatorBounds.Height, _separatorBounds.Width, _separatorBounds.Height));
						}

						_tabs[i].DrawInternal(gx);
					}
				} else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
				           KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight) {

					// Without a trivial command in KeyTouch mode, a layout still showing the 50 px
					// leading slot is redrawn as five page tabs from x 0; the checks compare
					// absolute X values with 0 and 50, so they match only when the footer's
					// absolute X is 0.
					if (_allPositions != null && _allPositions.Count > 1 &&
						_tabs != null && _tabs.Count > 1 &&
						KeyTouchApplication.UserSettings.TrivialCommand == false &&
						KeyTouchApplication.ApplicationMode == ApplicationMode.KeyTouch) {
						Point pos = _allPositions[0];

						if (pos.X == 0) {
							if (_allPositions[1].X == 50) {
								Rectangle firstTabBounds = _tabs[0].AbsoluteBounds;

								if (firstTabBounds.X == 0) {
									Rectangle secondTabBounds = _tabs[1].AbsoluteBounds;

									if (secondTabBounds.X == 50) {
										InitializeEight(false, false);
										CanDraw = false;
										
										_tabs.Clear();
										
										for (int i = 0; i < _totalTabsDisplayed; i++) {
											TabWidget tabWidget = null;
											_allTabs.TryGetValue(i.ToString(), out tabWidget);
											tabWidget.RelativeLocation = _allPositions[i];
											_tabs.Add(tabWidget);
										}
										
										CanDraw = true;
									}
								}
							}
						}
					}

					for(int i = 0; i < _tabs.Count; i++) {
						if(i > 0) {
							Rectangle tabBounds = _tabs[i].AbsoluteBounds;

							Rectangle rect = new Rectangle(tabBounds.X - _separatorBounds.Width, AbsoluteBounds.Y + _separatorBounds.Y , _separatorBounds.Width, _separatorBounds.Height);
							_separatorImage.Draw(gx, rect);
						}

						_tabs[i].DrawInternal(gx);
					}
				}
			}
		}
		#endregion
		/// <summary>
		/// Drops all TabPressed subscribers and empties the three collections before the base
		/// disposal.
		/// </summary>
		public override void Dispose()
		{
			TabPressed = null;
			
			_tabs.Clear();
			
			_allPositions.Clear();
			
			
			_allTabs.Clear();
			
			base.Dispose();
		}
		#endregion
	}
}

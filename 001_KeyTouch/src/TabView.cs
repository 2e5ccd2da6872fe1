/*
 * Edits the long and short titles of one Page in place while this view is shown, and decides on
 * hide whether to keep or roll back those edits. The constructor and every show snapshot the
 * page's current titles. The two edit buttons open the shared on-screen keyboard, whose callbacks
 * write straight into the Page and refresh the labels. The OK button sets a validation flag before
 * pressing the header's back action. When the view is then hidden, the Visible setter either
 * restores the snapshot or marks the configuration for a binary rebuild, and always hands the
 * footer back to tab configuration and move mode.
 */
using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// Widget to display all what needed to change a "tab"
	/// </summary>

	sealed class TabView : Widget
	{
		#region Constructor

		/// <summary>
		/// Default constructor
		/// </summary>

		public TabView(Page p)
		{
			// Fills the desktop's middle area from this widget's own origin; the OK button's
			// placement later is computed from this Width and Height.
			AbsoluteBounds = new Rectangle(0, 0, KeyTouchApplication.Desktop.MiddleBounds.Width, KeyTouchApplication.Desktop.MiddleBounds.Height);

			_page = p;

			// The snapshot is taken here as well as on every show, so the originals are defined
			// even if the view is hidden before it is first shown.
			_originalShort = _page.PageTitleShort;
			_originalLong = _page.PageTitle;
			Text = _page.PageTitle;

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
			// Only these six children are painted, labels first and buttons on top; a child added
			// to Controls without a line here would not be drawn.
			_pageLabel.DrawInternal(gx);
			_shortTextLabel.DrawInternal(gx);
			_longTextLabel.DrawInternal(gx);

			_changeLongBtn.DrawInternal(gx);
			_changeShortBtn.DrawInternal(gx);
			_okButton.DrawInternal(gx);
		}

		#endregion

		#region New methods

		/// <summary>
		/// Create the widget and its content
		/// </summary>

		public override void InitializeWidgets()
		{
			Font smallTextFont = StyleSheet.Fonts.Arial10R;

			_shortTextLabel = new LabelWidget
			{
				RelativeLocation = new Point(10, 140),
				Text = KeyTouchApplication.Translation.GetText("UserSettings.Tabs.ShortText") + " : " + _page.PageTitleShort,
				Font = smallTextFont
			};
			Controls.Add(_shortTextLabel);

			_longTextLabel = new LabelWidget
			{
				RelativeLocation = new Point(10, 80),
				Text = KeyTouchApplication.Translation.GetText("UserSettings.Tabs.Text") + " : " + _page.PageTitle,
				Font = smallTextFont
			};
			Controls.Add(_longTextLabel);

			_pageLabel = new LabelWidget
			{
				RelativeLocation = new Point(15, 15),
				Text = KeyTouchApplication.Translation.GetText("UserSettings.Tabs.Page") + " " + _page.PageId,
				Font = StyleSheet.Fonts.Arial13B
			};
			Controls.Add(_pageLabel);



			// These constructor coordinates, (250, 70) here and (250, 130) for the short button,
			// remain the final placement in the landscape Eight layout, which only repositions the
			// OK button.
			_changeLongBtn = new ButtonWidget(
				ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
				250,
				70,
				ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_write.png")
			);

			_changeLongBtn.MouseDown += ChangeLongBtn_MouseDown;
			Controls.Add(_changeLongBtn);

			_changeShortBtn = new ButtonWidget(
				ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
				250,
				130,
				ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_write.png")
			);

			Controls.Add(_changeShortBtn);
			_changeShortBtn.MouseDown += ChangeShortBtn_MouseDown;

			_okButton = new ButtonWidget(
				ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
				0, 0,
				ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_ok.png"));

			Controls.Add(_okButton);
			_okButton.MouseDown += OkButton_MouseDown;

			// Portrait shifts both edit buttons 50 pixels left, to x = 200; landscape Four keeps x
			// = 250 but sets the positions explicitly.
			if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
			{
				_changeLongBtn.RelativeLocation = new Point(200, 70);
				_changeShortBtn.RelativeLocation = new Point(200, 130);
				// The OK button is right-aligned with a 10-pixel margin; vertically its top is
				// Height minus its height plus 67 in portrait, versus minus 11 and minus 10 in the
				// landscape layouts.
				_okButton.RelativeLocation = new Point(Width - _okButton.Width - 10, Height - _okButton.Height + 67);
			}
			else
			{
				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
				{
					_changeLongBtn.RelativeLocation = new Point(250, 70);
					_changeShortBtn.RelativeLocation = new Point(250, 130);
					_okButton.RelativeLocation = new Point(Width - _okButton.Width - 10, Height - _okButton.Height - 11);
				}
				else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
				{
					_okButton.RelativeLocation = new Point(Width - _okButton.Width - 10, Height - _okButton.Height - 10);
				}
			}
		}

		/// <summary>
		/// Called when the user validate its choice
		/// </summary>

		void OkButton_MouseDown(object sender, CustomMouseEventArgs e)
		{
			// Must be set before PressBack, because the hide branch of Visible reads this flag to
			// tell an OK apart from a plain back press.
			_validateChanges = true;
			KeyTouchApplication.Desktop.Header.PressBack();
		}

		/// <summary>
		/// Called when the user changes the short text
		/// </summary>

		void ChangeShortBtn_MouseDown(object sender, CustomMouseEventArgs e)
		{
			// Open the keyboard
			KeyTouchApplication.Desktop.Keyboard.Show
			(
				new Action
				(
					// Called when the user validates the keyboard content
					delegate
					{
						// The edit goes into the Page immediately; it is only undone when the view
						// hides without OK.
						_page.PageTitleShort = KeyTouchApplication.Desktop.Keyboard.Text;
						_shortTextLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Tabs.ShortText") + " : " + _page.PageTitleShort;
					}
				),
				_page.PageTitleShort,
				KeyTouchApplication.MaxLengthPageShortName
			);
		}

		/// <summary>
		/// Called when the user changes the long text
		/// </summary>

		void ChangeLongBtn_MouseDown(object sender, CustomMouseEventArgs e)
		{
			// Open the keyboard
			KeyTouchApplication.Desktop.Keyboard.Show
			(
				new Action
				(
					// Called when the user validates the keyboard content
					delegate
					{
						_page.PageTitle = KeyTouchApplication.Desktop.Keyboard.Text;
						_longTextLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Tabs.Text") + " : " + _page.PageTitle;
						// Unlike the short title, the long title is also pushed to the header so
						// it shows there at once; the keyboard for it gets a fixed 20-character
						// limit plus the header's title width and font.
						KeyTouchApplication.Desktop.Header.TitleText = _page.PageTitle;
					}
				),
				_page.PageTitle,
				20,
				KeyTouchApplication.Desktop.Header.TitleWidth,
				KeyTouchApplication.Desktop.Header.TitleFont
			);
		}

		#endregion
		#endregion

		#region Properties

		/// <summary>
		/// Used to show/hide this widget
		/// </summary>

		public override bool Visible
		{
			get
			{
				return base.Visible;
			}

			set
			{
				// Base visibility is applied first, then the page state is synchronised.
				base.Visible = value;

				// If we become visible, remember the current titles
				if (value == true)
				{
					// Each show starts unvalidated, so an earlier OK does not carry over to the
					// next edit session.
					_validateChanges = false;

					// Re-snapshotting on every show matters because the Page property can replace
					// the page between sessions.
					_originalShort = _page.PageTitleShort;
					_originalLong = _page.PageTitle;

					Text = _page.PageTitle;

					_shortTextLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Tabs.ShortText") + " : " + _page.PageTitleShort;
					_longTextLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Tabs.Text") + " : " + _page.PageTitle;
					_pageLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Tabs.Page") + " " + _page.PageId;
				}

				// If we are invisible, restore the titles unless the changes were validated
				else
				{
					// Done on every hide, whether or not the changes were validated.
					KeyTouchApplication.Desktop.Footer.TabMode = FooterWidget.TabConfigurationMode.CAN_CONFIGURE;

					if (!_validateChanges)
					{
						// Undoes the keyboard edits of this session; a title typed during the
						// session reverts to the value it had when the view was shown.
						_page.PageTitleShort = _originalShort;
						_page.PageTitle = _originalLong;
					}
					else
					{
						// Only validated edits raise this desktop-wide flag.
						KeyTouchApplication.Desktop.ConfigChangedRebuildBinary = true;
					}

					KeyTouchApplication.Desktop.Footer.SwitchToMove();
				}
			}
		}

		/// <summary>
		/// A replaced page reaches the labels and snapshots only at the next show, when the Visible
		/// setter rereads it.
		/// </summary>
		public Page Page
		{
			get
			{
				return _page;
			}

			set
			{
				_page = value;
			}
		}

		/// <summary>
		/// Overwriting this between show and hide changes the value a cancel restores.
		/// </summary>
		public string OriginalShort
		{
			get
			{
				return _originalShort;
			}

			set
			{
				_originalShort = value;
			}
		}

		public string OriginalLong
		{
			get
			{
				return _originalLong;
			}

			set
			{
				_originalLong = value;
			}
		}

		#endregion

		#region Fields
		Page _page;
		LabelWidget _shortTextLabel;
		LabelWidget _longTextLabel;
		LabelWidget _pageLabel;
		ButtonWidget _changeShortBtn;
		ButtonWidget _changeLongBtn;

		/// <summary>
		/// Titles as they were at the last show or at construction; the cancel path writes them
		/// back into the page.
		/// </summary>
		string _originalShort;
		string _originalLong;
		ButtonWidget _okButton;
		/// <summary>
		/// True only between an OK press and the next show.
		/// </summary>
		bool _validateChanges;
		#endregion

	}
}

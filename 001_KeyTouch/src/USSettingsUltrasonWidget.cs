/*
 * Lets the user switch an ultrasonic feature on or off and pick its zone border level, writing the
 * choice to UserSettings only when the view is hidden after OK. Showing the view loads
 * BSP_OnZoneBorderline and BSP_ScreenSaverZoneBorderline into two staged level fields. The
 * activate, deactivate and plus/minus handlers change those fields and call RefreshTexts, which
 * derives the on/off state from the zone level and updates the labels and button visibility. A
 * dictionary maps levels 0 to 4 to display texts and is rebuilt whenever the application language
 * changes. The OK handler sets an apply flag and selects the parent container's first view.
 */
using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
	public class USSettingsUltrasonWidget : Widget
	{
		#region Fields
		private ButtonWidget _ultrasonActivateButton;
		private ButtonWidget _ultrasonDesactivateButton;
		private ButtonWidget _zoneBorderLinePlusButton;
		private ButtonWidget _zoneBorderLineMinusButton;
		private ButtonWidget _screenSaverZoneBorderLinePlusButton;
		private ButtonWidget _screenSaverZoneBorderLineMinusButton;
		private ButtonWidget _okButton;

		private LabelWidget _ultrasonLabel;
		private LabelWidget _zoneBorderLineLabelTitle;
		private LabelWidget _screenSaverZoneBorderLineLabelTitle;
		private LabelWidget _zoneBorderLineLabel;
		private LabelWidget _screenSaverZoneBorderLineLabel;
		private LabelWidget _ultrasonicvalue;
		private bool _ultrasonOn;

		private bool _applyChanges;
		private int _zoneBorderLevel;
		private int _screenSaverZoneBorderLevel;
		/// <summary>
		/// Keys 0 to 4: level 0 has a fixed text, and levels 1 to 4 have translated texts running
		/// from closest to far. RefreshTexts looks the levels up here.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, string> _zoneBorderLevels;
		#endregion

		#region Constructor

		/// <summary>
		/// Default constructor
		/// </summary>
		public USSettingsUltrasonWidget()
		{
			AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;

			#region Translation
			_zoneBorderLevels = new System.Collections.Generic.Dictionary<int, string>();
			// The handler clears and refills this same dictionary, so labels pick up the new
			// language at the next RefreshTexts.
			KeyTouchApplication.Translation.LanguageChanged += Translation_LanguageChanged;
			_zoneBorderLevels.Add(0, "Erreur");
			_zoneBorderLevels.Add(1, KeyTouchApplication.Translation.GetText("UserSettings.UltrasonBorderLevel.Closest"));
			_zoneBorderLevels.Add(2, KeyTouchApplication.Translation.GetText("UserSettings.UltrasonBorderLevel.Closer"));
			_zoneBorderLevels.Add(3, KeyTouchApplication.Translation.GetText("UserSettings.UltrasonBorderLevel.Close"));
			_zoneBorderLevels.Add(4, KeyTouchApplication.Translation.GetText("UserSettings.UltrasonBorderLevel.Far"));
			#endregion

			// Runs after the dictionary is filled, because InitializeWidgets ends with
			// RefreshTexts, which reads it.
			InitializeWidgets();
		}

		private void Translation_LanguageChanged(object sender, EventArgs e)
		{
			// Clearing first is required, since Dictionary.Add throws on a key that already
			// exists.
			this._zoneBorderLevels.Clear();
			this._zoneBorderLevels.Add(0, "Erreur");
			this._zoneBorderLevels.Add(1, KeyTouchApplication.Translation.GetText("UserSettings.UltrasonBorderLevel.Closest"));
			this._zoneBorderLevels.Add(2, KeyTouchApplication.Translation.GetText("UserSettings.UltrasonBorderLevel.Closer"));
			this._zoneBorderLevels.Add(3, KeyTouchApplication.Translation.GetText("UserSettings.UltrasonBorderLevel.Close"));
			this._zoneBorderLevels.Add(4, KeyTouchApplication.Translation.GetText("UserSettings.UltrasonBorderLevel.Far"));
		}
		#endregion

		#region Methods
		public override void InitializeWidgets()
		{
			AlphaImage buttonImage = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png");
			AlphaImage minusImage = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim-.png");
			AlphaImage plusImage = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim+.png");
			AlphaImage okImage = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_OK.png");
			AlphaImage okOnImage = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png");
			AlphaImage okOffImage = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png");

			// The two on/off buttons share one handler that tells them apart by sender; the plus
			// and minus buttons do the same.
			_ultrasonActivateButton = new ButtonWidget(buttonImage, 0, 0, okOnImage);
			Controls.Add(_ultrasonActivateButton);
			_ultrasonActivateButton.MouseDown += _ultrasonButton_MouseDown;

			_ultrasonDesactivateButton = new ButtonWidget(buttonImage, 0, 0, okOffImage);
			Controls.Add(_ultrasonDesactivateButton);
			_ultrasonDesactivateButton.MouseDown += _ultrasonButton_MouseDown;

			_zoneBorderLineMinusButton = new ButtonWidget(buttonImage, 0, 0, minusImage);
			Controls.Add(_zoneBorderLineMinusButton);
			_zoneBorderLineMinusButton.MouseDown += _zoneBorderlineButton_MouseDown;

			_zoneBorderLinePlusButton = new ButtonWidget(buttonImage, 0, 0, plusImage);
			Controls.Add(_zoneBorderLinePlusButton);
			_zoneBorderLinePlusButton.MouseDown += _zoneBorderlineButton_MouseDown;

			// The (300, 280) position is replaced by each of the layout branches below.
			_okButton = new ButtonWidget(buttonImage, 300, 280, okImage);
			Controls.Add(_okButton);
			_okButton.MouseDown += _okButton_MouseDown;

			// Contracted width of the zone level label; each orientation or resolution branch
			// below picks its own value together with the label position.
			int contractWidht = 150;
			#region Texts
			_ultrasonLabel = new LabelWidget
			{
				Font = StyleSheet.Fonts.Arial13B
			};
			Controls.Add(_ultrasonLabel);

			Point point = Point.Empty;
			if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
			{
				point = new Point(66, 170);
				contractWidht = 156;
			}
			else
			{
				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
				{
					point = new Point(232, 80);
					contractWidht = 137;
				}
				else
				{
					point = new Point(537, 90);
					contractWidht = 214;
				}
			}

			// The level label is placed by the constructor coordinates chosen above, not through
			// RelativeLocation like the other controls.
			_zoneBorderLineLabel = new LabelWidget(point.X, point.Y, LabelAlign.center)
			{
				Font = StyleSheet.Fonts.Arial13B,
				Name = "_zoneBorderLineLabel",
			};
			_zoneBorderLineLabel.ExpandableDescriptor.GraphContractWidth = contractWidht;
			Controls.Add(_zoneBorderLineLabel);

			_zoneBorderLineLabelTitle = new LabelWidget
			{
				Font = StyleSheet.Fonts.Arial13B,
				Name = "_zoneBorderLineLabelTitle",
			};
			Controls.Add(_zoneBorderLineLabelTitle);

			_ultrasonicvalue = new LabelWidget
			{
				Font = StyleSheet.Fonts.Arial13B,
				Name = "_ultrasonicvalue",
			};
			Controls.Add(_ultrasonicvalue);
			#endregion

			_ultrasonicvalue.RelativeLocation = new Point(0, 0);
			#region Portrait mode layout
			// Three layouts: portrait, landscape at resolution Four, and every other landscape
			// resolution in the last branch.
			if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
			{
				_ultrasonLabel.RelativeLocation = new Point(16, 27);
				_ultrasonLabel.Height = 50;
				_ultrasonLabel.Width = this.Width - 30;
				_ultrasonLabel.LabelLayout = LabelLayout.Wrap;

				_ultrasonActivateButton.RelativeLocation = new Point(30, 80);
				_ultrasonDesactivateButton.RelativeLocation = new Point(90, 80);

				_zoneBorderLineLabelTitle.RelativeLocation = new Point(16, 130);

				_zoneBorderLineMinusButton.RelativeLocation = new Point(30, 160);
				_zoneBorderLinePlusButton.RelativeLocation = new Point(this.Width - 50, 160);

				// OK is right-aligned with a 10-pixel margin, 15 pixels above the bottom in
				// portrait, and 11 and 10 pixels in the landscape branches.
				_okButton.RelativeLocation = new Point(this.Width - _okButton.Width - 10, this.Height - _okButton.Height - 15);

			}
			else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
			{
				_ultrasonLabel.RelativeLocation = new Point(16, 27);

				_ultrasonActivateButton.RelativeLocation = new Point(this.Width - 110, 16);
				_ultrasonDesactivateButton.RelativeLocation = new Point(this.Width - 50, 16);

				_zoneBorderLineLabelTitle.RelativeLocation = new Point(16, 80);

				_zoneBorderLineMinusButton.RelativeLocation = new Point(this.Width - 225, 70);
				_zoneBorderLinePlusButton.RelativeLocation = new Point(this.Width - 50, 70);

				_okButton.RelativeLocation = new Point(this.Width - _okButton.Width - 10, this.Height - _okButton.Height - 11);

			}
			else
			{
				_ultrasonLabel.RelativeLocation = new Point(16, 27);

				_ultrasonActivateButton.RelativeLocation = new Point(this.Width - 110, 16);
				_ultrasonDesactivateButton.RelativeLocation = new Point(this.Width - 50, 16);

				_zoneBorderLineLabelTitle.RelativeLocation = new Point(16, 90);

				_zoneBorderLineMinusButton.RelativeLocation = new Point(this.Width - 300, 80);
				_zoneBorderLinePlusButton.RelativeLocation = new Point(this.Width - 50, 80);

				_okButton.RelativeLocation = new Point(this.Width - _okButton.Width - 10, this.Height - _okButton.Height - 10);
			}

			#endregion
			// Both level fields are still 0 here, so the first rendering shows the feature as
			// deactivated until InitializeParameters loads the settings.
			RefreshTexts();
		}

		/// <summary>
		/// Used when the widget becomes visible to load the current settings.
		/// </summary>
		protected void InitializeParameters()
		{
			#region Translation
			// The title text is set on each show rather than once in InitializeWidgets.
			_zoneBorderLineLabelTitle.Text = KeyTouchApplication.Translation.GetText("UserSettings.Ultrason.OnZoneBorderLine");
			#endregion
			// Loaded on every show, which discards any unsaved adjustments from a previous visit.
			_zoneBorderLevel = KeyTouchApplication.UserSettings.BSP_OnZoneBorderline;
			_screenSaverZoneBorderLevel = KeyTouchApplication.UserSettings.BSP_ScreenSaverZoneBorderline;
			RefreshTexts();
		}

		private void _okButton_MouseDown(object sender, CustomMouseEventArgs e)
		{
			// The Visible setter reads this flag when the view hides. The next line casts Parent
			// to ViewContainerWidget and selects its first view.
			_applyChanges = true;
			((ViewContainerWidget)Parent).SelectedWidgetIndex = 0;
		}

		private void _ultrasonButton_MouseDown(object sender, CustomMouseEventArgs e)
		{
			bool ultrasonOn = false;
			// Activation acts only when the screen-saver level is 0 or below, setting it to 4 and
			// the zone level to 1. With a positive screen-saver level, the handler returns without
			// refreshing.
			if (sender == _ultrasonActivateButton)
			{
				ultrasonOn = true;
				if (_screenSaverZoneBorderLevel <= 0)
				{
					_screenSaverZoneBorderLevel = 4;
					_zoneBorderLevel = 1;
				}
				else
				{
					return;
				}
			}
			else
			{
				// Deactivation zeroes both levels, which RefreshTexts then reads as off.
				_screenSaverZoneBorderLevel = 0;
				_zoneBorderLevel = 0;
			}
			// RefreshTexts recomputes _ultrasonOn from _zoneBorderLevel, so the on/off state
			// follows the zone level.
			_ultrasonOn = ultrasonOn;
			RefreshTexts();
		}

		private void _zoneBorderlineButton_MouseDown(object sender, CustomMouseEventArgs e)
		{
			bool plus = false;
			if (sender == _zoneBorderLinePlusButton)
			{
				plus = true;
			}
			if (plus)
			{
				// Plus and minus clamp the zone level to 1..4. At 4 plus does nothing and at 1
				// minus does nothing, so these buttons never turn the feature off.
				if (_zoneBorderLevel < 4)
				{
					_zoneBorderLevel++;
				}
			}
			else
			{
				if (_zoneBorderLevel > 1)
				{
					_zoneBorderLevel--;
				}
			}
			RefreshTexts();
		}

		private void RefreshTexts()
		{
			string zoneBorderText = "";
			string screenSaverZoneBorderText = "";
			// The feature counts as on whenever the zone level is positive. After activation the
			// level is 1, which gives the "Activated" text and shows the plus/minus controls.
			_ultrasonOn = _zoneBorderLevel > 0;
			string key = _ultrasonOn ? "UserSettings.Activated" : "UserSettings.Unactivated";
			_ultrasonLabel.Text = string.Format("{0} : {1}", KeyTouchApplication.Translation.GetText("UserSettings.Ultrason.Label"), KeyTouchApplication.Translation.GetText(key));
			// On a missing key, TryGetValue leaves the text null and string.Format renders it
			// empty; level 7 would show "7 :  ".
			_zoneBorderLevels.TryGetValue(_zoneBorderLevel, out zoneBorderText);
			_zoneBorderLevels.TryGetValue(_screenSaverZoneBorderLevel, out screenSaverZoneBorderText);
			_zoneBorderLineLabel.Text = string.Format("{0} : {1} ", _zoneBorderLevel, zoneBorderText);
			// Hiding these three controls when off pairs with Draw, which also skips the zone
			// controls unless _ultrasonOn is set.
			_zoneBorderLineMinusButton.Visible = _ultrasonOn;
			_zoneBorderLineLabel.Visible = _ultrasonOn;
			_zoneBorderLinePlusButton.Visible = _ultrasonOn;
			_zoneBorderLineLabel.RefreshText();
			Refresh();
		}

		private void _screenSaverZoneBorderlineButton_MouseDown(object sender, CustomMouseEventArgs e)
		{
			bool plus = false;
			if (sender == _screenSaverZoneBorderLinePlusButton)
			{
				plus = true;
			}
			if (plus)
			{
				if (_screenSaverZoneBorderLevel < 4)
				{
					_screenSaverZoneBorderLevel++;
				}
			}
			else
			{
				// Lowering the screen-saver level pulls the zone level down with it, so the zone
				// level stays no higher. Screen-saver 3 with zone 3 gives 2 and 2 after minus;
				// raising leaves the zone level untouched.
				if (_screenSaverZoneBorderLevel > 1)
				{
					_screenSaverZoneBorderLevel--;
					if (_screenSaverZoneBorderLevel < _zoneBorderLevel)
					{
						_zoneBorderLevel = _screenSaverZoneBorderLevel;
					}
				}
			}
			RefreshTexts();
		}
		#endregion
		#region Overriden methods
		//
		// Summary:
		//     Called by the OS when the app has to be redrawn
		//
		// Parameters:
		//   gx:
		//     Context to be used for drawing
		public override void Draw(Graphics gx)
		{
			if (CanDraw)
			{
				_ultrasonLabel.DrawInternal(gx);
				_ultrasonActivateButton.DrawInternal(gx);
				_ultrasonDesactivateButton.DrawInternal(gx);
				_okButton.DrawInternal(gx);
				// The zone title, level label and plus/minus buttons are painted only while the
				// feature is on.
				if (_ultrasonOn)
				{
					_zoneBorderLineLabelTitle.DrawInternal(gx);
					_zoneBorderLineLabel.DrawInternal(gx);
					_zoneBorderLineMinusButton.DrawInternal(gx);
					_zoneBorderLinePlusButton.DrawInternal(gx);
				}
			}
		}
		#endregion

		#region Properties
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
				// Showing reloads from settings; hiding saves only after OK.
				if (value)
				{
					InitializeParameters();
				}
				else
				{
					if (_applyChanges)
					{
						// Cleared so a later hide without OK does not save again.
						_applyChanges = false;

						// Both staged levels are written together, including the zeros set by
						// deactivation.
						KeyTouchApplication.UserSettings.BSP_OnZoneBorderline = _zoneBorderLevel;
						KeyTouchApplication.UserSettings.BSP_ScreenSaverZoneBorderline = _screenSaverZoneBorderLevel;
					}
				}
			}
		}
		#endregion
	}
}

/*
 * Implements a settings panel for editing a date, a time, the 12/24-hour clock choice and the
 * day/month order with plus and minus buttons. The private constructor builds every child widget
 * and places it for one of three screen layouts, chosen from the current orientation and
 * resolution. Each time the panel is made visible, the Visible setter reloads the stored date and
 * formats from the user settings and re-places the day and month columns. Button handlers change
 * only the working copies (_selectedDate, _timeFormat, _dateFormat) and then call RefreshDate to
 * rewrite the label texts. The OK button sets _applyChanges, and those working copies reach the
 * user settings only when Visible is next set to false while that flag is set. Draw paints gray
 * framed boxes behind the value fields and then draws each child widget in a fixed order.
 */
using System;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// A panel of paired plus/minus buttons and two-digit labels for day, month, year, hour and
	/// minute, plus toggles for the clock format and the date order and an OK button.
	/// </summary>
	public class USSettingsDateTimeSelectorWidget:Widget
	{
		#region Attributs
		/// <summary>
		/// The working date and time that the buttons edit. It is copied to the user settings only
		/// in the hide branch of Visible, and only after OK has been pressed.
		/// </summary>
		protected DateTime _selectedDate;
		/// <summary>
		/// Each value has an increment and a decrement button built from the same square skin;
		/// their handlers are attached in ApplyMouseAction.
		/// </summary>
		protected ButtonWidget _incDay;
		protected ButtonWidget _decDay;
		protected ButtonWidget _incMonth;
		protected ButtonWidget _decMonth;
		protected ButtonWidget _incYear;
		protected ButtonWidget _decYear;
		protected ButtonWidget _incHour;
		protected ButtonWidget _decHour;
		protected ButtonWidget _incMinute;
		protected ButtonWidget _decMinute;
		/// <summary>
		/// The _hourFormat button flips _timeFormat, the _dateBtn button flips _dateFormat, and the
		/// _validateBtn button arms the commit.
		/// </summary>
		protected ButtonWidget _hourFormat;
		protected ButtonWidget _validateBtn;
		protected ButtonWidget _dateBtn;
		/// <summary>
		/// The value labels hold the two-digit texts that RefreshDate writes; they are empty until
		/// RefreshDate first runs.
		/// </summary>
		protected LabelWidget _hourLabel;
		protected LabelWidget _minuteLabel;
		protected LabelWidget _dayLabel;
		protected LabelWidget _monthLabel;
		protected LabelWidget _yearLabel;
		protected LabelWidget _hourFormatLabel;
		/// <summary>
		/// Fixed separator glyphs ("/" twice and ":") that sit between the value boxes.
		/// </summary>
		protected LabelWidget _slashWidget1;
		protected LabelWidget _slashWidget2;
		protected LabelWidget _hWidget;
		/// <summary>
		/// AM/PM markers placed at the same point. At most one of them is visible, and only while
		/// _timeFormat is H12.
		/// </summary>
		protected LabelWidget _amWidget;
		protected LabelWidget _pmWidget;
		/// <summary>
		/// Column titles in HEADER_COLOR, shown above the value boxes and set through translation
		/// keys.
		/// </summary>
		protected LabelWidget _dayLabelHeader;
		protected LabelWidget _monthLabelHeader;
		protected LabelWidget _yearLabelHeader;
		protected LabelWidget _hourLabelHeader;
		protected LabelWidget _minuteLabelHeader;

		/// <summary>
		/// The x positions of the two date columns that day and month share. French order puts day
		/// at FIRST_COL and month at SECOND_COL, and English order swaps them. For example, in
		/// 4-inch landscape the French day buttons sit at x 32 and the month buttons at 88, while
		/// English gives day 88 and month 32.
		/// </summary>
		protected int FIRST_COL;
		protected int SECOND_COL;

		/// <summary>
		/// Working copies of the clock and date formats. The toggles change them freely, and they
		/// are written back together with _selectedDate only on a confirmed hide.
		/// </summary>
		protected TimeFormat _timeFormat;
		protected DateFormat _dateFormat;

		/// <summary>
		/// Set by the OK button and cleared once the values have been written back, so a hide
		/// without OK commits nothing.
		/// </summary>
		protected bool _applyChanges;

		protected readonly Color HEADER_COLOR = Color.Gray;

		#endregion
		
		#region Champs
		
		#endregion
		
		#region Accesseurs

		/// <summary>
		/// Showing the panel starts a fresh edit from the stored settings, and hiding it commits
		/// the edit when OK armed it.
		/// </summary>
		public override bool Visible{
			get {
				return base.Visible;
			}
			set {
				base.Visible = value;
				if (value)
				{
					// Reloading on every show throws away any unconfirmed edits left from an
					// earlier showing, including those set by the constructors' date argument.
					_selectedDate = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime;
					_timeFormat = KeyTouchApplication.UserSettings.TimeFormat;
					_dateFormat = KeyTouchApplication.UserSettings.DateFormat;
					
					// The header translation keys are set again on each show, so the titles are
					// looked up anew.
					_dayLabelHeader.TranslationKey = "UserSettings.Time.Day";
					_monthLabelHeader.TranslationKey = "UserSettings.Time.Month";
					_yearLabelHeader.TranslationKey = "UserSettings.Time.Year";

					// Only the day and month controls are moved here, because the date order may
					// have changed since the constructor ran. The year, time and button positions
					// stay where the constructor put them. If none of the three
					// orientation/resolution pairs matches, the positions and the FIRST_COL and
					// SECOND_COL values stay unchanged.
					if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
					{
						FIRST_COL = 32;
						SECOND_COL = 88;
						
						// French order puts day in the left column; the English branch below
						// mirrors the same four buttons, two labels and two headers into the
						// opposite columns.
						if (_dateFormat == DateFormat.French)
						{
							_incDay.RelativeLocation = new Point(FIRST_COL, 74);
							_decDay.RelativeLocation = new Point(FIRST_COL, 121);
							_incMonth.RelativeLocation = new Point(SECOND_COL, 74);
							_decMonth.RelativeLocation = new Point(SECOND_COL, 121);

							_dayLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);
							_monthLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);

							_dayLabelHeader.RelativeLocation = new Point(FIRST_COL + 5, 10);
							_monthLabelHeader.RelativeLocation = new Point(SECOND_COL, 10);
						}
						else if (_dateFormat == DateFormat.English)
						{
							_incDay.RelativeLocation = new Point(SECOND_COL, 74);
							_decDay.RelativeLocation = new Point(SECOND_COL, 121);
							_incMonth.RelativeLocation = new Point(FIRST_COL, 74);
							_decMonth.RelativeLocation = new Point(FIRST_COL, 121);

							_dayLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);
							_monthLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);

							_dayLabelHeader.RelativeLocation = new Point(SECOND_COL + 5, 10);
							_monthLabelHeader.RelativeLocation = new Point(FIRST_COL, 10);
						}
					}
					else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
					{
						FIRST_COL = 40;
						SECOND_COL = 96;
						
						if (_dateFormat == DateFormat.French)
						{
							_incDay.RelativeLocation = new Point(FIRST_COL , 74);
							_decDay.RelativeLocation = new Point(FIRST_COL, 121);
							_incMonth.RelativeLocation = new Point(SECOND_COL, 74);
							_decMonth.RelativeLocation = new Point(SECOND_COL, 121);

							_dayLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);
							_monthLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);

							_dayLabelHeader.RelativeLocation = new Point(FIRST_COL + 5, 10);
							_monthLabelHeader.RelativeLocation = new Point(SECOND_COL, 10);
						}
						else if (_dateFormat == DateFormat.English)
						{
							_incDay.RelativeLocation = new Point(SECOND_COL, 74);
							_decDay.RelativeLocation = new Point(SECOND_COL, 121);
							_incMonth.RelativeLocation = new Point(FIRST_COL, 74);
							_decMonth.RelativeLocation = new Point(FIRST_COL, 121);

							_dayLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);
							_monthLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);

							_dayLabelHeader.RelativeLocation = new Point(SECOND_COL + 5 , 10);
							_monthLabelHeader.RelativeLocation = new Point(FIRST_COL, 10);

						}
					}
					// 8pouces
					else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
					{
						FIRST_COL = 224;
						SECOND_COL = 280;
						
						if (_dateFormat == DateFormat.French)
						{
							_incDay.RelativeLocation = new Point(FIRST_COL, 147);
							_decDay.RelativeLocation = new Point(FIRST_COL, 194);
							_incMonth.RelativeLocation = new Point(SECOND_COL, 147);
							_decMonth.RelativeLocation = new Point(SECOND_COL, 194);

							_dayLabel.RelativeLocation = new Point(FIRST_COL + 5, 112);
							_monthLabel.RelativeLocation = new Point(SECOND_COL + 5, 112);

							_dayLabelHeader.RelativeLocation = new Point(FIRST_COL + 5, 83);
							_monthLabelHeader.RelativeLocation = new Point(SECOND_COL, 83);
						}
						else if (_dateFormat == DateFormat.English)
						{
							_incDay.RelativeLocation = new Point(SECOND_COL, 147);
							_decDay.RelativeLocation = new Point(SECOND_COL, 194);
							_incMonth.RelativeLocation = new Point(FIRST_COL, 147);
							_decMonth.RelativeLocation = new Point(FIRST_COL, 194);

							_dayLabel.RelativeLocation = new Point(SECOND_COL + 5, 112);
							_monthLabel.RelativeLocation = new Point(FIRST_COL + 5, 112);

							_dayLabelHeader.RelativeLocation = new Point(SECOND_COL + 5, 83);
							_monthLabelHeader.RelativeLocation = new Point(FIRST_COL, 83);

						}
					}

					// The AM/PM marker is chosen from the reloaded hour. For example, 13:05 shows
					// PM and 09:40 shows AM, while the 24-hour format hides both.
					if (_timeFormat == TimeFormat.H12)
					{
						if (_selectedDate.Hour >= 12)
						{
							_amWidget.Visible = false;
							_pmWidget.Visible = true;
						}
						else
						{
							_amWidget.Visible = true;
							_pmWidget.Visible = false;
						}
					}
					else
					{
						_amWidget.Visible = false;
						_pmWidget.Visible = false;
					}

					// This fills the value labels from the reloaded date. Without it, the labels
					// would keep the texts from a previous showing.
					RefreshDate();
				}
				else
				{
					// The commit runs only on the transition to hidden after OK; hiding through
					// any other path leaves the user settings untouched.
					if (_applyChanges)
					{
						// The desktop's ConfigChangedRebuildBinary flag is raised before the new
						// values are stored.
						KeyTouchApplication.Desktop.ConfigChangedRebuildBinary = true;
						
						// The flag is cleared before writing, so the next hide starts unarmed even
						// if a later step fails.
						_applyChanges = false;
						
						// All three values are written first, and SendTimeFormatChanged is called
						// only once the date, the time format and the date format are all stored.
						KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime = _selectedDate;
						KeyTouchApplication.UserSettings.TimeFormat = _timeFormat;
						KeyTouchApplication.UserSettings.DateFormat = _dateFormat;
						KeyTouchApplication.SendTimeFormatChanged();
					}
				}
			}
		}
		
		#endregion
		
		#region Evennements
		/// <summary>
		/// A small clock icon drawn near the hour area. It is positioned in each layout branch of
		/// the constructor and painted last but three in Draw.
		/// </summary>
		private ImageWidget _hourImg;
        #endregion
		
		#region Constructeurs
		
		/// <summary>
		/// Both public constructors chain to this one, so _selectedDate stays at its default value
		/// here until the chaining constructor assigns it. Label texts stay empty until RefreshDate
		/// first runs on a show.
		/// </summary>
		private USSettingsDateTimeSelectorWidget()
		{
			// The bounds come first because the portrait branch right-aligns the OK button from
			// Width.
			AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
			
			// The formats are read here so that the initial column placement and the _dateBtn
			// caption match the stored settings.
			_timeFormat = KeyTouchApplication.UserSettings.TimeFormat;
			_dateFormat = KeyTouchApplication.UserSettings.DateFormat;
			

			// Every plus/minus button uses the same square skin with a dim- or dim+ icon; only its
			// handler and its position set it apart.
			_decDay = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
			                           0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim-.png"));
			
			_incDay = new ButtonWidget(
				ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
				0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim+.png"));
			
			_decMonth = new ButtonWidget(
				ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
				0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim-.png"));
			
			_incMonth = new ButtonWidget(
				ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
				0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim+.png"));
			
			_decYear = new ButtonWidget(
				ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
				0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim-.png"));
			
			_incYear = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim+.png"));

			_decHour = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
			                            0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim-.png"));
			
			_incHour = new ButtonWidget(
				ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
				0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim+.png"));
			
			_decMinute = new ButtonWidget(
				ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
				0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim-.png"));
			
			_incMinute = new ButtonWidget(
				ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
				0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim+.png"));

			_hourFormat = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_HourFormat.png"));
			_validateBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_OK.png"));
			// The date-order button takes its caption from the current _dateFormat; any value
			// other than French shows the English caption. Its font is then replaced with a
			// 12-point bold face.
			_dateBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "configBtR_92.png"), 0, 0, (_dateFormat==DateFormat.French)?KeyTouchApplication.Translation.GetText("UserSettings.Time.FrenchFormat"):KeyTouchApplication.Translation.GetText("UserSettings.Time.EnglishFormat"), true);
			_dateBtn.Font = new Font(StyleSheet.Fonts.Arial13B.Name, 12,FontStyle.Bold);
			
			
			_dayLabel = new LabelWidget(){Font=StyleSheet.Fonts.Arial13B};
			_monthLabel = new LabelWidget(){Font=StyleSheet.Fonts.Arial13B, ForeColor = System.Drawing.Color.White};
			_yearLabel = new LabelWidget(){Font=StyleSheet.Fonts.Arial13B};
			_hourLabel = new LabelWidget(){Font=StyleSheet.Fonts.Arial13B};
			_minuteLabel = new LabelWidget(){Font=StyleSheet.Fonts.Arial13B};
			// The initial format caption is read from the stored setting. RefreshDate later
			// rewrites it from _timeFormat.
			_hourFormatLabel = new LabelWidget(){Font=StyleSheet.Fonts.Arial13B, Text = (KeyTouchApplication.UserSettings.TimeFormat == TimeFormat.H12)?KeyTouchApplication.Translation.GetText("UserSettings.Time.Format.12h"):KeyTouchApplication.Translation.GetText("UserSettings.Time.Format.24h")};
			
			_dayLabelHeader = new LabelWidget(){ForeColor = HEADER_COLOR,ContractedForeColor = HEADER_COLOR,Font=StyleSheet.Fonts.Arial13B, TranslationKey = "UserSettings.Time.Day"};
			_monthLabelHeader = new LabelWidget(){ForeColor = HEADER_COLOR,ContractedForeColor = HEADER_COLOR,Font=StyleSheet.Fonts.Arial13B, TranslationKey = "UserSettings.Time.Month"};
			_yearLabelHeader = new LabelWidget(){ForeColor = HEADER_COLOR,ContractedForeColor = HEADER_COLOR,Font=StyleSheet.Fonts.Arial13B, TranslationKey = "UserSettings.Time.Year"};
			_hourLabelHeader = new LabelWidget(){ForeColor = HEADER_COLOR,ContractedForeColor = HEADER_COLOR,Font=StyleSheet.Fonts.Arial13B, TranslationKey = "UserSettings.Time.Hour"};
			_minuteLabelHeader = new LabelWidget(){ForeColor = HEADER_COLOR,ContractedForeColor = HEADER_COLOR,Font=StyleSheet.Fonts.Arial13B, TranslationKey = "UserSettings.Time.Minute"};
			
			// The separators and the ":" use a larger 15-point bold font; the AM/PM markers below
			// use 6-point.
			_slashWidget1 = new LabelWidget(){Font=new Font(StyleSheet.Fonts.Arial13B.Name,15,FontStyle.Bold), Text = "/"};
			_slashWidget2 = new LabelWidget(){Font=new Font(StyleSheet.Fonts.Arial13B.Name,15,FontStyle.Bold), Text = "/"};
			_hWidget = new LabelWidget(){Font=new Font(StyleSheet.Fonts.Arial13B.Name,15,FontStyle.Bold), Text = ":"};
			_amWidget = new LabelWidget(){Font=new Font(StyleSheet.Fonts.Arial13B.Name,6,FontStyle.Bold), TranslationKey = "UserSettings.Time.EnglishFormat.AM"};
			_pmWidget = new LabelWidget(){Font=new Font(StyleSheet.Fonts.Arial13B.Name,6,FontStyle.Bold), TranslationKey = "UserSettings.Time.EnglishFormat.PM"};

			_hourImg = new ImageWidget() {ImagePath = KeyTouchApplication.IconsDirectory + "hourSmall.png"};
			
			// There are three fixed layouts: 4-inch landscape, 4-inch portrait and 8-inch
			// landscape. Any other combination leaves every child at its default location.
			if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
			{
				FIRST_COL = 32;
				SECOND_COL = 88;
				
				if (_dateFormat == DateFormat.French)
				{
					_incDay.RelativeLocation = new Point(FIRST_COL, 74);
					_decDay.RelativeLocation = new Point(FIRST_COL, 121);
					_incMonth.RelativeLocation = new Point(SECOND_COL, 74);
					_decMonth.RelativeLocation = new Point(SECOND_COL, 121);

					_dayLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);
					_monthLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);

					_dayLabelHeader.RelativeLocation = new Point(FIRST_COL + 5, 10);
					_monthLabelHeader.RelativeLocation = new Point(SECOND_COL + 5, 10);
				}
				else if (_dateFormat == DateFormat.English)
				{
					_incDay.RelativeLocation = new Point(SECOND_COL, 74);
					_decDay.RelativeLocation = new Point(SECOND_COL, 121);
					_incMonth.RelativeLocation = new Point(FIRST_COL, 74);
					_decMonth.RelativeLocation = new Point(FIRST_COL, 121);

					_dayLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);
					_monthLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);

					_dayLabelHeader.RelativeLocation = new Point(SECOND_COL + 5, 10);
					_monthLabelHeader.RelativeLocation = new Point(FIRST_COL + 5, 10);
				}

		        // The year, hour, minute and format columns do not depend on the date order, so
		        // they are placed once here and never moved again.
		        _incYear.RelativeLocation = new Point(144, 74);
		        _decYear.RelativeLocation = new Point(144, 121);

				_incHour.RelativeLocation = new Point(232, 74);
				_decHour.RelativeLocation = new Point(232, 121);
				
				_incMinute.RelativeLocation = new Point(288 , 74);
				_decMinute.RelativeLocation = new Point(288, 121);
				
				_hourFormat.RelativeLocation = new Point(357, 74);
				
				_yearLabel.RelativeLocation = new Point(150, 39);

				_hourLabel.RelativeLocation = new Point(237, 39);
				_amWidget.RelativeLocation = new Point(257, 45);
				_pmWidget.RelativeLocation = new Point(257, 45);
				_minuteLabel.RelativeLocation = new Point(292, 39);
				_hourFormatLabel.RelativeLocation = new Point(357, 39);
				
				_yearLabelHeader.RelativeLocation = new Point(147, 10);
				_hourLabelHeader.RelativeLocation = new Point(235, 10);
				_minuteLabelHeader.RelativeLocation = new Point(285, 10);
				
				_slashWidget1.RelativeLocation = new Point(73, 37);
				_slashWidget2.RelativeLocation = new Point(128, 37);
				_hWidget.RelativeLocation = new Point(272, 35);

				_validateBtn.RelativeLocation = new Point(357, 176);
				_dateBtn.RelativeLocation = new Point(32, 176);

				_hourImg.RelativeLocation = new Point(366, 13);
			}
			else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
			{
				FIRST_COL = 40;
				SECOND_COL = 96;
				
				if (_dateFormat == DateFormat.French)
				{
					_incDay.RelativeLocation = new Point(FIRST_COL , 74);
					_decDay.RelativeLocation = new Point(FIRST_COL, 121);
					_incMonth.RelativeLocation = new Point(SECOND_COL, 74);
					_decMonth.RelativeLocation = new Point(SECOND_COL, 121);

					_dayLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);
					_monthLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);

					_dayLabelHeader.RelativeLocation = new Point(FIRST_COL+ 5, 10);
					_monthLabelHeader.RelativeLocation = new Point(SECOND_COL+ 5, 10);
				}
				else if (_dateFormat == DateFormat.English)
				{
					_incDay.RelativeLocation = new Point(SECOND_COL, 74);
					_decDay.RelativeLocation = new Point(SECOND_COL, 121);
					_incMonth.RelativeLocation = new Point(FIRST_COL, 74);
					_decMonth.RelativeLocation = new Point(FIRST_COL, 121);

					_dayLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);
					_monthLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);

					_dayLabelHeader.RelativeLocation = new Point(SECOND_COL + 5 , 10);
					_monthLabelHeader.RelativeLocation = new Point(FIRST_COL + 5, 10);

				}

                // Portrait keeps the date row near the top and moves the time controls to a second
                // row below it. For example, the hour buttons sit at y 283 and 330 instead of
                // sharing the date row's y 74 and 121.
                _incYear.RelativeLocation = new Point(152, 75);
                _decYear.RelativeLocation = new Point(152, 122);
				
				_incHour.RelativeLocation = new Point(39, 283);
				_decHour.RelativeLocation = new Point(39, 330);
				
				_incMinute.RelativeLocation = new Point(95, 283);
				_decMinute.RelativeLocation = new Point(95, 330);
				
				_hourFormat.RelativeLocation = new Point(151, 283);
				
				_yearLabel.RelativeLocation = new Point(157, 40);

				_hourLabel.RelativeLocation = new Point(44, 248);
				_amWidget.RelativeLocation = new Point(64, 254);
				_pmWidget.RelativeLocation = new Point(64, 254);
				_minuteLabel.RelativeLocation = new Point(100, 248);
				_hourFormatLabel.RelativeLocation = new Point(152, 247);
				
				_yearLabelHeader.RelativeLocation = new Point(151, 11);
				_hourLabelHeader.RelativeLocation = new Point(39, 219);
				_minuteLabelHeader.RelativeLocation = new Point(94, 219);
				
				_slashWidget1.RelativeLocation = new Point(81, 38);
				_slashWidget2.RelativeLocation = new Point(136, 38);
				_hWidget.RelativeLocation = new Point(79, 245);

				_hourImg.RelativeLocation = new Point(162, 219);

				// The OK button is right-aligned 10 pixels inside the panel. For a panel 240 wide
				// and a button 48 wide, for example, it lands at x 182.
				_validateBtn.RelativeLocation = new Point(Width-_validateBtn.Width-10, 330);
				_dateBtn.RelativeLocation = new Point(51, 180);
			}
			else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
			{
				// Most 8-inch positions are the 4-inch landscape ones shifted by 192 in x and 73
				// in y. For example, the year buttons move from (144, 74) to (336, 147), and the
				// OK button moves from (357, 176) to (549, 249).
				FIRST_COL = 224;
				SECOND_COL = 280;
				
				if (_dateFormat == DateFormat.French)
				{
					_incDay.RelativeLocation = new Point(FIRST_COL, 147);
					_decDay.RelativeLocation = new Point(FIRST_COL, 194);
					_incMonth.RelativeLocation = new Point(SECOND_COL, 147);
					_decMonth.RelativeLocation = new Point(SECOND_COL, 194);

					_dayLabel.RelativeLocation = new Point(FIRST_COL + 5, 112);
					_monthLabel.RelativeLocation = new Point(SECOND_COL + 5, 112);

					_dayLabelHeader.RelativeLocation = new Point(FIRST_COL + 5, 83);
					// In this layout the French month header sits 10 pixels left of the month
					// column.
					_monthLabelHeader.RelativeLocation = new Point(SECOND_COL - 10, 83);
				}
				else if (_dateFormat == DateFormat.English)
				{
					_incDay.RelativeLocation = new Point(SECOND_COL, 147);
					_decDay.RelativeLocation = new Point(SECOND_COL, 194);
					_incMonth.RelativeLocation = new Point(FIRST_COL, 147);
					_decMonth.RelativeLocation = new Point(FIRST_COL, 194);

					_dayLabel.RelativeLocation = new Point(SECOND_COL + 5, 112);
					_monthLabel.RelativeLocation = new Point(FIRST_COL + 5, 112);

					_dayLabelHeader.RelativeLocation = new Point(SECOND_COL + 5, 83);
					_monthLabelHeader.RelativeLocation = new Point(FIRST_COL, 83);

				}
				
				_incYear.RelativeLocation = new Point(336, 147);
				_decYear.RelativeLocation = new Point(336, 194);
				
				_incHour.RelativeLocation = new Point(424, 147);
				_decHour.RelativeLocation = new Point(424, 194);
				
				_incMinute.RelativeLocation = new Point(480, 147);
				_decMinute.RelativeLocation = new Point(480, 194);
				
				_hourFormat.RelativeLocation = new Point(549, 147);
				
				_yearLabel.RelativeLocation = new Point(342, 112);

				_hourLabel.RelativeLocation = new Point(427, 112);
				_amWidget.RelativeLocation = new Point(447, 118);
				_pmWidget.RelativeLocation = new Point(447, 118);
				_minuteLabel.RelativeLocation = new Point(484, 112);
				_hourFormatLabel.RelativeLocation = new Point(549, 112);
				
				_yearLabelHeader.RelativeLocation = new Point(339, 83);
				_hourLabelHeader.RelativeLocation = new Point(427, 83);
				_minuteLabelHeader.RelativeLocation = new Point(477, 83);
				
				_slashWidget1.RelativeLocation = new Point(265, 112);
				_slashWidget2.RelativeLocation = new Point(321, 112);
				_hWidget.RelativeLocation = new Point(463, 112);

				_validateBtn.RelativeLocation = new Point(549, 249);
				_dateBtn.RelativeLocation = new Point(224, 249);

				_hourImg.RelativeLocation = new Point(558, 86);
			}

			// Handlers are attached once per instance, here in the constructor, so a single press
			// runs each handler once.
			ApplyMouseAction();
			
			// Every child is registered in Controls; Draw still paints each one explicitly through
			// DrawInternal.
			Controls.Add(_decDay);
			Controls.Add(_incDay);
			Controls.Add(_decMonth);
			Controls.Add(_incMonth);
			Controls.Add(_decYear);
			Controls.Add(_incYear);
			Controls.Add(_hourFormat);
			Controls.Add(_hourFormatLabel);

			Controls.Add(_dayLabel);
			Controls.Add(_monthLabel);
			Controls.Add(_yearLabel);
			
			Controls.Add(_hourLabel);
			Controls.Add(_amWidget);
			Controls.Add(_pmWidget);
			Controls.Add(_minuteLabel);
			
			Controls.Add(_dayLabelHeader);
			Controls.Add(_monthLabelHeader);
			Controls.Add(_yearLabelHeader);
			
			Controls.Add(_hourLabelHeader);
			Controls.Add(_minuteLabelHeader);
			
			Controls.Add(_decHour);
			Controls.Add(_incHour);
			Controls.Add(_decMinute);
			Controls.Add(_incMinute);
			
			Controls.Add(_validateBtn);
			Controls.Add(_dateBtn);
			
			Controls.Add(_slashWidget1);
			Controls.Add(_slashWidget2);
			Controls.Add(_hWidget);

			Controls.Add(_hourImg);

		}
		
		/// <summary>
		/// Seconds are set to zero. The DateTime constructor throws ArgumentOutOfRangeException for
		/// impossible parts such as month 13 or 30 February.
		/// </summary>
		public USSettingsDateTimeSelectorWidget(int year, int month, int day, int hour, int minute):this()
		{
			_selectedDate = new DateTime(year, month, day, hour, minute, 0);
			InitializeWidgets();
		}
		
		/// <summary>
		/// Keeps the given value as it is, including its seconds, which no button changes.
		/// </summary>
		public USSettingsDateTimeSelectorWidget(DateTime date):this()
		{
			_selectedDate = date;
			InitializeWidgets();
		}
		
		/// <summary>
		/// It has no body here. Both public constructors call it after _selectedDate has been
		/// assigned.
		/// </summary>
		public override void InitializeWidgets()
		{
		}
		
		#endregion
		
		#region Méthodes

		/// <summary>
		/// This connects each button's MouseDown event to the handler that edits the matching
		/// field. Editing happens on press, not on release.
		/// </summary>
		private void ApplyMouseAction()
		{
			_decDay.MouseDown += DecDay_MouseDown;
			_incDay.MouseDown += IncDay_MouseDown;
			_decMonth.MouseDown += DecMonth_MouseDown;
			_incMonth.MouseDown += IncMonth_MouseDown;
			_decYear.MouseDown += DecYear_MouseDown;
			_incYear.MouseDown += IncYear_MouseDown;
			_hourFormat.MouseDown += HourFormat_MouseDown;
			_validateBtn.MouseDown += ValidateBtn_MouseDown;
			_dateBtn.MouseDown += DateBtn_MouseDown;
			
			_decHour.MouseDown += DecHour_MouseDown;
			_incHour.MouseDown += IncHour_MouseDown;
			_decMinute.MouseDown += DecMinute_MouseDown;
			_incMinute.MouseDown += IncMinute_MouseDown;
		}
		
		/// <summary>
		/// AddDays rolls over month and year boundaries. For example, 1 March 2023 minus one day
		/// gives 28 February 2023, so the month label changes as well.
		/// </summary>
		private void DecDay_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_selectedDate = _selectedDate.AddDays(-1);
			RefreshDate();
		}

		private void IncDay_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_selectedDate = _selectedDate.AddDays(1);
			RefreshDate();
		}
		
		/// <summary>
		/// AddMonths clamps the day to the target month's length. For example, 31 March minus one
		/// month gives 28 or 29 February, and adding a month back then gives 28 or 29 March, not
		/// 31.
		/// </summary>
		private void DecMonth_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_selectedDate = _selectedDate.AddMonths(-1);
			RefreshDate();

		}

		private void IncMonth_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_selectedDate = _selectedDate.AddMonths(1);
			RefreshDate();
		}

		/// <summary>
		/// AddYears also clamps: 29 February 2024 plus one year gives 28 February 2025.
		/// </summary>
		private void DecYear_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_selectedDate = _selectedDate.AddYears(-1);
			RefreshDate();
		}

		private void IncYear_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_selectedDate = _selectedDate.AddYears(1);
			RefreshDate();
		}
		
		/// <summary>
		/// Moving the hour across midnight changes the date too. For example, 00:30 minus one hour
		/// is 23:30 on the previous day. The AM/PM marker is recomputed before the labels are
		/// refreshed.
		/// </summary>
		private void DecHour_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_selectedDate = _selectedDate.AddHours(-1);
			if (_timeFormat == TimeFormat.H12)
			{
				if (_selectedDate.Hour >= 12)
				{
					_amWidget.Visible = false;
					_pmWidget.Visible = true;
				}
				else
				{
					_amWidget.Visible = true;
					_pmWidget.Visible = false;
				}
			}
			RefreshDate();
		}
		
		/// <summary>
		/// 11:15 plus one hour is 12:15, which switches the marker from AM to PM in 12-hour mode.
		/// </summary>
		private void IncHour_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_selectedDate = _selectedDate.AddHours(1);
			if (_timeFormat == TimeFormat.H12)
			{
				if (_selectedDate.Hour >= 12)
				{
					_amWidget.Visible = false;
					_pmWidget.Visible = true;
				}
				else
				{
					_amWidget.Visible = true;
					_pmWidget.Visible = false;
				}
			}
			RefreshDate();
		}

		/// <summary>
		/// This computes the same AM/PM choice as the hour handlers in a shorter form. For example,
		/// 12:00 minus one minute is 11:59, which switches PM to AM.
		/// </summary>
		private void DecMinute_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_selectedDate = _selectedDate.AddMinutes(-1);
			if (_timeFormat == TimeFormat.H12)
			{
				_amWidget.Visible = _selectedDate.Hour < 12;
				_pmWidget.Visible = _selectedDate.Hour >= 12;
			}
			RefreshDate();
		}
		
		/// <summary>
		/// 23:59 plus one minute rolls over to 00:00 of the next day, so the day label can change
		/// from a minute press.
		/// </summary>
		private void IncMinute_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_selectedDate = _selectedDate.AddMinutes(1);
			if (_timeFormat == TimeFormat.H12)
			{
				_amWidget.Visible = _selectedDate.Hour < 12;
				_pmWidget.Visible = _selectedDate.Hour >= 12;
			}
			RefreshDate();
		}
		
		/// <summary>
		/// This rebuilds every value label from _selectedDate and the two format fields, then calls
		/// Refresh. Each handler calls it after changing a value.
		/// </summary>
		protected void RefreshDate()
		{
			_dayLabel.Text = _selectedDate.ToString("dd");
			_monthLabel.Text = _selectedDate.ToString("MM");
			// "yy" shows only the last two digits; 2024 displays as 24.
			_yearLabel.Text = _selectedDate.ToString("yy");
			
			if (_timeFormat == TimeFormat.H12)
			{
				_hourFormatLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Time.Format.12h");
				_minuteLabel.Text = _selectedDate.ToString("mm");
				// "hh" is the 12-hour value: 13:05 shows 01 and 00:20 shows 12, which is why the
				// separate AM/PM marker is needed.
				_hourLabel.Text = _selectedDate.ToString("hh");
			}
			else if (_timeFormat == TimeFormat.H24)
			{
				_hourFormatLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Time.Format.24h");
				_minuteLabel.Text = _selectedDate.ToString("mm");
				// "HH" is the 24-hour value: 13:05 shows 13. If _timeFormat is neither H12 nor
				// H24, the hour, minute and format labels keep their previous texts.
				_hourLabel.Text = _selectedDate.ToString("HH");
			}

			// The date-order caption is reset from _dateFormat on every refresh, using the same
			// rule as the constructor.
			_dateBtn.Text = (_dateFormat == DateFormat.French)?KeyTouchApplication.Translation.GetText("UserSettings.Time.FrenchFormat"):KeyTouchApplication.Translation.GetText("UserSettings.Time.EnglishFormat");
			
			Refresh();
		}
		
		/// <summary>
		/// Only arms the commit; the values are written when the Visible setter later runs with
		/// false.
		/// </summary>
		protected void ValidateBtn_MouseDown (object sender, CustomMouseEventArgs e)
		{
			_applyChanges = true;
			KeyTouchApplication.Desktop.Header.PressBack();
		}
		
		/// <summary>
		/// This toggles the day/month order and moves the day and month columns to match. The label
		/// texts stay the same and only their places swap, so RefreshDate is not needed.
		/// </summary>
		protected void DateBtn_MouseDown (object sender, CustomMouseEventArgs e)
		{
			if (_dateFormat == DateFormat.French)
			{
				_dateBtn.Text = KeyTouchApplication.Translation.GetText("UserSettings.Time.EnglishFormat");
				_dateFormat = DateFormat.English;
			}
			else if (_dateFormat == DateFormat.English)
			{
				_dateBtn.Text = KeyTouchApplication.Translation.GetText("UserSettings.Time.FrenchFormat");
				_dateFormat = DateFormat.French;	
			}

			// These are the same three layout branches as in the Visible setter. The column values
			// are assigned again so that they match the active layout.
			if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
			{
				FIRST_COL = 32;
				SECOND_COL = 88;
				
				if (_dateFormat == DateFormat.French)
				{
					_incDay.RelativeLocation = new Point(FIRST_COL, 74);
					_decDay.RelativeLocation = new Point(FIRST_COL, 121);
					_incMonth.RelativeLocation = new Point(SECOND_COL, 74);
					_decMonth.RelativeLocation = new Point(SECOND_COL, 121);

					_dayLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);
					_monthLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);

					_dayLabelHeader.RelativeLocation = new Point(FIRST_COL + 5, 10);
					_monthLabelHeader.RelativeLocation = new Point(SECOND_COL, 10);
				}
				else if (_dateFormat == DateFormat.English)
				{
					_incDay.RelativeLocation = new Point(SECOND_COL, 74);
					_decDay.RelativeLocation = new Point(SECOND_COL, 121);
					_incMonth.RelativeLocation = new Point(FIRST_COL, 74);
					_decMonth.RelativeLocation = new Point(FIRST_COL, 121);

					_dayLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);
					_monthLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);

					_dayLabelHeader.RelativeLocation = new Point(SECOND_COL + 5, 10);
					_monthLabelHeader.RelativeLocation = new Point(FIRST_COL, 10);

				}
			}
			else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
			{
				FIRST_COL = 40;
				SECOND_COL = 96;
				
				if (_dateFormat == DateFormat.French)
				{
					_incDay.RelativeLocation = new Point(FIRST_COL , 74);
					_decDay.RelativeLocation = new Point(FIRST_COL, 121);
					_incMonth.RelativeLocation = new Point(SECOND_COL, 74);
					_decMonth.RelativeLocation = new Point(SECOND_COL, 121);

					_dayLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);
					_monthLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);

					_dayLabelHeader.RelativeLocation = new Point(FIRST_COL + 5, 10);
					_monthLabelHeader.RelativeLocation = new Point(SECOND_COL, 10);
				}
				else if (_dateFormat == DateFormat.English)
				{
					_incDay.RelativeLocation = new Point(SECOND_COL, 74);
					_decDay.RelativeLocation = new Point(SECOND_COL, 121);
					_incMonth.RelativeLocation = new Point(FIRST_COL, 74);
					_decMonth.RelativeLocation = new Point(FIRST_COL, 121);

					_dayLabel.RelativeLocation = new Point(SECOND_COL + 5, 39);
					_monthLabel.RelativeLocation = new Point(FIRST_COL + 5, 39);

					_dayLabelHeader.RelativeLocation = new Point(SECOND_COL + 5 , 10);
					_monthLabelHeader.RelativeLocation = new Point(FIRST_COL, 10);
				}
			}
			// 8pouces
			else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
			{
				FIRST_COL = 224;
				SECOND_COL = 280;
				
				if (_dateFormat == DateFormat.French)
				{
					_incDay.RelativeLocation = new Point(FIRST_COL, 147);
					_decDay.RelativeLocation = new Point(FIRST_COL, 194);
					_incMonth.RelativeLocation = new Point(SECOND_COL, 147);
					_decMonth.RelativeLocation = new Point(SECOND_COL, 194);

					_dayLabel.RelativeLocation = new Point(FIRST_COL + 5, 112);
					_monthLabel.RelativeLocation = new Point(SECOND_COL + 5, 112);

					_dayLabelHeader.RelativeLocation = new Point(FIRST_COL + 5, 83);
					_monthLabelHeader.RelativeLocation = new Point(SECOND_COL, 83);
				}
				else if (_dateFormat == DateFormat.English)
				{
					_incDay.RelativeLocation = new Point(SECOND_COL, 147);
					_decDay.RelativeLocation = new Point(SECOND_COL, 194);
					_incMonth.RelativeLocation = new Point(FIRST_COL, 147);
					_decMonth.RelativeLocation = new Point(FIRST_COL, 194);

					_dayLabel.RelativeLocation = new Point(SECOND_COL + 5, 112);
					_monthLabel.RelativeLocation = new Point(FIRST_COL + 5, 112);

					_dayLabelHeader.RelativeLocation = new Point(SECOND_COL + 5, 83);
					_monthLabelHeader.RelativeLocation = new Point(FIRST_COL, 83);

				}
				
			}

			Refresh();
		}

		/// <summary>
		/// This toggles between the 12-hour and 24-hour clock. Turning 12-hour mode on picks AM or
		/// PM from the current hour; for example, 18:00 shows PM. RefreshDate then rewrites the
		/// hour text and the format caption.
		/// </summary>
		protected void HourFormat_MouseDown (object sender, CustomMouseEventArgs e)
		{
			if (_timeFormat == TimeFormat.H12)
			{
				_timeFormat = TimeFormat.H24;
				_amWidget.Visible = false;
				_pmWidget.Visible = false;
				RefreshDate();
			}
			else if (_timeFormat == TimeFormat.H24)
			{
				_timeFormat = TimeFormat.H12;
				if (_selectedDate.Hour >= 12)
				{
					_amWidget.Visible = false;
					_pmWidget.Visible = true;
				}
				else
				{
					_amWidget.Visible = true;
					_pmWidget.Visible = false;
				}
				RefreshDate();
			}
			Refresh();
		}

		/// <summary>
		/// Draws nothing while CanDraw is false. Otherwise it paints six 38 by 23 gray boxes with a
		/// white frame behind the day, month, year, hour, minute and format values, then draws each
		/// child on top.
		/// </summary>
		public override void Draw(Graphics gx)
		{
			if (CanDraw)
			{
                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
                {
                    // The rectangles are offset from AbsoluteBounds, so the boxes follow the panel
                    // wherever it sits. In portrait, three boxes share the date row at y+37 and
                    // three share the time row at y+245.
                    var reqCarre1 = new Rectangle(AbsoluteBounds.X + 39, AbsoluteBounds.Y + 37, 38, 23);
                    var reqCarre2 = new Rectangle(AbsoluteBounds.X + 94, AbsoluteBounds.Y + 37, 38, 23);
                    var reqCarre3 = new Rectangle(AbsoluteBounds.X + 151, AbsoluteBounds.Y + 37, 38, 23);

                    var reqCarre4 = new Rectangle(AbsoluteBounds.X + 39, AbsoluteBounds.Y + 245, 38, 23);
                    var reqCarre5 = new Rectangle(AbsoluteBounds.X + 94, AbsoluteBounds.Y + 245, 38, 23);
                    var reqCarre6 = new Rectangle(AbsoluteBounds.X + 150, AbsoluteBounds.Y + 245, 38, 23);
        
                    // Every box is filled before any frame is drawn, so the white outlines always
                    // stay visible on top of the gray.
                    using (Brush b = new SolidBrush(Color.Gray))
                    {
                        gx.FillRectangle(b, reqCarre1);
                        gx.FillRectangle(b, reqCarre2);
                        gx.FillRectangle(b, reqCarre3);
                        gx.FillRectangle(b, reqCarre4);
                        gx.FillRectangle(b, reqCarre5);
                        gx.FillRectangle(b, reqCarre6);
                    }

                    using (Pen p = new Pen(Color.White))
                    {
                        gx.DrawRectangle(p, reqCarre1);
                        gx.DrawRectangle(p, reqCarre2);
                        gx.DrawRectangle(p, reqCarre3);
                        gx.DrawRectangle(p, reqCarre4);
                        gx.DrawRectangle(p, reqCarre5);
                        gx.DrawRectangle(p, reqCarre6);
                    }
                }
                else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
                {
                    /******** 4pouces */
                    var reqCarre1 = new Rectangle(AbsoluteBounds.X + 31, AbsoluteBounds.Y + 36, 38, 23);
                    // In 4-inch landscape all six boxes share one row at y+36, lined up under the
                    // date and time labels placed by the constructor.
                    var reqCarre2 = new Rectangle(AbsoluteBounds.X + 86, AbsoluteBounds.Y + 36, 38, 23);
                    var reqCarre3 = new Rectangle(AbsoluteBounds.X + 143, AbsoluteBounds.Y + 36, 38, 23);

                    var reqCarre4 = new Rectangle(AbsoluteBounds.X + 232, AbsoluteBounds.Y + 36, 38, 23);
                    var reqCarre5 = new Rectangle(AbsoluteBounds.X + 285, AbsoluteBounds.Y + 36, 38, 23);
                    var reqCarre6 = new Rectangle(AbsoluteBounds.X + 355, AbsoluteBounds.Y + 36, 38, 23);

                    using (Brush b = new SolidBrush(Color.Gray))
                    {
                        gx.FillRectangle(b, reqCarre1);
                        gx.FillRectangle(b, reqCarre2);
                        gx.FillRectangle(b, reqCarre3);
                        gx.FillRectangle(b, reqCarre4);
                        gx.FillRectangle(b, reqCarre5);
                        gx.FillRectangle(b, reqCarre6);
                    }

                    using (Pen p = new Pen(Color.White))
                    {
                        gx.DrawRectangle(p, reqCarre1);
                        gx.DrawRectangle(p, reqCarre2);
                        gx.DrawRectangle(p, reqCarre3);
                        gx.DrawRectangle(p, reqCarre4);
                        gx.DrawRectangle(p, reqCarre5);
                        gx.DrawRectangle(p, reqCarre6);
                    }
                }
                else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    // These are the 4-inch landscape boxes shifted by 192 in x and 73 in y,
                    // matching the shift of the 8-inch layout.
                    var reqCarre1 = new Rectangle(AbsoluteBounds.X + 223, AbsoluteBounds.Y + 109, 38, 23);
                    var reqCarre2 = new Rectangle(AbsoluteBounds.X + 278, AbsoluteBounds.Y + 109, 38, 23);
                    var reqCarre3 = new Rectangle(AbsoluteBounds.X + 335, AbsoluteBounds.Y + 109, 38, 23);

                    var reqCarre4 = new Rectangle(AbsoluteBounds.X + 424, AbsoluteBounds.Y + 109, 38, 23);
                    var reqCarre5 = new Rectangle(AbsoluteBounds.X + 477, AbsoluteBounds.Y + 109, 38, 23);
                    var reqCarre6 = new Rectangle(AbsoluteBounds.X + 547, AbsoluteBounds.Y + 109, 38, 23);

                    using (Brush b = new SolidBrush(Color.Gray))
                    {
                        gx.FillRectangle(b, reqCarre1);
                        gx.FillRectangle(b, reqCarre2);
                        gx.FillRectangle(b, reqCarre3);
                        gx.FillRectangle(b, reqCarre4);
                        gx.FillRectangle(b, reqCarre5);
                        gx.FillRectangle(b, reqCarre6);
                    }

                    using (Pen p = new Pen(Color.White))
                    {
                        gx.DrawRectangle(p, reqCarre1);
                        gx.DrawRectangle(p, reqCarre2);
                        gx.DrawRectangle(p, reqCarre3);
                        gx.DrawRectangle(p, reqCarre4);
                        gx.DrawRectangle(p, reqCarre5);
                        gx.DrawRectangle(p, reqCarre6);
                    }
                }

				// Children are painted after the boxes, so the label texts appear inside them.
				// Later calls draw over earlier ones.
				_incDay.DrawInternal(gx);
				_incMonth.DrawInternal(gx);
				_incYear.DrawInternal(gx);
				
				_decDay.DrawInternal(gx);
				_decMonth.DrawInternal(gx);
				_decYear.DrawInternal(gx);

				_hourFormatLabel.DrawInternal(gx);
				
				_dayLabel.DrawInternal(gx);
				_monthLabel.DrawInternal(gx);
				_yearLabel.DrawInternal(gx);

				_hourLabel.DrawInternal(gx);
				// Both AM/PM markers are passed to DrawInternal; their Visible flags, set by the
				// handlers, decide which one appears.
				_amWidget.DrawInternal(gx);
				_pmWidget.DrawInternal(gx);
				_minuteLabel.DrawInternal(gx);

				_dayLabelHeader.DrawInternal(gx);
				_monthLabelHeader.DrawInternal(gx);
				_yearLabelHeader.DrawInternal(gx);

				_hourLabelHeader.DrawInternal(gx);
				_minuteLabelHeader.DrawInternal(gx);

				_incHour.DrawInternal(gx);
				_incMinute.DrawInternal(gx);

				_decHour.DrawInternal(gx);
				_decMinute.DrawInternal(gx);

				_hourFormat.DrawInternal(gx);

				_hourLabel.DrawInternal(gx);
				_minuteLabel.DrawInternal(gx);

				_slashWidget1.DrawInternal(gx);
				_slashWidget2.DrawInternal(gx);

				_hWidget.DrawInternal(gx);
				_hourImg.DrawInternal(gx);

				// The OK button and the date-order button are the last children drawn.
				_validateBtn.DrawInternal(gx);
				_dateBtn.DrawInternal(gx);

			}
		}

        #endregion
	}
}

/*
 * Paints the full-screen sleep display and handles taps on it. The display can be a black fill, an
 * image, a calendar-style clock with temperature, or a quick-access view with the trivial-command
 * button. Mode changes bind a temperature device. A 5 s timer and that device's state changes call
 * Refresh, which invalidates the desktop only in Sleep mode so that Draw runs. OnMouseDown first
 * switches to the quick-access view. A later tap below the header band calls the trivial command
 * and leaves sleep through OutOfSleep, at once or after a 2 s one-shot timer. checkScreensaver
 * swaps the custom image file for a same-named copy when its width does not fit the current
 * layout.
 */
namespace Braroren.KeyTouch
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.IO;
	using System.Security.Cryptography;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>
	/// Widget that draws the screen saver shown in sleep mode
	/// </summary>
	public sealed class ScreenSaverWidget : Widget
	{
		#region Events

		/// <summary>
		/// Raised only by TimerOutSleepTick, with a null sender, and only while the application is
		/// still in Sleep mode; being static, subscribers need no reference to the widget instance.
		/// </summary>
		public static event EventHandler<EventArgs> OutOfSleep;

		#endregion Events

		#region Fields

		/// <summary>
		/// Brush for sleep mode in black
		/// </summary>
		private Brush _brush = new SolidBrush(Color.Black);

		/// <summary>
		/// Timer running to block tactile
		/// </summary>
		private bool _timerRunning;

		/// <summary>
		/// The images of header
		/// </summary>
		private AlphaImage _imgHeader;

		/// <summary>
		/// Size of the header
		/// </summary>
		private Size _imgHeaderSize;

		/// <summary>
		/// The image of the time
		/// </summary>
		private AlphaImage _imgTime;

		/// <summary>
		/// Size of the image of the time
		/// </summary>
		private Size _imgTimeSize;

		/// <summary>
		/// The image of the hour cache
		/// </summary>
		private AlphaImage _imgTimeCache;

		/// <summary>
		/// Size of the image of hour cache
		/// </summary>
		private Size _imgTimeCacheSize;

		/// <summary>
		/// The image of trivial command
		/// </summary>
		private AlphaImage _imgTrivialCommand;

		/// <summary>
		/// The size of the image of trivial command
		/// </summary>
		private Size _imgTrivialCommandSize;

		/// <summary>
		/// Font for date.
		/// </summary>
		private Font _fontDate;

		/// <summary>
		/// Font for time to landscape.
		/// </summary>
		private Font _fontTimeLandscape;

		/// <summary>
		/// Font for time to portrait.
		/// </summary>
		private Font _fontTimePortrait;

		/// <summary>
		/// Font for time.
		/// </summary>
		private Font _tCfontTime;

		/// <summary>
		/// Font for temperature.
		/// </summary>
		private Font _fontTemperature;

		/// <summary>
		/// Font for am/pm.
		/// </summary>
		private Font _fontAmPm;

		// Contain color for the temperature
		private Color _colorTemperature;

		/// <summary>
		/// Position of the img time cache.
		/// </summary>
		private Point _imgTimeCoordinates;

		/// <summary>
		/// Device to get the temperature.
		/// </summary>
		private Device _temperatureDevice;

		// Contain timer to refresh time
		private System.Windows.Forms.Timer _timerRefreshTime;

		/// <summary>
		/// Timer to leave sleep mode
		/// </summary>
		private System.Threading.Timer _timerOutSleep;

		/// <summary>
		/// Selects the quick-access layout in Draw; OnMouseDown sets it on the first real tap when
		/// a trivial command is configured and clears it when called with null event args.
		/// </summary>
		public bool isScreensaverQA;

		// Contain image of current context
		private AlphaImage currentImg;

#endregion Fields
		/// <summary>
		/// Initializes a new instance of the ScreenSaverWidget class
		/// </summary>
		public ScreenSaverWidget()
		{
			// Define the widget position and size
			AbsoluteBounds = KeyTouchApplication.Desktop.Bounds;


			// Initialize widgets
			InitializeWidgets();

			// Register event
			KeyTouchApplication.ApplicationModeChanged += KeyTouchApplicationApplicationModeChanged;
		}

		#region Private methods
		/// <summary>
		/// Acts only when the new mode is Sleep: it collapses the device list, closes the user
		/// settings view, rebinds the temperature device and asks for a redraw.
		/// </summary>
		void KeyTouchApplicationApplicationModeChanged(object sender, EventArgs e)
		{
			if (KeyTouchApplication.ApplicationMode == ApplicationMode.Sleep)
			{
				if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
				{
					KeyTouchApplication.Desktop.DevicesListWidget.ShowContracted();
				}
				
				if (KeyTouchApplication.Desktop.ShowUserSettings)
				{
					KeyTouchApplication.Desktop.ShowUserSettings = false;
					KeyTouchApplication.Desktop.Footer.SwitchBackToNormalView();
				}

				// Detaching first keeps the handler from being attached twice to the same device,
				// which would trigger two refreshes per state change.
				if (_temperatureDevice != null)
				{
					_temperatureDevice.StateChanged -= TemperatureDeviceStateChanged;
				}

				// The Temperature setting holds a device id; zero or below means no device, so
				// GetTemperature falls back to the local reading.
				if (KeyTouchApplication.UserSettings.Temperature > 0)
				{
					// Search the device
					foreach (var device in KeyTouchApplication.UserSettings.Devices)
					{
						// The first device whose id matches is kept and the search stops there.
						if (device.DeviceId == KeyTouchApplication.UserSettings.Temperature)
						{
							_temperatureDevice = device;
							break;
						}
					}

					if (_temperatureDevice != null)
					{
						// From now on each state change of this device triggers a redraw through
						// TemperatureDeviceStateChanged.
						_temperatureDevice.StateChanged += TemperatureDeviceStateChanged;
					}
				}
				else
				{
					// With no device bound, GetTemperature shows BSP_TemperatureLocal.
					_temperatureDevice = null;
				}

				// Refresh
				Refresh();
			}
		}

		/// <summary>
		/// Any state change of the bound device ends in Refresh, which redraws only while in Sleep
		/// mode.
		/// </summary>
		void TemperatureDeviceStateChanged(object sender, StateChangedEventArgs e)
		{
			Refresh();
		}

		/// <summary>
		/// Builds the temperature label as a one-decimal Celsius value, converted to Fahrenheit if
		/// that unit is chosen, or a placeholder when there is no reading. Example with a '.'
		/// separator culture: a "heat" device with DP_TEMP_ROOM "21.46" gives "21.5", then
		/// "21.5°C".
		/// </summary>
		string GetTemperature()
		{
			string result = String.Empty;
			// The same culture format is used to parse and to format, so the string can be parsed
			// again at the Fahrenheit step without a separator mismatch.
			NumberFormatInfo nfi = KeyTouchApplication.CurrentCulture.NumberFormat;

			if (_temperatureDevice == null)
			{
				// With no bound device the local value is always used, so this branch never falls
				// through to the placeholder.
				result = KeyTouchApplication.UserSettings.BSP_TemperatureLocal.ToString("F1", nfi);
			}
			else
			{
				// The device name selects which indicator holds the reading; any other name leaves
				// result empty, which later becomes the placeholder.
				if (_temperatureDevice.Name == "heat" || _temperatureDevice.Name == "heatAndAC")
				{
					// An empty indicator and one equal to exactly "0" are both treated as having
					// no reading, so the placeholder is shown instead of 0.0.
					if (!string.IsNullOrEmpty(_temperatureDevice.IndicatorsValues["DP_TEMP_ROOM"]) && !string.Equals(_temperatureDevice.IndicatorsValues["DP_TEMP_ROOM"], "0"))
					{
						// double.Parse throws FormatException on non-numeric indicator text, and
						// nothing in this method catches it.
						double temperature = double.Parse(_temperatureDevice.IndicatorsValues["DP_TEMP_ROOM"], nfi);
						result = temperature.ToString("F1", nfi);
					}
				}
				else if (_temperatureDevice.Name == "weather" || _temperatureDevice.Name == "temperature")
				{
					if (!string.IsNullOrEmpty(_temperatureDevice.IndicatorsValues["DP_TEMP_X"]) && !string.Equals(_temperatureDevice.IndicatorsValues["DP_TEMP_X"], "0"))
					{
						double temperature = double.Parse(_temperatureDevice.IndicatorsValues["DP_TEMP_X"], nfi);
						result = temperature.ToString("F1", nfi);
					}
				}
			}

			// The Fahrenheit path works from the Celsius text built above, parsing it again as a
			// float with the same culture format.
			if (KeyTouchApplication.UserSettings.TemperatureUnit == TempUnit.F)
			{
				// Set unit to fahrenheit
				if (string.IsNullOrEmpty(result))
				{
					// The placeholder uses the culture's decimal separator, giving "--.-" or
					// "--,-" before the unit suffix.
					result = string.Format("--{0}-", KeyTouchApplication.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
				else
				{
					// The formatting of the converted value is left to ConvertionHelper, which
					// receives the same culture format.
					result = ConvertionHelper.CelsiusToFahrenheit(float.Parse(result, nfi), nfi);
				}

				result += "°F";
			}
			else
			{
				if (string.IsNullOrEmpty(result))
				{
					// Same placeholder as the Fahrenheit branch, followed by the Celsius unit.
					result = String.Format("--{0}-", KeyTouchApplication.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}

				result += "°C";
			}

			return result;
		}

		#endregion Private methods

		/// <summary>
		/// Initialize widgets
		/// </summary>
		public override void InitializeWidgets()
		{
			#region Create images
			
			// Loads the four skin images through ResourceManager and stores their sizes once, so
			// Draw can lay out from the stored sizes; the constructor calls this after
			// AbsoluteBounds is set.
			_imgHeader = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "topBar.png");
			_imgHeaderSize = _imgHeader.Size;

			_imgTime = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "calendarBackground.png");
			_imgTimeSize = _imgTime.Size;

			_imgTimeCache = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "calendarCacheHour.png");
			_imgTimeCacheSize = _imgTimeCache.Size;

			_imgTrivialCommand = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "bt_QuickSwitch.png");
			_imgTrivialCommandSize = _imgTrivialCommand.Size;

			#endregion

			// This grey is used only for the temperature text.
			_colorTemperature = Color.FromArgb(150, 150, 150);

			// Initialize fonts
			_fontDate = new Font("Arial", 16.0f, FontStyle.Regular);
			// Landscape and portrait sizes apply to the hour and minute digits of the calendar
			// layout; _tCfontTime is the smaller clock font of the quick-access layout.
			_fontTimeLandscape = new Font("Arial", 75.0f, FontStyle.Regular);
			_fontTimePortrait = new Font("Arial", 65.0f, FontStyle.Regular);
			_tCfontTime = new Font("Arial", 50.0f, FontStyle.Regular);
			_fontTemperature = new Font("Arial", 30.0f, FontStyle.Regular);
			_fontAmPm = new Font("Arial", 30.0f, FontStyle.Regular);

			// Enable the timer to refresh
			_timerRefreshTime = new System.Windows.Forms.Timer { Interval = 5000, Enabled = true };
			// The Windows Forms timer ticks on the UI thread every 5000 ms, so the clock text lags
			// the real minute by at most about 5 s.
			_timerRefreshTime.Tick += TimerTick;

			// Leave sleep mode
			_timerOutSleep = new System.Threading.Timer(timerState => TimerOutSleepTick(), null, Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Runs either as the callback of _timerOutSleep, which was created disarmed with
		/// Timeout.Infinite, or directly from OnMouseDown; it clears _timerRunning and disarms the
		/// timer so a later tap can arm it again.
		/// </summary>
		private void TimerOutSleepTick()
		{
			// Stop the timer
			_timerRunning = false;
			_timerOutSleep.Change(Timeout.Infinite, Timeout.Infinite);

			// Copying the delegate to a local keeps the null check and the call on the same
			// delegate even if the last subscriber detaches in between.
			EventHandler<EventArgs> switchMode = OutOfSleep;
			// The mode check stops the event when the application has already left Sleep during
			// the 2 s delay.
			if (switchMode != null && KeyTouchApplication.ApplicationMode == ApplicationMode.Sleep)
			{
				switchMode(null, new EventArgs());
			}
		}

		/// <summary>
		/// The 5 s tick only asks for a redraw; the text changes because Draw reads the current
		/// system time each time.
		/// </summary>
		private void TimerTick(object sender, EventArgs e)
		{
			// Simply invalidate the desktop to refresh for date and time
			Refresh();
		}

		/// <summary>
		/// Refresh the desktop.
		/// </summary>
		public override void Refresh()
		{
			// Outside Sleep nothing is invalidated, so timer ticks and device events produce no
			// drawing.
			if (KeyTouchApplication.ApplicationMode == ApplicationMode.Sleep)
			{
				KeyTouchApplication.Desktop.DesktopInvalidate();
			}
		}

		/// <summary>
		/// For each widget, check if the mouse click occurs in the widget area
		/// </summary>
		protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
		{
			// exitSleep becomes true only when the tap lands below the header band and the trivial
			// command has been called.
			bool exitSleep = false;
			// Check if current screensaver
			if (e == null) { isScreensaverQA = false; }

			// The first real tap, when a trivial command is configured and the quick-access view
			// is not yet shown, only switches to that view and returns without leaving sleep.
			if (e != null && !isScreensaverQA && KeyTouchApplication.UserSettings.TrivialCommand && KeyTouchApplication.UserSettings.TrivialCommandId != 0)
			{
				isScreensaverQA = true;
				Refresh();
				return;
			}
			// Tap thresholds per layout: landscape Seven needs Y above 60, portrait Seven above
			// 50, and Eight in either orientation above 54. Example: Y=55 calls the command on
			// Eight but not on landscape Seven. Other combinations never call it.
			ApplicationOrientation orientation = KeyTouchApplication.UserSettings.CurrentOrientation;
			ApplicationResolution resolution = KeyTouchApplication.UserSettings.CurrentResolution;
			if (e != null)
			{
				if (orientation == ApplicationOrientation.Landscape && resolution == ApplicationResolution.Seven)
				{
					if (e.Y > 60)
					{
						exitSleep = true;
						KeyTouchApplication.Desktop.CallTrivialCommand();
					}
				}
				else if (orientation == ApplicationOrientation.Portrait && resolution == ApplicationResolution.Seven)
				{
					if (e.Y > 50)
					{
						exitSleep = true;
						KeyTouchApplication.Desktop.CallTrivialCommand();
					}
				}
				else if (resolution == ApplicationResolution.Eight)
				{
					if (e.Y > 54)
					{
						exitSleep = true;
						KeyTouchApplication.Desktop.CallTrivialCommand();
					}
				}
			}

			// The delayed exit applies only when ScreenSaverOutTimer is above zero and the command
			// fired; the delay itself is the fixed 2000 ms below, not the setting's value.
			if (KeyTouchApplication.UserSettings.ScreenSaverOutTimer > 0 && KeyTouchApplication.UserSettings.TrivialCommand && KeyTouchApplication.UserSettings.TrivialCommandId != 0 && exitSleep != false)
			{
				// While the timer is armed, more qualifying taps neither re-arm nor extend it.
				if (!_timerRunning)
				{
					_timerRunning = true;
					// Start the timer to reset the screen saver state
					try
					{
						// Change throws ObjectDisposedException once the timer is disposed; the
						// exception is swallowed, so such a tap leaves the widget in sleep.
						_timerOutSleep.Change(2000, Timeout.Infinite);
					}
					catch (ObjectDisposedException)
					{
					}
				}
			}
			else if (!_timerRunning || e != null)
			{
				// Leaves sleep at once in every other case with real event args, for example a tap
				// in the header band of the quick-access view, or the trivial command fired with
				// ScreenSaverOutTimer at 0. A null tap leaves sleep only when no delayed exit is
				// pending.
				TimerOutSleepTick();
			}
		}

		/// <summary>
		/// centerX and centerY start as the full Width and Height and are then reused as layout
		/// values; in the landscape quick-access layout they are overwritten with half-width and
		/// button-top values.
		/// </summary>
		public override void Draw(Graphics gx)
		{
			if (CanDraw && !KeyTouchApplication.CleanScreenInProgress)
			{
				int centerX = Width;
				int centerY = Height;

				if (isScreensaverQA)
				{
					// The configuration is tested again; if the trivial command was cleared after
					// the view was entered, the calendar layout below is drawn instead.
					if (KeyTouchApplication.UserSettings.TrivialCommand && KeyTouchApplication.UserSettings.TrivialCommandId != 0)
					{
						if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
						{
							// The left half holds the clock text and the right half holds the
							// button. Example: 800x480 with a 200x200 button gives centerX 400,
							// centerY 140, button at x 500.
							centerX = (int)(centerX * 0.5);
							centerY = (centerY - _imgTrivialCommandSize.Height) / 2;

							_imgTrivialCommand.Draw(gx, centerX + ((centerX - _imgTrivialCommandSize.Width) / 2), centerY, _imgTrivialCommandSize.Width, _imgTrivialCommandSize.Height);

							// 24- or 12-hour digits depending on the setting; an am/pm suffix is
							// added only for 12-hour time with the English date format.
							string timeText = KeyTouchApplication.UserSettings.TimeFormat != TimeFormat.H12 ? KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("HH:mm") : KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("hh:mm");
							string amPmText = string.Empty;

							if (KeyTouchApplication.UserSettings.TimeFormat == TimeFormat.H12 && KeyTouchApplication.UserSettings.DateFormat == DateFormat.English)
							{
								// The suffix comes from the translation culture and is lowercased.
								amPmText = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("tt", CultureInfo.GetCultureInfo(KeyTouchApplication.Translation.KtouchCultureInfo)).ToLower();
							}

							string hourString = timeText;
							string s = amPmText;
							Size timeSize = gx.MeasureString(hourString, _tCfontTime).ToSize();
							Size amPmSize = gx.MeasureString(s, _fontAmPm).ToSize();

							using (Brush brush = new SolidBrush(Color.White))
							{
								// Time and suffix are centred as one run in the left half, and the
								// suffix bottom sits 8 px above the time's bottom. Example: width
								// 400, time 130, suffix 40 gives x 115 and suffix x 245.
								gx.DrawString(hourString, _tCfontTime, brush, (centerX - timeSize.Width -amPmSize.Width) / 2, centerY);
								gx.DrawString(s, _fontAmPm, brush, (centerX - timeSize.Width - amPmSize.Width) / 2 + timeSize.Width, centerY + timeSize.Height - amPmSize.Height - 8);
							}

							string date = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("ddd d MMM yyyy", KeyTouchApplication.CurrentCulture).ToLower();
							Size sizeDateText = gx.MeasureString(date, _fontDate).ToSize();
							using (Brush brush = new SolidBrush(Color.White))
							{
								// The date starts 10 px above the bottom of the time text, within
								// its line spacing.
								gx.DrawString(date, _fontDate, brush, (centerX - sizeDateText.Width) / 2, centerY + timeSize.Height - 10);
							}

							string temperatureText = GetTemperature();
							Size sizeTemperatureText = gx.MeasureString(temperatureText, _fontTemperature).ToSize();
							using (Brush brush = new SolidBrush(_colorTemperature))
							{
								// The temperature's bottom edge lines up with the bottom edge of
								// the button.
								gx.DrawString(temperatureText, _fontTemperature, brush, (centerX - sizeTemperatureText.Width) / 2, centerY + _imgTrivialCommandSize.Height - sizeTemperatureText.Height);
							}
						}
						else
						{	// Portrait
							// Portrait stacks time, date and temperature from 20 px down across
							// the full width and centres the button in the lower half.
							centerY = (int)(Height * 0.5);
							int top = 20;
							string timeText = KeyTouchApplication.UserSettings.TimeFormat != TimeFormat.H12 ? KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("HH:mm") : KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("hh:mm");
							string amPmText = string.Empty;

							if (KeyTouchApplication.UserSettings.TimeFormat == TimeFormat.H12 && KeyTouchApplication.UserSettings.DateFormat == DateFormat.English)
							{
								amPmText = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("tt", CultureInfo.GetCultureInfo(KeyTouchApplication.Translation.KtouchCultureInfo)).ToLower();
							}

							string hourString = timeText;
							string s = amPmText;
							Size timeSize = gx.MeasureString(hourString, _tCfontTime).ToSize();
							Size amPmSize = gx.MeasureString(s, _fontAmPm).ToSize();

							using (Brush brush = new SolidBrush(Color.White))
							{
								gx.DrawString(hourString, _tCfontTime, brush, (centerX - timeSize.Width - amPmSize.Width) / 2, top);
								gx.DrawString(s, _fontAmPm, brush, (centerX - timeSize.Width - amPmSize.Width) / 2 + timeSize.Width, top + timeSize.Height - amPmSize.Height - 8);
							}

							string date = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("ddd d MMM yyyy", KeyTouchApplication.CurrentCulture).ToLower();
							Size sizeDateText = gx.MeasureString(date, _fontDate).ToSize();
							using (Brush brush = new SolidBrush(Color.White))
							{
								gx.DrawString(date, _fontDate, brush, (centerX - sizeDateText.Width) / 2, top + timeSize.Height);
							}

							string temperatureText = GetTemperature();
							Size sizeTemperatureText = gx.MeasureString(temperatureText, _fontTemperature).ToSize();
							using (Brush brush = new SolidBrush(_colorTemperature))
							{
								// The temperature sits 10 px below the date line.
								gx.DrawString(temperatureText, _fontTemperature, brush, (centerX - sizeTemperatureText.Width) / 2, top + timeSize.Height + sizeDateText.Height + 10);
							}

							// The button's y is half the height plus half the remaining space.
							// Example: height 480, button 200 gives centerY 240 and y 260.
							_imgTrivialCommand.Draw(gx, (Width - _imgTrivialCommandSize.Width) / 2, centerY + ((centerY - _imgTrivialCommandSize.Height) / 2), _imgTrivialCommandSize.Width, _imgTrivialCommandSize.Height);
						}
					}
					else
					{
						// LCD Normal
						_imgHeader.Draw(gx, 0, 0, _imgHeaderSize.Width, _imgHeaderSize.Height);

						// The calendar image is centred on the whole widget; the stored position
						// anchors the digits, suffix and temperature drawn after it.
						_imgTimeCoordinates.X = (centerX - _imgTimeSize.Width) / 2;
						_imgTimeCoordinates.Y = (centerY - _imgTimeSize.Height) / 2;

						// Time
						_imgTime.Draw(gx, _imgTimeCoordinates.X, _imgTimeCoordinates.Y, _imgTimeSize.Width, _imgTimeSize.Height);

						// Date
						string date = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("ddd d MMM yyyy", KeyTouchApplication.CurrentCulture).ToLower();
						Size sizeDateText = gx.MeasureString(date, _fontDate).ToSize();
						using (Brush brush = new SolidBrush(Color.White))
						{
							// The date is centred horizontally and vertically within the header
							// bar.
							gx.DrawString(date, _fontDate, brush, (centerX - sizeDateText.Width) / 2, (_imgHeaderSize.Height - sizeDateText.Height) / 2);
						}

						Font fontTime = _fontTimeLandscape;

						// Modify size depending on the orientation
						if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
						{
							fontTime = _fontTimePortrait;
						}

						// Hour
						string hourString = KeyTouchApplication.UserSettings.TimeFormat != TimeFormat.H12 ? KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("HH") : KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("hh");
						Size timeSize = gx.MeasureString(hourString, fontTime).ToSize();
						using (Brush brush = new SolidBrush(Color.Black))
						{
							// The hour is centred in the image's left half, (W-10)/2 wide, nudged
							// 2 px left and 6 px down. Example: W=300 and text width 80 gives x =
							// X+30.
							gx.DrawString(hourString, fontTime, brush, _imgTimeCoordinates.X - 2 + (((_imgTimeSize.Width - 10) / 2) - timeSize.Width) / 2, _imgTimeCoordinates.Y + 6 + (_imgTimeSize.Height - timeSize.Height) / 2);
						}

						// Minute
						string minuteString = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("mm");
						Size minuteSize = gx.MeasureString(minuteString, fontTime).ToSize();
						using (Brush brush = new SolidBrush(Color.Black))
						{
							// The minute is centred in the right half, which starts 10 px past the
							// image's middle.
							gx.DrawString(minuteString, fontTime, brush, _imgTimeCoordinates.X - 2 + (_imgTimeSize.Width / 2) + 10 + (((_imgTimeSize.Width - 10) / 2) - minuteSize.Width) / 2, _imgTimeCoordinates.Y + 6 + (_imgTimeSize.Height - minuteSize.Height) / 2);
						}

						// Am/pm to the side
						string timeSuffixe = string.Empty;

						// Unlike the quick-access layout, this suffix appears for any 12-hour
						// setting regardless of date format.
						if (KeyTouchApplication.UserSettings.TimeFormat == TimeFormat.H12)
						{
							timeSuffixe = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("tt", CultureInfo.GetCultureInfo(KeyTouchApplication.Translation.KtouchCultureInfo)).ToLower();
						}

						Size timeSuffixeSize = gx.MeasureString(timeSuffixe, _fontAmPm).ToSize();
						using (Brush brush = new SolidBrush(Color.White))
						{
							// If the suffix placed 5 px right of the image would pass the widget's
							// right edge, it moves below the image, right-aligned about 4 px past
							// its edge. Example: width 272, image 250: 11+250+5+30=296 > 272, so
							// it goes below.
							if (((centerX - _imgTimeSize.Width) / 2) + _imgTimeSize.Width + 5 + timeSuffixeSize.Width > centerX)
							{
								gx.DrawString(timeSuffixe, _fontAmPm, brush, (centerX - _imgTimeSize.Width) / 2 + _imgTimeSize.Width - timeSuffixeSize.Width + 4, _imgTimeCoordinates.Y + 4 + _imgTimeSize.Height);
							}
							else
							{
								gx.DrawString(timeSuffixe, _fontAmPm, brush, (centerX - _imgTimeSize.Width) / 2 + _imgTimeSize.Width + 5, _imgTimeCoordinates.Y + 10 + _imgTimeSize.Height - timeSuffixeSize.Height);
							}
						}

						// Time cache
						_imgTimeCache.Draw(gx, (centerX - _imgTimeCacheSize.Width) / 2, (centerY - _imgTimeCacheSize.Height) / 2, _imgTimeCacheSize.Width, _imgTimeCacheSize.Height);

						// The hour cache drawn just before is painted over the digits. The
						// temperature is centred in the gap under the image. Example: Y=100,
						// H=200, height 480, text 40 gives y = 300 + (480-300-40)/2 = 370.
						string temperatureText = GetTemperature();
						Size sizeTemperatureText = gx.MeasureString(temperatureText, _fontTemperature).ToSize();
						using (Brush brush = new SolidBrush(_colorTemperature))
						{
							gx.DrawString(temperatureText, _fontTemperature, brush, (centerX - sizeTemperatureText.Width) / 2, _imgTimeCoordinates.Y + _imgTimeSize.Height + (centerY - (_imgTimeCoordinates.Y + _imgTimeSize.Height) - sizeTemperatureText.Height) / 2);
						}
					}
				}
				else
				{
					// Modes other than the three handled here draw nothing.
					switch (KeyTouchApplication.UserSettings.ScreenSaverMode)
					{
						// Black fills the widget's whole bounds with the stored black brush.
						case ScreenSaverMode.Black:
							// Background is entirely in black
							gx.FillRectangle(_brush, AbsoluteBounds);
							break;
						case ScreenSaverMode.Image:
							#region Choose image
							// Lookup order is the stock folder, then the custom folder, then the
							// per-device folder, then the default wallpaper; each found image is
							// stretched to the current screen width and height.
							if (File.Exists(KeyTouchApplication.ScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage))
							{
								this.currentImg = ResourceManager.GetAlphaImage(KeyTouchApplication.ScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
								this.currentImg.Draw(gx, 0, 0, KeyTouchApplication.UserSettings.CurrentWidth, KeyTouchApplication.UserSettings.CurrentHeight);
							}
							else if (File.Exists(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage))
							{
								this.currentImg = ResourceManager.GetAlphaImage(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
								this.currentImg.Draw(gx, 0, 0, KeyTouchApplication.UserSettings.CurrentWidth, KeyTouchApplication.UserSettings.CurrentHeight);
							}
							else
							{
								// The custom path was just found missing, so the copy writes a new
								// file, and later draws find the image at the custom-folder step.
								if (File.Exists(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + KeyTouchApplication.UserSettings.ScreenSaverImage))
								{
									//Copy file from custom/screensaver_files to custom/screensaver
									File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + KeyTouchApplication.UserSettings.ScreenSaverImage, KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);

									//Draw
									this.currentImg = ResourceManager.GetAlphaImage(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + KeyTouchApplication.UserSettings.ScreenSaverImage);
									this.currentImg.Draw(gx, 0, 0, KeyTouchApplication.UserSettings.CurrentWidth, KeyTouchApplication.UserSettings.CurrentHeight);
								}
								else 
								{
									//Draw default wallpaper
									gx.DrawImage(ResourceManager.DefaultWallpaper, 0, 0);
								}
							}
							#endregion
							break;
						// This mode draws the same calendar layout as the quick-access fallback
						// above, with the same offsets, so a layout change has to be made in both
						// places.
						case ScreenSaverMode.DateTime:
							#region Date and Time
							// Header
							_imgHeader.Draw(gx, 0, 0, _imgHeaderSize.Width, _imgHeaderSize.Height);

							_imgTimeCoordinates.X = (centerX - _imgTimeSize.Width) / 2;
							_imgTimeCoordinates.Y = (centerY - _imgTimeSize.Height) / 2;

							// Time
							_imgTime.Draw(gx, _imgTimeCoordinates.X, _imgTimeCoordinates.Y, _imgTimeSize.Width, _imgTimeSize.Height);

							// Date
							string dateString = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("ddd d MMM yyyy", KeyTouchApplication.CurrentCulture).ToLower();
							Size sizeDateText = gx.MeasureString(dateString, _fontDate).ToSize();
							using (Brush brush = new SolidBrush(Color.White))
							{
								gx.DrawString(dateString, _fontDate, brush, (centerX - sizeDateText.Width) / 2, (_imgHeaderSize.Height - sizeDateText.Height) / 2);
							}

							Font fontTime = _fontTimeLandscape;

							// Modify size depending on the orientation
							if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
							{
								fontTime = _fontTimePortrait;
							}

							// Hour
							string hourString = KeyTouchApplication.UserSettings.TimeFormat != TimeFormat.H12 ? KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("HH") : KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("hh");
							Size timeSize = gx.MeasureString(hourString, fontTime).ToSize();
							using (Brush brush = new SolidBrush(Color.Black))
							{
								gx.DrawString(hourString, fontTime, brush, _imgTimeCoordinates.X - 2 + (((_imgTimeSize.Width - 10) / 2) - timeSize.Width) / 2, _imgTimeCoordinates.Y + 6 + (_imgTimeSize.Height - timeSize.Height) / 2);
							}

							// Minutes
							string mnutesString = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("mm");
							Size minuteSize = gx.MeasureString(mnutesString, fontTime).ToSize();
							using (Brush brush = new SolidBrush(Color.Black))
							{
								gx.DrawString(mnutesString, fontTime, brush, _imgTimeCoordinates.X - 2 + (_imgTimeSize.Width / 2) + 10 + (((_imgTimeSize.Width - 10) / 2) - minuteSize.Width) / 2, _imgTimeCoordinates.Y + 6 + (_imgTimeSize.Height - minuteSize.Height) / 2);
							}

							// Display suffixe am/pm to the side
							string amPmString = string.Empty;
							if (KeyTouchApplication.UserSettings.TimeFormat == TimeFormat.H12)
							{
								amPmString = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.ToString("tt", CultureInfo.GetCultureInfo(KeyTouchApplication.Translation.KtouchCultureInfo)).ToLower();
							}

							Size amPmSize = gx.MeasureString(amPmString, _fontAmPm).ToSize();
							using (Brush brush = new SolidBrush(Color.White))
							{
								// Same overflow rule as the fallback layout: below the image when
								// the suffix would cross the right edge, beside it otherwise.
								if (((centerX - _imgTimeSize.Width) / 2) + _imgTimeSize.Width + 5 + amPmSize.Width > centerX) // if width is exceeded
								{
									gx.DrawString(amPmString, _fontAmPm, brush, (centerX - _imgTimeSize.Width) / 2 + _imgTimeSize.Width - amPmSize.Width + 4, _imgTimeCoordinates.Y + 4 + _imgTimeSize.Height);
								}
								else
								{
									gx.DrawString(amPmString, _fontAmPm, brush, (centerX - _imgTimeSize.Width) / 2 + _imgTimeSize.Width + 5, _imgTimeCoordinates.Y + 10 + _imgTimeSize.Height - amPmSize.Height);
								}
							}

							// Time cache
							_imgTimeCache.Draw(gx, (centerX - _imgTimeCacheSize.Width) / 2, (centerY - _imgTimeCacheSize.Height) / 2, _imgTimeCacheSize.Width, _imgTimeCacheSize.Height);

							// Temperature
							string temperatureText = GetTemperature();
							Size sizeTemperatureText = gx.MeasureString(temperatureText, _fontTemperature).ToSize();
							using (Brush brush = new SolidBrush(_colorTemperature))
							{
								gx.DrawString(temperatureText, _fontTemperature, brush, (centerX - sizeTemperatureText.Width) / 2, _imgTimeCoordinates.Y + _imgTimeSize.Height + (centerY - (_imgTimeCoordinates.Y + _imgTimeSize.Height) - sizeTemperatureText.Height) / 2);
							}
							#endregion
							break;
					}
				}
			}
		}

		/// <summary>
		/// Returns true when the custom image has the same MD5 as its same-named copy in the 5P, 5L
		/// or 8L subfolder of the custom folder; it returns false if the custom file is absent. A
		/// missing subfolder file makes FileEquals throw, which the catch-all in checkScreensaver
		/// absorbs.
		/// </summary>
		private bool isScreenSaverScale()
		{
			string fichierAvecAlpha = KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage;
			string nomFichier = KeyTouchApplication.UserSettings.ScreenSaverImage;
			bool isSameFile = false;
			if (File.Exists(fichierAvecAlpha))
			{
				// The subfolders are tried in order and the first match settles the result.
				if (FileEquals(fichierAvecAlpha, KeyTouchApplication.CustomScreenSaverDirectory + "5P\\" + nomFichier))
				{
					isSameFile = true;
				}
				else if (FileEquals(fichierAvecAlpha, KeyTouchApplication.CustomScreenSaverDirectory + "5L\\" + nomFichier))
				{
					isSameFile = true;
				}
				else if (FileEquals(fichierAvecAlpha, KeyTouchApplication.CustomScreenSaverDirectory + "8L\\" + nomFichier))
				{
					isSameFile = true;
				}
			}

			return isSameFile;
		}

		//Référence : http://support.microsoft.com/kb/320348/fr
		private bool FileEquals(string filepath1, string filepath2)
		{
			// Hashes each file with MD5 and compares the two 16-byte digests byte by byte; equal
			// holds only when the loop reaches the end with no difference.
			bool equal;
			using (FileStream fs1 = new FileStream(filepath1, FileMode.Open, FileAccess.Read))
			using (FileStream fs2 = new FileStream(filepath2, FileMode.Open, FileAccess.Read))
			{
				byte[] firstHash;
				// ComputeHash reads the stream to its end, and Hash returns the digest it just
				// computed.
				using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider()) { md5.ComputeHash(fs1); firstHash = md5.Hash; }
				byte[] secondHash;
				using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider()) { md5.ComputeHash(fs2); secondHash = md5.Hash; }

				int i;
				for (i = 0; i < firstHash.Length; i++)
				{
					if (firstHash[i] != secondHash[i])
						break;
				}
				if (i == firstHash.Length)
				{
					equal = true;
				}
				else
				{
					equal = false;
				}
			}
			return equal;
		}

		public override void Dispose()
		{
			// Detaching from the static event keeps the application from calling into this widget
			// after disposal.
			KeyTouchApplication.ApplicationModeChanged -= KeyTouchApplicationApplicationModeChanged;
			if (this.currentImg != null)
			{
				this.currentImg = null;
			}
			// A new bitmap of the same size replaces the desktop back buffer, so the last frame
			// drawn by the screen saver is no longer in it.
			KeyTouchApplication.Desktop.BackBuffer = new Bitmap(KeyTouchApplication.Desktop.BackBuffer.Width, KeyTouchApplication.Desktop.BackBuffer.Height);
			base.Dispose();
		}

		/// <summary>
		/// When the custom image's width does not match the layout, it is replaced. The expected
		/// width is 800 on resolution Eight, 272 in portrait, and 420 in landscape Seven. The
		/// replacement is the same-named file from the per-device folder if isScreenSaverScale
		/// matched, otherwise the one under "Expanded". Any error is swallowed; if the delete
		/// succeeds and the copy fails, Draw later falls back to the per-device folder.
		/// </summary>
		public void checkScreensaver()
		{
			if (File.Exists(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage))
			{
				// Building the bitmap from bytes in memory keeps the file from staying open, so it
				// can be deleted below.
				Bitmap img = new Bitmap(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage)));
				// Resolution Eight is tested first, so a portrait layout on Eight also expects
				// 800.
				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && img.Width != 800)
				{
					img.Dispose();
					img = null;
					// The path's image is removed from ResourceManager before the file behind it
					// is replaced.
					ResourceManager.RemoveAlphaImage(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
					try
					{
						if (isScreenSaverScale())
						{
							File.Delete(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
							File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + KeyTouchApplication.UserSettings.ScreenSaverImage, KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
						}
						else
						{
							File.Delete(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
							File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + "Expanded\\" + KeyTouchApplication.UserSettings.ScreenSaverImage, KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
						}
					}
					catch
					{ }
				}
				else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && img.Width != 272)
				{
					img.Dispose();
					img = null;
					ResourceManager.RemoveAlphaImage(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
					try
					{
						if (isScreenSaverScale())
						{
							File.Delete(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
							File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + KeyTouchApplication.UserSettings.ScreenSaverImage, KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
						}
						else
						{
							File.Delete(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
							File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + "Expanded\\" + KeyTouchApplication.UserSettings.ScreenSaverImage, KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
						}
					}
					catch
					{ }
				}
				else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven && img.Width != 420)
				{
					img.Dispose();
					img = null;
					ResourceManager.RemoveAlphaImage(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
					try
					{
						if (isScreenSaverScale())
						{
							File.Delete(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
							File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + KeyTouchApplication.UserSettings.ScreenSaverImage, KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
						}
						else
						{
							File.Delete(KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
							File.Copy(KeyTouchApplication.CustomScreenSaverDirectoryForDevice + "Expanded\\" + KeyTouchApplication.UserSettings.ScreenSaverImage, KeyTouchApplication.CustomScreenSaverDirectory + KeyTouchApplication.UserSettings.ScreenSaverImage);
						}
					}
					catch
					{ }
				}
				else
				{
					img.Dispose();
					img = null;
					// L'image en custom est la bonne taille et a déjà été écrasée
				}
				if (img != null) { img.Dispose(); }
			}
		}
	}
}

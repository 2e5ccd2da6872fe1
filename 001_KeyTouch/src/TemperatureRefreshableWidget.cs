/*
 * Shows a temperature reading, with its unit, from a selected device as text in the footer.
 * Setting TemperatureDevice moves the state listener to the new device and seeds the last value
 * from its indicators; each state change stores the new value and rebuilds the text. RefreshValue
 * parses the stored value with French number rules, formats one decimal in the app's culture, and
 * converts to Fahrenheit when the settings ask for it.
 */
using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
	public sealed class TemperatureRefreshableWidget : RefreshableWidget, Device.IStateListener
	{
		#region Fields
		private string _temperature;
		private string _lastTemperatureStateValue;
		private Device _temperatureDevice;
		#endregion

		#region Properties
		/// <summary>
		/// Changing the device clears the last value, so the text shows dashes until the new device
		/// reports.
		/// </summary>
		public Device TemperatureDevice
		{
			get
			{
				return _temperatureDevice;
			}
			set
			{
				if (_temperatureDevice != null)
					_temperatureDevice.removeStateListener(this);
				_temperatureDevice = value;
				_lastTemperatureStateValue = null;
				if (value != null)
				{
					// Heating devices read "DP_TEMP_ROOM", others "DP_TEMP_X", only once the
					// device has changed state at least once.
					if (_temperatureDevice.stateChangedAtLeastOnce)
					{
						if (_temperatureDevice.Descriptor.CategoryName == "Heating")
						{
							_lastTemperatureStateValue = _temperatureDevice.IndicatorsValues["DP_TEMP_ROOM"];
						}
						else
						{
							_lastTemperatureStateValue = _temperatureDevice.IndicatorsValues["DP_TEMP_X"];
						}
					}
					_temperatureDevice.addStateListener(this);
				}
			}
		}
		#endregion

		#region Constructor / Destructor
		public TemperatureRefreshableWidget():base(1000)
		{
			ForeColor = Color.White;
			InitializeWidgets();
		}
		#endregion

		#region Methods
		public void stateChanged(Device device, StateChangedEventArgs scea)
		{
			_lastTemperatureStateValue = scea.CurrentValue;
			RefreshValue();
		}

		public void RefreshValue()
		{
			string temperature = "--.-";
			string temperatureUnit = "°C";

			try {
				string hisCulture = KeyTouchApplication.CurrentCulture.ToString();

				// Placeholder follows the culture's decimal separator: "--.-" for "en-" cultures,
				// "--,-" otherwise.
				temperature = hisCulture.StartsWith("en-") ? "--.-" : "--,-";
				if (!string.IsNullOrEmpty(_lastTemperatureStateValue))
				{
					// Stored values use a comma decimal; e.g. "21,46" parses to 21.46 and prints
					// "21.5" in an English culture.
					temperature = double.Parse(_lastTemperatureStateValue, System.Globalization.CultureInfo.GetCultureInfo("fr-FR")).ToString("F1", KeyTouchApplication.CurrentCulture);
				}
			} catch {
				temperature = "--.-";
			}

			try {
				// Converts when Fahrenheit is chosen and the device's first indicator is in
				// Celsius, or no device is set; an empty value keeps the dashes but shows °F.
				if (KeyTouchApplication.UserSettings.TemperatureUnit == TempUnit.F &&
				    (_temperatureDevice != null &&
				     ((_temperatureDevice.Descriptor.Indicators[0] as ValueIndicatorDescriptor).Unit == "Temperature.Celsius") ||
				     _temperatureDevice == null)) {
					temperatureUnit = "°F";
					if (!string.IsNullOrEmpty(_lastTemperatureStateValue))
					{
						temperature = ConvertionHelper.CelsiusToFahrenheit(float.Parse(temperature, KeyTouchApplication.CurrentCulture), KeyTouchApplication.CurrentCulture);
					}
				}
			} catch {
				temperatureUnit = "°C";
			}

			_temperature = string.Format("{0}{1}", temperature, temperatureUnit);
			// Calls the base implementation directly, so the override below does not loop back
			// here.
			base.RefreshValue(this, null);
		}

		protected override void RefreshValue(object sender, System.EventArgs e)
		{
			RefreshValue();
		}

		public override void InitializeWidgets()
		{
			using (var g = CreateGraphics()) {
				using (var font = new Font("Arial", 10, FontStyle.Bold)) {
					// Sizes the widget to six digits in the same font Draw uses.
					var size = g.MeasureString("000000", font).ToSize();

					Width = size.Width;
					Height = size.Height;
				}
			}

			RefreshTemperatureDevice();

			RefreshValue();
		}

		public void RefreshTemperatureDevice()
		{
			// A positive setting is a device id; when no device matches, the current device is
			// kept.
			if (KeyTouchApplication.UserSettings.Temperature > 0)
			{
				foreach (Device device in KeyTouchApplication.UserSettings.Devices)
				{
					if (device.DeviceId == KeyTouchApplication.UserSettings.Temperature)
					{
						TemperatureDevice = device;
						break;
					}
				}
			}
			else
			{
				TemperatureDevice = null;
			}
			
		}
		
		#region Drawing
		public override void Draw(Graphics gx)
		{
			if (CanDraw && !KeyTouchApplication.Desktop.IsInCleaningScreen)
			{
				using (Brush fontColorBrush = new SolidBrush(Color.FromArgb(173, 173, 173)))
					using(Font fontMeteo = new Font("Arial", 10, FontStyle.Bold))
						gx.DrawString(_temperature, fontMeteo, fontColorBrush, AbsoluteBounds.X, AbsoluteBounds.Y);
			}
		}
		#endregion
		
		public void ResetTemperatureValue()
		{
			_temperature = null;
		}

		public override void Dispose()
		{
			if (_temperatureDevice != null)
				_temperatureDevice.removeStateListener(this);
			base.Dispose();
		}
		#endregion
	}
}

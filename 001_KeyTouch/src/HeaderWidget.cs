using System;
using System.Drawing;
using System.Collections.Generic;
using KnxLinking;

namespace Braroren.KeyTouch
{
	public sealed class HeaderWidget : Widget
	{
		/// <summary>
		/// Occurs when [back pressed].
		/// </summary>
		public event EventHandler BackPressed;
		/// <summary>
		/// Occurs when [user settings pressed].
		/// </summary>
		public event EventHandler UserSettingsPressed;

		private ButtonWidget _btnBack;
		private ButtonWidget _btnUserSettings;
		private readonly AlphaImage _backgroundImage;
		private LabelWidget _title;

		private Dictionary<string, AlphaImage> _icons;

		private TemperatureRefreshableWidget _temperature;

		/// <summary>
		/// Gets or sets a value indicating whether this instance is back enabled.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is back enabled; otherwise, <c>false</c>.
		/// </value>
		public bool IsBackEnabled
		{
			get
			{
				return _btnBack.Visible;
			}
			set
			{
				TestMenuImage(TranscoderKNX.theUniqueInstance.UARTBusAvailable);
				if (_btnBack.Visible != value)
				{
					_btnBack.Visible = value;
					this.Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is user settings enabled.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is user settings enabled; otherwise, <c>false</c>.
		/// </value>
		public bool IsUserSettingsEnabled
		{
			get
			{
				return _btnUserSettings.Visible;
			}
			set
			{
				TestMenuImage(TranscoderKNX.theUniqueInstance.UARTBusAvailable);
				if (_btnUserSettings.Visible != value)
				{
					_btnUserSettings.Visible = value;
					this.Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets the title text.
		/// </summary>
		/// <value>The title text.</value>
		public string TitleText
		{
			get
			{
				return _title.Text;
			}
			set
			{
				_title.Text = value;
				if (_title.RelativeTop != (Height - _title.Height) / 2)
				{
					_title.RelativeTop = (Height - _title.Height) / 2;
				}
				if (!KeyTouchApplication.SuppressRedraw)
					this.Refresh();
			}
		}
		/// <summary>
		/// Gets or sets the title translation key.
		/// </summary>
		/// <value>
		/// The title translation key.
		/// </value>
		public string TitleTranslationKey
		{
			get
			{
				return _title.TranslationKey;
			}
			set
			{
				if (value != null)
				{
					_title.TranslationKey = value;
					_title.Refresh();
				}
			}
		}
		/// <summary>
		/// Gets or sets the width of the title.
		/// </summary>
		/// <value>
		/// The width of the title.
		/// </value>
		public int TitleWidth
		{
			get
			{
				return _title.AbsoluteBounds.Width;
			}
			set
			{
				_title.Width = value;
			}
		}

		/// <summary>
		/// Gets the title font.
		/// </summary>
		/// <value>
		/// The title font.
		/// </value>
		public Font TitleFont
		{
			get
			{
				return _title.Font;
			}
		}
		/// <summary>
		/// Gets or sets the user settings image.
		/// </summary>
		/// <value>
		/// The user settings image.
		/// </value>
		public AlphaImage UserSettingsImage
		{
			get
			{
				return _btnUserSettings.Background;
			}
			set
			{
				_btnUserSettings.Background = value;
			}
		}

		/// <summary>
		/// Gets the width of the title in runtime.
		/// </summary>
		/// <value>
		/// The width of the title in runtime.
		/// </value>
		public int TitleWidthInRuntime
		{
			get
			{
				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five &&
					KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
				{
					return 170;
				}
				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
				{
					return _temperature.RelativeLeft - _title.RelativeLeft - 5 - 84;
				}
				else if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
				{
					return _btnUserSettings.AbsoluteBounds.X - _title.RelativeLeft - 5;
				}
				else
				{
					return _btnUserSettings.AbsoluteBounds.X - _title.RelativeLeft - 5 - 84;
				}
			}
		}

		/// <summary>
		/// Gets the width of the title in user setting.
		/// </summary>
		/// <value>
		/// The width of the title in user setting.
		/// </value>
		public int TitleWidthInUserSetting
		{
			get
			{
				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five &&
					KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
				{
					return 170;
				}
				if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && _temperature != null)
				{
					return _temperature.RelativeLeft - _title.RelativeLeft - 5;
				}
				else
				{
					return _btnUserSettings.AbsoluteBounds.X - _title.RelativeLeft - 5;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HeaderWidget"/> class.
		/// </summary>
		public HeaderWidget()
		{
			// Image background
			_backgroundImage = ResourceManager.GetAlphaImage(StyleSheet.Header.Background);
			Name = ("Header");
			RelativeLocation = new Point(0, 0);
			Size = StyleSheet.Header.Bounds.Size;

			InitializeWidgets();
		}

		/// <summary>
		/// Initializes the widgets.
		/// </summary>
		public override void InitializeWidgets()
		{
			_icons = new Dictionary<string, AlphaImage>();

			_btnBack = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "btBack.png"), StyleSheet.Header.Padding.Left, (Height - ResourceManager.GetAlphaImageSize(KeyTouchApplication.IconsDirectory + "btBack.png").Height) / 2);
			_btnBack.Name = "btnBack";
			_btnBack.MouseDown +=
				(b, d) =>
				{
					IsBackEnabled = false;
					if (BackPressed != null)
					{
						OnBackPressed();
					}
				};
			_btnBack.Visible = false;
			Controls.Add(_btnBack);

			Size imagesize = ResourceManager.GetAlphaImageSize(KeyTouchApplication.IconsDirectory + "menu.png");
			_btnUserSettings = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "menu.png"), Width - imagesize.Width - StyleSheet.Header.Padding.Right, (Height - imagesize.Height) / 2);
			_btnUserSettings.Name = "Header.UserSetting";
			_btnUserSettings.MouseDown +=
				(b, d) =>
				{
					if (UserSettingsPressed != null)
					{
						OnUserSettingsPressed();
					}
				};
			Controls.Add(_btnUserSettings);

			LabelDescriptor ld = LabelDescriptor.Default;
			ld.GraphExpandX = _btnBack.RelativeLeft + _btnBack.Width;
			ld.GraphContractX = _btnBack.RelativeLeft + _btnBack.Width;
			_title = new LabelWidget(ld);
			_title.Font = StyleSheet.Fonts.Arial15R;
			_title.LabelLayout = LabelLayout.Clip;
			_title.Name = ("Title");
			_title.RelativeLocation = new Point(_btnBack.RelativeLeft + _btnBack.Width, ((Height / 2) - (_title.Height / 2)));
			Controls.Add(_title);
			_title.Height += 5;

			if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
			{
				DateRefreshableWidget _date = new DateRefreshableWidget();
				_date.RelativeLeft = _btnUserSettings.RelativeLeft - 10 - _date.Width;
				_date.RelativeTop = (Height - _date.Height) / 2;
				Controls.Add(_date);

				_temperature = new TemperatureRefreshableWidget();
				_temperature.RelativeLeft = _date.RelativeLeft - 10 - _temperature.Width;
				_temperature.RelativeTop = (Height - _temperature.Height) / 2;
				Controls.Add(_temperature);

				_title.Width = _temperature.RelativeLeft - _title.RelativeLeft - 5 - 84;
			}
			else
			{
				_title.Width = _btnUserSettings.AbsoluteBounds.X - _title.RelativeLeft - 5 - 84;
			}

			_title.MouseDown +=
				(b, d) =>
				{
					IsBackEnabled = false;
					OnBackPressed();
				};

			KeyTouchApplication.BusStatusChanged += new EventHandler<BusStatusChangedEventArgs>(BusStatusChanged);
		}

		private void TestMenuImage(bool IsConnected)
		{
			if (IsConnected)
			{
				_btnUserSettings.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "menu.png");
			}
			else
			{
				_btnUserSettings.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "menuNotConnected.png");
			}
			_btnUserSettings.Refresh();
		}

		private void BusStatusChanged(object sender, BusStatusChangedEventArgs e)
		{
			if (e != null)
			{
				KeyTouchApplication.Log("BusStatusChanged, IsConnected : " + e.IsConnected + ", Reason :" + e.DisconnectionCause);
                TestMenuImage(e.IsConnected);
			}
		}

		private void OnBackPressed()
		{
			if (BackPressed != null)
			{
				BackPressed.Invoke(this, new EventArgs());
			}
		}

		private void OnUserSettingsPressed()
		{
			if (UserSettingsPressed != null)
			{
				UserSettingsPressed.Invoke(this, new EventArgs());
			}
		}

		/// <summary>
		/// Adds the icon.
		/// </summary>
		/// <param name="iconName">Name of the icon.</param>
		/// <param name="iconImage">The icon image.</param>
		public void AddIcon(string iconName, string iconImage)
		{
			if (!_icons.ContainsKey(iconName))
			{
				AlphaImage img = ResourceManager.GetAlphaImage(iconImage);
				_icons.Add(iconName, img);
				this.Refresh();
			}
		}

		/// <summary>
		/// Removes the icon.
		/// </summary>
		/// <param name="iconName">Name of the icon.</param>
		public void RemoveIcon(string iconName)
		{
			if (_icons.ContainsKey(iconName) && _icons.ContainsKey(iconName))
			{
				_icons.Remove(iconName);
				this.Refresh();
			}
		}

		/// <summary>
		/// Changes the icon.
		/// </summary>
		/// <param name="iconName">Name of the icon.</param>
		/// <param name="newIconImage">The new icon image.</param>
		public void ChangeIcon(string iconName, string newIconImage)
		{
			if (_icons.ContainsKey(iconName))
			{
				_icons[iconName] = ResourceManager.GetAlphaImage(newIconImage);
				this.Refresh();
			}
			else
			{
				AddIcon(iconName, newIconImage);
			}
		}

		/// <summary>
		/// Clears the icons.
		/// </summary>
		public void ClearIcons()
		{
			_icons.Clear();
		}

		/// <summary>
		/// Presses the back.
		/// </summary>
		public void PressBack()
		{
			IsBackEnabled = false;
			OnBackPressed();
		}

		/// <summary>
		/// Draws the specified gx.
		/// </summary>
		/// <param name="gx">The gx.</param>
		public override void Draw(Graphics gx)
		{
			if (CanDraw)
			{
				// Background
				if (KeyTouchApplication.Desktop != null &&
					!KeyTouchApplication.Desktop.IsInCleaningScreen)
				{
					_backgroundImage.Draw(gx, AbsoluteBounds);
				}
				Rectangle clipRectangle = Rectangle.Round(gx.ClipBounds);

				// Child Widget
				if (Controls != null)
				{
					foreach (Widget widget in Controls)
					{
						Rectangle intersection = Rectangle.Intersect(clipRectangle, widget.AbsoluteBounds);
						if (!intersection.IsEmpty)
						{
							widget.DrawInternal(gx);
						}
					}
				}

				Size size = new Size();
				int endPositionOnRight = 0;

				if (Controls != null)
				{
					switch (StyleSheet.Desktop.Config)
					{
						case ConfigurationType.EightLandscape:
							endPositionOnRight = Controls[Controls.Count - 1].RelativeLeft;
							break;
						case ConfigurationType.FiveLandscape:
						case ConfigurationType.FivePortrait:
							endPositionOnRight = _btnUserSettings.RelativeLeft;
							break;
					}
				}

				int arrowX;

				if (KeyTouchApplication.Desktop != null && KeyTouchApplication.Desktop.DevicesListWidget != null && !KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
				{
					arrowX = endPositionOnRight;

					if (!KeyTouchApplication.Desktop.ShowUserSettings && KeyTouchApplication.ApplicationMode == ApplicationMode.Normal && _icons != null)
					{
						foreach (string iconName in _icons.Keys)
						{
							size = new Size(32, 32);
							if (iconName.Contains("Forcing"))
							{
								arrowX = endPositionOnRight - (10 + size.Width);
							}
							else if (iconName.Contains("MiscellaneousAlarm"))
							{
								arrowX = endPositionOnRight - ((10 + size.Width) * 2);
							}
							else
							{
								arrowX -= (10 + size.Width);
							}
							_icons[iconName].Draw(gx, arrowX, AbsoluteBounds.Top + ((Height / 2) - (size.Height / 2)), size.Width, size.Height);
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the temperature device.
		/// </summary>
		public void RefreshTemperatureDevice()
		{
			if (_temperature != null)
			{
				_temperature.RefreshTemperatureDevice();
			}
		}

		/// <summary>
		/// Resets the temperature value.
		/// </summary>
		public void ResetTemperatureValue()
		{
			if (_temperature != null)
			{
				_temperature.ResetTemperatureValue();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="HeaderWidget"/> is visible.
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
                TestMenuImage(TranscoderKNX.theUniqueInstance.UARTBusAvailable);
				base.Visible = value;
			}
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="T:Widget"/> is reclaimed by garbage collection.
		/// </summary>
		public override void Dispose()
		{
			if (!_isDisposed)
			{
				if (_backgroundImage != null)
				{
					_backgroundImage.Dispose();
				}

				foreach (Widget widget in Controls)
				{
					widget.Dispose();
				}

				KeyTouchApplication.BusStatusChanged -= new EventHandler<BusStatusChangedEventArgs>(BusStatusChanged);
				base.Dispose();
			}
		}

		/// <summary>
		/// Manages the position.
		/// </summary>
		public void ManagePosition()
		{
			Point newLocation = Point.Empty;

			if (!KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded &&
				KeyTouchApplication.Desktop.DevicesListWidget.Visible &&
				KeyTouchApplication.Desktop.DevicesListWidget.SelectedWidgetIndex == 0 &&
				!KeyTouchApplication.Desktop.ShowUserSettings)
			{
				newLocation = new Point(0, StyleSheet.DateTimeBar.Bounds.Height);
				KeyTouchApplication.Desktop.DateTimeBar.Visible = true;
			}
			else
			{
				KeyTouchApplication.Desktop.DateTimeBar.Visible = false;
			}
			KeyTouchApplication.Desktop.Header.RelativeLocation = newLocation;
		}
	}
}

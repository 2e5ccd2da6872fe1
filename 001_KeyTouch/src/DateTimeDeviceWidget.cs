/*
 * Shows a clock device as day, date and hour labels, plus a label with the device's id and name in
 * configuration mode. A background thread calls RefreshDateTimeDisplay once per second. That
 * method moves itself onto the desktop's thread with BeginInvoke and redraws only when the date or
 * the hour and minute have changed. The format and culture come from the user's date and time
 * settings and are rebuilt when those settings or the language change. A device state change
 * writes a new system date and time. Drawing and the two cached contracted bitmaps pick which
 * labels to show from the application mode and from whether the device list is expanded.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Threading;
using System.Timers;

namespace Braroren.KeyTouch
{
	public  class DateTimeDeviceWidget : DeviceWidget
	{
        /// <summary>
        /// Passed to Thread.Sleep, so it is in milliseconds: the refresh loop wakes about once a
        /// second.
        /// </summary>
        private const int c_PERIOD=1000; //period for date hour refresh

        private readonly LabelWidget _dayLabel;
        private readonly LabelWidget _hourLabel;
        private readonly LabelWidget _dateLabel;
        private readonly LabelWidget _configLabel;

        private Thread _threadRefreshTime;
        private bool _isRunning;

        private LabelDescriptor _configDescriptor;
        private LabelDescriptor _dayDescriptor;
        private LabelDescriptor _hourDescriptor;
        private LabelDescriptor _dateDescriptor;
        /// <summary>
        /// Last time shown; it is compared against the next value to decide whether a redraw is
        /// needed.
        /// </summary>
        private DateTime _currentDateTime;
        /// <summary>
        /// Format string for the hour label, together with the culture used to apply it; both are
        /// set by KeyTouchApplication_TimeFormatChange.
        /// </summary>
        private string _hourFormat;
        private string _cultureString;

        /// <summary>
        /// When false, Draw skips all the labels but still draws the move and delete buttons and
        /// the image.
        /// </summary>
        public bool DrawLabelWidget { get; set; }
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // Acts only on a real change; becoming visible triggers a refresh, so a minute
                // missed while hidden is caught up.
                if (base.Visible != value)
                {
                    base.Visible = value;
                    RefreshDateTimeDisplay();
                }
            }
        }

        #region constructor

        /// <summary>
        /// Sealing stops derived classes from replacing the getter, which this constructor reads
        /// when it sizes the labels.
        /// </summary>
        public sealed override BaseDescriptor ExpandableDescriptor
        {
            get { return base.ExpandableDescriptor; }
        }

        public DateTimeDeviceWidget(Device device, int left, int top)
            : base(device, left, top)
        {
            KeyTouchApplication.TimeFormatChange += new System.EventHandler(KeyTouchApplication_TimeFormatChange); 

            _configDescriptor = LabelDescriptor.Default;
            _configDescriptor.GraphContractWidth = ExpandableDescriptor.GraphContractWidth;
            _configDescriptor.GraphExpandWidth = ExpandableDescriptor.GraphExpandWidth;

            _dateDescriptor = LabelDescriptor.Default;
            _dateDescriptor.ContractedFontSize = 12;
            _dateDescriptor.ExpandedFontSize = 16;
            _dateDescriptor.ExpandedLabelAlign = LabelAlign.center;
            _dateDescriptor.ContractedLabelAlign = LabelAlign.left;

            _dayDescriptor = LabelDescriptor.Default;
            _dayDescriptor.ShowOnContractedMode = false;
            _dayDescriptor.ExpandedLabelAlign = LabelAlign.center;
            _dayDescriptor.ContractedLabelAlign = LabelAlign.center;

            _hourDescriptor = LabelDescriptor.Default;
            _hourDescriptor.ExpandedFontSize = 38;
            _hourDescriptor.ContractedFontSize = 27;
            _hourDescriptor.ExpandedLabelAlign = LabelAlign.center;
            _hourDescriptor.ContractedLabelAlign = LabelAlign.center;
            _hourDescriptor.GraphExpandHeight = 60;

            // Portrait is checked first, so the R10 layout applies only in landscape; the last
            // branch is the default landscape layout.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                _configDescriptor.GraphContractX = 4;
                _configDescriptor.GraphContractY = 5;
                _configDescriptor.GraphExpandX = 4;
                _configDescriptor.GraphExpandY = 5;

                _dayDescriptor.GraphExpandY = 100; 
                _dayDescriptor.GraphExpandX = -2;
                _dateDescriptor.GraphExpandY = 267;
                _dateDescriptor.GraphExpandX = -1;
                _dateDescriptor.GraphContractY = 7;
                _dateDescriptor.GraphContractX = 6;
                _hourDescriptor.GraphContractY = 60;
                _hourDescriptor.GraphContractX = -2;
                _hourDescriptor.GraphExpandY = 160;
                _hourDescriptor.GraphExpandX = -6;
                _dayDescriptor.ExpandedFontSize = 16;
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.R10)
            {
                _configDescriptor.GraphContractX = 4;
                _configDescriptor.GraphContractY = 5;
                _configDescriptor.GraphExpandX = 4;
                _configDescriptor.GraphExpandY = 5;

                _dayDescriptor.GraphExpandY = 10;
                _dayDescriptor.GraphExpandX = 88;
                _dateDescriptor.GraphExpandY = 166;
                _dateDescriptor.GraphExpandX = 89;
                _dateDescriptor.GraphContractY = 7;
                _dateDescriptor.GraphContractX = 7;
                _hourDescriptor.GraphExpandY = 70;
                _hourDescriptor.GraphExpandX = 85;
                _hourDescriptor.GraphContractY = 60;
                _hourDescriptor.GraphContractX = 0;
                _dayDescriptor.ExpandedFontSize = 16;
            }
            else
            {
                _configDescriptor.GraphContractY = 8;
				_configDescriptor.GraphContractX=8;
                _configDescriptor.GraphExpandY = 11;

                _dayDescriptor.GraphExpandY = 30;
                _dayDescriptor.GraphExpandX = 136;

                _dateDescriptor.GraphExpandY = 170;
                _dateDescriptor.GraphExpandX = 136;

                _dateDescriptor.GraphContractY = 11;
				_dateDescriptor.GraphContractX=8;
                _hourDescriptor.GraphExpandY = 75;
                _hourDescriptor.GraphExpandX = 136;
                _hourDescriptor.GraphContractY = 60;
                _hourDescriptor.GraphContractX = 0;
            }

            
            // Created before StartThread and before KeyTouchApplication_TimeFormatChange runs,
            // because both end up reading these labels.
            _configLabel = new LabelWidget(_configDescriptor)
                                {
                                    LabelLayout = LabelLayout.Clip,
                                    Font = StyleSheet.Fonts.Arial13B,
                                    Text = _device.DeviceId + " " + _device.Name
                                };
            _configLabel.UseDescriptorInBoundCalcul = true;
            Controls.Add(_configLabel);

            _dayLabel = new LabelWidget(_dayDescriptor)
                            {
                                LabelLayout = LabelLayout.Expand,
                                UseDescriptorInBoundCalcul = true
                            };
            _dateLabel = new LabelWidget(_dateDescriptor)
                            {
                                LabelLayout = LabelLayout.Expand,
                                UseDescriptorInBoundCalcul = true
                            };
            _hourLabel = new LabelWidget(_hourDescriptor, LabelLayout.Clip) {UseDescriptorInBoundCalcul = true};
            Controls.Add(_dayLabel);
            Controls.Add(_dateLabel);
            Controls.Add(_hourLabel);

            Controls.Add(_btnDelete);
            Controls.Add(_btnMove);
            _btnDelete.Visible = true; 
            _btnMove.Visible = true;

            StartThread();

            // Each label spans from its own X offset to the widget's right edge. For example, a
            // contracted width of 200 with the default landscape date X of 8 gives a date width of
            // 192.
            _hourDescriptor.GraphContractWidth = ExpandableDescriptor.GraphContractWidth - _hourDescriptor.GraphContractX;
            _hourDescriptor.GraphExpandWidth = ExpandableDescriptor.GraphExpandWidth - _hourDescriptor.GraphExpandX;
            _dayDescriptor.GraphContractWidth = ExpandableDescriptor.GraphContractWidth - _dayDescriptor.GraphContractX;
            _dayDescriptor.GraphExpandWidth = ExpandableDescriptor.GraphExpandWidth - _dayDescriptor.GraphExpandX; 
            _dateDescriptor.GraphContractWidth = ExpandableDescriptor.GraphContractWidth - _dateDescriptor.GraphContractX;
            _dateDescriptor.GraphExpandWidth = ExpandableDescriptor.GraphExpandWidth - _dateDescriptor.GraphExpandX;

            KeyTouchApplication.Translation.LanguageChanged += (Translation_LanguageChanged); 
            // Called directly to set _hourFormat and _cultureString for the first time;
            // RaiseModeChange returns early while _cultureString is still null.
            KeyTouchApplication_TimeFormatChange(null, null);
            RefreshDateTimeDisplay();
        }

        private void Translation_LanguageChanged(object sender, EventArgs e)
        {
            // Both buffers are invalidated, and then the format is rebuilt so that
            // culture-dependent text is redone.
            this.InvalidateBuffers(true, true);
            KeyTouchApplication_TimeFormatChange(sender, e);   
        }

        private void SystemClock_CurrentDateTimeChanged(DateTime dateTime)
        {
            // Uses the supplied value instead of reading BSP_CurrentSystemDateTime.
            RefreshDateTimeDisplay(dateTime);
        }


        #endregion
       
        #region methods

        private void KeyTouchApplication_TimeFormatChange(object sender, EventArgs e)
        {
            // Day-first dates pair with the fr-FR culture and month-first dates with en-US. In
            // 12-hour mode, 14:05 shows as "02:05" under fr-FR but as "02:05 pm" under en-US once
            // RaiseModeChange lowercases it.
            if (KeyTouchApplication.UserSettings.DateFormat == DateFormat.DDMMYY)
            {
                _hourFormat = KeyTouchApplication.UserSettings.TimeFormat == TimeFormat.H12 ? "hh:mm" : "HH:mm";
                _cultureString = "fr-FR";
            }
            else
            {
                _hourFormat = KeyTouchApplication.UserSettings.TimeFormat == TimeFormat.H12 ? "hh:mm tt" : "HH:mm";
                _cultureString = "en-US";
            }

            // The 12-hour strings are longer, so the hour font is made smaller (17/30 against
            // 27/38).
            if (KeyTouchApplication.UserSettings.TimeFormat == TimeFormat.H12)
            {
                _hourDescriptor.ContractedFontSize = 17;
                _hourDescriptor.ExpandedFontSize = 30;
            }
            else
            {
                _hourDescriptor.ContractedFontSize = 27;
                _hourDescriptor.ExpandedFontSize = 38;
            }

            // Pushes the new font sizes to the hour label before the refresh remeasures its text.
            _hourLabel.RaiseDescriptorChange();

            RefreshDateTimeDisplay();
        }
	

		/// <summary>
		/// Called when device state changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void DeviceStateChanged(object sender, StateChangedEventArgs e)
		{
		    DateTime now = DateTime.Now;
            // DateTime.Parse uses the current culture and throws on text it cannot read. Indicator
            // names other than the three below store the parsed value unchanged.
            DateTime newValue = DateTime.Parse(e.CurrentValue); 
            switch (e.IndicatorName) 
            {
                case "DP_TIME":
                    // Only the time of day is taken from the device, and the date stays today's;
                    // for example, "14:05:30" becomes today at 14:05:30.
                    newValue = new DateTime(now.Year, now.Month, now.Day, newValue.Hour, newValue.Minute, newValue.Second);
                    break;
                case "DP_DATE":
                   // Only the calendar date is taken from the device, and the current time of day
                   // is kept.
                   newValue = new DateTime(newValue.Year, newValue.Month, newValue.Day, now.Hour, now.Minute, now.Second);
                    break;
                case "DP_SYSTEM_CLOCK":
                    // Rebuilding from the components drops any fractional seconds from the parsed
                    // value.
                    newValue = new DateTime(newValue.Year, newValue.Month, newValue.Day, newValue.Hour, newValue.Minute, newValue.Second);
                    break;
            }
            KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime = newValue;
            RefreshDateTimeDisplay();
		}

		protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
		{

		    // Presses are ignored while any device is shown expanded in the device list.
		    if (_isDisposed || KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
				return;
			
			if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
			{
				base.OnMouseDown(sender,e);
			}
			else if (KeyTouchApplication.ApplicationMode == ApplicationMode.Use)
			{
				// In use mode, a press inside the widget opens it in the expanded view and
				// recomputes its text for the expanded layout.
				if (AbsoluteBounds.Contains(e.X, e.Y))
				{
				    KeyTouchApplication.Desktop.DevicesListWidget.ShowExpandedDevice(this);
                    RaiseModeChange(true);
				}
			}
		}


        public override void RefreshText()
        {
            RefreshDateTimeDisplay();
        }
		
		/// <summary>
		/// Recomputes the label texts and heights for the given layout: true means expanded, false
		/// means contracted.
		/// </summary>
		public override void RaiseModeChange(bool mode)
        {
			base.RaiseModeChange(mode);

            using (Graphics graphics = CreateGraphics())
            {
                // Returns before any text is set if no graphics context is available or the
                // culture has not been chosen yet.
                if (graphics == null || _cultureString == null) return;

                // Lowercasing turns the en-US "PM" marker into "pm".
                string hourString = _currentDateTime.ToString(_hourFormat,
                                                              CultureInfo.GetCultureInfo(_cultureString)).ToLower();
                string dateString;

                if (mode)
                {
                    // The weekday name follows the application's translation culture, not the
                    // date-format culture.
                    _dayLabel.Text = _currentDateTime.ToString("dddd", CultureInfo.GetCultureInfo(KeyTouchApplication.Translation.KtouchCultureInfo)).ToLower();
                    _dayLabel.Height = graphics.MeasureString(_dayLabel.Text, _dayLabel.Font).ToSize().Height;
                    string dateFormat = KeyTouchApplication.UserSettings.DateFormat == DateFormat.DDMMYY
                                           ? "dd/MM/yy"
                                           : "MM/dd/yy";
                    dateString = _currentDateTime.ToString(dateFormat, CultureInfo.GetCultureInfo(_cultureString)).ToLower();
                    // The expanded heights are measured from the exact strings that are about to
                    // be shown.
                    _dateLabel.ExpandableDescriptor.GraphExpandHeight = graphics.MeasureString(dateString, _dateLabel.Font).ToSize().Height;

                    _hourLabel.ExpandableDescriptor.GraphExpandHeight = graphics.MeasureString(hourString, _hourLabel.Font).ToSize().Height;
                }
                else
                {
                    // The contracted form adds the abbreviated weekday, formatted in the
                    // translation culture so the weekday matches the UI language.
                    string dateFormat = KeyTouchApplication.UserSettings.DateFormat == DateFormat.DDMMYY
                                        ? "ddd dd/MM/yy"
                                        : "ddd MM/dd/yy";
                    dateString = _currentDateTime.ToString(dateFormat, CultureInfo.GetCultureInfo(KeyTouchApplication.Translation.KtouchCultureInfo)).ToLower();
                    _dateLabel.ExpandableDescriptor.GraphContractHeight =
                        graphics.MeasureString(dateString, _dateLabel.Font).ToSize().Height;
                    _hourLabel.ExpandableDescriptor.GraphContractHeight =
                        graphics.MeasureString(hourString, _hourLabel.Font).ToSize().Height;
                    
                }
                _hourLabel.Text = hourString;
                _dateLabel.Text = dateString;
            }
		}
		
		/// <summary>
		/// Draw the specified gx.
		/// </summary>
		/// <param name="gx"></param>
		public override void Draw(Graphics gx)
		{
	        if (CanDraw == false) return;


            // In configuration mode the label shows the device id before the name; in other modes
            // it shows the name alone.
            _configLabel.Text = KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration
                                    ? _device.DeviceId + " " +_device.Name
                                    : _device.Name;

            // Kept 5 pixels narrower than the widget.
            _configLabel.ExpandableDescriptor.GraphContractWidth = ExpandableDescriptor.GraphContractWidth - 5;
			en.DrawInternal(gx);
					
			// In configuration mode, the config label is drawn while the list is contracted and
			// the hour and date while it is expanded; the move and delete buttons are drawn in
			// both cases.
			if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
			{
				if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded == false)
				{
				    if (DrawLabelWidget)
				        _configLabel.DrawInternal(gx); 
				}
				else
				{
                    if (DrawLabelWidget)
                    { 
                    _hourLabel.DrawInternal(gx);
					_dateLabel.DrawInternal(gx);
                    }
				}
               _btnMove.DrawInternal(gx); 
                _btnDelete.DrawInternal(gx); 
			}
			else 
			{
			    if (DrawLabelWidget)
			    {
			        _hourLabel.DrawInternal(gx);
			        _dateLabel.DrawInternal(gx);
			    }
			}
			// The day label and the image appear only in the expanded view, whatever the mode.
			if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
            {
                if (DrawLabelWidget)
                    _dayLabel.DrawInternal(gx);
                _image.DrawInternal(gx);
			}
		}

		/// <summary>
		/// Draws the same label choice as Draw onto another surface, but without the
		/// DrawLabelWidget check, the buttons or the image.
		/// </summary>
		public void EndDraw(Graphics pDestinationGraphics)
		{
			if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
			{
				if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded == false)
				{
					_configLabel.DrawInternal(pDestinationGraphics);
				}
				else
				{
                  _hourLabel.DrawInternal(pDestinationGraphics);
                  _dateLabel.DrawInternal(pDestinationGraphics);
				}
			}
			else 
			{
                _hourLabel.DrawInternal(pDestinationGraphics);
                _dateLabel.DrawInternal(pDestinationGraphics);
			}
			if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded) 
                _dayLabel.DrawInternal(pDestinationGraphics);
		}
		
		
		/// <summary>
		/// Refresh the contracted mode runtime buffer
		/// </summary>
		/// <param name="gx"></param>
		public override void RefreshBufferContractedRuntime(Graphics gx)
		{
			 // The lock serializes buffer rebuilding and blitting on this instance.
			 lock(this)
			{
				Rectangle clipBounds = Rectangle.Round(gx.ClipBounds);
				
				// In portrait the drawing is clipped to the desktop's middle area, and the saved
				// clip is restored after the blit.
				if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait) gx.Clip = new Region(KeyTouchApplication.Desktop.MiddleBounds);
				
				ImageAttributes imageAttributes = new ImageAttributes();
                // Pixels in _clearColor are made transparent when the cached bitmap is copied, so
                // only what was drawn shows over the background.
                imageAttributes.SetColorKey(_clearColor, _clearColor);
				

				// The bitmap is rebuilt only when the cached one is null; otherwise the cached
				// image is copied to the screen.
				if (_bufferedBitmapContracted == null)
				{
					// The six children are detached with ResetParent while they draw into the
					// local bitmap, and they are added back to Controls afterwards.
					_dayLabel.ResetParent();
					_dateLabel.ResetParent();
					_hourLabel.ResetParent();
					_configLabel.ResetParent();
                    _btnMove.ResetParent();
                    _btnDelete.ResetParent();

                    _bufferedBitmapContracted = new Bitmap(Width, Height); 
					using(Graphics localGraphics = Graphics.FromImage(_bufferedBitmapContracted))
					{
						localGraphics.Clear(_clearColor);
						en.Draw(localGraphics);
						// The expanded view wins over configuration mode; the runtime branch draws
						// only the date and hour.
						if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
						{
							_image.Draw(localGraphics);
							_dayLabel.DrawInternal(localGraphics);
							_dateLabel.DrawInternal(localGraphics);
							_hourLabel.DrawInternal(localGraphics);
						}
						else if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
						{
								_configLabel.DrawInternal(localGraphics);
                                _btnMove.DrawInternal(localGraphics);
                                _btnDelete.DrawInternal(localGraphics);
						}
						else 
						{
								_dateLabel.DrawInternal(localGraphics);
								_hourLabel.DrawInternal(localGraphics);
						}
					}	
					
					Controls.Add(_dayLabel);
					Controls.Add(_dateLabel);
					Controls.Add(_hourLabel);
					Controls.Add(_configLabel);
                    Controls.Add(_btnMove);
                    Controls.Add(_btnDelete);
				}
				
				// The whole bitmap is copied into the widget's absolute bounds with the
				// transparency key.
				gx.DrawImage(_bufferedBitmapContracted, AbsoluteBounds, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, imageAttributes);
                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait) gx.Clip = new Region(clipBounds); 
			}
		}
		
		/// <summary>
		/// Refresh the contracted mode configuration buffer
		/// </summary>
		/// <param name="pScreenGraphic"></param>
		public override void RefreshBufferContractedConfiguration(Graphics pScreenGraphic)
		{
			 lock(this)
			{	

				Rectangle clipBounds = Rectangle.Round(pScreenGraphic.ClipBounds);
					
				if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait) pScreenGraphic.Clip = new Region(KeyTouchApplication.Desktop.MiddleBounds);
					
				ImageAttributes imageAttributes = new ImageAttributes();
                imageAttributes.SetColorKey(_clearColor, _clearColor);
				
				if (_bufferedBitmapContractedConfiguration == null)
				{
					_dayLabel.ResetParent();
					_dateLabel.ResetParent();
					_hourLabel.ResetParent();
					_configLabel.ResetParent();
                    _btnMove.ResetParent();
                    _btnDelete.ResetParent();

                    _bufferedBitmapContractedConfiguration = new Bitmap(Width, Height);
					using(Graphics localGraphics = Graphics.FromImage(_bufferedBitmapContractedConfiguration))
					{
						localGraphics.Clear(_clearColor);
						en.Draw(localGraphics);
						// Without the expanded view, this configuration buffer shows the config
						// label and the move and delete buttons.
						if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
						{
							_image.Draw(localGraphics);
							_dayLabel.DrawInternal(localGraphics);
							_dateLabel.DrawInternal(localGraphics);
							_hourLabel.DrawInternal(localGraphics);
						}
						else
						{
								_configLabel.DrawInternal(localGraphics);
								_btnMove.DrawInternal(localGraphics);
								_btnDelete.DrawInternal(localGraphics);
						}
					}	
					
					Controls.Add(_dayLabel);
					Controls.Add(_dateLabel);
					Controls.Add(_hourLabel);
					Controls.Add(_configLabel);
                    Controls.Add(_btnMove);
                    Controls.Add(_btnDelete);
				}
				
				pScreenGraphic.DrawImage(_bufferedBitmapContractedConfiguration, AbsoluteBounds, 0, 0, Width, Height, GraphicsUnit.Pixel, imageAttributes);
                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait) pScreenGraphic.Clip = new Region(clipBounds); 
			}
		}

        /// <summary>
        /// Does nothing and does not call the base implementation.
        /// </summary>
        protected override void ChangeWidgetsVisibility(bool isVisible)
        {

        }

        private void RefreshDateTimeDisplay(DateTime? dateTime = null)
        {
            // Calls from the refresh thread or any other thread are posted to the desktop's thread
            // and return at once.
            if (KeyTouchApplication.Desktop.InvokeRequired)
            {
                KeyTouchApplication.Desktop.BeginInvoke(new Action(() => RefreshDateTimeDisplay(dateTime)));
                return;
            }
            // While hidden, even _currentDateTime is left unchanged.
            if (Visible == false) return;
            
            DateTime currentDateTime = _currentDateTime;
            DateTime newDateTime = !dateTime.HasValue ? KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime : dateTime.Value;

            // Only the date and the hour and minute are compared, so 10:15:20 to 10:15:59 causes
            // no redraw, but 10:16:00 does.
            bool needRefresh = (currentDateTime.ToString("ddMMyyyy") != newDateTime.ToString("ddMMyyyy")) ||
                               (currentDateTime.ToString("HHmm") != newDateTime.ToString("HHmm"));
            // The stored time is updated on every call, even when no redraw follows.
            if (!dateTime.HasValue)
            {
                _currentDateTime = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime;
            }
            else
            {
                _currentDateTime = dateTime.Value;
            }
            if (needRefresh == false) return;

            // Redraw order: drop the cached buffer, rebuild the texts for the current layout,
            // refresh each label, then repaint the widget.
            InvalidateBuffers(true, false);
            this.RaiseModeChange(this.IsExpanded);


            _dayLabel.RefreshText();
            _dateLabel.RefreshText();
            _hourLabel.RefreshText();
            _lblName.RefreshText();
            _configLabel.RefreshText();
            this.Refresh();
        }

        /// <summary>
        /// Start the thread.
        /// </summary>
        private void StartThread()
        {
            // ensure that a thread is not running
            StopThread();

            // start a new one now
            _isRunning = true;
            // Each pass only queues a refresh, because RefreshDateTimeDisplay hands its work to
            // the desktop thread; the loop ends after the sleep in which _isRunning turns false.
            _threadRefreshTime = new Thread(() =>
                                                {
                                                    while (_isRunning)
                                                    {
                                                        RefreshDateTimeDisplay();
                                                        System.Threading.Thread.Sleep(c_PERIOD);
                                                    }
                                                }) {Name = "DateTimeDeviceWidget"};

            _threadRefreshTime.Start();
        }
        
        private void StopThread()
        {
            // Clearing the flag first lets the loop end by itself, and the reference is nulled
            // afterwards so StartThread can call this safely again.
            _isRunning = false;
            if (_threadRefreshTime == null) return;
            try
            {
                _threadRefreshTime.Abort();
            }
            catch (Exception e)
            {
                // Exceptions from Abort are logged and do not escape.
                KeyTouchApplication.Log("Aborting DateTimeDeviceWidget Thread", e);
            }
            _threadRefreshTime = null;
        }

        #endregion

        public override void Dispose()
        {
            // The thread is stopped first so that no refresh is queued while the labels are being
            // disposed.
            StopThread();
            KeyTouchApplication.Translation.LanguageChanged -= Translation_LanguageChanged;
            KeyTouchApplication.TimeFormatChange -= KeyTouchApplication_TimeFormatChange;
            // The device state handler is unsubscribed here together with the application-wide
            // events.
            _device.StateChanged -= DeviceStateChanged;
            _dateDescriptor = null; 
            _dayDescriptor = null; 
            _hourDescriptor = null; 
            _configDescriptor = null; 
            _dayLabel.Dispose();
            _hourLabel.Dispose();
            _dateLabel.Dispose();
            _configLabel.Dispose();
            base.Dispose();
        }
	}
}

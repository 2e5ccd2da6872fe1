/*
 * Edits three timers: a display-off delay, a standby delay and a screen-saver exit timer. Display
 * off and standby are held as keys into _delaysValues, a table of 32 delays in seconds, while the
 * exit timer is a plain count stepped from 1 to 10. Showing the widget converts the stored BSP
 * seconds in UserSettings into keys. The plus and minus buttons step the keys and keep a real
 * standby above display off. The validate button, after an optional warning popup, sets
 * _commitUpdates. Settings are written back only when the widget is then hidden with that flag
 * set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braroren.KeyTouch
{
    public class USSettingsSleepTimerWidget : Widget
    {
        // ATTRIBUTES
        // ##########
        protected int _standby;
        /// <summary>
        /// _standby above and _displayOff are keys into _delaysValues, not seconds. In UpdateLabels
        /// key 1 (value 0) reads as Never and key 0 (value -1) as Error.
        /// </summary>
        protected int _displayOff;
        /// <summary>
        /// Seconds, shown with the seconds abbreviation. Its buttons keep it between 1 and 10 with
        /// wraparound.
        /// </summary>
        protected int _outTrivial;
        //widgets
        protected ButtonWidget _incStandBy;
        protected ButtonWidget _decStandBy;
        protected ButtonWidget _incDisplayOff;
        protected ButtonWidget _decDisplayOff;
        protected ButtonWidget _incOutTrivial;
        protected ButtonWidget _decOutTrivial;
        protected ButtonWidget _validateBtn;
        protected LabelWidget _standByValue;
        protected LabelWidget _displayOffValue;
        protected LabelWidget _outTrivialValue;
        protected LabelWidget _standByLabel;
        protected LabelWidget _displayOffLabel;
        protected LabelWidget _outTrivialLabel;

        
        /// <summary>
        /// Set only by commitUpdates and cleared on every show, so only a validate made after the
        /// latest show can cause a write on hide.
        /// </summary>
        protected bool _commitUpdates;

        /// <summary>
        /// Gets or sets whether the widget is visible.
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
                if (value)
                {
                    // Screen saver and backlight
                    if (KeyTouchApplication.UserSettings.BSP_StandbyWaitTimeInSeconds == 1u)
                    {
                        // A stored standby of exactly 1 marks display off as Never. Display off
                        // takes key 1 (value 0), and standby takes the key of the total, e.g.
                        // screen saver 59 gives 1 + 59 = 60, key 5. This reverses the _standby > 1
                        // branch of the hide code.
                        _displayOff = getKeyForValue(_delaysValues, 0);
                        _standby = getKeyForValue(_delaysValues, (int)(KeyTouchApplication.UserSettings.BSP_StandbyWaitTimeInSeconds + KeyTouchApplication.UserSettings.BSP_ScreenSaverWaitTimeInSeconds));
                    }
                    else if (KeyTouchApplication.UserSettings.BSP_StandbyWaitTimeInSeconds == 0u)
                    {
                        // A stored standby of 0 means standby Never, key 1. Display off is looked
                        // up from the screen-saver seconds alone.
                        _displayOff = getKeyForValue(_delaysValues, (int)KeyTouchApplication.UserSettings.BSP_ScreenSaverWaitTimeInSeconds);
                        _standby = getKeyForValue(_delaysValues, 0);
                    }
                    else
                    {
                        _displayOff = getKeyForValue(_delaysValues, (int)KeyTouchApplication.UserSettings.BSP_ScreenSaverWaitTimeInSeconds);
                        // Here the stored standby is the time after display off, so the standby
                        // key comes from the total, e.g. 10 + 50 = 60 gives key 5. A total missing
                        // from the table gives key 0, shown as Error.
                        _standby = getKeyForValue(_delaysValues, (int)(KeyTouchApplication.UserSettings.BSP_StandbyWaitTimeInSeconds + KeyTouchApplication.UserSettings.BSP_ScreenSaverWaitTimeInSeconds));
                    }

                    // Screen saver specific
                    _outTrivial = KeyTouchApplication.UserSettings.ScreenSaverOutTimer;

                    // Drops any commit left pending from an earlier validate.
                    _commitUpdates = false;

                    UpdateLabels();
                }
                else
                {
                    // Hiding without a validate writes nothing, and the next show reloads the
                    // stored values.
                    if (_commitUpdates)
                    {
                        KeyTouchApplication.Desktop.ConfigChangedRebuildBinary = true;

                        // If the timer is sync for screen saver and standby
                        if ((_displayOff == 1) && (_standby == 1))
                        {
                            // Only the standby will destined for sleep mode
                            KeyTouchApplication.UserSettings.BSP_ScreenSaverWaitTimeInSeconds = 0;
                            // Both Never are stored as 0 and 0. On the next show these load
                            // through the standby-0 branch: display off is the key of 0, which is
                            // 1, and standby is 1 again.
                            KeyTouchApplication.UserSettings.BSP_StandbyWaitTimeInSeconds = 0;
                        }
                        else
                        {
                            // If the display off is not lower than the standby
                            // If the display off is 1 sec and the standby is higher than 1 sec
                            if (_displayOff >= _standby || ((_displayOff == 1 && _standby > 1) && ((_displayOff != 1) || (_standby != 1))))
                            {
                                // If the user select 1 sec for display off
                                if (_standby > 1)
                                {
                                    // Reached when display off is at or above standby, or display
                                    // off is Never with a real standby. The screen saver gets the
                                    // standby seconds minus one, and standby is stored as the 1
                                    // marker, e.g. standby key 5 gives 59 and 1. This loads back
                                    // as display off Never with standby 60, so a display off at or
                                    // above standby is saved as Never.
                                    KeyTouchApplication.UserSettings.BSP_ScreenSaverWaitTimeInSeconds = (UInt32)(_delaysValues[_standby] - 1);
                                    KeyTouchApplication.UserSettings.BSP_StandbyWaitTimeInSeconds = 1;
                                }
                                else
                                {
                                    // Standby is key 1 (Never) here, so the display-off seconds go
                                    // to the screen saver and standby is stored as 0, e.g. key 4
                                    // gives 30 and 0.
                                    KeyTouchApplication.UserSettings.BSP_ScreenSaverWaitTimeInSeconds = (UInt32)(_delaysValues[_displayOff]);
                                    KeyTouchApplication.UserSettings.BSP_StandbyWaitTimeInSeconds = 0u;
                                }
                            }
                            else
                            {
                                // Display off below standby: the screen saver gets the display-off
                                // seconds, and standby gets only the gap, e.g. keys 2 and 5 give
                                // 10 and 60 - 10 = 50.
                                KeyTouchApplication.UserSettings.BSP_ScreenSaverWaitTimeInSeconds = (UInt32)(_delaysValues[_displayOff]);
                                KeyTouchApplication.UserSettings.BSP_StandbyWaitTimeInSeconds = (UInt32)(_delaysValues[_standby] - _delaysValues[_displayOff]);

                            }
                        }

                        // The exit timer is copied unchanged.
                        KeyTouchApplication.UserSettings.ScreenSaverOutTimer = _outTrivial;
                    }
                }
            }
        }

        private Dictionary<int, int> _delaysValues;

        //CONSTRUCTORS
        //############

        public USSettingsSleepTimerWidget()
        {
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            _commitUpdates = false;
           
            // Keys 0 to 31 are contiguous and map to seconds in ascending order, so Count is 32
            // and Count - 1 is the top key used by the wraps. Key 0 holds -1 and key 1 holds 0.
            // getKeyForValue scans keys by number, and UpdateLabels indexes the table directly, so
            // both keys must stay within 0 to 31.
            _delaysValues = new Dictionary<int, int>();
            _delaysValues.Add(0, -1);
            _delaysValues.Add(1, 0);
            _delaysValues.Add(2, 10);
            _delaysValues.Add(3, 15);
            _delaysValues.Add(4, 30);
            _delaysValues.Add(5, 60);   //1 min
            _delaysValues.Add(6, 120);
            _delaysValues.Add(7, 180);
            _delaysValues.Add(8, 240);
            _delaysValues.Add(9, 300);
            _delaysValues.Add(10, 360);
            _delaysValues.Add(11, 420);
            _delaysValues.Add(12, 480);
            _delaysValues.Add(13, 540);
            _delaysValues.Add(14, 600);
            _delaysValues.Add(15, 900);
            _delaysValues.Add(16, 1200);
            _delaysValues.Add(17, 1800);
            _delaysValues.Add(18, 2700);
            _delaysValues.Add(19, 3600);    //1 hour
            _delaysValues.Add(20, 5400);
            _delaysValues.Add(21, 7200);
            _delaysValues.Add(22, 10800);
            _delaysValues.Add(23, 14400);
            _delaysValues.Add(24, 18000);
            _delaysValues.Add(25, 21600);
            _delaysValues.Add(26, 43200);
            _delaysValues.Add(27, 64800);
            _delaysValues.Add(28, 86400);
            _delaysValues.Add(29, 172800);
            _delaysValues.Add(30, 216000);
            _delaysValues.Add(31, 259200);

            // Runs after the table is filled. The timer fields are still 0 here.
            InitializeWidgets();            
        }

       
        public override void InitializeWidgets()
        {
            // ButtonWidgets

            _decDisplayOff = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim-.png"));
            // Every button shares the square skin with a minus, plus or OK icon. The 0, 0 location
            // stays unless a layout branch below moves the button.
            _incDisplayOff = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim+.png"));

            _decStandBy = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim-.png"));
            _incStandBy = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim+.png"));
            
            _decOutTrivial = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim-.png"));
            _incOutTrivial = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim+.png"));

            _validateBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_OK.png"));

            // LabelWidgets


            LabelDescriptor ld = LabelDescriptor.Default;
            // This descriptor is shared by the three value labels, which are centred. The three
            // caption labels use the default LabelWidget constructor.
            ld.ExpandedLabelAlign = LabelAlign.center;
            ld.ContractedLabelAlign = LabelAlign.center;

            _displayOffValue = new LabelWidget(ld);
            _displayOffValue.Font = new Font(_displayOffValue.Font.Name, _displayOffValue.Font.Size, FontStyle.Bold);
            _displayOffLabel = new LabelWidget();
            _displayOffLabel.Font = new Font(_displayOffLabel.Font.Name, _displayOffLabel.Font.Size, FontStyle.Bold);
            
            _standByValue = new LabelWidget(ld);
            _standByValue.Font = new Font(_standByValue.Font.Name, _standByValue.Font.Size, FontStyle.Bold);
            _standByLabel = new LabelWidget();
           _standByLabel.Font = new Font(_standByLabel.Font.Name, _standByLabel.Font.Size, FontStyle.Bold);

            _outTrivialValue = new LabelWidget(ld);
            _outTrivialValue.Font = new Font(_outTrivialValue.Font.Name, _outTrivialValue.Font.Size, FontStyle.Bold);
            _outTrivialLabel = new LabelWidget();
            _outTrivialLabel.Font = new Font(_outTrivialLabel.Font.Name, _outTrivialLabel.Font.Size, FontStyle.Bold);

            //800
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
            {
                // Initialize du bord droit
                _incDisplayOff.RelativeLocation = new Point(370, 20);
                _decDisplayOff.RelativeLocation = new Point(240, 20);
                _incStandBy.RelativeLocation = new Point(370, 75);
                _decStandBy.RelativeLocation = new Point(240, 75);
                _incOutTrivial.RelativeLocation = new Point(370, 130);
                _decOutTrivial.RelativeLocation = new Point(240, 130);


                _displayOffValue.RelativeLocation = new Point(280, 30);
                _standByValue.RelativeLocation = new Point(280, 85);
                _outTrivialValue.RelativeLocation = new Point(280, 140);

                _displayOffValue.Width = 83;
                _standByValue.Width = 83;
                _outTrivialValue.Width = 83;

                _displayOffLabel.RelativeLocation = new Point(15, 30);
                _standByLabel.RelativeLocation = new Point(15, 85);
                _outTrivialLabel.RelativeLocation = new Point(15, 140);

                _validateBtn.RelativeLocation = new Point(350, 185);
            }//800x480 resolution, Portrait orientation
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
            {
                //initialize for mobile right side
                _incDisplayOff.RelativeLocation = new Point(170, 55);
                _decDisplayOff.RelativeLocation = new Point(50, 55);
                _incStandBy.RelativeLocation = new Point(170, 165);
                _decStandBy.RelativeLocation = new Point(50, 165);
                _incOutTrivial.RelativeLocation = new Point(170, 275);
                _decOutTrivial.RelativeLocation = new Point(50, 275);


                _displayOffValue.RelativeLocation = new Point(86, 65);
                _standByValue.RelativeLocation = new Point(86, 175);
                _outTrivialValue.RelativeLocation = new Point(86, 285);

                _displayOffValue.Width = 83;
                _standByValue.Width = 83;
                _outTrivialValue.Width = 83;

                _displayOffLabel.RelativeLocation = new Point(15, 30);
                _standByLabel.RelativeLocation = new Point(15, 140);
                _outTrivialLabel.RelativeLocation = new Point(15, 250);

                _validateBtn.RelativeLocation = new Point(200, 330);
            }//Eight resolution, Landscape orientation
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                _incDisplayOff.RelativeLocation = new Point(542, 93);
                _decDisplayOff.RelativeLocation = new Point(412, 93);
                _incStandBy.RelativeLocation = new Point(542, 148);
                _decStandBy.RelativeLocation = new Point(412, 148);
                _incOutTrivial.RelativeLocation = new Point(542, 203);
                _decOutTrivial.RelativeLocation = new Point(412, 203);

                _displayOffValue.RelativeLocation = new Point(450, 103);
                _displayOffValue.Width = 90;
                _standByValue.RelativeLocation = new Point(450, 158);
                _standByValue.Width = 90;
                _outTrivialValue.RelativeLocation = new Point(450, 213);
                _outTrivialValue.Width = 90;

                _displayOffLabel.RelativeLocation = new Point(198, 103);
                _standByLabel.RelativeLocation = new Point(198, 158);
                _outTrivialLabel.RelativeLocation = new Point(198, 213);

                _validateBtn.RelativeLocation = new Point(542, 258);
            }

            // Only three orientation and resolution pairs set positions above. Any other pair
            // leaves every child at its default location.
            Controls.Add(_decDisplayOff);
            Controls.Add(_incDisplayOff);
            Controls.Add(_decStandBy);
            Controls.Add(_incStandBy);
            Controls.Add(_decOutTrivial);
            Controls.Add(_incOutTrivial);

            Controls.Add(_displayOffLabel);
            Controls.Add(_standByLabel);
            Controls.Add(_outTrivialLabel);

            Controls.Add(_displayOffValue);
            Controls.Add(_standByValue);
            Controls.Add(_outTrivialValue);

            Controls.Add(_validateBtn);

            // Display-off steps go through SyncStandByDisplayOff, and standby steps clamp display
            // off inside their own handlers.
            _decDisplayOff.MouseDown += new EventHandler<CustomMouseEventArgs>(DecDisplayOff_MouseDown);
            _incDisplayOff.MouseDown += new EventHandler<CustomMouseEventArgs>(IncDisplayOff_MouseDown);

            _decStandBy.MouseDown += new EventHandler<CustomMouseEventArgs>(DecStandBy_MouseDown);
            _incStandBy.MouseDown += new EventHandler<CustomMouseEventArgs>(IncStandBy_MouseDown);

            _decOutTrivial.MouseDown += new EventHandler<CustomMouseEventArgs>(DecOutTrivial_MouseDown);
            _incOutTrivial.MouseDown += new EventHandler<CustomMouseEventArgs>(IncOutTrivial_MouseDown);

            _validateBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(ValidateBtn_MouseDown);

            // Captions come from translation keys, not from fixed text.
            _displayOffLabel.TranslationKey = "UserSettings.Timer.DisplayOff";

            _standByLabel.TranslationKey = "UserSettings.Timer.StandBy";

            _outTrivialLabel.TranslationKey = "UserSettings.Timer.Trivial";

            // These texts are placeholders built from the zero fields. The first show replaces
            // them through UpdateLabels.
            _displayOffValue.Text = _displayOff.ToString("D2") + " s";

            _standByValue.Text = _standby.ToString("D2");

            _outTrivialValue.Text = _outTrivial.ToString("D2");

        }

        

        private void DecDisplayOff_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Steps down over keys 1 to 31. From 1, or from 0, it wraps to 31, e.g. 5 becomes 4
            // and 1 becomes 31.
            if (_displayOff > 1)
            {
                _displayOff--;
            }
            else
            {
                // 1
                _displayOff = (_delaysValues.Count - 1);
            }
            // Runs after the step so that standby moves to match the new display off before the
            // labels are rebuilt.
            SyncStandByDisplayOff();         
            UpdateLabels();
        }

        private void IncDisplayOff_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Steps up over keys 1 to 31, wrapping 31 to 1 (Never). Key 0 steps to 1.
            if (_displayOff < _delaysValues.Count - 1)
            {
                _displayOff++;
            }
            else
            {
                // 1
                _displayOff = 1;
            }
            SyncStandByDisplayOff();
            UpdateLabels();
        }

        private void DecStandBy_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Key 2 (10 s) is never reached here: from 3 the key drops straight to 1 (Never), and
            // from 1 it wraps to 31. With standby at 3 or above, the clamp below can still leave
            // display off at key 2, the smallest delay above zero.
            if (_standby > 1)
            {
                if (_standby == 3)
                {
                    _standby--;
                }
                _standby--;
            }
            else
            {
                // 1
                _standby = _delaysValues.Count -1;
            }

            // Keeps display off one key below a real standby, e.g. display off 6 with standby
            // stepping down to 4 gives display off 3. A Never standby (key 1) puts no limit on
            // display off.
            if (_standby <= _displayOff && _standby != 1)
            {
                _displayOff = _standby - 1;
            }

            UpdateLabels();
        }

        private void IncStandBy_MouseDown(object sender, CustomMouseEventArgs e)
        {
            if (_standby < _delaysValues.Count - 1)
            {
                // From 1 it jumps to 3, skipping key 2 as the down step does. Key 31 wraps to 1,
                // and key 0 steps to 1.
                if (_standby == 1)
                {
                    _standby++;
                }
                _standby++;
            }
            else
            {
                // 1
                _standby = 1;
            }

            // Same clamp as in DecStandBy_MouseDown, e.g. standby wrapping from 31 to 1 leaves
            // display off unchanged.
            if (_standby <= _displayOff && _standby != 1)
            {
                _displayOff = _standby - 1;
            }

                UpdateLabels();
        }

        /// <summary>
        /// Called after display off changes. At key 31, the last table entry (259200 s), standby is
        /// set to key 1 (Never). Otherwise a real standby at or below display off + 1 is raised to
        /// display off + 1, e.g. display off 7 with standby 5 gives standby 8. A Never standby is
        /// left alone.
        /// </summary>
        private void SyncStandByDisplayOff()
        {
            // If display off is never
            if (_displayOff == 31)
            {
                // Standby never
                _standby = 1;
            }
            else
            {
                if (_standby > 1 && _standby <= _displayOff + 1)
                    _standby = _displayOff + 1;
            }
        }

        private void DecOutTrivial_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Range 1 to 10 with wraparound: 1 or less becomes 10.
            if (_outTrivial > 1)
            {
                _outTrivial--;
            }
            else
            {
                // 1
                _outTrivial = 10;
            }

            UpdateLabels();
        }

        private void IncOutTrivial_MouseDown(object sender, CustomMouseEventArgs e)
        {if (_outTrivial < 10)
            {
                // Values of 10 or more wrap to 1.
                _outTrivial++;
            }
            else
            {
                // 1
                _outTrivial = 1;
            }

            UpdateLabels();
        }

        /// <summary>
        /// Asks for confirmation when display off is at or above a real standby, e.g. keys 6 and 5,
        /// or when display off is Never with a real standby. Display off below standby, or standby
        /// Never with display off below it, commits at once. The hide code saves the warned cases
        /// with display off as Never.
        /// </summary>
        protected void ValidateBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // If an alert popup is necessary
            if (((_displayOff >= _standby) && (_standby != 1)) || ((_displayOff == 1) && (_standby > 1)))
            {
                // If not both are one second
                if ((_displayOff != 1) || (_standby != 1))
                {
                    // Display the alert popup
                    AlertPopup popup = new AlertPopup();
                    // ap_Closed commits after the alert closes.
                    popup.Closed += new EventHandler<PopupClosedEventArgs>(ap_Closed);
                    popup.Show(KeyTouchApplication.Translation.GetText("UserSettings.Timer.PopupConfirmationQuestion"));
                }
                else
                {
                    // Continue anyway
                    commitUpdates();
                }
            }
            else
            {
                // Continue anyway
                commitUpdates();
            }
        }

        /// <summary>
        /// Runs on every close of the alert and commits each time; e.Result is not read. When
        /// display off is Never, standby is forced to Never too, so the hide code stores 0 and 0,
        /// and both borderline settings are set to 0.
        /// </summary>
        private void ap_Closed(object sender, PopupClosedEventArgs e)
        {
            // If wo want to change the display off setting
            if (_displayOff == 1)
            {
                _standby = 1;

                // Set the backlight
                // Desactivation of the border line
                KeyTouchApplication.UserSettings.BSP_ScreenSaverZoneBorderline = 0;
                KeyTouchApplication.UserSettings.BSP_OnZoneBorderline = 0;

            }

            commitUpdates();
        }

        protected void commitUpdates()
        {
            // Only sets the flag; UserSettings are written in the hide branch of Visible. The flag
            // is set before PressBack, so it is already true if that call hides this widget.
            _commitUpdates = true;
            KeyTouchApplication.Desktop.Header.PressBack();
        }

        /// <summary>
        /// Formats both table delays by the same rules, then the exit timer, then refreshes. Both
        /// keys must lie in 0 to 31, or the dictionary indexer throws. Under 60 s the value shows
        /// as two-digit seconds, e.g. 10 shows as 10. Whole hours show as total hours including
        /// days, e.g. 86400 gives 24. Whole minutes under an hour show as minutes, e.g. 900 gives
        /// 15. Anything else shows as hours followed by two-digit minutes.
        /// </summary>
        protected void UpdateLabels()
        {
           
            //Display off label Update
            if (_delaysValues[_displayOff] == -1)
            {
                _displayOffValue.Text = KeyTouchApplication.Translation.GetText("UserSettings.Timer.Error");
            }
            else if (_delaysValues[_displayOff] == 0)
            {
                _displayOffValue.Text = KeyTouchApplication.Translation.GetText("UserSettings.Timer.Never");
            }
            else
            {
                if (_delaysValues[_displayOff] < 60)
                {
                    _displayOffValue.Text = String.Format("{0} {1}",
											  _delaysValues[_displayOff].ToString("D2"),
											  KeyTouchApplication.Translation.GetText("Time.Second.Abbr"));
                }
                else
                {
                    // Checked before the minute case, so 3600, 43200 or 259200 show as 1, 12 or 72
                    // hours.
                    if (_delaysValues[_displayOff] % 3600 == 0)
                    {
                        _displayOffValue.Text = String.Format("{0} {1}",
												 (TimeSpan.FromSeconds(_delaysValues[_displayOff]).Hours + 24 * TimeSpan.FromSeconds(_delaysValues[_displayOff]).Days),
												 KeyTouchApplication.Translation.GetText("Time.Hour.Abbr"));
						
                    }
                    else
                    {
                        if (_delaysValues[_displayOff] % 60 == 0 && _delaysValues[_displayOff]<3600)
                        {
                            _displayOffValue.Text = String.Format("{0} {1}",
													  TimeSpan.FromSeconds(_delaysValues[_displayOff]).Minutes,
													  KeyTouchApplication.Translation.GetText("Time.Minute.Abbr"));
                        }
                        else
                        {
                           // Covers values of an hour or more that are not whole hours, e.g. 5400
                           // gives 1, the hour abbreviation and 30. The Days term adds 24 per full
                           // day.
                           _displayOffValue.Text = String.Format("{0} {1} {2}",
													 (TimeSpan.FromSeconds(_delaysValues[_displayOff]).Hours + 24 * (TimeSpan.FromSeconds(_delaysValues[_displayOff]).Days)),
													 KeyTouchApplication.Translation.GetText("Time.Hour.Abbr"),
													 (TimeSpan.FromSeconds(_delaysValues[_displayOff]).Minutes).ToString("D2"));
                        }
                    }

                }
            }

            //StandBy label update
            if (_delaysValues[_standby] == -1)
            {
                // Same rules as for display off, applied to the standby key.
                _standByValue.Text = KeyTouchApplication.Translation.GetText("UserSettings.Timer.Error");
            }
            else if (_delaysValues[_standby] == 0)
            {
                _standByValue.Text = KeyTouchApplication.Translation.GetText("UserSettings.Timer.Never");
            }
            else
            {
                if (_delaysValues[_standby] < 60)
                {
                    _standByValue.Text = String.Format("{0} {1}",
														_delaysValues[_standby].ToString("D2"),
														KeyTouchApplication.Translation.GetText("Time.Second.Abbr"));
                }
                else
                {
                    if (_delaysValues[_standby] % 3600 == 0)
                    {
                        _standByValue.Text = String.Format("{0} {1}",
														(TimeSpan.FromSeconds(_delaysValues[_standby]).Hours + 24 * TimeSpan.FromSeconds(_delaysValues[_standby]).Days),
														KeyTouchApplication.Translation.GetText("Time.Hour.Abbr"));
						
                    }
                    else
                    {
                        if (_delaysValues[_standby] % 60 == 0 && _delaysValues[_standby] < 3600)
                        {
                             _standByValue.Text = String.Format("{0} {1}",
															TimeSpan.FromSeconds(_delaysValues[_standby]).Minutes,
															KeyTouchApplication.Translation.GetText("Time.Minute.Abbr"));
                        }
                        else
                        {
                            _standByValue.Text = String.Format("{0} {1} {2}",
														(TimeSpan.FromSeconds(_delaysValues[_standby]).Hours + 24 * (TimeSpan.FromSeconds(_delaysValues[_standby]).Days)),
														KeyTouchApplication.Translation.GetText("Time.Hour.Abbr"),
														(TimeSpan.FromSeconds(_delaysValues[_standby]).Minutes).ToString("D2"));
                        }
                    }

                }
            }

            //Out Trivial label
            if (_outTrivial < 60)
            {
                // The buttons keep the value in this range, e.g. 7 shows as 07 and the seconds
                // abbreviation. A larger stored value takes the branches below, e.g. 90 shows as 1
                // min 30 s and 120 as 2 min.
                _outTrivialValue.Text = String.Format("{0} {1}",
														_outTrivial.ToString("D2"),
														KeyTouchApplication.Translation.GetText("Time.Second.Abbr"));
            }
            else
            {
                if (_outTrivial % 60 == 0)
                {
                    _outTrivialValue.Text = String.Format("{0} {1}", 
														TimeSpan.FromSeconds(_outTrivial).Minutes,
														KeyTouchApplication.Translation.GetText("Time.Minute.Abbr"));
     
                }
                else
                {
                    _outTrivialValue.Text = String.Format("{0} {1} {2} {3}",
														(TimeSpan.FromSeconds(_outTrivial).Minutes),
														KeyTouchApplication.Translation.GetText("Time.Minute.Abbr"),
														(TimeSpan.FromSeconds(_outTrivial).Seconds).ToString("D2"),
														KeyTouchApplication.Translation.GetText("Time.Second.Abbr"));
                }
            }

            // Redraws so that the new texts appear.
            Refresh();
        }

        /// <summary>
        /// Returns the lowest key from 0 up to Count - 1 whose value equals value, e.g. 60 gives 5.
        /// When the dictionary is null, empty or lacks the value, it returns 0, which the table
        /// maps to -1 and UpdateLabels shows as Error.
        /// </summary>
        private int getKeyForValue(Dictionary<int,int> dictionary, int value)
        {
            if (dictionary != null && dictionary.Count > 0 && dictionary.ContainsValue(value))
            {
                for (int i = 0; i < dictionary.Count; ++i)
                {
                    if (dictionary.ContainsKey(i) && dictionary[i] == value)
                    {
                        return i;
                    }
                }
            }

            return 0;
        }

        public override void Draw(System.Drawing.Graphics gx)
        {
            // Draws all thirteen children in a fixed order, and only when CanDraw is true.
            if (CanDraw)
            {
                _incDisplayOff.DrawInternal(gx);
                _decDisplayOff.DrawInternal(gx);
                _displayOffValue.DrawInternal(gx);
                _displayOffLabel.DrawInternal(gx);

                _incStandBy.DrawInternal(gx);
                _decStandBy.DrawInternal(gx);
                _standByValue.DrawInternal(gx);
                _standByLabel.DrawInternal(gx);

                _incOutTrivial.DrawInternal(gx);
                _decOutTrivial.DrawInternal(gx);
                _outTrivialValue.DrawInternal(gx);
                _outTrivialLabel.DrawInternal(gx);

                _validateBtn.DrawInternal(gx);
            }
        }
    }
}

/*
 * Lets the user pick a time zone from the system list and switch daylight adjustment on or off,
 * holding the choices in fields until the widget is hidden. InitializeWidgets builds the label,
 * the on, off and OK buttons, and a list with one entry per system time zone, then places them by
 * orientation and resolution. Showing the widget hooks the list's click handler and reloads the
 * current zone and flag from user settings. Hiding it unhooks the handler. Only if OK was pressed
 * since the last apply does hiding write the chosen zone and flag back and request a binary
 * rebuild.
 */
namespace Braroren.KeyTouch
{
    #region

    using System;
    using System.Drawing;

    #endregion

    internal class USSettingsTimeZoneSelectorWidget : Widget
    {
        #region Fields

        private ButtonWidget _autoAdjustOnBtn;
        private ButtonWidget _autoAdjustOffBtn;
        private LabelWidget _autoAdjustLabel;
        private ButtonListWidgetTZ _btnList;
        private ButtonWidget _okBtn;
        /// <summary>
        /// Zone matched against the list on show and written to settings on apply. It starts as the
        /// current system zone.
        /// </summary>
        private TimeZone _timeZone;
        /// <summary>
        /// Display text of the last clicked list entry, compared with each zone's ToString when
        /// changes are applied.
        /// </summary>
        private string _timeZoneSelected;
        private bool _autoAdjust;
        /// <summary>
        /// Set by the OK button and cleared once the changes are written, so a hide without OK
        /// writes nothing.
        /// </summary>
        private bool _applyChanges = false;

        #endregion

        #region Constructors and Destructors

        public USSettingsTimeZoneSelectorWidget()
        {
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            InitializeWidgets();
        }

        #endregion

        #region Public Properties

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
                    _btnList.OnItemClick += _btnList_OnItemClick;
                    _timeZone = KeyTouchApplication.UserSettings.BSP_CurrentTimeZone;
                    int indexSelected = 0;
                    // Counts the non-matching entries before the entry whose Name equals the
                    // current zone's StandardName, and that count becomes its index. A match in
                    // third place gives SelectedIndex 2. Non-matching entries are unselected,
                    // while the matching one keeps its state.
                    foreach (ButtonListWidgetTZ.BLButton button in _btnList.Items)
                    {
                        if (button.Name != _timeZone.StandardName)
                        {
                            button.IsSelected = false;
                            indexSelected++;
                        }
                        else
                        {
                            _btnList.SelectedIndex = indexSelected;
                        }
                    }

                    // Reloading the flag here drops any on or off press from a visit that ended
                    // without OK.
                    _autoAdjust = KeyTouchApplication.UserSettings.BSP_DayLightAdjust;
                    _autoAdjustLabel.Text = _autoAdjust
                                                 ? KeyTouchApplication.Translation.GetText("UserSettings.Timezone.DayLightAdjust") +
                                                   " : " +
                                                   KeyTouchApplication.Translation.GetText("UserSettings.Activated")
                                                 : KeyTouchApplication.Translation.GetText("UserSettings.Timezone.DayLightAdjust") +
                                                   " : " +
                                                   KeyTouchApplication.Translation.GetText("UserSettings.Unactivated");
                }
                else
                {
                    _btnList.OnItemClick -= _btnList_OnItemClick;

                    if (_applyChanges)
                    {
                        KeyTouchApplication.Desktop.ConfigChangedRebuildBinary = true;
                        _applyChanges = false;

                        // Looks up the zone whose ToString equals the clicked text, and the last
                        // match wins. With no match, _timeZone keeps the zone read when the widget
                        // was shown.
                        foreach (TimeZone timeZone in KeyTouchApplication.UserSettings.BSP_SystemTimeZones)
                        {
                            if (timeZone.ToString() == _timeZoneSelected)
                            {
                                _timeZone = timeZone;
                            }
                        }
                        // UTC is read before and after the two setters. The difference, before
                        // minus after (zero or negative), is added to the stored system date-time.
                        DateTime before = System.DateTime.UtcNow;
                        KeyTouchApplication.UserSettings.BSP_CurrentTimeZone = _timeZone;
                        KeyTouchApplication.UserSettings.BSP_DayLightAdjust = _autoAdjust;
                        DateTime after = System.DateTime.UtcNow;
                        TimeSpan total = before.Subtract(after);
                        KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime.Add(total);
                    }

                }
            }
        }

        /// <summary>
        /// Stores the clicked entry's text and marks as selected only the entries whose Name equals
        /// the event value. Nothing reaches settings until OK and a hide.
        /// </summary>
        private void _btnList_OnItemClick(object sender, DeviceListButtonEventArgs e)
        {
            _timeZoneSelected = e.Text;
            foreach (ButtonListWidgetTZ.BLButton button in _btnList.Items)
            {
                button.IsSelected = button.Name == e.Value;
            }

            this.Refresh();
        }
        #endregion

        #region Public Methods

        public override void InitializeWidgets()
        {
            // The current zone and flag are read first, because the label text and the initially
            // selected list entry depend on them.
            _timeZone = KeyTouchApplication.UserSettings.BSP_CurrentTimeZone;
            _autoAdjust = KeyTouchApplication.UserSettings.BSP_DayLightAdjust;

            _autoAdjustLabel = new LabelWidget
            {
                Font = new System.Drawing.Font("Arial", 13, FontStyle.Bold),
                Text = _autoAdjust
                           ? KeyTouchApplication.Translation.GetText("UserSettings.Timezone.DayLightAdjust") + " : " +
                             KeyTouchApplication.Translation.GetText("UserSettings.Activated")
                           : KeyTouchApplication.Translation.GetText("UserSettings.Timezone.DayLightAdjust") + " : " +
                             KeyTouchApplication.Translation.GetText("UserSettings.Unactivated")
            };
            Controls.Add(_autoAdjustLabel);

            _autoAdjustOnBtn = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0,
                0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
            Controls.Add(_autoAdjustOnBtn);
            _autoAdjustOnBtn.MouseDown += AutoAdjustOnBtn_MouseDown;

            _autoAdjustOffBtn = new ButtonWidget(
                ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0,
                0,
                ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
            Controls.Add(_autoAdjustOffBtn);
            _autoAdjustOffBtn.MouseDown += AutoAdjustOffBtn_MouseDown;

            _okBtn = new ButtonWidget(
               ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
               0,
               0,
               ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_OK.png"));
            Controls.Add(_okBtn);
            _okBtn.MouseDown += OkButton_MouseDown;

            _btnList = new ButtonListWidgetTZ(
                               KeyTouchApplication.SkinsDirectory + "TZlistSelected.png",
                               KeyTouchApplication.SkinsDirectory + "TZlistUnselected.png");
            _btnList.DrawOutline = true;
            Controls.Add(_btnList);
            // Each system zone becomes an entry with ToString as text and StandardName as name. It
            // is selected when its StandardName matches the current zone's.
            foreach (TimeZone timezone in KeyTouchApplication.UserSettings.BSP_SystemTimeZones)
            {
                _btnList.Add(timezone.ToString(), timezone.StandardName, timezone.StandardName == _timeZone.StandardName);
            }

            // Portrait shows 4 entries with arrows at top and bottom, and landscape shows 3 with
            // separate offsets for Five and Eight. In every layout the off button sits 52 pixels
            // right of the on button. A landscape resolution other than these two leaves both
            // buttons at 0,0.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                _btnList.ItemsDisplayed = 4;
                _btnList.RelativeLocation = new System.Drawing.Point(20, 10);
                _btnList.ArrowPosition = ArrowPosition.TopBottom;

                _autoAdjustLabel.RelativeLocation = new System.Drawing.Point(22, 272);
                _autoAdjustOnBtn.RelativeLocation = new System.Drawing.Point(22, 295);
                _autoAdjustOffBtn.RelativeLocation = new System.Drawing.Point(74, 295);
                _okBtn.RelativeLocation = new System.Drawing.Point(226, 334);
            }
            else
            {
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
                {
                    _btnList.ItemsDisplayed = 3;
                    _btnList.RelativeLocation = new System.Drawing.Point(32, 20);
                    _autoAdjustLabel.RelativeLocation = new System.Drawing.Point(39, 149);
                    _autoAdjustOnBtn.RelativeLocation = new System.Drawing.Point(39, 171);
                    _autoAdjustOffBtn.RelativeLocation = new System.Drawing.Point(91, 171);
                    _okBtn.RelativeLocation = new System.Drawing.Point(374, 185);
                }
                else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    _btnList.ItemsDisplayed = 3;
                    _btnList.RelativeLocation = new System.Drawing.Point(224, 93);
                    _autoAdjustLabel.RelativeLocation = new System.Drawing.Point(231, 222);
                    _autoAdjustOnBtn.RelativeLocation = new System.Drawing.Point(231, 244);
                    _autoAdjustOffBtn.RelativeLocation = new System.Drawing.Point(283, 244);
                    _okBtn.RelativeLocation = new System.Drawing.Point(566, 258);
                }
            }
        }

        private void OkButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Only flags the changes. They are written when Visible is later set to false.
            _applyChanges = true;
            (Parent as ViewContainerWidget).SelectedWidgetIndex = 0;
        }
        /// <summary>
        /// The on and off buttons change only _autoAdjust and the label text. The flag reaches
        /// settings only through the OK path.
        /// </summary>
        private void AutoAdjustOnBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            _autoAdjust = true;
            _autoAdjustLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Timezone.DayLightAdjust") + " : " +
                             KeyTouchApplication.Translation.GetText("UserSettings.Activated");
            Refresh();
        }
        private void AutoAdjustOffBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            _autoAdjust = false;
            _autoAdjustLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Timezone.DayLightAdjust") + " : " +
                             KeyTouchApplication.Translation.GetText("UserSettings.Unactivated");
            Refresh();
        }

        public override void Draw(Graphics gx)
        {
            if (!this.CanDraw)
            {
                return;
            }

            // Draws every child in Controls order, so the list, added last, is painted over the
            // others.
            for (int i = 0; i < Controls.Count; i++)
            {
                Widget item = Controls[i];

                item.DrawInternal(gx);
            }
        }

        /// <summary>
        /// Each handler is removed before its control is disposed, and the base dispose runs last.
        /// </summary>
        public override void Dispose()
        {
            this._autoAdjustOffBtn.MouseDown -= this.AutoAdjustOffBtn_MouseDown;
            this._autoAdjustOffBtn.Dispose();

            this._autoAdjustOnBtn.MouseDown -= this.AutoAdjustOnBtn_MouseDown;
            this._autoAdjustOnBtn.Dispose();

            this._autoAdjustLabel.Dispose();
            this._btnList.OnItemClick -= this._btnList_OnItemClick;
            this._btnList.Dispose();


            this._okBtn.MouseDown -= this.OkButton_MouseDown;
            this._okBtn.Dispose();
            base.Dispose();
        }
        #endregion
    }
}

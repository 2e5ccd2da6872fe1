/*
 * Shows the backlight settings page, where the user picks automatic or manual mode and, in manual
 * mode, steps the level between 5 and 100 percent. Every press writes straight to UserSettings,
 * where the level is stored as 0–255, so changes take effect at once. When the page becomes
 * visible it captures the current mode and level. When it is hidden, it writes those captured
 * values back unless OK was pressed first. Draw paints the children itself and hides the level
 * controls while automatic mode is on.
 */
using System;
using System.Drawing;
using Braroren.KeyTouch;

namespace Braroren.KeyTouch
{
    public class USSettingsBacklightWidget : Widget
    {
        private ButtonWidget _backlightAutoButton;
        private ButtonWidget _backlightManuButton;
        private ButtonWidget _incBtn;
        private ButtonWidget _decBtn;
        private LabelWidget _backlightStatusLabel;
        private LabelWidget _backlightValueLabel;
        private ButtonWidget _okBtn;

        /// <summary>
        /// Mode captured when the page is shown; the Auto and Manual buttons never change it, so it
        /// holds the value to restore on cancel.
        /// </summary>
        private bool _backlightAuto;
        private int _backlightValue;
        /// <summary>
        /// Level in percent captured when shown, converted back to 0–255 when the page is hidden
        /// without OK.
        /// </summary>
        private int _originalValue;
        private bool _mouseDown;
        /// <summary>
        /// Set by OK and cleared by the next hide, so only that one hide skips the restore.
        /// </summary>
        private bool _applyChanges;

        /// <summary>
        /// Percent step per press of the plus or minus button.
        /// </summary>
        public int Increment { get; set; }

        /// <summary>
        /// Showing and hiding the page is what starts and ends an edit session, so the snapshot and
        /// the restore live in this setter.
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
                    MouseMove += USSettingsBacklightWidget_MouseMove;
                    MouseUp += USSettingsBacklightWidget_MouseUp;
                    _mouseDown = false;

                    _backlightAuto = KeyTouchApplication.UserSettings.BSP_BackLightMode;
                    _backlightStatusLabel.Text = _backlightAuto ? KeyTouchApplication.Translation.GetText("UserSettings.Backlight.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Backlight.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated");
                    // The stored level is 0–255 and is shown as a percent: 128 gives 100 * 128 /
                    // 255.0 = 50.2, which Convert.ToInt32 rounds to 50.
                    int val = KeyTouchApplication.UserSettings.BSP_BackLightLevel;
                    val = Convert.ToInt32(100 * val / 255.0);
                    _backlightValue = val;
                    _backlightValueLabel.Text = _backlightValue + " %";
                    _originalValue = _backlightValue;
                }
                else
                {

                    MouseMove -= USSettingsBacklightWidget_MouseMove;
                    MouseUp -= USSettingsBacklightWidget_MouseUp;
                    _mouseDown = false;

                    // Without OK, the mode and level written by the buttons are rolled back. For
                    // example, 50 % gives 255 * 50 / 100.0 = 127.5, which Convert.ToInt32 rounds
                    // half to even, giving 128.
                    if (_applyChanges)
                    {
                        _applyChanges = false;
                    }
                    else
                    {
                        KeyTouchApplication.UserSettings.BSP_BackLightMode = _backlightAuto;
                        KeyTouchApplication.UserSettings.BSP_BackLightLevel = Convert.ToInt32(255 * _originalValue / 100.0);
                    }
                }
            }
        }


        public USSettingsBacklightWidget()
        {
            // Bounds are set before InitializeWidgets because its layout uses this.Width and
            // this.Height.
            this.AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            this.Increment = 1;

            _backlightAuto = KeyTouchApplication.UserSettings.BSP_BackLightMode;
            _backlightValue = KeyTouchApplication.UserSettings.BSP_BackLightLevel;

            InitializeWidgets();
        }

        private void USSettingsBacklightWidget_MouseUp(object sender, CustomMouseEventArgs e)
        {
            _mouseDown = false;
        }

        private void USSettingsBacklightWidget_MouseMove(object sender, CustomMouseEventArgs e)
        {
        }

        public override void InitializeWidgets()
        {
            _backlightStatusLabel = new LabelWidget()
            {
                Font = StyleSheet.Fonts.Arial13B,
                Text = KeyTouchApplication.UserSettings.BSP_BackLightMode ? KeyTouchApplication.Translation.GetText("UserSettings.Backlight.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Backlight.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated")
            };
            this.Controls.Add(_backlightStatusLabel);

            // A copy of the default descriptor, centred in both states, so the percent text sits
            // between the minus and plus buttons.
            var labelDescriptor = LabelDescriptor.Default;
            labelDescriptor.ExpandedLabelAlign = LabelAlign.center;
            labelDescriptor.ContractedLabelAlign = LabelAlign.center;

            _backlightValueLabel = new LabelWidget(labelDescriptor)
            {
                Text = KeyTouchApplication.UserSettings.BSP_BackLightLevel + " %",
                Font = StyleSheet.Fonts.Arial13B,
                Width = 60
            };
            this.Controls.Add(_backlightValueLabel);

            _backlightAutoButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
            _backlightAutoButton.MouseDown += BacklightAutoButton_MouseDown;
            Controls.Add(_backlightAutoButton);

            _backlightManuButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
            _backlightManuButton.MouseDown += BacklightManuButton_MouseDown;
            Controls.Add(_backlightManuButton);

            // The minus, plus, value and OK controls get fixed positions here; only OK is moved
            // again below.
            _decBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 80, 130, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim-.png"));
            Controls.Add(_decBtn);
            _decBtn.MouseDown += DecBtn_MouseDown;

            _incBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 180, 130, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + "dim+.png"));
            Controls.Add(_incBtn);
            _incBtn.MouseDown += IncBtn_MouseDown;

            _backlightValueLabel.RelativeLocation = new Point(118, 140);

            _okBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 175, 180, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_OK.png"));
            Controls.Add(_okBtn);
            _okBtn.MouseDown += OkBtn_MouseDown;

            // The header row is placed by orientation and, in landscape, by resolution. Any other
            // landscape resolution leaves the status label and mode buttons at their starting
            // positions and OK at (175, 180).
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                _backlightStatusLabel.RelativeLocation = new Point(20, 50);
                _backlightAutoButton.RelativeLocation = new Point(20, 80);
                _backlightManuButton.RelativeLocation = new Point(70, 80);
                _okBtn.RelativeLocation = new Point(this.Width - _okBtn.Width - 10, this.Height - _okBtn.Height - 15);
            }
            else
            {
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
                {
                    _backlightStatusLabel.RelativeLocation = new Point(20, 50);
                    _backlightAutoButton.RelativeLocation = new Point(300, 40);
                    _backlightManuButton.RelativeLocation = new Point(350, 40);
                    _okBtn.RelativeLocation = new Point(this.Width - _okBtn.Width - 10, this.Height - _okBtn.Height - 11);
                }
                else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    _backlightStatusLabel.RelativeLocation = new Point(15, 35);
                    _backlightAutoButton.RelativeLocation = new Point(this.Width - 110, 30);
                    _backlightManuButton.RelativeLocation = new Point(this.Width - 50, 30);
                    _okBtn.RelativeLocation = new Point(this.Width - _okBtn.Width - 10, this.Height - _okBtn.Height - 10);
                }
            }
        }

        private void IncBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Clamps at 100. With Increment 1, a value of 99 goes to 100, and a further press
            // stays at 100, writing 255.
            if (_backlightValue + Increment >= 100)
            {
                _backlightValue = 100;
                KeyTouchApplication.UserSettings.BSP_BackLightLevel = Convert.ToInt32(255 * _backlightValue / 100.0);
                _backlightValueLabel.Text = _backlightValue + " %";
            }
            else
            {
                _backlightValue += Increment;
                KeyTouchApplication.UserSettings.BSP_BackLightLevel = Convert.ToInt32(255 * _backlightValue / 100.0);
                _backlightValueLabel.Text = _backlightValue + " %";
            }

            Refresh();
        }

        private void DecBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // The floor is 5 rather than 0, so 5 % gives 255 * 5 / 100.0 = 12.75, which rounds to
            // 13.
            if (_backlightValue - Increment < 5)
            {
                _backlightValue = 5;
                KeyTouchApplication.UserSettings.BSP_BackLightLevel = Convert.ToInt32(255 * _backlightValue / 100.0);
                _backlightValueLabel.Text = _backlightValue + " %";
            }
            else
            {
                _backlightValue -= Increment;
                KeyTouchApplication.UserSettings.BSP_BackLightLevel = Convert.ToInt32(255 * _backlightValue / 100.0);
                _backlightValueLabel.Text = _backlightValue + " %";
            }

            Refresh();
        }

        private void BacklightAutoButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // This writes the setting directly and leaves _backlightAuto alone, so a later hide
            // without OK puts back the mode captured on show.
            KeyTouchApplication.UserSettings.BSP_BackLightMode = true;
            _backlightStatusLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Backlight.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated");
            Refresh();
        }

        private void BacklightManuButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            KeyTouchApplication.UserSettings.BSP_BackLightMode = false;
            _backlightStatusLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Backlight.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated");
            Refresh();
        }

        private void OkBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // The flag must be set before the parent switches views, so that the hide which may
            // follow sees it and keeps the new settings.
            _applyChanges = true;
            // The cast assumes this page sits inside a ViewContainerWidget; index 0 is selected
            // there.
            ViewContainerWidget parent = (ViewContainerWidget)this.Parent;
            parent.SelectedWidgetIndex = 0;
        }

        /// <summary>
        /// Children are drawn explicitly in this order rather than through Controls, which is how
        /// the level controls can be left out.
        /// </summary>
        public override void Draw(Graphics gx)
        {
            if (this.CanDraw)
            {
                _backlightStatusLabel.DrawInternal(gx);
                _backlightAutoButton.DrawInternal(gx);
                _backlightManuButton.DrawInternal(gx);

                // The value label and the plus and minus buttons are painted only in manual mode,
                // read live from the settings so a mode press shows or hides them after Refresh.
                if (!KeyTouchApplication.UserSettings.BSP_BackLightMode)
                {
                    _backlightValueLabel.DrawInternal(gx);
                    _incBtn.DrawInternal(gx);
                    _decBtn.DrawInternal(gx);
                }

                _okBtn.DrawInternal(gx);
            }
        }
    }
}

/*
 * Shows a settings page for the white LED halo with two on/off button pairs: one for the LED
 * status and one for its mode. Both values are read from UserSettings into _haloOn and
 * _blinkState, and the buttons change only these local copies and the label texts. OK sets
 * _applyChanges and switches the parent to page 0. The settings are written back only when Visible
 * is later set to false with that flag set. Showing the page again reloads the stored values, so
 * unapplied edits are dropped. The mode label and buttons are shown and drawn only while the halo
 * is on, and the layout depends on orientation and resolution.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Braroren.KeyTouch;
using Braroren.KeyTouch.Plugin;
namespace Braroren.KeyTouch
{
    public class USSettingsHaloWidget : Widget
    {
        #region Members

        ButtonWidget _haloOnButton = null;
        ButtonWidget _haloOffButton = null;
        ButtonWidget _blinkOnButton = null;
        ButtonWidget _blinkOffButton = null;
        LabelWidget _haloLabel = null;
        LabelWidget _blinkLabel = null;
        ButtonWidget _okButton = null;
        /// <summary>
        /// Local copy of BSP_WhiteLEDStatus, edited by the halo buttons until it is applied.
        /// </summary>
        bool _haloOn;
        /// <summary>
        /// Local copy of BSP_WhiteLEDMode, edited by the blink buttons.
        /// </summary>
        bool _blinkState;
        /// <summary>
        /// Set only by OK. It decides whether hiding the page saves the edits or drops them.
        /// </summary>
        bool _applyChanges;

        #endregion

        #region Properties

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            // Showing reloads from UserSettings. Hiding saves only if OK was pressed, so leaving
            // the page any other way discards the edits.
            set
            {
                base.Visible = value;
                if (value)
                {
                    InitializeParameters();
                }
                else
                {
                    if (_applyChanges)
                    {
                        // Cleared before writing so that a later hide without OK does not write
                        // again.
                        _applyChanges = false;
                        KeyTouchApplication.UserSettings.BSP_WhiteLEDStatus = _haloOn;
                        // The mode is written only when the halo is on. With the halo off, the
                        // stored mode keeps its previous value.
                        if (_haloOn)
                            KeyTouchApplication.UserSettings.BSP_WhiteLEDMode = _blinkState;
                    }
                }
            }
        }

        #endregion

        #region Constructors

        public USSettingsHaloWidget()
        {
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            InitializeWidgets();
        }

        #endregion
        #region IWidget Methods

        public override void InitializeWidgets()
        {
            // The same reads happen again in InitializeParameters each time the page is shown.
            _haloOn = KeyTouchApplication.UserSettings.BSP_WhiteLEDStatus;
            _blinkState = KeyTouchApplication.UserSettings.BSP_WhiteLEDMode;

            // One descriptor, left-aligned, is shared by both labels.
            LabelDescriptor ld = LabelDescriptor.Default;
            ld.ContractedLabelAlign = LabelAlign.left;
            _haloLabel = new LabelWidget(ld);
            _haloLabel.Font = StyleSheet.Fonts.Arial13B;
            _haloLabel.Name = "HaloLabel";
            _haloLabel.LabelLayout = LabelLayout.Expand;
            // The halo label sits at top 50 in every layout. The blink label's top is set per
            // layout below.
            _haloLabel.RelativeTop = 50;
            _haloLabel.Text = (_haloOn ? KeyTouchApplication.Translation.GetText("UserSettings.Halo.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Halo.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));
            Controls.Add(_haloLabel);
            _blinkLabel = new LabelWidget(ld);
            _blinkLabel.Font = StyleSheet.Fonts.Arial13B;
            _blinkLabel.Name = "BlinkLabel";
            _blinkLabel.LabelLayout = LabelLayout.Expand;
            _blinkLabel.Text = (_blinkState ? KeyTouchApplication.Translation.GetText("UserSettings.Halo.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Halo.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));
            Controls.Add(_blinkLabel);
            // Blink controls are hidden from the start unless the halo is on.
            _blinkLabel.Visible = _haloOn;

            // The four toggle buttons are created at (0, 0) and placed later by the layout
            // branches.
            _haloOnButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
            Controls.Add(_haloOnButton);
            _haloOnButton.MouseDown += new EventHandler<CustomMouseEventArgs>(HaloOnButton_MouseDown);
            _haloOffButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
            Controls.Add(_haloOffButton);
            _haloOffButton.MouseDown += new EventHandler<CustomMouseEventArgs>(HaloOffButton_MouseDown);

            _blinkOnButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
            Controls.Add(_blinkOnButton);
            _blinkOnButton.MouseDown += new EventHandler<CustomMouseEventArgs>(BlinkOnButton_MouseDown);
            _blinkOffButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
            Controls.Add(_blinkOffButton);
            _blinkOffButton.MouseDown += new EventHandler<CustomMouseEventArgs>(BlinkOffButton_MouseDown);

            _okButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                300, 280, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_OK.png"));
            Controls.Add(_okButton);
            // Places OK 10 pixels in from the bottom-right corner. For example, a 480x320 widget
            // with a 50x50 button gives (480 - 50 - 10, 320 - 50 - 10) = (420, 260).
            _okButton.RelativeLocation = new Point(Width - _okButton.Width - 10, Height - _okButton.Height - 10);
            _okButton.MouseDown += new EventHandler<CustomMouseEventArgs>(OkButton_MouseDown);

            // Portrait stacks each label above its button pair. Both labels start at x = 20 and
            // span the rest of the width.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {

                _blinkLabel.RelativeTop = 150;

                _haloOnButton.RelativeLocation = new Point(20, 80);
                _haloOffButton.RelativeLocation = new Point(70, 80);
                _blinkOnButton.RelativeLocation = new Point(20, 180);
                _blinkOffButton.RelativeLocation = new Point(70, 180);
                _haloLabel.RelativeLeft = 20;
                _blinkLabel.RelativeLeft = 20;
                _haloLabel.Width = Width - _haloLabel.RelativeLeft;
                _blinkLabel.Width = Width - _haloLabel.RelativeLeft;
            }
            else
            {
                // 7-inch landscape puts the buttons to the right of the labels at fixed x
                // positions 300 and 350.
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
                {
                    _blinkLabel.RelativeTop = 100;
                    _haloOnButton.RelativeLocation = new Point(300, 40);
                    _haloOffButton.RelativeLocation = new Point(350, 40);
                    _blinkOnButton.RelativeLocation = new Point(300, 100);
                    _blinkOffButton.RelativeLocation = new Point(350, 100);
                    _haloLabel.RelativeLeft = 50;
                    _blinkLabel.RelativeLeft = 50;
                    // The label ends where its On button starts: 300 - 50 = 250 pixels wide.
                    _haloLabel.Width = _haloOnButton.RelativeLeft - _haloLabel.RelativeLeft;
                    _blinkLabel.Width = _blinkOnButton.RelativeLeft - _haloLabel.RelativeLeft;
                    _okButton.RelativeTop -= 1;
                }
                else
                {
                    // 8-inch landscape anchors the buttons to the right edge at Width - 110 and
                    // Width - 50. With any other landscape resolution the toggle buttons stay at
                    // (0, 0) and the blink label's top is not set.
                    if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                    {
                        _blinkLabel.RelativeTop = 100;
                        _haloOnButton.RelativeLocation = new Point(Width - 110, 50);
                        _haloOffButton.RelativeLocation = new Point(Width - 50, 50);
                        _blinkOnButton.RelativeLocation = new Point(Width - 110, 100);
                        _blinkOffButton.RelativeLocation = new Point(Width - 50, 100);
                        _haloLabel.RelativeLeft = 50;
                        _blinkLabel.RelativeLeft = 50;
                        _haloLabel.Width = _haloOnButton.RelativeLeft - _haloLabel.RelativeLeft;
                        _blinkLabel.Width = _blinkOnButton.RelativeLeft - _haloLabel.RelativeLeft;
                    }
                }
            }
        }
        #endregion

        #region Events
        // Events processing
        void HaloOffButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Turning the halo off hides the blink controls but keeps _blinkState. The label shows
            // the unactivated text.
            _haloOn = false;
            _blinkLabel.Visible = _haloOn;
            _blinkOnButton.Visible = _haloOn;
            _blinkOffButton.Visible = _haloOn;
            _haloLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Halo.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated");
            // Refresh redraws the page so the hidden blink controls disappear.
            Refresh();
        }

        void HaloOnButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            _haloOn = true;
            _blinkLabel.Visible = _haloOn;
            _blinkOnButton.Visible = _haloOn;
            _blinkOffButton.Visible = _haloOn;
            _haloLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Halo.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated");
            Refresh();
        }

        void BlinkOffButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Only the local value and the label change. Nothing is stored until OK and hide.
            _blinkState = false;
            _blinkLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Halo.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated");
            Refresh();
        }

        void BlinkOnButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            _blinkState = true;
            _blinkLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Halo.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated");
            Refresh();
        }

        void OkButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // The flag must be set before the parent switches pages, so the save happens once this
            // widget's Visible becomes false.
            _applyChanges = true;
            ((ViewContainerWidget)Parent).SelectedWidgetIndex = 0;
        }

        /// <summary>
        /// Called on every show. It discards unsaved edits and brings labels and visibility back in
        /// line with the stored settings.
        /// </summary>
        void InitializeParameters()
        {
            _haloOn = KeyTouchApplication.UserSettings.BSP_WhiteLEDStatus;
            _haloLabel.Text = (_haloOn ? KeyTouchApplication.Translation.GetText("UserSettings.Halo.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Halo.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));
            _blinkState = KeyTouchApplication.UserSettings.BSP_WhiteLEDMode;
            _blinkLabel.Text = (_blinkState ? KeyTouchApplication.Translation.GetText("UserSettings.Halo.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Halo.Status") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));
            _blinkLabel.Visible = _haloOn;
            _blinkOnButton.Visible = _haloOn;
            _blinkOffButton.Visible = _haloOn;
        }
        #endregion

        #region IWidget Overrides

        /// <summary>
        /// The halo controls and OK are always drawn. The blink controls are drawn only while
        /// _haloOn is true, matching their Visible flags.
        /// </summary>
        public override void Draw(System.Drawing.Graphics gx)
        {
            if (CanDraw == true)
            {
                _haloLabel.DrawInternal(gx);
                _haloOnButton.DrawInternal(gx);
                _haloOffButton.DrawInternal(gx);
                _okButton.DrawInternal(gx);
                if (_haloOn == true)
                {
                    _blinkLabel.DrawInternal(gx);
                    _blinkOnButton.DrawInternal(gx);
                    _blinkOffButton.DrawInternal(gx);
                }
            }
        }
        #endregion
    }
}

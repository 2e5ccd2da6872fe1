/*
 * Panel for the device selected in the desktop's devices list. It shows the device's wake-up
 * setting with on and off buttons. When the device has trivial commands, it also shows whether one
 * is the quick action, with a button to edit them. The constructor places all child widgets once,
 * by orientation and resolution. Each time Visible becomes true, InitializeParameters reads the
 * selected device again to set texts and visibility. The wake-up buttons save the choice through
 * UserSettings and update the label. The edit button switches the parent ViewContainerWidget to
 * its second view. Draw paints the children itself, including the quick-action image and label
 * that are not in Controls.
 */
using System;
using System.Drawing;
using Braroren.KeyTouch.Plugin.New;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Layout Device advanced parameters.
    /// </summary>
    public class DeviceAdvancedParametersViewWidget : Widget
    {
        #region Fields

        /// <summary>
        ///  Wake up ON  button.
        /// </summary>
        private ButtonWidget _wakeUpOnBtn;

        /// <summary>
        /// Wake up OFF button.
        /// </summary>
        private ButtonWidget _wakeUpOffBtn;

        /// <summary>
        /// Edit TrivialCommands button.
        /// </summary>
        private ButtonWidget _editTCBtn;

        /// <summary>
        /// Device WakeUp.
        /// </summary>
        private LabelWidget _statusLabel;

        /// <summary>
        /// Device TC.
        /// </summary>
        private LabelWidget _tcStatusLabel;

        /// <summary>
        /// Device TC Value.
        /// </summary>
        private LabelWidget _tcValueLabel;

        /// <summary>
        /// Quick action image.
        /// </summary>
        private ImageWidget _quickActionImg;

        /// <summary>
        /// Quick action label.
        /// </summary>
        private LabelWidget _quickActionLabel;

        /// <summary>
        /// Start position of the horizontal line.
        /// </summary>
        private int _lineStartX;

        /// <summary>
        /// Y position of the horizontal line.
        /// </summary>
        private int _lineStartY;

        /// <summary>
        /// Length of the line.
        /// </summary>
        private int _lineLength;

        /// <summary>
        /// Horizontal line under the tabs.
        /// </summary>
        private HorizontalLineWidget _line;

        #endregion Fields

        #region Properties/Indexers/Events

        /// <summary>
        /// Visible property.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }

            set
            {
                // Base visibility is set first. The device data is then read again on every show,
                // so the panel follows a device selected after construction.
                base.Visible = value;

                if (value)
                {
                    // Profile portrait
                    if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.SevenPointFive)
                    {
                        // In portrait at 7.5 resolution the header title is widened by 42 pixels
                        // while this panel shows and narrowed by 42 when it hides. The two stay
                        // balanced only when shows and hides alternate.
                        KeyTouchApplication.Desktop.Header.TitleWidth += 42;
                    }

                    // Needs a selected device in DevicesListWidget, whose name, category, wake-up
                    // flag and trivial commands decide what is shown.
                    InitializeParameters();
                }
                else
                {
                    // Profile portrait
                    if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.SevenPointFive)
                    {
                        KeyTouchApplication.Desktop.Header.TitleWidth -= 42;
                    }
                }
            }
        }
        #endregion Properties/Indexers/Events

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the devices view parameters widget.
        /// </summary>
        public DeviceAdvancedParametersViewWidget()
        {
            // Bounds must be set before InitializeWidgets, because the layout there reads Width.
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;

            InitializeWidgets();
        }

        /// <summary>
        /// Initializes all widget.
        /// </summary>
        public override void InitializeWidgets()
        {
            //***************************************************
            //********* Initialize WakeUp **************************
            //**************************************************
            // WakeUp device label
            _statusLabel = new LabelWidget() { Font = new Font("Arial", 13, FontStyle.Bold) };

            // Yes
            _wakeUpOnBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
            // Both wake-up buttons share one square skin and differ only by their select or
            // unselect icon.
            _wakeUpOnBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(WakeUpOnBtn_MouseDown);

            // Non
            _wakeUpOffBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
            // Each wake-up handler saves True or False under the wakeup key for the device's
            // position and sets DeviceWakeUp. It then rebuilds the label from the flag just set
            // and refreshes the panel.
            _wakeUpOffBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(WakeUpOffBtn_MouseDown);

            // Ajouter les widgets
            Controls.Add(_statusLabel);
            Controls.Add(_wakeUpOnBtn);
            Controls.Add(_wakeUpOffBtn);

            //*************************************************************
            //************* Device Trivial Commands **************************
            //**************************************************************
            _tcStatusLabel = new LabelWidget() { Text = string.Format("{0} :", KeyTouchApplication.Translation.GetText("Device.Advanced.Parameters.TrivialCommand")), Font = new Font("Arial", 13, FontStyle.Bold) };
            _tcValueLabel = new LabelWidget() { Font = new Font("Arial", 13, FontStyle.Bold) };
            _editTCBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_write.png"));
            // The edit handler casts Parent to ViewContainerWidget and selects index 1, so this
            // panel must sit in such a container.
            _editTCBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(EditBtn_MouseDown);

            // Quick action
            _quickActionImg = new ImageWidget { ImagePath = KeyTouchApplication.IconsDirectory + "btQuickAction.png", Parent = this };
            // The quick-action image and label get this as Parent but are not added to Controls;
            // Draw paints them explicitly.
            _quickActionLabel = new LabelWidget { Parent = this, TranslationKey = string.Empty, Font = StyleSheet.Fonts.Arial13B };

            Controls.Add(_tcStatusLabel);
            Controls.Add(_tcValueLabel);
            Controls.Add(_editTCBtn);

            // Portrait stacks everything in one column at x 15, while landscape at 7.5 or 8
            // resolution puts the buttons against the right edge. Any other landscape resolution
            // leaves default positions and zero line coordinates.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                _statusLabel.RelativeLocation = new Point(15, 0);
                // Width is the panel's Width minus the label's X position, read after its location
                // is set on the line above.
                _statusLabel.Width = Width - _statusLabel.AbsoluteBounds.X;
                // Off sits 50 pixels to the right of on, both 30 pixels below the label.
                _wakeUpOffBtn.RelativeLocation = new Point(65, 30);
                _wakeUpOnBtn.RelativeLocation = new Point(15, 30);

                _tcStatusLabel.RelativeLocation = new Point(15, 90);
                _tcValueLabel.RelativeLocation = new Point(15, 120);
                _editTCBtn.RelativeLocation = new Point(15, 150);

                // Quick action
                _quickActionImg.RelativeLocation = new Point(15, 240);
                _quickActionLabel.RelativeLocation = new Point(50, 205);

                // Coordinates Line
                _lineStartX = 50;
                // Line coordinates are only stored here; InitializeParameters creates the line on
                // the first show of a device with trivial commands.
                _lineStartY = 80;
                _lineLength = 175;

                // Widths are set once every label is placed; for the status label this repeats the
                // assignment made above.
                _statusLabel.Width = Width - _statusLabel.AbsoluteBounds.X;
                _tcStatusLabel.Width = Width - _tcStatusLabel.AbsoluteBounds.X;
                _tcValueLabel.Width = Width - _tcValueLabel.AbsoluteBounds.X;
                _quickActionLabel.Width = Width - _quickActionLabel.AbsoluteBounds.X;
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.SevenPointFive)
            {
                _statusLabel.RelativeLocation = new Point(15, 35);
                // Buttons are placed from the right edge: with a Width of 400, off sits at x 350
                // and on at x 290.
                _wakeUpOffBtn.RelativeLocation = new Point(this.Width - 50, 30);
                _wakeUpOnBtn.RelativeLocation = new Point(this.Width - 110, 30);

                _tcStatusLabel.RelativeLocation = new Point(15, 120);
                _tcValueLabel.RelativeLocation = new Point(15, 150);
                // The edit button shares the off button's column, beside the trivial-command
                // label.
                _editTCBtn.RelativeLocation = new Point(this.Width - 50, 113);

                // Quick action
                _quickActionImg.RelativeLocation = new Point(15, 220);
                _quickActionLabel.RelativeLocation = new Point(50, 185);

                // Coordinates Line
                _lineStartX = 75;
                _lineStartY = 90;
                _lineLength = 275;
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                // Resolution Eight in landscape uses exactly the 7.5 layout.
                _statusLabel.RelativeLocation = new Point(15, 35);
                _wakeUpOffBtn.RelativeLocation = new Point(this.Width - 50, 30);
                _wakeUpOnBtn.RelativeLocation = new Point(this.Width - 110, 30);

                _tcStatusLabel.RelativeLocation = new Point(15, 120);
                _tcValueLabel.RelativeLocation = new Point(15, 150);
                _editTCBtn.RelativeLocation = new Point(this.Width - 50, 113);

                // Quick action
                _quickActionImg.RelativeLocation = new Point(15, 220);
                _quickActionLabel.RelativeLocation = new Point(50, 185);

                // Coordinates Line
                _lineStartX = 75;
                _lineStartY = 90;
                _lineLength = 275;
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Edit TrivialCommands.
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Mouse argument</param>
        private void EditBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            (Parent as ViewContainerWidget).SelectedWidgetIndex = 1;
        }

        /// <summary>
        /// Action for wake up Off btn.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">MouseEvent methods</param>
        private void WakeUpOffBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Save the configuration
            KeyTouchApplication.UserSettings.SaveDisplayConfiguration(KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DevicePosition, "wakeup", "False");

            // Change the profile
            KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceWakeUp = false;

            // Change the label
            _statusLabel.Text = string.Format("{0} : {1}", KeyTouchApplication.Translation.GetText("Device.Advanced.Parameters.WakeUp"), KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceWakeUp ? KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));

            // Refresh
            Refresh();
        }

        /// <summary>
        /// Action for wake up On btn.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">MouseEvent methods</param>
        private void WakeUpOnBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Save the configuration
            KeyTouchApplication.UserSettings.SaveDisplayConfiguration(KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DevicePosition, "wakeup", "True");
            
            // Change the profile
            KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceWakeUp = true;

            // Change the label
            _statusLabel.Text = string.Format("{0} : {1}", KeyTouchApplication.Translation.GetText("Device.Advanced.Parameters.WakeUp"), KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceWakeUp ? KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));

            // Refresh
            Refresh();
        }

        /// <summary>
        /// Initialize device parameters.
        /// </summary>
        private void InitializeParameters()
        {
            // Initialization of the display according to the simple or dimmer states
            if (KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceName.ToLower() != "simple" || (KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.Device.Descriptor.CategoryName.ToLower() != "shutter" && KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.Device.Descriptor.CategoryName.ToLower() != "blind"))
            {
                // The wake-up row is hidden only for a device named simple whose category is
                // shutter or blind, compared case-insensitively. For example, Simple in Blind
                // hides it, while Simple in Light shows it.
                _statusLabel.Visible = true;
                _wakeUpOffBtn.Visible = true;
                _wakeUpOnBtn.Visible = true;

                // The label joins the translated wake-up text and the translated activated or
                // unactivated text with a colon.
                _statusLabel.Text = string.Format("{0} : {1}", KeyTouchApplication.Translation.GetText("Device.Advanced.Parameters.WakeUp"), KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceWakeUp ? KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));
            }
            else
            {
                _statusLabel.Visible = false;
                _wakeUpOffBtn.Visible = false;
                _wakeUpOnBtn.Visible = false;
            }

            // Display TrivialCommands only it exists
            if (KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceTrivialCommands != null && KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceTrivialCommands.Count > 0)
            {
                // Trivial-command widgets show only when the device's command list is non-null and
                // non-empty.
                _editTCBtn.Visible = true;
                _tcStatusLabel.Visible = true;
                _tcValueLabel.Visible = true;

                _quickActionImg.Visible = true;
                _quickActionLabel.Visible = true;

                // The quick action belongs to this device only when the TrivialCommand setting is
                // on and TrivialCommandId equals the device's DeviceID.
                if (KeyTouchApplication.UserSettings.TrivialCommand && KeyTouchApplication.UserSettings.TrivialCommandId == KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID)
                {
                    _quickActionImg.Visible = true;
                    _tcValueLabel.TranslationKey = "TrivialCommand.Selected";

                    // Trivialcommandvalue indexes the device's commands; an index past the end
                    // shows just "= ". For example, three commands with a value of 3 give "= ".
                    if (KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceTrivialCommands.Count > KeyTouchApplication.UserSettings.Trivialcommandvalue)
                    {
                        _quickActionLabel.Text = "= " + KeyTouchApplication.Translation.GetText(KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceTrivialCommands[KeyTouchApplication.UserSettings.Trivialcommandvalue].Label);
                    }
                    else
                    {
                        _quickActionLabel.Text = "= " + string.Empty;
                    }
                }
                else
                {
                    // Another device holds the quick action, or none does: the image hides and the
                    // label is emptied.
                    _quickActionImg.Visible = false;
                    _tcValueLabel.TranslationKey = "TrivialCommand.NotSelected";
                    _quickActionLabel.Text = string.Empty;
                }

                // Create a line under general and lighting tabs
                if (_line == null)
                {
                    // Created once and kept in Controls; later calls, even for devices without
                    // trivial commands, neither remove nor hide it.
                    _line = new HorizontalLineWidget(_lineStartX, _lineStartY, _lineLength, Color.FromArgb(128, 128, 128));
                    Controls.Add(_line);
                }
            }
            else
            {
                _editTCBtn.Visible = false;
                _tcStatusLabel.Visible = false;
                _tcValueLabel.Visible = false;
                _quickActionLabel.Visible = false;
                _quickActionImg.Visible = false;
            }
        }

        /// <summary>
        /// Draw the widget.
        /// </summary>
        /// <param name="gx">Graphics object support of the draw</param>
        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                // Children are drawn in Controls order, and only where they intersect the clip
                // region.
                Rectangle rectangleClip = Rectangle.Round(gx.ClipBounds);
                for (int i = 0; i < Controls.Count; i++)
                {
                    Widget w = Controls[i];
                    Rectangle rectangle = Rectangle.Intersect(rectangleClip, w.AbsoluteBounds);
                    // A HorizontalLineWidget, matched by full type name, is drawn even when it
                    // lies outside the clip.
                    if (!rectangle.IsEmpty || w.GetType() == Type.GetType("Braroren.KeyTouch.HorizontalLineWidget"))
                    {
                        w.DrawInternal(gx);
                    }
                }

                // Drawn after all children, so they appear on top; being outside Controls, the
                // loop above never paints them.
                _quickActionImg.DrawInternal(gx);
                _quickActionLabel.DrawInternal(gx);
            }
        }

        #endregion Methods
    }
}

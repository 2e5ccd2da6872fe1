/*
 * A button that sends device commands. The constructor builds two child ButtonWidgets from a
 * ButtonActionDescriptor, one for contracted mode and one for expanded mode, and loads their icons
 * and backgrounds. It then writes the children's sizes back into the descriptor so that
 * ExpandableWidget can compute bounds. AddCommand sorts commands into one press slot and one
 * release slot, and the mouse down and up handlers send them through
 * KeyTouchApplication.Com_SendAction with the current DeviceID. RaiseModeChange, Draw and Animate
 * act on the child that matches the current mode, and Dispose releases both children and detaches
 * the handlers.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Braroren.KeyTouch
{
    public class DeviceButtonWidget : ExpandableWidget, IWidgetParameter
    {
        private ButtonWidget _contractedButton;
        private ButtonWidget _expandedButton;
        /// <summary>
        /// AddCommand sets this from the first command whose name starts with "onPress"; while it
        /// is null, mouse down sends nothing.
        /// </summary>
        protected CommandDescriptor _pressCommand;
        /// <summary>
        /// AddCommand sets this from the first command whose name starts with "onRelease"; while it
        /// is null, mouse up sends nothing.
        /// </summary>
        protected CommandDescriptor _releaseCommand;
        /// <summary>
        /// Passed with every command that is sent; it stays 0 until DeviceID is set.
        /// </summary>
        protected int _deviceID;
        protected ButtonActionDescriptor _buttonActionDescriptor;
        public CommandDescriptor PressCommand
        {
            get
            {
                return this._pressCommand;
            }
        }
        public CommandDescriptor releaseCommand
        {
            get
            {
                return this._releaseCommand;
            }
        }
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Empty strings and unchanged values are ignored, so an empty translation cannot
                // blank the label. A child button's label only changes if the descriptor shows
                // labels in that child's mode, but base.Text is always updated.
                if (base.Text != value && value != "")
                {
                    if (this.Descriptor.ShowLabelContracted)
                    {
                        this._contractedButton.Text = value;
                    }
                    if (this.Descriptor.ShowLabelExpand)
                    {
                        this._expandedButton.Text = value;
                    }
                    base.Text = value;
                }
            }
        }
        public int DeviceID
        {
            get
            {
                return this._deviceID;
            }
            set
            {
                this._deviceID = value;
            }
        }
        public string DescriptorId
        {
            get
            {
                return this._buttonActionDescriptor.ActionId;
            }
        }
        public ButtonActionDescriptor Descriptor
        {
            get
            {
                return this._buttonActionDescriptor;
            }
        }
        public override BaseDescriptor ExpandableDescriptor
        {
            get
            {
                return this.Descriptor;
            }
        }
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                // Only a real change is pushed to both children, whether or not they are currently
                // visible.
                if (base.ForeColor != value)
                {
                    base.ForeColor = value;
                    this._expandedButton.ForeColor = value;
                    this._contractedButton.ForeColor = value;
                }
            }
        }
        public AlphaImage IconExpanded
        {
            get
            {
                return this._expandedButton.Icon;
            }
            set
            {
                // Afterwards the child's bounds are copied into the rectangle that
                // ExpandableWidget.AbsoluteBounds returns while expanded, so that rectangle
                // follows the new icon.
                this._expandedButton.Icon = value;
                this._expandedAbsoluteBound = this._expandedButton.AbsoluteBounds;
            }
        }
        public int TextWidth
        {
            get
            {
                // Returns -1 when there is no expanded child or when the descriptor hides the
                // button in expanded mode.
                if (this._expandedButton != null && this.Descriptor.ShowOnExpandedMode)
                {
                    return this._expandedButton.TextWidth;
                }
                return -1;
            }
        }
        public LabelWidget TextLabel
        {
            get
            {
                // Like TextWidth, this yields null unless the expanded child exists and is shown
                // in expanded mode.
                if (this._expandedButton != null && this.Descriptor.ShowOnExpandedMode)
                {
                    return this._expandedButton.TextLabel;
                }
                return null;
            }
        }
        public DeviceButtonWidget(ButtonActionDescriptor buttonActionDescriptor)
        {
            this._buttonActionDescriptor = buttonActionDescriptor;
            base.Name = string.Format("DeviceButtonWidget : {0}", buttonActionDescriptor.Label);
            // These handlers are attached to the base events and are detached in
            // RemoveMouseEventHandlers, which Dispose calls.
            base.MouseDown += new System.EventHandler<CustomMouseEventArgs>(this.DeviceButtonWidget_MouseDown);
            base.MouseUp += new System.EventHandler<CustomMouseEventArgs>(this.DeviceButtonWidget_MouseUp);
            // Commands are sorted before the children are built; only the first onPress and first
            // onRelease command with a DpName are kept.
            this.AddCommands(this._buttonActionDescriptor.Commands);
            // The same icon file name is looked up in both the contracted and the expanded icon
            // directories.
            AlphaImage contractedIcon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsContractedDirectory + this._buttonActionDescriptor.Icon);
            AlphaImage contractedBackground = null;
            // The contracted background is loaded only when a name is given and the button shows
            // in contracted mode; otherwise ButtonWidget receives null.
            if (!string.IsNullOrEmpty(buttonActionDescriptor.BackgroundContracted) && buttonActionDescriptor.ShowOnContractedMode)
            {
                contractedBackground = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + buttonActionDescriptor.BackgroundContracted);
            }
            // The label is passed only when labels are shown in contracted mode and the label is
            // not empty.
            if (this.Descriptor.ShowLabelContracted && !string.IsNullOrEmpty(buttonActionDescriptor.Label))
            {
                this._contractedButton = new ButtonWidget(contractedBackground, 0, 0, contractedIcon, buttonActionDescriptor.Label);
            }
            else
            {
                this._contractedButton = new ButtonWidget(contractedBackground, 0, 0, contractedIcon);
            }
            this._contractedButton.Name = "contracted";
            this._contractedButton.Font = StyleSheet.Fonts.Arial13B;
            this._contractedButton.Visible = buttonActionDescriptor.ShowOnContractedMode;
            this._contractedButton.ShowLabel(buttonActionDescriptor.ShowLabelContracted);
            AlphaImage expandedIcon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + this._buttonActionDescriptor.Icon);
            // Unlike the contracted background, the expanded background is loaded without checking
            // the descriptor's flags.
            AlphaImage expandedBackground = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + buttonActionDescriptor.BackgroundExpand);
            if (this.Descriptor.ShowLabelExpand && !string.IsNullOrEmpty(buttonActionDescriptor.Label))
            {
                // The expanded label uses LabelLayout.Clip, while the contracted one uses the
                // default layout.
                this._expandedButton = new ButtonWidget(expandedBackground, 0, 0, expandedIcon, buttonActionDescriptor.Label, LabelLayout.Clip);
            }
            else
            {
                this._expandedButton = new ButtonWidget(expandedBackground, 0, 0, expandedIcon);
            }
            this._expandedButton.Name = "expanded";
            this._expandedButton.Font = StyleSheet.Fonts.Arial13B;
            this._expandedButton.Visible = buttonActionDescriptor.ShowOnExpandedMode;
            this._expandedButton.ShowLabel(buttonActionDescriptor.ShowLabelExpand);
            base.Controls.Add(this._contractedButton);
            base.Controls.Add(this._expandedButton);
            // ExpandableWidget.RefreshAbsoluteBounds reads these Graph sizes to build both
            // rectangles, because UseDescriptorInBoundCalcul is true. They therefore have to be
            // written once both children exist.
            this.ExpandableDescriptor.GraphContractHeight = this._contractedButton.Height;
            this.ExpandableDescriptor.GraphContractWidth = this._contractedButton.Width;
            this.ExpandableDescriptor.GraphExpandHeight = this._expandedButton.Height;
            this.ExpandableDescriptor.GraphExpandWidth = this._expandedButton.Width;
            this.ResetConsumeMouse();
        }
        protected override void ConsumeParentChanged(object sender, System.EventArgs e)
        {
            // A change to a null parent is ignored; base handling and ResetConsumeMouse run only
            // when a parent is attached.
            if (this.Parent != null)
            {
                base.ConsumeParentChanged(sender, e);
                this.ResetConsumeMouse();
            }
        }
        protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
        {
            // A press is ignored if it is already used, if the widget is hidden or disabled, in
            // Configuration mode, or outside HitTest. Otherwise the widget registers itself as the
            // desktop's consumer and refreshes before passing the event to base.
            if (!e.IsUsed && this.Visible && this.Enabled && KeyTouchApplication.ApplicationMode != ApplicationMode.Configuration && this.HitTest(e.X, e.Y))
            {
                KeyTouchApplication.Desktop.RegisterConsumer(this);
                this.Refresh();
                base.OnMouseDown(sender, e);
            }
        }
        protected override void OnMouseUp(object sender, CustomMouseEventArgs e)
        {
            // Release has no HitTest, so lifting outside the button still unregisters the consumer
            // and passes the event to base.
            if (!e.IsUsed && this.Visible && this.Enabled && KeyTouchApplication.ApplicationMode != ApplicationMode.Configuration)
            {
                KeyTouchApplication.Desktop.UnregisterConsumer();
                base.OnMouseUp(sender, e);
            }
        }
        private void DeviceButtonWidget_MouseUp(object sender, CustomMouseEventArgs e)
        {
            if (this._releaseCommand != null)
            {
                // Sends with the same false flag as the press path.
                KeyTouchApplication.Com_SendAction(this._releaseCommand, this._deviceID, false);
            }
        }
        private void DeviceButtonWidget_MouseDown(object sender, CustomMouseEventArgs e)
        {
            if (this._pressCommand != null)
            {
                KeyTouchApplication.Com_SendAction(this._pressCommand, this._deviceID, false);
            }
        }
        public virtual void RefreshParameterValue()
        {
            // Re-translates the descriptor label; if GetText returns an empty string, the Text
            // setter leaves the old label in place.
            if (!string.IsNullOrEmpty(this._buttonActionDescriptor.Label))
            {
                this.Text = KeyTouchApplication.Translation.GetText(this._buttonActionDescriptor.Label);
            }
        }
        public void AddCommands(List<CommandDescriptor> commands)
        {
            foreach (CommandDescriptor current in commands)
            {
                this.AddCommand(current);
            }
        }
        public void RemoveMouseEventHandlers()
        {
            base.MouseDown -= new System.EventHandler<CustomMouseEventArgs>(this.DeviceButtonWidget_MouseDown);
            base.MouseUp -= new System.EventHandler<CustomMouseEventArgs>(this.DeviceButtonWidget_MouseUp);
        }
        public virtual void AddCommand(CommandDescriptor command)
        {
            // Commands without a DpName are dropped silently. Names match by prefix, so
            // "onPressLong" also fills the press slot. A second press or release command is logged
            // and ignored, and any other name is only logged.
            if (!string.IsNullOrEmpty(command.DpName))
            {
                if (command.Name.StartsWith("onPress"))
                {
                    if (this._pressCommand == null)
                    {
                        this._pressCommand = command;
                        return;
                    }
                    KeyTouchApplication.Log("Press command already exists");
                    return;
                }
                else if (command.Name.StartsWith("onRelease"))
                {
                    if (this._releaseCommand == null)
                    {
                        this._releaseCommand = command;
                        return;
                    }
                    KeyTouchApplication.Log("Release command already exists");
                    return;
                }
                else
                {
                    KeyTouchApplication.Log("Command doesn't exists");
                }
            }
        }
        public override void Draw(System.Drawing.Graphics gx)
        {
            if (!this.CanDraw)
            {
                return;
            }
            // Draws only the child for the current mode, and nothing when the descriptor hides the
            // button in that mode.
            if (this.IsExpanded)
            {
                if (this.ExpandableDescriptor.ShowOnExpandedMode)
                {
                    this._expandedButton.DrawInternal(gx);
                    return;
                }
            }
            else if (this.ExpandableDescriptor.ShowOnContractedMode)
            {
                this._contractedButton.DrawInternal(gx);
            }
        }
        public override void Dispose()
        {
            // Both children are disposed before the handlers are removed and the base is disposed.
            this._expandedButton.Dispose();
            this._contractedButton.Dispose();
            this.RemoveMouseEventHandlers();
            base.Dispose();
        }
        public void Animate()
        {
            // Picks the child with the same mode and flag checks that Draw uses.
            if (this.IsExpanded)
            {
                if (this.Descriptor.ShowOnExpandedMode)
                {
                    this._expandedButton.Animate();
                    return;
                }
            }
            else if (this.Descriptor.ShowOnContractedMode)
            {
                this._contractedButton.Animate();
            }
        }
        public override void RaiseModeChange(bool mode)
        {
            // Base first updates bounds, IsExpanded and Visible and cascades to expandable
            // controls. Then the other mode's child is hidden and the chosen child is shown
            // whatever the ShowOn flags say; Draw still checks those flags.
            base.RaiseModeChange(mode);
            ButtonWidget buttonWidget = null;
            if (mode)
            {
                buttonWidget = this._expandedButton;
                this._contractedButton.Visible = false;
            }
            else
            {
                buttonWidget = this._contractedButton;
                this._expandedButton.Visible = false;
            }
            buttonWidget.Visible = true;
            buttonWidget.ChangeMode(mode);
        }
    }
}

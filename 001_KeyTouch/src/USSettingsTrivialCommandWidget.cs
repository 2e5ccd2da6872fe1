/*
 * Settings page that turns the trivial command on or off. Showing the page copies the saved flag
 * into a pending value. The enable and disable buttons change only that copy and relabel the page.
 * OK marks the change and selects the parent container's first page. The change is committed only
 * when the widget is then hidden: a binary rebuild is requested, and the flag is saved and the
 * footer tab moved only if the value differs.
 */
using System.Drawing;

namespace Braroren.KeyTouch
{
    public class USSettingsTrivialCommandWidget : Widget
    {
        private ButtonWidget _enableBtn;
        private ButtonWidget _disableBtn;
        private ButtonWidget _okButton;

        private LabelWidget _statusLabel;
        private LabelWidget _qacLabel;

        /// <summary>
        /// The pending choice, kept apart from UserSettings.TrivialCommand until the widget is
        /// hidden after OK.
        /// </summary>
        private bool _tcactivated;
        /// <summary>
        /// Set by OK and cleared on hide; hiding without OK discards the pending choice, because
        /// the next show reloads it from the settings.
        /// </summary>
        private bool _applyChanges;

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                if (!value)
                {

                    if (_applyChanges)
                    {
                        // The rebuild flag is raised whenever OK was pressed, even when the choice
                        // equals the saved value.
                        KeyTouchApplication.Desktop.ConfigChangedRebuildBinary = true;
                        _applyChanges = false;

                        //the new setting is diff from the actual one, save it
                        if (KeyTouchApplication.UserSettings.TrivialCommand != _tcactivated)
                        {
                            // The in-memory setting, the master configuration entry and the footer
                            // tabs are updated together; the value is stored as the bool's text,
                            // True or False.
                            KeyTouchApplication.UserSettings.TrivialCommand = _tcactivated;
                            KeyTouchApplication.UserSettings.SaveMasterConfiguration("trivialcommand", _tcactivated.ToString());
                            KeyTouchApplication.Desktop.Footer.ChangeTabPosition(_tcactivated, true);
                        }
                    }
                }
                else
                {
                    //We are displaying the widget, then INIT THE PARAMETERS
                    InitializeParameters();
                }
            }
        }

        public USSettingsTrivialCommandWidget()
        {
            // Bounds must be set before InitializeWidgets, because it places the OK button and the
            // right-aligned buttons from Width and Height.
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            InitializeWidgets();
        }

        public override void InitializeWidgets()
        {

            //Status label 
            _statusLabel = new LabelWidget {
                Font = new Font("Arial", 13, FontStyle.Bold)
            };


            // Checkbox Activation
            _enableBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + @"config_BtSquare.png"), 0, 0,
                                          ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
            _enableBtn.MouseDown += EnableBtn_MouseDown;

            // Disabled buttons
            _disableBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + @"config_BtSquare.png"), 0, 0,
                                           ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
            _disableBtn.MouseDown += DisableBtn_MouseDown;

            //QAC Label
            _qacLabel = new LabelWidget {
                Font = new Font("Arial", 13, FontStyle.Bold)
            };

            // Control list
            Controls.Add(_statusLabel);
            Controls.Add(_enableBtn);
            Controls.Add(_disableBtn);
            Controls.Add(_qacLabel);

            _okButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + @"config_BtSquare.png"),
                                         300, 280, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_OK.png"));
            Controls.Add(_okButton);
            // Default OK placement is bottom-right with a 10 px margin; the layout branches below
            // may move it again.
            _okButton.RelativeLocation = new Point(this.Width - _okButton.Width - 10, this.Height - _okButton.Height - 10);
            _okButton.MouseDown += OkButton_MouseDown;

            // Positions depend on resolution and orientation; for any combination not listed here,
            // the labels and choice buttons keep the locations they got at construction.
            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven
                && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
                _statusLabel.RelativeLocation = new Point(15, 35);
                _qacLabel.RelativeLocation = new Point(15, 70);
                // In landscape the choice buttons are right-aligned, with enable 60 px left of
                // disable; for example, with Width 600, enable sits at x 490 and disable at x 550.
                _disableBtn.RelativeLocation = new Point(this.Width - 50, 30);
                _enableBtn.RelativeLocation = new Point(this.Width - 110, 30);
                _okButton.RelativeLocation = new Point(this.Width - _okButton.Width - 10, this.Height - _okButton.Height - 11);
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven
                && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                _statusLabel.RelativeLocation = new Point(15, 70);
                _qacLabel.RelativeLocation = new Point(15, 145);
                // In portrait they sit under the status label at the left instead.
                _disableBtn.RelativeLocation = new Point(65, 100);
                _enableBtn.RelativeLocation = new Point(15, 100);
                _okButton.RelativeLocation = new Point(this.Width - _okButton.Width - 10, this.Height - _okButton.Height - 15);
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight
                && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
                _statusLabel.RelativeLocation = new Point(15, 35);
                _qacLabel.RelativeLocation = new Point(15, 70);
                _disableBtn.RelativeLocation = new Point(this.Width - 50, 30);
                _enableBtn.RelativeLocation = new Point(this.Width - 110, 30);
                _okButton.RelativeLocation = new Point(this.Width - _okButton.Width - 10, this.Height - _okButton.Height - 10);
            }
        }

        private void OkButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Nothing is saved here; the pending choice is marked for commit in the Visible setter
            // once the widget is hidden. Parent is cast directly, so this widget must be hosted in
            // a ViewContainerWidget.
            _applyChanges = true;
            ((ViewContainerWidget)Parent).SelectedWidgetIndex = 0;
        }

        private void DisableBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            _tcactivated = false;
            SetLabels(_tcactivated);
        }

        private void EnableBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            _tcactivated = true;
            SetLabels(_tcactivated);
        }

        /// <summary>
        /// Runs on each show, so any uncommitted choice from an earlier visit is dropped.
        /// </summary>
        private void InitializeParameters()
        {
            //Load the actual parameters
            _tcactivated = KeyTouchApplication.UserSettings.TrivialCommand;
            SetLabels(_tcactivated);
        }

        private void SetLabels(bool activacted)
        {
            _statusLabel.Text = string.Format("{0} : {1}",
                                              KeyTouchApplication.Translation.GetText("UserSettings.TrivialCommand.Tc"),
                                              activacted
                                                  ? KeyTouchApplication.Translation.GetText("UserSettings.Activated")
                                                  : KeyTouchApplication.Translation.GetText("UserSettings.Unactivated"));
            // A zero id means no device is chosen; otherwise the first device found for the id is
            // shown with its id and name.
            if (KeyTouchApplication.UserSettings.TrivialCommandId != 0)
            {
                //We have a deviceId, display it
                Device dev = KeyTouchApplication.UserSettings.GetDeviceById(KeyTouchApplication.UserSettings.TrivialCommandId)[0];
                _qacLabel.Text = string.Format("{0} : {1} {2}",
                                               KeyTouchApplication.Translation.GetText("UserSettings.TrivialCommand.Qac"), dev.DeviceId, dev.Name);
            }
            else
            {
                _qacLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.TrivialCommand.NoSelected");
            }
            // The device line shows only while the pending choice is on, with a fixed height of
            // 60, a width 5 px less than the page, and wrapped text.
            _qacLabel.Visible = activacted;
            _qacLabel.Height = 60;
            _qacLabel.Width = (this.Width) - 5;
            _qacLabel.LabelLayout = LabelLayout.Wrap;
            Refresh();
        }

        /// <summary>
        /// Draws only the children whose bounds intersect the clip rectangle, so a partial refresh
        /// skips untouched widgets; nothing is drawn when CanDraw is false.
        /// </summary>
        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                var clip = Rectangle.Round(gx.ClipBounds);
                for (int i = 0; i < Controls.Count; i++)
                {
                    Widget widget = Controls[i];
                    Rectangle subClip = Rectangle.Intersect(clip, widget.AbsoluteBounds);
                    if (!subClip.IsEmpty)
                        widget.DrawInternal(gx);
                }
            }
        }
    }
}

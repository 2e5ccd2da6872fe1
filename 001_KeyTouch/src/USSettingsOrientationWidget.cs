/*
 * Lets the user switch the application between landscape and portrait orientation. Each of two
 * buttons opens a yes/no popup, and a Yes answer writes the chosen value into
 * KeyTouchApplication.UserSettings.CurrentOrientation. A bold label shows the orientation
 * currently stored in the settings. Its text is rebuilt only when the widget is made visible, so a
 * change accepted in a popup reaches the label on the next show. Button positions depend on the
 * stored orientation and resolution and are set once, when the constructor runs InitializeWidgets.
 */
using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
    public class USSettingsOrientationWidget : Widget
    {
        // Wodgets
        private ButtonWidget _landscapeBtn;
        private ButtonWidget _portraitBtn;

        // Status
        protected LabelWidget _currentOrientation;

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
                // Only showing rebuilds the text; hiding leaves the label as it was. Any
                // orientation other than Landscape, such as Portrait, takes the else branch.
                if (value)
                {
                    if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
                    {
                        _currentOrientation.Text = KeyTouchApplication.Translation.GetText("UserSettings.Orientation.Current") +
                            " : " +
                            KeyTouchApplication.Translation.GetText("UserSettings.Orientation.Landscape");
                    }
                    else
                    {
                        _currentOrientation.Text = KeyTouchApplication.Translation.GetText("UserSettings.Orientation.Current") +
                            " : " +
                            KeyTouchApplication.Translation.GetText("UserSettings.Orientation.Portrait");
                    }
                }
            }
        }

        public USSettingsOrientationWidget()
        {
            // Bounds are assigned before InitializeWidgets, which sizes the label from _Width.
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            InitializeWidgets();
        }


        public override void InitializeWidgets()
        {
            // The text argument is a translation key. The 50, 100 position stays unless a layout
            // branch below moves the button.
            _landscapeBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "bt_long.png"),
                50, 100, "UserSettings.Orientation.Landscape", true);
            Controls.Add(_landscapeBtn);
            _landscapeBtn.Font = StyleSheet.Fonts.Arial11B;
            _landscapeBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(LandscapeBtn_MouseDown);

            _portraitBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "bt_long.png"),
                50, 150, "UserSettings.Orientation.Portrait", true);
            Controls.Add(_portraitBtn);
            _portraitBtn.Font = StyleSheet.Fonts.Arial11B;
            _portraitBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(PortraitBtn_MouseDown);

            LabelDescriptor ld = LabelDescriptor.Default;
            ld.ContractedLabelAlign = LabelAlign.center;

            _currentOrientation = new LabelWidget(ld);
            _currentOrientation.Width = _Width;
            _currentOrientation.RelativeTop = 75;
            _currentOrientation.Font = new Font(_currentOrientation.Font.Name, _currentOrientation.Font.Size, FontStyle.Bold);
            // Only three orientation and resolution pairs reposition the buttons below. Any other
            // pair, such as Portrait with Eight, keeps the 50, 100 and 50, 150 positions given to
            // the constructors.
            Controls.Add(_currentOrientation);

            //800x400 pixels
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
            {
                //Landscape mode - display is on mobile device left side
                _landscapeBtn.RelativeLocation = new Point(110, 100);
                _portraitBtn.RelativeLocation = new Point(110, 150);
               
            }//800x480 size, Portrait mode
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
            {
                //initialize positions for Portrait mode - display is on mobile right side
                _landscapeBtn.RelativeLocation = new Point(36, 100);
                _portraitBtn.RelativeLocation = new Point(36, 150);
                
            }//999x600 pixels
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                //Landscape mode - display is on mobile device left side
                _landscapeBtn.RelativeLocation = new Point(300, 105);
                _portraitBtn.RelativeLocation = new Point(300, 150);
               
            }
            
        }

        private void LandscapeBtn_MouseDown(object sender, CustomEventArgs e)
        {
            // The setting changes only in LandscapePopup_Closed. Refresh just redraws, and the
            // label still shows the old orientation.
            YesNoPopup popup = new YesNoPopup("OrientationLandscape.PopupTitle", "OrientationLandscape.PopupQuestion");
            popup.Closed += new EventHandler<PopupClosedEventArgs>(LandscapePopup_Closed);
            popup.Show();
            Refresh();
        }

        private void PortraitBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            YesNoPopup popup = new YesNoPopup("OrientationPortrait.PopupTitle", "OrientationPortrait.PopupQuestion");
            popup.Closed += new EventHandler<PopupClosedEventArgs>(PortraitPopup_Closed);
            popup.Show();
            Refresh();
        }

        private void PortraitPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            // A Yes answer writes the setting and returns without a Refresh. Any other result only
            // redraws.
            if (e.Result == PopupResult.Yes)
            {
                KeyTouchApplication.UserSettings.CurrentOrientation = ApplicationOrientation.Portrait;
                return;
            }
            Refresh();
        }

        private void LandscapePopup_Closed(object sender, PopupClosedEventArgs e)
        {
            // Mirrors PortraitPopup_Closed: only Yes changes the setting, and the label updates on
            // the next show.
            if (e.Result == PopupResult.Yes)
            {
                KeyTouchApplication.UserSettings.CurrentOrientation = ApplicationOrientation.Landscape;
                return;
            }
            Refresh();
        }

        public override void Draw(System.Drawing.Graphics gx)
        {
            // Draws the three children directly, and only when CanDraw is true.
            if (CanDraw)
            {
                _landscapeBtn.DrawInternal(gx);
                _portraitBtn.DrawInternal(gx);
                _currentOrientation.DrawInternal(gx);
            }
        }
    }
}

/*
 * Builds the user settings menu: a scrolling button list whose entries switch the parent view
 * container to a settings page, plus a yes/no popup whose Yes answer puts the application into
 * configuration mode. The page numbers are fixed here and must match the parent's page order.
 * Showing the widget resets the list selection to the first entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
    public class USSettingsMenuWidget : Widget
    {
        #region Attributs

        private YesNoPopup configModePopup;
        private USButtonListWidget btnList;

        #endregion

        #region Properties

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }

            set
            {
                base.Visible = value;

                // Runs on every show, so returning to the menu starts on the language entry.
                if (value)
                {
					// SELETECTED INDEX = 0 (LANGUAGE)
					btnList.SelectedIndex = 0;
                }
            }
        }

        #endregion

        #region Constructor

        public USSettingsMenuWidget()
        {
            // Bounds are set before InitializeWidgets because the list is centred using Width.
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;

            InitializeWidgets();
        }

        #endregion

        #region Methods

        public override void InitializeWidgets()
        {
            // POPUP
            configModePopup = new YesNoPopup("ConfigMode.Popup.Title", "ConfigMode.Popup.Question");
            configModePopup.Closed += new EventHandler<PopupClosedEventArgs>(_configModePopup_Closed);
            this.Controls.Add(configModePopup);

            // BUTTON LIST
            btnList = new USButtonListWidget();
            // A starting value that the resolution and orientation checks below may replace.
            btnList.ItemsDisplayed = 4;
            btnList.Spacing = 17;
            this.Controls.Add(btnList);

            // ITEMS
            USButtonWidget languageWidget = new USButtonWidget("Settings.Language");
            // Each handler casts Parent at click time, so the menu must sit inside a
            // ViewContainerWidget by then. Pages: language 1, wallpaper 2, screen saver 3, halo 4,
            // date and time 5, tabs 6, trivial command 7.
            languageWidget.MouseDown += (object sender, CustomMouseEventArgs e) =>
            {
                ((ViewContainerWidget)Parent).SelectedWidgetIndex = 1;
            };

            USButtonWidget wallPaperWidget = new USButtonWidget("Settings.WallPaper");
            wallPaperWidget.MouseDown += (object sender, CustomMouseEventArgs e) =>
            {
                ((ViewContainerWidget)Parent).SelectedWidgetIndex = 2;
            };

            USButtonWidget tabsWidget = new USButtonWidget("Settings.Tabs");
            tabsWidget.MouseDown += (object sender, CustomMouseEventArgs e) =>
            {
                ((ViewContainerWidget)Parent).SelectedWidgetIndex = 6;
            };

            USButtonWidget dateTimeWidget = new USButtonWidget("Settings.DateTime");
            // Outside debug mode this entry is greyed, and a tap only shows an alert instead of
            // opening its page. Halo below follows the same rule.
            if (KeyTouchApplication.DebugMode)
            {
                dateTimeWidget.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    ((ViewContainerWidget)Parent).SelectedWidgetIndex = 5;
                };
            }
            else
            {
                dateTimeWidget.ForeColor = Color.Gray;
                dateTimeWidget.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }

            USButtonWidget haloWidget = new USButtonWidget("Settings.Halo");
            if (KeyTouchApplication.DebugMode)
            {
				haloWidget.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    ((ViewContainerWidget)Parent).SelectedWidgetIndex = 4;
                };
            }
            else
            {
				haloWidget.ForeColor = Color.Gray;
                haloWidget.MouseDown += (object sender, CustomMouseEventArgs e) =>
                {
                    new AlertPopup().Show("Popup.OnlyPanel");
                };
            }

            USButtonWidget screenSaverWidget = new USButtonWidget("Settings.ScreenSaver");
            screenSaverWidget.MouseDown += (object sender, CustomMouseEventArgs e) =>
            {
                ((ViewContainerWidget)Parent).SelectedWidgetIndex = 3;
            };

            USButtonWidget trivialCommandWidget = new USButtonWidget("Settings.TrivialCommand");
            trivialCommandWidget.MouseDown += (object sender, CustomMouseEventArgs e) =>
            {
                ((ViewContainerWidget)Parent).SelectedWidgetIndex = 7;
            };

            // Display order follows the page numbers 1 to 7.
            btnList.Add(languageWidget);
            btnList.Add(wallPaperWidget);
            btnList.Add(screenSaverWidget);
            btnList.Add(haloWidget);
            btnList.Add(dateTimeWidget);
            btnList.Add(tabsWidget);
            btnList.Add(trivialCommandWidget);

            // Resolution Five in landscape shows 4 items with arrows on the right, and in portrait
            // 5 with arrows at top and bottom. Resolution Eight in landscape shows 7. Any other
            // combination keeps 4 and the list's default arrow position.
            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
                btnList.ItemsDisplayed = 4;
                btnList.ArrowPosition = ArrowPosition.Right;
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                btnList.ItemsDisplayed = 5;
                btnList.ArrowPosition = ArrowPosition.TopBottom;
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
                btnList.ItemsDisplayed = 7;
                btnList.ArrowPosition = ArrowPosition.Right;
            }

            // LOCATE
            btnList.RelativeLocation = new Point((Width - btnList.Width) / 2, 20);
        }

        void _configModePopup_Closed(object sender, PopupClosedEventArgs e)
        {
            // Any other result leaves the application mode unchanged.
            if (e.Result == PopupResult.Yes)
            {
                KeyTouchApplication.ApplicationMode = ApplicationMode.Configuration;
            }
        }

        public override void Draw(Graphics gx)
        {
            // Only the button list is drawn here; other children, including the popup, are not
            // painted by this method.
            if (CanDraw)
            {
                // DRAW BUTTON LIST
                btnList.DrawInternal(gx);
            }
        }

        #endregion
    }
}

/*
 * Puts a countdown animation over the menu page each time this page is shown, and sends the parent
 * container back to its first page when the count ends. Becoming visible resets the counter to
 * maxCountDown and starts the animation. Hiding stops the animation and clears the application's
 * clean-screen flag. Every visibility change is also copied to the desktop's cleaning-screen flag,
 * and the header is refreshed.
 */
using System;
using System.Reflection;
using System.Drawing;

namespace Braroren.KeyTouch
{
    class USCleanScreenWidget : USMenuWidget
    {
        #region private members

        /// <summary>
        /// Square side of the animation, used to centre it: on a 480 by 272 screen the origin is
        /// ((480-31)/2, (272-31)/2) = (224, 120).
        /// </summary>
        private readonly int GIF_SIZE = 31;
        /// <summary>
        /// Starting count, written back into the activity each time the page becomes visible, so
        /// every showing counts down from 20.
        /// </summary>
        private readonly int maxCountDown = 20;

        #endregion

        #region private members

        private ActivityWidget _activity;

        #endregion

        #region public methods

        public USCleanScreenWidget()
        {
            InitializeWidgets();
        }

        public override void InitializeWidgets()
        {
            base.InitializeWidgets();

            Bitmap gifImage = new Bitmap(System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream(@"Braroren.KeyTouch.Plugin.Resources.splash.png"));
            Point p = new Point((KeyTouchApplication.UserSettings.CurrentWidth - GIF_SIZE) / 2, (KeyTouchApplication.UserSettings.CurrentHeight - GIF_SIZE) / 2);
            _activity = new ActivityWidget(p, gifImage, GIF_SIZE, KeyTouchApplication.Desktop, maxCountDown, 0, -1, 1000);
            _activity.ShowFilter = true;
            _activity.CounterFinished += new EventHandler(_activity_CounterFinished);
        }

        /// <summary>
        /// When the countdown ends, switches the parent container to page 0 and hides the
        /// animation.
        /// </summary>
        private void _activity_CounterFinished(object sender, EventArgs e)
        {
            (Parent as ViewContainerWidget).SelectedWidgetIndex = 0;
            _activity.Visible = false;
        }

        /// <summary>
        /// Replaces the base class's tab-index page switching with no action.
        /// </summary>
        protected override void PageChangedHandler(object sender, TabPressedEventArgs e)
        {
            /* Does Nothing */
        }

        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                // Children are drawn first so the activity drawn next paints over them.
                base.Draw(gx);

                // activity. Must be on top of everything. Hide even panel
                _activity.Draw(gx);
            }
        }
        #endregion

        #region public properties

        public override bool Visible
        {
            get { return base.Visible; }
            set 
            {
                // Set before the animation starts or stops, so the desktop flag already matches
                // the new state.
                KeyTouchApplication.Desktop.IsInCleaningScreen = value;
                if (value)
                {
                    _activity.Counter = maxCountDown;
                    _activity.StartAnimation();
                }
                else
                {
                    if (KeyTouchApplication.CleanScreenInProgress)
                        KeyTouchApplication.CleanScreenInProgress = false;
                    _activity.StopAnimation();
                }

                base.Visible = value;
                KeyTouchApplication.Desktop.Header.Refresh();
            }
        }
#endregion
    }
}

/*
 * Base for widgets that repaint themselves periodically. A Windows Forms timer, started in the
 * constructor, calls RefreshValue on each tick. RefreshValue calls Refresh only while the widget
 * is visible, the application is in Normal or Configuration mode, and the desktop exists and is
 * not showing the cleaning screen.
 */
using Braroren.KeyTouch;
using System;
using System.Timers;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
    public abstract class RefreshableWidget : Widget
    {
        #region Fields

        private System.Windows.Forms.Timer _timer;

        #endregion Fields

        #region Properties

        public int Period
        {
            get { return _timer.Interval; }
            set
            {
                // Setting Period always leaves the timer running, even if it was stopped before.
                StopRefreshing();
                _timer.Interval = value;
                StartRefreshing();
            }
        }

        #endregion Properties

        #region Constructors

        protected RefreshableWidget(int period)
        {
            _timer = new System.Windows.Forms.Timer() { Interval = period };
            _timer.Tick += RefreshValue;
            StartRefreshing();
        }

        #endregion Constructors

        #region Methods

        protected virtual void RefreshValue(object sender, EventArgs e)
        {
            if (Visible)
            {
                if (KeyTouchApplication.ApplicationMode == ApplicationMode.Normal || KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                {
                    if (KeyTouchApplication.Desktop != null && !KeyTouchApplication.Desktop.IsInCleaningScreen)
                    {
                        Refresh();
                    }
                }
            }
        }

        public void StartRefreshing()
        {
            _timer.Enabled = true;
        }

        public void StopRefreshing()
        {
            _timer.Enabled = false;
        }

        public override void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                // After this, _timer is null, so Period, StartRefreshing and StopRefreshing can no
                // longer be used.
                _timer = null;
            }
            base.Dispose();
        }

        #endregion Methods
    }
}

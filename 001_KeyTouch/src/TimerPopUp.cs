/*
 * Shows a popup that counts down once per second and displays the remaining value through a format
 * string that contains {0}. Show starts the timer. Each tick updates the label until the count is
 * used up, and then the popup closes with Yes; the cancel button stops the timer and closes with
 * Cancel. TimerDuration should be set before the popup is shown, since making it visible resets
 * the count from that value.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using KeyboardHook;
using Braroren.KeyTouch;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// TimerPopUp class.
    /// </summary>
    public class TimerPopUp : PopupWidget
    {
        #region Members
        /// <summary>
        /// A Windows Forms timer, so ticks are raised on the UI thread and can update widgets
        /// directly.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        private LabelWidget _timerStatusLbl;
        private ButtonWidget _cancelBtn;
        private int _timerDuration;
        /// <summary>
        /// The value still to display; it reaches -1 on the tick that closes the popup.
        /// </summary>
        private int _currentTick;
        #endregion

        #region Properties

        public int TimerDuration
        {
            get
            {
                return _timerDuration;
            }
            set
            {                
                _timerDuration = value;
                // Setting the duration also restarts the count.
                _currentTick = value;
            }
        }

        public bool Canceled
        {
            get;
            set;
        }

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
                    // Each time the popup becomes visible, the count restarts from the duration
                    // and the label is refreshed.
                    _currentTick = TimerDuration;
                    _timerStatusLbl.Text = String.Format(Text, _currentTick);
                }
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
                // Throw exception if the text does not contain "{0}"
                if (!value.Contains("{0}"))
                    throw new Exception("The Text must contains {0}");

                base.Text = value;
                _timerStatusLbl.Text = String.Format(Text, _currentTick);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// TimerPopUp constructor.
        /// </summary>
        public TimerPopUp()
        {
            _timer = new System.Windows.Forms.Timer();
            _timer.Enabled = false;
            _timer.Interval = 1000;
            _timer.Tick += new EventHandler(Timer_Tick);

            _timerStatusLbl = new LabelWidget();
            _timerStatusLbl.LabelLayout = LabelLayout.Wrap;
            _timerStatusLbl.Text = String.Format(Text, _currentTick);
            Controls.Add(_timerStatusLbl);
                        
            _cancelBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "bt_detailRight.png"), 0, 0, "Popup.Cancel", true);
            _cancelBtn.Font = new Font("Arial", 13, FontStyle.Bold);
            Controls.Add(_cancelBtn);

            // #1.1.5.0
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                // In portrait the cancel button sits at the bottom-left and the label spans nearly
                // the full width.
                _timerStatusLbl.RelativeLocation = new Point(5, 15);
                _cancelBtn.RelativeLocation = new Point(0, Height - _cancelBtn.Height);

                _timerStatusLbl.Width = Width - 20;
            }
            else
            {
                // In landscape the label leaves room for the cancel button, which is placed at the
                // top-right for resolutions Zero and Eight.
                _timerStatusLbl.Width = Width - _cancelBtn.Width - 10;
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Zero)
                {
                    _timerStatusLbl.RelativeLocation = new Point(5, 15);
                    _cancelBtn.RelativeLocation = new Point(Width - _cancelBtn.Width, 0);

                }
                else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    _timerStatusLbl.RelativeLocation = new Point(5, 15);
                    _cancelBtn.RelativeLocation = new Point(Width - _cancelBtn.Width, 0);
                }
            }
            // The height is tripled after positioning so the wrapped text can use three lines.
            _timerStatusLbl.Height = 3 * _timerStatusLbl.Height;
            _timerStatusLbl.Font = StyleSheet.Fonts.Arial11B;

            _cancelBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(CancelBtn_MouseDown);
        }
        #endregion

        #region Methods


        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                base.Draw(gx);

                // Child widgets are drawn explicitly after the popup background.
                _timerStatusLbl.DrawInternal(gx);
                _cancelBtn.DrawInternal(gx);
            }
        }

        private void CancelBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // The count is reset and the timer stopped before closing, so a later Show starts from
            // the full duration.
            _currentTick = TimerDuration;
            _timerStatusLbl.Text = String.Format(Text, _currentTick);
            _timer.Enabled = false;

            Close(PopupResult.Cancel);
        }

        public override void Show()
        {
            _timer.Enabled = true;
            base.Show();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The count is compared before it is decremented. With a duration of 3, three ticks
            // show 2, 1 and 0, and the fourth tick closes the popup, about four seconds after
            // Show.
            if (_currentTick-- == 0)
            {
                _timer.Enabled = false;

                Close(PopupResult.Yes);
            }
            else
            {
                if (!_isDisposed)
                {
                    _timerStatusLbl.Text = String.Format(Text, _currentTick);

                    Refresh();
                }
            }
        }
        #endregion
    }
}

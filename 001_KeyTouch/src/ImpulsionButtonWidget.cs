using System;
using System.Windows.Forms;


namespace Braroren.KeyTouch
{
    public class ImpulsionButtonWidget : DeviceButtonWidget
    {
        private Timer _impulsionTimer;

        private int _period;
        public int Period
        {
            get { return _period; }
            set { _period = value; }
        }


        /// <summary>
        /// Constructor of the class
        /// Initialize the command
        /// </summary>
        /// <param name="pulseActionDescriptor"></param>
        public ImpulsionButtonWidget(PulseActionDescriptor pulseActionDescriptor) : base(pulseActionDescriptor)
        {
            // Period is given in seconds and the timer needs milliseconds, so 1.5 becomes 1500.
            _period = Convert.ToInt32((pulseActionDescriptor.Period*1000));
            InitializePulseTimer();
        }

        /// <summary>
        /// Only the first onPress and the first onRelease command are kept, matched by name prefix.
        /// Later duplicates are logged and dropped, and commands with an empty DpName are ignored
        /// without a log.
        /// </summary>
        public override void AddCommand(CommandDescriptor command)
        {
            if (!string.IsNullOrEmpty(command.DpName))
            {
                if (command.Name.StartsWith("onPress"))
                {
                    if (_pressCommand == null)
                    {
                        _pressCommand = command;
                        return;
                    }
                    KeyTouchApplication.Log("Press command already exists");
                    return;
                }
                if (command.Name.StartsWith("onRelease"))
                {
                    if (_releaseCommand == null)
                    {
                        _releaseCommand = command;
                        return;
                    }
                    KeyTouchApplication.Log("Release command already exists");
                    return;
                }
                KeyTouchApplication.Log("Command doesn't exists");
            }
        }


        private void InitializePulseTimer()
        {
            //Intialize the timer for the impulsion button widget
            _impulsionTimer = new Timer();
            _impulsionTimer.Enabled = false;
            _impulsionTimer.Interval = _period;
            _impulsionTimer.Tick += ImpulsionTimerTick;
        }

        /// <summary>
        /// The timer disables itself after one tick, so each press produces exactly one delayed
        /// release.
        /// </summary>
        private void ImpulsionTimerTick(object sender, EventArgs e)
        {
            //At the end of the time, execute the release command
            if (_releaseCommand != null)
            {
                KeyTouchApplication.Com_SendAction(_releaseCommand, _deviceID, false);
            }
            _impulsionTimer.Enabled = false;
        }

        protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
        {
            //Screen not active, or invisible,... nothing related to click should be managed
            if (e.IsUsed || !Visible || !Enabled || 
                KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration || !HitTest(e.X, e.Y))
                return;
            //If timer don't actually run, launch it only, else do nothing
            if (_impulsionTimer.Enabled)
                return;
            // While the timer runs, further presses return early above, so the press command is
            // not sent again until the release has gone out.
            StartTimer();
            //Execute the press command on the Mouse Down
            base.OnMouseDown(sender, e);
        }

        /// <summary>
        /// The release is sent only by the timer. Marking the event used and unregistering the
        /// consumer ends the mouse handling without calling the base release.
        /// </summary>
        protected override void OnMouseUp(object sender, CustomMouseEventArgs e)
        {
            //On mouse up, do nothing, because the send of the command is not depend on the mouse up event.
            e.IsUsed = true;
            KeyTouchApplication.Desktop.UnregisterConsumer();
        }

        private void StartTimer()
        {
            //Set the timer's interval, start it
            _impulsionTimer.Interval = _period;
            _impulsionTimer.Enabled = true;
        }

        public override void RefreshParameterValue()
        {
            base.RefreshParameterValue();
            // A timer that is already running keeps its old interval until the next StartTimer.
            _period = Convert.ToInt32(((_buttonActionDescriptor as PulseActionDescriptor).Period*1000));
        }

        public override void Dispose()
        {
            if (_impulsionTimer != null)
            {
                // The handler is detached before Dispose so a pending tick cannot send a release
                // on a disposed widget.
                _impulsionTimer.Tick -= ImpulsionTimerTick;
                _impulsionTimer.Dispose();
            }
            base.Dispose();
        }
    }
}

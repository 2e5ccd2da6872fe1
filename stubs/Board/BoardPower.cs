// Stand-in for the power manager of the panel's board (BSP, Windows CE), which is not here: when the screen
// has not been touched for BSP_ScreenSaverWaitTimeInSeconds (0 = never), the board turns the display off
// and the panel shows its screen saver (ApplicationMode.Sleep); a touch wakes it (ScreenSaverWidget).
// Here a timer counts the time since the last mouse button press in the program's window.
namespace Braroren.KeyTouch
{
    using System;
    using System.Threading;
    using System.Windows.Forms;

    public class BoardPower : IMessageFilter
    {
        private const int WM_LBUTTONDOWN = 0x0201;

        private static System.Threading.Timer _timer;
        private static DateTime _lastTouch = DateTime.Now;

        /// <summary>
        /// Starts the power manager once, on the thread of the program's window.
        /// </summary>
        public static void Start()
        {
            if (_timer == null)
            {
                Application.AddMessageFilter(new BoardPower());
                _timer = new System.Threading.Timer(Tick, null, 1000, 1000);
            }
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN)
            {
                _lastTouch = DateTime.Now;
            }
            return false;
        }

        private static void Tick(object state)
        {
            DesktopForm desktop = KeyTouchApplication.Desktop;
            uint wait = (KeyTouchApplication.UserSettings == null) ? 0 : KeyTouchApplication.UserSettings.BSP_ScreenSaverWaitTimeInSeconds;
            if ((desktop != null) && desktop.IsHandleCreated && (wait > 0) && (KeyTouchApplication.ApplicationMode == ApplicationMode.Runtime)
                && ((DateTime.Now - _lastTouch).TotalSeconds >= wait))
            {
                _lastTouch = DateTime.Now;
                desktop.BeginInvoke(new Action(() => KeyTouchApplication.ApplicationMode = ApplicationMode.Sleep));
            }
        }
    }
}

using System;
using System.Windows.Forms;

namespace KeyboardHook
{
    /// <summary>
    /// Key event given by the keyboard hook.
    /// </summary>
    public class KeyHookEventArgs : EventArgs
    {
        public Keys KeyCode { get; private set; }
        public char KeyChar { get; private set; }

        public KeyHookEventArgs(Keys keyCode, char keyChar, bool isKeyDown, bool alt, bool control, bool shift,
            bool leftWindows, bool rightWindows, bool capsLock, bool numLock)
        {
            KeyCode = keyCode;
            KeyChar = keyChar;
        }
    }

    /// <summary>
    /// Gives the keys of a physical keyboard to the on-screen keyboard.
    /// On the panel it was a system-wide hook. On a PC the desktop form already
    /// gives its keys to the keyboard (DesktopForm.OnKeyPress), so no system hook
    /// is installed and the events are not raised.
    /// </summary>
    public class KeyboardHookProvider
    {
        public event EventHandler<KeyHookEventArgs> KeyDown;
        public event EventHandler<KeyHookEventArgs> KeyUp;

        /// <summary>
        /// Gets or sets whether the key events are raised.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets whether the hooked keys are kept from the other windows.
        /// </summary>
        public bool Block { get; set; }

    }
}

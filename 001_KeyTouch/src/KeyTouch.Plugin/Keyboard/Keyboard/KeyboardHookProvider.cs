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
        public bool IsKeyDown { get; private set; }
        public bool Alt { get; private set; }
        public bool Control { get; private set; }
        public bool Shift { get; private set; }
        public bool LeftWindows { get; private set; }
        public bool RightWindows { get; private set; }
        public bool CapsLock { get; private set; }
        public bool NumLock { get; private set; }

        public KeyHookEventArgs(Keys keyCode, char keyChar, bool isKeyDown, bool alt, bool control, bool shift,
            bool leftWindows, bool rightWindows, bool capsLock, bool numLock)
        {
            KeyCode = keyCode;
            KeyChar = keyChar;
            IsKeyDown = isKeyDown;
            Alt = alt;
            Control = control;
            Shift = shift;
            LeftWindows = leftWindows;
            RightWindows = rightWindows;
            CapsLock = capsLock;
            NumLock = numLock;
        }
    }

    /// <summary>
    /// Gives the keys of a physical keyboard to the on-screen keyboard.
    /// On the panel it was a system-wide hook. On a PC the desktop form already
    /// gives its keys to the keyboard (DesktopForm.OnKeyPress), so no system hook
    /// is installed: the events are raised only by RaiseKeyDown / RaiseKeyUp,
    /// and only while the provider is enabled.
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

        public void RaiseKeyDown(KeyHookEventArgs e)
        {
            EventHandler<KeyHookEventArgs> handler = KeyDown;
            if (Enabled && handler != null)
                handler(this, e);
        }

        public void RaiseKeyUp(KeyHookEventArgs e)
        {
            EventHandler<KeyHookEventArgs> handler = KeyUp;
            if (Enabled && handler != null)
                handler(this, e);
        }
    }
}

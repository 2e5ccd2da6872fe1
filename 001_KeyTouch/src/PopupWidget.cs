using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Create a widget Popup usable also as a base widget.
    /// </summary>
    public class PopupWidget : Widget
    {
        // Declare our events
        public event EventHandler Pop;

        public event EventHandler<PopupClosedEventArgs> Closed;

        /// <summary>
        /// Label Widget, we need it cause it's Protected
        /// </summary>
        protected LabelWidget _title;

        /// <summary>
        /// Image of the popup
        /// </summary>
        protected AlphaImage _backgroundImage;

        /// <summary>
        /// The size comes from the background image. The popup stays hidden until Show is called.
        /// </summary>
        public PopupWidget()
        {
            //Initialize width and height, the background image
            _backgroundImage = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + @"popupContainer.png");
            Size size = ResourceManager.GetAlphaImageSize(_backgroundImage);
            Size = new Size(size.Width, size.Height);
            Visible = false;
        }

        protected void OnPop()
        {
            var eventHandler = Pop;
            if (eventHandler != null)
            {
                eventHandler(this, new EventArgs());
            }
        }

        private void OnClosed(PopupResult result)
        {
            var eventHandler = Closed;
            if (eventHandler != null)
            {
                eventHandler(this, new PopupClosedEventArgs(result));
            }
        }

        public override void InitializeWidgets()
        {
            //We don't create button here, depend of what kind of popup we want, we create ok/cancel or whatever
        }

        /// <summary>
        /// A popup nested in another popup leaves Desktop.Popup alone, so the outer popup stays
        /// registered. Closed is raised only after hiding and refreshing.
        /// </summary>
        protected virtual void Close(PopupResult result)
        {
            if (!(Parent is PopupWidget))
            {
                KeyTouchApplication.Desktop.Popup = null;
            }
            Visible = false;
            Refresh();
            OnClosed(result);
        }

        public override void Draw(Graphics gx)
        {
            _backgroundImage.Draw(gx, AbsoluteBounds);
        }

        /// <summary>
        /// Show the Popup, depend on where the parent is, re / or -
        /// </summary>
        public virtual void Show()
        {
            // When the widget cannot draw, nothing changes, including Desktop.Popup.
            if (!CanDraw)
                return;

            // Only a top-level popup registers itself as the desktop popup.
            if (!(Parent is PopupWidget))
            {
                KeyTouchApplication.Desktop.Popup = this;
            }

            //Depend if the parent != null, or popup
            var parentRelativeLeft = Parent == null ? 0 : Parent.RelativeLeft;
            var parentRelativeTop = Parent == null ? 0 : Parent.RelativeTop;

            int x, y;

            //If the deviceListWidget is visible, display the popup in the CENTER of the device list, else display it in the center of the whole screen
            if (KeyTouchApplication.Desktop.DevicesListWidget.Visible &&
                KeyTouchApplication.Desktop.DevicesListWidget.SelectedWidgetIndex == 0)
            {
                // This centres the popup below the header. For example, a list height of 400 and a
                // popup height of 200 put it 100 pixels under the header bottom.
                y = KeyTouchApplication.Desktop.Header.RelativeTop + KeyTouchApplication.Desktop.Header.Height +
                    (KeyTouchApplication.Desktop.DevicesListWidget.Height - Height)/2;
                x = KeyTouchApplication.Desktop.Header.RelativeLeft + (KeyTouchApplication.Desktop.DevicesListWidget.Width - Width)/2;
            }
            else
            {
                y = KeyTouchApplication.Desktop.Header.RelativeTop + KeyTouchApplication.Desktop.Header.Height +
                     (StyleSheet.UserSettings.ChildrenBounds.Height - Height) / 2;
                x = KeyTouchApplication.Desktop.Header.RelativeLeft + (StyleSheet.UserSettings.ChildrenBounds.Width - Width) / 2;
            }

            Visible = true;

            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape &&
                KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
            {
                // In the landscape Seven layout the popup is raised 10 pixels.
                y = y - 10;
            }
            RelativeLocation = new Point(x - parentRelativeLeft, y - parentRelativeTop);

            // Pop is raised only once the popup is visible and placed.
            OnPop();
            Refresh();
        }

        /// <summary>
        /// Closing without a result reports Cancel.
        /// </summary>
        public void Close()
        {
            Close(PopupResult.Cancel);
        }
    }
}

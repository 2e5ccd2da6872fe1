/*
 * Shows a text message with an OK button and keeps alerts to one at a time across every AlertPopup
 * instance. Show tests and sets a static flag under a shared lock. When an alert is already on
 * screen, the caller is queued with its text instead of being displayed. Pressing OK closes the
 * popup, clears the flag and shows the next queued popup, if there is one, which sets the flag
 * again. For example, three Show calls in a row display A and queue B and C; OK on A then shows B,
 * and OK on B shows C.
 */
using System.Collections;
using System.Drawing;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Représente un écran standard affichant uniquement du texte.
    /// </summary>
    public class AlertPopup : PopupWidget
    {
        #region Properties

        /// <summary>
        /// Only decides whether Draw paints the OK button.
        /// </summary>
        public bool HideOkButton { get; set; }

        #endregion Properties

        #region Fields
        private ButtonWidget _okBtn;

        /// <summary>
        /// Shared by all instances: true while some alert is on screen. It is read and written only
        /// inside popupLock.
        /// </summary>
        private static bool popupIsDisplayed = false;

        private static object popupLock = new object();

        /// <summary>
        /// Popups waiting to be shown, first in first out; each one keeps its own message in
        /// popupText.
        /// </summary>
        private static Queue popupQueue = new Queue();

        /// <summary>
        /// Text from the last Show call, kept so that a queued popup can later be shown with the
        /// same message.
        /// </summary>
        private string popupText;

        LabelWidget _alertLabel;
        #endregion Fields

        #region Constructors

        public AlertPopup()
        {
            InitializeWidgets();
        }

        #endregion Constructors

        #region Methods

        public override void InitializeWidgets()
        {
            base.InitializeWidgets();

            _okBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "bt_detailRight.png"),
                                      0,
                                      0,
                                      "Popup.OK",
                                      true)
            {
                Font = new Font("Arial", 15, FontStyle.Bold)
            };
            _okBtn.MouseDown += OkBtn_MouseDown;
            Controls.Add(_okBtn);

            var dskLabel = LabelDescriptor.Default;
            dskLabel.ContractedLabelAlign = LabelAlign.center;
            _alertLabel = new LabelWidget()
            {
                RelativeLocation = new Point(10,10),
                LabelLayout = LabelLayout.Wrap,
            };
            _alertLabel.Font = StyleSheet.Fonts.Arial11B;
            Controls.Add(_alertLabel);

            // Portrait puts the button along the bottom edge and sizes the label from the button's
            // width. Landscape at resolutions Four and Eight puts the button at the top right and
            // sizes the label from its height. Other landscape resolutions leave both at their
            // defaults.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                _okBtn.RelativeLocation = new Point(0, Height - _okBtn.Height);
                _alertLabel.Width= _okBtn.AbsoluteBounds.Width - 20;
                _alertLabel.Height = 290;

            }
            else
            {
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
                {
                    _okBtn.RelativeLocation = new Point(Width - _okBtn.Width, 0);
                    _alertLabel.Width = 190;
                    _alertLabel.Height = _okBtn.AbsoluteBounds.Height - 20;

                }
                else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    _okBtn.RelativeLocation = new Point(Width - _okBtn.Width, 0);
                    _alertLabel.Width= 190;
                    _alertLabel.Height = _okBtn.AbsoluteBounds.Height - 20;
                }
            }
        }

        private void OkBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            Close();
            AlertPopup askNextPopup;
            lock (popupLock)
            {
                // The flag is cleared before the dequeue so that the Show call below can claim the
                // display again.
                popupIsDisplayed = false;
                if (popupQueue.Count > 0)
                {
                    askNextPopup = (AlertPopup)popupQueue.Dequeue();
                    askNextPopup.Show(askNextPopup.popupText);
                }
            }
        }

        public void Show(string text)
        {
            popupText = text;

            // The check and the set happen together under the lock, so two callers can't both see
            // the flag false and display at once.
            var canDisplay = false;
            lock (popupLock)
            {
                if (popupIsDisplayed == false)
                {
                    popupIsDisplayed = true;
                    canDisplay = true;
                }
            }

            if (canDisplay)
            {
                // TranslationKey is assigned before the label copies Text.
                TranslationKey = text;
                _alertLabel.Text = Text;
                base.Show();
            }
            else
            {
                lock (popupLock)
                {
                    popupQueue.Enqueue(this);
                }
            }

        }

        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                base.Draw(gx);
                if (HideOkButton == false)
                {
                    _okBtn.DrawInternal(gx);
                }
                _alertLabel.DrawInternal(gx);
            }

            
        }

        #endregion Methods
    }
}

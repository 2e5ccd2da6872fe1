/*
 * Popup that asks a yes/no question, with an optional extra line of precision text. The
 * constructor sizes the popup from its background image and places the two buttons and the
 * question label differently for portrait and landscape. Show replaces the desktop header title
 * with the translated popup title and keeps the old one. Pressing either button puts the old title
 * back and closes with Yes or No. Draw paints the base first and then each child widget
 * explicitly.
 */
namespace Braroren.KeyTouch
{
    public class YesNoPopup : PopupWidget
    {
        private string _oldHeaderTitle;

        private string _headerTitle;
        /// <summary>
        /// Holds a translation key, not display text. Show translates it when the popup opens.
        /// </summary>
        public string Title
        {
            set
            {
                _headerTitle = value;
            }
            get
            {
                return _headerTitle;
            }
        }

        private ButtonWidget _yesBtn;
        private ButtonWidget _noBtn;

        private LabelWidget _questionText;
        public string QuestionText
        {
            get
            {
                // The getter returns the label's current text, while the setter takes a
                // translation key.
                return _questionText.Text;
            }
            set
            {
                _questionText.TranslationKey = value;
            }
        }

        private LabelWidget _precisionText;
        /// <summary>
        /// The label exists only after the three-argument constructor, which is the only one that
        /// creates it.
        /// </summary>
        public string PrecisionText
        {
            get
            {
                return _precisionText.Text;
            }
            set
            {
                _precisionText.TranslationKey = value;
            }
        }

        public YesNoPopup(string titleTranslationKey, string questionTranslationKey)
        {
            _headerTitle = titleTranslationKey;
            _backgroundImage = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "popupContainer.png");

            System.Drawing.Size backgroundSize = ResourceManager.GetAlphaImageSize(_backgroundImage);
            Size = new System.Drawing.Size(backgroundSize.Width, backgroundSize.Height);
            int yesBtnX = 0;
            int yesBtnY = 0;
            int noBtnX = 0;
            int noBtnY = 0;
            System.Drawing.Size btnSize = ResourceManager.GetAlphaImageSize(KeyTouchApplication.SkinsDirectory + "topLight.png");
            // In portrait, the buttons are stacked at x 205 with yes above no. In landscape, both
            // sit on the bottom edge, with no at the left and yes one button-width to its right.
            // For example, 200x40 buttons in a 400x240 popup put no at (0,200) and yes at
            // (200,200).
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                yesBtnX = 205;
                yesBtnY = 0;

                noBtnX = 205;
                noBtnY = btnSize.Height;
            }
            else
            {
                yesBtnX = btnSize.Width;
                yesBtnY = Height - btnSize.Height;

                noBtnX = 0;
                noBtnY = Height - btnSize.Height;
            }
            _yesBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "topLight.png"), yesBtnX, yesBtnY, "Popup.YesNo.Button.Yes", true);
            _yesBtn.Font = StyleSheet.Fonts.Arial15R;
            _yesBtn.MouseDown += OnYesBtnMouseDown;
            Controls.Add(_yesBtn);

            _noBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "bottomLight.png"), noBtnX, noBtnY, "Popup.YesNo.Button.No", true);
            _noBtn.Font = StyleSheet.Fonts.Arial15R;
            _noBtn.MouseDown += OnNoBtnMouseDown;
            Controls.Add(_noBtn);

            _questionText = new LabelWidget();
            _questionText.LabelLayout = LabelLayout.Wrap;
            _questionText.TranslationKey = questionTranslationKey;
            const int QuestionWidgetOffset = 10;
            _questionText.RelativeLocation = new System.Drawing.Point(QuestionWidgetOffset, QuestionWidgetOffset);
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                // The label leaves room for the buttons: in portrait it gives up the button width,
                // and in landscape the button height. In a 400x240 landscape popup with 40-high
                // buttons, the label is 380 by 190.
                _questionText.Width = Width - _yesBtn.Width - QuestionWidgetOffset;
                _questionText.Height = Height - QuestionWidgetOffset * 2;
            }
            else
            {
                _questionText.Width = Width - QuestionWidgetOffset * 2;
                _questionText.Height = Height - _yesBtn.Height - QuestionWidgetOffset;
            }
            _questionText.Font = StyleSheet.Fonts.Arial11B;
            Controls.Add(_questionText);
        }

        public YesNoPopup(string title, string questionTranslationKey, string precisionTranslationKey)
            : this(title, questionTranslationKey)
        {
            _precisionText = new LabelWidget();
            _precisionText.TranslationKey = precisionTranslationKey;
            // Placed at (0,10), the same height as the question label.
            _precisionText.RelativeLocation = new System.Drawing.Point(0, 10);
            _precisionText.Width = Width;
            _precisionText.RefreshText();
            Controls.Add(_precisionText);
        }

        private void OnYesBtnMouseDown(object sender, CustomMouseEventArgs e)
        {
            ClosePopup(PopupResult.Yes);
        }

        private void OnNoBtnMouseDown(object sender, CustomMouseEventArgs e)
        {
            ClosePopup(PopupResult.No);
        }

        private void ClosePopup(PopupResult result)
        {
            if (KeyTouchApplication.Desktop != null)
            {
                // Puts back the title saved by Show. The Desktop check lets the popup close
                // without touching the header when there is no desktop.
                KeyTouchApplication.Desktop.Header.TitleText = _oldHeaderTitle;
            }
            Close(result);
        }

        public override void Show()
        {
            // Show needs Desktop to be set. The old title is kept so that ClosePopup can restore
            // it.
            _oldHeaderTitle = KeyTouchApplication.Desktop.Header.TitleText;
            KeyTouchApplication.Desktop.Header.TitleText = KeyTouchApplication.Translation.GetText(_headerTitle);
            base.Show();
        }

        public override void Draw(System.Drawing.Graphics gx)
        {
            // After the base draw, the children are drawn in order: yes, no, the question, then
            // the precision text if present.
            if (CanDraw)
            {
                base.Draw(gx);

                _yesBtn.DrawInternal(gx);
                _noBtn.DrawInternal(gx);
                _questionText.DrawInternal(gx);
                if (_precisionText != null)
                {
                    _precisionText.DrawInternal(gx);
                }
            }
        }
    }
}

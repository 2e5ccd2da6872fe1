/*
 * Groups buttons so that a click selects only the clicked one. Each button raised by Add is
 * subscribed to OnAnyButtonClick, which marks the sender selected, clears every other button and
 * then forwards the same sender and arguments through OnItemClick. A button carries a value in
 * Name and a visible text, and it swaps its background image whenever its selection changes. The
 * handler subscription is removed per item in ClearItem and for all items in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Manage a group of BLButton with a mutual exclusion functionnality. 
    /// </summary>
    public class ButtonListWidgetTZ : ListWidget<ButtonListWidgetTZ.BLButton>
    {
        /// <summary>
        /// These are image paths for new buttons. Only the two-string constructor sets them; while
        /// _selectedBackground is null, Add falls back to the button's own default skin images.
        /// </summary>
        private string _selectedBackground;
        private string _deselectedBackground;

        /// <summary>
        /// This is raised after the exclusive selection has been applied, so handlers already see
        /// the clicked button as selected.
        /// </summary>
        public event EventHandler<DeviceListButtonEventArgs> OnItemClick;
        
        public override int SelectedIndex
        {
            get
            {
                return base.SelectedIndex;
            }
            set
            {
                // The base index is stored first, then all buttons are cleared and only the one at
                // value is marked. For example, value 2 leaves just _items[2] selected, while -1
                // leaves every button deselected.
                base.SelectedIndex = value;
                DeselectAll();
                if (value >= 0)
                    _items[value].IsSelected = true;
            }
        }

        #region constructors

        public ButtonListWidgetTZ()
        {

        }

        public ButtonListWidgetTZ(int x, int y, int width, int height): base(x, y, width,height)
        {

        }

        public ButtonListWidgetTZ(int x, int y, int width, int height, int itemsDisplayed ): base(x, y, width, height, itemsDisplayed)
        {

        }

        public ButtonListWidgetTZ(string selectedBackground, string deselectedBackground)
        {
            _selectedBackground = selectedBackground;
            _deselectedBackground = deselectedBackground;
        }

        #endregion


        #region methods

        /// <summary>
        /// Detaching the owner's handler stops a removed button from changing the group's
        /// selection.
        /// </summary>
        protected override void ClearItem(BLButton item)
        {
            item.OnButtonClick -= OnAnyButtonClick;
        }

        public void PopulateList(Dictionary<string, string> buttons)
        {
            // PopulateList replaces the contents, whereas AddRange appends. The dictionary key
            // becomes the button value and the dictionary value its text, so {"fr": "French"}
            // shows "French" with value "fr".
            Clear();

            foreach (KeyValuePair<string, string> button in buttons)
            {
                Add(button.Value, button.Key);
            }
        }

        public  void Add(string text, string value)
        {
            Add(text, value, false);
        }

        public void Add(string text, string value, bool isSelected)
        {
            // The group's own backgrounds are used only when the group was given them; otherwise
            // the button picks its default skin pair.
            BLButton newButton = _selectedBackground == null ? new BLButton(text, value) : new BLButton(text, value, _selectedBackground, _deselectedBackground);
            // The subscription is made before AddItem so the button takes part in exclusion as
            // soon as it is listed.
            newButton.OnButtonClick += OnAnyButtonClick;
            // Setting IsSelected also loads the matching background image. Passing true here does
            // not clear the other buttons.
            newButton.IsSelected = isSelected;
            AddItem(newButton);
        }

        public void AddRange(Dictionary<string, string> buttons)
        {
            foreach (KeyValuePair<string, string> button in buttons)
            {
                Add(button.Value, button.Key);
            }
        }

        /// <summary>
        /// This changes only the buttons' look and state; base.SelectedIndex is left as it is.
        /// </summary>
        public void DeselectAll()
        {
            foreach (BLButton button in _items)
            {
                button.IsSelected = false;
            }
        }
        #endregion

        #region events

        protected void OnAnyButtonClick(object sender, DeviceListButtonEventArgs e)
        {
            // Clicks whose arguments are flagged IsUsed are ignored, and so are clicks while there
            // is no item collection.
            if (!e.IsUsed && _items != null)
            {
                foreach (BLButton button in _items)
                {
                    // The sender is compared by reference, so only the very button that raised the
                    // click becomes selected.
                    if (button == sender)
                    {
                        button.IsSelected = true;
                    }
                    else
                    {
                        button.IsSelected = false;
                    }
                }
                if (OnItemClick != null)
                    OnItemClick(sender, e);


            }
        }

        #endregion


        public override void Dispose()
        {
            // Each button is unsubscribed before the base disposal runs.
            foreach (BLButton button in _items)
            {
                button.OnButtonClick -= OnAnyButtonClick;
            }

            base.Dispose();
        }

        #region BLButton inner class

        /// <summary>
        /// An ButtonWidget that on click calls the owner 
        /// so it can enforce group selection exclusion policy. 
        /// </summary>
        public class BLButton : ButtonWidget
        {
            /// <summary>
            /// OnMouseDown raises this with the button's Name as Value and its Text.
            /// </summary>
            public event EventHandler<DeviceListButtonEventArgs> OnButtonClick;
            private string _selectedBackground;
            private string _deselectedBackground;

            private bool _isSelected;
            /// <summary>
            /// The size is read from the default selected skin image, even for buttons built with
            /// other backgrounds.
            /// </summary>
            public static Size ButtonSize
            {
                get
                {
                    return ResourceManager.GetImageSize(KeyTouchApplication.SkinsDirectory + "TZlistSelected.png"); 
                }
            }

            public bool IsSelected
            {
                get
                {
                    return _isSelected;
                }
                set
                {
                    // Every assignment reloads the background image, even when the value does not
                    // change.
                    _isSelected = value;
                    if (value)
                    {
                        InitializeBackground(ResourceManager.GetAlphaImage(_selectedBackground));
                    }
                    else
                    {
                        InitializeBackground(ResourceManager.GetAlphaImage(_deselectedBackground));
                    }
                }
            }

            //constructors

            public BLButton()
                : this("default","default")
            {
                   
            }

            public BLButton(string text, string value): this(text, value, KeyTouchApplication.SkinsDirectory + "TZlistSelected.png", KeyTouchApplication.SkinsDirectory + "TZlistUnselected.png")
            {
            }

            /// <summary>
            /// The button starts with the deselected image until IsSelected is set.
            /// </summary>
            public BLButton(string text, string value, string selectedBackground, string deselectedBackground): base(ResourceManager.GetAlphaImage(deselectedBackground) , 0, 0, text, true, LabelLayout.Clip)
            {
                Name = value;
                _deselectedBackground = deselectedBackground;
                _selectedBackground = selectedBackground;

                // The text is shifted right by xOffset. The full label moves 6 pixels right and
                // narrows by 6. The reduced label also moves 6 pixels and narrows by the
                // already-shrunk full width times ReductionCoefficient; for example, a full width
                // of 100 and a coefficient of 0.2 give a width of 94 and a cut of
                // Convert.ToInt32(18.8) = 19.
                int xOffset = 6;
                // Modify the texte zone within the button
                var textDesc = (_textFull.ExpandableDescriptor as LabelDescriptor);

                // Set the text aligned to left
                textDesc.ContractedLabelAlign = LabelAlign.left;

                // Remove the xOffset pixels from the left. 
                _textFull.RelativeLeft += xOffset; 
                // and reduce its length by the same amount
                _textFull.Width -= xOffset;

                // Do the same thing for the ReductedTest descriptor
                // Set the text aligned to left
                var textReducDesc = (_textReducted.ExpandableDescriptor as LabelDescriptor);

                textReducDesc.ContractedLabelAlign = LabelAlign.left;

                // Remove the xOffset pixels from the left.
                _textReducted.RelativeLeft += xOffset;
                // and reduce its length by the reduction share of the full text width
                _textReducted.Width -= Convert.ToInt32(_textFull.Width * ReductionCoefficient);
            }

            protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
            {
                try
                {
                    // A press counts only on a live, visible, enabled, non-static button hit at
                    // its own coordinates; an ObjectDisposedException during these checks is
                    // treated as no click.
                    if (_isStatic || _isDisposed || !Visible || !Enabled || !HitTest(e.X, e.Y))
                    {
                        return;
                    }
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                
                DeviceListButtonEventArgs args = new DeviceListButtonEventArgs
                {
                    Value = Name, Text = Text
                };

                // The owner's exclusion handler runs before the button registers itself with the
                // desktop as consumer.
                if (OnButtonClick != null)
                    OnButtonClick(this, args);

                KeyTouchApplication.Desktop.RegisterConsumer(this);
            }

            public override void Draw(Graphics gx)
            {
                base.Draw(gx);
                // A dark green outline is drawn over the base rendering on every Draw.
                using (Pen myPen = new Pen(Color.DarkGreen))
                    gx.DrawRectangle(myPen, AbsoluteBounds);
            }
        }

        #endregion
    }
}

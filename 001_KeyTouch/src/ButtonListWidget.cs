/*
 * A scrolling list of selectable buttons built on the generic list widget. Each item raises its
 * own click event on mouse down, carrying its Name as the value and its label as the text. The
 * list subscribes to every button it creates. On a click it marks that button selected and every
 * other one deselected, then re-raises the event as OnItemClick. Selection is shown by swapping
 * between two background images, and ClearItem detaches the list's handler from an item.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Contient un objet de type button pour des listes de boutons
    /// comprends une liste de boutons avec ascenseur
    /// </summary>
    public class ButtonListWidget : ListWidget<ButtonListWidget.BLButton>
    {
        // Buttons for list
        #region Class BLButton

        public class BLButton : ButtonWidget
        {
            public event EventHandler<DeviceListButtonEventArgs> OnButtonClick;

            private string _selectedBackground;
            private string _deselectedBackground;
            private bool _isSelected;

            public static Size ButtonSize
            {
                // Always measures the default selected image in the skins directory, even for
                // buttons built with custom background paths.
                get { return ResourceManager.GetImageSize(KeyTouchApplication.SkinsDirectory + "ButtonListSelectedItem.png"); }
            }

            #region Properties

            public bool IsSelected
            {
                get { return _isSelected; }
                // Reloads the matching background image on every assignment, even when the value
                // does not change.
                set
                {
                    _isSelected = value;
                    if (value == true)
                        this.InitializeBackground(ResourceManager.GetAlphaImage(_selectedBackground));
                    else
                        this.InitializeBackground(ResourceManager.GetAlphaImage(_deselectedBackground));
                }
            }

            #endregion

            #region Constructors

            public BLButton()
                : this("default", "default")
            {
            }

            public BLButton(string text, string value)
                : this(text, value, KeyTouchApplication.SkinsDirectory + "ButtonListSelectedItem.png", KeyTouchApplication.SkinsDirectory + "ButtonListItem.png")
            {
            }

            /// <summary>
            /// The button starts with the deselected image. Name stores the value that click events
            /// later report.
            /// </summary>
            public BLButton(string text, string value, string selectedBackground, string deselectedBackground)
                : base(ResourceManager.GetAlphaImage(deselectedBackground), 
                0, 0, text, true, LabelLayout.Clip)
            {
                Name = value;
                _deselectedBackground = deselectedBackground;
                _selectedBackground = selectedBackground;
            }

            #endregion

            /// <summary>
            /// Only a press counts as a click. Static, disposed, hidden or disabled buttons and
            /// presses outside the hit area are ignored. An ObjectDisposedException raised during
            /// these checks is treated the same way.
            /// </summary>
            protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
            {
                if (_isStatic) return;

                try
                {
                    if (_isDisposed || !Visible || !Enabled || !HitTest(e.X, e.Y)) return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                DeviceListButtonEventArgs args = new DeviceListButtonEventArgs();
                args.Value = Name;
                args.Text = Text;

                // Copying the delegate to a local keeps it from becoming null between the check
                // and the call if a subscriber detaches meanwhile.
                EventHandler<DeviceListButtonEventArgs> handler = OnButtonClick;
                if (handler != null) handler(this, args);

                KeyTouchApplication.Desktop.RegisterConsumer(this);
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Null unless the two-string constructor was used; Add then falls back to the button's
        /// default skin images.
        /// </summary>
        private string _selectedBackground;
        private string _deselectedBackground;

        #endregion

        #region Events

        public event EventHandler<DeviceListButtonEventArgs> OnItemClick;

        #endregion

        #region Properties

        public override int SelectedIndex
        {
            get { return base.SelectedIndex; }
            set
            {
                // The base index is stored before the visual update. DeselectAll then clears every
                // highlight, so a negative value such as -1 leaves no button highlighted.
                base.SelectedIndex = value;

                DeselectAll();
                if (value >= 0)
                    _items[value].IsSelected = true;
            }
        }

        #endregion

        #region Constructors

        public ButtonListWidget()
            : base()
        {

        }

        public ButtonListWidget(int x, int y, int width, int height)
            : base(x, y, width, height)
        {

        }

        public ButtonListWidget(int x, int y, int width, int height, int itemsDisplayed)
            : base(x, y, width, height, itemsDisplayed)
        {

        }

        public ButtonListWidget(string selectedBackground, string deselectedBackground)
            : base()
        {
            _selectedBackground = selectedBackground;
            _deselectedBackground = deselectedBackground;
        }

        #endregion
        protected override void ClearItem(BLButton item)
        {
            item.OnButtonClick -= OnAnyButtonClick;
        }

        /// <summary>
        /// Existing items are cleared first. Keys become values and dictionary values become
        /// labels, so {"fr": "Français"} gives a button showing Français whose clicks report fr.
        /// </summary>
        public void PopulateList(Dictionary<string, string> buttons)
        {
            Clear();

            foreach (KeyValuePair<string, string> kvp in buttons)
            {
                Add(kvp.Value, kvp.Key);
            }
        }

        public void Add(string text, string value)
        {
            Add(text, value, false);
        }

        public void Add(string text, string value, bool isSelected)
        {
            // Custom backgrounds are chosen only when the selected path is set; the deselected
            // path is passed along as it is.
            BLButton button = _selectedBackground == null ? new BLButton(text, value) : new BLButton(text, value, _selectedBackground, _deselectedBackground);
            // Subscribing before the button is added makes its clicks update the list's selection
            // and reach OnItemClick.
            button.OnButtonClick += new EventHandler<DeviceListButtonEventArgs>(OnAnyButtonClick);
            button.IsSelected = isSelected;
            AddItem(button);
        }

        /// <summary>
        /// Adds the button as given. Unlike the text/value overload, it attaches no click handler
        /// and sets no selection state.
        /// </summary>
        public void Add(BLButton button)
        {
            AddItem(button);
        }

        /// <summary>
        /// Same mapping as PopulateList, but appends to the current items without clearing them.
        /// </summary>
        public void AddRange(Dictionary<string, string> buttons)
        {
            foreach (KeyValuePair<string, string> kvp in buttons)
            {
                Add(kvp.Value, kvp.Key);
            }
        }

        public void DeselectAll()
        {
            foreach (BLButton blButton in _items)
            {
                blButton.IsSelected = false;
            }
        }

        protected void OnAnyButtonClick(object sender, DeviceListButtonEventArgs e)
        {
            // Events already flagged IsUsed are skipped entirely.
            if (!e.IsUsed && _items != null)
            {
                foreach (BLButton blButton in _items)
                {
                    // Buttons are matched by reference against the sender.
                    if (blButton == sender)
                        blButton.IsSelected = true;
                    else
                        blButton.IsSelected = false;
                }

                EventHandler<DeviceListButtonEventArgs> handler = OnItemClick;
                // The original sender is forwarded, so subscribers receive the clicked button
                // rather than the list.
                if (handler != null)
                    handler(sender, e);
            }
        }
    }
}

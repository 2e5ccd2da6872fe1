/*
 * Renders a footer or navigation tab bound to one Page. It shows the page's short title, or an
 * icon when one is assigned. The tab subscribes to the page's short-title change event when built
 * and unsubscribes on Dispose, so the text follows renames until the tab is disposed. Its size
 * depends on the current orientation and resolution, with one side fixed at 50 pixels.
 */
using System;
using System.Drawing;
using Braroren.KeyTouch;

namespace Braroren.KeyTouch
{
    public class TabWidget : ButtonWidget
    {
        #region Members
        private Page _page;
        #endregion

        #region Properties
        public Page Page
        {
            get
            {
                return _page;
            }
        }

        /// <summary>
        /// Returns the full icon's path, which is an empty string after the icon has been cleared.
        /// </summary>
        public string Icon
        {
            get
            {
                return _iconFull.ImagePath;
            }
            set
            {
                AlphaImage alphaImage = null;
                // A null value skips loading and sends a null image to InitializeIcon, which
                // switches the tab back to text only.
                if (value != null)
                    alphaImage = ResourceManager.GetAlphaImage(value);
                InitializeIcon(alphaImage);

                if (value == null)
                {
                    // On revient à de l'affichage en mode Texte seulement

                    InitializeText(this.Page.PageTitleShort);

                    // Le texte doit reprendre sa place centrale, initialement définie par le Skin
                    if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
                    {
                        LabelDescriptor labelDescriptor = _textFull.ExpandableDescriptor as LabelDescriptor;

                        // Both alignments are reset to center and the text is measured again, so
                        // the label returns to the middle of the tab after an icon is removed.
                        labelDescriptor.ExpandedLabelAlign = LabelAlign.center;
                        labelDescriptor.ContractedLabelAlign = LabelAlign.center;
                        _textFull.CalculateTextPositionAndSize();

                        labelDescriptor = _textReducted.ExpandableDescriptor as LabelDescriptor;

                        labelDescriptor.ExpandedLabelAlign = LabelAlign.center;
                        labelDescriptor.ContractedLabelAlign = LabelAlign.center;
                        _textReducted.CalculateTextPositionAndSize();
                    }

                    // #1.0.33.3
                    _iconFull.ImagePath = "";
                    _iconReducted.ImagePath = "";
                    _iconFull.Visible = false;

                    return;
                }

                // #1.0.33.3
                _iconFull.ImagePath = value;
                _iconReducted.ImagePath = value;
                // Centers the icon in the tab. For example, a tab 100 wide and 60 high with a 40
                // by 40 icon places it at (30, 10).
                _iconFull.RelativeLocation = new Point((AbsoluteBounds.Width - _iconFull.AbsoluteBounds.Width) / 2, (AbsoluteBounds.Height - _iconFull.AbsoluteBounds.Height) / 2);
                _iconFull.Visible = true;

                // #1.1.0.0
                if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
                {
                    // When an icon is shown, the text is emptied and hidden so only the image
                    // appears.
                    InitializeText("");
                    _textFull.Visible = false;
                }
            }
        }

        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                // After a width change the text and icon are initialized again, so their layout
                // follows the new width.
                base.Width = value;
                
                if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
                {
                    InitializeText(Text);
                }

                if ((_format & ButtonFormat.Icon) == ButtonFormat.Icon)
                {
                    InitializeIcon(_iconFull.Image);
                }
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a text-only tab at the origin.
        /// </summary>
        public TabWidget(Page page, int size)
            : this(page, size, null, 0, 0)
        {
        }

        // #1.0.31.3
        private int _fixedWidthHeight = 50;
        public TabWidget(Page page, int size, AlphaImage icon, int x, int y)
            : base(null, x, y, icon)
        {
            _page = page;
            this.Name = "Tab" + page.PageId;
            _page.PageTitleShortChanged += OnPageTitleShortChanged;

            base.Font = StyleSheet.Fonts.Arial15R;
            
            // Cleared before sizing, so the explicit width and height below are kept instead of
            // being taken from the image.
            setBoundsToImage = false;

            // Portrait at resolution Zero and landscape at resolution Eight give a 50-high tab
            // whose width is size. Landscape at Zero swaps this to 50 wide and size high. Any
            // other combination keeps the base button size.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Zero)
            {

                this.Height = _fixedWidthHeight;
                this.Width = size;
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Zero)
            {

                this.Height = size;
                this.Width = _fixedWidthHeight;
            }
            
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {

                this.Height = _fixedWidthHeight;
                this.Width = size;
            }


            InitializeWidgets();
        }
        #endregion

        #region Events
        private void OnPageTitleShortChanged(object sender, EventArgs e)
        {
            // Title changes that arrive after disposal are ignored.
            if (!_isDisposed)
                InitializeText(_page.PageTitleShort);
        }
        #endregion

        #region Methods
        public override void InitializeWidgets()
        {
            InitializeText(_page.PageTitleShort);
        }

        protected override void ChangeVisibility(bool useFull)
        {
            // When the format includes an icon, only the icons toggle between full and reduced,
            // even if the text flag is also set.
            if ((_format & ButtonFormat.Icon) == ButtonFormat.Icon)
            {
                _iconFull.Visible = useFull;
                _iconReducted.Visible = !useFull;
            }
            else if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
            {
                _textFull.Visible = useFull;
                _textReducted.Visible = !useFull;
            }
        }

        public override void Draw(Graphics gx)
        {
            if (CanDraw)
                base.Draw(gx);
        }

        /// <summary>
        /// Left empty so the tab never animates.
        /// </summary>
        public override void Animate()
        {
        }

        /// <summary>
        /// Rebinds the tab to another page and shows that page's short title.
        /// </summary>
        public void Refresh(Page p)
        {
            _page = p;

            InitializeText(_page.PageTitleShort);
        }

        public override void Dispose()
        {
            _page.PageTitleShortChanged -= OnPageTitleShortChanged;
            base.Dispose();
        }
        #endregion
    }
}

/*
 * Lays out widgets of type T in a column and shows one page of ItemsDisplayed items at a time,
 * paged by an up and a down arrow placed according to ArrowPosition. Organize sizes the widget
 * from the item size, spacing and page length, places the arrows, and sets each arrow's image,
 * Enabled and Visible. Draw hides every item, then positions and draws only the current page.
 * Items go through AddItem so they sit both in Controls and in _items. When
 * USSettingsSystemWidget._inUSSettingsSystem is set, a shared page start stepping 0, 5, 10
 * replaces _firstItemIndex.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Contient un objet de type List fonctionne avec des pages
    /// </summary>
    public abstract class ListWidget<T> : Widget
        where T : Widget, new()
    {
        #region Members

        /// <summary>
        /// Holds the items in display order. Each item is also a child in Controls, and AddItem and
        /// Clear keep both collections in step.
        /// </summary>
        protected List<T> _items;
        /// <summary>
        /// Index of the first item on the shown page. SelectedIndex sets it to a multiple of
        /// _itemsDisplayed, and the arrows move it one page at a time.
        /// </summary>
        protected int _firstItemIndex;
        protected ButtonWidget _upBtn;
        protected ButtonWidget _downBtn;
        /// <summary>
        /// Vertical offset of the first item inside the widget. Organize sets it for each arrow
        /// layout.
        /// </summary>
        protected int _firstBtnY;
        protected int _buttonsX;
        /// <summary>
        /// Set when the sample item built in InitializeWidgets is a ButtonWidget or USButtonWidget.
        /// Draw then takes the ButtonWidget path, which can also draw an outline.
        /// </summary>
        protected bool _itemsAreButtonWidgets;
        /// <summary>
        /// Starts as the size of a fresh T and is then replaced by the size of the last item added.
        /// Every item is laid out with this single size.
        /// </summary>
        protected int _itemHeight;
        protected int _itemWidth;
        protected int _spacing;
        protected int _itemsDisplayed;
        protected bool _drawOutline;
        protected ArrowPosition _arrowsPosition;
        /// <summary>
        /// Gap in pixels between the item column and the arrows. In the TopBottom layout it also
        /// separates the items from the arrow above and the arrow below.
        /// </summary>
        protected readonly int _arrowSpacing = 10;

        #endregion

        #region Properties

        /// <summary>
        /// Setting the page length re-runs Organize, so the height and the arrow states follow at
        /// once.
        /// </summary>
        public int ItemsDisplayed
        {
            get { return _itemsDisplayed; }
            set { _itemsDisplayed = value; Organize(); }
        }

        /// <summary>
        /// Read only in Draw, and only on the ButtonWidget path. No layout is redone when it
        /// changes, so the change shows at the next Draw.
        /// </summary>
        public bool DrawOutline
        {
            get { return _drawOutline; }
            set { _drawOutline = value; }
        }

        /// <summary>
        /// Setting the spacing re-runs Organize, because the spacing enters the computed height.
        /// </summary>
        public int Spacing
        {
            get { return _spacing; }
            set { _spacing = value; Organize(); }
        }

        /// <summary>
        /// Setting the position re-runs Organize, which picks the matching layout branch.
        /// </summary>
        public ArrowPosition ArrowPosition
        {
            get { return _arrowsPosition; }
            set { _arrowsPosition = value; Organize(); }
        }

        /// <summary>
        /// The getter returns the start of the current page, not the value last set.
        /// </summary>
        public virtual int SelectedIndex
        {
            get { return _firstItemIndex; }
            set
            {
                // Scans the page starts 0, n, 2n and so on, and keeps the one whose page holds
                // value. With 3 per page, 8 items and value 7, the starts are 0, 3 and 6, and 7
                // falls in 6..8, so _firstItemIndex becomes 6. A negative value or one past the
                // last page leaves the page unchanged.
                for (int i = 0; i < _items.Count; i += _itemsDisplayed)
                {
                    if (i <= value && value < (i + _itemsDisplayed))
                    {
                        _firstItemIndex = i;
                    }
                }

                // Update the up button
                if (_firstItemIndex == 0)
                {
                    _upBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevUnableH.png");
                    _upBtn.Enabled = false;
                    _upBtn.Visible = true;
                }
                else
                {
                    _upBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevH.png");
                    _upBtn.Enabled = true;
                    _upBtn.Visible = true;
                }

                // Update the down button
                int count = _items.Count > _itemsDisplayed ? _itemsDisplayed : _items.Count;
                // The down arrow is turned off when the page reaches the end. With 7 items, 3 per
                // page and start 6, count is 3 and 6+3>=7, so it is disabled.
                if (_firstItemIndex + count >= _items.Count)
                {
                    _downBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextUnableH.png");
                    _downBtn.Enabled = false;
                    _downBtn.Visible = true;
                }
                else
                {
                    _downBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextH.png");
                    _downBtn.Enabled = true;
                    _downBtn.Visible = true;
                }

                // Organize runs last and recomputes the same arrow states. It also hides both
                // arrows when every item fits on one page.
                Organize();
            }
        }

        public List<T> Items
        {
            get { return _items; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The default is 3 items per page, arrows on the right and no spacing. These values must
        /// be set before InitializeWidgets, because its Organize call reads them.
        /// </summary>
        public ListWidget()
        {
            _arrowsPosition = ArrowPosition.Right;
            _spacing = 0;
            _itemsDisplayed = 3;
            InitializeWidgets();
        }

        /// <summary>
        /// The chained constructor has already laid the list out for 3 items. This constructor
        /// stores the new count without calling Organize, so the layout changes at the next
        /// Organize call.
        /// </summary>
        public ListWidget(int itemDisplayed)
            : this()
        {
            _itemsDisplayed = itemDisplayed;
        }

        public ListWidget(int itemsDisplayed, int spacing)
            : this(itemsDisplayed)
        {
            _spacing = spacing;
        }

        /// <summary>
        /// Position and size are set first, but Organize inside InitializeWidgets recomputes Width
        /// and Height from the item size. The given width and height therefore only affect where
        /// the arrows are first created.
        /// </summary>
        public ListWidget(int x, int y, int width, int height)
        {
            _arrowsPosition = ArrowPosition.Right;
            RelativeLeft = x;
            RelativeTop = y;
            Width = width;
            Height = height;
            _itemsDisplayed = 3;
            InitializeWidgets();
        }

        public ListWidget(int x, int y, int width, int height, int itemsDisplayed)
        {
            _arrowsPosition = ArrowPosition.Right;
            RelativeLeft = x;
            RelativeTop = y;
            Width = width;
            Height = height;
            _itemsDisplayed = itemsDisplayed;
            InitializeWidgets();
        }

        #endregion

        /// <summary>
        /// Builds one throwaway T to learn the default item size, creates both arrows as child
        /// controls, and then calls Organize. It must run before any Organize, Draw or AddItem,
        /// since all of them use _items and both arrows.
        /// </summary>
        public override void InitializeWidgets()
        {
            T t = new T();
            _itemHeight = t.Height;
            _itemWidth = t.Width;

            // Building a list while in settings-system mode resets the shared page start to the
            // first page.
            if (USSettingsSystemWidget._inUSSettingsSystem == true)
            {
                USSettingsSystemWidget._indexItem = 0;
            }

            if (t is ButtonWidget || t is USButtonWidget)
            {
                _itemsAreButtonWidgets = true;
                // A BLButton sample has its size read again here. For the other button types, the
                // sizes taken just above stay in place.
                ButtonListWidget.BLButton bt = t as ButtonListWidget.BLButton;
                if (bt != null)
                {
                    _itemHeight = bt.Height;
                    _itemWidth = bt.Width;
                }
            }

            _items = new List<T>();

            // Up button initialization
            AlphaImage upImage = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevH.png");
            Size upSize = ResourceManager.GetAlphaImageSize(upImage);
            // The starting position comes from the current Width and Height. The Organize call at
            // the end of this method overwrites it according to the chosen arrow layout.
            _upBtn = new ButtonWidget(upImage, Width - upSize.Width, (Height - upSize.Height) / 2 - upSize.Height * 2);
            _upBtn.Name = "ListWidget.Up";
            _upBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(UpBtn_MouseDown);
            Controls.Add(_upBtn);

            // Down button initialization
            AlphaImage downImage = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextH.png");
            Size downSize = ResourceManager.GetAlphaImageSize(upImage);
            _downBtn = new ButtonWidget(downImage, Width - downSize.Width, (Height - downSize.Height) / 2 + downSize.Height);
            _downBtn.Name = "ListWidget.Down";
            _downBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(DownBtn_MouseDown);
            Controls.Add(_downBtn);

            _firstBtnY = 0;
            Organize();
        }

        /// <summary>
        /// Pages down, then marks the press used on the mouse arguments.
        /// </summary>
        private void DownBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            DownButtonPressed();
            e.IsUsed = true;
        }

        /// <summary>
        /// In settings-system mode the shared start steps from 0 to 5 to 10 and then stays at 10.
        /// </summary>
        protected virtual void DownButtonPressed()
        {
            if (USSettingsSystemWidget._inUSSettingsSystem == true)
            {
                if (USSettingsSystemWidget._indexItem == 0)
                {
                    USSettingsSystemWidget._indexItem = 5;
                }
                else if (USSettingsSystemWidget._indexItem == 5)
                {
                    USSettingsSystemWidget._indexItem = 10;
                }
            }
            else
            {
                // Advances one page only while start plus page length does not exceed the count.
                // With 7 items, 3 per page and start 0, the test 0+3<=7 holds and the start
                // becomes 3.
                if (_firstItemIndex + _itemsDisplayed <= _items.Count)
                {
                    _firstItemIndex += _itemsDisplayed;
                }
            }
            // Recomputes the arrow states for the new page, then repaints. Draw places the items
            // later.
            Organize();
            this.Refresh();
        }

        /// <summary>
        /// Pages up, marks the press used, and registers this list with the desktop.
        /// </summary>
        private void UpBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            UpButtonPressed();
            e.IsUsed = true;
            KeyTouchApplication.Desktop.RegisterConsumer(this);
        }

        /// <summary>
        /// In settings-system mode the shared start steps from 10 to 5 to 0 and then stays at 0.
        /// </summary>
        protected virtual void UpButtonPressed()
        {
            if (USSettingsSystemWidget._inUSSettingsSystem == true)
            {
                if (USSettingsSystemWidget._indexItem == 5)
                {
                    USSettingsSystemWidget._indexItem = 0;
                }
                else if (USSettingsSystemWidget._indexItem == 10)
                {
                    USSettingsSystemWidget._indexItem = 5;
                }
            }
            else
            {
                // Steps back one page and clamps at 0. Start 6 with 3 per page gives 3, and start
                // 0 stays at 0.
                _firstItemIndex = _firstItemIndex - _itemsDisplayed < 0 ? 0 : _firstItemIndex - _itemsDisplayed;
            }
            Organize();
            this.Refresh();
        }

        /// <summary>
        /// Clear calls this hook for each item before removing it. It does nothing here, and a
        /// subclass can override it to detach its own handlers.
        /// </summary>
        protected virtual void ClearItem(T item) {}

        /// <summary>
        /// Adds the item both as a child control and to _items. Its size becomes the size used for
        /// every item before Organize runs again, so the last item added sets the layout size.
        /// </summary>
        protected virtual void AddItem(T item)
        {
            this.Controls.Add(item);
            _items.Add(item);

            _itemWidth = item.Width;
            _itemHeight = item.Height;

            Organize();
        }

        /// <summary>
        /// Repaints the widget's absolute bounds grown by one pixel at the top and one at the
        /// bottom, through Inflate(0, 1).
        /// </summary>
        public override void Refresh()
        {
            Rectangle local = AbsoluteBounds;
            Rectangle local2 = new Rectangle(local.X, AbsoluteBounds.Y, AbsoluteBounds.Width, AbsoluteBounds.Height);
            local2.Inflate(0, 1);
            Refresh(local2);
        }

        /// <summary>
        /// Does nothing unless CanDraw is set. Otherwise it hides every item first, so that only
        /// the current page is shown afterwards.
        /// </summary>
        public override void Draw(System.Drawing.Graphics gx)
        {
            if (this.CanDraw)
            {
                foreach (T t in _items)
                {
                    t.Visible = false;
                }

                // numItems is either a full page or whatever remains after the page start. For
                // example, 7 items with 3 per page and start 6 give 7-6 = 1.
                int numItems = _firstItemIndex + _itemsDisplayed <= _items.Count ? _itemsDisplayed : _items.Count - _firstItemIndex;
                if (_itemsAreButtonWidgets)
                {
                    for (int i = 0; i < numItems; i++)
                    {
                        ButtonWidget bw = _items[i + _firstItemIndex] as ButtonWidget;
                        // Each item is placed in a column at _firstBtnY plus i times (_spacing +
                        // _itemHeight). With height 40 and spacing 5, the third item of the page
                        // sits at 90.
                        bw.RelativeLocation = new Point(_buttonsX, _firstBtnY + i * (_spacing + _itemHeight));
                        bw.Visible = true;
                        bw.DrawInternal(gx);
                    }

                    if (this._drawOutline == true)
                    {
                        // Frames the column with darker top and left edges and lighter right and
                        // bottom edges. A dark separator line is also drawn between neighbouring
                        // items.
                        using (Pen penBase = new Pen(Color.FromArgb(141, 141, 141)))
                        using (Pen pen2 = new Pen(Color.FromArgb(103, 103, 103)))
                        using (Pen pen4 = new Pen(Color.FromArgb(227, 227, 227)))
                        using (Pen pen3 = new Pen(Color.FromArgb(75, 75, 75)))
                        {
                            Size maxTxtImgSize = new Size(_itemWidth, _itemHeight);

                            gx.DrawRectangle(penBase, AbsoluteBounds.X + _buttonsX, AbsoluteBounds.Y + _firstBtnY,
                                maxTxtImgSize.Width, (maxTxtImgSize.Height * numItems) + (_spacing * (numItems - 1)));

                            gx.DrawLine(pen2, AbsoluteBounds.X + _buttonsX + 1, AbsoluteBounds.Y + _firstBtnY + 1, AbsoluteBounds.X + _buttonsX + 1 + maxTxtImgSize.Width - 2, AbsoluteBounds.Y + _firstBtnY + 1);

                            gx.DrawLine(pen2, AbsoluteBounds.X + _buttonsX + 1, AbsoluteBounds.Y + _firstBtnY + 1, AbsoluteBounds.X + _buttonsX + 1, AbsoluteBounds.Y + _firstBtnY + maxTxtImgSize.Height * numItems + _spacing * (numItems - 1) - 1);

                            gx.DrawLine(pen4, AbsoluteBounds.X + _buttonsX + maxTxtImgSize.Width - 1, AbsoluteBounds.Y + _firstBtnY + 2, AbsoluteBounds.X + _buttonsX+ maxTxtImgSize.Width - 1, AbsoluteBounds.Y + _firstBtnY + maxTxtImgSize.Height * numItems + _spacing * (numItems - 1) - 1);

                            gx.DrawLine(pen4, AbsoluteBounds.X + _buttonsX + 2, AbsoluteBounds.Y + _firstBtnY + maxTxtImgSize.Height * numItems + _spacing * (numItems - 1) - 1, AbsoluteBounds.X + _buttonsX + maxTxtImgSize.Width - 2, AbsoluteBounds.Y + _firstBtnY + maxTxtImgSize.Height * numItems + _spacing * (numItems - 1) - 1);

                            for (int i = 1; i < numItems; i++)
                            {
                                gx.DrawLine(pen3, AbsoluteBounds.X + _buttonsX + 2, AbsoluteBounds.Y + _firstBtnY + i * maxTxtImgSize.Height, AbsoluteBounds.X + _buttonsX + maxTxtImgSize.Width - 2, AbsoluteBounds.Y + _firstBtnY + i * maxTxtImgSize.Height);
                            }
                        }
                    }
                }
                else if (USSettingsSystemWidget._inUSSettingsSystem == true)
                {
                    // In settings-system mode the visible items start at the shared index instead
                    // of _firstItemIndex. The arrows follow that index: 0 disables up, 5 enables
                    // both, and any other value disables down.
                    for (int i = 0; i < numItems; i++)
                    {
                        _items[i + USSettingsSystemWidget._indexItem].RelativeLocation = new Point(_buttonsX, _firstBtnY + i * (_spacing + _itemHeight));
                        _items[i + USSettingsSystemWidget._indexItem].Visible = true;
                        _items[i + USSettingsSystemWidget._indexItem].DrawInternal(gx);
                    }

                    if (USSettingsSystemWidget._indexItem == 0)
                    {
                        _upBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevUnableH.png");
                        _upBtn.Enabled = false;
                        _upBtn.Visible = true;

                        _downBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextH.png");
                        _downBtn.Enabled = true;
                        _downBtn.Visible = true;
                    }
                    else if (USSettingsSystemWidget._indexItem == 5)
                    {
                        _upBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevH.png");
                        _upBtn.Enabled = true;
                        _upBtn.Visible = true;

                        _downBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextH.png");
                        _downBtn.Enabled = true;
                        _downBtn.Visible = true;
                    }
                    else
                    {
                        _upBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevH.png");
                        _upBtn.Enabled = true;
                        _upBtn.Visible = true;

                        _downBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextUnableH.png");
                        _downBtn.Enabled = false;
                        _downBtn.Visible = true;
                    }

                    _upBtn.DrawInternal(gx);
                    _downBtn.DrawInternal(gx);
                }
                else
                {
                    // Other item types get the same column layout, without an outline.
                    for (int i = 0; i < numItems; i++)
                    {
                        _items[i + _firstItemIndex].RelativeLocation = new Point(_buttonsX, _firstBtnY + i * (_spacing + _itemHeight));
                        _items[i + _firstItemIndex].Visible = true;
                        _items[i + _firstItemIndex].DrawInternal(gx);
                    }
                }

                // The arrows are drawn after the items, so they appear on top wherever the two
                // overlap.
                _upBtn.DrawInternal(gx);
                _downBtn.DrawInternal(gx);
            }
        }

        /// <summary>
        /// Walks from the end of the list. Each item passes through ClearItem, then leaves Controls
        /// and _items. Afterwards both the page start and the shared settings-system index go back
        /// to 0. Organize is not called here, so the arrow states change at the next Organize.
        /// </summary>
        public virtual void Clear()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                ClearItem(_items[i]);
                this.Controls.Remove(_items[i]);
                _items.Remove(_items[i]);
            }

            _firstItemIndex = 0;
            USSettingsSystemWidget._indexItem = 0;
        }

        /// <summary>
        /// Recomputes the widget size from the item size, page length and spacing. It then places
        /// the arrows, sets the column origin, and updates the arrow images and states. For the
        /// Right layout with 3 items 40 high, spacing 5, item width 200 and arrows 30 wide: Height
        /// = 3*40+5*2 = 130 and Width = 200+10+30 = 240.
        /// </summary>
        public virtual void Organize()
        {
            switch (_arrowsPosition)
            {
                // Centres one arrow above and one below the items, each separated from the column
                // by _arrowSpacing. The width is just the item width.
                case ArrowPosition.TopBottom:
                    Height = _itemsDisplayed * _itemHeight + _spacing * (_itemsDisplayed - 1) + _upBtn.Height + _downBtn.Height + _arrowSpacing * 2;
                    Width = _itemWidth;
                    _upBtn.RelativeLocation = new Point((Width - _upBtn.Width) / 2, 0);
                    _downBtn.RelativeLocation = new Point((Width - _upBtn.Width) / 2, Height - _downBtn.Height);
                    _firstBtnY = _upBtn.Height + _arrowSpacing;
                    _buttonsX = 0;

                    break;
                case ArrowPosition.Right:
                    Width = _itemWidth + _arrowSpacing + _upBtn.Width;
                    Height = _itemsDisplayed * _itemHeight + _spacing * (_itemsDisplayed - 1);
                    // Places both arrows to the right of the items, 30 pixels above and 30 pixels
                    // below the vertical middle.
                    _upBtn.RelativeLocation = new Point(_itemWidth + _arrowSpacing, (Height - _upBtn.Height) / 2 - 30);
                    _downBtn.RelativeLocation = new Point(_itemWidth + _arrowSpacing, (Height - _downBtn.Height) / 2 + 30);
                    _buttonsX = 0;
                    _firstBtnY = 0;
                    break;
                // Places both arrows at x 0 and shifts the item column right by the down arrow's
                // width.
                case ArrowPosition.Left:
                    Width = _itemWidth + _arrowSpacing + _upBtn.Width;
                    Height = _itemsDisplayed * _itemHeight + _spacing * (_itemsDisplayed - 1);
                    _upBtn.RelativeLocation = new Point(0, (Height - _upBtn.Height) / 2 - 30);
                    _downBtn.RelativeLocation = new Point(0, (Height - _downBtn.Height) / 2 + 30);
                    _buttonsX = _downBtn.Width;
                    _firstBtnY = 0;
                    break;
                // Puts the down arrow on the left and the up arrow on the right, with the items
                // between them.
                case ArrowPosition.LeftRight:
                    Width = _itemWidth + _upBtn.Width + _downBtn.Width;
                    Height = _itemsDisplayed * _itemHeight + _spacing * (_itemsDisplayed - 1);
                    _upBtn.RelativeLocation = new Point(_itemWidth + _downBtn.Width, (Height - _downBtn.Height) / 2);
                    _downBtn.RelativeLocation = new Point(0, (Height - _downBtn.Height) / 2);
                    _firstBtnY = _downBtn.RelativeLocation.X;
                    _buttonsX = _downBtn.Width;
                    break;
            }

            // In settings-system mode the arrow states follow the shared index, and the widget and
            // both arrows are repainted. The other branch does not repaint.
            if (USSettingsSystemWidget._inUSSettingsSystem == true)
            {
                // Update the up button
                if (USSettingsSystemWidget._indexItem == 0)
                {
                    _upBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevUnableH.png");
                    _upBtn.Enabled = false;
                    _upBtn.Visible = true;

                    _downBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextH.png");
                    _downBtn.Enabled = true;
                    _downBtn.Visible = true;
                }
                else if (USSettingsSystemWidget._indexItem == 5)
                {
                    _upBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevH.png");
                    _upBtn.Enabled = true;
                    _upBtn.Visible = true;

                    _downBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextH.png");
                    _downBtn.Enabled = true;
                    _downBtn.Visible = true;
                }
                else
                {
                    _upBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevH.png");
                    _upBtn.Enabled = true;
                    _upBtn.Visible = true;

                    _downBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextUnableH.png");
                    _downBtn.Enabled = false;
                    _downBtn.Visible = true;
                }
                this.Refresh();
                _upBtn.Refresh();
                _downBtn.Refresh();
                this.Refresh();
            }
            else
            {
                // Update the up button
                if (_firstItemIndex == 0)
                {
                    // On the first page the up arrow stays visible but is disabled and shows the
                    // unavailable image.
                    _upBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevUnableH.png");
                    _upBtn.Enabled = false;
                    _upBtn.Visible = true;
                }
                else
                {
                    _upBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pagePrevH.png");
                    _upBtn.Enabled = true;
                    _upBtn.Visible = true;
                }

                // Update the down button
                int count = _items.Count > _itemsDisplayed ? _itemsDisplayed : _items.Count;
                // Same end-of-list test as in SelectedIndex: count is the page length capped at
                // the item count. With 2 items and 3 per page, count is 2 and 0+2>=2, so down is
                // disabled.
                if (_firstItemIndex + count >= _items.Count)
                {
                    _downBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextUnableH.png");
                    _downBtn.Enabled = false;
                    _downBtn.Visible = true;
                }
                else
                {
                    _downBtn.Background = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "pageNextH.png");
                    _downBtn.Enabled = true;
                    _downBtn.Visible = true;
                }

                // When every item fits on one page, both arrows are hidden, overriding the Visible
                // values set just above. For example, 3 items with 3 per page hide both arrows.
                if (_items.Count <= _itemsDisplayed)
                {
                    _downBtn.Visible = false;
                    _upBtn.Visible = false;
                }
                else
                {
                    _downBtn.Visible = true;
                    _upBtn.Visible = true;
                }
            }
        }
    }
}

/*
 * Shows a list of entries in which one selected entry can be moved up, down or to a given
 * position. Add records each item's starting position in its Tag. Every move removes the selected
 * item from _items and reinserts it, jumps the view to the page holding it, refreshes the arrow
 * states and redraws. SelectedItemPositionDelta then reports how far the entry has moved from
 * where it started.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// Description of ChangePositionListWidget.
	/// </summary>
	public class ChangePositionListWidget: ListWidget<ChangePositionListWidget.ChangePositionListItem>
	{
        #region Attributs

        /// <summary>
        /// The one movable entry. Add accepts only the first selected item, and Clear resets this
        /// field to null.
        /// </summary>
        ChangePositionListItem _selectedItem;

        #endregion

        //CHECK ARROWS
        public void CheckArrows()
        {
            // Both arrows are made visible again on every call, and only their image and Enabled
            // flag change. Up is disabled at the first position and down at the last.
            _upBtn.Visible = true;
			_downBtn.Visible = true;
			
			// UP
			if (_items.IndexOf(_selectedItem) == 0)
			{
				_upBtn.Background = ResourceManager.GetAlphaImage(StyleSheet.ListWidgetArrow.Up.Disabled);
				_upBtn.Enabled = false;
			}
			else
			{
				_upBtn.Background = ResourceManager.GetAlphaImage(StyleSheet.ListWidgetArrow.Up.Enabled);
				_upBtn.Enabled = true;
			}
			
			// DOWN
			if ((_items.IndexOf(_selectedItem) + 1) == _items.Count)
			{
				_downBtn.Background = ResourceManager.GetAlphaImage(StyleSheet.ListWidgetArrow.Down.Disabled);
				_downBtn.Enabled = false;
			}
			else
			{
				_downBtn.Background = ResourceManager.GetAlphaImage(StyleSheet.ListWidgetArrow.Down.Enabled);
				_downBtn.Enabled = true;
			}
        }

		public override void Organize()
		{
			base.Organize();
			CheckArrows();
		}
		
		public int SelectedItemPositionDelta
		{
			get
			{
				// Tag holds the position recorded at Add time. Example: an item added with Tag 2
				// and moved up twice sits at index 0, giving 0 - 2 = -2. This needs a selected
				// item to have been added.
				return _items.IndexOf(_selectedItem) - (int)_selectedItem.Tag;
			}
		}

        #region Constructor

        public ChangePositionListWidget(int x, int y, int width, int height, int itemsDisplayed): base(x, y, width, height, itemsDisplayed)
        {
            _spacing = 15;

            // SET LIST SIZE
            Width = ChangePositionListItem.ButtonSize.Width;

            // Height fits itemsDisplayed buttons with a gap between each pair. Buttons 60 high, 3
            // items and spacing 15 give 3*60 + 2*15 = 210, and portrait also adds both arrow
            // heights. Landscape at any other resolution leaves Height unchanged.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
                // HORIZONTAL
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
                {
                    Height = ChangePositionListItem.ButtonSize.Height * itemsDisplayed + (itemsDisplayed - 1) * _spacing;
                }
                else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    Height = ChangePositionListItem.ButtonSize.Height * itemsDisplayed + (itemsDisplayed - 1) * _spacing;
                }
            }
            else
            {
                // VERTICAL
                Height = ChangePositionListItem.ButtonSize.Height * itemsDisplayed + (itemsDisplayed - 1) * _spacing + _upBtn.Height + _downBtn.Height;
			}

            CheckArrows();
        }

        #endregion

        #region Methods

        protected override void DownButtonPressed()
        {
            int index = _items.IndexOf(_selectedItem);
			index++;
			
			// The bound is checked against the count before removal. Removing the item at i and
			// inserting it at i+1 places it after its former next neighbour.
			if (index < _items.Count)
			{
				_items.Remove(_selectedItem);
				_items.Insert(index, _selectedItem);
				// Moves the view to the start of the page holding the item. With 4 items per page,
				// index 5 gives (5/4)*4 = 4.
				_firstItemIndex = (index / _itemsDisplayed) * _itemsDisplayed;
				
				CheckArrows();
				
				Refresh();
			}
        }

        protected override void UpButtonPressed()
        {
            int index = _items.IndexOf(_selectedItem);
			index--;
			
			if (index >= 0)
			{
				_items.Remove(_selectedItem);
				_items.Insert(index, _selectedItem);
				_firstItemIndex = (index / _itemsDisplayed) * _itemsDisplayed;
				
				CheckArrows();
				
				Refresh();
			}
        }

        public void Add(string name, bool isSelected)
        {
            // Unselected items are always added. A second selected item is dropped, so at most one
            // movable entry exists.
            if (!isSelected || (isSelected && _selectedItem == null))
            {
                ChangePositionListItem item = new ChangePositionListItem(name, isSelected);
				// Records _items.Count before the add. SelectedItemPositionDelta uses this as the
				// starting position.
				item.Tag = _items.Count;
				
				AddItem(item);
				
				if (isSelected)
				{
					_selectedItem = item;
					_firstItemIndex = ((_items.Count - 1) / _itemsDisplayed) * _itemsDisplayed;
				}
			}
        }

		public override void Clear()
		{
			base.Clear();
			
			_selectedItem = null;
		}

        public void ChangePositionOfSelectedItem(int newPosition)
        {
            // CHANGE
			if((newPosition >= 0) && (newPosition < _items.Count))
			{
				// Out-of-range positions are ignored. Organize also reruns CheckArrows through the
				// override above.
				_items.Remove(_selectedItem);
				_items.Insert(newPosition, _selectedItem);
				_firstItemIndex = (newPosition / _itemsDisplayed) * _itemsDisplayed;
				Organize();
				Refresh();
			}
        }

        #endregion

        #region ChangePositionItem

        public class ChangePositionListItem : ButtonWidget
        {
            #region Attributs
            bool _isSelected;
			#endregion

            #region Properties

            public static Size ButtonSize
            {
                get
                {
                    // Read from the movable-item image on every access, and used to size the whole
                    // list.
                    return ResourceManager.GetAlphaImageSize(KeyTouchApplication.SkinsDirectory + DEFAULT_IMAGE);
                }
            }

            #endregion

            #region Constructor

            const string DEFAULT_IMAGE = "containerListMove.png";

            public ChangePositionListItem()
                :this("default")
            {
                
            }

            public ChangePositionListItem(string text)
                :this(text, false)
            {
                
            }

            /// <summary>
            /// The selected entry gets the move image and the others the static one. Text starts at
            /// the left edge and spans the full button width, while the reduced text is scaled by
            /// ReductionCoefficient.
            /// </summary>
            public ChangePositionListItem(string text, bool isSelected)
                :base(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + (isSelected ? DEFAULT_IMAGE : "containerListStatic.png")), 0, 0, null, text, LabelLayout.Clip)
            {
                _isSelected = isSelected;
				_textFull.RelativeLeft = 0;
				_textFull.Width = Width;
				_textReducted.Width = Convert.ToInt32(_textFull.Width * ReductionCoefficient);
				
				InitializeText(text);
            }
            #endregion
        }
        #endregion
    }
	
}

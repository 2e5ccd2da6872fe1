/*
 * Keeps a list of label widgets that is sized for the current screen orientation. Both Add
 * overloads go through AddItem, which forces the expanded layout, registers the label, re-lays out
 * the list and then resets the width.
 */
using System;

namespace Braroren.KeyTouch
{
    public class LabelListWidget : ListWidget<LabelWidget>
    {
        protected override void AddItem(LabelWidget item)
        {
            // Set here as well as in Add(String) so labels passed in directly also expand.
            item.LabelLayout = LabelLayout.Expand;
            this.Controls.Add(item);
            _items.Add(item);
            // The most recently added label's height becomes the row height for every item.
            _itemHeight = item.Height;
            this.Organize();

            // Portrait follows the screen width, for example 480 gives 430; landscape uses a fixed
            // 300.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                this.Width = KeyTouchApplication.UserSettings.CurrentWidth - 50;
                _itemWidth = KeyTouchApplication.UserSettings.CurrentWidth - 50;
            }
            else
            {
                this.Width = 300;
                _itemWidth = 300;
            }
        }

        public void Add(String text)
        {
            this.AddItem(new LabelWidget()
            {
                Text = text,
                LabelLayout = LabelLayout.Expand
            });
        }

        public void Add(LabelWidget label)
        {
            this.AddItem(label);
        }
    }
}

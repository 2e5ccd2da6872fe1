/*
 * Base for containers that show one child view at a time. Views are added with AddView and
 * selected by index, and mouse events and drawing go only to the selected view. Selecting a view
 * hides the previous one, shows the new one and sets the header title to its translation key, or
 * to its text when it has none. Becoming visible selects view 0; becoming hidden hides the
 * selected view and resets the index to -1, the same value InitializeWidgets sets.
 */
using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
    public abstract class ViewContainerWidget : Widget
    {
        /// <summary>
        /// -1 means no view is selected; any other value is an index into Controls.
        /// </summary>
        private int _selectedWidgetIndex;
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                if (value)
                {
                    // Because hiding resets the index to -1, each show is a real change, so view 0
                    // is shown again and the title is rewritten.
                    this.SelectedWidgetIndex = 0;
                    return;
                }
                if (this._selectedWidgetIndex >= 0)
                {
                    this.SelectedWidget.Visible = false;
                    this._selectedWidgetIndex = -1;
                }
            }
        }
        public int SelectedWidgetIndex
        {
            get
            {
                return this._selectedWidgetIndex;
            }
            set
            {
                // Unchanged or out-of-range values are ignored. For example, with three views,
                // both 3 and -1 do nothing.
                if (value != this._selectedWidgetIndex && value >= 0 && value < base.Controls.Count)
                {
                    Widget widget = null;
                    if (this._selectedWidgetIndex >= 0)
                    {
                        // An error while hiding the previous view is swallowed so that the new
                        // selection still goes ahead.
                        try
                        {
                            widget = base.Controls[this._selectedWidgetIndex];
                            if (widget != null)
                            {
                                widget.Visible = false;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    this._selectedWidgetIndex = value;
                    widget = base.Controls[this._selectedWidgetIndex];
                    if (widget != null)
                    {
                        widget.Visible = true;
                    }
                    // The title key is the view's TranslationKey, or its Text when the key is
                    // null.
                    KeyTouchApplication.Desktop.Header.TitleTranslationKey = ((widget.TranslationKey == null) ? widget.Text : widget.TranslationKey);
                    this.Refresh();
                }
            }
        }
        public Widget SelectedWidget
        {
            get
            {
                Widget result;
                // Returns null instead of throwing when the index is -1 or out of range.
                try
                {
                    result = base.Controls[this._selectedWidgetIndex];
                }
                catch (Exception)
                {
                    result = null;
                }
                return result;
            }
        }
        public override void InitializeWidgets()
        {
            this._selectedWidgetIndex = -1;
        }
        protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
        {
            // Events are forwarded only to the selected view; with no view selected, they are
            // dropped.
            if (this._selectedWidgetIndex >= 0 && this._selectedWidgetIndex < base.Controls.Count)
            {
                base.Controls[this._selectedWidgetIndex].RaiseOnMouseDown(e);
            }
        }
        protected override void OnMouseUp(object sender, CustomMouseEventArgs e)
        {
            if (this._selectedWidgetIndex >= 0 && this._selectedWidgetIndex < base.Controls.Count)
            {
                base.Controls[this._selectedWidgetIndex].RaiseOnMouseUp(e);
            }
        }
        protected override void OnMouseMove(object sender, CustomMouseEventArgs e)
        {
            if (this._selectedWidgetIndex >= 0 && this._selectedWidgetIndex < base.Controls.Count)
            {
                base.Controls[this._selectedWidgetIndex].RaiseOnMouseMove(e);
            }
        }
        /// <summary>
        /// The order of the calls sets each view's index for SelectedWidgetIndex.
        /// </summary>
        protected void AddView(Widget view)
        {
            base.Controls.Add(view);
        }
        public override void Draw(System.Drawing.Graphics gx)
        {
            base.Controls[this._selectedWidgetIndex].DrawInternal(gx);
        }
    }
}

/*
 * Base for widgets with two layouts, contracted and expanded, each with its own absolute
 * rectangle. RefreshAbsoluteBounds computes both rectangles by summing offsets up the parent
 * chain. Expandable ancestors that use descriptors contribute their Graph positions, and other
 * widgets contribute their relative positions. The AbsoluteBounds getter returns the rectangle
 * that matches IsExpanded. RaiseModeChange switches the mode, sets visibility from the
 * descriptor's ShowOn flags and passes the change on to expandable children.
 */
using System.Drawing;

namespace Braroren.KeyTouch
{
    public abstract class ExpandableWidget : Widget
    {
        /// <summary>
        /// When false, RefreshAbsoluteBounds empties both rectangles instead of computing them.
        /// </summary>
        protected bool isloaded = true;
        public bool IsExpanded { get; set; }
        public abstract BaseDescriptor ExpandableDescriptor { get; }
        /// <summary>
        /// Always true here, and writes are discarded; a subclass must override this to use
        /// relative positions.
        /// </summary>
        public override bool UseDescriptorInBoundCalcul
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        protected Rectangle _expandedAbsoluteBound { get; set; }
        protected Rectangle _contractedAbsoluteBound { get; set; }
        /// <summary>
        /// The getter depends on IsExpanded, but the setter writes to the base bounds. A value
        /// written here is therefore not what the getter returns unless the matching rectangle
        /// field also holds it.
        /// </summary>
        public override Rectangle AbsoluteBounds
        {
            get
            {
                Rectangle result;
                if (this.IsExpanded)
                {
                    result = this._expandedAbsoluteBound;
                }
                else
                {
                    result = this._contractedAbsoluteBound;
                }
                return result;
            }
            set
            {
                base.AbsoluteBounds = value;
            }
        }
        internal override void RefreshAbsoluteBounds()
        {
            if (!this._isDisposed && this.isloaded)
            {
                int contractedX;
                int contractedY;
                int expandedX;
                int expandedY;
                // Example: a descriptor GraphContractX of 10, under an expandable parent with
                // GraphContractX 20, which sits inside a plain widget at RelativeLeft 5, gives a
                // contractedX of 35.
                if (this.UseDescriptorInBoundCalcul)
                {
                    contractedX = this.ExpandableDescriptor.GraphContractX;
                    contractedY = this.ExpandableDescriptor.GraphContractY;
                    expandedX = this.ExpandableDescriptor.GraphExpandX;
                    expandedY = this.ExpandableDescriptor.GraphExpandY;
                }
                else
                {
                    contractedX = this.RelativeLeft;
                    contractedY = this.RelativeTop;
                    expandedX = this.RelativeLeft;
                    expandedY = this.RelativeTop;
                }
                Widget widget = this.Parent;
                while (widget != null)
                {
                    if (widget is ExpandableWidget && widget.UseDescriptorInBoundCalcul)
                    {
                        ExpandableWidget expandableWidget = widget as ExpandableWidget;
                        contractedX += expandableWidget.ExpandableDescriptor.GraphContractX;
                        contractedY += expandableWidget.ExpandableDescriptor.GraphContractY;
                        expandedX += expandableWidget.ExpandableDescriptor.GraphExpandX;
                        expandedY += expandableWidget.ExpandableDescriptor.GraphExpandY;
                    }
                    else
                    {
                        contractedX += widget.RelativeLeft;
                        contractedY += widget.RelativeTop;
                        expandedX += widget.RelativeLeft;
                        expandedY += widget.RelativeTop;
                    }
                    widget = widget.Parent;
                }
                // Sizes come from the descriptor's Graph sizes; otherwise both modes share the
                // widget's own width and height.
                if (this.UseDescriptorInBoundCalcul)
                {
                    this._contractedAbsoluteBound = new Rectangle(contractedX, contractedY, this.ExpandableDescriptor.GraphContractWidth, this.ExpandableDescriptor.GraphContractHeight);
                    this._expandedAbsoluteBound = new Rectangle(expandedX, expandedY, this.ExpandableDescriptor.GraphExpandWidth, this.ExpandableDescriptor.GraphExpandHeight);
                    return;
                }
                this._contractedAbsoluteBound = new Rectangle(contractedX, contractedY, this._Width, this._Height);
                this._expandedAbsoluteBound = new Rectangle(expandedX, expandedY, this._Width, this._Height);
                return;
            }
            else
            {
                // A disposed or not-loaded widget reports empty bounds in both modes.
                this._contractedAbsoluteBound = Rectangle.Empty;
                this._expandedAbsoluteBound = Rectangle.Empty;
            }
        }
        public virtual void RaiseDescriptorChange()
        {
        }
        public virtual void RaiseModeChange(bool mode)
        {
            if (mode)
            {
                this.AbsoluteBounds = this._expandedAbsoluteBound;
            }
            else
            {
                this.AbsoluteBounds = this._contractedAbsoluteBound;
            }
            this.IsExpanded = mode;
            // Example: when expanded with ShowOnExpandedMode false, the widget becomes hidden even
            // though IsExpanded is now true.
            this.Visible = ((this.IsExpanded && this.ExpandableDescriptor.ShowOnExpandedMode) || (!this.IsExpanded && this.ExpandableDescriptor.ShowOnContractedMode));
            // Recurses so that nested expandable widgets switch to the same mode after this one.
            foreach (Widget current in base.Controls)
            {
                ExpandableWidget expandableWidget = current as ExpandableWidget;
                if (expandableWidget != null)
                {
                    expandableWidget.RaiseModeChange(mode);
                }
            }
        }
    }
}

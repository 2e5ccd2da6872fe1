using System.Drawing;

namespace Braroren.KeyTouch
{
    public abstract class ExpandableWidget : Widget
    {
        protected bool isloaded = true;
        public bool IsExpanded { get; set; }
        public abstract BaseDescriptor ExpandableDescriptor { get; }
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
                int x;
                int num;
                int num2;
                int num3;
                if (this.UseDescriptorInBoundCalcul)
                {
                    x = this.ExpandableDescriptor.GraphContractX;
                    num = this.ExpandableDescriptor.GraphContractY;
                    num2 = this.ExpandableDescriptor.GraphExpandX;
                    num3 = this.ExpandableDescriptor.GraphExpandY;
                }
                else
                {
                    x = this.RelativeLeft;
                    num = this.RelativeTop;
                    num2 = this.RelativeLeft;
                    num3 = this.RelativeTop;
                }
                Widget widget = this.Parent;
                while (widget != null)
                {
                    if (widget is ExpandableWidget && widget.UseDescriptorInBoundCalcul)
                    {
                        ExpandableWidget expandableWidget = widget as ExpandableWidget;
                        x += expandableWidget.ExpandableDescriptor.GraphContractX;
                        num += expandableWidget.ExpandableDescriptor.GraphContractY;
                        num2 += expandableWidget.ExpandableDescriptor.GraphExpandX;
                        num3 += expandableWidget.ExpandableDescriptor.GraphExpandY;
                    }
                    else
                    {
                        x += widget.RelativeLeft;
                        num += widget.RelativeTop;
                        num2 += widget.RelativeLeft;
                        num3 += widget.RelativeTop;
                    }
                    widget = widget.Parent;
                }
                if (this.UseDescriptorInBoundCalcul)
                {
                    this._contractedAbsoluteBound = new Rectangle(x, num, this.ExpandableDescriptor.GraphContractWidth, this.ExpandableDescriptor.GraphContractHeight);
                    this._expandedAbsoluteBound = new Rectangle(num2, num3, this.ExpandableDescriptor.GraphExpandWidth, this.ExpandableDescriptor.GraphExpandHeight);
                    return;
                }
                this._contractedAbsoluteBound = new Rectangle(x, num, this._Width, this._Height);
                this._expandedAbsoluteBound = new Rectangle(num2, num3, this._Width, this._Height);
                return;
            }
            else
            {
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
            this.Visible = ((this.IsExpanded && this.ExpandableDescriptor.ShowOnExpandedMode) || (!this.IsExpanded && this.ExpandableDescriptor.ShowOnContractedMode));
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

using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Slider of a device (catalog element "slidebar").
    /// A cursor runs on a bar from MinValue to MaxValue by steps of Increment, with a
    /// "low" button on one end and a "high" button on the other. The bar is horizontal,
    /// and vertical (high on top) on the 5 inch portrait panel.
    /// The slider follows the indicator DpName and sends its commands with the value,
    /// on release or while moving (SendSliderValueOn).
    /// </summary>
    public class SliderWidget : ExpandableWidget, IIndicatorListener, IWidgetParameter
    {
        #region Fields

        private const int ButtonMargin = 4;
        private const int BarThickness = 6;

        private readonly SliderActionDescriptor _sliderActionDescriptor;
        private readonly AlphaImage _cursor;
        private readonly AlphaImage _lowIconContracted;
        private readonly AlphaImage _lowIconExpanded;
        private readonly AlphaImage _highIconContracted;
        private readonly AlphaImage _highIconExpanded;
        private int _deviceID;
        private int _value;
        private int _valueOnPress;
        private bool _isMoving;

        #endregion

        #region Properties

        public int DeviceID
        {
            get { return _deviceID; }
            set { _deviceID = value; }
        }

        public string DescriptorId
        {
            get { return _sliderActionDescriptor.ActionId; }
        }

        public SliderActionDescriptor Descriptor
        {
            get { return _sliderActionDescriptor; }
        }

        public override BaseDescriptor ExpandableDescriptor
        {
            get { return Descriptor; }
        }

        /// <summary>
        /// Gets or sets the value shown by the slider (kept between MinValue and MaxValue, on a step).
        /// </summary>
        public int Value
        {
            get { return _value; }
            set
            {
                int newValue = ToStep(value);
                if (newValue != _value)
                {
                    _value = newValue;
                    if (Parent != null && Parent is DeviceWidget)
                    {
                        ((DeviceWidget)Parent).InvalidateBuffers(true, false, true);
                    }
                    Refresh();
                }
            }
        }

        private bool IsVertical
        {
            get { return StyleSheet.Config == ConfigurationType.FivePortrait; }
        }

        private int Step
        {
            get { return _sliderActionDescriptor.Increment > 0 ? _sliderActionDescriptor.Increment : 1; }
        }

        private bool IsShown
        {
            get { return IsExpanded ? _sliderActionDescriptor.ShowOnExpandedMode : _sliderActionDescriptor.ShowOnContractedMode; }
        }

        #endregion

        #region Constructors

        public SliderWidget(SliderActionDescriptor sliderActionDescriptor)
        {
            _sliderActionDescriptor = sliderActionDescriptor;
            Name = string.Format("SliderWidget : {0}", sliderActionDescriptor.ActionId);

            _cursor = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "barGraphCursor.png");
            if (!string.IsNullOrEmpty(sliderActionDescriptor.LowButtonIcon))
            {
                _lowIconContracted = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsContractedDirectory + sliderActionDescriptor.LowButtonIcon);
                _lowIconExpanded = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + sliderActionDescriptor.LowButtonIcon);
            }
            if (!string.IsNullOrEmpty(sliderActionDescriptor.HighButtonIcon))
            {
                _highIconContracted = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsContractedDirectory + sliderActionDescriptor.HighButtonIcon);
                _highIconExpanded = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + sliderActionDescriptor.HighButtonIcon);
            }

            _value = sliderActionDescriptor.MinValue;
        }

        #endregion

        #region Methods

        protected override void ConsumeParentChanged(object sender, EventArgs e)
        {
            base.ConsumeParentChanged(sender, e);
            ReadIndicatorValue();
        }

        /// <summary>
        /// Reads the value of the indicator DpName from the device.
        /// </summary>
        private void ReadIndicatorValue()
        {
            var deviceWidget = Parent as DeviceWidget;
            string indicatorValue;
            if (deviceWidget != null && !string.IsNullOrEmpty(_sliderActionDescriptor.DpName)
                && deviceWidget.DeviceIndicatorValues != null
                && deviceWidget.DeviceIndicatorValues.TryGetValue(_sliderActionDescriptor.DpName, out indicatorValue))
            {
                SetValueFromIndicator(indicatorValue);
            }
        }

        private void SetValueFromIndicator(string indicatorValue)
        {
            try
            {
                int received = (int)Math.Round(ConvertionHelper.StringToFloat(indicatorValue));
                Value = _sliderActionDescriptor.SendComplement ? Complement(received) : received;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
        }

        private int Complement(int value)
        {
            return _sliderActionDescriptor.MaxValue + _sliderActionDescriptor.MinValue - value;
        }

        /// <summary>
        /// Keeps a value between MinValue and MaxValue, on a step from MinValue.
        /// </summary>
        private int ToStep(int value)
        {
            int min = _sliderActionDescriptor.MinValue;
            int max = Math.Max(_sliderActionDescriptor.MaxValue, min);
            int stepped = min + (int)Math.Round((value - min) / (double)Step) * Step;
            return Math.Max(min, Math.Min(max, stepped));
        }

        /// <summary>
        /// Splits the bounds into the low button, the bar and the high button.
        /// </summary>
        private void GetLayout(out Rectangle low, out Rectangle bar, out Rectangle high)
        {
            Rectangle bounds = AbsoluteBounds;
            AlphaImage lowIcon = IsExpanded ? _lowIconExpanded : _lowIconContracted;
            AlphaImage highIcon = IsExpanded ? _highIconExpanded : _highIconContracted;
            Size lowSize = lowIcon != null ? lowIcon.Size : Size.Empty;
            Size highSize = highIcon != null ? highIcon.Size : Size.Empty;

            if (IsVertical)
            {
                high = new Rectangle(bounds.X + (bounds.Width - highSize.Width) / 2, bounds.Y, highSize.Width, highSize.Height);
                low = new Rectangle(bounds.X + (bounds.Width - lowSize.Width) / 2, bounds.Bottom - lowSize.Height, lowSize.Width, lowSize.Height);
                int top = high.Bottom + (highSize.Height > 0 ? ButtonMargin : 0);
                int bottom = low.Top - (lowSize.Height > 0 ? ButtonMargin : 0);
                bar = new Rectangle(bounds.X, top, bounds.Width, Math.Max(0, bottom - top));
            }
            else
            {
                low = new Rectangle(bounds.X, bounds.Y + (bounds.Height - lowSize.Height) / 2, lowSize.Width, lowSize.Height);
                high = new Rectangle(bounds.Right - highSize.Width, bounds.Y + (bounds.Height - highSize.Height) / 2, highSize.Width, highSize.Height);
                int left = low.Right + (lowSize.Width > 0 ? ButtonMargin : 0);
                int right = high.Left - (highSize.Width > 0 ? ButtonMargin : 0);
                bar = new Rectangle(left, bounds.Y, Math.Max(0, right - left), bounds.Height);
            }
        }

        /// <summary>
        /// Gives the position of the cursor centre on the bar for a value.
        /// </summary>
        private int ValueToPosition(Rectangle bar, int value)
        {
            int half = StyleSheet.Slider.HalfCursor;
            int range = _sliderActionDescriptor.MaxValue - _sliderActionDescriptor.MinValue;
            int length = (IsVertical ? bar.Height : bar.Width) - 2 * half;
            int offset = range > 0 && length > 0 ? (value - _sliderActionDescriptor.MinValue) * length / range : 0;
            return IsVertical ? bar.Bottom - half - offset : bar.Left + half + offset;
        }

        /// <summary>
        /// Gives the value for a point of the bar.
        /// </summary>
        private int PositionToValue(Rectangle bar, int x, int y)
        {
            int half = StyleSheet.Slider.HalfCursor;
            int range = _sliderActionDescriptor.MaxValue - _sliderActionDescriptor.MinValue;
            int length = (IsVertical ? bar.Height : bar.Width) - 2 * half;
            if (range <= 0 || length <= 0)
            {
                return _sliderActionDescriptor.MinValue;
            }
            int offset = IsVertical ? bar.Bottom - half - y : x - bar.Left - half;
            return ToStep(_sliderActionDescriptor.MinValue + (int)Math.Round(offset * (double)range / length));
        }

        /// <summary>
        /// Sends the commands of the slider with the current value.
        /// </summary>
        private void SendValue()
        {
            int sent = _sliderActionDescriptor.SendComplement ? Complement(_value) : _value;
            foreach (CommandDescriptor command in _sliderActionDescriptor.Commands)
            {
                if (!string.IsNullOrEmpty(command.DpName))
                {
                    KeyTouchApplication.Com_SendAction(new CommandDescriptor(command.DpName, command.DpType, command.Name, sent.ToString()), _deviceID, false);
                }
            }
        }

        protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
        {
            if (e.IsUsed || _isDisposed || !Visible || !Enabled || !IsShown
                || KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration || !HitTest(e.X, e.Y))
            {
                return;
            }

            Rectangle low, bar, high;
            GetLayout(out low, out bar, out high);
            _valueOnPress = _value;

            if (low.Contains(e.X, e.Y))
            {
                Value = _value - Step;
                if (_value != _valueOnPress) SendValue();
            }
            else if (high.Contains(e.X, e.Y))
            {
                Value = _value + Step;
                if (_value != _valueOnPress) SendValue();
            }
            else if (bar.Contains(e.X, e.Y))
            {
                _isMoving = true;
                KeyTouchApplication.Desktop.RegisterConsumer(this);
                Value = PositionToValue(bar, e.X, e.Y);
                if (_sliderActionDescriptor.SendSliderValueOn == SendSliderValue.OnMove && _value != _valueOnPress) SendValue();
            }
            e.IsUsed = true;
            base.OnMouseDown(sender, e);
        }

        protected override void OnMouseMove(object sender, CustomMouseEventArgs e)
        {
            if (_isMoving)
            {
                Rectangle low, bar, high;
                GetLayout(out low, out bar, out high);
                int previous = _value;
                Value = PositionToValue(bar, e.X, e.Y);
                if (_sliderActionDescriptor.SendSliderValueOn == SendSliderValue.OnMove && _value != previous) SendValue();
            }
            base.OnMouseMove(sender, e);
        }

        protected override void OnMouseUp(object sender, CustomMouseEventArgs e)
        {
            if (_isMoving)
            {
                _isMoving = false;
                KeyTouchApplication.Desktop.UnregisterConsumer();
                if (_sliderActionDescriptor.SendSliderValueOn == SendSliderValue.OnRelease && _value != _valueOnPress) SendValue();
                e.IsUsed = true;
            }
            base.OnMouseUp(sender, e);
        }

        public void StateChangedHandler(object sender, StateChangedEventArgs e)
        {
            if (e.IndicatorName == _sliderActionDescriptor.DpName && !_isMoving)
            {
                SetValueFromIndicator(e.CurrentValue);
            }
        }

        public void RefreshParameterValue()
        {
            ReadIndicatorValue();
            Refresh();
        }

        public override void Draw(Graphics gx)
        {
            if (!CanDraw || !IsShown)
            {
                return;
            }

            Rectangle low, bar, high;
            GetLayout(out low, out bar, out high);

            AlphaImage lowIcon = IsExpanded ? _lowIconExpanded : _lowIconContracted;
            AlphaImage highIcon = IsExpanded ? _highIconExpanded : _highIconContracted;
            if (lowIcon != null) lowIcon.Draw(gx, low);
            if (highIcon != null) highIcon.Draw(gx, high);

            int position = ValueToPosition(bar, _value);
            Rectangle track;
            Rectangle filled;
            if (IsVertical)
            {
                track = new Rectangle(bar.X + (bar.Width - BarThickness) / 2, bar.Y, BarThickness, bar.Height);
                filled = new Rectangle(track.X, position, BarThickness, Math.Max(0, track.Bottom - position));
            }
            else
            {
                track = new Rectangle(bar.X, bar.Y + (bar.Height - BarThickness) / 2, bar.Width, BarThickness);
                filled = new Rectangle(track.X, track.Y, Math.Max(0, position - track.X), BarThickness);
            }

            using (Brush brush = new SolidBrush(Color.FromArgb(75, 75, 75)))
            {
                gx.FillRectangle(brush, track);
            }
            using (Brush brush = new SolidBrush(Color.FromArgb(227, 227, 227)))
            {
                gx.FillRectangle(brush, filled);
            }
            using (Pen pen = new Pen(Color.FromArgb(141, 141, 141)))
            {
                gx.DrawRectangle(pen, track);
            }

            Size cursorSize = _cursor.Size;
            Rectangle cursorBounds = IsVertical
                ? new Rectangle(bar.X + (bar.Width - cursorSize.Width) / 2, position - cursorSize.Height / 2, cursorSize.Width, cursorSize.Height)
                : new Rectangle(position - cursorSize.Width / 2, bar.Y + (bar.Height - cursorSize.Height) / 2, cursorSize.Width, cursorSize.Height);
            _cursor.Draw(gx, cursorBounds);
        }

        public override void Dispose()
        {
            if (_isMoving && KeyTouchApplication.Desktop != null && KeyTouchApplication.Desktop.Consumer == this)
            {
                KeyTouchApplication.Desktop.UnregisterConsumer();
            }
            _isMoving = false;
            base.Dispose();
        }

        #endregion
    }
}

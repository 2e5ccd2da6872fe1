/*
 * A DeviceButtonWidget that also takes a limit, a direction flag and a starting value in its
 * constructor; only the current value is exposed, through Value.
 */
namespace Braroren.KeyTouch
{
    public class IncreaseButtonWidget : DeviceButtonWidget
    {
        private bool _increase = true;
        private int _limitValue;
        private int _currentValue;
        public int Value
        {
            get {
                return this._currentValue;
            }
        }
        public IncreaseButtonWidget(int limitValue, bool increase, int value, ButtonActionDescriptor buttonActionDescriptor) : base(buttonActionDescriptor)
        {
            this._limitValue = limitValue;
            this._increase = increase;
            this._currentValue = value;
        }
    }
}

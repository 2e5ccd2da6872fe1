using System;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// When a slider sends its value (catalog "slidebar@sendSliderValueOn").
    /// </summary>
    public enum SendSliderValue
    {
        /// <summary>
        /// The value is sent once, when the cursor or a button is released.
        /// </summary>
        OnRelease = 0,

        /// <summary>
        /// The value is sent at each step, while the cursor moves.
        /// </summary>
        OnMove = 1
    }

    /// <summary>
    /// Describes a slider action (catalog element "slidebar").
    /// </summary>
    [Serializable]
    public class SliderActionDescriptor : ActionDescriptor
    {
        /// <summary>
        /// Icon of the button that lowers the value.
        /// </summary>
        public string LowButtonIcon { get; set; }

        /// <summary>
        /// Icon of the button that raises the value.
        /// </summary>
        public string HighButtonIcon { get; set; }

        /// <summary>
        /// Name of the indicator that gives the current value.
        /// </summary>
        public string DpName { get; set; }

        /// <summary>
        /// Lowest value.
        /// </summary>
        public int MinValue { get; set; }

        /// <summary>
        /// Highest value.
        /// </summary>
        public int MaxValue { get; set; }

        /// <summary>
        /// Step of the value.
        /// </summary>
        public int Increment { get; set; }

        /// <summary>
        /// When the value is sent.
        /// </summary>
        public SendSliderValue SendSliderValueOn { get; set; }

        /// <summary>
        /// Sends MaxValue - value instead of the value.
        /// </summary>
        public bool SendComplement { get; set; }

        public SliderActionDescriptor()
        {
        }
    }
}

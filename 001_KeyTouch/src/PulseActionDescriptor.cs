/*
 * Serializable button action descriptor that adds a float Period: the int constructor stores its
 * argument, while the parameterless one leaves Period at 0 until it is set.
 */
using System;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Describes a pulse action.
    /// </summary>
    [Serializable]
    public class PulseActionDescriptor : ButtonActionDescriptor
    {
        float _period;

        public PulseActionDescriptor()
        {
        }

        public PulseActionDescriptor(int period)
        {
            _period = period;
        }

        public float Period
        {
            get { return _period; }
            set
            {
                if (value != _period)
                {
                    _period = value;
                }
            }
        }
    }
}

using System;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Desribes a boolean field element.
    /// </summary>
    [Serializable]
    public class FieldParameterDescriptor : ParameterDescriptor
    {
        /// <summary>
        /// Adds no members; all state is held in ParameterDescriptor.
        /// </summary>
        public FieldParameterDescriptor()
        {
        }
    }
}

using System;
using System.Collections.Generic;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// List parameter descriptor class.
    /// </summary>
    [Serializable]
    public class ListParameterDescriptor : ParameterDescriptor
    {
        #region Fields

        /// <summary>
        /// Génération des pas.
        /// </summary>
        private List<string> _values;

        #endregion Fields

        #region Properties/Indexers/Events

        /// <summary>
        /// Gets/Sets the descriptor values.
        /// </summary>
        public List<string> Values
        {
            get
            {
                return _values;
            }

            set
            {
                // The list itself is stored, not a copy, so later changes made through the
                // caller's reference show here. A null value is accepted.
                if (value != _values)
                {
                    _values = value;
                }
            }
        }

        #endregion Properties/Indexers/Events

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ListParameterDescriptor()
        {
            // Values is non-null until a setter assigns null.
            _values = new List<string>();
        }

        #endregion Constructors
    }
}

/*
 * Describes an indicator that shows a numeric value, adding a unit text, a number of decimals and
 * a flag for whether that decimal count applies. The class is marked serializable, so these fields
 * are part of its serialized state.
 */
using System;
using Braroren.KeyTouch;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Summary description for ValueIndicatorDescriptor
    /// </summary>
    [Serializable]
    public class ValueIndicatorDescriptor : IndicatorDescriptor
    {
        #region Members
        private string _unit;
        private int _nbdec;
        private bool _nbDecUse;
        #endregion

        #region Properties
        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                // Assigns only when the value differs; the setter has no other effect.
                if (value != _unit)
                {
                    _unit = value;
                }
            }
        }

        public int Nbdec
        {
            get
            {
                return _nbdec;
            }
            set
            {
                // Like Unit, assigns only on a change; no range is enforced, so a negative count
                // is stored as given.
                if (value != _nbdec)
                {
                    _nbdec = value;
                }
            }
        }

        public bool NbDecUse
        {
            get
            {
                return _nbDecUse;
            }
            set
            {
                // Assigns only when the flag actually changes.
                if (value != _nbDecUse)
                {
                    _nbDecUse = value;
                }
            }
        }
        #endregion
    }
}

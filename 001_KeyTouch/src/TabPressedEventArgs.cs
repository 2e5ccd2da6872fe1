/*
 * Carries the index and titles of a pressed tab to handlers, plus a flag that handlers can set to
 * mark the press as handled.
 */
using System;

namespace Braroren.KeyTouch
{
    public class TabPressedEventArgs : CustomEventArgs
    {
        #region Members
        private string _title;
        private int _index;
        private string _shortTitle;
        #endregion

        #region Properties

        public string Title
        {
            get
            {
                return _title;
            }
        }

        /// <summary>
        /// Unlike the titles, the index can be changed after construction.
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public string ShortTitle
        {
            get
            {
                return _shortTitle;
            }
        }

        // #1.0.29.0
        public bool IsConsumed
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        public TabPressedEventArgs(int index, string title, string shortTitle)
        {
            // #1.0.13.3 : Refresh items size
            KeyTouchApplication.Desktop.DesktopInvalidate();
            _title = title;
            _index = index;
            _shortTitle = shortTitle;
        }

        #endregion
    }
}

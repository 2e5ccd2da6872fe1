/*
 * Carries an indicator's name and its current value, both as strings, to handlers of a
 * state-change event. The constructor fills both, and either can be reassigned later through its
 * property.
 */
using System;

namespace Braroren.KeyTouch
{
   public class StateChangedEventArgs : EventArgs
   {
      private string _indicatorName;
      public string IndicatorName
      {
         get { return _indicatorName; }
         set { _indicatorName = value; }
      }

      private string _currentValue;
      public string CurrentValue
      {
         get { return _currentValue; }
         set { _currentValue = value; }
      }

      public StateChangedEventArgs(string indicatorName, string currentValue)
      {
         this._indicatorName = indicatorName;
         _currentValue = currentValue;
      }
   }
}

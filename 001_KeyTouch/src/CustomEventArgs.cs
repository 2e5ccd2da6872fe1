/*
 * Event-argument types raised by the KeyTouch widgets and popups. Every one derives from
 * CustomEventArgs, so any handler can set IsUsed on whatever it receives. Each subclass only
 * carries the values given to its constructor or property setters, such as a popup result, an
 * image path with a scaling choice, a slider value, an expanded state or a mouse position.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Braroren.KeyTouch
{
   public class CustomEventArgs : EventArgs
   {
      /// <summary>
      /// Settable by both the raiser and any handler, and starts as false; this class gives it no
      /// meaning of its own.
      /// </summary>
      public bool IsUsed { get; set; }
      public CustomEventArgs () {}
   }

   public class PopupClosedEventArgs : CustomEventArgs
   {
      public PopupResult Result { get; set; }

      public PopupClosedEventArgs (PopupResult popupResult)
      {
         Result = popupResult;
      }
   }

   public class WakeUpEventArgs : CustomEventArgs 
   {
      public int Id { get; set; }
 
      public WakeUpEventArgs (){}
   }

   public class ImageSelectedEventArgs : CustomEventArgs
   {
      public bool ScaleImage { get; set; }
      public string SelectedImage { get; set; }

      public ImageSelectedEventArgs (bool scaleImage, string selectedImage)
      {
         ScaleImage = scaleImage;
         SelectedImage = selectedImage; 
      }
   }

   public class DeviceListButtonEventArgs : CustomEventArgs 
   {
      public string Value { get; set; }
      public string Text { get; set; }

      public DeviceListButtonEventArgs (){}
   }

   public class SliderEventArgs : CustomEventArgs
   {
      public int SliderValue { get; set; }
      public SliderEventArgs(int value)
      {
         SliderValue = value;
      }
   }

   public class ExpandableEventArgs : CustomEventArgs
   {
      public bool IsExpanded { get; set; }
      public ExpandableEventArgs(bool isExpanded)
      {
         IsExpanded = isExpanded;
      }
   }

   public class CustomMouseEventArgs : CustomEventArgs
   {
      #region Constructors

	   /// <summary>
	   /// Builds a left-button, single-click MouseEventArgs with zero wheel delta and passes it to
	   /// the other constructor, so Button is always Left here. For example, (12, 40) gives X = 12
	   /// and Y = 40.
	   /// </summary>
	   public CustomMouseEventArgs(int x, int y) : this(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0))
      {
      }

	   /// <summary>
	   /// Copies the button and the coordinates from the Windows Forms arguments into the
	   /// private-set properties.
	   /// </summary>
	   public CustomMouseEventArgs(MouseEventArgs e)
      {
            Button = e.Button;
            X = e.X;
            Y = e.Y;
      }
      #endregion


      #region Public Properties

      public MouseButtons Button { get; private set; }
      public int Clicks { get; private set; }
      public int Delta { get; private set; }
      public Point Location { get; private set; }
      public int X { get; private set; }
      public int Y { get; private set; }

      #endregion
   }
}

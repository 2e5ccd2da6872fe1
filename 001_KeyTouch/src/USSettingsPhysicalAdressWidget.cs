/*
 * Settings page that shows whether the KNX transcoder's addressing mode is on and what physical
 * address it reports, and lets the user switch the mode. The enable and disable buttons push the
 * new mode to the transcoder singleton. The transcoder's mode-changed, connected and disconnected
 * events all run one handler that re-reads the mode and rebuilds the labels. Pressing OK sets a
 * flag and returns the parent container to view 0. The next time this widget is hidden, that flag
 * asks the desktop to rebuild its configuration binary and is then cleared.
 */
using System;
using System.Drawing;
using KnxLinking;

namespace Braroren.KeyTouch
{
   public class USSettingsPhysicalAdressWidget : Widget
   {
      ButtonWidget _enableBtn = null;
      ButtonWidget _disableBtn = null;
      ButtonWidget _okButton = null;
      LabelWidget _statusLabel = null;
      LabelWidget _physicalAddressLabel = null;
      /// <summary>
      /// Cached addressing mode, read from the transcoder or set by a button press; SetLabels turns
      /// it into the status text.
      /// </summary>
      bool _modeconfigactivated = false;
      /// <summary>
      /// Set only by OK and consumed by the Visible setter on the next hide, so each OK press
      /// causes at most one rebuild request.
      /// </summary>
      bool _applyChanges = false;

      public override bool Visible
      {
         get
         {
            return base.Visible;
         }
         // The mode is re-read from the transcoder and the address label is rebuilt on every show
         // and every hide, before the show or hide branch runs.
         set
         {
            base.Visible = value;
            _modeconfigactivated = KnxLinking.TranscoderKNX.theUniqueInstance.GetAddressingMode();

            // A fixed 60-pixel height with wrapping lets a long translated caption plus the
            // address spread over several lines inside the page width.
            _physicalAddressLabel.Height = 60;
            _physicalAddressLabel.Width = Width - 5;
            _physicalAddressLabel.LabelLayout = LabelLayout.Wrap;

            _physicalAddressLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.PhysicalAdress.PhysicalAddress") + " : " + KnxLinking.TranscoderKNX.theUniqueInstance.GetPhysicalAddress();

            if (value)
            {
               InitializeParameters();
            }
            else if (_applyChanges)
            {
               // Runs only when the widget is hidden after OK. The flag is reset right away, so
               // hiding the widget again without OK does not ask for another rebuild.
               KeyTouchApplication.Desktop.ConfigChangedRebuildBinary = true;
               _applyChanges = false;
            }
         }
      }

      public USSettingsPhysicalAdressWidget()
      {
         AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
         InitializeWidgets();

         // One handler serves all three events. SetLabels shows "Unknown" while the bus is
         // unavailable, so connect and disconnect events must refresh the labels as well as mode
         // changes do.
         KnxLinking.TranscoderKNX.theUniqueInstance.UART_ADDRESS_MODE_CHANGED += new EventHandler(theUniqueInstance_UART_ADDRESS_MODE_CHANGED);
         KnxLinking.TranscoderKNX.theUniqueInstance.UART_DISCONNECTED_EVT += new EventHandler(theUniqueInstance_UART_ADDRESS_MODE_CHANGED);
         KnxLinking.TranscoderKNX.theUniqueInstance.UART_CONNECTED_EVT += new EventHandler(theUniqueInstance_UART_ADDRESS_MODE_CHANGED);

      }

      /// <summary>
      /// Any exception from the transcoder or the label update is swallowed, so the labels keep
      /// their previous text.
      /// </summary>
      void theUniqueInstance_UART_ADDRESS_MODE_CHANGED(object sender, EventArgs e)
      {
         try
         {
            _modeconfigactivated = KnxLinking.TranscoderKNX.theUniqueInstance.GetAddressingMode();
            SetLabels(_modeconfigactivated);
         }
         catch (Exception Except)
         {

         }
      }

      /// <summary>
      /// The new delegates compare equal to the ones added in the constructor, because they have
      /// the same target and method, so these lines remove them. Without this, the transcoder
      /// singleton would keep this widget alive and keep calling it.
      /// </summary>
      public override void Dispose()
      {
         KnxLinking.TranscoderKNX.theUniqueInstance.UART_ADDRESS_MODE_CHANGED -= new EventHandler(theUniqueInstance_UART_ADDRESS_MODE_CHANGED);
         KnxLinking.TranscoderKNX.theUniqueInstance.UART_DISCONNECTED_EVT -= new EventHandler(theUniqueInstance_UART_ADDRESS_MODE_CHANGED);
         KnxLinking.TranscoderKNX.theUniqueInstance.UART_CONNECTED_EVT -= new EventHandler(theUniqueInstance_UART_ADDRESS_MODE_CHANGED);
    
         base.Dispose();
      }

      /// <summary>
      /// Creates the four labels and buttons plus OK, then positions them for the three supported
      /// resolution and orientation pairs. Any other pair leaves the status label and the mode
      /// buttons unpositioned here.
      /// </summary>
      public override void InitializeWidgets()
      {
         _statusLabel = new LabelWidget();
         _statusLabel.Font = new System.Drawing.Font("Arial", 13, FontStyle.Bold);

         _enableBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
         _enableBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(EnableBtn_MouseDown);

         _disableBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
         _disableBtn.MouseDown += new EventHandler<CustomMouseEventArgs>(DisableBtn_MouseDown);

         _physicalAddressLabel = new LabelWidget();
         _physicalAddressLabel.Font = new System.Drawing.Font("Arial", 13, FontStyle.Bold);

         Controls.Add(_statusLabel);
         Controls.Add(_enableBtn);
         Controls.Add(_disableBtn);
         Controls.Add(_physicalAddressLabel);

         _okButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"), 300, 280, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_OK.png"));
         Controls.Add(_okButton);
         // Anchors OK 10 pixels in from the bottom-right corner. Width and Height already come
         // from the constructor's AbsoluteBounds, which is set before this method runs. For a
         // 400×300 page and a 50×50 button, OK lands at (340, 240).
         _okButton.RelativeLocation = new Point(Width - _okButton.Width - 10, Height - _okButton.Height - 10);
         _okButton.MouseDown += new EventHandler<CustomMouseEventArgs>(OkButton_MouseDown);

         if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
         {
            _statusLabel.RelativeLocation = new Point(15, 35);
            _physicalAddressLabel.RelativeLocation = new Point(15, 70);

            // Buttons are placed from the right edge: on a 400-wide page, disable sits at x = 350
            // and enable at x = 290, so enable is to its left.
            _disableBtn.RelativeLocation = new Point(Width - 50, 30);
            _enableBtn.RelativeLocation = new Point(Width - 110, 30);

            _physicalAddressLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.PhysicalAdress.PhysicalAddress") + " : " + KnxLinking.TranscoderKNX.theUniqueInstance.GetPhysicalAddress();

         }
         else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
         {
            _statusLabel.RelativeLocation = new Point(15, 70);
            _physicalAddressLabel.RelativeLocation = new Point(15, 145);

            // In portrait the buttons sit side by side below the status label, with enable at x =
            // 15 and disable at x = 65.
            _disableBtn.RelativeLocation = new Point(65, 100);
            _enableBtn.RelativeLocation = new Point(15, 100);

            // The portrait variant puts the address on its own line. The Visible setter and
            // SetLabels later replace this text with the single-line form.
            _physicalAddressLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.PhysicalAdress.PhysicalAddress") + " : " + "\n" + KnxLinking.TranscoderKNX.theUniqueInstance.GetPhysicalAddress();
         }
         else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
         {
            _statusLabel.RelativeLocation = new Point(15, 35);
            _physicalAddressLabel.RelativeLocation = new Point(15, 70);

            _disableBtn.RelativeLocation = new Point(Width - 50, 30);
            _enableBtn.RelativeLocation = new Point(Width - 110, 30);

            _physicalAddressLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.PhysicalAdress.PhysicalAddress") + " : " + KnxLinking.TranscoderKNX.theUniqueInstance.GetPhysicalAddress();
         }

      }

      /// <summary>
      /// Only records the request; the Visible setter acts on it when the widget is hidden. The
      /// cast throws if the parent is not a ViewContainerWidget.
      /// </summary>
      void OkButton_MouseDown(object sender, CustomMouseEventArgs e)
      {
         _applyChanges = true;
         var container = (ViewContainerWidget)Parent;
         container.SelectedWidgetIndex = 0;
      }

      /// <summary>
      /// The cached flag changes even if the transcoder call throws. No label is refreshed here;
      /// the text updates through the event handler or on the next show.
      /// </summary>
      void DisableBtn_MouseDown(object sender, CustomMouseEventArgs e)
      {
         _modeconfigactivated = false;
         try
         {
            KnxLinking.TranscoderKNX.theUniqueInstance.SetAddressingMode(_modeconfigactivated);
         }
         catch (Exception Except)
         {

         }
      }

      /// <summary>
      /// Mirrors the disable handler with the mode set to true.
      /// </summary>
      void EnableBtn_MouseDown(object sender, CustomMouseEventArgs e)
      {
         _modeconfigactivated = true;

         try
         {
            KnxLinking.TranscoderKNX.theUniqueInstance.SetAddressingMode(_modeconfigactivated);
         }
         catch (Exception Except)
         {

         }
      }

      void InitializeParameters()
      {
         SetLabels(_modeconfigactivated);
      }

      /// <summary>
      /// An unavailable bus takes priority over the flag. With UARTBusAvailable false and
      /// activacted true, the status still reads "Unknown". With the bus up, the flag picks
      /// "Activated" or "Unactivated". Refresh then redraws the page.
      /// </summary>
      void SetLabels(bool activacted)
      {
         string state;
         if (KnxLinking.TranscoderKNX.theUniqueInstance.UARTBusAvailable == false)
         {
            state = KeyTouchApplication.Translation.GetText("UserSettings.Unknown");
         }
         else if (activacted)
         {
            state = KeyTouchApplication.Translation.GetText("UserSettings.Activated");

         }
         else
         {
            state = KeyTouchApplication.Translation.GetText("UserSettings.Unactivated");
         }

         _statusLabel.Text = string.Format("{0} : {1}", KeyTouchApplication.Translation.GetText("UserSettings.PhysicalAdress.AddressingType"), state);

         _physicalAddressLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.PhysicalAdress.PhysicalAddress") + " : " + KnxLinking.TranscoderKNX.theUniqueInstance.GetPhysicalAddress();

         _physicalAddressLabel.Height = 60;
         _physicalAddressLabel.Width = Width - 5;
         _physicalAddressLabel.LabelLayout = LabelLayout.Wrap;

         Refresh();

      }

      /// <summary>
      /// Draws no background of its own, and draws only the children whose bounds meet the clip. If
      /// only the top half of the page is invalid, a bottom-anchored OK button is skipped.
      /// </summary>
      public override void Draw(Graphics gx)
      {
         if (CanDraw)
         {
            Rectangle clip = Rectangle.Round(gx.ClipBounds);

            for (int i = 0; i < Controls.Count; i++)
            {
               Widget widget = Controls[i];
               Rectangle intersection = Rectangle.Intersect(clip, widget.AbsoluteBounds);
               if (!intersection.IsEmpty)
               {
                  widget.DrawInternal(gx);
               }
            }
         }
      }
   }
}

/*
 * System-information settings page. It lists version strings for the application, catalog, user
 * settings and translation files, platform details taken from the user settings, and the KNX
 * interface and transcoding versions. The list is rebuilt from scratch in the constructor and
 * again each time the page is shown, so the values are read fresh. While the page is visible in
 * one of the three supported layouts, it is subscribed to the footer's tab events. A yes/no
 * password popup leads to the on-screen keyboard; an admin password switches the parent container
 * to view 5, and any other password shows an error popup.
 */
using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
   public class USSettingsSystemWidget : Widget
   {
      private LabelListWidget _list               = null;
      private LabelWidget     _memory             = null;
      private YesNoPopup      _pwdPopup           = null;
      private AlertPopup      _pwdErrorPopup      = null;
      /// <summary>
      /// The two bounds passed to the shared keyboard's Show when the password is requested.
      /// </summary>
      private const int       MIN_CHAR            = 0;
      private const int       MAX_CHAR            = 11;

      public override bool Visible
      {
         get
         {
            return base.Visible;
         }
         set
         {
            // Showing the page rebuilds every row before the subscription step, so the values
            // reflect the current settings.
            base.Visible = value;
            if (value)
            {
               InitializeWidgets();
            }

            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
               // The footer subscription exists only while the page is visible. It is added on
               // show and removed on hide with an equal delegate, and only for the three listed
               // layouts.
               if (value)
               {
                  KeyTouchApplication.Desktop.Footer.TabPressed += new EventHandler<TabPressedEventArgs>(PageChangedHandler);
               }
               else
               {
                  KeyTouchApplication.Desktop.Footer.TabPressed -= new EventHandler<TabPressedEventArgs>(PageChangedHandler);
               }
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
               if (value)
               {
                  KeyTouchApplication.Desktop.Footer.TabPressed += new EventHandler<TabPressedEventArgs>(PageChangedHandler);
               }
               else
               {
                  KeyTouchApplication.Desktop.Footer.TabPressed -= new EventHandler<TabPressedEventArgs>(PageChangedHandler);
               }
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
               if (value)
               {
                  KeyTouchApplication.Desktop.Footer.TabPressed += new EventHandler<TabPressedEventArgs>(PageChangedHandler);
               }
               else
               {
                  KeyTouchApplication.Desktop.Footer.TabPressed -= new EventHandler<TabPressedEventArgs>(PageChangedHandler);
               }
               
            }
         }
      }

      public USSettingsSystemWidget()
      {
         AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
         // The popup and its Closed handler are created once here. Controls.Clear in
         // InitializeWidgets leaves them untouched, because they are never added to Controls.
         _pwdPopup = new YesNoPopup("Settings.Security.MenuIsSecure", "Settings.Security.EnterPassword");
         _pwdPopup.Closed += new EventHandler<PopupClosedEventArgs>(PasswordPopup_Closed);
         _pwdErrorPopup = new AlertPopup();
         InitializeWidgets();
         // This static is also set on every Draw and is never cleared in this class.
         _inUSSettingsSystem = true;

      }

      /// <summary>
      /// Subscribed while the page is visible, but it does nothing when a tab is pressed.
      /// </summary>
      public void PageChangedHandler(object sender, TabPressedEventArgs e)
      {
         
      }
     
      public override void InitializeWidgets()
      {
         // Clearing first is what makes repeated calls safe. Each call replaces _list and _memory
         // instead of stacking more rows.
         Controls.Clear();

         _list = new LabelListWidget();
         _list.Spacing = 10;
         _list.ItemsDisplayed = 5;
         _list.Width = Width;
         Controls.Add(_list);

         _memory = new LabelWidget();
         _memory.Font = new Font("Arial", 13, FontStyle.Bold);
         _memory.Width = this.Width;
         Controls.Add(_memory);

         // Any press on the list redraws both this page and the list, so scrolled or changed rows
         // appear at once.
         _list.MouseDown += (object sender, CustomMouseEventArgs e) =>
         {
            Refresh();
            _list.Refresh();
         };

         // Style for value rows: a regular 10-point font in both contracted and expanded states.
         // Heading rows use bold Arial 13 instead.
         LabelDescriptor labeDes = LabelDescriptor.Default;
         labeDes.ContractedFontIsBold = false;
         labeDes.ExpandedFontIsBold = false;
         labeDes.ContractedFontSize = 10;
         labeDes.ExpandedFontSize = 10;

         _list.Add(new LabelWidget() { LabelLayout = LabelLayout.Clip, Width = _list.Width, TranslationKey = "System.ApplicationInformation", Font = new Font("Arial", 13, FontStyle.Bold) });
         // Each value row is a translated caption, then ": ", then the version. For example, a
         // caption "Application" and version 2.1 give "Application: 2.1".
         _list.Add(new LabelWidget(labeDes) { Text = KeyTouchApplication.Translation.GetText("System.Application") + ": " + KeyTouchApplication.ApplicationVersion });
         _list.Add(new LabelWidget(labeDes) { Text = KeyTouchApplication.Translation.GetText("System.Catalog") + ": " + KeyTouchApplication.DeviceCatalog.DeviceCatalogFileVersion});
         _list.Add(new LabelWidget(labeDes) { Text = KeyTouchApplication.Translation.GetText("System.UserSettings") + ": " + KeyTouchApplication.UserSettings.UserSettingsFileVersion });
         _list.Add(new LabelWidget(labeDes) { Text = KeyTouchApplication.Translation.GetText("System.Translation") + ": " + KeyTouchApplication.Translation.TranslationFileVersion });

         //load system info from settings file
         _list.Add(new LabelWidget() { TranslationKey = "System.PlatformInformation", Font = new Font("Arial", 13, FontStyle.Bold) });
         _list.Add(new LabelWidget(labeDes) { Text = KeyTouchApplication.Translation.GetText("System.PlatformInfoBootloader") + ": " + KeyTouchApplication.UserSettings.BSP_PlatformInfoBootloader });
         _list.Add(new LabelWidget(labeDes) { Text = KeyTouchApplication.Translation.GetText("System.PlatformInfoOS") + ": " + KeyTouchApplication.UserSettings.BSP_PlatformInfoOS });
         _list.Add(new LabelWidget(labeDes) { Text = KeyTouchApplication.Translation.GetText("System.PlatformSensorFirmware") + ": " + KeyTouchApplication.UserSettings.BSP_PlatformSensorFirmware });
         _list.Add(new LabelWidget(labeDes) { Text = KeyTouchApplication.Translation.GetText("System.SerialNumber") + ": " + KeyTouchApplication.UserSettings.BSP_SerialNumber });

         _list.Add(new LabelWidget() { TranslationKey = "System.InterfKNX.Info", Font = new Font("Arial", 13, FontStyle.Bold) });
         _list.Add(new LabelWidget(labeDes) { Text = KeyTouchApplication.Translation.GetText("System.InterfKNX.Version") + ": " + KeyTouchApplication.InterfKNXVersion });
         _list.Add(new LabelWidget(labeDes) { Text = KeyTouchApplication.Translation.GetText("System.Transcodage.Version") + ": " + KeyTouchApplication.TranscodageVersion });
         // Three blank rows bring the list to 15 entries, three times the 5 it displays.
         _list.Add(new LabelWidget(labeDes) { Text = ""});
         _list.Add(new LabelWidget(labeDes) { Text = "" });
         _list.Add(new LabelWidget(labeDes) { Text = "" });

         if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
         {
            // Landscape layouts put the list's arrows on the right. Portrait uses top and bottom
            // arrows and a smaller offset from the page's top-left corner.
            _list.ArrowPosition = ArrowPosition.Right;
            _list.RelativeLocation = new System.Drawing.Point(20, 20);
        
         }
         else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
         {
            _list.ArrowPosition = ArrowPosition.TopBottom;
            _list.RelativeLocation = new System.Drawing.Point(20, 10);
           
         }
         else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
         {
            _list.ArrowPosition = ArrowPosition.Right;
            _list.RelativeLocation = new System.Drawing.Point(200, 100);
            
         }
      }

      #region Evenement
      /// <summary>
      /// Only a Yes answer continues. The keyboard's Closed handler is attached just before it is
      /// shown, so it fires for this password entry.
      /// </summary>
      protected void PasswordPopup_Closed(object sender, PopupClosedEventArgs e)
      {
         if (e.Result == PopupResult.Yes)
         {
            KeyTouchApplication.Desktop.Keyboard.Closed += new EventHandler<PopupClosedEventArgs>(Keyboard_Closed);
            KeyTouchApplication.Desktop.Keyboard.Show(MIN_CHAR, MAX_CHAR);
         }
      }

      protected void Keyboard_Closed(object sender, PopupClosedEventArgs e)
      {
         // Detaching first keeps the shared keyboard from calling this page again when another
         // screen uses it later.
         KeyTouchApplication.Desktop.Keyboard.Closed -= new EventHandler<PopupClosedEventArgs>(Keyboard_Closed);

         if (e.Result == PopupResult.Ok)
         {
            // The typed text is checked only after an Ok close. Any other result just closes the
            // flow with no message.
            if (SecurityService.IsAdmin(KeyTouchApplication.Desktop.Keyboard.Text))
            {
               ViewContainerWidget container = (ViewContainerWidget)Parent;
               // The cast throws if the parent is not a ViewContainerWidget.
               container.SelectedWidgetIndex = 5;
            }
            else
            {
               string message = string.Format(KeyTouchApplication.Translation.GetText("Settings.Security.IncorrectPassword"));
               _pwdErrorPopup.Show(message);
            }
         }
      }
      #endregion

      /// <summary>
      /// Draws only the list, so _memory is added to Controls but never painted by this method.
      /// </summary>
      public override void Draw(Graphics gx)
      {
         _inUSSettingsSystem = true;
         if (CanDraw)
         {
            _list.DrawInternal(gx);
         }
      }

      public static bool _inUSSettingsSystem = false;
      public static int  _indexItem          = 0;
   }
}

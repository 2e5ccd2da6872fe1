/*
 * A settings page that switches a USB host flag on or off, closes or minimizes the application,
 * and copies a log folder to USB storage. The constructor calls InitializeWidgets, which builds
 * one label and five buttons, hooks up their MouseDown handlers and places them by orientation and
 * resolution; Draw then paints each child. The flag lives in _usbHost and is copied to
 * KeyTouchApplication.UserSettings.BSP_USBHost by both USB buttons. Showing the widget re-reads
 * the setting so the label follows changes made elsewhere. PageChangedHandler, when subscribed to
 * a tab event, sends the parent view container to page 5 for certain tab indices.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;

namespace Braroren.KeyTouch
{
	public class USSettingsBrarorenSysWidget : Widget
	{
		#region private variables

		private ButtonWidget _usbHostButton;
		private ButtonWidget _usbDeviceButton;

		private LabelWidget _usbLabel;

        private ButtonWidget _closeAppButton;
        private ButtonWidget _minimizeAppButton;

        private ButtonWidget _copyTraceButton;

		/// <summary>
		/// Local copy of BSP_USBHost, written by the two USB handlers and re-read by
		/// InitializeParameters; the label text is always derived from it.
		/// </summary>
		private bool _usbHost;

		#endregion

		#region properties
		/// <summary>
		/// Visible of the Widget
		/// </summary>
		public override bool Visible
		{
			get{return base.Visible;}
			set
			{
				// The base value is set first; only showing (true) reloads the settings, hiding
				// changes nothing else. InitializeParameters uses _usbLabel, which exists because
				// the constructor has already run InitializeWidgets.
				base.Visible = value;
				if(value)
				{
					InitializeParameters();
				}
			}
		}
		#endregion

		#region constructors

		/// <summary>
		/// Create a new instance of User accessories settings Widget
		/// </summary>
		public USSettingsBrarorenSysWidget() : base()
		{
			// Bounds are assigned before InitializeWidgets runs, and that method reads Width for
			// the Eight layout.
			AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
			InitializeWidgets();
		}
		#endregion

		#region publics functions

        /// <summary>
        /// Parent must be a ViewContainerWidget, or the cast throws. In portrait, tab index 3
        /// selects child 5; in landscape, index 0 does so at Seven or Eight resolution. Any other
        /// index or resolution leaves the selection unchanged.
        /// </summary>
        public void PageChangedHandler(object sender, TabPressedEventArgs e)
        {
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                if (e.Index == 3)
                {
                    ((ViewContainerWidget)Parent).SelectedWidgetIndex = 5;
                }
            }
            else
            {
                if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
                {
                    if (e.Index == 0)
                    {
                        ((ViewContainerWidget)Parent).SelectedWidgetIndex = 5;
                    }
                }
                else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                {
                    if (e.Index == 0)
                    {
                        ((ViewContainerWidget)Parent).SelectedWidgetIndex = 5;
                    }
                }
            }
        }

		/// <summary>
		/// Initialize the childens Widgets 
		/// </summary>
		public override void InitializeWidgets()
		{
			// UsbButton
			_usbHost = KeyTouchApplication.UserSettings.BSP_USBHost;
			
			// The text is the translated state key, then " : ", then the translated activated or
			// unactivated word, chosen by _usbHost.
			_usbLabel = new LabelWidget
			{
				Font = StyleSheet.Fonts.Arial13B,
				Text = _usbHost ? KeyTouchApplication.Translation.GetText("UserSettings.Usb.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Usb.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated")
			};
			Controls.Add(_usbLabel);
			
			// The two square buttons share a skin and differ only in their overlay icon, select
			// for host and unselect for device, set once here.
			_usbHostButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),0,0,ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_select.png"));
			Controls.Add(_usbHostButton);
			
			_usbHostButton.MouseDown += UsbHostButton_MouseDown;
			
			_usbDeviceButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),0,0,ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_unselect.png"));
			Controls.Add(_usbDeviceButton);
			
			_usbDeviceButton.MouseDown += UsbDeviceButton_MouseDown;
			
			_closeAppButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory+"bt_long.png"),0,0)
			{
				Text = "Close Application"
			};
			Controls.Add(_closeAppButton);
			
			_closeAppButton.MouseDown += CloseAppButton_MouseDown;

            _copyTraceButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "bt_long.png"), 0, 0)
            {
                Text = "Copy trace to USB"
            };
            Controls.Add(_copyTraceButton);

            _copyTraceButton.MouseDown += CopyTraceButton_MouseDown;

            _minimizeAppButton  = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory+"bt_long.png"),0,0)
			{
				Text = "Minimize Application"
			};
			Controls.Add(_minimizeAppButton);
			
			_minimizeAppButton.MouseDown += MinimizeAppButton_MouseDown;

            // Portrait wins whatever the resolution. In landscape, a resolution other than Seven
            // or Eight leaves every child at its default location. For Eight with Width 480, the
            // host button sits at x 370 and the device button at x 430.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                _usbLabel.RelativeLocation = new Point(50, 30);
                _usbHostButton.RelativeLocation = new Point(20, 60);
                _usbDeviceButton.RelativeLocation = new Point(70, 60);
                _closeAppButton.RelativeLocation = new Point(30, 120);
                _minimizeAppButton.RelativeLocation = new Point(30, 160);
                _copyTraceButton.RelativeLocation = new Point(30, 200);
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
            {
                _usbLabel.RelativeLocation = new Point(50, 30);
                _usbHostButton.RelativeLocation = new Point(300, 20);
                _usbDeviceButton.RelativeLocation = new Point(350, 20);
                _closeAppButton.RelativeLocation = new Point(10, 70);
                _minimizeAppButton.RelativeLocation = new Point(10, 120);
                _copyTraceButton.RelativeLocation = new Point(10, 170);
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                _usbLabel.RelativeLocation = new Point(50, 30);
                _usbHostButton.RelativeLocation = new Point(Width - 110, 30);
                _usbDeviceButton.RelativeLocation = new Point(Width - 50, 30);
                _closeAppButton.RelativeLocation = new Point(20, 80);
                _minimizeAppButton.RelativeLocation = new Point(20, 120);
                _copyTraceButton.RelativeLocation = new Point(20, 160);
            }
		}

        #endregion
		#region privates functions

		/// <summary>
		/// Turns the flag off, stores it in the user settings, rewrites the label, then calls
		/// Refresh so the new text is shown.
		/// </summary>
		private void UsbDeviceButton_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_usbHost = false;

			KeyTouchApplication.UserSettings.BSP_USBHost = _usbHost;

			_usbLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Usb.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated");

			Refresh();
		}

		/// <summary>
		/// Ends the whole application, not just this page.
		/// </summary>
		private void CloseAppButton_MouseDown(object sender, CustomMouseEventArgs e)
		{
            KeyTouchApplication.Dispose();			
		}

        private void MinimizeAppButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
           KeyTouchApplication.Desktop.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        /// <summary>
        /// Pauses the desktop and copies the log folder beside the executable to UsbDirectory\log.
        /// It then copies \NAND Flash\log.txt into that folder if the file exists. messageToPublish
        /// becomes true only when every step finishes. The finally block always unpauses and shows
        /// a success or error alert, and any exception is also logged with the error text.
        /// </summary>
        private void CopyTraceButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            bool messageToPublish = false;
            try
            {
                KeyTouchApplication.Desktop.Paused = true;

                // The folder holding the executing assembly's first module, so "log" is found next
                // to the program, not in the working directory.
                String assemblyDirectory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                String logDirectory = Path.Combine(assemblyDirectory, "log");

                string destLogDirectory = "";
                // Joined with a literal backslash rather than Path.Combine, so UsbDirectory should
                // not end with a separator.
                destLogDirectory = KeyTouchApplication.UsbDirectory + "\\log";

                CopyFolder(logDirectory, destLogDirectory);
				
				string pathTockecATStudioTrace = Path.Combine(destLogDirectory, "log.txt");
				
				// A missing file is skipped without error. Overwrite is true, so this replaces any
				// log.txt that CopyFolder has just copied from the source folder.
				if (File.Exists("\\NAND Flash\\log.txt"))
	                File.Copy("\\NAND Flash\\log.txt", pathTockecATStudioTrace, true);
                messageToPublish = true;
            }
            catch (Exception ex)
            {
                KeyTouchApplication.Log(KeyTouchApplication.Translation.GetText("File.Copy.Error"), ex);
            }
            finally
            {
                KeyTouchApplication.Desktop.Paused = false;
                AlertPopup alert = new AlertPopup();
                if (messageToPublish)
                {
                    alert.Show(KeyTouchApplication.Translation.GetText("File.Copy"));
                }
                else
                {
                    alert.Show(KeyTouchApplication.Translation.GetText("File.Copy.Error"));
                }
            }
        }

        /// <summary>
        /// Mirrors sourceFolder into destFolder. The destination is first deleted recursively and
        /// recreated, so old files never survive, and each recursive call does the same for its
        /// subfolder. If sourceFolder is missing, GetFiles throws after destFolder has already been
        /// emptied.
        /// </summary>
        private void CopyFolder(string sourceFolder, string destFolder)
        {
            if (Directory.Exists(destFolder))
                Directory.Delete(destFolder, true);
            Directory.CreateDirectory(destFolder);

            string[] files = Directory.GetFiles(sourceFolder);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(destFolder, name);
                File.Copy(file, dest, true);
            }

            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                this.CopyFolder(folder, dest);
            }
        }

		/// <summary>
		/// Turns the flag on, stores it in the user settings, rewrites the label, then calls
		/// Refresh so the new text is shown.
		/// </summary>
		private void UsbHostButton_MouseDown(object sender, CustomMouseEventArgs e)
		{
			_usbHost = true;

			KeyTouchApplication.UserSettings.BSP_USBHost = _usbHost;

			_usbLabel.Text = KeyTouchApplication.Translation.GetText("UserSettings.Usb.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated");

			Refresh();
		}

		/// <summary>
		/// Reloads only the flag and label text; the button icons are not touched.
		/// </summary>
		private void InitializeParameters()
		{
			_usbHost = KeyTouchApplication.UserSettings.BSP_USBHost;

			_usbLabel.Text = _usbHost ? KeyTouchApplication.Translation.GetText("UserSettings.Usb.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Activated") : KeyTouchApplication.Translation.GetText("UserSettings.Usb.State") + " : " + KeyTouchApplication.Translation.GetText("UserSettings.Unactivated");
		}
		#endregion

		#region overrides
		/// <summary>
		/// Draw the widget
		/// </summary>
		/// <param name="gx">Graphics object</param>
		public override void Draw(Graphics gx)
		{
			// Children are painted only when CanDraw holds, in this fixed order, so a later button
			// is drawn over an earlier one where they overlap.
			if(CanDraw)
			{
				_usbLabel.DrawInternal(gx);
				_usbHostButton.DrawInternal(gx);
				_usbDeviceButton.DrawInternal(gx);
				_closeAppButton.DrawInternal(gx);
				_minimizeAppButton.DrawInternal(gx);
				_copyTraceButton.DrawInternal(gx);
			}
		}
		#endregion
	}
}

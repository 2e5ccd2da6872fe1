/*
 * Lists the trivial-command values of the device selected in the device list, plus an inactive
 * entry, and stores the user's choice in the user settings. The list is rebuilt every time the
 * widget becomes visible, so it reflects the current device and settings. A click writes the
 * settings, then switches the parent view container back to page 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
	// Liste des valeurs d'une commande triviale
	public class DeviceAdvancedParametersTrivialCommandListViewWidget : Widget
	{
        #region Attributs

		ButtonListWidget _trivialCommandValuesList;

        #endregion

        #region Properties

		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
				
				// The list is rebuilt only on show; hiding leaves it as it is.
				if (value)
				{
					InitializeParameters();
				}
			}
		}

        #endregion

        #region Constructors

		public DeviceAdvancedParametersTrivialCommandListViewWidget()
		{
			RelativeLeft = 0;
			RelativeTop = 0;

			Width = KeyTouchApplication.Desktop.MiddleBounds.Width;
			Height = KeyTouchApplication.Desktop.MiddleBounds.Height;
			
			InitializeWidgets();
		}

		#endregion

        #region Methods

		public override void InitializeWidgets()
		{
			// Used only to position the list: x = (Width - 170) / 2.
			int btnSize = 170;
			
			// LISTE
			_trivialCommandValuesList = new ButtonListWidget((Width - btnSize) / 2, 40, Width, Height);
			_trivialCommandValuesList.DrawOutline = true;
			_trivialCommandValuesList.Spacing = 0;
			
			_trivialCommandValuesList.OnItemClick += new EventHandler<DeviceListButtonEventArgs>(TrivialCommandValuesList_OnItemClick);
			Controls.Add(_trivialCommandValuesList);
		}
		
		void TrivialCommandValuesList_OnItemClick(object sender, DeviceListButtonEventArgs e)
		{
			// Choosing inactive clears the settings only when the stored command belongs to the
			// selected device. A command set for another device is kept.
			if (e.Value == "inactif")
			{
				if (KeyTouchApplication.UserSettings.TrivialCommandId == KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID)
				{
					KeyTouchApplication.UserSettings.TrivialCommand = false;
					KeyTouchApplication.UserSettings.TrivialCommandId = 0;
					KeyTouchApplication.UserSettings.Trivialcommandvalue = 0;
				}
				
			}
			else
			{
				KeyTouchApplication.UserSettings.TrivialCommand = true;
				KeyTouchApplication.UserSettings.TrivialCommandId = KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID;
				// The item value is the command's position in the device's list. So "2" stores 2,
				// and the third command is selected next time.
				KeyTouchApplication.UserSettings.Trivialcommandvalue = Convert.ToInt32(e.Value);
			}
			
			((ViewContainerWidget)this.Parent).SelectedWidgetIndex = 0;
		}
		
		private void InitializeParameters()
		{
			_trivialCommandValuesList.Clear();
			_trivialCommandValuesList.Add("TrivialCommand.Inactive", "inactif");

			// The inactive entry is preselected when no command is active or the active one
			// belongs to another device.
			if (!KeyTouchApplication.UserSettings.TrivialCommand || (KeyTouchApplication.UserSettings.TrivialCommandId != KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID))
			{
				_trivialCommandValuesList.SelectedIndex = 0;
			}
			
			int count = 0;
			int countU8 = 0;
			
			foreach(TrivialDescriptor item in KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceTrivialCommands)
			{
				// count and countU8 advance together, so a stored value N marks the command whose
				// value string is "N". It is shown selected only while the command is active for
				// this device.
				bool selected = countU8 == KeyTouchApplication.UserSettings.Trivialcommandvalue;
				
				_trivialCommandValuesList.Add(item.Label, count.ToString(), (selected && KeyTouchApplication.UserSettings.TrivialCommand && (KeyTouchApplication.UserSettings.TrivialCommandId == KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID)));
				count++;
				countU8++;
			}
		}
		
		
		
		public override void Draw(Graphics gx)
		{
			// Children are drawn only where their absolute bounds overlap the clip rectangle. This
			// widget paints nothing of its own.
			if (CanDraw)
			{
				// Clip control children to client client rect
				Rectangle clip = System.Drawing.Rectangle.Round(gx.ClipBounds);
				
				for (int index = 0; index < Controls.Count; index++)
				{
					Widget control = Controls[index];

					// Check for intersection before painting invalidated areas
					Rectangle rect = System.Drawing.Rectangle.Intersect(clip, control.AbsoluteBounds);

					if (!(rect.IsEmpty))
					{
						control.DrawInternal(gx);
					}
				}
			}
		}
        #endregion
	}
}

/*
 * Attaches icon handlers to a device widget's buttons: pressing the first DeviceButtonWidget in
 * its controls adds a priority icon to the desktop header, and pressing the second removes it.
 * Both handlers build the same icon key from the device ID, so the remove call targets the icon
 * the add call created.
 */
using System;

namespace Braroren.KeyTouch
{
    public sealed class ForcingDeviceWidget : DeviceWidget
    {
        public ForcingDeviceWidget(Device device,int left, int top) : base(device, left, top)
        {
            // the first button shows the priority icon in the header,
            // the second one removes it
            bool first = true;
            DeviceButtonWidget dbw;
            // Only the first two DeviceButtonWidget children get handlers; other controls are
            // skipped by the null check, and the loop breaks once the second button is wired.
            foreach (Widget w in this.Controls)
            {
                dbw = w as DeviceButtonWidget;
                if (dbw != null)
                {
                    if (first)
                    {
                        dbw.MouseDown += new EventHandler<CustomMouseEventArgs>(DbwMouseDownAddIcon);
                        first = false;
                    }
                    else
                    {
                        dbw.MouseDown += new EventHandler<CustomMouseEventArgs>(DbwMouseDownRemoveIcon);
                        break;
                    }
                }
            }
        }

        private void DbwMouseDownRemoveIcon(object sender, CustomMouseEventArgs e)
        {
            // "D3" pads the ID to three digits (7 gives "007Forcing"), matching the key built in
            // DbwMouseDownAddIcon.
            KeyTouchApplication.Desktop.Header.RemoveIcon(this.DeviceID.ToString("D3") + "Forcing");
        }

        private void DbwMouseDownAddIcon(object sender, CustomMouseEventArgs e)
        {
            KeyTouchApplication.Desktop.Header.AddIcon(this.DeviceID.ToString("D3") + "Forcing", KeyTouchApplication.IconsDirectory + "priorityOn.png");
        }
    }
}

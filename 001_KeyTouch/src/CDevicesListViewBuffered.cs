/*
 * Holds one rendered page of the device list: its bitmap, page index, a staleness flag and two
 * left-edge positions used to place the page.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using KeyboardHook;
using Braroren.KeyTouch;

namespace Braroren.KeyTouch
{
    public class CDevicesListViewBuffered
    {
        public Bitmap DeviceListView { get; set; }
        public int PageIndex { get; set; }
        public bool Invalidated { get; set; }

        // #1.0.8.3 : Rendu graphique des pages de périphériques
        public int AbsoluteLeft { get; set; }
        public int OriginLeft { get; set; }
    }
}

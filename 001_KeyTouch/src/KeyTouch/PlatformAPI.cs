using System;
using System.Runtime.InteropServices;

namespace PlatformAPI
{
    public class DrawingAPI
    {
        public const uint SRCCOPY = 0x00CC0020;

        [DllImport("coredll.dll")]
        public static extern bool AlphaBlend(IntPtr hdcDest, int nXDest, int nYDest,
            int nWidthDst, int nHeightDst, IntPtr hdcSrc, int nXSrc, int nYSrc,
            int nWidthSrc, int nHeightSrc, BlendFunction blendFunction);

        [DllImport("coredll.dll")]
        public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight,
            IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);
    }
}

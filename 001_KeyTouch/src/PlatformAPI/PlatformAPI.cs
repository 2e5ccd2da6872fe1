/*
 * Declares native drawing calls imported from coredll.dll and the parameter block AlphaBlend
 * takes, so managed code can blend or copy between device contexts from Graphics.GetHdc. Every
 * enum is byte-backed, so BlendFunction marshals as four consecutive bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace PlatformAPI
{
    public class DrawingAPI
    {
        /// <summary>
        /// Raster operation for BitBlt that copies source pixels to the destination unchanged.
        /// </summary>
        public const uint SRCCOPY = 0x00CC0020;

        [DllImport("coredll.dll")]
        public static extern bool AlphaBlend(IntPtr hdcDest, int nXDest, int nYDest,
            int nWidthDst, int nHeightDst, IntPtr hdcSrc, int nXSrc, int nYSrc,
            int nWidthSrc, int nHeightSrc, BlendFunction blendFunction);

        [DllImport("coredll.dll")]
        public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight,
            IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);
    }

    /// <summary>
    /// BLENDFUNCTION structure given to AlphaBlend.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BlendFunction
    {
        public BlendOperation BlendOp;
        public BlendFlags BlendFlags;
        /// <summary>
        /// Constant opacity applied to the whole source, from 0 (invisible) to 255 (opaque). With
        /// AlphaFormat.None any per-pixel alpha in the source is ignored.
        /// </summary>
        public byte SourceConstantAlpha;
        public AlphaFormat AlphaFormat;
    }

    public enum BlendOperation : byte
    {
        AC_SRC_OVER = 0x00
    }

    public enum BlendFlags : byte
    {
        None = 0x00
    }

    public enum AlphaFormat : byte
    {
        None = 0x00
    }
}

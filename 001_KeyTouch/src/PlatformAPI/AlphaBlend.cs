using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PlatformAPI;

namespace PlatformAPI
{
    public static class AlphaBlend
    {  
        /// <summary>
        /// Draw a transparent image with tranparency value.
        /// </summary>
        /// <param name="gx">graphics where we are rendering the image</param>
        /// <param name="image">image which we want to render transparently</param>
        /// <param name="transp">the transparency value</param>
        public static void DrawAlpha(Graphics gx, Bitmap image, byte transp, int x, int y)
        {
            // The bitmap gets its own Graphics only to expose a device context as the blend
            // source; the using block disposes it afterwards.
            using (Graphics gxBmp = Graphics.FromImage(image))
            {
                IntPtr dcDest = gx.GetHdc();
                IntPtr dcSrc = gxBmp.GetHdc();
                BlendFunction func = new BlendFunction();
                func.BlendOp = BlendOperation.AC_SRC_OVER;
                func.BlendFlags = BlendFlags.None;
                // One alpha applies to the whole image: 0 leaves the target unchanged, 255 draws
                // the image opaque.
                func.SourceConstantAlpha = transp;
                // Any per-pixel alpha in the bitmap is ignored, so only the constant above counts.
                func.AlphaFormat = AlphaFormat.None;
                // Source and destination sizes match, so the image is drawn unscaled with its
                // top-left at x, y.
                PlatformAPI.DrawingAPI.AlphaBlend(dcDest, x, y, image.Width, image.Height, dcSrc, 0, 0, image.Width, image.Height, func);
                gx.ReleaseHdc(dcDest);
                gxBmp.ReleaseHdc(dcSrc);
            }
        }
    }
}

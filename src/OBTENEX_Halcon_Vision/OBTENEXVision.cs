/*
 * Turns a System.Drawing bitmap into a one-channel HALCON byte image. The bitmap's pixels are
 * locked, and each row is copied into a packed width×height gray buffer, converting RGB rows to
 * gray. The locked pixels are released before that buffer is pinned and its address handed to
 * GenImage1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using HalconDotNet;

namespace OBTENEX_Halcon_Vision
{
    public static class OBTENEXVision
    {
        // A grabbed bitmap as a one-channel byte image: 8-bit grab images as they are, colour bitmaps turned
        // to gray (0.299 R + 0.587 G + 0.114 B), copied row by row whatever the stride.
        public static HObject ConvertGrabImage(Bitmap bmp)
        {
            int width = bmp.Width, height = bmp.Height;
            bool gray8 = bmp.PixelFormat == PixelFormat.Format8bppIndexed;
            int bytesPerPixel = gray8 ? 1 : 3;
            byte[] gray = new byte[width * height];
            byte[] line = new byte[width * bytesPerPixel];
            // Any format other than 8-bit indexed is locked as 24bpp RGB, so GDI+ delivers three
            // bytes per pixel in B, G, R order; that is why the red weight reads index 3x+2.
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly,
                gray8 ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    // Rows start at Scan0 + y·Stride rather than y·width, because Stride can
                    // include padding at the end of each row.
                    Marshal.Copy(data.Scan0 + y * data.Stride, line, 0, line.Length);
                    // The +500 rounds to the nearest integer: pure red (255,0,0) gives (299·255 +
                    // 500)/1000 = 76745/1000 = 76.
                    for (int x = 0; x < width; x++)
                        gray[y * width + x] = gray8 ? line[x]
                            : (byte)((299 * line[3 * x + 2] + 587 * line[3 * x + 1] + 114 * line[3 * x] + 500) / 1000);
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
            HObject image;
            // Pinning stops the garbage collector from moving the gray array while GenImage1 reads
            // from its address.
            GCHandle pinned = GCHandle.Alloc(gray, GCHandleType.Pinned);
            try
            {
                HOperatorSet.GenImage1(out image, "byte", width, height, pinned.AddrOfPinnedObject());
            }
            finally
            {
                pinned.Free();
            }
            return image;
        }
    }
}

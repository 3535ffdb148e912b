using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using HalconDotNet;

namespace SyriNex.Tests
{
    // Test images drawn with System.Drawing, and tuple read-back.
    static class TestImages
    {
        /// <summary>
        /// Later boxes paint over earlier ones. Right and bottom are inclusive, hence the +1 in the
        /// fill size.
        /// </summary>
        public static Bitmap Draw(int width, int height, params (int gray, int left, int top, int right, int bottom)[] boxes)
        {
            var bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Unpainted pixels stay gray 0.
                g.Clear(Color.Black);
                foreach (var b in boxes)
                    using (var brush = new SolidBrush(Color.FromArgb(b.gray, b.gray, b.gray)))
                        g.FillRectangle(brush, b.left, b.top, b.right - b.left + 1, b.bottom - b.top + 1);
            }
            return bmp;
        }

        // An 8-bit indexed bitmap (as a camera grabs it) whose pixel values are grayOfColumn(column).
        public static Bitmap Gray8(int width, int height, Func<int, byte> grayOfColumn)
        {
            var bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            byte[] line = Enumerable.Range(0, width).Select(grayOfColumn).ToArray();
            // Stride can exceed width because rows are padded, so each row starts at Scan0 + y ·
            // Stride and only width bytes are written.
            for (int y = 0; y < height; y++) Marshal.Copy(line, 0, data.Scan0 + y * data.Stride, width);
            bmp.UnlockBits(data);
            return bmp;
        }

        public static double[] ToDoubles(this HTuple t)
        {
            // Reads every tuple element as a double, in order.
            return Enumerable.Range(0, t.TupleLength().I).Select(i => t[i].D).ToArray();
        }
    }

    class Near : IEqualityComparer<double>
    {
        /// <summary>
        /// Values within 1e-6 count as equal.
        /// </summary>
        public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-6; }
        /// <summary>
        /// A constant hash keeps equality down to Equals alone.
        /// </summary>
        public int GetHashCode(double x) { return 0; }
    }
}

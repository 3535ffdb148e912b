using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using HalconDotNet;

namespace SyriNex.Tests
{
    // Test images drawn with System.Drawing, and tuple read-back.
    static class TestImages
    {
        public static Bitmap Draw(int width, int height, params (int gray, int left, int top, int right, int bottom)[] boxes)
        {
            var bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Black);
                foreach (var b in boxes)
                    using (var brush = new SolidBrush(Color.FromArgb(b.gray, b.gray, b.gray)))
                        g.FillRectangle(brush, b.left, b.top, b.right - b.left + 1, b.bottom - b.top + 1);
            }
            return bmp;
        }

        public static double[] ToDoubles(this HTuple t)
        {
            return Enumerable.Range(0, t.TupleLength().I).Select(i => t[i].D).ToArray();
        }
    }

    class Near : IEqualityComparer<double>
    {
        public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-6; }
        public int GetHashCode(double x) { return 0; }
    }
}

/*
 * Tests run Vision3D_2DAlgo.AlgoRun end to end on drawn bitmaps. Part draws a plate with a
 * brighter centre piece and optional wings, and Run passes the image through, gathering every ref
 * output in a Result. Each fact then checks the returned flag, the product-found and OK flags, the
 * NG message and the reported corner coordinates. Wing edges can be moved, wings left out, or the
 * image turned a quarter, to reach the NG and rotated paths.
 */
using System.Drawing;
using System.Linq;
using SyriNex;
using Xunit;

namespace SyriNex.Tests
{
    public class AlgoRunTests
    {
        // The part of jobs.md: plate gray 40, center piece gray 100, wings gray 200, 40 px from the center piece.
        public static Bitmap Part(int leftWingRight = 369, int rightWingLeft = 930, bool leftWing = true, bool rightWing = true)
        {
            // Boxes are (gray, left, top, right, bottom) with inclusive edges, drawn in order, so
            // the centre piece (columns 410..889) covers the plate (columns 200..1099). The
            // default left wing ends at 369, leaving a gap of columns 370..409, which is 40 px.
            // The right wing starts at 930, leaving columns 890..929, also 40 px.
            var boxes = new[] { (40, 200, 100, 1099, 899), (100, 410, 100, 889, 899) }.ToList();
            // Wings span rows 400..599, inside the plate's rows 100..899.
            if (leftWing) boxes.Add((200, 200, 400, leftWingRight, 599));
            if (rightWing) boxes.Add((200, rightWingLeft, 400, 1099, 599));
            return TestImages.Draw(1200, 1000, boxes.ToArray());
        }

        /// <summary>
        /// One field for each ref argument of AlgoRun. Fields start as null or false until AlgoRun
        /// assigns them.
        /// </summary>
        private class Result
        {
            public bool Returned, NoFindProduct, IsOK;
            public string NGMsg, ErrStr;
            public int[] LX, LY, RX, RY, MX, MY;
        }

        private static Result Run(Bitmap bmp)
        {
            var r = new Result();
            // Fields of a class instance are variables, so they can be passed by ref directly.
            r.Returned = Vision3D_2DAlgo.AlgoRun(bmp, ref r.NoFindProduct, ref r.IsOK, ref r.NGMsg, ref r.LX, ref r.LY,
                ref r.RX, ref r.RY, ref r.MX, ref r.MY, ref r.ErrStr);
            return r;
        }

        [Fact]
        public void PassingPartIsOKWithCornersOfWingsAndCenter()
        {
            Result r = Run(Part());
            Assert.True(r.Returned, r.ErrStr);
            Assert.False(r.NoFindProduct);
            Assert.True(r.IsOK, r.NGMsg);
            Assert.Equal("", r.NGMsg);
            // MX/LX/RX hold rows, MY/LY/RY columns.
            Assert.Equal(new[] { 360, 360, 639, 639 }, r.MX.Select(v => Near(v, new[] { 360, 639 })));
            Assert.Equal(new[] { 420, 880, 880, 420 }, r.MY.Select(v => Near(v, new[] { 420, 880 })));
            // Wing columns must fall inside each wing, 5 px in from its edges: left 200..369,
            // right 930..1099.
            Assert.All(r.LY, c => Assert.InRange(c, 205, 365));
            Assert.All(r.RY, c => Assert.InRange(c, 935, 1095));
            Assert.All(r.LX.Concat(r.RX), row => Assert.InRange(row, 405, 595));
        }

        [Fact]
        public void TurnedPartIsOKWithPointsInTheTurnedImage()
        {
            Bitmap bmp = Part();
            bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);   // (row, col) -> (col, 999 - row)
            Result r = Run(bmp);
            Assert.True(r.Returned, r.ErrStr);
            Assert.True(r.IsOK, r.NGMsg);
            // Only the set of distinct values is checked, not the order. Rows in the turned image
            // are the part's original columns.
            Assert.Equal(new[] { 420, 880 }, r.MX.Select(v => Near(v, new[] { 420, 880 })).Distinct().OrderBy(v => v));
            // 999 - v turns a column of the turned image back into an original row.
            Assert.Equal(new[] { 360, 639 }, r.MY.Select(v => Near(999 - v, new[] { 360, 639 })).Distinct().OrderBy(v => v));
            // Original wing columns lie outside the 370..929 band of gaps and centre piece.
            Assert.All(r.LX.Concat(r.RX), row => Assert.True(row < 370 || row > 929, "wing row " + row));
            Assert.All(r.LY.Concat(r.RY), col => Assert.InRange(col, 405, 595));
        }

        [Fact]
        public void WingsTooFarFromTheCenterAreNG()
        {
            // Left wing ends at 339 and right starts at 960, so each gap grows to 70 px (340..409
            // and 890..959).
            Result r = Run(Part(339, 960));
            Assert.True(r.Returned, r.ErrStr);
            Assert.False(r.IsOK);
            Assert.Equal("翼片尺寸不良NG", r.NGMsg);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MissingWingsAreNGWithoutPoints(bool leftWing)
        {
            Result r = Run(Part(leftWing: leftWing, rightWing: false));
            // One bright piece reads as a turned part; none leaves the part levelled by its top edge. Both are NG,
            // and the corners that were never measured stay 0.
            Assert.True(r.Returned, r.ErrStr);
            Assert.False(r.NoFindProduct);
            Assert.False(r.IsOK);
            Assert.Equal("缺少两个翼片", r.NGMsg);
            Assert.All(r.LX.Concat(r.LY).Concat(r.RX).Concat(r.RY).Concat(r.MX).Concat(r.MY), v => Assert.Equal(0, v));
        }

        [Fact]
        public void DarkImageFindsNoProduct()
        {
            // With no boxes, the whole image is black.
            Result r = Run(TestImages.Draw(1200, 1000));
            Assert.True(r.Returned);
            Assert.True(r.NoFindProduct);
        }

        // The expected value within 3 px, else the value itself.
        private static int Near(int value, int[] expected)
        {
            // Example: 362 becomes 360, while 370 stays 370, so a miss shows its real value in the
            // failure.
            return expected.FirstOrDefault(e => System.Math.Abs(e - value) <= 3, value);
        }
    }
}

using System.Linq;
using HalconDotNet;
using OBTENEX_Halcon_Vision;
using SyriNex;
using Xunit;

namespace SyriNex.Tests
{
    public class RakeAndScaleTests
    {
        // Rows 0..99 gray 20, rows 100..199 gray 200: a dark-to-light step between rows 99 and 100
        // (201 columns: the colour bitmap's rows are padded).
        private static HObject StepImage()
        {
            return OBTENEXVision.ConvertGrabImage(TestImages.Draw(201, 200, (20, 0, 0, 200, 99), (200, 0, 100, 200, 199)));
        }

        [Fact]
        public void RakeFindsOnePointPerRectangleOnAStepEdge()
        {
            HObject regions;
            HTuple rows, cols, count;
            // From right to left, so the rectangles measure downwards: dark to light is "positive".
            Vision3D_2DAlgo.rake(StepImage(), out regions, 5, 60, 10, 1, 20, "positive", "first", 100, 180, 100, 20, out rows, out cols);
            // Five rectangles spread evenly from column 180 to 20 sit 40 columns apart.
            Assert.Equal(new[] { 180.0, 140, 100, 60, 20 }, cols.ToDoubles(), new Near());
            // The edge lies between rows 99 and 100.
            Assert.All(rows.ToDoubles(), r => Assert.InRange(r, 98.5, 100.5));
            HOperatorSet.CountObj(regions, out count);
            Assert.Equal(7, count.I);   // the line, 5 rectangles, the arrow

            // Along this direction the step only rises, so light-to-dark finds nothing.
            Vision3D_2DAlgo.rake(StepImage(), out regions, 5, 60, 10, 1, 20, "negative", "first", 100, 180, 100, 20, out rows, out cols);
            Assert.Empty(rows.ToDoubles());
        }

        [Fact]
        public void RakeSkipsRectanglesCenteredOutsideTheImage()
        {
            HObject regions;
            HTuple rows, cols, count;
            // Spacing is (300 - 100) / 4 = 50, and the image is only 201 columns wide.
            Vision3D_2DAlgo.rake(StepImage(), out regions, 5, 60, 10, 1, 20, "positive", "first", 100, 300, 100, 100, out rows, out cols);
            Assert.Equal(new[] { 200.0, 150, 100 }, cols.ToDoubles(), new Near());   // 300 and 250 lie outside
            HOperatorSet.CountObj(regions, out count);
            Assert.Equal(4, count.I);   // the line and 3 rectangles; no arrow, as the first rectangle was skipped
        }

        [Fact]
        public void ScaleImageRangeMapsMinMaxToFullRangeAndClips()
        {
            // An 8-bit grab image, 30 columns (rows padded to 32 bytes): gray 0, 65 and 255 in thirds.
            HObject image = OBTENEXVision.ConvertGrabImage(TestImages.Gray8(30, 10, c => (byte)(c < 10 ? 0 : c < 20 ? 65 : 255)));
            HObject scaled;
            HTuple gray;
            // Gray 50..80 stretches to 0..255, so 65 gives (65 - 50) * 255 / 30 = 127.5, read back
            // as 128, while 0 and 255 clip to the ends.
            Vision3D_2DAlgo.scale_image_range(image, out scaled, 50, 80);
            HOperatorSet.GetGrayval(scaled, new HTuple(5).TupleConcat(5).TupleConcat(5), new HTuple(5).TupleConcat(15).TupleConcat(25), out gray);
            Assert.Equal(new[] { 0.0, 128, 255 }, gray.ToDoubles());

            // A second minimum value makes pixels below 50 come out as 10 instead of 0.
            Vision3D_2DAlgo.scale_image_range(image, out scaled, new HTuple(50).TupleConcat(10), 80);
            HOperatorSet.GetGrayval(scaled, 5, 5, out gray);
            Assert.Equal(10, gray.I);
        }
    }
}

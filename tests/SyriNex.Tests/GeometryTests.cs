/*
 * Unit tests for three HALCON geometry helpers of Vision3D_2DAlgo: fitting a line to points,
 * computing the corners of a rotated rectangle, and building an arrow contour. Each test builds
 * exact inputs, calls the helper, reads the results back through HOperatorSet or the output
 * tuples, and checks them against hand-computed geometry. It then repeats the call with a
 * degenerate input that yields empty or zero outputs.
 */
using System;
using HalconDotNet;
using SyriNex;
using Xunit;

namespace SyriNex.Tests
{
    public class GeometryTests
    {
        [Fact]
        public void PtsToBestLineFitsSlantedPointsAndIgnoresAnOutlier()
        {
            var rows = new HTuple();
            var cols = new HTuple();
            // Eleven points at columns 0, 10, …, 100 on the line row = 10 + 0.5 · column.
            for (int c = 0; c <= 100; c += 10)
            {
                rows = rows.TupleConcat(10 + 0.5 * c);
                cols = cols.TupleConcat(c);
            }
            // Index 5 is column 50, moved 45 rows off the line.
            rows[5] = 80.0;   // an outlier at column 50 (on the line: 35)
            HObject line;
            HTuple r1, c1, r2, c2;
            // The count argument 11 equals the number of points, and one line contour is produced.
            Vision3D_2DAlgo.pts_to_best_line(out line, rows, cols, 11, out r1, out c1, out r2, out c2);
            HTuple count;
            HOperatorSet.CountObj(line, out count);
            Assert.Equal(1, count.I);
            // The slope stays 0.5 to two decimals despite the outlier.
            Assert.Equal(0.5, (r2.D - r1.D) / (c2.D - c1.D), 2);
            Assert.Equal(10 + 0.5 * c1.D, r1.D, 1);
            // The segment spans the extreme columns 0 and 100.
            Assert.Equal(0, c1.D, 0);
            Assert.Equal(100, c2.D, 0);

            // Asking for 12, more than the 11 points, yields no contour and all-zero endpoints.
            Vision3D_2DAlgo.pts_to_best_line(out line, rows, cols, 12, out r1, out c1, out r2, out c2);
            HOperatorSet.CountObj(line, out count);
            Assert.Equal(0, count.I);
            Assert.Equal(new[] { 0.0, 0, 0, 0 }, new[] { r1.D, c1.D, r2.D, c2.D });
        }

        [Fact]
        public void Rectangle2CornersOfARotatedRectangle()
        {
            double phi = Math.PI / 6;
            HTuple cornerY, cornerX, midY, midX;
            Vision3D_2DAlgo.get_rectangle2_coners(20, 10, phi, 100, 50, out cornerY, out cornerX, out midY, out midX);
            Assert.Equal(4, cornerX.TupleLength().I);
            for (int i = 0; i < 4; i++)
            {
                // 20 and 10 act as half-lengths, so every corner lies sqrt(20² + 10²) = sqrt(500)
                // from the centre (row 50, column 100).
                Assert.Equal(Math.Sqrt(500), Math.Sqrt(Math.Pow(cornerX[i].D - 100, 2) + Math.Pow(cornerY[i].D - 50, 2)), 6);
                int j = (i + 1) % 4;
                // Midpoint i lies on the edge from corner i to corner i + 1, wrapping from 3 back
                // to 0.
                Assert.Equal((cornerX[i].D + cornerX[j].D) / 2, midX[i].D, 6);
                Assert.Equal((cornerY[i].D + cornerY[j].D) / 2, midY[i].D, 6);
            }
            // corner 0 -> 1 runs 2 * len1 along phi (counter-clockwise on screen), 1 -> 2 runs 2 * len2 across it
            Assert.Equal(phi, Math.Atan2(-(cornerY[1].D - cornerY[0].D), cornerX[1].D - cornerX[0].D), 6);
            Assert.Equal(40, Math.Sqrt(Math.Pow(cornerX[1].D - cornerX[0].D, 2) + Math.Pow(cornerY[1].D - cornerY[0].D, 2)), 6);
            Assert.Equal(20, Math.Sqrt(Math.Pow(cornerX[2].D - cornerX[1].D, 2) + Math.Pow(cornerY[2].D - cornerY[1].D, 2)), 6);

            // A zero second half-length makes all four output tuples empty.
            Vision3D_2DAlgo.get_rectangle2_coners(20, 0, phi, 100, 50, out cornerY, out cornerX, out midY, out midX);
            Assert.Equal(0, cornerY.TupleLength().I + cornerX.TupleLength().I + midY.TupleLength().I + midX.TupleLength().I);
        }

        [Fact]
        public void ArrowContourEndsAtItsTip()
        {
            HObject arrow;
            HTuple rows, cols;
            // A shaft from (10, 10) to the tip (10, 110), with head length 20 and width 10. The
            // contour returns to the tip after each barb at column 110 - 20 = 90, rows 10 ± 5.
            Vision3D_2DAlgo.gen_arrow_contour_xld(out arrow, 10, 10, 10, 110, 20, 10);
            HOperatorSet.GetContourXld(arrow, out rows, out cols);
            Assert.Equal(new[] { 10.0, 10, 15, 10, 5, 10 }, rows.ToDoubles(), new Near());
            Assert.Equal(new[] { 10.0, 110, 90, 110, 90, 110 }, cols.ToDoubles(), new Near());

            // Start and end coincide, so the contour is the single point.
            Vision3D_2DAlgo.gen_arrow_contour_xld(out arrow, 40, 30, 40, 30, 20, 10);
            HOperatorSet.GetContourXld(arrow, out rows, out cols);
            Assert.Equal(new[] { 40.0 }, rows.ToDoubles(), new Near());
            Assert.Equal(new[] { 30.0 }, cols.ToDoubles(), new Near());
        }
    }
}

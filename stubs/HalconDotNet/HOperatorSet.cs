// Stand-in for MVTec HALCON's HOperatorSet (halcondotnet), written for SyriNex from its callers and
// HALCON's public operator reference: tuple, object, geometry and XLD operators.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace HalconDotNet
{
    public static partial class HOperatorSet
    {
        // f applied element by element; one-element tuples are broadcast, an empty one gives an empty result.
        private static HTuple Each(Func<double[], double> f, params HTuple[] args)
        {
            if (args.Any(a => a.Length == 0)) return new HTuple();
            int n = args.Max(a => a.Length);
            if (args.Any(a => a.Length != 1 && a.Length != n)) throw new HalconException("tuples of different length");
            return HTuple.Reals(Enumerable.Range(0, n).Select(i => f(args.Select(a => a.Real(a.Length == 1 ? 0 : i)).ToArray())));
        }

        public static void TupleLength(HTuple tuple, out HTuple length) { length = tuple.TupleLength(); }
        public static void TupleFind(HTuple tuple, HTuple toFind, out HTuple index) { index = tuple.TupleFind(toFind); }
        public static void TupleConcat(HTuple t1, HTuple t2, out HTuple concat) { concat = t1.TupleConcat(t2); }
        public static void TupleDiv(HTuple q1, HTuple q2, out HTuple quot) { quot = q1 / q2; }
        public static void TupleInt(HTuple t, out HTuple i) { i = t.TupleInt(); }
        public static void TupleSin(HTuple t, out HTuple sin) { sin = t.TupleSin(); }
        public static void TupleCos(HTuple t, out HTuple cos) { cos = t.TupleCos(); }

        public static void GenEmptyObj(out HObject emptyObject) { emptyObject = new HObject(new Iconic[0]); }
        public static void ConcatObj(HObject objects1, HObject objects2, out HObject objectsConcat)
        {
            objectsConcat = new HObject(objects1.Items.Concat(objects2.Items));
        }
        public static void CopyObj(HObject objects, out HObject objectsSelected, HTuple index, HTuple numObj)
        {
            objectsSelected = objects.CopyObj(index.I, numObj.I);
        }
        public static void SelectObj(HObject objects, out HObject objectSelected, HTuple index)
        {
            // Only the first element of index is used, so exactly one object comes back; HALCON's
            // select_obj accepts a tuple of indices and returns one object per index.
            objectSelected = new HObject(new[] { objects.Items[index.I - 1] });
        }
        public static void CountObj(HObject objects, out HTuple number) { number = objects.Items.Count; }

        public static void DistancePp(HTuple row1, HTuple column1, HTuple row2, HTuple column2, out HTuple distance)
        {
            distance = Each(v => Math.Sqrt((v[2] - v[0]) * (v[2] - v[0]) + (v[3] - v[1]) * (v[3] - v[1])), row1, column1, row2, column2);
        }

        // Distance of a point to the infinite line through (row1, column1) and (row2, column2).
        public static void DistancePl(HTuple row, HTuple column, HTuple row1, HTuple column1, HTuple row2, HTuple column2, out HTuple distance)
        {
            distance = Each(v =>
            {
                double dr = v[4] - v[2], dc = v[5] - v[3], len = Math.Sqrt(dr * dr + dc * dc);
                if (len == 0) return Math.Sqrt((v[0] - v[2]) * (v[0] - v[2]) + (v[1] - v[3]) * (v[1] - v[3]));
                return Math.Abs(dr * (v[1] - v[3]) - dc * (v[0] - v[2])) / len;
            }, row, column, row1, column1, row2, column2);
        }

        public static void AngleLx(HTuple row1, HTuple column1, HTuple row2, HTuple column2, out HTuple angle)
        {
            angle = Each(v => Math.Atan2(-(v[2] - v[0]), v[3] - v[1]), row1, column1, row2, column2);
        }

        // A line has no direction: phi is normalised to -pi/2 < phi <= pi/2.
        public static void LinePosition(HTuple row1, HTuple column1, HTuple row2, HTuple column2,
            out HTuple rowCenter, out HTuple columnCenter, out HTuple length, out HTuple phi)
        {
            rowCenter = Each(v => (v[0] + v[1]) / 2, row1, row2);
            columnCenter = Each(v => (v[0] + v[1]) / 2, column1, column2);
            DistancePp(row1, column1, row2, column2, out length);
            AngleLx(row1, column1, row2, column2, out phi);
            phi = Each(v => v[0] <= -Math.PI / 2 ? v[0] + Math.PI : v[0] > Math.PI / 2 ? v[0] - Math.PI : v[0], phi);
        }

        // Rotation by angle2 - angle1 about (row1, column1), then (row1, column1) moved to (row2, column2).
        public static void VectorAngleToRigid(HTuple row1, HTuple column1, HTuple angle1, HTuple row2, HTuple column2, HTuple angle2, out HTuple homMat2D)
        {
            double a = angle2.D - angle1.D, cos = Math.Cos(a), sin = Math.Sin(a);
            double r1 = row1.D, c1 = column1.D;
            homMat2D = HTuple.Reals(new[] { cos, -sin, row2.D - (cos * r1 - sin * c1), sin, cos, column2.D - (sin * r1 + cos * c1) });
        }

        // Pixel coordinates: the matrix acts on (row + 0.5, col + 0.5), as for images and regions.
        public static void AffineTransPixel(HTuple homMat2D, HTuple row, HTuple col, out HTuple rowTrans, out HTuple colTrans)
        {
            double[] h = homMat2D.ToReals();
            rowTrans = Each(v => h[0] * (v[0] + 0.5) + h[1] * (v[1] + 0.5) + h[2] - 0.5, row, col);
            colTrans = Each(v => h[3] * (v[0] + 0.5) + h[4] * (v[1] + 0.5) + h[5] - 0.5, row, col);
        }

        public static void GenContourPolygonXld(out HObject contour, HTuple row, HTuple col)
        {
            contour = new HObject(new[] { new Contour(row.ToReals(), col.ToReals()) });
        }

        // Closed polygon of the 4 corners; len1 runs along phi, len2 across it.
        public static void GenRectangle2ContourXld(out HObject rectangle, HTuple row, HTuple column, HTuple phi, HTuple length1, HTuple length2)
        {
            // Only the first value of each parameter is read, so a single rectangle is built;
            // HALCON's gen_rectangle2_contour_xld accepts tuples and builds one contour per
            // element.
            double r = row.D, c = column.D, dr = -Math.Sin(phi.D), dc = Math.Cos(phi.D), l1 = length1.D, l2 = length2.D;
            double[] s1 = { 1, -1, -1, 1, 1 }, s2 = { 1, 1, -1, -1, 1 };
            rectangle = new HObject(new[] { new Contour(
                Enumerable.Range(0, 5).Select(i => r + s1[i] * l1 * dr - s2[i] * l2 * dc).ToArray(),
                Enumerable.Range(0, 5).Select(i => c + s1[i] * l1 * dc + s2[i] * l2 * dr).ToArray()) });
        }

        // One cross per point, its arms size long and turned by angle.
        public static void GenCrossContourXld(out HObject cross, HTuple row, HTuple column, HTuple size, HTuple angle)
        {
            double half = size.D / 2, dr = -Math.Sin(angle.D) * half, dc = Math.Cos(angle.D) * half;
            double[] rows = row.ToReals(), cols = column.ToReals();
            cross = new HObject(Enumerable.Range(0, rows.Length).Select(i => new Contour(
                new[] { rows[i] + dr, rows[i] - dr, rows[i], rows[i] - dc, rows[i] + dc },
                new[] { cols[i] + dc, cols[i] - dc, cols[i], cols[i] + dr, cols[i] - dr })));
        }

        public static void GetContourXld(HObject contour, out HTuple row, out HTuple col)
        {
            Contour c = contour.Items.OfType<Contour>().First();
            row = HTuple.Reals(c.Rows);
            col = HTuple.Reals(c.Cols);
        }

        // Orthogonal least-squares line, then Tukey-weighted rounds; the clipping distance is clippingFactor
        // times a robust spread (median absolute distance / 0.6745) of the distances.
        public static void FitLineContourXld(HObject contours, HTuple algorithm, HTuple maxNumPoints, HTuple clippingEndPoints,
            HTuple iterations, HTuple clippingFactor, out HTuple rowBegin, out HTuple colBegin, out HTuple rowEnd,
            out HTuple colEnd, out HTuple nr, out HTuple nc, out HTuple dist)
        {
            // algorithm, maxNumPoints and clippingEndPoints are ignored, and only the first
            // contour is fitted, always with Tukey weights over all its points; HALCON's
            // fit_line_contour_xld picks the method from algorithm, can subsample to maxNumPoints,
            // skips clippingEndPoints points at each end and returns one line per contour.
            Contour c = contours.Items.OfType<Contour>().First();
            int n = c.Rows.Length;
            double[] w = Enumerable.Repeat(1.0, n).ToArray(), d = new double[n];
            double lnr = 0, lnc = 0, ldist = 0;
            for (int round = 0; round <= iterations.I; round++)
            {
                double sw = w.Sum(), mr = 0, mc = 0, srr = 0, scc = 0, src = 0;
                for (int i = 0; i < n; i++) { mr += w[i] * c.Rows[i] / sw; mc += w[i] * c.Cols[i] / sw; }
                for (int i = 0; i < n; i++)
                {
                    double r = c.Rows[i] - mr, k = c.Cols[i] - mc;
                    srr += w[i] * r * r; scc += w[i] * k * k; src += w[i] * r * k;
                }
                double theta = 0.5 * Math.Atan2(2 * src, scc - srr);   // direction (col, row) = (cos, sin)
                lnr = Math.Cos(theta); lnc = -Math.Sin(theta);
                ldist = lnr * mr + lnc * mc;
                for (int i = 0; i < n; i++) d[i] = lnr * c.Rows[i] + lnc * c.Cols[i] - ldist;
                var sorted = d.Select(Math.Abs).OrderBy(x => x).ToArray();
                double clip = clippingFactor.D * (sorted[(n - 1) / 2] + sorted[n / 2]) / 2 / 0.6745;
                if (clip < 1e-9) break;
                for (int i = 0; i < n; i++)
                    w[i] = Math.Abs(d[i]) < clip ? Math.Pow(1 - d[i] * d[i] / (clip * clip), 2) : 0;
            }
            rowBegin = c.Rows[0] - d[0] * lnr; colBegin = c.Cols[0] - d[0] * lnc;
            rowEnd = c.Rows[n - 1] - d[n - 1] * lnr; colEnd = c.Cols[n - 1] - d[n - 1] * lnc;
            nr = lnr; nc = lnc; dist = ldist;
        }

        // A one-channel byte image copied from width * height bytes at the pointer; full domain.
        public static void GenImage1(out HObject image, HTuple type, HTuple width, HTuple height, HTuple pixelPointer)
        {
            // type is ignored and the pixels are always read as bytes; HALCON's gen_image1 reads
            // them in the pixel type that type names, such as int2 or real.
            int w = width.I, h = height.I;
            var pixels = new byte[w * h];
            Marshal.Copy(new IntPtr((long)pixelPointer.At(0)), pixels, 0, pixels.Length);
            image = new HObject(new[] { new Image(w, h, new List<byte[]> { pixels }, Region.Rectangle(0, 0, h - 1, w - 1)) });
        }

        public static void GetImageSize(HObject image, out HTuple width, out HTuple height)
        {
            // Only the first image in the object is measured; HALCON's get_image_size returns one
            // width and height per image.
            Image im = image.Image;
            width = im.Width;
            height = im.Height;
        }
    }
}

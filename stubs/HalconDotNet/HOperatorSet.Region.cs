// Stand-in for MVTec HALCON's HOperatorSet (halcondotnet), written for SyriNex from its callers and
// HALCON's public operator reference: region operators and affine transformations of images and regions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HalconDotNet
{
    public static partial class HOperatorSet
    {
        private static HObject EachRegion(HObject regions, Func<Region, Region> f)
        {
            return new HObject(regions.Regions.Select(r => (Iconic)f(r)).ToList());
        }

        private static Region UnionOf(HObject regions)
        {
            return regions.Regions.Aggregate(Region.FromRuns(new Run[0]), (u, r) => u.Union(r));
        }

        public static void AreaCenter(HObject regions, out HTuple area, out HTuple row, out HTuple column)
        {
            var areas = new List<object>();
            var rows = new List<double>();
            var cols = new List<double>();
            foreach (Region region in regions.Regions)
            {
                double a, r, c, mrr, mcc, mrc;
                region.Moments(out a, out r, out c, out mrr, out mcc, out mrc);
                areas.Add((long)a); rows.Add(r); cols.Add(c);
            }
            area = new HTuple(areas);
            row = HTuple.Reals(rows);
            column = HTuple.Reals(cols);
        }

        public static void Connection(HObject region, out HObject connectedRegions)
        {
            connectedRegions = new HObject(region.Regions.SelectMany(r => r.Components(1)).ToList());
        }

        // Regions all of whose features ("area", "rectangularity") lie within [min, max] ("and").
        public static void SelectShape(HObject regions, out HObject selectedRegions, HTuple features, HTuple operation, HTuple min, HTuple max)
        {
            // The operation argument is ignored, so "or" acts as "and", and every feature name
            // other than "area" is read as rectangularity; HALCON computes the feature that is
            // named and also supports "or".
            selectedRegions = new HObject(regions.Regions.Where(region => Enumerable.Range(0, features.Length).All(i =>
            {
                double value = (string)features.At(i) == "area" ? region.Area : region.Rectangularity();
                return value >= min.Real(i) && value <= max.Real(i);
            })).ToList());
        }

        // "max_area": the region with the largest area.
        public static void SelectShapeStd(HObject regions, out HObject selectedRegions, HTuple shape, HTuple percent)
        {
            var all = regions.Regions.ToList();
            // The shape and percent arguments are ignored, and the largest region is always
            // chosen; in HALCON other shapes such as "rectangle1" select by a different criterion,
            // using percent.
            selectedRegions = new HObject(all.Count == 0 ? new Iconic[0] : new Iconic[] { all.OrderByDescending(r => r.Area).First() });
        }

        public static void Union1(HObject region, out HObject regionUnion) { regionUnion = new HObject(new[] { UnionOf(region) }); }

        public static void Intersection(HObject region1, HObject region2, out HObject regionIntersection)
        {
            Region other = UnionOf(region2);
            regionIntersection = EachRegion(region1, r => r.Intersect(other));
        }

        public static void Difference(HObject region, HObject sub, out HObject regionDifference)
        {
            Region other = UnionOf(sub);
            regionDifference = EachRegion(region, r => r.Minus(other));
        }

        public static void FillUp(HObject region, out HObject regionFillUp) { regionFillUp = EachRegion(region, r => r.FillUp()); }

        // "character": regions whose row ranges overlap form a line; lines top to bottom, left to right within a line.
        public static void SortRegion(HObject regions, out HObject sortedRegions, HTuple sortMode, HTuple order, HTuple rowOrCol)
        {
            // sortMode, order and rowOrCol are ignored, so the result is always the "character"
            // order, ascending; in HALCON these choose other sort keys and can reverse the order.
            var sorted = new List<Region>();
            var line = new List<Region>();
            int lineEnd = int.MinValue;
            foreach (Region r in regions.Regions.Where(r => !r.Empty).OrderBy(r => r.Row1))
            {
                if (r.Row1 > lineEnd)
                {
                    sorted.AddRange(line.OrderBy(x => x.Col1));
                    line.Clear();
                }
                line.Add(r);
                lineEnd = Math.Max(lineEnd, r.Row2);
            }
            sorted.AddRange(line.OrderBy(x => x.Col1));
            sortedRegions = new HObject(sorted);
        }

        // "rectangle1": the smallest axis-parallel rectangle holding the region.
        public static void ShapeTrans(HObject region, out HObject regionTrans, HTuple type)
        {
            // The type argument is ignored, and every region becomes its bounding rectangle; in
            // HALCON other types such as "convex" or "outer_circle" give other shapes.
            regionTrans = EachRegion(region, r => r.Empty ? r : Region.Rectangle(r.Row1, r.Col1, r.Row2, r.Col2));
        }

        public static void DilationCircle(HObject region, out HObject regionDilation, HTuple radius)
        {
            regionDilation = EachRegion(region, r => r.Dilate(Region.Disc(radius.D)));
        }

        public static void ErosionCircle(HObject region, out HObject regionErosion, HTuple radius)
        {
            regionErosion = EachRegion(region, r => r.Erode(Region.Disc(radius.D)));
        }

        public static void ErosionRectangle1(HObject region, out HObject regionErosion, HTuple width, HTuple height)
        {
            regionErosion = EachRegion(region, r => r.Erode(Region.Rect(width.I, height.I)));
        }

        public static void OpeningRectangle1(HObject region, out HObject regionOpening, HTuple width, HTuple height)
        {
            regionOpening = EachRegion(region, r => r.Opening(Region.Rect(width.I, height.I)));
        }

        public static void SmallestRectangle2(HObject regions, out HTuple row, out HTuple column, out HTuple phi, out HTuple length1, out HTuple length2)
        {
            var values = regions.Regions.Select(region =>
            {
                double r, c, p, l1, l2;
                region.SmallestRectangle2(out r, out c, out p, out l1, out l2);
                return new[] { r, c, p, l1, l2 };
            }).ToList();
            row = HTuple.Reals(values.Select(v => v[0]));
            column = HTuple.Reals(values.Select(v => v[1]));
            phi = HTuple.Reals(values.Select(v => v[2]));
            length1 = HTuple.Reals(values.Select(v => v[3]));
            length2 = HTuple.Reals(values.Select(v => v[4]));
        }

        public static void AffineTransRegion(HObject region, out HObject regionAffineTrans, HTuple homMat2D, HTuple interpolate)
        {
            double[] h = homMat2D.ToReals();
            regionAffineTrans = EachRegion(region, r => r.Transform(h));
        }

        // Same size; each output pixel's center is mapped back and interpolated bilinearly, pixels from outside
        // the image become 0; the domain is the transformed input domain clipped to the image.
        public static void AffineTransImage(HObject image, out HObject imageAffineTrans, HTuple homMat2D, HTuple interpolation, HTuple adaptImageSize)
        {
            // The interpolation and adaptImageSize arguments are ignored, so sampling is always
            // bilinear; in HALCON "nearest_neighbor" copies the nearest pixel instead of blending
            // four.
            Image im = image.Image;
            double[] h = homMat2D.ToReals(), inv = Region.Invert(h);
            int w = im.Width, ht = im.Height;
            var channels = im.Channels.Select(src =>
            {
                var dst = new byte[w * ht];
                for (int r = 0; r < ht; r++)
                    for (int c = 0; c < w; c++)
                    {
                        double qr = inv[0] * (r + 0.5) + inv[1] * (c + 0.5) + inv[2] - 0.5;
                        double qc = inv[3] * (r + 0.5) + inv[4] * (c + 0.5) + inv[5] - 0.5;
                        if (qr < -0.5 || qr >= ht - 0.5 || qc < -0.5 || qc >= w - 0.5) continue;
                        int r0 = (int)Math.Floor(qr), c0 = (int)Math.Floor(qc);
                        double fr = qr - r0, fc = qc - c0;
                        Func<int, int, double> at = (y, x) => src[Math.Max(0, Math.Min(ht - 1, y)) * w + Math.Max(0, Math.Min(w - 1, x))];
                        dst[r * w + c] = ToByte((1 - fr) * ((1 - fc) * at(r0, c0) + fc * at(r0, c0 + 1))
                            + fr * ((1 - fc) * at(r0 + 1, c0) + fc * at(r0 + 1, c0 + 1)));
                    }
                return dst;
            }).ToList();
            imageAffineTrans = new HObject(new[] { new Image(w, ht, channels, im.Domain.Transform(h).Intersect(im.Full)) });
        }
    }
}

// Stand-in for MVTec HALCON's HOperatorSet (halcondotnet), written for SyriNex from its callers and
// HALCON's public operator reference: image and 1D measuring operators.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HalconDotNet
{
    internal sealed class Measure
    {
        internal double Row, Column, Phi, Length1, Length2;
        internal bool Closed;
    }

    public static partial class HOperatorSet
    {
        private static byte ToByte(double v) { return (byte)Math.Max(0, Math.Min(255, Math.Floor(v + 0.5))); }

        public static void CountChannels(HObject multiChannelImage, out HTuple channels) { channels = multiChannelImage.Image.Channels.Count; }

        public static void AccessChannel(HObject multiChannelImage, out HObject image, HTuple channel)
        {
            Image im = multiChannelImage.Image;
            image = new HObject(new[] { im.WithChannels(new List<byte[]> { im.Channels[channel.I - 1] }) });
        }

        public static void AppendChannel(HObject multiChannelImage, HObject image, out HObject imageExtended)
        {
            Image im = multiChannelImage.Image;
            imageExtended = new HObject(new[] { im.WithChannels(im.Channels.Concat(image.Image.Channels).ToList()) });
        }

        // Domain pixels of channel 1 with minGray <= gray <= maxGray, one region per image.
        public static void Threshold(HObject image, out HObject region, HTuple minGray, HTuple maxGray)
        {
            double lo = minGray.D, hi = maxGray.D;
            region = new HObject(image.Items.OfType<Image>().Select(im =>
            {
                byte[] g = im.Channels[0];
                var runs = new List<Run>();
                foreach (Run r in im.Domain.Runs)
                {
                    int start = -1;
                    for (int c = r.A; c <= r.B + 1; c++)
                    {
                        bool inside = c <= r.B && g[r.R * im.Width + c] >= lo && g[r.R * im.Width + c] <= hi;
                        if (inside && start < 0) start = c;
                        if (!inside && start >= 0) { runs.Add(new Run(r.R, start, c - 1)); start = -1; }
                    }
                }
                return (Iconic)Region.FromRuns(runs);
            }));
        }

        public static void ReduceDomain(HObject image, HObject region, out HObject imageReduced)
        {
            Region keep = region.Regions.Aggregate(Region.FromRuns(new Run[0]), (u, r) => u.Union(r));
            imageReduced = new HObject(image.Items.OfType<Image>().Select(im => (Iconic)im.WithDomain(im.Domain.Intersect(keep))));
        }

        // gray * mult + add, rounded and clipped to the byte range.
        public static void ScaleImage(HObject image, out HObject imageScaled, HTuple mult, HTuple add)
        {
            double m = mult.D, a = add.D;
            byte[] table = Enumerable.Range(0, 256).Select(g => ToByte(g * m + a)).ToArray();
            imageScaled = new HObject(image.Items.OfType<Image>().Select(im =>
                (Iconic)im.WithChannels(im.Channels.Select(ch => ch.Select(g => table[g]).ToArray()).ToList())));
        }

        // Minimum, maximum and range of the gray values in region and domain (percent 0: nothing cut off).
        public static void MinMaxGray(HObject regions, HObject image, HTuple percent, out HTuple min, out HTuple max, out HTuple range)
        {
            // The percent argument is ignored here, so nothing is cut off; in HALCON a nonzero
            // percent trims that share of the histogram at both ends before taking min and max.
            Image im = image.Image;
            var grays = regions.Regions.SelectMany(region => region.Intersect(im.Domain).Runs)
                .SelectMany(r => Enumerable.Range(r.A, r.B - r.A + 1).Select(c => (double)im.Channels[0][r.R * im.Width + c])).ToList();
            min = grays.Count == 0 ? 0.0 : grays.Min();
            max = grays.Count == 0 ? 0.0 : grays.Max();
            range = max - min;
        }

        public static void PaintRegion(HObject region, HObject image, out HObject imageResult, HTuple grayval, HTuple type)
        {
            Image im = image.Image;
            // The type argument is ignored and every region is filled; in HALCON the "margin" type
            // paints only the region's border.
            byte value = ToByte(grayval.D);
            var channels = im.Channels.Select(ch => (byte[])ch.Clone()).ToList();
            foreach (Region reg in region.Regions)
                foreach (Run r in reg.Intersect(im.Full).Runs)
                    foreach (byte[] ch in channels)
                        for (int c = r.A; c <= r.B; c++) ch[r.R * im.Width + c] = value;
            imageResult = new HObject(new[] { im.WithChannels(channels) });
        }

        // Test read-back: gray values of channel 1.
        public static void GetGrayval(HObject image, HTuple row, HTuple column, out HTuple grayval)
        {
            Image im = image.Image;
            double[] rows = row.ToReals(), cols = column.ToReals();
            grayval = new HTuple(Enumerable.Range(0, rows.Length).Select(i =>
            {
                // Row and column are not checked separately: a column past the width reads from
                // the next row, whereas HALCON reports an error for points outside the image.
                return (object)(long)im.Channels[0][(int)rows[i] * im.Width + (int)cols[i]];
            }));
        }

        public static void GenMeasureRectangle2(HTuple row, HTuple column, HTuple phi, HTuple length1, HTuple length2,
            HTuple width, HTuple height, HTuple interpolation, out HTuple measureHandle)
        {
            // Width, height and interpolation are dropped here, and the sampling in MeasurePos
            // always takes the nearest pixel; in HALCON the interpolation mode chosen here
            // controls how the profile is sampled.
            measureHandle = new HTuple(new object[] { new Measure { Row = row.D, Column = column.D, Phi = phi.D, Length1 = length1.D, Length2 = length2.D } });
        }

        public static void CloseMeasure(HTuple measureHandle) { ((Measure)measureHandle.At(0)).Closed = true; }

        // Edges along the measure rectangle's axis (phi). The image's domain is ignored; samples outside the image
        // take the nearest border pixel. Amplitudes come from a Gaussian derivative scaled so that a step of height
        // h gives about h; edges are local maxima of |amplitude| >= threshold, refined by a parabola.
        public static void MeasurePos(HObject image, HTuple measureHandle, HTuple sigma, HTuple threshold, HTuple transition,
            HTuple select, out HTuple rowEdge, out HTuple columnEdge, out HTuple amplitude, out HTuple distance)
        {
            Image im = image.Image;
            var m = (Measure)measureHandle.At(0);
            if (m.Closed) throw new HalconException("MeasurePos: the measure handle was closed");
            double dr = -Math.Sin(m.Phi), dc = Math.Cos(m.Phi), s = sigma.D;
            int len = (int)Math.Floor(m.Length1), across = (int)Math.Floor(m.Length2), n = 2 * len + 1;
            var profile = new double[n];
            for (int t = -len; t <= len; t++)
            {
                double sum = 0;
                for (int k = -across; k <= across; k++)
                {
                    int r = (int)Math.Floor(m.Row + t * dr + k * dc + 0.5), c = (int)Math.Floor(m.Column + t * dc - k * dr + 0.5);
                    r = Math.Max(0, Math.Min(im.Height - 1, r));
                    c = Math.Max(0, Math.Min(im.Width - 1, c));
                    sum += im.Channels[0][r * im.Width + c];
                }
                profile[t + len] = sum / (2 * across + 1);
            }
            int kernel = Math.Max(1, (int)Math.Ceiling(4 * s));
            double norm = Enumerable.Range(1, kernel).Sum(k => k * Math.Exp(-k * k / (2 * s * s)));
            var amp = new double[n];
            for (int i = 0; i < n; i++)
                for (int k = -kernel; k <= kernel; k++)
                    amp[i] += profile[Math.Max(0, Math.Min(n - 1, i + k))] * k * Math.Exp(-k * k / (2 * s * s)) / norm;
            var positions = new List<double>();
            var amplitudes = new List<double>();
            string trans = (string)transition.At(0);
            for (int i = 0; i < n; i++)
            {
                double a = Math.Abs(amp[i]), left = i > 0 ? Math.Abs(amp[i - 1]) : 0, right = i < n - 1 ? Math.Abs(amp[i + 1]) : 0;
                if (a < threshold.D || a < left || a <= right) continue;
                if ((trans == "positive" && amp[i] < 0) || (trans == "negative" && amp[i] > 0)) continue;
                double curve = left - 2 * a + right;
                positions.Add(i - len + (curve < 0 ? 0.5 * (left - right) / curve : 0));
                amplitudes.Add(amp[i]);
            }
            string sel = (string)select.At(0);
            if (positions.Count > 1 && sel != "all")
            {
                int keep = sel == "first" ? 0 : positions.Count - 1;
                positions = new List<double> { positions[keep] };
                amplitudes = new List<double> { amplitudes[keep] };
            }
            rowEdge = HTuple.Reals(positions.Select(t => m.Row + t * dr));
            columnEdge = HTuple.Reals(positions.Select(t => m.Column + t * dc));
            amplitude = HTuple.Reals(amplitudes);
            distance = HTuple.Reals(positions.Skip(1).Select((t, i) => Math.Abs(t - positions[i])));
        }
    }
}

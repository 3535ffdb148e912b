// Stand-in for MVTec HALCON's regions (halcondotnet), written for SyriNex from its callers and
// HALCON's public operator reference: a set of integer pixels stored as runs per row.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HalconDotNet
{
    // Row R, columns A..B; also a row of a structuring element (row offset R, column offsets A..B).
    internal struct Run
    {
        internal int R, A, B;
        internal Run(int r, int a, int b) { R = r; A = a; B = b; }
    }

    internal sealed class Region : Iconic
    {
        internal readonly Run[] Runs;   // sorted by row, then column; disjoint and not touching within a row

        private Region(Run[] sortedRuns) { Runs = sortedRuns; }

        internal static Region FromRuns(IEnumerable<Run> runs)
        {
            var list = runs.Where(r => r.A <= r.B).ToList();
            list.Sort((x, y) => x.R != y.R ? x.R.CompareTo(y.R) : x.A.CompareTo(y.A));
            var merged = new List<Run>(list.Count);
            foreach (Run r in list)
            {
                int last = merged.Count - 1;
                if (last >= 0 && merged[last].R == r.R && r.A <= merged[last].B + 1)
                {
                    if (r.B > merged[last].B) merged[last] = new Run(r.R, merged[last].A, r.B);
                }
                else merged.Add(r);
            }
            return new Region(merged.ToArray());
        }

        internal static Region Rectangle(int row1, int col1, int row2, int col2)
        {
            return FromRuns(Enumerable.Range(row1, Math.Max(0, row2 - row1 + 1)).Select(r => new Run(r, col1, col2)));
        }

        internal long Area { get { return Runs.Sum(r => (long)(r.B - r.A + 1)); } }
        internal bool Empty { get { return Runs.Length == 0; } }
        internal int Row1 { get { return Runs[0].R; } }
        internal int Row2 { get { return Runs[Runs.Length - 1].R; } }
        internal int Col1 { get { return Runs.Min(r => r.A); } }
        internal int Col2 { get { return Runs.Max(r => r.B); } }

        internal Region Union(Region other) { return FromRuns(Runs.Concat(other.Runs)); }

        internal Region Intersect(Region other)
        {
            var result = new List<Run>();
            Run[] a = Runs, b = other.Runs;
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                Run x = a[i], y = b[j];
                if (x.R != y.R)
                {
                    if (x.R < y.R) i++; else j++;
                    continue;
                }
                int lo = Math.Max(x.A, y.A), hi = Math.Min(x.B, y.B);
                if (lo <= hi) result.Add(new Run(x.R, lo, hi));
                if (x.B < y.B) i++; else j++;
            }
            return new Region(result.ToArray());
        }

        internal Region Minus(Region other)
        {
            var result = new List<Run>();
            Run[] b = other.Runs;
            int j = 0;
            foreach (Run x in Runs)
            {
                while (j < b.Length && (b[j].R < x.R || (b[j].R == x.R && b[j].B < x.A))) j++;
                int cur = x.A;
                for (int k = j; k < b.Length && b[k].R == x.R && b[k].A <= x.B; k++)
                {
                    if (b[k].A > cur) result.Add(new Run(x.R, cur, b[k].A - 1));
                    cur = Math.Max(cur, b[k].B + 1);
                }
                if (cur <= x.B) result.Add(new Run(x.R, cur, x.B));
            }
            return new Region(result.ToArray());
        }

        // Structuring elements: a disc, and a width x height rectangle centered on the pixel.
        internal static Run[] Disc(double radius)
        {
            int n = (int)radius;
            return Enumerable.Range(-n, 2 * n + 1).Select(d =>
            {
                int half = (int)Math.Floor(Math.Sqrt(radius * radius - d * d));
                return new Run(d, -half, half);
            }).ToArray();
        }

        internal static Run[] Rect(int width, int height)
        {
            return Enumerable.Range(-(height - 1) / 2, height).Select(d => new Run(d, -(width - 1) / 2, width / 2)).ToArray();
        }

        internal Region Dilate(Run[] element)
        {
            return FromRuns(element.SelectMany(e => Runs.Select(r => new Run(r.R + e.R, r.A + e.A, r.B + e.B))));
        }

        // Pixels whose element, placed on them, lies inside the region: one shifted run set per element row.
        internal Region Erode(Run[] element)
        {
            Region result = this;
            foreach (Run e in element)
            {
                var fits = new Region(Runs.Where(r => r.B - r.A >= e.B - e.A)
                    .Select(r => new Run(r.R - e.R, r.A - e.A, r.B - e.B)).ToArray());
                result = ReferenceEquals(result, this) ? fits : result.Intersect(fits);
            }
            return result;
        }

        internal Region Opening(Run[] element) { return Erode(element).Dilate(element); }

        // Connected components (adjacency 1: 8-neighbourhood, 0: 4-neighbourhood), ordered by first pixel.
        internal List<Region> Components(int adjacency)
        {
            int n = Runs.Length;
            int[] parent = Enumerable.Range(0, n).ToArray();
            Func<int, int> find = x =>
            {
                while (parent[x] != x) x = parent[x] = parent[parent[x]];
                return x;
            };
            int prevStart = 0, prevEnd = 0, i = 0;
            while (i < n)
            {
                int start = i, row = Runs[i].R;
                while (i < n && Runs[i].R == row) i++;
                if (prevEnd > prevStart && Runs[prevStart].R == row - 1)
                {
                    int p = prevStart;
                    for (int k = start; k < i; k++)
                    {
                        while (p < prevEnd && Runs[p].B + adjacency < Runs[k].A) p++;
                        for (int q = p; q < prevEnd && Runs[q].A <= Runs[k].B + adjacency; q++)
                        {
                            int ra = find(q), rb = find(k);
                            if (ra != rb) parent[Math.Max(ra, rb)] = Math.Min(ra, rb);
                        }
                    }
                }
                prevStart = start;
                prevEnd = i;
            }
            var groups = new SortedDictionary<int, List<Run>>();
            for (int k = 0; k < n; k++)
            {
                int root = find(k);
                if (!groups.ContainsKey(root)) groups[root] = new List<Run>();
                groups[root].Add(Runs[k]);
            }
            return groups.Values.Select(g => new Region(g.ToArray())).ToList();
        }

        // Holes: background components inside the bounding box that do not touch its border.
        internal Region FillUp()
        {
            if (Empty) return this;
            int r1 = Row1, r2 = Row2, c1 = Col1, c2 = Col2;
            var holes = Rectangle(r1, c1, r2, c2).Minus(this).Components(0)
                .Where(h => !h.Runs.Any(r => r.R == r1 || r.R == r2 || r.A == c1 || r.B == c2));
            return FromRuns(Runs.Concat(holes.SelectMany(h => h.Runs)));
        }

        // Area, center and central second moments of the pixel centers.
        internal void Moments(out double area, out double row, out double col, out double mrr, out double mcc, out double mrc)
        {
            double n = 0, sr = 0, sc = 0, srr = 0, scc = 0, src = 0;
            Func<double, double> squares = x => x * (x + 1) * (2 * x + 1) / 6;   // sum of c^2 for c <= x
            foreach (Run r in Runs)
            {
                double k = r.B - r.A + 1, s1 = k * (r.A + r.B) / 2.0;
                n += k; sr += k * r.R; sc += s1;
                srr += k * (double)r.R * r.R; scc += squares(r.B) - squares(r.A - 1); src += r.R * s1;
            }
            area = n;
            row = n > 0 ? sr / n : 0;
            col = n > 0 ? sc / n : 0;
            mrr = n > 0 ? srr / n - row * row : 0;
            mcc = n > 0 ? scc / n - col * col : 0;
            mrc = n > 0 ? src / n - row * col : 0;
        }

        // 1 - |region xor rectangle| / area(rectangle), for the rectangle with the region's center, orientation and
        // second moments (pixels taken as unit squares, so a filled rectangle gives its own size back).
        internal double Rectangularity()
        {
            double area, row, col, mrr, mcc, mrc;
            Moments(out area, out row, out col, out mrr, out mcc, out mrc);
            if (area == 0) return 0;
            mrr += 1.0 / 12; mcc += 1.0 / 12;
            double t = Math.Sqrt((mrr - mcc) * (mrr - mcc) / 4 + mrc * mrc);
            double a = Math.Sqrt(3 * ((mrr + mcc) / 2 + t)), b = Math.Sqrt(3 * Math.Max(0, (mrr + mcc) / 2 - t));
            double theta = 0.5 * Math.Atan2(2 * mrc, mcc - mrr);
            double e1r = Math.Sin(theta), e1c = Math.Cos(theta), e2r = e1c, e2c = -e1r;
            double ext = a * Math.Abs(e1r) + b * Math.Abs(e2r);
            var runs = new List<Run>();
            for (int r = (int)Math.Ceiling(row - ext); r <= (int)Math.Floor(row + ext); r++)
            {
                double lo = double.NegativeInfinity, hi = double.PositiveInfinity;
                Clip((r - row) * e1r, e1c, a, ref lo, ref hi);
                Clip((r - row) * e2r, e2c, b, ref lo, ref hi);
                if (lo <= hi) runs.Add(new Run(r, (int)Math.Ceiling(col + lo - 1e-9), (int)Math.Floor(col + hi + 1e-9)));
            }
            Region rect = FromRuns(runs);
            double rectArea = rect.Area;
            if (rectArea == 0) return 0;
            double xor = area + rectArea - 2.0 * Intersect(rect).Area;
            return Math.Max(0, 1 - xor / rectArea);
        }

        // Narrows [lo, hi] to the x with |k0 + k * x| <= limit.
        private static void Clip(double k0, double k, double limit, ref double lo, ref double hi)
        {
            if (Math.Abs(k) < 1e-12)
            {
                if (Math.Abs(k0) > limit) { lo = 1; hi = 0; }
                return;
            }
            double x1 = (-limit - k0) / k, x2 = (limit - k0) / k;
            lo = Math.Max(lo, Math.Min(x1, x2));
            hi = Math.Min(hi, Math.Max(x1, x2));
        }

        // Minimum-area enclosing rectangle of the pixel centers: convex hull and rotating calipers.
        internal void SmallestRectangle2(out double row, out double col, out double phi, out double len1, out double len2)
        {
            row = col = phi = len1 = len2 = 0;
            if (Empty) return;
            var points = Runs.SelectMany(r => new[] { Tuple.Create((double)r.A, (double)r.R), Tuple.Create((double)r.B, (double)r.R) })
                .Distinct().OrderBy(p => p.Item1).ThenBy(p => p.Item2).ToList();
            var hull = new List<Tuple<double, double>>();
            Func<Tuple<double, double>, Tuple<double, double>, Tuple<double, double>, double> cross =
                (o, p, q) => (p.Item1 - o.Item1) * (q.Item2 - o.Item2) - (p.Item2 - o.Item2) * (q.Item1 - o.Item1);
            foreach (var pass in new[] { points, Enumerable.Reverse(points).ToList() })
            {
                int start = hull.Count;
                foreach (var p in pass)
                {
                    while (hull.Count >= start + 2 && cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0) hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }
            if (hull.Count == 0) hull.Add(points[0]);
            double best = double.PositiveInfinity;
            // Candidate directions: the column axis, then every hull edge.
            var directions = new List<Tuple<double, double>> { Tuple.Create(1.0, 0.0) };
            for (int i = 0; i < hull.Count; i++)
            {
                var p = hull[i]; var q = hull[(i + 1) % hull.Count];
                double len = Math.Sqrt((q.Item1 - p.Item1) * (q.Item1 - p.Item1) + (q.Item2 - p.Item2) * (q.Item2 - p.Item2));
                if (len > 0) directions.Add(Tuple.Create((q.Item1 - p.Item1) / len, (q.Item2 - p.Item2) / len));
            }
            foreach (var d in directions)
            {
                double ux = d.Item1, uy = d.Item2, vx = -uy, vy = ux;
                double minU = hull.Min(p => p.Item1 * ux + p.Item2 * uy), maxU = hull.Max(p => p.Item1 * ux + p.Item2 * uy);
                double minV = hull.Min(p => p.Item1 * vx + p.Item2 * vy), maxV = hull.Max(p => p.Item1 * vx + p.Item2 * vy);
                double area = (maxU - minU) * (maxV - minV);
                if (area >= best - 1e-9) continue;
                best = area;
                double mu = (minU + maxU) / 2, mv = (minV + maxV) / 2;
                col = mu * ux + mv * vx;
                row = mu * uy + mv * vy;
                len1 = (maxU - minU) / 2; len2 = (maxV - minV) / 2;
                phi = Math.Atan2(-uy, ux);
                if (len1 < len2)
                {
                    double l = len1; len1 = len2; len2 = l;
                    phi = Math.Atan2(-vy, vx);
                }
            }
            if (phi <= -Math.PI / 2 + 1e-12) phi += Math.PI;
            if (phi > Math.PI / 2 + 1e-12) phi -= Math.PI;
        }

        // Affine map (hom: 2x3 on (row, col), pixel corners at integers): each output pixel takes the source
        // pixel its center maps back to, so no holes appear.
        internal Region Transform(double[] hom)
        {
            if (Empty) return this;
            int r1 = Row1, r2 = Row2, c1 = Col1, c2 = Col2, w = c2 - c1 + 1;
            var mask = new bool[(r2 - r1 + 1) * w];
            foreach (Run r in Runs)
                for (int c = r.A; c <= r.B; c++) mask[(r.R - r1) * w + c - c1] = true;
            double minR = double.MaxValue, maxR = double.MinValue, minC = double.MaxValue, maxC = double.MinValue;
            foreach (int cr in new[] { r1, r2 + 1 })
                foreach (int cc in new[] { c1, c2 + 1 })
                {
                    double tr = hom[0] * cr + hom[1] * cc + hom[2], tc = hom[3] * cr + hom[4] * cc + hom[5];
                    minR = Math.Min(minR, tr); maxR = Math.Max(maxR, tr); minC = Math.Min(minC, tc); maxC = Math.Max(maxC, tc);
                }
            double[] inv = Invert(hom);
            var runs = new List<Run>();
            for (int r = (int)Math.Floor(minR) - 1; r <= (int)Math.Ceiling(maxR); r++)
            {
                int start = int.MinValue;
                for (int c = (int)Math.Floor(minC) - 1; c <= (int)Math.Ceiling(maxC) + 1; c++)
                {
                    int sr = (int)Math.Floor(inv[0] * (r + 0.5) + inv[1] * (c + 0.5) + inv[2]) - r1;
                    int sc = (int)Math.Floor(inv[3] * (r + 0.5) + inv[4] * (c + 0.5) + inv[5]) - c1;
                    bool inside = sr >= 0 && sr <= r2 - r1 && sc >= 0 && sc < w && mask[sr * w + sc];
                    if (inside && start == int.MinValue) start = c;
                    if (!inside && start != int.MinValue) { runs.Add(new Run(r, start, c - 1)); start = int.MinValue; }
                }
            }
            return FromRuns(runs);
        }

        internal static double[] Invert(double[] h)
        {
            double det = h[0] * h[4] - h[1] * h[3];
            return new[] { h[4] / det, -h[1] / det, (h[1] * h[5] - h[4] * h[2]) / det,
                           -h[3] / det, h[0] / det, (h[3] * h[2] - h[0] * h[5]) / det };
        }
    }
}

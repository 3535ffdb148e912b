// Stand-in for MVTec HALCON's HTuple (halcondotnet), written for SyriNex from its callers and
// HALCON's public operator reference: only the members the project calls, doing the real work.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HalconDotNet
{
    public class HalconException : Exception
    {
        public HalconException(string message) : base(message) { }
    }

    // A tuple of control values: long (integer), double (real), string or a handle object.
    public class HTuple
    {
        internal readonly List<object> Items;

        public HTuple() { Items = new List<object>(); }
        public HTuple(HTuple t) { Items = new List<object>(t.Items); }
        internal HTuple(IEnumerable<object> items) { Items = new List<object>(items); }

        public static implicit operator HTuple(int v) { return new HTuple(new object[] { (long)v }); }
        public static implicit operator HTuple(double v) { return new HTuple(new object[] { v }); }
        public static implicit operator HTuple(string v) { return new HTuple(new object[] { v }); }
        public static implicit operator HTuple(IntPtr v) { return new HTuple(new object[] { (long)v }); }
        public static explicit operator int(HTuple t) { return t.I; }

        internal int Length { get { return Items.Count; } }
        internal static HTuple Reals(IEnumerable<double> v) { return new HTuple(v.Select(x => (object)x)); }

        internal object At(int i)
        {
            if (i < 0 || i >= Items.Count)
                throw new HalconException("HTuple: index " + i + " out of range (length " + Items.Count + ")");
            return Items[i];
        }

        internal double Real(int i)
        {
            object o = At(i);
            if (o is long) return (long)o;
            if (o is double) return (double)o;
            throw new HalconException("HTuple: element " + i + " is not a number");
        }

        internal double[] ToReals() { return Enumerable.Range(0, Length).Select(Real).ToArray(); }

        public double D { get { return Real(0); } }
        public int I { get { object o = At(0); return o is long ? (int)(long)o : (int)Real(0); } }

        public HTuple this[int index]
        {
            get { return new HTuple(new[] { At(index) }); }
            set { Set(index, value); }
        }

        public HTuple this[HTuple index]
        {
            get { return TupleSelect(index); }
            set { foreach (object i in index.Items) Set((int)(long)i, value); }
        }

        private void Set(int index, HTuple value)
        {
            object v = value.At(0);
            if (index == Items.Count) Items.Add(v);
            else { At(index); Items[index] = v; }
        }

        public HTuple Clone() { return new HTuple(this); }

        // The for-loop test of exported HDevelop code.
        public bool Continue(HTuple end, HTuple step)
        {
            return step.D > 0 ? D <= end.D : D >= end.D;
        }

        // Element-wise arithmetic with broadcasting of one-element tuples.
        private static HTuple Map(HTuple a, HTuple b, Func<long, long, long> onInt, Func<double, double, double> onReal)
        {
            if (a.Length == 0 || b.Length == 0) return new HTuple();
            if (a.Length != b.Length && a.Length != 1 && b.Length != 1)
                throw new HalconException("HTuple: operands of different length");
            int n = Math.Max(a.Length, b.Length);
            var r = new List<object>(n);
            for (int i = 0; i < n; i++)
            {
                object x = a.At(a.Length == 1 ? 0 : i), y = b.At(b.Length == 1 ? 0 : i);
                if (x is long && y is long) r.Add(onInt((long)x, (long)y));
                else r.Add(onReal(a.Real(a.Length == 1 ? 0 : i), b.Real(b.Length == 1 ? 0 : i)));
            }
            return new HTuple(r);
        }

        private HTuple MapReal(Func<double, double> f) { return Reals(ToReals().Select(f)); }

        public static HTuple operator +(HTuple a, HTuple b) { return Map(a, b, (x, y) => x + y, (x, y) => x + y); }
        public static HTuple operator -(HTuple a, HTuple b) { return Map(a, b, (x, y) => x - y, (x, y) => x - y); }
        public static HTuple operator *(HTuple a, HTuple b) { return Map(a, b, (x, y) => x * y, (x, y) => x * y); }
        public static HTuple operator /(HTuple a, HTuple b)
        {
            return Map(a, b, (x, y) =>
            {
                if (y == 0) throw new HalconException("HTuple: division by zero");
                return x / y;
            }, (x, y) => x / y);
        }
        public static HTuple operator -(HTuple a) { return Map(0, a, (x, y) => x - y, (x, y) => x - y); }

        public HTuple TupleAdd(HTuple b) { return this + b; }

        // Whole-tuple comparison: numbers numerically, strings ordinally; 1 or 0.
        private static int Compare(object x, object y)
        {
            bool xs = x is string, ys = y is string;
            if (xs && ys) return string.CompareOrdinal((string)x, (string)y);
            if (xs || ys) return xs ? 1 : -1;
            double dx = x is long ? (long)x : (double)x, dy = y is long ? (long)y : (double)y;
            return dx.CompareTo(dy);
        }

        private int CompareTo(HTuple b)
        {
            for (int i = 0; i < Math.Min(Length, b.Length); i++)
            {
                int c = Compare(Items[i], b.Items[i]);
                if (c != 0) return c;
            }
            return Length.CompareTo(b.Length);
        }

        private static HTuple Bool(bool v) { return v ? 1 : 0; }
        public HTuple TupleEqual(HTuple b) { return Bool(CompareTo(b) == 0); }
        public HTuple TupleNotEqual(HTuple b) { return Bool(CompareTo(b) != 0); }
        public HTuple TupleLess(HTuple b) { return Bool(CompareTo(b) < 0); }
        public HTuple TupleLessEqual(HTuple b) { return Bool(CompareTo(b) <= 0); }
        public HTuple TupleGreater(HTuple b) { return Bool(CompareTo(b) > 0); }
        public HTuple TupleGreaterEqual(HTuple b) { return Bool(CompareTo(b) >= 0); }
        public HTuple TupleAnd(HTuple b) { return Map(this, b, (x, y) => x != 0 && y != 0 ? 1 : 0, (x, y) => x != 0 && y != 0 ? 1 : 0); }
        public HTuple TupleOr(HTuple b) { return Map(this, b, (x, y) => x != 0 || y != 0 ? 1 : 0, (x, y) => x != 0 || y != 0 ? 1 : 0); }

        public HTuple TupleSelect(HTuple index) { return new HTuple(index.ToReals().Select(i => At((int)i))); }
        public HTuple TupleConcat(HTuple b) { return new HTuple(Items.Concat(b.Items)); }
        public HTuple TupleLength() { return Length; }

        // Indices of all occurrences of the (one-element) value; [-1] when none, empty for an empty tuple.
        public HTuple TupleFind(HTuple value)
        {
            if (Length == 0) return new HTuple();
            var found = Enumerable.Range(0, Length).Where(i => Compare(Items[i], value.At(0)) == 0).Select(i => (object)(long)i).ToList();
            return found.Count == 0 ? -1 : new HTuple(found);
        }

        public HTuple TupleAbs() { return new HTuple(Items.Select(o => o is long ? (object)Math.Abs((long)o) : Math.Abs((double)o))); }
        public HTuple TupleSin() { return MapReal(Math.Sin); }
        public HTuple TupleCos() { return MapReal(Math.Cos); }
        public HTuple TupleRad() { return MapReal(x => x * Math.PI / 180.0); }
        public HTuple TupleReal() { return MapReal(x => x); }
        public HTuple TupleInt() { return new HTuple(ToReals().Select(x => (object)(long)Math.Truncate(x))); }
        public HTuple TupleMin() { At(0); return new HTuple(new[] { Items.Aggregate((x, y) => Compare(y, x) < 0 ? y : x) }); }
        public HTuple TupleMax() { At(0); return new HTuple(new[] { Items.Aggregate((x, y) => Compare(y, x) > 0 ? y : x) }); }
    }
}

// Stand-in for MVTec HALCON's HObject (halcondotnet), written for SyriNex from its callers and
// HALCON's public operator reference: a tuple of iconic objects (images, regions, XLD contours).
using System;
using System.Collections.Generic;
using System.Linq;

namespace HalconDotNet
{
    public class HObject : IDisposable
    {
        internal List<Iconic> Items;

        internal HObject(IEnumerable<Iconic> items) { Items = items.ToList(); }

        // Objects index .. index + num - 1 (1-based); num -1 takes all to the end; an empty object copies as empty.
        public HObject CopyObj(int index, int numObj)
        {
            return new HObject(Items.Skip(index - 1).Take(numObj < 0 ? Items.Count : numObj));
        }

        public void Dispose() { Items = new List<Iconic>(); }

        // Regions of the object; an image stands for its domain.
        internal IEnumerable<Region> Regions { get { return Items.Select(o => o as Region ?? ((Image)o).Domain); } }
        internal Image Image { get { return Items.OfType<Image>().First(); } }
    }

    internal abstract class Iconic { }

    internal sealed class Contour : Iconic
    {
        internal readonly double[] Rows, Cols;
        internal Contour(double[] rows, double[] cols) { Rows = rows; Cols = cols; }
    }

    internal sealed class Image : Iconic
    {
        internal readonly int Width, Height;
        internal readonly List<byte[]> Channels;   // row-major Width * Height bytes each
        internal readonly Region Domain;

        internal Image(int width, int height, List<byte[]> channels, Region domain)
        {
            Width = width; Height = height; Channels = channels; Domain = domain;
        }

        internal Region Full { get { return Region.Rectangle(0, 0, Height - 1, Width - 1); } }
        internal Image WithDomain(Region domain) { return new Image(Width, Height, Channels, domain.Intersect(Full)); }
        internal Image WithChannels(List<byte[]> channels) { return new Image(Width, Height, channels, Domain); }
    }
}

// Stand-in for the BetterImageProcessorQuantization library, which NuGet does not serve here: an
// octree colour quantizer that turns any picture into an 8-bit indexed Bitmap of at most maxColors
// colours, for GIF saves.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BetterImageProcessorQuantization
{
    public class OctreeQuantizer
    {
        private readonly int _maxColors;
        private readonly int _maxColorBits;

        public OctreeQuantizer(int maxColors, int maxColorBits)
        {
            _maxColors = maxColors;
            _maxColorBits = maxColorBits;
        }

        public Bitmap Quantize(Image source)
        {
            int width = source.Width, height = source.Height;
            int[] argb = new int[width * height];
            using (Bitmap copy = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(copy))
                    g.DrawImage(source, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                BitmapData data = copy.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, argb, y * width, width);
                copy.UnlockBits(data);
            }

            Tree tree = new Tree(_maxColorBits);
            foreach (int pixel in argb)
                tree.Add(pixel);
            while (tree.Leaves > _maxColors)
                tree.Reduce();
            List<Color> colours = tree.Palette();

            Bitmap result = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            ColorPalette palette = result.Palette;
            for (int i = 0; i < palette.Entries.Length; i++)
                palette.Entries[i] = i < colours.Count ? colours[i] : Color.Black;
            result.Palette = palette;

            BitmapData target = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            byte[] row = new byte[width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                    row[x] = (byte)tree.IndexOf(argb[y * width + x]);
                Marshal.Copy(row, 0, target.Scan0 + y * target.Stride, width);
            }
            result.UnlockBits(target);
            return result;
        }

        private class Node
        {
            public Node[] Children = new Node[8];
            public bool Leaf;
            public int Count, Red, Green, Blue, Index;
        }

        private class Tree
        {
            private readonly int _depth;
            private readonly Node _root = new Node();
            private readonly List<Node>[] _reducible;
            public int Leaves;

            public Tree(int depth)
            {
                _depth = depth;
                _reducible = new List<Node>[depth];
                for (int i = 0; i < depth; i++)
                    _reducible[i] = new List<Node>();
            }

            private static int Child(int argb, int level)
            {
                int shift = 7 - level;
                return (((argb >> (16 + shift)) & 1) << 2) | (((argb >> (8 + shift)) & 1) << 1) | ((argb >> shift) & 1);
            }

            public void Add(int argb)
            {
                Node node = _root;
                for (int level = 0; !node.Leaf; level++)
                {
                    if (level == _depth)
                    {
                        node.Leaf = true;
                        Leaves++;
                        break;
                    }
                    int i = Child(argb, level);
                    if (node.Children[i] == null)
                    {
                        node.Children[i] = new Node();
                        if (level + 1 < _depth)
                            _reducible[level + 1].Add(node.Children[i]);
                    }
                    node = node.Children[i];
                }
                node.Count++;
                node.Red += (argb >> 16) & 0xFF;
                node.Green += (argb >> 8) & 0xFF;
                node.Blue += argb & 0xFF;
            }

            /// <summary>Folds the children of the deepest reducible node into it.</summary>
            public void Reduce()
            {
                int level = _depth - 1;
                while (level > 0 && _reducible[level].Count == 0)
                    level--;
                List<Node> nodes = _reducible[level];
                Node node = nodes[nodes.Count - 1];
                nodes.RemoveAt(nodes.Count - 1);
                int merged = 0;
                for (int i = 0; i < 8; i++)
                {
                    Node child = node.Children[i];
                    if (child == null)
                        continue;
                    node.Count += child.Count;
                    node.Red += child.Red;
                    node.Green += child.Green;
                    node.Blue += child.Blue;
                    if (child.Leaf)
                        merged++;
                    node.Children[i] = null;
                }
                node.Leaf = true;
                Leaves += 1 - merged;
            }

            public List<Color> Palette()
            {
                List<Color> colours = new List<Color>();
                Collect(_root, colours);
                return colours;
            }

            private void Collect(Node node, List<Color> colours)
            {
                if (node.Leaf)
                {
                    node.Index = colours.Count;
                    colours.Add(Color.FromArgb(node.Red / node.Count, node.Green / node.Count, node.Blue / node.Count));
                    return;
                }
                foreach (Node child in node.Children)
                    if (child != null)
                        Collect(child, colours);
            }

            public int IndexOf(int argb)
            {
                Node node = _root;
                for (int level = 0; !node.Leaf; level++)
                    node = node.Children[Child(argb, level)];
                return node.Index;
            }
        }
    }
}

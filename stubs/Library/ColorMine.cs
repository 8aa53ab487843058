// Stand-in for the ColorMine colour library, which NuGet does not serve here: the RGB colour,
// its conversion to CIE L*a*b* through XYZ (sRGB, D65 white) and the CIE76 distance.
using System;
using ColorMine.ColorSpaces.Conversions;

namespace ColorMine.ColorSpaces
{
    /// <summary>
    /// Only ToLab is declared here, unlike ColorMine's IColorSpace, which declares Initialize,
    /// ToRgb, To&lt;T&gt; and Compare.
    /// </summary>
    public interface IColorSpace
    {
        Lab ToLab();
    }

    public interface IColorSpaceComparison
    {
        double Compare(IColorSpace a, IColorSpace b);
    }

    public class Rgb : IColorSpace
    {
        public double R { get; set; }
        public double G { get; set; }
        public double B { get; set; }

        public Lab ToLab()
        {
            return LabConverter.ToLab(this);
        }

        public double Compare(IColorSpace other, IColorSpaceComparison comparison)
        {
            return comparison.Compare(this, other);
        }
    }

    public class Lab : IColorSpace
    {
        public double L { get; set; }
        public double A { get; set; }
        public double B { get; set; }

        public Lab ToLab()
        {
            return this;
        }
    }
}

namespace ColorMine.ColorSpaces.Conversions
{
    public static class LabConverter
    {
        // D65 reference white, XYZ scaled to 100.
        private const double WhiteX = 95.047, WhiteY = 100.000, WhiteZ = 108.883;

        public static Lab ToLab(Rgb rgb)
        {
            double r = Linear(rgb.R), g = Linear(rgb.G), b = Linear(rgb.B);
            double x = (r * 0.4124 + g * 0.3576 + b * 0.1805) * 100;
            double y = (r * 0.2126 + g * 0.7152 + b * 0.0722) * 100;
            double z = (r * 0.0193 + g * 0.1192 + b * 0.9505) * 100;
            double fx = Pivot(x / WhiteX), fy = Pivot(y / WhiteY), fz = Pivot(z / WhiteZ);
            return new Lab { L = 116 * fy - 16, A = 500 * (fx - fy), B = 200 * (fy - fz) };
        }

        private static double Linear(double channel)
        {
            double c = channel / 255.0;
            return c > 0.04045 ? Math.Pow((c + 0.055) / 1.055, 2.4) : c / 12.92;
        }

        private static double Pivot(double n)
        {
            return n > 216.0 / 24389 ? Math.Pow(n, 1.0 / 3) : (24389.0 / 27 * n + 16) / 116;
        }
    }
}

namespace ColorMine.ColorSpaces.Comparisons
{
    /// <summary>CIE76: the Euclidean distance of the two colours in L*a*b*.</summary>
    public class Cie1976Comparison : IColorSpaceComparison
    {
        public double Compare(IColorSpace a, IColorSpace b)
        {
            Lab x = a.ToLab(), y = b.ToLab();
            return Math.Sqrt((x.L - y.L) * (x.L - y.L) + (x.A - y.A) * (x.A - y.A) + (x.B - y.B) * (x.B - y.B));
        }
    }
}

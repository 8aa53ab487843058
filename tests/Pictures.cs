using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>Pictures that the tests make and read back, with System.Drawing.</summary>
public static class Pictures
{
    /// <summary>A fresh, empty folder under /tmp for one test.</summary>
    public static string Folder(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "downloadphoto-tests", name);
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Saves a w x h picture of background with subject filled in subjectColour.</summary>
    public static string Save(string path, int w, int h, Color background, Rectangle subject = default(Rectangle), Color subjectColour = default(Color))
    {
        using (Bitmap b = new Bitmap(w, h))
        {
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(background);
                using (Brush brush = new SolidBrush(subjectColour))
                    g.FillRectangle(brush, subject);
            }
            Write(b, path, 100);
        }
        return path;
    }

    /// <summary>A grey picture with random noise of the given amplitude, as JPEG at quality 100.</summary>
    public static string Noise(string path, int w, int h, int amplitude, int seed = 1)
    {
        Random random = new Random(seed);
        using (Bitmap b = new Bitmap(w, h, PixelFormat.Format24bppRgb))
        {
            BitmapData data = b.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            byte[] row = new byte[w * 3];
            for (int y = 0; y < h; y++)
            {
                for (int i = 0; i < row.Length; i++)
                    row[i] = (byte)(128 + random.Next(-amplitude, amplitude + 1));
                System.Runtime.InteropServices.Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            b.UnlockBits(data);
            Write(b, path, 100);
        }
        return path;
    }

    private static void Write(Image image, string path, long quality)
    {
        path = Path.GetFullPath(path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        if (path.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
        {
            image.Save(path, ImageFormat.Png);
            return;
        }
        EncoderParameters parameters = new EncoderParameters(1);
        parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
        image.Save(path, Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.MimeType == "image/jpeg"), parameters);
    }

    public static Size SizeOf(string path)
    {
        using (Image image = Image.FromFile(Path.GetFullPath(path)))
            return image.Size;
    }

    public static Color Pixel(string path, int x, int y)
    {
        using (Bitmap b = new Bitmap(Path.GetFullPath(path)))
            return b.GetPixel(x, y);
    }

    /// <summary>True when the two colours differ by at most tolerance in each channel (JPEG noise).</summary>
    public static bool Near(Color expected, Color actual, int tolerance = 24)
    {
        return Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance && Math.Abs(expected.B - actual.B) <= tolerance;
    }
}

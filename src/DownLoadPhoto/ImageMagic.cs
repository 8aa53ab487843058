/*
 * Makes JPEG thumbnails and JPEG copies of images, using Magick.NET for encoding and GDI+ for
 * cropping. ThumbnailWithImageMagick works out target sizes and crop offsets from the chosen
 * ImgThumbnailType. The WH, W and H modes resize directly with ImageMagick. Cut mode first draws a
 * centred crop onto a GDI+ bitmap and then encodes that bitmap. Every in-memory Bitmap reaches
 * ImageMagick through FromBitmap's PNG round trip, and the other methods convert, losslessly
 * recompress or save images with a given quality and optional DPI.
 */
using System;
using System.IO;
using ImageMagick;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
namespace DownLoadPhoto
{
    /// <summary>
    /// Shared through the lazily created Instance; the class holds no per-call state, so one object
    /// serves every caller.
    /// </summary>
    public class ImageMagic
    {
        private static ImageMagic instance = null;
        private static readonly object padlock = new object();

        public static ImageMagic Instance 
        {
            get
            {
                // The lock is taken on every read, so concurrent first reads still create only one
                // instance.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new ImageMagic();
                    }
                    return instance;
                }
            }
        }
        public enum ImgThumbnailType
        {
            WH = 0, //指定高宽缩放（有变形）  
            W = 1, //指定宽，高按比例  
            H = 2, //指定高，宽按比例 
            Cut = 3 //指定高宽裁减（不变形） 
        }
        /// <summary>
        /// Returns false when the resize, encode or write fails inside the try blocks, but
        /// Image.FromFile in Cut mode and the source load and Bitmap allocation before the else
        /// branch's try are not covered, so their exceptions reach the caller; flag is the JPEG
        /// quality and dpix/dpiy are applied only when isSetResolution is true.
        /// </summary>
        public bool ThumbnailWithImageMagick
                (string sFile, string dFile, int height, int width, int flag, ImgThumbnailType type, bool isSetResolution, float dpix, float dpiy)
        {
            sFile = Path.GetFullPath(sFile);
            dFile = Path.GetFullPath(dFile);
            int resizeWidth = width;
            int resizeHeight = height;
            int x = 0;
            int y = 0;
            // Set for WH, W and H so they take the ImageMagick resize path; Cut and any other
            // value leave it false and go through the GDI+ crop branch.
            bool flage = false;
            switch (type)
            {
                case ImgThumbnailType.WH:
                    {
                        flage = true;
                    }
                    break;
                case ImgThumbnailType.W:
                    {
                        // A zero side in MagickGeometry makes ImageMagick derive that side from
                        // the source's aspect ratio.
                        resizeHeight = 0;
                        flage = true;
                    }
                    break;
                case ImgThumbnailType.H:
                    {
                        resizeWidth = 0;
                        flage = true;
                    }
                    break;
                case ImgThumbnailType.Cut:
                    {
                        Image image = Image.FromFile(sFile);
                        int rw = image.Width;
                        int rh = image.Height;
                        // Chooses the crop that matches the target ratio. For a 1000x400 source
                        // and a 200x100 target, 2.5 > 2, so rw = 400*200/100 = 800 and x =
                        // (1000-800)/2 = 100, trimming the left and right sides.
                        if ((double)image.Width / (double)image.Height > (double)resizeWidth / (double)resizeHeight)
                        {
                            rh = image.Height;
                            rw = image.Height * resizeWidth / resizeHeight;
                            y = 0;
                            x = (image.Width - rw) / 2;
                        }
                        else
                        {
                            rw = image.Width;
                            // For an 800x600 source and a 200x100 target, 1.33 is not above 2, so
                            // rh = 800*100/200 = 400 and y = (600-400)/2 = 100, trimming the top
                            // and bottom.
                            rh = image.Width * height / resizeWidth;
                            x = 0;
                            y = (image.Height - rh) / 2;
                        }
                        // Only x and y leave this block; the file is released here so the drawing
                        // branch can open it again.
                        image.Dispose();
                        image = null;
                    }
                    break;
                default:
                    break;
            }
            if (flage)
            {
                try
                {
                    using (MagickImage image = new MagickImage(sFile))
                    {
                        // In WH mode both sides are non-zero and the picture is stretched to
                        // them; W and H keep the ratio.
                        MagickGeometry size = new MagickGeometry((uint)resizeWidth, (uint)resizeHeight);
                        size.IgnoreAspectRatio = type == ImgThumbnailType.WH;
                        image.Resize(size);
                        image.Format = MagickFormat.Jpeg;
                        image.Quality = (uint)flag;
                        if (System.IO.File.Exists(dFile))
                            System.IO.File.Delete(dFile);
                        if (isSetResolution)
                        {
                            image.Density = new Density(dpix, dpiy);
                        }
                        image.Write(dFile);
                    }
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            else
            {
                //image是原图片 ，原图片要按照新的width ,height截取。 首先读取原图片得到原图的宽高 
                Image srcImage = Image.FromFile(sFile);
                //新建一个画板 
                Bitmap bitmap = new Bitmap(resizeWidth, resizeHeight);
                try
                {
                    //新建一个绘图区域
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        ////设置图片滤镜 
                        ImageAttributes imgAttr = new ImageAttributes();
                        // Mirrored tiling makes bicubic sampling near the source edges read
                        // reflected pixels instead of empty ones, which keeps the thumbnail border
                        // from darkening.
                        imgAttr.SetWrapMode(WrapMode.TileFlipXY);

                        //制除画板锯齿显示 
                        imgAttr.SetNoOp();
                        //围栏不设锯齿 
                        graphics.CompositingQuality = CompositingQuality.HighQuality;
                        //图片转变平滑度 
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        //整体缩变平滑度 
                        graphics.SmoothingMode = SmoothingMode.HighQuality;
                        graphics.Clear(Color.Transparent);   
                        //将真正的图片画在画板对应的矩形区域上 
                        graphics.DrawImage(srcImage, new Rectangle(0, 0, resizeWidth, resizeHeight),
                        x, y, srcImage.Width - 2 * x, srcImage.Height - 2 * y, GraphicsUnit.Pixel, imgAttr);
                        imgAttr.Dispose();
                    }
                    //此方法顺利保存图片 
                    using (MagickImage image = FromBitmap(bitmap))
                    {
                        image.Format = MagickFormat.Jpeg;
                        image.Quality = (uint)flag;
                        if (isSetResolution)
                        {
                            image.Density = new Density(dpix, dpiy);
                        }
                        if (System.IO.File.Exists(dFile))
                            System.IO.File.Delete(dFile);
                        image.Write(dFile);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    // The finally block releases both GDI+ objects whether encoding succeeded or
                    // failed, including on the early return false.
                    srcImage.Dispose();
                    bitmap.Dispose();
                    srcImage = null;
                    bitmap = null;
                }

            }
            // Reached only when the chosen branch wrote dFile without an exception.
            return true;
        }

        /// <summary>
        /// Magick.NET 14 has no MagickImage(Bitmap): the bitmap is handed over as PNG.
        /// </summary>
        internal static MagickImage FromBitmap(Image img)
        {
            // Saving as PNG passes the pixels over losslessly. MagickImage decodes the stream in
            // its constructor, so disposing the stream afterwards does not affect the returned
            // image.
            using (MemoryStream ms = new MemoryStream())
            {
                img.Save(ms, ImageFormat.Png);
                // Save leaves the stream positioned at its end, so it is rewound before
                // ImageMagick reads it.
                ms.Position = 0;
                return new MagickImage(ms);
            }
        }

        public void ConvertImage(string frompic, string topic, int quality = 100)
        {
            using (MagickImage image = new MagickImage(Path.GetFullPath(frompic)))
            {
                image.Format = MagickFormat.Jpeg;
                // Passing -1 skips the assignment and leaves the quality ImageMagick would pick
                // for the image.
                if (quality != -1)
                    image.Quality = (uint)quality;
                image.Write(Path.GetFullPath(topic));
            }
        }

        /// <summary>
        /// 优化JPG
        /// </summary>
        /// <param name="picPath">jpg文件完整路径</param>
        public void OptimizerImage(string picPath)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(picPath);
            ImageOptimizer optimizer = new ImageOptimizer();
            optimizer.OptimalCompression = true;
            // The file at picPath is rewritten in place, and only with encoding changes that do
            // not alter pixels.
            optimizer.LosslessCompress(file);
            // Refreshes the FileInfo so properties read from it, such as Length, reflect the
            // rewritten file.
            file.Refresh(); 
        }
        /// <summary>
        /// ImageMagick Library
        /// </summary>
        /// <param name="img"></param>
        /// <param name="destPath"></param>
        public void SaveJepgWithIMDPI(System.Drawing.Image img, string destPath, float dpix, float dpiy)
        {
            // Copying into a new Bitmap leaves the caller's img open and owned by the caller; only
            // the copy is disposed below.
            Bitmap bmp = new Bitmap(img);
            using (MagickImage image = FromBitmap(bmp))
            {
                image.Format = MagickFormat.Jpeg;
                image.Quality = 100;
                image.Density = new Density(dpix, dpiy);
                if (File.Exists(destPath))
                    File.Delete(destPath);
                image.Write(Path.GetFullPath(destPath));
            }
            bmp.Dispose();
            bmp = null;
        }
        /// <summary>
        /// ImageMagick Library
        /// </summary>
        /// <param name="img"></param>
        /// <param name="destPath"></param>
        public void SaveJepgWithIM(System.Drawing.Image img, string destPath)
        {
            // Uses the highest JPEG quality, 100.
            SaveJepgWithIM(img, destPath, 100);
        }
        /// <summary>
        /// ImageMagick Library
        /// </summary>
        /// <param name="img"></param>
        /// <param name="destPath"></param>
        public void SaveJepgWithIM(System.Drawing.Image img, string destPath, int quality)
        {
            // As in the DPI overload, the caller's image is copied, so the caller still owns and
            // must dispose img.
            Bitmap bmp = new Bitmap(img);
            using (MagickImage image = FromBitmap(bmp))
            {
                image.Format = MagickFormat.Jpeg;
                image.Quality = (uint)quality;
                if (File.Exists(destPath))
                    File.Delete(destPath);
                image.Write(Path.GetFullPath(destPath));
            }
            bmp.Dispose();
            bmp = null;
        }
        /// <summary>
        /// ImageMagick Library
        /// </summary>
        /// <param name="img"></param>
        /// <param name="destPath"></param>
        public void SaveJepgWithIM(System.Drawing.Bitmap bmp, string destPath, int flag)
        {
            // Unlike the Image overloads, this one encodes the caller's Bitmap directly.
            using (MagickImage image = FromBitmap(bmp))
            {
                image.Format = MagickFormat.Jpeg;
                image.Quality = (uint)flag;
                if (File.Exists(destPath))
                    File.Delete(destPath);
                image.Write(Path.GetFullPath(destPath));
            }
            // The caller's bitmap is disposed here, so it must not be used after this call.
            bmp.Dispose();
            bmp = null;
        }
    }
}

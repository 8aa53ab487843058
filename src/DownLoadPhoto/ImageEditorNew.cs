/*
 * Rewrites image files at a new size. Each Edit overload resolves the source path, returns
 * silently when no file is found, and optionally backs up the original. It then centre-crops the
 * image to the target aspect, scales it, optionally sharpens it and stretches a watermark over it,
 * and saves it by destination extension. SaveImage writes .gif through the shared octree quantizer
 * and .jpg through ImageMagic.Instance; any other extension writes nothing and raises no error.
 * Some helpers dispose the image they are given, which is why callers often pass a new Bitmap
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Drawing2D;
using BetterImageProcessorQuantization;
using ImageMagick;
using System.Configuration;


namespace DownLoadPhoto
{
    public class ImageEditorNew
    {
        #region 声明
        /// <summary>
        /// Supported formats, gif before jpg. GetExistsFileName tries fallback extensions in this
        /// order, and SaveImage matches only these two extensions.
        /// </summary>
        private List<PictureFormat> _ListFormat;
        /// <summary>
        /// Shared by every GIF save of this instance; it reduces the picture to a palette before
        /// the GIF encoder runs.
        /// </summary>
        private OctreeQuantizer octreeQuantizer;

        public ImageEditorNew()
        {
            _ListFormat = new List<PictureFormat>();
            _ListFormat.Add(new PictureFormat(ImageFormat.Gif, ".gif", "image/gif"));
            _ListFormat.Add(new PictureFormat(ImageFormat.Jpeg, ".jpg", "image/jpeg"));
            octreeQuantizer = new OctreeQuantizer(255, 8);
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 编辑图片
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void Edit(string srcPath, int width, int height, Boolean backup)
        {
            // The result overwrites the source path.
            srcPath = GetExistsFileName(srcPath);

            if (!File.Exists(srcPath)) return;
            if (backup) BackupImage(srcPath);

            using (Image img1 = Image.FromFile(srcPath))
            {
                using (Image image = CutAndResize(img1, width, height))
                {
                    // The image loaded by FromFile keeps its file open, so it is released here
                    // before SaveImage writes to that same path. The enclosing using disposing it
                    // again does no harm.
                    img1.Dispose();
                    SaveImage(image, srcPath);
                }
            }
        }
        /// <summary>
        /// 编辑图片
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="tagPath"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void Edit(string srcPath, string tagPath, int width, int height, Boolean backup)
        {
            // Writes the result to tagPath and leaves the source file untouched.
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath)) return;
            if (backup) BackupImage(srcPath);
            using (Image img1 = Image.FromFile(srcPath))
            {
                using (Image image = CutAndResize(img1, width, height))
                {
                    SaveImage(image, tagPath);
                }
            }
        }

        public void Edit(string srcPath, string tagPath, int width, int height, Boolean backup, Boolean sharpen)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath)) return;
            if (backup) BackupImage(srcPath);

            // The "precision" app setting supplies the save quality. A missing key makes this line
            // throw, after any backup has been made.
            long precision = long.Parse(ConfigurationManager.AppSettings["precision"].ToString());

            // Passing false ignores colour-management data embedded in the file.
            using (Image img1 = Image.FromFile(srcPath,false))
            {               
                // The three-argument CutAndResize disposes its input unless it returns a clone, so
                // it is given a copy rather than img1.
                using (Image image = CutAndResize(new Bitmap(img1), width, height))
                {
                    if (sharpen)
                    {
                        // KiSharpen returns a new bitmap and leaves its input as it is.
                        using (Image image3 = KiSharpen(new Bitmap(image), 1))
                        {
                            // SaveImage with a quality disposes the image it is given, so neither
                            // image3 nor image may be used after a save.
                            SaveImage(image3, tagPath,precision);
                            image3.Dispose();
                        }
                    }
                    else
                    {
                        SaveImage(image, tagPath, precision);
                    }
                    image.Dispose();
                }
                img1.Dispose();
            }
        }

        /// <summary>
        /// Follows the same steps as the sharpen overload, then stretches the watermark file over
        /// the full width by height and saves with quality 100 for GIF. JPEG goes through
        /// ImageMagic without a quality argument.
        /// </summary>
        public void Edit(string srcPath, string tagPath, int width, int height, Boolean backup, Boolean sharpen,string waterMarkFile)
        {
            srcPath = GetExistsFileName(srcPath);

            if (!File.Exists(srcPath)) return;
            if (backup) BackupImage(srcPath);
            using (Image img1 = Image.FromFile(srcPath))
            {
                using (Image image = CutAndResize(new Bitmap(img1), width, height))
                {
                    if (sharpen)
                    {
                        using (Image image2 = KiSharpen(new Bitmap(image), 1))//1-8
                        {
                            using (Image image3 = DrawWaterMark(new Bitmap(image2), waterMarkFile, width, height))
                            {
                                SaveImage(image3, tagPath);
                                image3.Dispose();
                            }
                            image2.Dispose();
                        }
                    }
                    else
                    {
                        using (Image image3 = DrawWaterMark(new Bitmap(image), waterMarkFile, width, height))
                        {
                            SaveImage(image3, tagPath);
                            image3.Dispose();
                        }
                    }
                    image.Dispose();
                }
                img1.Dispose();
            }
        }

        /// <summary>
        /// Draws the watermark file onto image itself, stretched to the rectangle at (0,0) of size
        /// w by h, and returns that same object. Callers pass the target size, so the watermark
        /// covers the whole picture.
        /// </summary>
        private Image DrawWaterMark(Image image, string waterMarkFile, float w, float h)
        {
            Graphics g = Graphics.FromImage(image);
            Bitmap watermarkImg = new Bitmap(Path.GetFullPath(waterMarkFile));

            DrawBitmap(g, watermarkImg,0,0,w,h);
            g.Dispose();
            watermarkImg.Dispose();
            return image;
        }

        private void DrawBitmap(Graphics g, Bitmap img, float x, float y, float w,float h)
        {
            ColorMap[] remapTable = new ColorMap[1];
            remapTable[0] = new ColorMap();
            remapTable[0].OldColor = img.GetPixel(0, img.Height - 1);
            remapTable[0].NewColor = Color.Transparent;

            Rectangle rectangle = new Rectangle((int)x, (int)y, (int)w, (int)h);
            // The whole watermark bitmap is scaled into the rectangle, whose float coordinates
            // were truncated to int.
            g.DrawImage(img, rectangle, 0, 0, img.Width, img.Height, System.Drawing.GraphicsUnit.Pixel);
        }

        /// <summary>
        /// 给定缩放尺寸生成缩略图。
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="tagPath"></param>
        /// <param name="width"></param>
        public void Edit(string srcPath, string tagPath, int width)
        {
            // The height follows the source aspect, and the size is appended to tagPath. An
            // 800x600 source at width 200 with tagPath "out/a" gives "out/a_0200_0150.jpg". This
            // delegates to the sharpen overload, so the "precision" setting is needed here too.
            srcPath = GetExistsFileName(srcPath);

            if (!File.Exists(srcPath)) return;
            using (Image image1 = Image.FromFile(srcPath))
            {
                // image1 is only read for its dimensions; the delegated Edit opens the file again.
                Size size = CalculateSize(image1.Width, image1.Height, width, PictureEditMode.EqualWidth);
                tagPath = tagPath + "_0" + size.Width.ToString() + "_0" + size.Height.ToString() + ".jpg";
                Edit(srcPath, tagPath, size.Width, size.Height, false, false);
                image1.Dispose();
            }
        }

        /// <summary>
        /// Works like the watermark overload, except that mode decides how the crop is sized in
        /// CalculateSize.
        /// </summary>
        public void Edit(string srcPath, string tagPath, int width, int height, Boolean backup, Boolean sharpen, PictureEditMode mode,string waterMarkFile)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath)) return;
            if (backup) BackupImage(srcPath);
            using (Image img1 = Image.FromFile(srcPath))
            {
                using (Image image = CutAndResize(new Bitmap(img1), width, height,mode))
                {
                    if (sharpen)
                    {
                        using (Image image2 = KiSharpen(new Bitmap(image), 1))//1-8
                        {
                            using (Image image3 = DrawWaterMark(new Bitmap(image2), waterMarkFile, width, height))
                            {                                
                                SaveImage(image3, tagPath);
                                image3.Dispose();
                            }
                            image2.Dispose();
                        }
                    }
                    else
                    {
                        using (Image image3 = DrawWaterMark(new Bitmap(image), waterMarkFile, width, height))
                        {
                            SaveImage(image3, tagPath);
                            image3.Dispose();
                        }                        
                    }
                    image.Dispose();
                }
                img1.Dispose();
            }
        }

        /// <summary>
        /// value reaches SaveImage as the save quality: for JPEG through ImageMagic, for GIF as the
        /// encoder quality parameter.
        /// </summary>
        public void Edit(string srcPath, string tagPath, int width, int height, Boolean backup, Boolean sharpen, PictureEditMode mode, string waterMarkFile,int value)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath)) return;
            if (backup) BackupImage(srcPath);
            using (Image img1 = Image.FromFile(srcPath))
            {
                using (Image image = CutAndResize(new Bitmap(img1), width, height, mode))
                {
                    if (sharpen)
                    {
                        using (Image image2 = KiSharpen(new Bitmap(image), 1))//1-8
                        {
                            using (Image image3 = DrawWaterMark(new Bitmap(image2), waterMarkFile, width, height))
                            {
                                SaveImage(image3, tagPath,value);
                                image3.Dispose();
                            }
                            image2.Dispose();
                        }
                    }
                    else
                    {
                        using (Image image3 = DrawWaterMark(new Bitmap(image), waterMarkFile, width, height))
                        {
                            SaveImage(image3, tagPath,value);
                            image3.Dispose();
                        }
                    }
                    image.Dispose();
                }
                img1.Dispose();
            }
        }

        public void Edit(string srcPath, string tagPath, int width, int height, Boolean backup, Boolean sharpen, PictureEditMode mode)
        {
            srcPath = GetExistsFileName(srcPath);

            if (!File.Exists(srcPath)) return;
            if (backup) BackupImage(srcPath);

            using (Image img1 = Image.FromFile(srcPath))
            {
                // The mode overload of CutAndResize leaves its input alone, so img1 can be passed
                // directly and is released by its using.
                using (Image image = CutAndResize(img1, width, height, mode))
                {
                    if (sharpen)
                    {
                        using (Image image2 = KiSharpen(new Bitmap(image), 1))
                        {
                            SaveImage(image2, tagPath);
                        }
                    }
                    else
                    {
                        SaveImage(image, tagPath);
                    }
                }
            }
        }

        /// <summary>
        /// 备份图片。
        /// </summary>
        /// <param name="srcPath"></param>
        public void BackupImage(string srcPath)
        {
            // Copies the file into a "backup" folder beside it, creating the folder if needed. An
            // existing backup is never overwritten, so it keeps the earliest original across
            // repeated edits.
            string dirPath = Path.GetDirectoryName(Path.GetFullPath(srcPath));
            string fileName = Path.GetFileName(srcPath);
            string bakDir = Path.Combine(dirPath, "backup");
            string bakPath = Path.Combine(bakDir, fileName);
            if (!Directory.Exists(bakDir)) Directory.CreateDirectory(bakDir);
            if (!File.Exists(bakPath)) File.Copy(srcPath, bakPath);
        }

        /// <summary>
        /// Moves sourcefile to targerfile, creating the target folder and replacing any file
        /// already there.
        /// </summary>
        public void RemoveImage(string sourcefile, string targerfile)
        {
            string dir = System.IO.Path.GetDirectoryName(Path.GetFullPath(targerfile));
            if (!System.IO.Directory.Exists(dir))
                System.IO.Directory.CreateDirectory(dir);
            if (File.Exists(targerfile))
                File.Delete(targerfile);
            File.Move(sourcefile, targerfile);
        }
        /// <summary>
        /// 该滤镜用于锐化图像
        /// </summary>
        /// <param name="b"></param>
        /// <param name="val">锐化系数1-8</param>
        /// <returns></returns>
        public unsafe Bitmap KiSharpen(Bitmap b, float val)
        {
            // Each inner pixel becomes centre + val × (centre − mean of its 8 neighbours), clamped
            // to 0..255; the one-pixel border is copied unchanged. Neighbours are read from the
            // untouched source and results written to a separate bitmap, so sharpened values never
            // feed into later pixels. Null input or any exception gives null, and the source
            // bitmap is not disposed.
            if (b == null)
            {
                return null;
            }
            int w = b.Width;
            int h = b.Height;
            try
            {
                Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
                // Both bitmaps are locked as 24-bit RGB, so each pixel is three bytes in blue,
                // green, red order. That is why index 2 is read as red and index 0 as blue.
                BitmapData srcData = b.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                BitmapData dstData = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

                byte* pIn = (byte*)srcData.Scan0.ToPointer();
                byte* pOut = (byte*)dstData.Scan0.ToPointer();
                int stride = srcData.Stride;
                byte* p;

                float r, g, bb;
                int R, G, B, R2, G2, B2, R3, G3, B3;
                int R4, G4, B4, R5, G5, B5, R6, G6, B6;
                int R1, G1, B1;
                int R7, G7, B7, R8, G8, B8;
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {

                        // Edge pixels lack a full 3x3 neighbourhood, so they are copied as they
                        // are.
                        if (x == 0 || x == w - 1 || y == 0 || y == h - 1)
                        {

                            pOut[0] = pIn[0];
                            pOut[1] = pIn[1];
                            pOut[2] = pIn[2];
                        }
                        else
                        {
                            p = pIn - stride - 3;
                            R = p[2]; G = p[1]; B = p[0];

                            p = pIn - stride;
                            R2 = p[2]; G2 = p[1]; B2 = p[0];

                            p = pIn - stride + 3;
                            R3 = p[2]; G3 = p[1]; B3 = p[0];

                            p = pIn - 3;
                            R4 = p[2]; G4 = p[1]; B4 = p[0];

                            p = pIn + 3;
                            R5 = p[2]; G5 = p[1]; B5 = p[0];

                            p = pIn + stride - 3;
                            R6 = p[2]; G6 = p[1]; B6 = p[0];

                            p = pIn + stride;
                            R7 = p[2]; G7 = p[1]; B7 = p[0];

                            p = pIn + stride + 3;
                            R8 = p[2]; G8 = p[1]; B8 = p[0];

                            p = pIn;
                            R1 = p[2]; G1 = p[1]; B1 = p[0];

                            // One channel with val 1: a centre of 100 among neighbours averaging
                            // 80 gives 20, then 100 + 20 = 120. A centre of 250 among neighbours
                            // of 200 gives 300, which the clamp below cuts to 255.
                            r = R1 - (R + R2 + R3 + R4 + R5 + R6 + R7 + R8) / 8f;
                            g = G1 - (G + G2 + G3 + G4 + G5 + G6 + G7 + G8) / 8f;
                            bb = B1 - (B + B2 + B3 + B4 + B5 + B6 + B7 + B8) / 8f;

                            r = R1 + r * val;
                            g = G1 + g * val;
                            bb = B1 + bb * val;

                            if (r > 0)
                            {
                                r = Math.Min(255, r);
                            }
                            else
                            {
                                r = Math.Max(0, r);
                            }
                            if (g > 0)
                            {
                                g = Math.Min(255, g);
                            }
                            else
                            {
                                g = Math.Max(0, g);
                            }
                            if (bb > 0)
                            {
                                bb = Math.Min(255, bb);
                            }
                            else
                            {
                                bb = Math.Max(0, bb);
                            }
                            pOut[0] = ((byte)(bb));
                            pOut[1] = ((byte)(g));
                            pOut[2] = ((byte)(r));

                        }
                        pIn += 3;
                        pOut += 3;
                    }
                    // Skips the padding at the end of each row. The source stride also fits the
                    // output, because both bitmaps share width and pixel format.
                    pIn += srcData.Stride - w * 3;
                    pOut += srcData.Stride - w * 3;
                }
                // Unlocking commits the written bytes to bmp before it is returned.
                b.UnlockBits(srcData);
                bmp.UnlockBits(dstData);
                return bmp;
            }
            catch
            {
                return null;
            }
        }

        #endregion
        #region 私有方法

        private string GetExistsFileName(string srcPath)
        {
            // If the path does not exist, the same name is tried with .gif and then .jpg in the
            // same folder. A missing "pic.png" next to "pic.jpg" resolves to the full path of
            // "pic.jpg". If none exists, the unchanged full path comes back and callers return
            // without doing anything.
            srcPath = Path.GetFullPath(srcPath);
            if (File.Exists(srcPath)) return srcPath;
            else
            {
                string newPath = srcPath;
                string name = Path.GetFileNameWithoutExtension(srcPath);
                string dir = Path.GetDirectoryName(srcPath);
                foreach (PictureFormat item in _ListFormat)
                {
                    string path = Path.Combine(dir, name + item.Extension);
                    if (File.Exists(path))
                    {
                        newPath = path;
                        break;
                    }
                }
                return newPath;
            }
        }

        private void SaveImage(Image image, string destPath)
        {
            destPath = Path.GetFullPath(destPath);
            string ext = Path.GetExtension(destPath);
            foreach (PictureFormat format in _ListFormat)
            {
                // Extensions are compared case-insensitively, so ".JPG" matches, while ".jpeg" or
                // ".png" match nothing and no file is written.
                if (format.Extension.ToUpper() == ext.ToUpper())
                {
                    if (format.Extension.ToUpper() == ".gif".ToUpper())
                    {
                        // GIF needs a palette, so a quantized copy is saved at quality 100 and
                        // disposed; the original image is left as it is.
                        using (Image bitmap = octreeQuantizer.Quantize(image))
                        {
                            bitmap.Save(destPath, format.CodecInfo, GetEncoderParameters());
                        }
                    }
                    else if (format.Extension.ToUpper() == ".jpg".ToUpper())
                    {
                        // JPEG is written through ImageMagic.Instance without a quality argument.
                        ImageMagic.Instance.SaveJepgWithIM(image, destPath);
                    }
                    else
                    {
                        image.Save(destPath, format.CodecInfo, GetEncoderParameters());
                    }
                }
            }
        }
        /// <summary>
        /// Same extension dispatch as the overload above, with value as the quality.
        /// </summary>
        private void SaveImage(Image image, string destPath, long value)
        {
            destPath = Path.GetFullPath(destPath);
            string ext = Path.GetExtension(destPath);
            foreach (PictureFormat format in _ListFormat)
            {
                if (format.Extension.ToUpper() == ext.ToUpper())
                {
                    if (format.Extension.ToUpper() == ".gif".ToUpper())
                    {
                        using (Image bitmap = octreeQuantizer.Quantize(image))
                        {
                            bitmap.Save(destPath, format.CodecInfo, GetEncoderParameters(value));
                            bitmap.Dispose();
                        }
                    }
                    else if (format.Extension.ToUpper() == ".jpg".ToUpper())
                    {
                        ImageMagic.Instance.SaveJepgWithIM(image, destPath, (int)value);
                    }
                    else
                        image.Save(destPath, format.CodecInfo, GetEncoderParameters(value));
                }
            }
            // Unlike the overload above, this one disposes the image it was given, even when no
            // extension matched.
            image.Dispose();
        }
        /// <summary>
        /// Crops a centred region with the target aspect, then scales it to width by height.
        /// Same-size input comes back as a clone; any other input is disposed here.
        /// </summary>
        private Image CutAndResize(Image image, int width, int height)
        {
            if (image.Width == width && image.Height == height)
            {
                return (Image)image.Clone();
            }
            //获取裁图片的位置和规格
            Size size = CalculateSize(image.Width, image.Height, width, height, (float)image.Width / image.Height > (float)width / height ? PictureEditMode.EqualHeight : PictureEditMode.EqualWidth);
            Image result = null;
            // Aspects are compared by exact float equality; nearly equal aspects still go through
            // Cut.
            if (((float)image.Width / (float)image.Height) == ((float)width / (float)height))
            {
                result = Resize(image, width, height);
                image.Dispose();
            }
            else
            {
                using (Image image1 = Cut(image, size.Width, size.Height))
                {
                    result = Resize(image1, width, height);
                    image1.Dispose();
                }
                image.Dispose();
            }
            return result;
        }

        private Image CutAndResize(Image image, int width)
        {
            Image result = null;
            Size size = CalculateSize(image.Width, image.Height, width, PictureEditMode.EqualWidth);
            using (Image image1 = Cut(image, size.Width, size.Height))
            {
                result = Resize(image1, size.Width, size.Height);
            }
            return result;
        }
        private Image CutAndResize(Image image, int width, int height, PictureEditMode mode)
        {
            // Here the caller's image is never disposed, and the crop size follows mode rather
            // than the aspect comparison.
            if (image.Width == width && image.Height == height)
            {
                return (Image)image.Clone();
            }
            //获取裁图片的位置和规格
            Size size = CalculateSize(image.Width, image.Height, width, height, mode);
            Image result = null;
            if (((float)image.Width / (float)image.Height) == ((float)width / (float)height))
            {
                result = Resize(image, width, height);
            }
            else
            {
                using (Image image1 = Cut(image, size.Width, size.Height))
                {
                    result = Resize(image1, width, height);
                }
            }
            return result;
        }
        private Image Cut(Image image, int width, int height)
        {
            // Takes a width by height region centred on the source without scaling, since
            // destination and source rectangles have the same size. The offsets come from GetSrc,
            // and the canvas is cleared white before drawing.
            Bitmap cutImage = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(cutImage))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                int cutX = GetSrc(image.Width, width);
                int cutY = GetSrc(image.Height, height);
                graphics.Clear(Color.White);
                graphics.DrawImage(image, new Rectangle(0, 0, width, height), cutX, cutY, width, height, GraphicsUnit.Pixel);
                graphics.Dispose();
            }
            return cutImage;
        }

        private Image Resize(Image image, int width, int height)
        {
            // Scales the whole source to exactly width by height on a canvas cleared to
            // Color.Empty, which is transparent black.
            Bitmap resultImage = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(resultImage))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.Clear(Color.Empty);
                graphics.DrawImage(image, new Rectangle(0, 0, width, height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            }
            return resultImage;
        }

        /// <summary>
        /// 计算裁切图片的位置和规格
        /// </summary>
        /// <param name="imgWidth"></param>
        /// <param name="imgHeight"></param>
        /// <param name="spcfWidth"></param>
        /// <param name="spcfHeight"></param>
        /// <returns></returns>
        private Size CalculateSize(int imgWidth, int imgHeight, int spcfWidth, int spcfHeight, PictureEditMode mode)
        {
            Size size = new Size();
            // fraction is the target aspect. EqualWidth keeps the source width and derives the
            // height from fraction; EqualHeight does the reverse. Convert.ToInt32 rounds halves to
            // even, so 300.5 becomes 300.
            float fraction = (float)spcfWidth / (float)spcfHeight;
            // DisortedCenter keeps the whole picture: the side that is short of the target's aspect
            // grows, and Cut fills the added band white.
            if (mode == PictureEditMode.DisortedCenter)
                mode = (float)imgWidth / (float)imgHeight > fraction ? PictureEditMode.EqualWidth : PictureEditMode.EqualHeight;
            if (mode == PictureEditMode.EqualWidth)
            {
                size.Width = imgWidth;
                size.Height = Convert.ToInt32(imgWidth / fraction);
            }
            else
            {
                size.Height = imgHeight;
                size.Width = Convert.ToInt32(imgHeight * fraction);
            }
            return size;
        }

        private Size CalculateSize(int imgWidth, int imgHeight, int newPix, PictureEditMode mode)
        {
            Size size = new Size();
            // Here fraction is the source aspect, so the result is the source scaled to newPix on
            // one side: 800x600 with newPix 200 and EqualWidth gives 200x150.
            float fraction = (float)imgWidth / (float)imgHeight;
            if (mode == PictureEditMode.EqualWidth)
            {
                size.Width = newPix;
                size.Height = Convert.ToInt32(newPix / fraction);
            }
            else
            {
                size.Height = newPix;
                size.Width = Convert.ToInt32(newPix * fraction);
            }
            return size;
        }

        private int GetSrc(int oriLength, int newLength)
        {
            // Half the difference, truncated by integer division. It is negative when the crop is
            // larger than the source, as in GetSrc(600, 800) = -100. Convert.ToInt16 throws
            // OverflowException for results outside the Int16 range.
            return Convert.ToInt16((oriLength - newLength) / 2);
        }

        private EncoderParameters GetEncoderParameters()
        {
            EncoderParameters eps = new EncoderParameters();
            // Quality 100 for saves that carry no explicit value.
            eps.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            return eps;
        }
        private EncoderParameters GetEncoderParameters(long value)
        {
            EncoderParameters eps = new EncoderParameters();
            eps.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, value);
            return eps;
        }

        #endregion

        #region 私有类
        /// <summary>
        /// Ties an image format to its file extension, its MIME type and the installed GDI+
        /// encoder, which is looked up once in the constructor by MIME type.
        /// </summary>
        private class PictureFormat
        {
            #region 声明
            private ImageFormat _Format;
            private ImageCodecInfo _CodecInfo;
            private string _Extension;
            private string _MimeType;
            #endregion

            #region 公共属性
            public ImageFormat Format
            {
                get { return _Format; }
            }

            public ImageCodecInfo CodecInfo
            {
                get { return _CodecInfo; }
            }

            public string Extension
            {
                get { return _Extension; }
            }

            public string MimeType
            {
                get { return _MimeType; }
            }
            #endregion

            #region 代码块
            public PictureFormat(ImageFormat format, string extension, string mimetype)
            {
                _Format = format;
                _Extension = extension;
                _MimeType = mimetype;
                _CodecInfo = GetCodecInfo(mimetype);
            }
            #endregion

            #region 私有方法
            /// <summary>
            /// Returns the first installed encoder whose MimeType equals mimeType exactly, with
            /// case counting, or null when none does.
            /// </summary>
            private ImageCodecInfo GetCodecInfo(string mimeType)
            {
                ImageCodecInfo result = null;
                ImageCodecInfo[] codes = ImageCodecInfo.GetImageEncoders();
                foreach (ImageCodecInfo info in codes)
                {
                    if (info.MimeType == mimeType)
                    {
                        result = info;
                        break;
                    }
                }
                return result;
            }
            #endregion
        }

        /// <summary>
        /// Says which source side CalculateSize keeps when sizing the crop; DisortedCenter is
        /// resolved there to one of the other two.
        /// </summary>
        public enum PictureEditMode
        {
            EqualWidth,
            EqualHeight,
            DisortedCenter
        }
        #endregion
    }
}

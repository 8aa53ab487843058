/*
 * Loads photos from disk or bytes, crops them to a target aspect ratio around the centre, scales
 * them, and can sharpen and watermark them before writing GIF, JPEG or BMP according to the target
 * extension. Most public Edit overloads follow one path: GetExistsFileName resolves the source,
 * BackupImage may copy it aside, CutAndResize crops and scales, KiSharpen and DrawWaterMark
 * post-process, and SaveImage encodes. A shared table of three formats drives both the fallback
 * lookup of sources by extension and the encoder choice on save, and one octree quantizer serves
 * the GIF branch of SaveImage and SaveImageP. Some overloads instead call ImageChange.Thumbnail
 * repeatedly with a lowered fifth argument until the written file falls under a byte limit.
 * Several paths parse the precision app setting as a long and use it as JPEG quality.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using System.IO;
using System.Resources;
using BetterImageProcessorQuantization;

namespace DownLoadPhoto

{
    /// <summary>
    /// Single shared processor reached through Instance. It holds the format table, the GIF
    /// quantizer and the sharpen strengths, and none of these change after construction, so each
    /// call depends only on its arguments, the files and the precision setting.
    /// </summary>
    public class ProcessPhoto
    {

        #region Pic class

        /// <summary>
        /// Pairs a GDI+ ImageFormat with the file extension used to match paths and with the
        /// encoder found by MIME type. An extension comparison in SaveImage or GetExistsFileName is
        /// what selects an entry.
        /// </summary>
        private class PictureFormat
        {

            private ImageFormat _Format;

            private ImageCodecInfo _CodecInfo;

            private string _Extension;

            private string _MimeType;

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

            public PictureFormat(ImageFormat format, string extension, string mimetype)
            {
                _Format = format;
                _Extension = extension;
                _MimeType = mimetype;
                // The encoder is resolved once here, so CodecInfo stays null when no installed
                // GDI+ encoder has this MIME type.
                _CodecInfo = GetCodecInfo(mimetype);
            }

            private ImageCodecInfo GetCodecInfo(string mimeType)
            {
                ImageCodecInfo findCodecInfo = null;
                // GetImageEncoders lists encoders rather than decoders, so a match means the
                // format can be written; the first exact, case-sensitive MIME match wins.
                ImageCodecInfo[] codecInfo = ImageCodecInfo.GetImageEncoders();
                foreach (ImageCodecInfo info in codecInfo)
                {
                    if (info.MimeType == mimeType)
                    {
                        findCodecInfo = info;
                        break;
                    }
                }
                return findCodecInfo;
            }

        }

        /// <summary>
        /// The constructor's order (gif, jpg, bmp) decides which sibling file GetExistsFileName
        /// picks when several exist. Only these three extensions can be written by SaveImage and
        /// SaveImageP.
        /// </summary>
        private System.Collections.Generic.List<PictureFormat> _ListFormat = null;

        /// <summary>
        /// Reduces an image to a palette before the GIF encoder writes it; created once and reused
        /// by every GIF save through SaveImage or SaveImageP.
        /// </summary>
        private OctreeQuantizer octreeQuantizer = null;

        #endregion

        #region 单实例

        private static ProcessPhoto instance = null;

        /// <summary>
        /// Lock object for Instance; the getter takes it on every read, not only when the instance
        /// is first created.
        /// </summary>
        private static readonly object padlock = new object();

        public static ProcessPhoto Instance
        {

            get
            {

                // Holding the lock across the null check and the assignment keeps two threads from
                // each building an instance with its own encoder lookups.
                lock (padlock)
                {

                    if (instance == null)
                    {
                        instance = new ProcessPhoto();
                    }

                    return instance;
                }
            }
        }

        #endregion

        /// <summary>
        /// Each strength multiplies the difference between a pixel and the mean of its eight
        /// neighbours in KiSharpen. Each lower width band halves the factor, from 0.2 down to
        /// 0.0125.
        /// </summary>
        float sharpenI = 0.2f;//宽度>=800的调整程度
        float sharpenII = 0.1f;//400<=宽度<800的调整程度
        float sharpenIII = 0.05f;//250<=宽度<400的调整程度
        float sharpenV = 0.025f;//100<=宽度<250的调整程度
        float sharpenVI = 0.0125f;//宽度<100的调整程度

        #region 构造函数

        /// <summary>
        /// Builds the format table and the GIF quantizer. An object created with this constructor
        /// is separate from the one that Instance returns.
        /// </summary>
        public ProcessPhoto()
        {
            _ListFormat = new List<PictureFormat>();
            _ListFormat.Add(new PictureFormat(ImageFormat.Gif, ".gif", "image/gif"));
            _ListFormat.Add(new PictureFormat(ImageFormat.Jpeg, ".jpg", "image/jpeg"));
            _ListFormat.Add(new PictureFormat(ImageFormat.Bmp, ".bmp", "image/bmp"));

            octreeQuantizer = new OctreeQuantizer(255, 8);
        }

        #endregion

        #region 公共方法

        #region 编辑图片质量

        /// <summary>
        /// Scales to a given width while keeping the aspect ratio, then runs the six-argument Edit
        /// with backup off and sharpening on. Example: a 1600x1200 source with width 800 gives
        /// 800x600, and with trueName false the target 'pic' becomes 'pic_0800_0600.jpg'. The '_0'
        /// is literal text rather than padding, so width 1000 yields '_01000'.
        /// </summary>
        public void Edit(string srcPath, string tagPath, int width, bool trueName)
        {
            // GetExistsFileName may swap the extension for an existing .gif, .jpg or .bmp sibling
            // before the existence check; if none exists the method returns without doing
            // anything.
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return;
            using (System.Drawing.Image img = System.Drawing.Image.FromFile(srcPath, true))
            {
                // Only the source dimensions are needed here; the called Edit opens the file
                // again.
                Size newsize = CalculateSize(img.Width, img.Height, width, PictureEditMode.EqualWidth);
                if (!trueName)
                {
                    tagPath = tagPath + "_0" + newsize.Width.ToString() + "_0" + newsize.Height.ToString() + ".jpg";
                }
                // If the computed size is exactly 620x620 or 480x480, the called overload takes
                // its size-capped Thumbnail path instead of cropping and sharpening.
                Edit(srcPath, tagPath, newsize.Width, newsize.Height, false, true);
                img.Dispose();
            }
        }

        /// <summary>
        /// Only width selects the band. For example, width 500 returns sharpenII (0.1) and width 99
        /// returns sharpenVI. Zero and negative widths fall under width &lt; 100.
        /// </summary>
        private float genSharpenVal(int width,int height)
        {
            if (width >= 800)
            {
                return sharpenI;
            }
            else if (width < 800 && width >= 400)
            {
                return sharpenII;
            }
            else if (width < 400 && width >= 250)
            {
                return sharpenIII;
            }
            else if (width < 250 && width >= 100)
            {
                return sharpenV;
            }
            else if (width < 100)
            {
                return sharpenVI;
            }
            else
            {
                return sharpenI;
            }

        }

        /// <summary>
        /// Copies the source into a Bitmap, then crops and scales it by the caller's mode. It can
        /// then sharpen the result, stretches the watermark over the full width x height, and saves
        /// at quality 100 according to tagPath's extension. Each stage receives a fresh Bitmap
        /// copy, so DrawWaterMark paints onto a copy and the disposals below never touch an image
        /// still in use.
        /// </summary>
        public void Edit(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen, PictureEditMode mode, string waterMarkFile)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return;
            // The backup is taken before any decoding, so it exists even if the image later fails
            // to load.
            if (backup)
                BackupImage(srcPath);
            using (System.Drawing.Image srcImg = System.Drawing.Image.FromFile(srcPath))
            {
                // Copying srcImg into a new Bitmap gives CutAndResize a 32bpp ARGB input rather
                // than the decoded file format.
                using (System.Drawing.Image resultImg = CutAndResize(new System.Drawing.Bitmap(srcImg), width, height, mode))
                {
                    if (sharpen)
                    {                        
                        // Sharpen strength comes from the requested width, which here equals the
                        // width of the resized image.
                        using (System.Drawing.Image finallyImg = KiSharpen(new System.Drawing.Bitmap(resultImg),genSharpenVal(width,height)))
                        {
                            // The watermark covers the whole output because its rectangle uses the
                            // same width and height the image was resized to.
                            using (System.Drawing.Image waterMarkFinallyImg = DrawWaterMark(new System.Drawing.Bitmap(finallyImg), waterMarkFile, width, height))
                            {
                                SaveImage(waterMarkFinallyImg, tagPath);
                                waterMarkFinallyImg.Dispose();
                            }
                            finallyImg.Dispose();
                        }

                    }
                    else
                    {
                        using (System.Drawing.Image waterMarkFinallyImg = DrawWaterMark(new System.Drawing.Bitmap(resultImg), waterMarkFile, width, height))
                        {
                            SaveImage(waterMarkFinallyImg, tagPath);
                            waterMarkFinallyImg.Dispose();
                        }
                    }
                    resultImg.Dispose();
                }
                srcImg.Dispose();
            }
        }

        /// <summary>
        /// Same pipeline as the previous overload, except that the encoder quality is value instead
        /// of 100; the int is widened to long before it reaches the encoder.
        /// </summary>
        public void Edit(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen, PictureEditMode mode, string waterMarkFile, int value)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return;
            if (backup)
                BackupImage(srcPath);
            using (System.Drawing.Image srcImg = System.Drawing.Image.FromFile(srcPath))
            {
                using (System.Drawing.Image resultImg = CutAndResize(new System.Drawing.Bitmap(srcImg), width, height, mode))
                {
                    if (sharpen)
                    {
                        using (System.Drawing.Image finallyImg = KiSharpen(new System.Drawing.Bitmap(resultImg), genSharpenVal(width, height)))
                        {
                            using (System.Drawing.Image waterMarkFinallyImg = DrawWaterMark(new System.Drawing.Bitmap(finallyImg), waterMarkFile, width, height))
                            {
                                SaveImage(waterMarkFinallyImg, tagPath, value);
                                waterMarkFinallyImg.Dispose();
                            }
                            finallyImg.Dispose();
                        }

                    }
                    else
                    {
                        using (System.Drawing.Image waterMarkFinallyImg = DrawWaterMark(new System.Drawing.Bitmap(resultImg), waterMarkFile, width, height))
                        {
                            SaveImage(waterMarkFinallyImg, tagPath, value);
                            waterMarkFinallyImg.Dispose();
                        }
                    }
                    resultImg.Dispose();
                }
                srcImg.Dispose();
            }
        }

        public void Edit(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen, PictureEditMode mode)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return;
            if (backup)
                BackupImage(srcPath);
            using (System.Drawing.Image srcImg = System.Drawing.Image.FromFile(srcPath, true))
            {
                // Unlike the watermark overloads, srcImg goes to CutAndResize directly, so an
                // image already at width x height is cloned in its decoded pixel format. There is
                // no watermark, and sharpened and unsharpened results are both saved at quality
                // 100.
                using (System.Drawing.Image resultImg = CutAndResize(srcImg, width, height, mode))
                {
                    if (sharpen)
                    {
                        if (srcPath.ToUpper().Contains("XX") || srcPath.ToUpper().Contains("PAK") || srcPath.ToUpper().Contains("A6") || srcPath.ToUpper().Contains("A7") || srcPath.ToUpper().Contains("B6") || srcPath.ToUpper().Contains("B7") || srcPath.ToUpper().Contains("C6") || srcPath.ToUpper().Contains("C7") || srcPath.ToUpper().Contains("D6") || srcPath.ToUpper().Contains("D7") || srcPath.ToUpper().Contains("E6") || srcPath.ToUpper().Contains("E7") || srcPath.ToUpper().Contains("F6") || srcPath.ToUpper().Contains("F7") || srcPath.ToUpper().Contains("G6") || srcPath.ToUpper().Contains("G7") || srcPath.ToUpper().Contains("H6") || srcPath.ToUpper().Contains("H7") || srcPath.ToUpper().Contains("I6") || srcPath.ToUpper().Contains("I7"))
                        {
                            using (System.Drawing.Image finallyImg = KiSharpen(new System.Drawing.Bitmap(resultImg), genSharpenVal(width, height)))
                            {
                                SaveImage(finallyImg, tagPath);
                            }
                        }
                        else
                        {
                            using (System.Drawing.Image finallyImg = KiSharpen(new System.Drawing.Bitmap(resultImg), genSharpenVal(width, height)))
                            {
                                SaveImage(finallyImg, tagPath);
                            }
                        }
                    }
                    else
                    {
                        SaveImage(resultImg, tagPath);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the source file in place at width x height, choosing the crop direction
        /// automatically. When backup is set, the pre-edit copy is kept in the backup folder.
        /// </summary>
        public void Edit(string srcPath, int width, int height, bool backup)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return;
            if (backup)
                BackupImage(srcPath);
            using (System.Drawing.Image srcImg = System.Drawing.Image.FromFile(srcPath))
            {
                using (System.Drawing.Image resultImg = CutAndResize(srcImg, width, height))
                {
                    // Disposing the source before saving releases the file lock that
                    // Image.FromFile holds. The save can only overwrite the same path once that
                    // lock is gone. resultImg is a separate bitmap, so it stays valid.
                    srcImg.Dispose();
                    SaveImage(resultImg, srcPath);
                }
            }
        }

        /// <summary>
        /// Like the in-place overload but writes to tagPath, with no sharpening or watermark, at
        /// quality 100.
        /// </summary>
        public void Edit(string srcPath, string tagPath, int width, int height, bool backup)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return;
            if (backup)
                BackupImage(srcPath);
            using (System.Drawing.Image srcImg = System.Drawing.Image.FromFile(srcPath))
            {
                using (System.Drawing.Image resultImg = CutAndResize(srcImg, width, height))
                {
                    SaveImage(resultImg, tagPath);
                }
            }
        }

        /// <summary>
        /// Two fixed sizes, 620x620 and 480x480, are produced through ImageChange.Thumbnail with a
        /// file-size cap; any other size goes through CutAndResize with optional sharpening. The
        /// precision app setting must parse as a long. It is read before the source check, so it is
        /// required even when the method returns early.
        /// </summary>
        public void Edit(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen)
        {


            srcPath = GetExistsFileName(srcPath);

            long lgqual = long.Parse(System.Configuration.ConfigurationManager.AppSettings["precision"].ToString());

            if (!File.Exists(srcPath))
                return;

            if (backup) BackupImage(srcPath);

            // A 620x620 output must end under 51200 bytes (50 KiB). The first pass makes up to 11
            // attempts with the fifth argument at 100, 95, ... 50, rewriting tagPath each time and
            // reading its length.
            if (width == 620 && height == 620)
            {
                Boolean IsSuccessD = false;
                int zl_n = 100;
                for (int outer_n = 0; outer_n <= 10; outer_n++)
                {

                    ImageChange img = new ImageChange();
                    img.Thumbnail(srcPath, tagPath, 0, width, zl_n, ImageChange.ImgThumbnailType.W, 1);
                    // FileInfo is built after each call, and its Length reads whatever file the
                    // Thumbnail call left at tagPath.
                    System.IO.FileInfo fi_file_size = new System.IO.FileInfo(tagPath);

                    if (fi_file_size.Length < 51200)
                    {
                        IsSuccessD = true;
                        break;
                    }
                    else
                    {
                        zl_n = zl_n - 5;
                        IsSuccessD = false;
                    }
                }

                //未取到适合尺寸，取不含水印图片重新压缩
                if (!IsSuccessD)
                {
                    // The second pass reads a different source: tagPath with its 0620_0620 tag
                    // replaced by 1000_1000, the name the trueName=false naming gives a 1000x1000
                    // output. It tries 19 values from 100 down to 10 and stops at the first result
                    // under the cap, otherwise leaving the last attempt on disk. A tagPath without
                    // that tag is used unchanged as the source.
                    zl_n = 100;
                    srcPath = tagPath.Replace("0620_0620", "1000_1000");
                    for (int outer_n = 0; outer_n <= 18; outer_n++)
                    {

                        ImageChange img = new ImageChange();
                        img.Thumbnail(srcPath, tagPath, 0, width, zl_n, ImageChange.ImgThumbnailType.W, 1);
                        System.IO.FileInfo fi_file_size = new System.IO.FileInfo(tagPath);

                        if (fi_file_size.Length < 51200)
                        {
                            break;
                        }
                        else
                        {
                            zl_n = zl_n - 5;
                        }
                    }
                }

            }
            else if (width == 480 && height == 480)
            {
                // Same two-pass scheme for 480x480, with a 102400-byte (100 KiB) cap and the
                // 0480_0480 tag swapped for 1000_1000.
                Boolean IsSuccessD = false;
                int zl_n = 100;
                for (int outer_n = 0; outer_n <= 10; outer_n++)
                {

                    ImageChange img = new ImageChange();
                    img.Thumbnail(srcPath, tagPath, 0, width, zl_n, ImageChange.ImgThumbnailType.W, 1);
                    System.IO.FileInfo fi_file_size = new System.IO.FileInfo(tagPath);

                    if (fi_file_size.Length < 102400)
                    {
                        IsSuccessD = true;
                        break;
                    }
                    else
                    {
                        zl_n = zl_n - 5;
                        IsSuccessD = false;
                    }
                }

                //未取到适合尺寸，取不含水印图片重新压缩
                if (!IsSuccessD)
                {
                    zl_n = 100;
                    srcPath = tagPath.Replace("0480_0480", "1000_1000");
                    for (int outer_n = 0; outer_n <= 18; outer_n++)
                    {

                        ImageChange img = new ImageChange();
                        img.Thumbnail(srcPath, tagPath, 0, width, zl_n, ImageChange.ImgThumbnailType.W, 1);
                        System.IO.FileInfo fi_file_size = new System.IO.FileInfo(tagPath);

                        if (fi_file_size.Length < 102400)
                        {
                            break;
                        }
                        else
                        {
                            zl_n = zl_n - 5;
                        }
                    }
                }
            }
            else
            {                
                // Passing true to FromFile applies any colour management embedded in the file.
                using (System.Drawing.Image srcImg = System.Drawing.Image.FromFile(srcPath, true))
                {
                    System.Drawing.Image srcImg_NoneIndex = null;
                    try
                    {
                        // Copying into a new Bitmap yields a 32bpp ARGB image; if the copy throws,
                        // the decoded image is used as is.
                        srcImg_NoneIndex = new System.Drawing.Bitmap(srcImg);
                    }
                    catch (Exception)
                    {
                        srcImg_NoneIndex = srcImg;
                    }

                    // The kept side is chosen from the aspect ratios inside CutAndResize, not
                    // passed in.
                    System.Drawing.Image resultImg = CutAndResize(srcImg_NoneIndex, width, height);

                    //是否锐化处理
                    if (sharpen)
                    {                    
                        if (srcPath.ToUpper().Contains("XX") || srcPath.ToUpper().Contains("PAK") || srcPath.ToUpper().Contains("A6") || srcPath.ToUpper().Contains("A7") || srcPath.ToUpper().Contains("B6") || srcPath.ToUpper().Contains("B7") || srcPath.ToUpper().Contains("C6") || srcPath.ToUpper().Contains("C7") || srcPath.ToUpper().Contains("D6") || srcPath.ToUpper().Contains("D7") || srcPath.ToUpper().Contains("E6") || srcPath.ToUpper().Contains("E7") || srcPath.ToUpper().Contains("F6") || srcPath.ToUpper().Contains("F7") || srcPath.ToUpper().Contains("G6") || srcPath.ToUpper().Contains("G7") || srcPath.ToUpper().Contains("H6") || srcPath.ToUpper().Contains("H7") || srcPath.ToUpper().Contains("I6") || srcPath.ToUpper().Contains("I7"))
                        {
                            using (System.Drawing.Image finallyImg = KiSharpen(new System.Drawing.Bitmap(resultImg), genSharpenVal(width, height)))
                            {
                                SaveImage(finallyImg, tagPath);
                            }
                        }
                        else
                        {
                            using (System.Drawing.Image finallyImg = KiSharpen(new System.Drawing.Bitmap(resultImg), genSharpenVal(width, height)))
                            {
                                SaveImage(finallyImg, tagPath);
                            }
                        }

                    }
                    else
                    {
                        // Only this unsharpened result uses the configured precision as quality;
                        // the sharpened paths above save at 100.
                        SaveImage(resultImg, tagPath, lgqual);
                    }

                    resultImg.Dispose();
                    srcImg.Dispose();
                }

            }
        }

        /// <summary>
        /// Shrinks by an integer divisor on both axes; for example, 1200x900 with cut 3 gives
        /// 400x300. A cut of 0 throws DivideByZeroException. A cut larger than a side gives a 0
        /// dimension, which Bitmap construction rejects.
        /// </summary>
        public void Edit(string srcPath, string tagPath, int cut, bool backup, bool sharpen)
        {

            srcPath = GetExistsFileName(srcPath);


            long lgqual=long.Parse(System.Configuration.ConfigurationManager.AppSettings["precision"].ToString());

            if (!File.Exists(srcPath))
                return;

            if (backup) BackupImage(srcPath);

            using (System.Drawing.Image srcImg = System.Drawing.Image.FromFile(srcPath, true))
            {
                System.Drawing.Image srcImg_NoneIndex = null;
                try
                {
                    srcImg_NoneIndex = new System.Drawing.Bitmap(srcImg);
                }
                catch (Exception)
                {
                    srcImg_NoneIndex = srcImg;
                }

                //设置质量，横竖除以系数
                int newWidth =  srcImg_NoneIndex.Width / cut;
                // Integer division can shift the ratio slightly. For example, 1001x750 with cut 2
                // gives 500x375, ratio 1.3333 against the source's 1.3347, so CutAndResize crops
                // 1000x750 at x 0 before scaling.
                int newHeight = srcImg_NoneIndex.Height / cut;

                //判断质量添加的条件
                System.Drawing.Image resultImg = CutAndResize(srcImg_NoneIndex, newWidth, newHeight);

                //是否锐化处理
                if (sharpen)
                {
                    if (srcPath.ToUpper().Contains("XX") || srcPath.ToUpper().Contains("PAK") || srcPath.ToUpper().Contains("A6") || srcPath.ToUpper().Contains("A7") || srcPath.ToUpper().Contains("B6") || srcPath.ToUpper().Contains("B7") || srcPath.ToUpper().Contains("C6") || srcPath.ToUpper().Contains("C7") || srcPath.ToUpper().Contains("D6") || srcPath.ToUpper().Contains("D7") || srcPath.ToUpper().Contains("E6") || srcPath.ToUpper().Contains("E7") || srcPath.ToUpper().Contains("F6") || srcPath.ToUpper().Contains("F7") || srcPath.ToUpper().Contains("G6") || srcPath.ToUpper().Contains("G7") || srcPath.ToUpper().Contains("H6") || srcPath.ToUpper().Contains("H7") || srcPath.ToUpper().Contains("I6") || srcPath.ToUpper().Contains("I7"))
                    {
                        // Sharpen strength follows the reduced width newWidth rather than the
                        // source width.
                        using (System.Drawing.Image finallyImg = KiSharpen(new System.Drawing.Bitmap(resultImg), genSharpenVal(newWidth, newHeight)))
                        {
                            SaveImage(finallyImg, tagPath);
                        }
                    }
                    else
                    {
                        using (System.Drawing.Image finallyImg = KiSharpen(new System.Drawing.Bitmap(resultImg), genSharpenVal(newWidth, newHeight)))
                        {
                            SaveImage(finallyImg, tagPath);
                        }
                    }

                }
                else
                {
                    // Unsharpened output is saved with the configured precision as quality; both
                    // sharpened branches use 100.
                    SaveImage(resultImg, tagPath, lgqual);
                }

                

                resultImg.Dispose();
                srcImg.Dispose();
            }
        }

        /// <summary>
        /// Watermarked variant of the crop-and-scale path in which the kept side is chosen from the
        /// aspect ratios rather than passed in; output is saved at quality 100.
        /// </summary>
        public void Edit(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen, string waterMarkFile)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return;
            if (backup)
                BackupImage(srcPath);
            using (System.Drawing.Image srcImg = System.Drawing.Image.FromFile(srcPath))
            {
                using (System.Drawing.Image resultImg = CutAndResize(new System.Drawing.Bitmap(srcImg), width, height))
                {
                    if (sharpen)
                    {
                        using (System.Drawing.Image finallyImg = KiSharpen(new System.Drawing.Bitmap(resultImg), genSharpenVal(width, height)))
                        {
                            using (System.Drawing.Image waterMarkFinallyImg = DrawWaterMark(new System.Drawing.Bitmap(finallyImg), waterMarkFile, width, height))
                            {
                                SaveImage(waterMarkFinallyImg, tagPath);
                                waterMarkFinallyImg.Dispose();
                            }
                            finallyImg.Dispose();
                        }

                    }
                    else
                    {
                        using (System.Drawing.Image waterMarkFinallyImg = DrawWaterMark(new System.Drawing.Bitmap(resultImg), waterMarkFile, width, height))
                        {
                            SaveImage(waterMarkFinallyImg, tagPath);
                            waterMarkFinallyImg.Dispose();
                        }
                    }
                    resultImg.Dispose();
                }
                srcImg.Dispose();
            }
        }


        /// <summary>
        /// Uses the same size calculation and naming as Edit(srcPath, tagPath, width, trueName) but
        /// without sharpening. It returns the final target path, or an empty string when no source
        /// file is found.
        /// </summary>
        public string PhotoEdit(string srcPath, string tagPath, int width, bool trueName)
        {

            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return "";
            using (System.Drawing.Image img = System.Drawing.Image.FromFile(srcPath))
            {

                Size newsize = CalculateSize(img.Width, img.Height, width, PictureEditMode.EqualWidth);

                if (!trueName)
                {
                    tagPath = tagPath + "_0" + newsize.Width.ToString() + "_0" + newsize.Height.ToString() + ".jpg";
                }


                Edit(srcPath, tagPath, newsize.Width, newsize.Height, false, false);
                img.Dispose();
            }

            return tagPath;

        }

        #endregion

        #region 不锐化编辑方法

        /// <summary>
        /// Passes the whole job to ImageChange.Thumbnail with height, width and a fixed 100 as the
        /// fifth argument; no size-cap retry runs here.
        /// </summary>
        public void EditII(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen, PictureEditMode mode)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return;
            if (backup)
                BackupImage(srcPath);


            int zl_n = 100;
            ImageChange img = new ImageChange();
            img.Thumbnail(srcPath, tagPath, height, width, zl_n, ImageChange.ImgThumbnailType.W, 1);
        }

        /// <summary>
        /// Thumbnail-based counterpart of the six-argument Edit. It runs the same 620x620 and
        /// 480x480 size-capped loops, and otherwise makes a single Thumbnail call with fifth
        /// argument 100 instead of going through CutAndResize.
        /// </summary>
        public void EditII(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return;
            if (backup)
                BackupImage(srcPath);

            if (width == 620 && height == 620)
            {
                Boolean IsSuccessD = false;
                int zl_n = 100;
                for (int outer_n = 0; outer_n <= 10; outer_n++)
                {

                    ImageChange img = new ImageChange();
                    img.Thumbnail(srcPath, tagPath, 0, width, zl_n, ImageChange.ImgThumbnailType.W, 1);
                    System.IO.FileInfo fi_file_size = new System.IO.FileInfo(tagPath);

                    if (fi_file_size.Length < 51200)
                    {
                        IsSuccessD = true;
                        break;
                    }
                    else
                    {
                        zl_n = zl_n - 5;
                        IsSuccessD = false;
                    }
                }

                //未取到适合尺寸，取不含水印图片重新压缩
                if (!IsSuccessD)
                {
                    zl_n = 100;
                    srcPath = tagPath.Replace("0620_0620", "1000_1000");
                    for (int outer_n = 0; outer_n <= 18; outer_n++)
                    {

                        ImageChange img = new ImageChange();
                        img.Thumbnail(srcPath, tagPath, 0, width, zl_n, ImageChange.ImgThumbnailType.W, 1);
                        System.IO.FileInfo fi_file_size = new System.IO.FileInfo(tagPath);

                        if (fi_file_size.Length < 51200)
                        {                            
                            break;
                        }
                        else
                        {
                            zl_n = zl_n - 5;                            
                        }
                    }
                }

            }
            else if (width == 480 && height == 480)
            {
                Boolean IsSuccessD = false;
                int zl_n = 100;
                for (int outer_n = 0; outer_n <= 10; outer_n++)
                {

                    ImageChange img = new ImageChange();
                    img.Thumbnail(srcPath, tagPath, 0, width, zl_n, ImageChange.ImgThumbnailType.W, 1);
                    System.IO.FileInfo fi_file_size = new System.IO.FileInfo(tagPath);

                    if (fi_file_size.Length < 102400)
                    {
                        IsSuccessD = true;
                        break;
                    }
                    else
                    {
                        zl_n = zl_n - 5;
                        IsSuccessD = false;
                    }
                }

                //未取到适合尺寸，取不含水印图片重新压缩
                if (!IsSuccessD)
                {
                    zl_n = 100;
                    srcPath = tagPath.Replace("0480_0480", "1000_1000");
                    for (int outer_n = 0; outer_n <= 18; outer_n++)
                    {

                        ImageChange img = new ImageChange();
                        img.Thumbnail(srcPath, tagPath, 0, width, zl_n, ImageChange.ImgThumbnailType.W, 1);
                        System.IO.FileInfo fi_file_size = new System.IO.FileInfo(tagPath);

                        if (fi_file_size.Length < 102400)
                        {
                            break;
                        }
                        else
                        {
                            zl_n = zl_n - 5;
                        }
                    }
                }

            }
            else
            {
                int zl_n = 100;
                ImageChange img = new ImageChange();
                img.Thumbnail(srcPath, tagPath, height, width, zl_n, ImageChange.ImgThumbnailType.W, 1);
            }

            
        }

        public void EditII(string srcPath, string tagPath, int width, int height, bool backup, bool sharpen, string waterMarkFile)
        {
            srcPath = GetExistsFileName(srcPath);
            if (!File.Exists(srcPath))
                return;
            if (backup)
                BackupImage(srcPath);

            // CutAndResizeStr writes tagPath as JPEG through GetThumbnailImage and disposes every
            // image it loads.
            CutAndResizeStr(srcPath, tagPath, width, height, sharpen);
            
        }

        /// <summary>
        /// Paints the watermark onto image itself and returns that same object, so the caller owns
        /// one image, not two. waterMarkFile is resolved against the current directory, and a
        /// missing file makes the Bitmap constructor throw.
        /// </summary>
        private System.Drawing.Image DrawWaterMark(System.Drawing.Image image, string waterMarkFile, float w, float h)
        {
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image);
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(Path.GetFullPath(waterMarkFile));
            DrawBitmap(g, b, 0, 0, w, h);
            g.Dispose();
            b.Dispose();
            return image;
        }

        /// <summary>
        /// Treats the watermark's bottom-left pixel colour as background: every pixel of that
        /// colour is drawn transparent through the remap table. The watermark is stretched into the
        /// rectangle at (x, y) of size w x h, with coordinates truncated to int.
        /// </summary>
        private void DrawBitmap(System.Drawing.Graphics g, System.Drawing.Bitmap img, float x, float y, float w, float h)
        {
            System.Drawing.Imaging.ColorMap[] imgMap = new System.Drawing.Imaging.ColorMap[1];
            imgMap[0] = new System.Drawing.Imaging.ColorMap();
            imgMap[0].OldColor = img.GetPixel(0, img.Height - 1);
            imgMap[0].NewColor = System.Drawing.Color.Transparent;
            System.Drawing.Imaging.ImageAttributes imgAtt = new System.Drawing.Imaging.ImageAttributes();
            imgAtt.SetRemapTable(imgMap);
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)x, (int)y, (int)w, (int)h);
            g.DrawImage(img, rect, 0, 0, img.Width, img.Height, System.Drawing.GraphicsUnit.Pixel, imgAtt);
            imgAtt.Dispose();

        }

        #endregion

        /// <summary>
        /// Copies the file into a backup folder beside it only when no backup of that name exists,
        /// so the first backed-up version survives later edits.
        /// </summary>
        public void BackupImage(string srcPath)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(srcPath));
            string fileName = Path.GetFileName(srcPath);
            string backupFolder = Path.Combine(dir, "backup");
            string backupFile = Path.Combine(backupFolder, fileName);

            if (!Directory.Exists(backupFolder))
                Directory.CreateDirectory(backupFolder);
            if (!File.Exists(backupFile))
                File.Copy(srcPath, backupFile);
        }

        /// <summary>
        /// Moves sourcefile to targerfile, creating the target folder and first deleting any file
        /// already there, since File.Move throws when the destination exists.
        /// </summary>
        public void RemoveImage(string sourcefile, string targerfile)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(targerfile));

            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            if (File.Exists(targerfile))
                File.Delete(targerfile);

            File.Move(sourcefile, targerfile);
        }

        /// <summary>
        /// Sharpens each channel by adding val times the difference between the pixel and the mean
        /// of its eight neighbours, clamped to 0..255. Example: centre red 100 and neighbour mean
        /// 80 with val 0.2 give 100 + 20 x 0.2 = 104. Edge pixels are copied unchanged. It returns
        /// a new 24bpp bitmap and leaves b untouched; a null input or any exception returns null.
        /// </summary>
        public unsafe Bitmap KiSharpen(Bitmap b,float val)
        {
            if (b == null)
            {
                return null;
            }
            else
            {
                int nWidth = b.Width;
                int nHeight = b.Height;

                try
                {
                    Bitmap bmpReturn = new Bitmap(nWidth, nHeight, PixelFormat.Format24bppRgb);

                    // Locking both bitmaps as 24bpp gives three bytes per pixel in blue, green,
                    // red order, which the offsets 0, 1 and 2 below rely on.
                    BitmapData bmpData = b.LockBits(new Rectangle(0, 0, nWidth, nHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

                    BitmapData bmpNewData = bmpReturn.LockBits(new Rectangle(0, 0, nWidth, nHeight), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

                    byte* p = (byte*)bmpData.Scan0.ToPointer();

                    byte* pNew = (byte*)bmpNewData.Scan0.ToPointer();

                    int nStride = bmpData.Stride;

                    for (int y = 0; y < nHeight; y++)
                    {
                        for (int x = 0; x < nWidth; x++)
                        {
                            // Border pixels lack a full 3x3 neighbourhood, so they are copied as
                            // they are.
                            if (x == 0 || y == 0 || x == nWidth - 1 || y == nHeight - 1)
                            {
                                *pNew = *p;

                                pNew[1] = p[1];

                                pNew[2] = p[2];
                            }
                            else
                            {
                                byte* pTemp;

                                // Moving by nStride steps one row and moving by 3 steps one pixel;
                                // neighbours 1 to 9 run row by row, with 5 as the centre read
                                // last.
                                pTemp = p - nStride - 3;

                                int n1R1 = pTemp[2];

                                int n1G1 = pTemp[1];

                                int n1B1 = *pTemp;

                                pTemp = p - nStride;

                                int n1R2 = pTemp[2];

                                int n1G2 = pTemp[1];

                                int n1B2 = *pTemp;

                                pTemp = p - nStride + 3;

                                int n1R3 = pTemp[2];

                                int n1G3 = pTemp[1];

                                int n1B3 = *pTemp;

                                pTemp = p - 3;

                                int n1R4 = pTemp[2];

                                int n1G4 = pTemp[1];

                                int n1B4 = *pTemp;

                                pTemp = p + 3;

                                int n1R6 = pTemp[2];

                                int n1G6 = pTemp[1];

                                int n1B6 = *pTemp;

                                pTemp = p + nStride - 3;

                                int n1R7 = pTemp[2];

                                int n1G7 = pTemp[1];

                                int n1B7 = *pTemp;

                                pTemp = p + nStride;

                                int n1R8 = pTemp[2];

                                int n1G8 = pTemp[1];

                                int n1B8 = *pTemp;

                                pTemp = p + nStride + 3;

                                int n1R9 = pTemp[2];

                                int n1G9 = pTemp[1];

                                int n1B9 = *pTemp;

                                pTemp = p;

                                int n1R5 = pTemp[2];

                                int n1G5 = pTemp[1];

                                int n1B5 = *pTemp;

                                // Centre minus neighbour mean is the local detail; flat areas give
                                // 0 and come out unchanged.
                                float r = (n1R5 - (n1R1 + n1R2 + n1R3 + n1R4 + n1R6 + n1R7 + n1R8 + n1R9) / 8f);

                                float g = (n1G5 - (n1G1 + n1G2 + n1G3 + n1G4 + n1G6 + n1G7 + n1G8 + n1G9) / 8f);

                                float bb = (n1B5 - (n1B1 + n1B2 + n1B3 + n1B4 + n1B6 + n1B7 + n1B8 + n1B9) / 8f);

                                r = (n1R5 + r * val);

                                g = (n1G5 + g * val);

                                bb = (n1B5 + bb * val);

                                // Each channel is clamped to 0..255 so that the byte cast below
                                // always receives an in-range value.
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

                                *pNew = (byte)(bb);

                                pNew[1] = (byte)(g);

                                pNew[2] = (byte)(r);
                            }

                            p += 3;

                            pNew += 3;
                        }

                        // Skips the row padding: GDI+ rounds the stride up to a multiple of 4
                        // bytes, so width 5 gives 15 data bytes and a stride of 16. Both bitmaps
                        // share size and format, so the source stride serves the target too.
                        p += bmpData.Stride - nWidth * 3;

                        pNew += bmpData.Stride - nWidth * 3;
                    }

                    // Unlocking commits the written pixels into bmpReturn.
                    b.UnlockBits(bmpData);

                    bmpReturn.UnlockBits(bmpNewData);

                    return bmpReturn;
                }
                catch
                {
                    return null;
                }
            }

        }

        #region 图片保存

        /// <summary>
        /// Decodes the bytes and saves them under filePath + styleID + '\\' + fileName. filePath
        /// must end with a separator because the pieces are joined by string concatenation. The
        /// format comes from fileName's extension, and names other than .gif, .jpg or .bmp write
        /// nothing.
        /// </summary>
        public void SaveImageByteToFile(byte[] imagebytes, string filePath, string fileName, string styleID)
        {
            System.Drawing.Image tempImg = ByteArrayToImage(imagebytes);

            string picPath = filePath + styleID + "\\" + fileName;


            if (!Directory.Exists(filePath))
                Directory.CreateDirectory(filePath);

            // An empty styleID skips the subfolder creation, leaving picPath as filePath + '\\' +
            // fileName.
            if (!string.IsNullOrEmpty(styleID))
            {
                if (!Directory.Exists(filePath + styleID + "\\"))
                    Directory.CreateDirectory(filePath + styleID + "\\");
            }

            SaveImage(tempImg, picPath);
            tempImg.Dispose();
        }

        public void SavePackageImageByteToFile(byte[] imagebytes, string filePath, string fileName, string packageGroup, string packageID)
        {
            System.Drawing.Image tempImg = ByteArrayToImage(imagebytes);

            // Target layout is filePath, then packageGroup, packageID and SEL folders, then
            // fileName; each level is created below if missing.
            string picPath = filePath + packageGroup + "\\" + packageID + "\\SEL\\" + fileName;


            if (!Directory.Exists(filePath))
                Directory.CreateDirectory(filePath);

            if (!Directory.Exists(filePath + packageGroup + "\\"))
                Directory.CreateDirectory(filePath + packageGroup + "\\");

            if (!Directory.Exists(filePath + packageGroup + "\\" + packageID + "\\"))
                Directory.CreateDirectory(filePath + packageGroup + "\\" + packageID + "\\");

            if (!Directory.Exists(filePath + packageGroup + "\\" + packageID + "\\SEL\\"))
                Directory.CreateDirectory(filePath + packageGroup + "\\" + packageID + "\\SEL\\");

            SaveImage(tempImg, picPath);
            tempImg.Dispose();
        }

        /// <summary>
        /// Same layout as SaveImageByteToFile for an image already in memory, except that the
        /// styleID folder check always runs. img is not disposed here, so the caller keeps
        /// ownership.
        /// </summary>
        public void SaveImageToFile(System.Drawing.Image img, string filePath, string fileName, string styleID)
        {

            string picPath = filePath + styleID + "\\" + fileName;

            if (!Directory.Exists(filePath))
                Directory.CreateDirectory(filePath);

            if (!Directory.Exists(filePath + styleID + "\\"))
                Directory.CreateDirectory(filePath + styleID + "\\");

            SaveImage(img, picPath);
        }

        #endregion

        #region 字节数组与图片转换方式

        public static System.Drawing.Image ByteArrayToImage(byte[] iamgebytes)
        {

            // The stream is not disposed here. GDI+ may read from the stream for the whole life of
            // an image made by FromStream, so it has to stay open while the image is used.
            MemoryStream ms = new MemoryStream(iamgebytes);

            System.Drawing.Image returnImage = System.Drawing.Image.FromStream(ms, true);

            return returnImage;
        }

        /// <summary>
        /// Encodes the image in its own RawFormat and then disposes it, so callers must not use the
        /// image after this returns.
        /// </summary>
        public static byte[] ImageToByteArray(System.Drawing.Image image)
        {

            MemoryStream ms = new MemoryStream();

            image.Save(ms, image.RawFormat);
            image.Dispose();
            return ms.ToArray();
        }

        public static byte[] ImagePathTobyteArray(string imagePath)
        {
            // The image is loaded from disk and encoded in the file's own format through
            // ImageToByteArray, which already disposes it.
            System.Drawing.Image img = System.Drawing.Image.FromFile(Path.GetFullPath(imagePath));
            byte[] imgbyte = ImageToByteArray(img);
            img.Dispose();

            return imgbyte;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Resolves a source path: the full path if it exists, otherwise the first sibling with the
        /// same base name and a .gif, .jpg or .bmp extension, in that order. Example: with 'a.png'
        /// missing and 'a.jpg' present, the full path of a.jpg is returned. If nothing matches, the
        /// full original path comes back, and the callers' File.Exists check then ends the
        /// operation.
        /// </summary>
        private string GetExistsFileName(string srcPath)
        {
            srcPath = Path.GetFullPath(srcPath);
            if (File.Exists(srcPath))
                return srcPath;
            string resultFile = srcPath;
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(srcPath);
            string directory = Path.GetDirectoryName(srcPath);
            foreach (PictureFormat pictureFormat in _ListFormat)
            {
                // srcPath was made absolute above, so each candidate built from its directory is
                // absolute too.
                string file = Path.Combine(directory, fileNameWithoutExtension + pictureFormat.Extension);
                if (File.Exists(file))
                {
                    resultFile = file;
                    break;
                }

            }
            return resultFile;
            
        }


        /// <summary>
        /// Public Bitmap version of SaveImage: chooses the format by extension, quantizes GIF
        /// output first, and saves at quality 100.
        /// </summary>
        public void SaveImageP(Bitmap image, string path)
        {
            path = Path.GetFullPath(path);
            string extension = Path.GetExtension(path);

            foreach (PictureFormat pictureFormat in _ListFormat)
            {
                if (pictureFormat.Extension.ToUpper() == extension.ToUpper())
                {
                    if (pictureFormat.Extension.ToUpper() == ".gif".ToUpper())
                    {
                        // The quantized copy is disposed after saving; image itself stays with the
                        // caller.
                        using (Bitmap quantizeImage = octreeQuantizer.Quantize(image))
                        {
                            quantizeImage.Save(path, pictureFormat.CodecInfo, GetEncoderParameters());
                        }
                    }
                    else
                    {
                        image.Save(path, pictureFormat.CodecInfo, GetEncoderParameters());
                    }
                }
            }
        }


        /// <summary>
        /// Chooses the encoder by a case-insensitive extension match against the format table; GIF
        /// images are first reduced to a palette and the palette copy is disposed after saving. An
        /// extension other than .gif, .jpg or .bmp, for example .jpeg or .png, matches nothing, so
        /// no file is written and no error is raised.
        /// </summary>
        private void SaveImage(System.Drawing.Image image, string destPath)
        {
            destPath = Path.GetFullPath(destPath);
            string extension = Path.GetExtension(destPath);

            foreach (PictureFormat pictureFormat in _ListFormat)
            {
                if (pictureFormat.Extension.ToUpper() == extension.ToUpper())
                {
                    if (pictureFormat.Extension.ToUpper() == ".gif".ToUpper())
                    {
                        using (System.Drawing.Image quantizeImage = octreeQuantizer.Quantize(image))
                        {
                            quantizeImage.Save(destPath, pictureFormat.CodecInfo, GetEncoderParameters());
                        }
                    }
                    else
                    {
                        image.Save(destPath, pictureFormat.CodecInfo, GetEncoderParameters());
                    }
                }
            }
        }

        /// <summary>
        /// Same as SaveImage, but passes value to the encoder as the quality instead of 100.
        /// </summary>
        private void SaveImage(System.Drawing.Image image, string destPath, long value)
        {
            destPath = Path.GetFullPath(destPath);
            string extension = Path.GetExtension(destPath);

            foreach (PictureFormat pictureFormat in _ListFormat)
            {
                if (pictureFormat.Extension.ToUpper() == extension.ToUpper())
                {
                    if (pictureFormat.Extension.ToUpper() == ".gif".ToUpper())
                    {
                        using (System.Drawing.Image quantizeImage = octreeQuantizer.Quantize(image))
                        {
                            quantizeImage.Save(destPath, pictureFormat.CodecInfo, GetEncoderParameters(value));
                        }
                    }
                    else
                    {
                        image.Save(destPath, pictureFormat.CodecInfo, GetEncoderParameters(value));
                    }
                }
            }
        }

        /// <summary>
        /// Crops to the target aspect ratio, keeping the full source height when the source is wider
        /// (else the full width) and centring, then resizes. Example: 1000x800 to 500x500 crops
        /// 800x800 from x = 100, then scales down.
        /// A size-identical input is cloned so callers can dispose result and source independently.
        /// </summary>
        private System.Drawing.Image CutAndResize(System.Drawing.Image image, int width, int height)
        {
            if (image.Width == width && image.Height == height)
            {
                return (System.Drawing.Image)image.Clone();
            }

            // A source that is relatively wider than the target keeps its height. Example: 600x900
            // to 400x300 gives 0.667 < 1.333, so the width is kept and the cut is 600x450, taken
            // from y 225.
            Size cutsize = CalculateSize(image.Width, image.Height, width, height, (float)image.Width / image.Height > (float)width / height ? PictureEditMode.EqualHeight : PictureEditMode.EqualWidth);
            System.Drawing.Image result = null;
            // Exact float equality: 1600x1200 to 800x600 both give 1.3333 and skip the crop, while
            // ratios that differ only slightly still go through Cut.
            if ((float)image.Width / (float)image.Height == (float)width / (float)height)
            {
                result = Resize(image, width, height);
            }
            else
            {
                using (System.Drawing.Image cutImg = Cut(image, cutsize.Width, cutsize.Height))
                {
                    result = Resize(cutImg, width, height);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the source path when no resize is needed and null otherwise; either way the
        /// target is written and the loaded image disposed.
        /// </summary>
        private string CutAndResizeStr(string sourctpath, string targerpath, int width, int height, bool sharpen)
        {
            // The loaded image is never returned; ReducedImageStr or the dispose below releases it
            // on every branch.
            System.Drawing.Image image = System.Drawing.Image.FromFile(sourctpath, true);

            if (image.Width == width && image.Height == height)
            {
                // ReducedImageStr disposes the image it receives, so image must not be used after
                // this call.
                ReducedImageStr(width, height, image, targerpath, sharpen);
                return sourctpath;
            }

            Size cutsize = CalculateSize(image.Width, image.Height, width, height, (float)image.Width / image.Height > (float)width / height ? PictureEditMode.EqualHeight : PictureEditMode.EqualWidth);
            if ((float)image.Width / (float)image.Height == (float)width / (float)height)
            {
                ReducedImageStr(width, height, image, targerpath, sharpen);

            }
            else
            {
                using (System.Drawing.Image cutImg = Cut(image, cutsize.Width, cutsize.Height))
                {
                    // ReducedImageStr saves and disposes cutImg; the original image is released
                    // separately afterwards.
                    ReducedImageStr(width, height, cutImg, targerpath, sharpen);
                }
                image.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Produces a centred crop rather than a scaled image: with EqualWidth the cut size equals
        /// the target size. Example: 1000x500 with width 400 gives a 400x200 block taken from (300,
        /// 150). The returned value comes from ReducedImage on that crop at the same size.
        /// </summary>
        private System.Drawing.Image CutAndResize(System.Drawing.Image image, int width)
        {
            System.Drawing.Image finalImage = null;
            Size cutsize = CalculateSize(image.Width, image.Height, width, PictureEditMode.EqualWidth);

            using (System.Drawing.Image cutImg = Cut(image, cutsize.Width, cutsize.Height))
            {
                finalImage = Resize(cutImg, cutsize.Width, cutsize.Height);

                finalImage = ReducedImage(cutsize.Width, cutsize.Height, cutImg);
            }

            return finalImage;
        }

        /// <summary>
        /// Like the three-argument CutAndResize, but the caller's mode decides which source side is
        /// kept at full length. With EqualWidth on a relatively wider source, such as 1000x500 to a
        /// square, the cut becomes 1000x1000 and GetSrc returns -250 for its vertical offset.
        /// </summary>
        private System.Drawing.Image CutAndResize(System.Drawing.Image image, int width, int height, PictureEditMode mode)
        {
            if (image.Width == width && image.Height == height)
            {
                return (System.Drawing.Image)image.Clone();
            }

            Size cutsize = CalculateSize(image.Width, image.Height, width, height, mode);
            System.Drawing.Image result = null;
            if ((float)image.Width / (float)image.Height == (float)width / (float)height)
            {
                result = Resize(image, width, height);
            }
            else
            {
                using (System.Drawing.Image cutImg = Cut(image, cutsize.Width, cutsize.Height))
                {
                    result = Resize(cutImg, width, height);
                }
            }
            return result;
        }

        /// <summary>
        /// Copies a width x height block centred in the source at 1:1, since the source and
        /// destination rectangles have the same size. The new bitmap is 32bpp ARGB and is cleared
        /// to transparent before drawing.
        /// </summary>
        private System.Drawing.Image Cut(System.Drawing.Image image, int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphic = Graphics.FromImage(bitmap))
            {
                graphic.InterpolationMode = InterpolationMode.HighQualityBicubic;

                graphic.SmoothingMode = SmoothingMode.HighQuality;

                graphic.CompositingQuality = CompositingQuality.HighQuality;
                int origiX = GetSrc(image.Width, width);
                int origiY = GetSrc(image.Height, height);
                graphic.Clear(Color.Transparent);
                graphic.DrawImage(image, new Rectangle(0, 0, width, height), origiX, origiY, width, height, GraphicsUnit.Pixel);
            }
            return bitmap;
        }

        /// <summary>
        /// Scales the whole image into width x height with bicubic filtering over a white
        /// background. TileFlipXY mirrors edge pixels when the filter samples past the border,
        /// which keeps the background colour from bleeding into the edges.
        /// </summary>
        private System.Drawing.Image Resize(System.Drawing.Image image, int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphic = Graphics.FromImage(bitmap))
            {
                graphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphic.Clear(Color.White);
                using (ImageAttributes imageAttributes = new ImageAttributes())
                {
                    imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                    graphic.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Abort callback that GetThumbnailImage requires; returning false means the thumbnail is
        /// never cancelled.
        /// </summary>
        public bool ThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Returns a new thumbnail at Width x Height, or the input image itself if
        /// GetThumbnailImage throws, so the caller may get back the very object it passed in.
        /// </summary>
        public System.Drawing.Image ReducedImage(int Width, int Height, System.Drawing.Image image)
        {
            System.Drawing.Image _img = image;
            try
            {
                Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);

                _img = image.GetThumbnailImage(Width, Height, myCallback, System.IntPtr.Zero);

                return _img;

            }
            catch (Exception)
            {
                return _img;
            }
        }

        /// <summary>
        /// Saves a GetThumbnailImage copy of sourceImage to targerPath as JPEG with default encoder
        /// settings, whatever the path's extension. It then disposes both images, also when saving
        /// fails, before rethrowing. The precision setting is parsed before the try, so it must be
        /// present and numeric.
        /// </summary>
        public void ReducedImageStr(int Width, int Height, System.Drawing.Image sourceImage, string targerPath, bool sharpen)
        {
            System.Drawing.Image _img = sourceImage;

            long lgqual = long.Parse(System.Configuration.ConfigurationManager.AppSettings["precision"].ToString());

            try
            {
                Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);

                _img = sourceImage.GetThumbnailImage(Width, Height, myCallback, System.IntPtr.Zero);

                //编辑之后保存图片

                _img.Save(Path.GetFullPath(targerPath), System.Drawing.Imaging.ImageFormat.Jpeg);

                _img.Dispose();

                sourceImage.Dispose();

            }
            catch (Exception)
            {
                _img.Dispose();
                sourceImage.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns a cut with the target ratio that keeps one source side: EqualWidth keeps
        /// imgWidth and derives the height, while EqualHeight keeps imgHeight and derives the
        /// width. Example: 1200x800 to 400x400 with EqualHeight gives 800x800. Convert.ToInt32
        /// rounds to nearest, with ties to even.
        /// </summary>
        private Size CalculateSize(int imgWidth, int imgHeight, int spcfWidth, int spcfHeight, PictureEditMode mode)
        {
            Size newsize = new Size();
            float specRatio = (float)spcfWidth / (float)spcfHeight;
            if (mode == PictureEditMode.EqualWidth)
            {
                newsize.Width = imgWidth;
                newsize.Height = Convert.ToInt32(imgWidth / specRatio);
            }
            else
            {
                newsize.Height = imgHeight;
                newsize.Width = Convert.ToInt32(imgHeight * specRatio);
            }
            return newsize;
        }

        /// <summary>
        /// Sets the chosen side to newPix and derives the other from the source's own ratio; for
        /// example, 1600x1200 with newPix 800 and EqualWidth gives 800x600.
        /// </summary>
        private Size CalculateSize(int imgWidth, int imgHeight, int newPix, PictureEditMode mode)
        {
            Size newsize = new Size();
            float ratio = (float)imgWidth / (float)imgHeight;
            if (mode == PictureEditMode.EqualWidth)
            {
                newsize.Width = newPix;
                newsize.Height = Convert.ToInt32(newPix / ratio);
            }
            else
            {
                newsize.Height = newPix;
                newsize.Width = Convert.ToInt32(newPix * ratio);
            }
            return newsize;
        }

        /// <summary>
        /// Offset that centres newLength inside oriLength, with truncation: 1001 and 800 give 100.
        /// A negative result means the new length exceeds the original. A difference over 65535
        /// overflows Int16 and throws OverflowException.
        /// </summary>
        private int GetSrc(int oriLength, int newLength)
        {
            return Convert.ToInt16((oriLength - newLength) / 2);
        }

        /// <summary>
        /// One parameter, quality 100, used by every SaveImage call that does not pass its own
        /// value.
        /// </summary>
        private EncoderParameters GetEncoderParameters()
        {
            EncoderParameters epar = new EncoderParameters();
            epar.Param[0] = new EncoderParameter(Encoder.Quality, 100L);
            return epar;
        }

        private EncoderParameters GetEncoderParameters(long value)
        {
            EncoderParameters epar = new EncoderParameters();
            epar.Param[0] = new EncoderParameter(Encoder.Quality, value);
            return epar;
        }
        #endregion

        /// <summary>
        /// Names the side held fixed: in the five-argument CalculateSize that source side keeps its
        /// length, and in the four-argument one that side is set to newPix.
        /// </summary>
        public enum PictureEditMode
        {
            EqualWidth = 0,
            EqualHeight = 1

        }
    }

    #endregion

}

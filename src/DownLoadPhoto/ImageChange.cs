/*
 * Produces resized JPEG copies of image files. Thumbnail loads a source file and works out the
 * output size and source rectangle from the ImgThumbnailType. It draws that rectangle scaled onto
 * a new bitmap with high-quality bicubic filtering, then writes it with the GDI+ JPEG encoder at
 * the requested quality. When no encoder describes itself as JPEG, it falls back to the source's
 * own format, and a save failure is reported by returning false. SaveJepgWithIM instead writes an
 * in-memory image as JPEG through a Magick.NET MagickImage.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using Space = ColorMine.ColorSpaces;
using ImageMagick;
using System.Text;
using BetterImageProcessorQuantization;

namespace DownLoadPhoto
{
    public class ImageChange
    {
        /// <summary>
        /// 缩略图方式
        /// </summary>
        public enum ImgThumbnailType
        {
            /// <summary>
            /// WH stretches to exactly width by height. W keeps the width and derives the height
            /// from the source aspect, and H does the reverse. Cut keeps both given sizes and crops
            /// the source centrally to their aspect.
            /// </summary>
            WH, W, H, Cut
        }
        /// <summary>
        /// 按照比例缩小图片
        /// </summary>
        /// <param name="sFile">原始图片</param>
        /// <param name="dFile">生成缩略图片</param>
        /// <param name="height">指定生成图片高度</param>
        /// <param name="width">指定生成图片宽度</param>
        /// <param name="flag">清晰度设置（1-100数字越小越模糊）</param>
        /// <param name="type">缩略图方式</param>
        public bool Thumbnail(string sFile, string dFile, int height, int width, int flag, ImgThumbnailType type,int colorType=1)
        {
            // Both paths are made absolute against the current directory. Image.FromFile keeps the
            // source file open until mImage is disposed in the finally block.
            sFile = Path.GetFullPath(sFile);
            dFile = Path.GetFullPath(dFile);
            //从文件加载原始图片
            Image mImage = System.Drawing.Image.FromFile(sFile, true);
            //获取图片的类型
            ImageFormat tFormat = mImage.RawFormat;
            // mWidth and mHeight are the output size. mx, my, ox and oy are the source rectangle,
            // which is the whole image unless the type is Cut.
            int mWidth = width;
            int mHeight = height;
            int mx = 0, my = 0;
            int ox = mImage.Width, oy = mImage.Height;
            switch (type)
            {
                case ImgThumbnailType.WH:
                    //强制给定的高 宽缩小图片
                    break;
                case ImgThumbnailType.W:
                    // Integer arithmetic truncates: an 800x600 source at width 200 gives
                    // 600*200/800 = 150.
                    mHeight = mImage.Height * width / mImage.Width;
                    break;
                case ImgThumbnailType.H:
                    // The same 800x600 source at height 150 gives 800*150/600 = 200.
                    mWidth = mImage.Width * height / mImage.Height;
                    break;
                case ImgThumbnailType.Cut:
                    //按长宽比缩小
                    //按比例从图片中截取一块来生成缩略图片
                    if ((double)mImage.Width / (double)mImage.Height > (double)mWidth / (double)mHeight)
                    //原始图宽高比例 〉 生成缩略图宽高比例(即：指定的缩略宽高尺寸不变,按宽高中较小的比例去求)
                    {
                        // The source is wider than the target aspect, so the full height is kept
                        // and a centred strip of matching width is taken. For 800x600 into
                        // 200x200, ox = 600*200/200 = 600 and mx = (800-600)/2 = 100.
                        oy = mImage.Height;
                        ox = mImage.Height * mWidth / mHeight;
                        my = 0;
                        mx = (mImage.Width - ox) / 2;
                    }
                    else
                    {
                        //按高度截取
                        ox = mImage.Width;
                        // The source is taller, so the full width is kept and a centred band is
                        // taken. For 600x800 into 200x200, oy = 600 and my = (800-600)/2 = 100.
                        oy = mImage.Width * height / mWidth;
                        mx = 0;
                        my = (mImage.Height - oy) / 2;
                    }
                    break;
            }

            // Output canvas. For WH, W and H the whole source is drawn into it, so WH distorts
            // whenever the two aspects differ.
            Image bitmap = new Bitmap(mWidth, mHeight);
            Graphics mGraphics = Graphics.FromImage(bitmap);
            if (colorType == 2)
            {
                mGraphics.Clear(Color.White);
            }
            else
                mGraphics.Clear(Color.WhiteSmoke);
            mGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            mGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            mGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            using (ImageAttributes wrapMode = new ImageAttributes())
            {
                // TileFlipXY mirrors the source beyond its edges. Bicubic sampling at the border
                // then reads real pixels instead of the background, which avoids a faint halo
                // along the output's edges.
                wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);

                // This second Clear replaces the first, so for any colorType other than 2 the
                // canvas is transparent, not WhiteSmoke, when the image is drawn.
                if (colorType == 2)
                {
                    mGraphics.Clear(Color.White);
                }
                else
                    mGraphics.Clear(Color.Transparent);


                mGraphics.DrawImage(mImage,
             new Rectangle(0, 0, mWidth, mHeight),
    mx,//原图X起始坐标
    my,//原图y起始坐标
    ox,//原图的宽
    oy,//原图的高
    System.Drawing.GraphicsUnit.Pixel,
    wrapMode);

            }

            mGraphics.Dispose();//释放mGraphics
            //以下代码为保存图片时，设置压缩质量

            EncoderParameters mEncoderParams = new EncoderParameters();
            long[] qualityValue = new long[1];
            // flag becomes the encoder quality value. It is only used when the JPEG codec is
            // found.
            qualityValue[0] = flag;
            EncoderParameter mParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qualityValue);
            mEncoderParams.Param[0] = mParameter;

            try
            {
                //获得一个图片编码器所有信息。
                ImageCodecInfo[] mImageEncoders = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo mImageCodecInfo = null;
                for (int i = 0; i < mImageEncoders.Length; i++)
                {
                    // The codec is matched by its description text, not by MIME type.
                    if (mImageEncoders[i].FormatDescription.Equals("JPEG"))
                    {
                        mImageCodecInfo = mImageEncoders[i];
                        break;
                    }
                }
                if (mImageCodecInfo != null)
                {
                    // Any existing output file is deleted before writing.
                    if (File.Exists(dFile))
                        File.Delete(dFile);
                    bitmap.Save(dFile, mImageCodecInfo, mEncoderParams);
                }
                else
                {
                    if (File.Exists(dFile))
                        File.Delete(dFile);
                    // Without a JPEG codec the bitmap is saved in the source's raw format, with no
                    // quality setting, to dFile whatever its extension.
                    bitmap.Save(dFile, tFormat);
                }
            }
            catch(Exception)
            {
                // Only failures inside this try become false. A missing or unreadable source
                // throws from FromFile above instead.
                return false;
            }
            finally
            {
                //释放mImage,mBitmap
                mImage.Dispose();
                bitmap.Dispose();
            }
            return true;
        }

        /// <summary>
        /// The caller keeps ownership of img. A copy made with new Bitmap is what gets converted,
        /// written and disposed here, and quality is handed to ImageMagick as the JPEG quality.
        /// </summary>
        public void SaveJepgWithIM(Image img, string destPath, int quality)
        {
            Bitmap src = new Bitmap(img);

            using (MagickImage magickImage = ImageMagic.FromBitmap(src))
            {
                magickImage.Format = MagickFormat.Jpeg;
                magickImage.Quality = (uint)quality;
                
                // An existing file at the destination is removed before Write.
                if (File.Exists(destPath))
                    File.Delete(destPath);               
                magickImage.Write(Path.GetFullPath(destPath));
            }
            src.Dispose();
            src = null;
        }
    }
}

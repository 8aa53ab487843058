/*
 * Finds where a picture's content sits against its background. The pixel at (10,30) is taken as
 * the background colour, and every pixel in columns 50 through Width-51 is compared with it by
 * CIE76 colour difference. A pixel at least 0.2 away counts as foreground. ReadPicPoint resets
 * every flag and point, then records the topmost, leftmost, bottommost and rightmost foreground
 * pixels, with the matching BFind flags showing which were found. The bitmap passed in is disposed
 * at the end, so the caller must not use it afterwards.
 */
using System;
using System.Drawing;
using ColorMine.ColorSpaces.Comparisons;
using ColorMine.ColorSpaces;
using Space = ColorMine.ColorSpaces;
using ColorMine.ColorSpaces.Conversions;

namespace DownLoadPhoto
{
    public class Graphcutout
    {
        /// <summary>
        /// Extreme foreground points from the last ReadPicPoint call; each stays (0,0) while its
        /// flag is false. Point is a value type, so the scan writes X and Y on these fields
        /// directly; writing them through the properties would only touch a copy.
        /// </summary>
        private Point _top;
        private Point _left;
        private Point _right;
        private Point _bottom;

        private Point _eyes;
        private Point _nose;

        public Point Top { get { return _top; } set { _top = value; } }
        public Point Left { get { return _left; } set { _left = value; } }
        public Point Right { get { return _right; } set { _right = value; } }
        public Point Bottom { get { return _bottom; } set { _bottom = value; } }

        public Point Eyes { get { return _eyes; } set { _eyes = value; } }
        public Point Nose { get { return _nose; } set { _nose = value; } }

        /// <summary>
        /// False until the first foreground pixel is seen, so that pixel sets all four points
        /// unconditionally and later pixels only replace a point when they lie further out.
        /// </summary>
        private bool _bFindTop = false;
        private bool _bFindLeft = false;
        private bool _bFindRight = false;
        private bool _bFindBottom = false;

        private bool _bFindeyes = false;
        private bool _bFindnose = false;

        public bool BFindTop { get { return _bFindTop; } set { _bFindTop = value; } }
        public bool BFindLeft { get { return _bFindLeft; } set { _bFindLeft = value; } }
        public bool BFindRight { get { return _bFindRight; } set { _bFindRight = value; } }
        public bool BFindBottom { get { return _bFindBottom; } set { _bFindBottom = value; } }

        public bool BFindeyes { get { return _bFindeyes; } set { _bFindeyes = value; } }
        public bool BFindnose { get { return _bFindnose; } set { _bFindnose = value; } }
        

        public void ReadPicPoint(Bitmap img)
        {

            BFindTop = false;
            BFindLeft = false;
            BFindRight = false;
            BFindBottom = false;

            BFindeyes = false;
            BFindnose = false;

            Top = new Point(0, 0);
            Left = new Point(0, 0);
            Right = new Point(0, 0);
            Bottom = new Point(0, 0);

            Eyes = new Point(0, 0);
            Nose = new Point(0, 0);

            // Reference background colour; GetPixel throws if the image is narrower than 11 or
            // shorter than 31 pixels.
            Color color = img.GetPixel(10, 30);

            Space.Rgb rgb = new Space.Rgb { R = Convert.ToInt32(color.R), G = Convert.ToInt32(color.G), B = Convert.ToInt32(color.B) };
            // Minimum CIE76 Delta E for a pixel to count as foreground. This is far below the
            // commonly cited just-noticeable difference of about 2.3, so almost any deviation from
            // the reference colour counts.
            double max = 0.2;
            // Columns within 50 pixels of either side are skipped. An image 100 pixels wide or
            // narrower yields no columns, so no flag is set and every point stays (0,0). The scan
            // runs x ascending, then y ascending within each column, which decides the ties below.
            for (int x = 50; x < img.Width-50; x++)
            {
                bool b = false;
                for (int y = 0; y < img.Height; y++)
                {
                    Color c = img.GetPixel(x, y);

                    Space.Rgb rgb2 = new Space.Rgb { R = Convert.ToInt32(c.R), G = Convert.ToInt32(c.G), B = Convert.ToInt32(c.B) };

                    // Delta E between the reference colour and this pixel under the CIE76 formula.
                    double compare = rgb.Compare(rgb2, new Cie1976Comparison());

                    if (compare > 0)
                    {

                    }
                    if (compare >= max)
                    {
                        b = true;
                        //找到最上面
                        if (!BFindTop)
                        {
                            _top.X = x;
                            _top.Y = y;

                            BFindTop = true;
                        }
                        else
                        {
                            // The strict test keeps the first pixel found on the highest row,
                            // which is the one with the smallest x because columns are scanned
                            // left to right.
                            if (y < _top.Y)
                            {
                                _top.X = x;
                                _top.Y = y;
                            }
                        }

                        //找到最左面
                        if (!BFindLeft)
                        {
                            _left.X = x;
                            _left.Y = y;

                            BFindLeft = true;
                        }
                        else
                        {
                            // x never decreases during the scan, so this test never passes. Left
                            // ends as the first foreground pixel found: smallest x and, within
                            // that column, smallest y.
                            if (x < _left.X)
                            {
                                _left.X = x;
                                _left.Y = y;
                            }
                        }

                        //找到最下面
                        if (!BFindBottom)
                        {
                            _bottom.X = x;
                            _bottom.Y = y;

                            BFindBottom = true;
                        }
                        else
                        {
                            // The strict test keeps the leftmost of the pixels on the lowest
                            // foreground row.
                            if (y > _bottom.Y)
                            {
                                _bottom.X = x;
                                _bottom.Y = y;
                            }
                        }
                        //找到最右面
                        if (!BFindRight)
                        {
                            _right.X = x;
                            _right.Y = y;

                            BFindRight = true;
                        }
                        else
                        {
                            // Right ends in the last column that has any foreground, at that
                            // column's topmost foreground pixel. Later pixels in the same column
                            // share its x and fail the strict test.
                            if (x > _right.X)
                            {
                                _right.X = x;
                                _right.Y = y;
                            }
                        }
                    }
                }
            }

            // The caller's bitmap is released here.
            img.Dispose();
        }

    }
}

/*
 * Checks the picture classes by drawing test images of known size and colour, running each class
 * on them and reading the output back through the Pictures helpers. Each test gets its own emptied
 * folder from Pictures.Folder, so files left by earlier runs can't satisfy an assert. Sizes are
 * compared exactly, while colours go through Pictures.Near because JPEG shifts flat colours
 * slightly. Where the file size is what matters, the source comes from Pictures.Noise, because
 * noise at quality 100 compresses poorly and so makes quality changes show up as clear size
 * differences.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DownLoadPhoto;
using Xunit;

/// <summary>Jobs 11 to 15: the picture classes, on pictures the tests make.</summary>
public class ImageTests
{
    // Job 15: the subject's outermost pixels against the background sampled at (10, 30).
    [Fact]
    public void Graphcutout_finds_the_bounds_of_the_subject()
    {
        // The red subject covers x 120 to 179 and y 60 to 139, since the last pixel is start plus
        // size minus one (120 + 60 - 1 = 179 and 60 + 80 - 1 = 139); Top and Left both land on its
        // upper-left corner, (120, 60).
        string dir = Pictures.Folder("cutout");
        Graphcutout cutout = new Graphcutout();
        cutout.ReadPicPoint(new Bitmap(Pictures.Save(Path.Combine(dir, "a.png"), 300, 200, Color.White, new Rectangle(120, 60, 60, 80), Color.Red)));

        Assert.True(cutout.BFindTop && cutout.BFindLeft && cutout.BFindRight && cutout.BFindBottom);
        Assert.Equal(new Point(120, 60), cutout.Top);
        Assert.Equal(new Point(120, 60), cutout.Left);
        Assert.Equal(new Point(179, 60), cutout.Right);
        Assert.Equal(new Point(120, 139), cutout.Bottom);
    }

    [Fact]
    public void Graphcutout_skips_the_outer_50_columns_and_takes_any_background_colour()
    {
        // The black block spans columns 0 to 39, all inside the outer 50 columns, so none of the
        // four found flags may be set.
        string dir = Pictures.Folder("cutout-edges");
        Graphcutout cutout = new Graphcutout();
        cutout.ReadPicPoint(new Bitmap(Pictures.Save(Path.Combine(dir, "edge.png"), 300, 200, Color.White, new Rectangle(0, 100, 40, 40), Color.Black)));
        Assert.False(cutout.BFindTop || cutout.BFindLeft || cutout.BFindRight || cutout.BFindBottom);

        // A grey background with a white subject: the subject is what differs from (10, 30).
        cutout.ReadPicPoint(new Bitmap(Pictures.Save(Path.Combine(dir, "grey.png"), 300, 200, Color.Gray, new Rectangle(100, 20, 10, 10), Color.White)));
        // The white 10 by 10 square starts at y 20, so its top row is 20 and its bottom row is 20
        // + 10 - 1 = 29.
        Assert.Equal(new Point(100, 20), cutout.Top);
        Assert.Equal(new Point(100, 29), cutout.Bottom);
    }

    // Job 14: GDI thumbnails keep the aspect from the side that is given.
    [Fact]
    public void ImageChange_thumbnail_keeps_the_aspect_of_the_given_side()
    {
        // The argument order used below is height then width: W gets 0 and 200, and H gets 150 and
        // 0.
        string dir = Pictures.Folder("imagechange");
        string src = Pictures.Save(Path.Combine(dir, "src.png"), 800, 600, Color.Red);
        ImageChange change = new ImageChange();

        // By width, 800 by 600 becomes 200 by 600 * 200 / 800 = 150; by height 150, the width is
        // 800 * 150 / 600 = 200, so both give 200 by 150.
        Assert.True(change.Thumbnail(src, Path.Combine(dir, "w.jpg"), 0, 200, 90, ImageChange.ImgThumbnailType.W));
        Assert.Equal(new Size(200, 150), Pictures.SizeOf(Path.Combine(dir, "w.jpg")));
        Assert.True(change.Thumbnail(src, Path.Combine(dir, "h.jpg"), 150, 0, 90, ImageChange.ImgThumbnailType.H, 2));
        Assert.Equal(new Size(200, 150), Pictures.SizeOf(Path.Combine(dir, "h.jpg")));
        // WH asks for an exact 100 by 100 from a 4:3 source, and the centre pixel must still be
        // the source red.
        Assert.True(change.Thumbnail(src, Path.Combine(dir, "wh.jpg"), 100, 100, 90, ImageChange.ImgThumbnailType.WH));
        Assert.Equal(new Size(100, 100), Pictures.SizeOf(Path.Combine(dir, "wh.jpg")));
        Assert.True(Pictures.Near(Color.Red, Pictures.Pixel(Path.Combine(dir, "wh.jpg"), 50, 50)));

        // Cut takes the centred band of the target's aspect: here the red square of a blue picture.
        string wide = Pictures.Save(Path.Combine(dir, "wide.png"), 1000, 500, Color.Blue, new Rectangle(250, 0, 500, 500), Color.Red);
        // A 1:1 band centred in 1000 by 500 is x 250 to 749, exactly the red square, so pixels 5
        // and 195 near both edges of the output must be red and no blue may show.
        Assert.True(change.Thumbnail(wide, Path.Combine(dir, "cut.jpg"), 200, 200, 90, ImageChange.ImgThumbnailType.Cut));
        Assert.Equal(new Size(200, 200), Pictures.SizeOf(Path.Combine(dir, "cut.jpg")));
        Assert.True(Pictures.Near(Color.Red, Pictures.Pixel(Path.Combine(dir, "cut.jpg"), 5, 100)));
        Assert.True(Pictures.Near(Color.Red, Pictures.Pixel(Path.Combine(dir, "cut.jpg"), 195, 100)));
    }

    /// <summary>
    /// The same noisy image is saved at quality 95 and at 30; the lower quality must give the
    /// smaller file and keep 300 by 200.
    /// </summary>
    [Fact]
    public void ImageChange_saves_jpeg_through_magick_at_the_given_quality()
    {
        string dir = Pictures.Folder("imagechange-im");
        string high = Path.Combine(dir, "high.jpg"), low = Path.Combine(dir, "low.jpg");
        using (Image img = Image.FromFile(Pictures.Noise(Path.Combine(dir, "src.jpg"), 300, 200, 40)))
        {
            new ImageChange().SaveJepgWithIM(img, high, 95);
            new ImageChange().SaveJepgWithIM(img, low, 30);
        }
        Assert.Equal(new Size(300, 200), Pictures.SizeOf(low));
        Assert.True(new FileInfo(low).Length < new FileInfo(high).Length);
    }

    // Job 13: ImageMagick thumbnails and JPEG work.
    [Fact]
    public void ImageMagic_thumbnails_by_width_box_and_cut()
    {
        string dir = Pictures.Folder("imagemagic");
        string src = Pictures.Save(Path.Combine(dir, "src.jpg"), 800, 600, Color.Blue);
        // The calls below end in a boolean and two numbers; with true, 150 and 150 the saved JPEG
        // must report a horizontal resolution of 150, read with zero decimal places of precision.
        ImageMagic im = ImageMagic.Instance;

        Assert.True(im.ThumbnailWithImageMagick(src, Path.Combine(dir, "w.jpg"), 0, 200, 90, ImageMagic.ImgThumbnailType.W, true, 150, 150));
        Assert.Equal(new Size(200, 150), Pictures.SizeOf(Path.Combine(dir, "w.jpg")));
        using (Image w = Image.FromFile(Path.Combine(dir, "w.jpg")))
            Assert.Equal(150, w.HorizontalResolution, 0);
        // As in the GDI test, WH must give an exact 200 by 200 and Cut an exact 100 by 100 whose
        // centre stays blue.
        Assert.True(im.ThumbnailWithImageMagick(src, Path.Combine(dir, "wh.jpg"), 200, 200, 90, ImageMagic.ImgThumbnailType.WH, false, 0, 0));
        Assert.Equal(new Size(200, 200), Pictures.SizeOf(Path.Combine(dir, "wh.jpg")));
        Assert.True(im.ThumbnailWithImageMagick(src, Path.Combine(dir, "cut.jpg"), 100, 100, 90, ImageMagic.ImgThumbnailType.Cut, false, 0, 0));
        Assert.Equal(new Size(100, 100), Pictures.SizeOf(Path.Combine(dir, "cut.jpg")));
        Assert.True(Pictures.Near(Color.Blue, Pictures.Pixel(Path.Combine(dir, "cut.jpg"), 50, 50)));

        // The target folder "missing" is never created, so the call has to report failure with
        // false.
        Assert.False(im.ThumbnailWithImageMagick(src, Path.Combine(dir, "missing", "w.jpg"), 0, 200, 90, ImageMagic.ImgThumbnailType.W, false, 0, 0));
    }

    [Fact]
    public void ImageMagic_converts_optimizes_and_saves_jpeg()
    {
        string dir = Pictures.Folder("imagemagic-jpeg");
        string src = Pictures.Noise(Path.Combine(dir, "src.jpg"), 400, 300, 40);
        ImageMagic im = ImageMagic.Instance;

        // The source was written at quality 100, so the copy at quality 40 must be smaller.
        im.ConvertImage(src, Path.Combine(dir, "q40.jpg"), 40);
        Assert.True(new FileInfo(Path.Combine(dir, "q40.jpg")).Length < new FileInfo(src).Length);

        // OptimizerImage rewrites the file in place: it may not grow, and it must keep 400 by 300.
        long before = new FileInfo(src).Length;
        im.OptimizerImage(src);
        Assert.True(new FileInfo(src).Length <= before);
        Assert.Equal(new Size(400, 300), Pictures.SizeOf(src));

        using (Image img = Image.FromFile(src))
        {
            // SaveJepgWithIMDPI with 300 and 300 must give a file reading 300 dpi, while
            // SaveJepgWithIM must keep the pixel size.
            im.SaveJepgWithIMDPI(img, Path.Combine(dir, "dpi.jpg"), 300, 300);
            im.SaveJepgWithIM(img, Path.Combine(dir, "im.jpg"));
        }
        using (Image dpi = Image.FromFile(Path.Combine(dir, "dpi.jpg")))
            Assert.Equal(300, dpi.HorizontalResolution, 0);
        Assert.Equal(new Size(400, 300), Pictures.SizeOf(Path.Combine(dir, "im.jpg")));
    }

    // Job 12: ProcessPhoto's edits.
    [Fact]
    public void ProcessPhoto_edit_by_width_names_the_file_by_its_size()
    {
        // Width 620 on 1000 by 800 gives a height of 800 * 620 / 1000 = 496, and the file is named
        // from the given base with both sides padded to four digits, as in a_0620_0496.jpg.
        string dir = Pictures.Folder("processphoto");
        string src = Pictures.Save(Path.Combine(dir, "src.jpg"), 1000, 800, Color.Green);

        ProcessPhoto.Instance.Edit(src, Path.Combine(dir, "a"), 620, false);

        Assert.Equal(new Size(620, 496), Pictures.SizeOf(Path.Combine(dir, "a_0620_0496.jpg")));
        Assert.True(Pictures.Near(Color.Green, Pictures.Pixel(Path.Combine(dir, "a_0620_0496.jpg"), 300, 200)));

        Assert.Equal(Path.Combine(dir, "b_0200_0160.jpg"), ProcessPhoto.Instance.PhotoEdit(src, Path.Combine(dir, "b"), 200, false));
        Assert.Equal(new Size(200, 160), Pictures.SizeOf(Path.Combine(dir, "b_0200_0160.jpg")));
        // PhotoEdit returns the written path, and for a missing source it returns the empty
        // string.
        Assert.Equal("", ProcessPhoto.Instance.PhotoEdit(Path.Combine(dir, "missing.jpg"), Path.Combine(dir, "c"), 200, false));
        // EqualHeight with 250 by 250 on 1000 by 800 is expected to give 250 by 200, the source
        // aspect at width 250.
        ProcessPhoto.Instance.EditII(src, Path.Combine(dir, "ii.jpg"), 250, 250, false, false, ProcessPhoto.PictureEditMode.EqualHeight);
        Assert.Equal(new Size(250, 200), Pictures.SizeOf(Path.Combine(dir, "ii.jpg")));
        // Editing to the source's own 1000 by 800 with a watermark name must leave the size
        // unchanged.
        ProcessPhoto.Instance.EditII(src, Path.Combine(dir, "same.jpg"), 1000, 800, false, false, "mark.png");
        Assert.Equal(new Size(1000, 800), Pictures.SizeOf(Path.Combine(dir, "same.jpg")));
    }

    [Fact]
    public void ProcessPhoto_620_and_480_squares_are_compressed_under_their_caps()
    {
        // The noise comment gives the reasoning: at full quality both outputs would be over their
        // caps, so the code has to lower the quality.
        string dir = Pictures.Folder("processphoto-caps");
        // At quality 100 this noise makes about 380 KB at 620 and 210 KB at 480; at 50, 28 KB.
        string src = Pictures.Noise(Path.Combine(dir, "src.jpg"), 700, 700, 24);

        ProcessPhoto.Instance.Edit(src, Path.Combine(dir, "620.jpg"), 620, 620, false, false);
        ProcessPhoto.Instance.Edit(src, Path.Combine(dir, "480.jpg"), 480, 480, false, false);

        long size620 = new FileInfo(Path.Combine(dir, "620.jpg")).Length;
        // The upper bounds sit one byte under 50 KB (51200) and 100 KB (102400); the lower bound
        // of 30000 is above the 28 KB that quality 50 gives, so the quality may not drop that far.
        Assert.InRange(size620, 30000, 51199);
        Assert.InRange(new FileInfo(Path.Combine(dir, "480.jpg")).Length, 30000, 102399);
        Assert.Equal(620, Pictures.SizeOf(Path.Combine(dir, "620.jpg")).Width);
    }

    [Fact]
    public void ProcessPhoto_saves_gif_through_the_quantizer_and_keeps_backups()
    {
        // The heavy noise (amplitude 100) has far more than 256 colours, so the GIF has to be
        // reduced to a palette, which the format caps at 256 entries.
        string dir = Pictures.Folder("processphoto-gif");
        string src = Pictures.Noise(Path.Combine(dir, "src.jpg"), 200, 100, 100);

        ProcessPhoto.Instance.Edit(src, Path.Combine(dir, "out.gif"), 100, 50, true);

        using (Image gif = Image.FromFile(Path.Combine(dir, "out.gif")))
        {
            Assert.Equal(ImageFormat.Gif, gif.RawFormat);
            Assert.Equal(new Size(100, 50), gif.Size);
            Assert.True(gif.Palette.Entries.Length <= 256);
        }
        // With the true argument used here, a copy of the source is expected in a backup folder
        // beside it.
        Assert.True(File.Exists(Path.Combine(dir, "backup", "src.jpg")));
    }

    [Fact]
    public void ProcessPhoto_converts_bytes_and_sharpens()
    {
        string dir = Pictures.Folder("processphoto-bytes");
        // The bytes are read from a file and saved again into a subfolder named by the last
        // argument, here STYLE, under the given folder.
        byte[] bytes = ProcessPhoto.ImagePathTobyteArray(Pictures.Save(Path.Combine(dir, "src.jpg"), 60, 40, Color.Yellow));
        ProcessPhoto.Instance.SaveImageByteToFile(bytes, dir + "/", "copy.jpg", "STYLE");
        Assert.Equal(new Size(60, 40), Pictures.SizeOf(Path.Combine(dir, "STYLE", "copy.jpg")));

        // A flat 80 grey with one brighter centre of 100: sharpening with strength 1 is expected
        // to push the centre a further 20 from its neighbours, to 120, while the corner pixel
        // stays 80.
        using (Bitmap b = new Bitmap(3, 3, PixelFormat.Format24bppRgb))
        {
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 3; y++)
                    b.SetPixel(x, y, Color.FromArgb(80, 80, 80));
            b.SetPixel(1, 1, Color.FromArgb(100, 100, 100));
            using (Bitmap sharp = new ImageEditorNew().KiSharpen(b, 1))
            {
                Assert.Equal(120, sharp.GetPixel(1, 1).R);
                Assert.Equal(80, sharp.GetPixel(0, 0).R);
            }
        }
    }

    [Fact]
    public void ProcessPhoto_moves_a_picture_replacing_the_target()
    {
        string dir = Pictures.Folder("processphoto-move");
        // The target already exists with other content (20 by 20 blue); after the move the source
        // is gone and the target holds the 10 by 10 picture.
        string src = Pictures.Save(Path.Combine(dir, "a.jpg"), 10, 10, Color.Red);
        string target = Pictures.Save(Path.Combine(dir, "sub", "a.jpg"), 20, 20, Color.Blue);

        ProcessPhoto.Instance.RemoveImage(src, target);

        Assert.False(File.Exists(src));
        Assert.Equal(new Size(10, 10), Pictures.SizeOf(target));
    }

    // Job 12: ImageEditorNew's edit modes.
    [Fact]
    public void ImageEditorNew_equal_height_crops_the_centre()
    {
        string dir = Pictures.Folder("editor-crop");
        // The left half is blue and the right half red; a centred 100 wide crop takes source x 50
        // to 149, so output x 20 is source 70 (blue) and output x 80 is source 130 (red).
        string src = Pictures.Save(Path.Combine(dir, "src.jpg"), 200, 100, Color.Blue, new Rectangle(100, 0, 100, 100), Color.Red);

        new ImageEditorNew().Edit(src, Path.Combine(dir, "out.jpg"), 100, 100, false, false, ImageEditorNew.PictureEditMode.EqualHeight);

        Assert.Equal(new Size(100, 100), Pictures.SizeOf(Path.Combine(dir, "out.jpg")));
        Assert.True(Pictures.Near(Color.Blue, Pictures.Pixel(Path.Combine(dir, "out.jpg"), 20, 50)));
        Assert.True(Pictures.Near(Color.Red, Pictures.Pixel(Path.Combine(dir, "out.jpg"), 80, 50)));

        // A target wider than the source is cut from its centre too, with no side bands.
        string square = Pictures.Save(Path.Combine(dir, "square.jpg"), 100, 100, Color.Red);
        // A 100 by 100 source cut to 200 by 100 must be red right to the edge at x 5 in both
        // editors, with no side bands.
        new ImageEditorNew().Edit(square, Path.Combine(dir, "wide.jpg"), 200, 100, false);
        ProcessPhoto.Instance.Edit(square, Path.Combine(dir, "wide2.jpg"), 200, 100, false);
        foreach (string wide in new[] { "wide.jpg", "wide2.jpg" })
            Assert.True(Pictures.Near(Color.Red, Pictures.Pixel(Path.Combine(dir, wide), 5, 50)), wide);
    }

    [Fact]
    public void ImageEditorNew_disorted_center_keeps_the_whole_picture_on_white()
    {
        // DisortedCenter fits the whole picture into the target and fills the rest with white: 200
        // by 100 becomes 100 by 50 in rows 25 to 74, and 100 by 200 becomes 50 by 100 in columns
        // 25 to 74.
        string dir = Pictures.Folder("editor-center");
        string wide = Pictures.Save(Path.Combine(dir, "wide.jpg"), 200, 100, Color.Red);
        string tall = Pictures.Save(Path.Combine(dir, "tall.jpg"), 100, 200, Color.Red);
        ImageEditorNew editor = new ImageEditorNew();

        editor.Edit(wide, Path.Combine(dir, "wide_out.jpg"), 100, 100, false, false, ImageEditorNew.PictureEditMode.DisortedCenter);
        editor.Edit(tall, Path.Combine(dir, "tall_out.jpg"), 100, 100, false, true, ImageEditorNew.PictureEditMode.DisortedCenter);

        string w = Path.Combine(dir, "wide_out.jpg"), t = Path.Combine(dir, "tall_out.jpg");
        Assert.Equal(new Size(100, 100), Pictures.SizeOf(w));
        // The probes at 10 and 90 fall in the white bands and the probe at 2 on the picture, first
        // for the wide source and then across it for the tall one.
        Assert.True(Pictures.Near(Color.White, Pictures.Pixel(w, 50, 10)));
        Assert.True(Pictures.Near(Color.Red, Pictures.Pixel(w, 2, 50)));
        Assert.True(Pictures.Near(Color.White, Pictures.Pixel(w, 50, 90)));
        Assert.True(Pictures.Near(Color.White, Pictures.Pixel(t, 10, 50)));
        Assert.True(Pictures.Near(Color.Red, Pictures.Pixel(t, 50, 2)));
        Assert.True(Pictures.Near(Color.White, Pictures.Pixel(t, 90, 50)));
    }

    [Fact]
    public void ImageEditorNew_draws_the_watermark_and_names_sizes()
    {
        string dir = Pictures.Folder("editor-watermark");
        string src = Pictures.Save(Path.Combine(dir, "src.jpg"), 200, 200, Color.White);
        // The mark is transparent except for a black 20 by 20 block at its top-left, so after
        // drawing, output pixel (10, 10) must be black and (60, 60) still white.
        string mark = Pictures.Save(Path.Combine(dir, "mark.png"), 100, 100, Color.Transparent, new Rectangle(0, 0, 20, 20), Color.Black);
        ImageEditorNew editor = new ImageEditorNew();

        editor.Edit(src, Path.Combine(dir, "out.jpg"), 100, 100, false, false, mark);
        // The .gif extension alone must make the output a real GIF.
        editor.Edit(src, Path.Combine(dir, "gif.gif"), 50, 50, false);
        // Given only a size, Edit makes a square and names it from the base with padded sides, as
        // in poster_0120_0120.jpg.
        editor.Edit(src, Path.Combine(dir, "poster"), 120);

        Assert.True(Pictures.Near(Color.Black, Pictures.Pixel(Path.Combine(dir, "out.jpg"), 10, 10)));
        Assert.True(Pictures.Near(Color.White, Pictures.Pixel(Path.Combine(dir, "out.jpg"), 60, 60)));
        using (Image gif = Image.FromFile(Path.Combine(dir, "gif.gif")))
            Assert.Equal(ImageFormat.Gif, gif.RawFormat);
        Assert.Equal(new Size(120, 120), Pictures.SizeOf(Path.Combine(dir, "poster_0120_0120.jpg")));
    }

    // Job 11: the picture centred on a widened canvas, both sides filled with the edge colour.
    [Fact]
    public void GenImage_fills_both_sides_with_the_edge_colour()
    {
        string dir = Pictures.Folder("genimage");
        // The source is green above row 50 and blue below it, so each widened row must repeat its
        // own edge colour: green at row 20 and blue at row 80 in both the first and last columns.
        string src = Pictures.Save(Path.Combine(dir, "src.jpg"), 100, 100, Color.Green, new Rectangle(0, 50, 100, 50), Color.Blue);
        string target = Path.Combine(dir, "out.jpg");

        Assert.Equal(target, DownLoadImage.Instance.GenImage(src, target, 300, 100));

        Assert.Equal(new Size(300, 100), Pictures.SizeOf(target));
        Assert.True(Pictures.Near(Color.Green, Pictures.Pixel(target, 0, 20)));
        Assert.True(Pictures.Near(Color.Blue, Pictures.Pixel(target, 0, 80)));
        Assert.True(Pictures.Near(Color.Green, Pictures.Pixel(target, 299, 20)));
        Assert.True(Pictures.Near(Color.Blue, Pictures.Pixel(target, 299, 80)));
    }

    // The picture calls take share paths in backslash form as the jobs do, and write under the share.
    [Fact]
    public void Picture_calls_work_on_share_paths()
    {
        const string share = @"\\photoserver.example\test\shared\";
        const string folder = "/photoserver.example/test/shared/";
        // The folder is cleared first so that files from a previous run cannot satisfy the asserts
        // below.
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        Pictures.Save(share + "src.png", 400, 300, Color.Green);
        Pictures.Save(share + "mark.png", 100, 100, Color.Transparent, new Rectangle(0, 0, 20, 20), Color.Black);
        // The source is named with its size, 1000 by 1000, as the compress call below expects of
        // its input.
        Pictures.Noise(share + "x_1000_1000.jpg", 1000, 1000, 24);

        ImageMagic.Instance.ConvertImage(share + "src.png", share + "converted.jpg", 90);
        ProcessPhoto.Instance.Edit(share + "src.png", share + "edited.jpg", 200, 200, true, false, ProcessPhoto.PictureEditMode.EqualHeight, share + "mark.png");
        Assert.True(new ImageChange().Thumbnail(share + "src.png", share + "thumb.jpg", 0, 200, 90, ImageChange.ImgThumbnailType.W));
        // The compress call must return its source path and leave that file under 500000 bytes at
        // its 1000 by 1000 size.
        Assert.Equal(share + "x_1000_1000.jpg", DownLoadImage.Instance.CompressTaoBaoPhoto("AAAAAAAAAAA01", share + "x_1000_1000.jpg", share + "x_0800_0800.jpg"));

        // Every output written through the backslash share form must be readable from the matching
        // slash folder, including the backup of the edited source.
        Assert.Equal(new Size(400, 300), Pictures.SizeOf(folder + "converted.jpg"));
        Assert.Equal(new Size(200, 200), Pictures.SizeOf(folder + "edited.jpg"));
        Assert.True(Pictures.Near(Color.Black, Pictures.Pixel(folder + "edited.jpg", 10, 10)));
        Assert.True(File.Exists(folder + "backup/src.png"));
        Assert.Equal(new Size(200, 150), Pictures.SizeOf(folder + "thumb.jpg"));
        Assert.InRange(new FileInfo(folder + "x_1000_1000.jpg").Length, 1, 499999);
        Assert.Equal(new Size(1000, 1000), Pictures.SizeOf(folder + "x_1000_1000.jpg"));
    }
}

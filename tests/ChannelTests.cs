/*
 * Tests for the channel photo jobs on DownLoadImage.Instance: each test seeds a white product
 * photo and, if asked, one watermark row, calls a generator, then checks the returned path and
 * samples pixels of the result. Photo clears and seeds the database row and the source file, and
 * AssertMarked reads the result back. The static constructor writes the watermark and logo
 * pictures once for the class, and StandIns.Start runs before every test. Inputs are passed as
 * backslash share paths, while results come back as forward-slash Folder paths.
 */
using System;
using System.Drawing;
using System.IO;
using DownLoadPhoto;
using Xunit;

/// <summary>
/// Jobs 6 and 8 through DownLoadImage.Instance: watermark settings from the SQL Server stand-in,
/// pictures and watermark files under /photoserver.example/, the DradaLio stand-in for the service.
/// </summary>
public class ChannelTests
{
    private const string Folder = "/photoserver.example/test/channel/";
    private const string Share = @"\\photoserver.example\test\channel\";
    private readonly DownLoadImage _jobs = DownLoadImage.Instance;

    /// <summary>
    /// Runs once, before any test in the class, so every test finds the same watermark and logo
    /// files. The black square and the blue square sit in opposite corners, so one probe can find
    /// each of them.
    /// </summary>
    static ChannelTests()
    {
        // Watermarks: a black square top left; the shop's logos: a blue square bottom right.
        Pictures.Save("/photoserver.example/PhotoSource/WaterMark/channel.png", 100, 100, Color.Transparent, new Rectangle(0, 0, 20, 20), Color.Black);
        foreach (string logo in new[] { "logo1", "logo2", "logo3", "logo-1200", "logo-750" })
            Pictures.Save("/photoserver.example/workpage/TaobaoDesc/" + logo + ".png", 100, 100, Color.Transparent, new Rectangle(80, 80, 20, 20), Color.Blue);
    }

    public ChannelTests()
    {
        StandIns.Start();
    }

    /// <summary>A white product photo of the style, with the watermark row for size and site.</summary>
    private static string Photo(string style, string name, int w, int h, string size, string site, string useLogo)
    {
        // Clears the style's earlier row first, so a rerun or an earlier test never leaves a
        // second row for the same style.
        StandIns.Sql("delete from watermarkfile where styleid = @p0", style);
        // A null useLogo seeds no watermark row at all; "Y" and "N" are stored as given.
        if (useLogo != null)
            StandIns.Sql("insert into watermarkfile (styleid, size, site, picpath, useLogo) values (@p0, @p1, @p2, 'channel.png', @p3)", style, size, site, useLogo);
        Pictures.Save(Folder + style + "/" + name, w, h, Color.White);
        // The result is the backslash share form of the same file, which is the form the jobs take
        // as input.
        return Share + style + @"\" + name;
    }

    /// <summary>
    /// Checks the size, then probes at a twentieth of each side from the corners and at the centre:
    /// for 800 x 800 the probes are (40,40) for the watermark, (400,400) for the white photo and
    /// (760,760) for the logo.
    /// </summary>
    private static void AssertMarked(string path, int w, int h, bool logo)
    {
        Assert.Equal(new Size(w, h), Pictures.SizeOf(path));
        Assert.True(Pictures.Near(Color.Black, Pictures.Pixel(path, w / 20, h / 20)), "watermark");
        Assert.True(Pictures.Near(Color.White, Pictures.Pixel(path, w / 2, h / 2)));
        // The logo corner must be blue exactly when logo is true, so this also fails when a logo
        // appears that should not.
        Assert.Equal(logo, Pictures.Near(Color.Blue, Pictures.Pixel(path, w - w / 20, h - h / 20)));
    }

    // Job 6
    [Fact]
    public void GenTaobaoPhoto_watermarks_through_the_service_when_the_logo_is_used()
    {
        string source = Photo("CHANNEL000101", "01_1_2_1_0800_0800.jpg", 900, 900, "800", "TAOBAO", "Y");

        // The last argument, true, is passed in every GenTaobaoPhoto call here.
        string result = _jobs.GenTaobaoPhoto("CHANNEL000101", source, 800, 800, 1, true);

        Assert.Equal(Folder + "CHANNEL000101/TAOBAO_1_0800_0800.jpg", result);
        AssertMarked(result, 800, 800, true);
    }

    [Fact]
    public void GenTaobaoPhoto_draws_the_watermark_itself_without_the_logo()
    {
        string source = Photo("CHANNEL000201", "01_1_2_1_0500_0500.jpg", 600, 600, "500", "TAOBAO", "N");

        string result = _jobs.GenTaobaoPhoto("CHANNEL000201", source, 500, 500, 2, true);

        Assert.Equal(Folder + "CHANNEL000201/TAOBAO_2_0500_0500.jpg", result);
        AssertMarked(result, 500, 500, false);
    }

    [Fact]
    public void GenTaobaoPhoto_1000_takes_the_B2C_800_photo_and_the_750_is_made_before_marking()
    {
        // The 1000 request is answered with an 800 picture built from the _B2C 800 file seeded on
        // the next line, under the JD site prefix.
        string source = Photo("CHANNEL000301", "01_1_2_1_1000_1000.jpg", 1000, 1000, "1000", "JD", "Y");
        Pictures.Save(Folder + "CHANNEL000301/01_1_2_1_0800_0800_B2C.jpg", 800, 800, Color.White);

        string result = _jobs.GenTaobaoPhoto("CHANNEL000301", source, 1000, 1000, 3, true, "JD");

        Assert.Equal(Folder + "CHANNEL000301/JD_3_0800_0800.jpg", result);
        AssertMarked(result, 800, 800, true);

        // An 800 x 1000 source asked for at 750 x 1000 yields a file whose name carries "4II" and
        // the 0750 width.
        string tall = Photo("CHANNEL000401", "01_1_2_1_0800_1000.jpg", 800, 1000, "750", "TAOBAO", "Y");
        Assert.Equal(Folder + "CHANNEL000401/TAOBAO_4II_0750_1000.jpg", _jobs.GenTaobaoPhoto("CHANNEL000401", tall, 750, 1000, 4, true));
        AssertMarked(Folder + "CHANNEL000401/TAOBAO_4II_0750_1000.jpg", 750, 1000, true);
    }

    [Fact]
    public void GenTaobaoPhoto_marks_the_800_by_1200_photo_twice_with_the_logo()
    {
        string source = Photo("CHANNEL000501", "SS_0800_1200.jpg", 800, 1200, "1200", "TAOBAO", "Y");

        string result = _jobs.GenTaobaoPhoto("CHANNEL000501", source, 800, 1200, 1, true);

        Assert.Equal(Folder + "CHANNEL000501/SS_0800_1200_B2CII.JPG", result);
        AssertMarked(result, 800, 1200, true);
        // The photo is marked once on the B2CII file, and no B2CIII file is made.
        Assert.False(File.Exists(Folder + "CHANNEL000501/SS_0800_1200_B2CIII.JPG"));
    }

    [Fact]
    public void GenTaobaoPhoto_without_a_watermark_row_converts_and_falls_back_to_the_source_on_errors()
    {
        string source = Photo("CHANNEL000601", "01_1_2_1_1000_1000.jpg", 1000, 1000, "1000", "TAOBAO", null);
        // With no watermark row the photo is still written under the site name at its own 1000 x
        // 1000 size.
        Assert.Equal(Folder + "CHANNEL000601/TAOBAO_1_1000_1000.jpg", _jobs.GenTaobaoPhoto("CHANNEL000601", source, 1000, 1000, 1, true));
        Assert.Equal(new Size(1000, 1000), Pictures.SizeOf(Folder + "CHANNEL000601/TAOBAO_1_1000_1000.jpg"));

        // This row names a watermark file that is never written, so marking fails and the job
        // returns the source path it was given.
        StandIns.Sql("insert into watermarkfile (styleid, size, site, picpath, useLogo) values ('CHANNEL000601', '500', 'TAOBAO', 'missing.png', 'N')");
        string small = Share + @"CHANNEL000601\01_1_2_1_0500_0500.jpg";
        Pictures.Save(Folder + "CHANNEL000601/01_1_2_1_0500_0500.jpg", 500, 500, Color.White);
        Assert.Equal(small, _jobs.GenTaobaoPhoto("CHANNEL000601", small, 500, 500, 1, true));
    }

    [Fact]
    public void GenTBC2CPhoto_and_GenTaobaoC2CPhoto_add_the_site_logo()
    {
        string source = Photo("CHANNEL0007", "01_1_2_1_0800_0800.jpg", 800, 800, "800", "TBC2C", "Y");

        // Both C2C generators name their files with the TBC2C prefix and add the blue logo.
        Assert.Equal(Folder + "CHANNEL0007/TBC2C_1_0800_0800.jpg", _jobs.GenTBC2CPhoto("CHANNEL0007", source, 800, 800, 1, true));
        AssertMarked(Folder + "CHANNEL0007/TBC2C_1_0800_0800.jpg", 800, 800, true);

        string small = Photo("CHANNEL0008", "01_1_2_1_0500_0500.jpg", 500, 500, "500", "TBC2C", "Y");
        Assert.Equal(Folder + "CHANNEL0008/TBC2C_2_0500_0500.jpg", _jobs.GenTaobaoC2CPhoto("CHANNEL0008", small, 500, 500, 2, true));
        AssertMarked(Folder + "CHANNEL0008/TBC2C_2_0500_0500.jpg", 500, 500, true);
        // No _1 file may be left next to the result.
        Assert.False(File.Exists(Folder + "CHANNEL0008/TBC2C_2_0500_0500_1.jpg"));

        string poster = Photo("CHANNEL0009", "SS_0800_1200.jpg", 800, 1200, "1200", "TBC2C", "N");
        Assert.Equal(Folder + "CHANNEL0009/SS_0800_1200_B2C.JPG", _jobs.GenTaobaoC2CPhoto("CHANNEL0009", poster, 800, 1200, 3, true));
        AssertMarked(Folder + "CHANNEL0009/SS_0800_1200_B2C.JPG", 800, 1200, false);

        // Without a watermark row a small 800x1200 source is copied to the B2C file, which is left whole as a source.
        string unmarked = Photo("CHANNEL0010", "SS_0800_1200.jpg", 800, 1200, "1200", "TBC2C", null);
        Assert.Equal(Folder + "CHANNEL0010/SS_0800_1200_B2C.JPG", _jobs.GenTBC2CPhoto("CHANNEL0010", unmarked, 800, 1200, 9, true));
        // Feeding the B2C file back in as its own source returns the same path and leaves the
        // picture at 800 x 1200.
        Assert.Equal(Folder + "CHANNEL0010/SS_0800_1200_B2C.JPG", _jobs.GenTBC2CPhoto("CHANNEL0010", Share + @"CHANNEL0010\SS_0800_1200_B2C.JPG", 800, 1200, 9, true));
        Assert.Equal(new Size(800, 1200), Pictures.SizeOf(Folder + "CHANNEL0010/SS_0800_1200_B2C.JPG"));
    }

    // Job 8
    [Fact]
    public void GenTBwhitepic_crops_the_subject_onto_a_white_square()
    {
        string dir = Folder + "WHITEPI0001/";
        // The red subject spans x 300 to 700 and y 400 to 600 of a white 1000 x 1000 page.
        Pictures.Save(dir + "01_1_2_1_1000_1000.png", 1000, 1000, Color.White, new Rectangle(300, 400, 400, 200), Color.Red);

        string result = _jobs.GenTBwhitepic("WHITEPI0001", Share + @"WHITEPI0001\01_1_2_1_1000_1000.png", 800, 800, 1, "TMALL");

        Assert.Equal(dir + "TMALL_SOURCE_1_0800_0800.jpg", result);
        Assert.Equal(new Size(800, 800), Pictures.SizeOf(result));
        // Red at x = 20 shows that the subject is widened to nearly the full 800 width of the
        // square, while the white at (400,100) shows the rows above it stay white.
        Assert.True(Pictures.Near(Color.Red, Pictures.Pixel(result, 400, 400)));
        Assert.True(Pictures.Near(Color.Red, Pictures.Pixel(result, 20, 400)));
        Assert.True(Pictures.Near(Color.White, Pictures.Pixel(result, 400, 100)));
        // The job's temporary folder must be empty afterwards.
        Assert.Empty(Directory.GetFiles("/photoserver.example/e-shop/photostemp/"));
    }

    [Fact]
    public void GenTBwhitepic_thumbnails_a_large_crop_and_answers_empty_on_errors()
    {
        string dir = Folder + "WHITEPI0002/";
        // Builds a 1000 x 1000 white page with a 600 x 600 noise square drawn at (200,200) and
        // saves it as 02.png, so the subject to crop is large and full of detail.
        Pictures.Save(dir + "01.jpg", 1000, 1000, Color.White);
        Pictures.Noise(dir + "noise.jpg", 600, 600, 127);
        using (Bitmap page = new Bitmap(dir + "01.jpg"))
        using (Image noise = Image.FromFile(dir + "noise.jpg"))
        {
            using (Graphics g = Graphics.FromImage(page))
                g.DrawImage(noise, 200, 200, 600, 600);
            page.Save(dir + "02.png");
        }

        // Unlike the other calls, this passes the forward-slash Folder path rather than the
        // backslash share form.
        string result = _jobs.GenTBwhitepic("WHITEPI0002", dir + "02.png", 800, 800, 2, "TMALL");

        Assert.Equal(dir + "TMALL_SOURCE_2_0800_0800.jpg", result);
        Assert.Equal(new Size(800, 800), Pictures.SizeOf(result));
        Assert.Empty(Directory.GetFiles("/photoserver.example/e-shop/photostemp/"));
        // A source that does not exist gives an empty string rather than an exception.
        Assert.Equal("", _jobs.GenTBwhitepic("WHITEPI0002", dir + "missing.jpg", 800, 800, 3, "TMALL"));
    }
}

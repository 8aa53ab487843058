/*
 * Tests for the database-driven jobs on DownLoadImage.Instance: each test seeds rows through
 * StandIns.Sql and source files under the share folder, runs one job, then checks the files
 * written, their pixel sizes and the rows recorded. The static constructor wipes the share tree
 * once per class, so files from earlier runs never satisfy an assertion, and StandIns.Start runs
 * before every test. ReadFsByJob is run inside a separate AppDomain, so that it reads a changed
 * REMOVEPATH setting.
 */
using System;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using DownLoadPhoto;
using Xunit;

/// <summary>
/// Jobs 1 to 5, 9 and 10 through DownLoadImage.Instance, against the SQL Server stand-in and the
/// folders that the tests' App.config names under /photoserver.example/test/ (the share).
/// </summary>
public class DatabaseJobTests
{
    private const string Share = "/photoserver.example/test/";
    /// <summary>
    /// These folders match the product, source, job and package paths in the test configuration;
    /// the assertions below read and write only inside them.
    /// </summary>
    private static readonly string Product = Share + "productphoto/", Source = Share + "PhotoSource/", Job = Share + "PhotoJob/", Package = Share + "Package/";
    private readonly DownLoadImage _jobs = DownLoadImage.Instance;

    static DatabaseJobTests()
    {
        if (Directory.Exists(Share))
            Directory.Delete(Share, true);
        // Created before any test runs, even though no test here writes to it.
        Directory.CreateDirectory("/photoserver.example/productphoto/VJIAHTML");
    }

    public DatabaseJobTests()
    {
        StandIns.Start();
    }

    /// <summary>
    /// Returns the encoded bytes to store in the imphot column; every call overwrites the same
    /// p.jpg file.
    /// </summary>
    private static byte[] Jpeg(int w, int h, Color colour)
    {
        string dir = Pictures.Folder("db-bytes");
        return File.ReadAllBytes(Pictures.Save(Path.Combine(dir, "p.jpg"), w, h, colour));
    }

    /// <summary>
    /// Runs ReadFsByJob as a host whose App.config has REMOVEPATH=Y: in an AppDomain of its own,
    /// since the settings are read-only once loaded.
    /// </summary>
    private static void ReadFsByJobWithRemovePath()
    {
        string config = Path.Combine(Pictures.Folder("removepath"), "Tests.dll.config");
        // Copies the running configuration with only the REMOVEPATH value turned from N to Y; the
        // plain text replace works only if that exact attribute text appears in the file.
        File.WriteAllText(config, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).Replace("\"REMOVEPATH\" value=\"N\"", "\"REMOVEPATH\" value=\"Y\""));
        AppDomain host = AppDomain.CreateDomain("removepath", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
        try
        {
            // DoCallBack is given a static method with no captured state, so nothing has to be
            // carried across the domain boundary.
            host.DoCallBack(RemovePathHost.Run);
        }
        finally
        {
            // Unloading in finally discards the second domain and its own DownLoadImage.Instance
            // even when the job throws.
            AppDomain.Unload(host);
        }
    }

    private static class RemovePathHost
    {
        /// <summary>
        /// Runs inside the second domain, where static fields are separate, so this Instance reads
        /// the REMOVEPATH=Y configuration.
        /// </summary>
        public static void Run()
        {
            DownLoadImage.Instance.ReadFsByJob();
        }
    }

    // Job 1
    [Fact]
    public void Read_downloads_each_photo_and_its_backup()
    {
        StandIns.Sql("delete from photosource");
        byte[] photo = Jpeg(80, 100, Color.Red);
        // The backup name PHCOLRXXa61.JPG is expected from the image name XX_2_1_1_0800_1000.jpg
        // together with the view a.
        StandIns.Sql("insert into photosource (simage, sistyl, siview, imname, imphot, modifydate) values (@p0, 'DLOADSTY001', 'a', 'XX_2_1_1_0800_1000.jpg', @p1, @p2)", Guid.NewGuid().ToString(), photo, DateTime.Now);
        // Older, longer files at both places are replaced whole.
        foreach (string old in new[] { Product + "DLOADSTY001/XX_2_1_1_0800_1000.jpg", Source + "DLOADSTY001/PHCOLRXXa61.JPG" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(old));
            // Zero-filled files twice the photo's length stand in the way, so the equality checks
            // below pass only if both files are written over in full.
            File.WriteAllBytes(old, new byte[photo.Length * 2]);
        }

        _jobs.Read();

        Assert.Equal(photo, File.ReadAllBytes(Product + "DLOADSTY001/XX_2_1_1_0800_1000.jpg"));
        Assert.Equal(photo, File.ReadAllBytes(Source + "DLOADSTY001/PHCOLRXXa61.JPG"));
    }

    [Fact]
    public void SavePhotoToFS_names_the_backup_by_type_view_size_and_gender()
    {
        StandIns.Sql("delete from photosource");
        byte[] photo = Jpeg(8, 10, Color.Blue);
        // Each pair is an image name and the backup file name expected for it, for example
        // 01_3_2_4_0800_1000.jpg becomes PHFOLD0146.JPG.
        string[][] cases =
        {
            new[] { "01_1_2_3_0400_0500.jpg", "PHCOLR0137.JPG" },
            new[] { "01_2_0_9_0800_1000.jpg", "PHCOLR01i60.JPG" },
            new[] { "01_3_2_4_0800_1000.jpg", "PHFOLD0146.JPG" },
            new[] { "01_4_2_5_0400_0500.jpg", "PHDUMY0157.JPG" },
        };
        foreach (string[] c in cases)
        {
            Guid id = Guid.NewGuid();
            // Each case gets a fresh id, and savePhotoToFS is called with that id and the style
            // directly.
            StandIns.Sql("insert into photosource (simage, sistyl, imname, imphot) values (@p0, 'BACKUPS0001', @p1, @p2)", id.ToString(), c[0], photo);
            _jobs.savePhotoToFS(id, "BACKUPS0001");
            Assert.True(File.Exists(Source + "BACKUPS0001/" + c[1]), c[1]);
        }
    }

    // Job 2
    [Fact]
    public void ReadSource_writes_the_source_and_its_size_set_once_a_day()
    {
        StandIns.Sql("delete from photosource");
        StandIns.Sql("insert into photosource (simage, sistyl, siview, imname, imphot, modifydate) values (@p0, 'SOURCES0001', 'v1', 'phcolr01a7.jpg', @p1, @p2)", Guid.NewGuid().ToString(), Jpeg(400, 400, Color.Green), DateTime.Now);

        _jobs.ReadSource();

        Assert.True(File.Exists(Source + "SOURCES0001/phcolr01a7.jpg"));
        // The 400 x 400 source is also written at other sizes, such as 500 x 500 and the 150 x 205
        // B2C file, for 10 files in all and 10 photo rows.
        Assert.Equal(new Size(500, 500), Pictures.SizeOf(Product + "SOURCES0001/01_2_1_1_0500_0500.jpg"));
        Assert.Equal(new Size(150, 205), Pictures.SizeOf(Product + "SOURCES0001/01_2_1_1_0150_0205_B2C.jpg"));
        Assert.Equal(10, Directory.GetFiles(Product + "SOURCES0001").Length);
        // The log key joins the style and the view with a double dash.
        Assert.Equal(1, StandIns.Sql("select * from savelog where a = 'SOURCES0001--v1'").Rows.Count);
        Assert.Equal(10, StandIns.Sql("select * from photo where sistyl = 'SOURCES0001'").Rows.Count);

        // The same row again the same day is skipped: nothing is written twice.
        File.Delete(Source + "SOURCES0001/phcolr01a7.jpg");
        _jobs.ReadSource();
        // Deleting the source copy and running again proves the second run is skipped, because the
        // file is not written again.
        Assert.False(File.Exists(Source + "SOURCES0001/phcolr01a7.jpg"));
    }

    // Job 3
    [Fact]
    public void ReadFsByStyle_makes_the_eshop_set_and_records_it()
    {
        Pictures.Save(Source + "ESHOPST0001/phcolr01a7.jpg", 400, 400, Color.Red);

        _jobs.ReadFsByStyle("ESHOPST0001", true);

        string[] made = Directory.GetFiles(Product + "ESHOPST0001").Select(Path.GetFileName).OrderBy(n => n).ToArray();
        // Nine files are listed for colour 01, including a 1000 x 1000 file made from a 400 x 400
        // source, while the next assertions expect one delete row in uploadtomall and ten photo
        // rows.
        Assert.Equal(new[] { "01_2_1_1_0068_0068_B2C.jpg", "01_2_1_1_0150_0205_B2C.jpg", "01_2_1_1_0200_0200.jpg", "01_2_1_1_0375_0375.jpg", "01_2_1_1_0400_0460_B2C.jpg", "01_2_1_1_0500_0500.jpg", "01_2_1_1_0520_0520.jpg", "01_2_1_1_0800_0800_B2C.jpg", "01_2_1_1_1000_1000.jpg" }, made);
        Assert.Equal(new Size(1000, 1000), Pictures.SizeOf(Product + "ESHOPST0001/01_2_1_1_1000_1000.jpg"));
        Assert.Equal(1, StandIns.Sql("select * from uploadtomall where action = 'delete' and path like '%ESHOPST0001%01_2_1_1'").Rows.Count);
        Assert.Equal(10, StandIns.Sql("select * from photo where sistyl = 'ESHOPST0001' and sicolr = '01'").Rows.Count);
    }

    [Fact]
    public void GenEshopPhoto_maps_photo_id_side_and_sex_from_the_file_name()
    {
        foreach (string name in new[] { "phcolr0137.jpg", "phcolr01c7.jpg", "phcolr01p7.jpg", "phcolr01c70.jpg", "phfold0117.jpg" })
            Pictures.Save(Source + "MAPPING0001/" + name, 100, 100, Color.Red);

        _jobs.ReadFsByStyle("MAPPING0001", false);

        // The prefixes are in the same order as the names above, so phcolr0137.jpg yields
        // 01_1_2_3, phcolr01c70.jpg yields 01_2_0_3 and phfold0117.jpg yields 01_3_2_1.
        foreach (string prefix in new[] { "01_1_2_3", "01_2_1_3", "01_1_2_P", "01_2_0_3", "01_3_2_1" })
            Assert.True(File.Exists(Product + "MAPPING0001/" + prefix + "_0500_0500.jpg"), prefix);
    }

    [Fact]
    public void GenEshopPhoto_also_writes_the_split_product_and_follows_a_redirected_style()
    {
        // The esmesk row pairs SPLITST000101 with EAPRODU000105, so the colour 01 picture of
        // SPLITST0001 is also expected as colour 05 under EAPRODU0001.
        StandIns.Sql("insert into esmesk (esskun, esosku, esstat) values ('SPLITST000101', 'EAPRODU000105', 0)");
        // The photojobstyle row for REDIRECT sends REDIRECT003 to REDIRECT009; no REDIRECT003
        // product folder may be made.
        StandIns.Sql("insert into photojobstyle (style8, styleid) values ('REDIRECT', 'REDIRECT009')");
        Pictures.Save(Source + "SPLITST0001/phcolr01a7.jpg", 100, 100, Color.Red);
        Pictures.Save(Source + "REDIRECT003/phcolr02a7.jpg", 100, 100, Color.Red);

        _jobs.ReadFsByStyle("SPLITST0001", false);
        _jobs.ReadFsByStyle("REDIRECT003", false);

        Assert.True(File.Exists(Product + "SPLITST0001/01_2_1_1_0500_0500.jpg"));
        Assert.True(File.Exists(Product + "EAPRODU0001/05_2_1_1_0500_0500.jpg"));
        Assert.True(File.Exists(Product + "REDIRECT009/02_2_1_1_0500_0500.jpg"));
        Assert.False(Directory.Exists(Product + "REDIRECT003"));
    }

    [Fact]
    public void ReadFsByJob_processes_known_styles_moves_unknown_ones_aside_and_removes_sources()
    {
        StandIns.Sql("insert into photojobstyle (style8, styleid) values ('JOBSTYLE', 'JOBSTYLE001')");
        Pictures.Save(Job + "JOBSTYLE001/phcolr03a7.jpg", 100, 100, Color.Red);
        Pictures.Save(Job + "UNKNOWNS001/phcolr03a7.jpg", 100, 100, Color.Red);
        ReadFsByJobWithRemovePath();

        Assert.True(File.Exists(Product + "JOBSTYLE001/03_2_1_1_0500_0500.jpg"));
        // The unknown style's folder is moved aside under a prefixed name in the job folder rather
        // than processed.
        Assert.True(File.Exists(Job + "款号有错UNKNOWNS001/phcolr03a7.jpg"));
        Assert.True(File.Exists(Source + "JOBSTYLE001/phcolr03a7.jpg"));
        // With REMOVEPATH=Y the known style's job folder is gone once its source has been copied
        // to the source folder and a photomove row written.
        Assert.False(Directory.Exists(Job + "JOBSTYLE001"));
        Assert.Equal(1, StandIns.Sql("select * from photomove where styleid = 'JOBSTYLE001' and colour = '03'").Rows.Count);
    }

    [Fact]
    public void GenMeTeePictures_cuts_the_352_square_into_the_small_squares()
    {
        // The 352 square product picture is seeded first, and the job is expected to cut the 40
        // and 300 squares from it.
        Pictures.Save(Product + "METEEST0001/XX_6_2_1_0352_0352.jpg", 352, 352, Color.Red);
        Pictures.Save(Source + "METEEST0001/phcolr01a7.jpg", 100, 100, Color.Red);

        _jobs.ReadFsByStyle("METEEST0001", false);

        Assert.Equal(new Size(40, 40), Pictures.SizeOf(Product + "METEEST0001/XX_6_2_1_0040_0040.jpg"));
        Assert.Equal(new Size(300, 300), Pictures.SizeOf(Product + "METEEST0001/XX_6_2_1_0300_0300.jpg"));
    }

    // Job 4
    [Fact]
    public void ReadFsEshop_makes_the_package_set_of_todays_folders()
    {
        // The package picture is nested under a numbered folder, the style and SEL, and its output
        // goes to a PAK-prefixed product folder.
        Pictures.Save(Package + "00001234/SOLLAFEN0001/SEL/pak_1_2_3.jpg", 200, 300, Color.Blue);

        _jobs.ReadFsEshop();

        string folder = Product + "PAKSOLLAFEN0001/";
        Assert.Equal(new Size(500, 500), Pictures.SizeOf(folder + "pak1_2_3_0500_0500.jpg"));
        Assert.Equal(new Size(800, 1200), Pictures.SizeOf(folder + "pak163.jpg"));
        // A 200 x 300 source yields a 500 x 500 square, an 800 x 1200 picture and a 46 x 69
        // picture, with two upload rows in uploadtomall.
        Assert.Equal(new Size(46, 69), Pictures.SizeOf(folder + "pak103.jpg"));
        Assert.Equal(2, StandIns.Sql("select * from uploadtomall where action = 'upload' and path like '%PAKSOLLAFEN0001%'").Rows.Count);
    }

    // Job 5
    [Fact]
    public void ReadPosterInFS_makes_the_poster_widths()
    {
        // An old poster row for the style must be gone after the job.
        StandIns.Sql("insert into poster (styleid, path) values ('POSTERS0001', 'old')");
        Pictures.Save(Source + "POSTERS0001/SEAL1.jpg", 1000, 500, Color.Red);
        Pictures.Save(Source + "POSTERS0001/SEAL'2.jpg", 1000, 500, Color.Red);

        _jobs.ReadPosterInFS("POSTERS0001");

        foreach (int w in new[] { 720, 700, 930, 750, 740 })
            Assert.Equal(new Size(w, w / 2), Pictures.SizeOf(Product + "POSTERS0001/SEAL1_0" + w + "_0" + (w / 2) + ".jpg"));
        Assert.Equal(0, StandIns.Sql("select * from poster where styleid = 'POSTERS0001'").Rows.Count);
        // The doubled quote in the LIKE pattern matches the single quote in SEAL'2.
        Assert.Equal(1, StandIns.Sql("select * from uploadtomall where action = 'delete' and path like '%POSTERS0001%SEAL''2'").Rows.Count);
    }

    // Job 9
    [Fact]
    public void DelImageToData_drops_only_the_rows_whose_file_is_missing()
    {
        Pictures.Save(Product + "DELETES0001/01_2_1_1_0500_0500.jpg", 10, 10, Color.Red);
        Pictures.Save(Source + "DELETES0001/phcolr01a7.jpg", 10, 10, Color.Red);
        Pictures.Save(Product + "DELETES0001/01_2_1_1_0240_0800.png", 10, 10, Color.Red);
        // Three rows have a file on disk, among them a png and a source file; the 0200_0200 row
        // has none.
        foreach (string view in new[] { "01_2_1_1_0500_0500", "phcolr01a7", "01_2_1_1_0240_0800", "01_2_1_1_0200_0200" })
            StandIns.Sql("insert into photo (sistyl, sicolr, siview) values ('DELETES0001', '01', @p0)", view);

        _jobs.DelImageToData();

        DataTable left = StandIns.Sql("select siview from photo where sistyl = 'DELETES0001' order by siview");
        // Only the row without a file is removed, whatever the file's extension or folder.
        Assert.Equal(new[] { "01_2_1_1_0240_0800", "01_2_1_1_0500_0500", "phcolr01a7" }, left.Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray());
    }

    // Job 10
    [Fact]
    public void CheckXXWaterMark_reads_the_watermark_and_presale_flags()
    {
        // The row with a null split holds the watermark flag 1 and the SPLIT row holds 0; both
        // rows have presale 1.
        StandIns.Sql("insert into xxwatermark (site, styleid, split, watermark, presale) values ('TAOBAO', 'MARKSTY0001', null, 1, 1), ('TAOBAO', 'MARKSTY0001', 'SPLIT', 0, 1)");
        bool preSale;

        Assert.True(_jobs.CheckXXWaterMark("TAOBAO", "MARKSTY0001"));
        // An empty split matches the null-split row.
        Assert.True(_jobs.CheckXXWaterMark("TAOBAO", "MARKSTY0001", "", out preSale));
        Assert.True(preSale);
        Assert.False(_jobs.CheckXXWaterMark("TAOBAO", "MARKSTY0001", "SPLIT", out preSale));
        Assert.True(preSale);
        // A site with no row gives false, and preSale is set to false as well.
        Assert.False(_jobs.CheckXXWaterMark("JD", "MARKSTY0001", "", out preSale));
        Assert.False(preSale);
    }
}

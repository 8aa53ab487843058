/*
 * Tests for the compression job: noise JPEGs of known sizes go through the DownLoadImage.Instance
 * compression methods, and each test checks whether a file ends up under its byte cap, which
 * output path comes back, and when the call falls back to a smaller photo or gives up.
 */
using System.IO;
using DownLoadPhoto;
using Xunit;

/// <summary>Job 7: channel photos kept under their size caps by re-encoding at falling quality.</summary>
public class CompressTests
{
    // Noise pictures of 1000 x 1000 re-encoded by ImageMagick: amplitude 24 gives about 523 KB at
    // quality 95 and 360 KB at 90; amplitude 16, 430 KB at 95; amplitude 8, 292 KB at 95 and 151 KB
    // at 90; amplitude 127 stays far above 512000 bytes at any quality tried.
    private readonly DownLoadImage _jobs = DownLoadImage.Instance;

    [Fact]
    public void CompressTaobaoPhoto_lowers_quality_until_under_512000_bytes()
    {
        string dir = Pictures.Folder("compress");
        string photo = Pictures.Noise(Path.Combine(dir, "a.jpg"), 1000, 1000, 24);
        string hard = Pictures.Noise(Path.Combine(dir, "b.jpg"), 1000, 1000, 127);

        // At the sizes above, amplitude 24 is over 512000 at quality 95 but 360 KB at 90, so the
        // 400000 lower bound holds only if the pass that succeeds lands above quality 90.
        Assert.True(_jobs.CompressTaobaoPhoto(photo));
        Assert.InRange(new FileInfo(photo).Length, 400000, 511999);
        // Amplitude 127 stays above the cap at every quality tried, so the call reports false.
        Assert.False(_jobs.CompressTaobaoPhoto(hard));
    }

    [Fact]
    public void IsValidPhotoForTaoBaoSize_retries_lower_only_for_PP_and_WW()
    {
        string dir = Pictures.Folder("compress-valid");
        string small = Pictures.Noise(Path.Combine(dir, "small.jpg"), 200, 200, 24);
        string plain = Pictures.Noise(Path.Combine(dir, "plain.jpg"), 1000, 1000, 24);
        string pp = Pictures.Noise(Path.Combine(dir, "PP.jpg"), 1000, 1000, 24);
        string output;

        // A 200 x 200 picture is already small enough, so it passes at once and its own path is
        // the output.
        Assert.True(_jobs.IsValidPhotoForTaoBaoSize(small, out output, 95));
        Assert.Equal(small, output);
        // A file of about 523 KB with an ordinary name fails at quality 95, and the output is
        // empty.
        Assert.False(_jobs.IsValidPhotoForTaoBaoSize(plain, out output, 95));
        Assert.Equal(string.Empty, output);
        // The same picture named PP passes, and the file itself is re-encoded below 500000 bytes.
        Assert.True(_jobs.IsValidPhotoForTaoBaoSize(pp, out output, 95));
        Assert.Equal(pp, output);
        Assert.True(new FileInfo(pp).Length < 500000);

        // Amplitude 16 is about 430 KB at quality 95, so it passes a 500000 cap and fails a 100000
        // cap.
        Assert.True(_jobs.IsValidPhotoForTaoBaoSizeInput(Pictures.Noise(Path.Combine(dir, "c.jpg"), 1000, 1000, 16), out output, 95, 500000));
        Assert.False(_jobs.IsValidPhotoForTaoBaoSizeInput(Pictures.Noise(Path.Combine(dir, "d.jpg"), 1000, 1000, 16), out output, 95, 100000));
    }

    [Fact]
    public void CompressTaoBaoPhoto_falls_back_to_the_800_photo()
    {
        string dir = Pictures.Folder("compress-fallback");
        string p1000 = Pictures.Noise(Path.Combine(dir, "x_1000_1000.jpg"), 1000, 1000, 127);
        string p0800 = Pictures.Noise(Path.Combine(dir, "x_0800_0800.jpg"), 800, 800, 16);

        // The 1000 photo cannot be compressed, and so can a missing one, so both calls fall back
        // to the 800 photo; when the fallback is the same hard photo, the result is empty.
        Assert.Equal(p0800, _jobs.CompressTaoBaoPhoto("AAAAAAAAAAA01", p1000, p0800));
        Assert.Equal(p0800, _jobs.CompressTaoBaoPhoto("AAAAAAAAAAA01", Path.Combine(dir, "missing.jpg"), p0800));
        Assert.Equal(string.Empty, _jobs.CompressTaoBaoPhoto("AAAAAAAAAAA01", p1000, p1000));
    }

    [Fact]
    public void CompressTaoBaoPhotoBySite_caps_PDD_at_100000_bytes()
    {
        string dir = Pictures.Folder("compress-site");
        string p1000 = Pictures.Noise(Path.Combine(dir, "x_1000_1000.jpg"), 1000, 1000, 8);
        string p0800 = Pictures.Noise(Path.Combine(dir, "x_0800_0800.jpg"), 300, 300, 8);

        // About 292 KB at quality 95 is over the 100000 cap for the PDD site, so the 300 x 300
        // fallback is used and must end up under that cap; for another site the 1000 photo fits
        // its cap and is returned.
        Assert.Equal(p0800, _jobs.CompressTaoBaoPhotoBySite("PDD", "AAAAAAAAAAA01", p1000, p0800));
        Assert.True(new FileInfo(p0800).Length < 100000);
        Assert.Equal(p1000, _jobs.CompressTaoBaoPhotoBySite("TAOBAO", "AAAAAAAAAAA01", p1000, p0800));
    }
}

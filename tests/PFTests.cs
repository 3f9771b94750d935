/*
 * Checks that PF renders text into a bitmap of its measured size, that it weighs RGB into gray
 * values the same for 32-bit and 24-bit bitmaps, and that a gray value becomes the alpha of a
 * white ABGR pixel.
 */
using System.Drawing;
using ObdaTor;
using Xunit;

public class PFTests {
    [Fact]
    public void TextBecomesABitmapOfItsMeasuredSize() {
        var font = new Font(FontFamily.GenericSansSerif, 12);
        var size = PF.Measure("Hi", font);
        var bm = PF.GetBitmap("Hi", font, Color.White, Color.Black);
        Assert.Equal(new[] { size.Width, size.Height }, new[] { bm.Width, bm.Height });
        Assert.Contains(PF.GetGrayScale(bm), v => v > 128);
        // Empty text gives no bitmap.
        Assert.Null(PF.GetBitmap("", font, Color.White));
    }

    [Fact]
    public void GrayScaleWeighsRGBAndABGRKeepsItInAlpha() {
        var bm = new Bitmap(3, 1);
        bm.SetPixel(0, 0, Color.White);
        bm.SetPixel(1, 0, Color.FromArgb(0, 255, 0));
        bm.SetPixel(2, 0, Color.FromArgb(0, 0, 255));
        // The row is padded with zeros up to the width asked for.
        Assert.Equal(new byte[] { 255, 182, 18, 0 }, PF.GetGrayScale(bm, 4));
        // A 24-bit bitmap, as a loaded JPEG gives, reads the same.
        var rgb = bm.Clone(new Rectangle(0, 0, 3, 1), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        Assert.Equal(new byte[] { 255, 182, 18 }, PF.GetGrayScale(rgb));
        // The gray value becomes alpha over white: 0x80 gives 0x80FFFFFF.
        Assert.Equal(new uint[] { 0x80FFFFFF, 0x00FFFFFF }, PF.GetABGR8888FromGrayScale(new byte[] { 0x80, 0 }));
    }
}

/*
 * Checks that an FX form paints each control as a quad at its Left, Top, Width and Height. Where
 * controls overlap, the one at the front of the Controls order shows. It also checks that a
 * control's own texture covers its background image, and that Color keeps ARGB values as ABGR.
 */
using System.Drawing;
using ObdaTor;
using Xunit;

public class FXTests {
    /// <summary>
    /// A 2x2 bitmap of one colour, stretched over the control's whole bounds.
    /// </summary>
    static Bitmap Filled(Color c) {
        var bm = new Bitmap(2, 2);
        using (var g = Graphics.FromImage(bm)) g.Clear(c);
        return bm;
    }

    [Fact]
    public void ControlsAreDrawnAtTheirBoundsTopmostFirst() {
        using (var f = new ObdaTor.FX.Form()) {
            f.ClientSize = new Size(100, 100);
            f.BackColor = ObdaTor.FX.Color.White;
            var red = new ObdaTor.FX.Control();
            var blue = new ObdaTor.FX.Control();
            f.Controls.Add(red);
            f.Controls.Add(blue);
            red.Left = 10; red.Top = 20; red.Width = 30; red.Height = 30;
            red.mTex = Texture.CreateFromImage(Filled(Color.Red));
            blue.Left = 30; blue.Top = 40; blue.Width = 30; blue.Height = 30;
            blue.BackgroundImage = Filled(Color.Blue);

            Gl.Paint(f);
            // 9,19 is just outside red's top-left corner at 10,20, so it shows the white form
            // background.
            Assert.Equal(new byte[] { 255, 255, 255, 255 }, Gl.Pixel(f, 9, 19));
            Assert.Equal(new byte[] { 255, 0, 0, 255 }, Gl.Pixel(f, 10, 20));
            // Blue covers x 30..59 and y 40..69, so 59,69 is its last pixel.
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, Gl.Pixel(f, 59, 69));
            // 35,45 lies in both controls; red was added first and so sits at the front of the
            // order.
            Assert.Equal(new byte[] { 255, 0, 0, 255 }, Gl.Pixel(f, 35, 45));

            // BringToFront moves blue to the front, so it now covers the overlap.
            blue.BringToFront();
            Gl.Paint(f);
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, Gl.Pixel(f, 35, 45));

            // A control's own texture shows over its background image.
            blue.mTex = Texture.CreateFromImage(Filled(Color.Lime));
            Gl.Paint(f);
            Assert.Equal(new byte[] { 0, 255, 0, 255 }, Gl.Pixel(f, 35, 45));
        }
    }

    [Fact]
    public void ColorKeepsARGBAsABGR() {
        // 0x80112233 is A 0x80, R 0x11, G 0x22, B 0x33; ABGR swaps R and B to give 0x80332211.
        var c = ObdaTor.FX.Color.FromArgb(unchecked((int)0x80112233));
        Assert.Equal(0x80332211u, c.mABGR);
        Assert.Equal(c.mABGR, ObdaTor.FX.Color.FromArgb(0x80, 0x11, 0x22, 0x33).mABGR);
        Assert.Equal(unchecked((int)0x80112233), c.toSDColor().ToArgb());
    }
}

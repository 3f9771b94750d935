/*
 * Checks shader programs, textures and primitive buffers against a current GL context. Each
 * program format must find a location for every attribute its PNCT bits name and for the mvpMatrix
 * and gColor uniforms. Textures grow but never shrink and take 24-bit bitmaps both whole and in
 * part. A box's buffer sizes follow its vertex count.
 */
using System.Drawing;
using System.Drawing.Imaging;
using ObdaTor;
using Xunit;

public class GeometryTests {
    /// <summary>
    /// Slot i matches bit i of getPNCT: bit 0 texcoord up to bit 3 position.
    /// </summary>
    static string[] Slot = { "texcoord", "color", "normal", "position" };

    [Fact]
    public void EachFormatsProgramFindsTheLocationsOfItsPNCTSlots() {
        using (Gl.Window(16, 16)) {
            // Walks every format from V3F up to NONE, which is left out.
            for (var fmt = ObdaTor.Program.Format.V3F; fmt < ObdaTor.Program.Format.NONE; ++fmt) {
                var p = ObdaTor.Program.Create(fmt);
                Assert.Equal(fmt, p.mFormat);
                for (int i = 0; i < 4; ++i) {
                    // An attribute location must exist exactly when its bit is set.
                    bool used = (p.getPNCT() & (1 << i)) != 0;
                    Assert.True(used == p.mAtrLoc.ContainsKey(Slot[i]), fmt + " " + Slot[i]);
                    if (used) Assert.True(p.mAtrLoc[Slot[i]] >= 0, fmt + " " + Slot[i]);
                }
                Assert.True(p.mUniLoc["mvpMatrix"] >= 0 && p.mUniLoc["gColor"] >= 0, fmt.ToString());
            }
        }
    }

    [Fact]
    public void TextureMaxSizeOnlyGrows() {
        using (Gl.Window(16, 16)) {
            var t = new Texture(16, 16);
            // (8,32) grows only the height to give 16x32, so true; (8,8) grows nothing, so false,
            // and the sizes stay as they are.
            Assert.True(t.maxSize(8, 32));
            Assert.False(t.maxSize(8, 8));
            Assert.Equal(new[] { 16, 32 }, new int[] { t.mWidth, t.mHeight });
        }
    }

    [Fact]
    public void TextureTakes24BitBitmapsWholeAndInPart() {
        using (Gl.Window(16, 16)) {
            var bm = new Bitmap(3, 2, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bm)) g.Clear(Color.Blue);
            bm.SetPixel(2, 1, Color.Red);
            var t = Texture.CreateFromImage(bm);
            var dot = new Bitmap(1, 1, PixelFormat.Format24bppRgb);
            dot.SetPixel(0, 0, Color.Lime);
            // One lime texel at x 1, y 0; the expected rows follow the bitmap from its top, so red
            // at 2,1 ends the second row.
            t.texSubImage2D(1, 0, dot);
            Assert.Equal(new byte[] {
                0, 0, 255, 255, 0, 255, 0, 255, 0, 0, 255, 255,
                0, 0, 255, 255, 0, 0, 255, 255, 255, 0, 0, 255,
            }, Gl.TexImage(3, 2));
        }
    }

    [Fact]
    public void PrimitiveExSizesFollowThePositions() {
        using (Gl.Window(16, 16)) {
            var p = new PrimitiveEx();
            // Six faces of four corners.
            p.createRectangler(0, 0, 0, 1, 2, 3);
            Assert.Equal(36, p.mCInd);
            p.createBufferColor();
            p.createBufferTexCoord();
            // A colour is one uint, 4 bytes, per vertex; a texcoord is two floats, 8 bytes.
            Assert.Equal(24 * 4, Gl.BufferSize(GL.ARRAY_BUFFER, p.mBuf[(int)Primitive.BufType.COLOR]));
            Assert.Equal(24 * 8, Gl.BufferSize(GL.ARRAY_BUFFER, p.mBuf[(int)Primitive.BufType.TEXCOORD]));
        }
    }
}

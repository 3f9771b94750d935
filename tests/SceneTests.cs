using System.Windows.Forms;
using ObdaTor;
using Xunit;

public class SceneTests {
    static PrimitiveEx Box(float x, float y, float z, float lx, float ly, float lz, uint abgr) {
        var p = new PrimitiveEx();
        p.createRectangler(x, y, z, lx, ly, lz);
        p.setColorAll(abgr);
        p.createNormal();
        return p;
    }

    [Fact]
    public void TheBoxCastsItsShadowOnThePlate() {
        using (var f = new Form()) {
            f.ClientSize = new System.Drawing.Size(200, 200);
            GL.Init(f.Handle);
            var scene = new Scene(f, 512, 512);
            // Seen from above, x right and y up; the light is up and to the right (+x).
            scene.setProjection(TUGL.Ortho(-5, 5, -5, 5, 1, 20));
            scene.setView(TUGL.LookAt(0, 0, 10, 0, 0, 0, 0, 1, 0));
            scene.setLightProj(TUGL.Ortho(-8, 8, -8, 8, 1, 30));
            scene.setLightView(TUGL.LookAt(6, 0, 8, 0, 0, 0, 0, 0, 1));
            scene.setLightDir(new float[] { 6, 0, 8 });
            scene.setColor(new float[] { 1, 1, 1, 1 });
            scene.mPrim = new Primitive[] { Box(-4, -4, -0.5f, 8, 8, 0.5f, 0xffffffff), Box(-1, -1, 0, 2, 2, 2, 0xff0000ff) };
            scene.mMVP = new float[][] { TUGL.Identity(), TUGL.Identity() };
            Gl.Paint(f);
            // Pixel x = (x+5)*20, y = (5-y)*20: the shadow spans x -2.5..-1 beside the box.
            var shade = Gl.Pixel(f, 64, 100);
            var lit = Gl.Pixel(f, 64, 30);
            Assert.True(lit[1] > 100 && shade[1] < lit[1] * 3 / 4, string.Join(",", shade) + " / " + string.Join(",", lit));
        }
    }
}

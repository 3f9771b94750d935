using System;
using Xunit;

public class MathTests {
    // m is column-major, as GL reads it: the point m * (x, y, z, 1).
    static float[] Apply(float[] m, float x, float y, float z) {
        var r = new float[3];
        for (int i = 0; i < 3; ++i) r[i] = m[i] * x + m[4 + i] * y + m[8 + i] * z + m[12 + i];
        return r;
    }

    static void Near(float[] expected, float[] actual) {
        for (int i = 0; i < expected.Length; ++i) Assert.Equal(expected[i], actual[i], 4);
    }

    [Fact]
    public void MultiplyAppliesTheRightOperandFirst() {
        float[] m = TUGL.Multiply(TUGL.Translate(1, 0, 0), TUGL.Scale(2, 2, 2));
        Near(new[] { 3f, 2f, 2f }, Apply(m, 1, 1, 1));
    }

    [Fact]
    public void OrthoLookAtRotateAndInverseMapPoints() {
        // The FX form's projection: pixel 0,0 is the top left corner.
        float[] o = TUGL.Ortho(0, 100, 100, 0, -1, 1);
        Near(new[] { -1f, 1f }, Apply(o, 0, 0, 0));
        Near(new[] { 1f, -1f }, Apply(o, 100, 100, 0));
        // The viewer's camera: z up, looking along +y from y=-1.
        float[] v = TUGL.LookAt(0, -1, 0, 0, 0, 0, 0, 0, 1);
        Near(new[] { 0f, 1f, -1f }, Apply(v, 0, 0, 1));
        Near(new[] { 0f, 1f, 0f }, Apply(TUGL.RotateZ((float)Math.PI / 2), 1, 0, 0));
        float[] m = TUGL.Translate(1, 2, 3, TUGL.RotateX(0.5f));
        Near(TUGL.Identity(), TUGL.Multiply(m, TUGL.Inverse(m)));
    }

    [Fact]
    public void CreateNormalFollowsTheWinding() {
        var pos = new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 };
        Near(new float[] { 0, 0, 1, 0, 0, 1, 0, 0, 1 }, TUGL.CreateNormal(pos, new ushort[] { 0, 1, 2 }));
        Near(new float[] { 0, 0, -1 }, TUGL.CreateNormal(pos, new ushort[] { 0, 2, 1 }));
    }
}

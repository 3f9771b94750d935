using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Test helper: windows with a current GL context, their paint, and what they show.
static class Gl {
    [DllImport("libGL.so.1")]
    static extern void glReadPixels(int x, int y, int width, int height, uint format, uint type, byte[] data);

    [DllImport("libGL.so.1")]
    static extern void glGetTexImage(uint target, int level, uint format, uint type, byte[] pixels);

    [DllImport("libGL.so.1")]
    static extern void glGetBufferParameteriv(uint target, uint pname, out int data);

    public static Form Window(int width, int height) {
        var f = new Form();
        f.ClientSize = new Size(width, height);
        GL.Init(f.Handle);
        GL.Viewport(0, 0, width, height);
        return f;
    }

    public static void Paint(Control c) {
        using (var bm = new Bitmap(1, 1))
        using (var g = Graphics.FromImage(bm)) {
            typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new PaintEventArgs(g, c.ClientRectangle) });
        }
    }

    // R, G, B, A of the pixel at x, y from the top left of the client area.
    public static byte[] Pixel(Control c, int x, int y) {
        var p = new byte[4];
        glReadPixels(x, c.ClientSize.Height - 1 - y, 1, 1, GL.RGBA, GL.UNSIGNED_BYTE, p);
        return p;
    }

    // R, G, B, A of each texel of the bound texture, rows from its t=0.
    public static byte[] TexImage(int width, int height) {
        var p = new byte[width * height * 4];
        glGetTexImage(GL.TEXTURE_2D, 0, GL.RGBA, GL.UNSIGNED_BYTE, p);
        return p;
    }

    public static int BufferSize(uint target, uint buffer) {
        int size;
        GL.BindBuffer(target, buffer);
        glGetBufferParameteriv(target, 0x8764 /* BUFFER_SIZE */, out size);
        return size;
    }

    public static T Field<T>(object o, string name) {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }
}

/*
 * Drives the viewer's window from outside: it builds the form as its Main does, paints it and
 * reads back pixels, and calls its key handlers to check the normal toggle and the lower limit of
 * zoom.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class ViewerTests {
    // The viewer's window, created as its Main creates it.
    static Form NewViewer() {
        // true allows the non-public constructor of the Program type in the Viewer assembly.
        return (Form)Activator.CreateInstance(Assembly.Load("Viewer").GetType("Program"), true);
    }

    static void Key(Form f, string on, Keys k) {
        // Calls the form's protected key handler directly with the given key.
        f.GetType().GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { new KeyEventArgs(k) });
    }

    [Fact]
    public void DrawsTheModelOverTheClearColour() {
        using (var f = NewViewer()) {
            Gl.Paint(f);
            // The wall in the middle of the window, in the colour program's floor of 0.2.
            var wall = Gl.Pixel(f, 240, 200);
            // The wall must show more red than blue, and red above 20.
            Assert.True(wall[0] > 20 && wall[0] > wall[2], string.Join(",", wall));
            // The bottom-left corner shows the opaque black clear colour.
            Assert.Equal(new byte[] { 0, 0, 0, 255 }, Gl.Pixel(f, 20, 460));
        }
    }

    [Fact]
    public void NSwitchesOncePerPressAndZoomStopsAtOneTenth() {
        using (var f = NewViewer()) {
            Key(f, "OnKeyDown", Keys.N);
            // A second KeyDown with no KeyUp between them does not switch back.
            Key(f, "OnKeyDown", Keys.N);
            Assert.True(Gl.Field<bool>(f, "mNormal"));
            Key(f, "OnKeyUp", Keys.N);
            Key(f, "OnKeyDown", Keys.N);
            Assert.False(Gl.Field<bool>(f, "mNormal"));

            Key(f, "OnKeyDown", Keys.Z);
            Key(f, "OnKeyDown", Keys.Down);
            // With Z and Down held, each paint zooms out; 90 paints are enough to reach the 0.1
            // floor.
            for (int i = 0; i < 90; ++i) Gl.Paint(f);
            Assert.Equal(0.1f, Gl.Field<float>(f, "mZoom"));
        }
    }
}

/*
 * Checks that a Model built from an ini file and its tab-separated data files notices a changed
 * file and rebuilds the buffer on the next draw. It also checks that ToBinFromIni writes the
 * expected header, that IniFile answers null for a missing section or key, and how UT parses
 * numbers.
 */
using System.IO;
using System.Linq;
using System.Threading;
using ObdaTor;
using Xunit;

public class ModelTests {
    /// <summary>
    /// The asset files sit in an assets folder next to the test binary.
    /// </summary>
    static string Assets = Path.Combine(UT.ExecutableDirectory(), "assets");

    [Fact]
    public void ChangedDataFileIsRebuiltOnTheNextDraw() {
        // The model's files are copied to a fresh folder so that overwriting them leaves the
        // shared assets as they are.
        var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        foreach (var file in Directory.GetFiles(Assets)) File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        using (var f = Gl.Window(64, 64)) {
            var prog = ObdaTor.Program.Create(ObdaTor.Program.Format.C4UB_V3F);
            var atr = prog.createAttrib();
            GL.UniformMatrix4fv(prog.mUniLoc["mvpMatrix"], 1, 0, TUGL.Scale(0.2f, 0.2f, 0.2f));
            GL.Uniform4fv(prog.mUniLoc["gColor"], 1, new float[] { 1, 1, 1, 1 });
            var model = Model.CreateFromIni(Path.Combine(dir, "house1.ini"));
            model.draw(atr);
            Assert.NotEqual(new byte[] { 0, 255, 0, 255 }, Gl.Pixel(f, 32, 32));

            // 0xff00ff00 is opaque green in ABGR; index 1 of mRenew marks the colour file.
            File.WriteAllText(Path.Combine(dir, "color.tsv"), string.Join("\t", Enumerable.Repeat("0xff00ff00", 34)) + "\n");
            // The watcher thread sets the flag; this polls for up to 100 × 50 ms, 5 seconds.
            for (int i = 0; i < 100 && !model.mRenew[1]; ++i) Thread.Sleep(50);
            Assert.True(model.mRenew[1]);
            model.draw(atr);
            // The draw that rebuilds the buffer clears the flag.
            Assert.False(model.mRenew[1]);
            Assert.Equal(new byte[] { 0, 255, 0, 255 }, Gl.Pixel(f, 32, 32));

            // An editor's save caught half-way: the old buffer stays and the next frame tries again.
            File.WriteAllText(Path.Combine(dir, "color.tsv"), "0xff0000ff\t0x");
            for (int i = 0; i < 100 && !model.mRenew[1]; ++i) Thread.Sleep(50);
            model.draw(atr);
            Assert.True(model.mRenew[1]);
            Assert.Equal(new byte[] { 0, 255, 0, 255 }, Gl.Pixel(f, 32, 32));
        }
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ToBinFromIniWritesTheHeader() {
        var bin = Model.ToBinFromIni(Path.Combine(Assets, "house1.ini"));
        // TUM, version 0, SCALE 1, one position file of 9 rows (low byte first), then the counts.
        Assert.Equal(new byte[] { (byte)'T', (byte)'U', (byte)'M', (byte)' ', (byte)'0', 1, 1, 9, 0, 1, 1, 1, 1 }, bin);
    }

    [Fact]
    public void IniFileGivesNullForWhatItLacks() {
        // Trim removes the \r of each CRLF line; -3 fits an sbyte.
        var ini = new IniFile("[BASIC]\r\nSCALE=-3\r\n\r\n[INDICES]\r\nFILE_0=indices.tsv\r\n");
        Assert.Equal(-3, ini.getInt8("BASIC", "SCALE"));
        Assert.Equal("indices.tsv", ini.getString("INDICES", "FILE_0"));
        // Section names are not trimmed on lookup, so "INDICES " is a different section.
        Assert.Null(ini.getString("INDICES ", "FILE_0"));
        Assert.Null(ini.getString("BASIC", "FILE_0"));
    }

    [Fact]
    public void UTSkipsEmptyEntriesAndReadsHexColours() {
        var sep = new char[] { '\t', '\n' };
        Assert.Equal(new ushort[] { 0, 1, 2 }, UT.ToUShortArray("0\t1\t2\n".Split(sep)));
        Assert.Equal(new float[] { -1.25f, 2 }, UT.ToFloatArray("-1.25\t2\n\n".Split(sep)));
        // "80" is read as hexadecimal even without 0x, giving 0x80.
        Assert.Equal(new uint[] { 0xff2030b0, 0x80 }, UT.ToUIntArray("0xff2030b0\t80\n".Split(sep)));
        // 9 is the tab character; the empty entry after "3\t" is dropped.
        Assert.Equal(new[] { new float[] { 1, 2 }, new float[] { 3 } }, UT.ToFloatJag(UT.Split(new[] { "1\t2", "3\t" }, 9)));
    }
}

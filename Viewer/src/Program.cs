/*
 * Shows a model loaded from an ini asset, plus three colored axis lines, in a GL-backed WinForms
 * window that redraws itself continuously. OnKeyDown and OnKeyUp record key state in a dictionary,
 * and OnPaint reads it every frame. Arrow keys rotate the view, or move the light while L is held,
 * or change the zoom while Z is held. N switches the model between a color-and-normal program and
 * one whose format adds texture coordinates and which also receives a light direction.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using ObdaTor;
using static TUGL;

class Program : Form {
    /// <summary>
    /// OnPaint indexes this dictionary directly, so the constructor seeds every key it reads to
    /// avoid a missing-key exception; any other key gets added on its first press.
    /// </summary>
    private Dictionary<Keys, bool> mKey = new Dictionary<Keys, bool>();
    private ObdaTor.Program mProgM;
    private Attrib mAtrbM;
    private ObdaTor.Program mProgN;
    private Attrib mAtrbN;
    private ObdaTor.Program mProgL;
    private Attrib mAtrbL;
    private PrimitiveEx mPriL;
    private Model mModel;
    /// <summary>
    /// The light angles feed Math.Cos and Math.Sin, so they are radians. All four angles change by
    /// 0.0625 per frame while a key is held.
    /// </summary>
    private float mAngleH = 0f, mAngleV = 0f, mLiDirH = 0f, mLiDirV = 0f;
    private float mZoom = 5f;
    private bool mInit;
    private bool mNormal = false;

    private Program() {
        SetStyle(ControlStyles.Opaque, true);
        ClientSize = new Size(480, 480);

        GL.Init(Handle);

        mProgM = ObdaTor.Program.Create(ObdaTor.Program.Format.C4UB_N3F_V3F);
        mAtrbM = mProgM.createAttrib();

        mProgN = ObdaTor.Program.Create(ObdaTor.Program.Format.T2F_C4UB_N3F_V3F);
        mAtrbN = mProgN.createAttrib();

        mProgL = ObdaTor.Program.Create(ObdaTor.Program.Format.C4UB_V3F);
        mAtrbL = mProgL.createAttrib();

        Model.ToBinFromIni(UT.ExecutableDirectory() + "/assets/house1.ini");
        mModel = Model.CreateFromIni(UT.ExecutableDirectory() + "/assets/house1.ini");

        mPriL = new PrimitiveEx();
        mPriL.mMode = GL.LINES;
        // These are three segments from -8 to 8 along X, Y and Z, paired by the indices. Each pair
        // of vertices gets one color, so each axis is a single color.
        mPriL.createBufferPosition(new float[] {
            -8, 0, 0, 8, 0, 0, 0, -8, 0, 0, 8, 0, 0, 0, -8, 0, 0, 8,
        });
        mPriL.createBufferIndices(new ushort[] { 0, 1, 2, 3, 4, 5 });
        mPriL.createBufferColor();
        mPriL.bufferSubColor(0, new uint[] {
            0xff0000ff, 0xff0000ff, 0xff00ff00, 0xff00ff00, 0xffff0000, 0xffff0000,
        });

        mKey[Keys.Left] = false;
        mKey[Keys.Up] = false;
        mKey[Keys.Right] = false;
        mKey[Keys.Down] = false;
        mKey[Keys.L] = false;
        mKey[Keys.N] = false;
        mKey[Keys.Z] = false;
    }

    protected override void OnKeyDown(KeyEventArgs e) {
        // N is checked before it is marked down, so a held N toggles the shading only once.
        if (e.KeyCode == Keys.N && !mKey[Keys.N]) {
            mNormal = !mNormal;
        }
        // This runs after the N check on purpose, so the toggle above still sees the previous
        // state.
        mKey[e.KeyCode] = true;
    }

    protected override void OnKeyUp(KeyEventArgs e) {
        mKey[e.KeyCode] = false;
    }

    protected override void OnPaint(PaintEventArgs e) {
        if (!mInit) {
            mInit = true;
            init();
        }
        // L takes precedence over Z; with neither held, the arrows rotate the view.
        if (mKey[Keys.L]) {
            if (mKey[Keys.Left]) mLiDirH += 0.0625f;
            if (mKey[Keys.Right]) mLiDirH -= 0.0625f;
            if (mKey[Keys.Up]) mLiDirV += 0.0625f;
            if (mKey[Keys.Down]) mLiDirV -= 0.0625f;
        }
        else if (mKey[Keys.Z]) {
            if (mKey[Keys.Left]) mZoom -= 1;
            if (mKey[Keys.Right]) mZoom += 1;
            if (mKey[Keys.Up]) mZoom += 0.0625f;
            if (mKey[Keys.Down]) mZoom -= 0.0625f;
            // The clamp keeps the ortho box non-empty and not inverted, e.g. 0.5 with Left gives
            // -0.5, which becomes 0.1.
            if (mZoom < 0.1f) { mZoom = 0.1f; }
        }
        else {
            if (mKey[Keys.Left]) mAngleH += 0.0625f;
            if (mKey[Keys.Right]) mAngleH -= 0.0625f;
            if (mKey[Keys.Up]) mAngleV += 0.0625f;
            if (mKey[Keys.Down]) mAngleV -= 0.0625f;
        }
        GL.ClearColor(0, 0, 0, 1);
        GL.Clear(GL.COLOR_BUFFER_BIT | GL.DEPTH_BUFFER_BIT);
        ObdaTor.Program prog = mProgM;
        Attrib atrb = mAtrbM;
        
        if (mNormal) {
            prog = mProgN;
            atrb = mAtrbN;
        }
        prog.use();
        // Aspect ratio widens the horizontal extent; a 480x480 client gives aspect = 1, so zoom 5
        // spans -5..5 on both axes.
        float aspect = (float)ClientSize.Width / ClientSize.Height;
        // The camera sits at (0,-1,0), looks at the origin with Z up, and its depth range is twice
        // the zoom either way.
        float[] mvp = Multiply(
            Ortho(-mZoom * aspect, mZoom * aspect, -mZoom, mZoom, -mZoom * 2, mZoom * 2),
            LookAt(0, -1, 0, 0, 0, 0, 0, 0, 1)
        );
        RotateX(mAngleV, mvp);
        RotateZ(mAngleH, mvp);
        GL.UniformMatrix4fv(prog.mUniLoc["mvpMatrix"], 1, 0, mvp);
        if (mNormal) {
            // This builds a unit vector from two angles: (0,0) gives (1,0,0), and a vertical angle
            // of π/2 gives (0,0,1).
            float[] lightDir = {
                (float)Math.Cos(mLiDirH) * (float)Math.Cos(mLiDirV),
                (float)Math.Sin(mLiDirH) * (float)Math.Cos(mLiDirV),
                (float)Math.Sin(mLiDirV),
            };
            GL.Uniform3fv(prog.mUniLoc["lightDir"], 1, lightDir);
        }
        GL.Uniform4fv(prog.mUniLoc["gColor"], 1, new float[] { 1f, 1f, 1f, 1f });

        mModel.draw(atrb);

        // The axes reuse the model's mvp, so both share one view; depth testing lets the model
        // hide them.
        mProgL.use();
        GL.UniformMatrix4fv(mProgL.mUniLoc["mvpMatrix"], 1, 0, mvp);
        GL.Uniform4fv(mProgL.mUniLoc["gColor"], 1, new float[] { 1f, 1f, 1f, 1f, });
        mPriL.draw(mAtrbL);

        GL.SwapBuffers();
        Task.Delay(1).Wait();

        // Invalidate queues the next paint, making a render loop, so per-frame key steps scale
        // with frame rate.
        Invalidate();
    }

    protected override void OnSizeChanged(EventArgs e) {
        // Only the viewport is updated here; the aspect ratio is recomputed on every paint.
        GL.Viewport(0, 0, ClientSize.Width, ClientSize.Height);
        base.OnSizeChanged(e);
    }

    private void init() {
        
        // These run once, on the first paint, and stay enabled for every later frame.
        GL.Enable(GL.DEPTH_TEST);
        GL.Enable(GL.CULL_FACE);
    }

    static void Main(string[] args) {
        Application.Run(new Program());
    }
}

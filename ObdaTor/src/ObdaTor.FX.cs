/*
 * Provides OpenGL-drawn color, control and form types shaped like their WinForms counterparts.
 * Color packs four channels into one 32-bit value with red in the low byte, and converts it to GL
 * clear colors, byte arrays and System.Drawing colors. A Control keeps its geometry and textured
 * quads; its setters mark it dirty and ask its ControlCollection to invalidate the owning form.
 * Form creates the GL context from its window handle and builds a textured shader program. On each
 * paint it clears, sets a pixel projection and draws every registered control back to front, then
 * swaps buffers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ObdaTor
{
    namespace FX
    {
        // ARGB -> ABGR
        public struct Color
        {
            /// <summary>
            /// Packed as A&lt;&lt;24 | B&lt;&lt;16 | G&lt;&lt;8 | R, so red sits in the low byte;
            /// the A, B, G and R properties below read it back with the same shifts.
            /// </summary>
            public UInt32 mABGR;

            /// <summary>
            /// Argument order follows System.Drawing (alpha first) while the constructor takes
            /// alpha last; each int is truncated to its low byte by the cast, so 256 becomes 0.
            /// </summary>
            public static Color FromArgb(int a, int r, int g, int b)
            {
                return new Color((byte)r, (byte)g, (byte)b, (byte)a);
            }

            /// <summary>
            /// Splits a 0xAARRGGBB int: for Blue, 0xFF0000FF gives r=0, g=0, b=0xFF, a=0xFF, which
            /// the constructor packs as mABGR 0xFFFF0000.
            /// </summary>
            public static Color FromArgb(int argb)
            {
                return new Color((byte)((argb >> 16) & 0xFF), (byte)((argb >> 8) & 0xFF), (byte)(argb & 0xFF), (byte)(argb >> 24));
            }

            /// <summary>
            /// Each named color is rebuilt on every get from its ARGB literal; unchecked is needed
            /// because literals at or above 0x80000000 do not fit in an int.
            /// </summary>
            public static Color Black
            {
                get
                {
                    return Color.FromArgb(unchecked((int)0xFF000000));
                }
            }

            public static Color Blue
            {
                get
                {
                    return Color.FromArgb(unchecked((int)0xFF0000FF));
                }
            }

            public static Color Cyan
            {
                get
                {
                    return Color.FromArgb(unchecked((int)0xFF00FFFF));
                }
            }

            public static Color Lime
            {
                get
                {
                    return Color.FromArgb(unchecked((int)0xFF00FF00));
                }
            }

            public static Color Magenta
            {
                get
                {
                    return Color.FromArgb(unchecked((int)0xFFFF00FF));
                }
            }

            public static Color Red
            {
                get
                {
                    return Color.FromArgb(unchecked((int)0xFFFF0000));
                }
            }

            public static Color White
            {
                get
                {
                    return Color.FromArgb(unchecked((int)0xFFFFFFFF));
                }
            }

            public static Color Yellow
            {
                get
                {
                    return Color.FromArgb(unchecked((int)0xFFFFFF00));
                }
            }

            public byte A
            {
                get
                {
                    return (byte)(mABGR >> 24);
                }
            }

            public byte B
            {
                get
                {
                    return (byte)((mABGR >> 16) & 0xFF);
                }
            }

            public byte G
            {
                get
                {
                    return (byte)((mABGR >> 8) & 0xFF);
                }
            }

            public byte R
            {
                get
                {
                    return (byte)(mABGR & 0xFF);
                }
            }

            /// <summary>
            /// Each byte is promoted to int before shifting; for a=0xFF the shifted value is
            /// negative as an int, and the UInt32 cast keeps the same bits.
            /// </summary>
            public Color(byte r, byte g, byte b, byte a)
            {
                mABGR = (UInt32)(((a << 24) | (b << 16) | (g << 8) | r));
            }

            /// <summary>
            /// Hands the channels to GL.ClearColor as floats in 0..1 in R, G, B, A order, e.g. a
            /// channel of 0x80 becomes 128/255, about 0.502; it only sets the clear color and
            /// clears nothing.
            /// </summary>
            public void glClearColor()
            {
                GL.ClearColor((mABGR & 0xFF) / 255f, ((mABGR >> 8) & 0xFF) / 255f, ((mABGR >> 16) & 0xFF) / 255f, (mABGR >> 24) / 255f);
            }

            /// <summary>
            /// Returns 16 bytes: four copies of A, B, G, R, which is mABGR read from its most to
            /// its least significant byte.
            /// </summary>
            public byte[] toByteArray()
            {
                byte[] ret = null;
                ret = new byte[16];
                ret[0] = A;
                ret[1] = B;
                ret[2] = G;
                ret[3] = R;
                ret[4] = A;
                ret[5] = B;
                ret[6] = G;
                ret[7] = R;
                ret[8] = A;
                ret[9] = B;
                ret[10] = G;
                ret[11] = R;
                ret[12] = A;
                ret[13] = B;
                ret[14] = G;
                ret[15] = R;

                return ret;
            }

            /// <summary>
            /// Reorders into System.Drawing's alpha-first FromArgb, so FromArgb and toSDColor
            /// round-trip the same four channels.
            /// </summary>
            public System.Drawing.Color toSDColor()
            {
                return System.Drawing.Color.FromArgb(A, R, G, B);
            }

        };

        /// <summary>
        /// Geometry lives in mLeft, mTop, mWidth and mHeight, mPri is the quad always drawn, and
        /// mPBack and mTBack exist only after BackgroundImage is set.
        /// </summary>
        public class Control
        {
            /// <summary>
            /// Holds a form's controls in stacking order: index 0 is the front, because
            /// Form.OnPaint draws from the last index down to 0.
            /// </summary>
            public class ControlCollection
            {
                public System.Windows.Forms.Form mForm;
                public List<Control> mList = new List<Control>();

                public ControlCollection(System.Windows.Forms.Form form)
                {
                    mForm = form;
                }

                /// <summary>
                /// Removes the first occurrence and reinserts at index 0; a control that was not in
                /// the list is inserted anyway.
                /// </summary>
                public void BringToFront(Control c)
                {
                    mList.Remove(c);
                    mList.Insert(0, c);
                }

                /// <summary>
                /// Appends at the back of the stacking order, so a later-added control is painted
                /// beneath earlier ones until brought to front; duplicates are not checked. Setting
                /// mCC is what lets the control's setters invalidate this form.
                /// </summary>
                public void Add(Control c)
                {
                    mList.Add(c);
                    c.mCC = this;
                }

                /// <summary>
                /// Only invalidates; the GL drawing itself happens later in the form's OnPaint.
                /// </summary>
                public void repaint()
                {
                    if (mForm != null)
                    {
                        mForm.Invalidate();
                    }
                 }
            }

            protected Control.ControlCollection mCC;
            protected System.Drawing.Font mFont;
            protected Color mBackColor;
            protected Color mForeColor;

            protected int mLeft;
            protected int mTop;
            protected int mWidth;
            protected int mHeight;

            /// <summary>
            /// Dirty flag set by the geometry setters and cleared in draw, which then rewrites the
            /// vertex positions once, however many setters ran since the last paint.
            /// </summary>
            protected bool mRePos;
            protected bool mVisible;

            /// <summary>
            /// mPri is the control's own quad; mPBack and mTBack stay null until BackgroundImage is
            /// set, and draw checks mPBack to decide whether to draw a background.
            /// </summary>
            public PrimitiveEx mPri;
            public PrimitiveEx mPBack;
            public Texture mTex;
            public Texture mTBack;

            public Color BackColor
            {
                get
                {
                    return mBackColor;
                }

                // renewTexture is an empty virtual hook here, so only a subclass that overrides it
                // turns the new color into something visible.
                set
                {
                    mBackColor = value;
                    renewTexture();
                }
            }

            public System.Drawing.Image BackgroundImage
            {
                get
                {
                    return null;
                }

                // Each set builds a new quad at the current position and a texture of the image's
                // size, replacing any previous ones; a null value throws at value.Width, and sizes
                // above 65535 wrap in the ushort cast.
                set
                {
                    mPBack = new PrimitiveEx();
                    mPBack.createRectZ(Left, Top, 0, Width, Height, 0x09);
                    mTBack = new Texture((ushort)value.Width, (ushort)value.Height, GL.BGRA_EXT, GL.UNSIGNED_BYTE);
                    using (var bm = new System.Drawing.Bitmap(value))
                    {
                        mTBack.texSubImage2D(0, 0, bm);
                    }
                }
            }

            /// <summary>
            /// Accepted and discarded; the getter always returns null.
            /// </summary>
            public System.Enum BackgroundImageLayout
            {
                get
                {
                    return null;
                }

                set
                {
                }
            }

            public Color ForeColor
            {
                get
                {
                    return mForeColor;
                }

                set
                {
                    mForeColor = value;
                }
            }

            public System.Drawing.Font Font
            {
                get
                {
                    return mFont;
                }

                set
                {
                    mFont = value;
                }
            }

            /// <summary>
            /// Height, Left, Top and Width setters only store the value and call rePos; the buffers
            /// are rewritten at the next draw.
            /// </summary>
            public int Height
            {
                get
                {
                    return mHeight;
                }

                set
                {
                    mHeight = value;
                    rePos();
                }
            }

            public int Left
            {
                get
                {
                    return mLeft;
                }

                set
                {
                    mLeft = value;
                    rePos();
                }
            }

            public int Top
            {
                get
                {
                    return mTop;
                }

                set
                {
                    mTop = value;
                    rePos();
                }
            }

            public bool Visible
            {
                get
                {
                    return mVisible;
                }

                // Changing visibility does not call rePos, so the form is not invalidated until
                // something else repaints it.
                set
                {
                    mVisible = value;
                }
            }

            public int Width
            {
                get
                {
                    return mWidth;
                }

                set
                {
                    mWidth = value;
                    rePos();
                }
            }

            /// <summary>
            /// With no collection yet (control not added), only the flag is set, and the new
            /// geometry takes effect at the first paint after the control is added.
            /// </summary>
            protected void rePos()
            {
                mRePos = true;
                if (mCC != null)
                {
                    mCC.repaint();
                }
            }

            /// <summary>
            /// Writes the current rectangle into the POSITION buffer of mPri and, if a background
            /// exists, of mPBack, so both quads always cover the same area.
            /// </summary>
            protected void rectZ()
            {
                mPri.bufferSubData<float>(Primitive.BufType.POSITION, 0, PrimitiveEx.RectZ(Left, Top, 0, Width, Height));
                if (mPBack != null)
                {
                    mPBack.bufferSubData<float>(Primitive.BufType.POSITION, 0, PrimitiveEx.RectZ(Left, Top, 0, Width, Height));
                }
            }

            /// <summary>
            /// The quad starts with zero size; since mRePos starts false, it gets real positions
            /// only after a geometry setter runs. 0x09 is the value Program's PNCT table holds for
            /// T2F_V3F, the format Form's program uses.
            /// </summary>
            public Control()
            {
                mVisible = true;
                mPri = new PrimitiveEx();
                mPri.createRectZ(0f, 0f, 0f, 0f, 0f, 0x09);
            }

            /// <summary>
            /// Needs the control to have been added; with mCC null this throws
            /// NullReferenceException.
            /// </summary>
            public void BringToFront()
            {
                mCC.BringToFront(this);
            }

            /// <summary>
            /// Called by Form.OnPaint with the form's Attrib while its program is in use.
            /// </summary>
            public virtual void draw(Attrib atr)
            {
                if (!mVisible) return;

                if (mRePos){
                    mRePos = false;
                    rectZ();
                }

                // The background goes first, so the control's own texture shows over it.
                if (mPBack != null)
                {
                    mTBack.bind();
                    mPBack.draw(atr);
                }

                // With mTex null nothing is bound here, so mPri samples whatever texture is still
                // bound, which is mTBack when a background was just drawn.
                if (mTex != null)
                {
                    mTex.bind();
                }

                mPri.draw(atr);
            }

            protected virtual void renewTexture()
            {
            }
        }

        public class Form : System.Windows.Forms.Form
        {
            /// <summary>
            /// Points at the most recently constructed Form; Repaint relies on it, so calling
            /// Repaint before any Form exists throws NullReferenceException.
            /// </summary>
            public static Form sObj;

            public Program mProg;
            public Attrib mAtrb;

            public Color mBackColor;
            /// <summary>
            /// This field and BackColor below hide the WinForms members of the same name; code
            /// holding a System.Windows.Forms.Form reference still reaches the base ones.
            /// </summary>
            public Control.ControlCollection Controls;

            public Form()
            {
                // If Init, Program.Create or Attrib throws, the finally disposes the half-built
                // window and the exception still propagates, leaving sObj pointing at the disposed
                // form.
                bool constructed = false;
                try
                {
                    sObj = this;
                    Controls = new Control.ControlCollection(this);
                    // Reading Handle makes WinForms create the window, so GL.Init gets a real
                    // window handle.
                    Init(this.Handle);
                    mProg = Program.Create(Program.Format.T2F_V3F);
                    // 0x09 is PNCT's entry for T2F_V3F, so this matches what mProg.createAttrib()
                    // would return.
                    mAtrb = new Attrib(mProg.mID, 0x09);
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        base.Dispose(true);
                    }
                }
            }

            public virtual Color BackColor
            {
                get
                {
                    return mBackColor;
                }

                set
                {
                    mBackColor = value;
                }
            }

            public static IntPtr[] Init(IntPtr ipHWnd)
            {
                return GL.Init(ipHWnd);
            }

            public static void Repaint()
            {
                sObj.Invalidate();
            }

            /// <summary>
            /// Each paint clears color and depth, turns on standard alpha blending, loads a
            /// projection over the client area in pixels (the units Control geometry uses), and
            /// sets gColor to opaque white so the textured fragment shader leaves texture colors
            /// unchanged.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                float[] clr = null;
                BackColor.glClearColor();
                GL.Clear(GL.COLOR_BUFFER_BIT | GL.DEPTH_BUFFER_BIT);
                GL.Enable(GL.BLEND);
                GL.BlendFunc(GL.SRC_ALPHA, GL.ONE_MINUS_SRC_ALPHA);
                mProg.use();
                GL.UniformMatrix4fv(mProg.mUniLoc["mvpMatrix"], 1, 0, TUGL.Ortho(0, ClientSize.Width, ClientSize.Height, 0, -1, 1));
                clr = new float[4];
                clr[0] = 1;
                clr[1] = 1;
                clr[2] = 1;
                clr[3] = 1;
                GL.Uniform4fv(mProg.mUniLoc["gColor"], 1, clr);
                // Draws from the back of the list to index 0, so index 0, where BringToFront puts
                // a control, is drawn last and appears on top.
                for (int i = Controls.mList.Count - 1; i >= 0; --i)
                {
                    Controls.mList[i].draw(mAtrb);
                }

                GL.SwapBuffers();
            }

            /// <summary>
            /// Left empty so WinForms does not erase the window with GDI; OnPaint clears the
            /// surface itself through GL.
            /// </summary>
            protected override void OnPaintBackground(PaintEventArgs pevent)
            {
            }

            /// <summary>
            /// Keeps the GL viewport matching the client area before the base raises SizeChanged.
            /// </summary>
            protected override void OnSizeChanged(EventArgs e)
            {
                GL.Viewport(0, 0, ClientSize.Width, ClientSize.Height);
                base.OnSizeChanged(e);
            }
        }
    }
}

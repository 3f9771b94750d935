/*
 * Builds GLSL programs from fixed vertex and fragment sources and renders a shadow-mapped scene.
 * Program compiles one shader pair per vertex Format, scans the source text for attribute and
 * uniform names to cache their locations, and maps each format to a PNCT byte for Attrib. Shadow
 * holds a depth-pass and a shaded-pass shader pair plus helpers that create an offscreen
 * framebuffer with a color texture and draw both passes. Scene hooks a form's Paint event. On the
 * first paint it sets up programs, framebuffer and uniforms from matrices given through its
 * setters, and on every paint it runs Shadow.Draw and swaps buffers.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows.Forms;

namespace ObdaTor
{
    /// <summary>
    /// Wraps one linked GL program: mID is the program, mFormat the vertex layout, and mAtrLoc and
    /// mUniLoc map names found in the sources to GL locations.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// The numeric values index SHADER_V, SHADER_F and PNCT, so entries in those arrays must
        /// stay in this order; NONE has no entry in any of them.
        /// </summary>
        public enum Format
        {
            V3F = 0,
            N3F_V3F = 1,
            C4UB_V3F = 2,
            C4UB_N3F_V3F = 3,
            T2F_V3F = 4,
            T2F_C4UB_V3F = 5,
            T2F_C4UB_N3F_V3F = 6,
            NONE = 7
        }

        /// <summary>
        /// In the lit formats diffuse is dot(lightDir, normal) clamped to 0.2..1, so faces turned
        /// away keep 20% brightness, and an all-zero normal skips lighting and keeps full color.
        /// </summary>
        static string[] SHADER_V = new string[]{
	// Format.V3F
	"attribute vec3 position;\n" + 
		"uniform mat4 mvpMatrix;\n" + 
		"uniform vec4 gColor;\n" + 
		"varying vec4 vColor;\n" + 
		"void main( void ){\n" +
		"\tvColor = gColor;\n" +
		"\tgl_Position = mvpMatrix * vec4( position, 1.0 );\n" +
		"}\n",
	// Format.N3F_V3F
	"attribute vec3 normal;\n" +
		"attribute vec3 position;\n" +
		"uniform mat4 mvpMatrix;\n" +
		"uniform vec4 gColor;\n" +
		"uniform vec3 lightDir;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"float diffuse = 1.0;\n" +
		"if( normal.x != 0.0 || normal.y != 0.0 || normal.z != 0.0 ){\n" +
		"diffuse = clamp( dot( lightDir, normal ), 0.2, 1.0 );\n" +
		"}\n" +
		"vColor = gColor * vec4( vec3( diffuse ),1.0 );\n" +
		"gl_Position = mvpMatrix * vec4( position, 1.0 );\n" +
		"}\n",
	// Format.C4UB_V3F
	"attribute vec4 color;\n" +
		"attribute vec3 position;\n" +
		"uniform mat4 mvpMatrix;\n" +
		"uniform vec4 gColor;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"vColor = gColor * color;\n" +
		"gl_Position = mvpMatrix * vec4( position, 1.0 );\n" +
		"}\n",
	// Format.C4UB_N3F_V3F
	"attribute vec4 color;\n" +
		"attribute vec3 normal;\n" +
		"attribute vec3 position;\n" +
		"uniform mat4 mvpMatrix;\n" +
		"uniform vec4 gColor;\n" +
		"uniform vec3 lightDir;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"float diffuse = 1.0;\n" +
		"if( normal.x != 0.0 || normal.y != 0.0 || normal.z != 0.0 ){\n" +
		"diffuse = clamp( dot( lightDir, normal ), 0.2, 1.0 );\n" +
		"}\n" +
		"vColor = gColor * color * vec4( vec3( diffuse ),1.0 );\n" +
		"gl_Position = mvpMatrix * vec4( position, 1.0 );\n" +
		"}\n",
	// Format.T2F_V3F
	"attribute vec2 texcoord;\n" +
		"attribute vec3 position;\n" +
		"uniform mat4 mvpMatrix;\n" +
		"uniform vec4 gColor;\n" +
		"varying vec2 vTexCoord;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"vColor = gColor;\n" +
		"vTexCoord = texcoord;\n" +
		"gl_Position = mvpMatrix * vec4( position, 1.0 );\n" +
		"}\n",
	// Format.T2F_C4UB_V3F
	"attribute vec2 texcoord;\n" +
		"attribute vec4 color;\n" +
		"attribute vec3 position;\n" +
		"uniform mat4 mvpMatrix;\n" +
		"uniform vec4 gColor;\n" +
		"varying vec2 vTexCoord;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"vColor = gColor * color;\n" +
		"vTexCoord = texcoord;\n" +
		"gl_Position = mvpMatrix * vec4( position, 1.0 );\n" +
		"}",
	// Format.T2F_C4UB_N3F_V3F
	"attribute vec2 texcoord;\n" +
		"attribute vec4 color;\n" +
		"attribute vec3 normal;\n" +
		"attribute vec3 position;\n" +
		"uniform mat4 mvpMatrix;\n" +
		"uniform vec4 gColor;\n" +
		"uniform vec3 lightDir;\n" +
		"varying vec2 vTexCoord;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"float diffuse = 1.0;\n" +
		"if( normal.x != 0.0 || normal.y != 0.0 || normal.z != 0.0 ){\n" +
		"diffuse = clamp( dot( lightDir, normal ), 0.2, 1.0 );\n" +
		"}\n" +
		"vColor = gColor * color * vec4( vec3( diffuse ),1.0 );\n" +
		"vTexCoord = texcoord;\n" +
		"gl_Position = mvpMatrix * vec4( position, 1.0 );\n" +
		"}"
};

        /// <summary>
        /// Textured variants discard fragments whose alpha is exactly 0, so fully transparent
        /// texels leave color and depth untouched; T2F_V3F tests alpha after multiplying by vColor,
        /// while the other two test the texture alone.
        /// </summary>
        static string[] SHADER_F = new string[]{
	// Format.V3F
	"precision mediump float;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"gl_FragColor = vColor;\n" +
		"}\n",

	// Format.N3F_V3F
	"precision mediump float;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"gl_FragColor = vColor;\n" +
		"}\n",

	// Format.C4UB_V3F
	"precision mediump float;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"gl_FragColor = vColor;\n" +
		"}\n",

	// Format.C4UB_N3F_V3F
	"precision mediump float;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"gl_FragColor = vColor;\n" +
		"}\n",

	// Format.T2F_V3F
	"precision mediump float;\n" +
		"uniform sampler2D texture;\n" +
		"varying vec2 vTexCoord;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"vec4 smpColor = texture2D( texture, vTexCoord ) * vColor;\n" +
		"if( smpColor.a == 0.0 )\n" +
		"discard;\n" +
		"gl_FragColor = smpColor;\n" +
		"}\n",

	// Format.T2F_C4UB_V3F
	"precision mediump float;\n" +
		"uniform sampler2D texture;\n" +
		"varying vec2 vTexCoord;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"vec4 smpColor = texture2D( texture, vTexCoord );\n" +
		"if( smpColor.a == 0.0 )\n" +
		"discard;\n" +
		"gl_FragColor = vColor * smpColor;\n" +
		"}\n",

	// Format.T2F_C4UB_N3F_V3F
	"precision mediump float;\n" +
		"uniform sampler2D texture;\n" +
		"varying vec2 vTexCoord;\n" +
		"varying vec4 vColor;\n" +
		"void main( void ){\n" +
		"vec4 smpColor = texture2D( texture, vTexCoord );\n" +
		"if( smpColor.a == 0.0 )\n" +
		"discard;\n" +
		"gl_FragColor = vColor * smpColor;\n" +
		"}\n"
};

        /// <summary>
        /// Indexed by Format and returned by getPNCT for Attrib; it has seven entries, so NONE (7)
        /// is out of range.
        /// </summary>
        static byte[] PNCT = new byte[]{
	8, // Format.V3F
	0x0C, // Format.N3F_V3F
	0x0A, // Format.C4UB_V3F
	0x0E, // Format.C4UB_N3F_V3F
	0x09, // Format.T2F_V3F
	0x0B, // Format.T2F_C4UB_V3F
	0x0F // Format.T2F_C4UB_N3F_V3F
};
        public uint mID;
        public Format mFormat;
        /// <summary>
        /// Filled only by addLocation; looking up a name the shaders do not declare throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<string, int> mAtrLoc = new Dictionary<string, int>();
        public Dictionary<string, int> mUniLoc = new Dictionary<string, int>();

        /// <summary>
        /// Links the pair, makes it current, then scans both sources; a name declared in both would
        /// be looked up twice into the same key.
        /// </summary>
        public Program(string vert, string frag)
        {
            mID = TUGL.CreateLinkProgram(vert, frag);
            use();

            addLocation(vert);
            addLocation(frag);
        }

        /// <summary>
        /// Splits each line on spaces, dropping empty pieces, and needs at least three words; the
        /// name is the third word up to ';'. For "uniform   mat4 dvpMatrix;" the words are uniform,
        /// mat4, dvpMatrix; and the name is dvpMatrix. Only ' ' separates, so a declaration
        /// indented with a tab never matches the first-word test.
        /// </summary>
        public void addLocation(string s)
        {
            string name;
            string[] words = null;
            string[] lines = s.Split('\n');
            for (int l = 0; l < lines.Length; ++l)
            {
                words = lines[l].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 3)
                {
                    continue;
                }

                name = words[2].Split(';')[0];
                if (words[0] == "attribute")
                {
                    mAtrLoc[name] = GL.GetAttribLocation(mID, name);
                }

                if (words[0] == "uniform")
                {
                    mUniLoc[name] = GL.GetUniformLocation(mID, name);
                }
            }
        }

        /// <summary>
        /// Format picks the shader pair by index, and NONE throws IndexOutOfRangeException. mFormat
        /// is set after construction, so a Program made with the public constructor keeps the
        /// default V3F.
        /// </summary>
        public static Program Create(Format f)
        {
            Program p = null;
            p = new Program(SHADER_V[(int)f], SHADER_F[(int)f]);
            p.mFormat = f;

            return p;
        }

        /// <summary>
        /// The Attrib gets this program's id and the PNCT byte of mFormat.
        /// </summary>
        public Attrib createAttrib()
        {
            var at = new Attrib(mID, getPNCT());
            return at;
        }

        public byte getPNCT()
        {
            return PNCT[(int)mFormat];
        }

        public void use()
        {
            GL.UseProgram(mID);
        }
    }

    /// <summary>
    /// Two shader pairs: index 0 for the depth pass seen from the light, and index 1 for the shaded
    /// pass that reads that depth back.
    /// </summary>
    public class Shadow
    {
        /// <summary>
        /// The depth fragment shader stores gl_FragCoord.z in red. The shaded one maps light-space
        /// depth from -1..1 to 0..1 with (z+1)/2 so it compares with that stored value, e.g. z=0.5
        /// becomes 0.75. A fragment more than 0.002 farther than the stored depth is drawn at half
        /// brightness, and diffuse is clamped to 0.3..1.
        /// </summary>
        static string[] SHADER_F = new string[]{
            // DepthShader.pixel
            "precision mediump float;\n"
            + "varying vec4 vPosition;\n"
            + "\n"
            + "void main( void )\n"
            + "{\n"
            + "\tgl_FragColor = vec4( gl_FragCoord.z, 0, 0, 0 );\n"
            + "}\n",
            // Shader.pixel
            "precision mediump float;\n"
            + "uniform vec3      lightDir;\n"
            + "uniform sampler2D texture;\n"
            + "varying vec4      vColor;\n"
            + "varying vec3      vNormal;\n"
            + "varying vec4      vDepth;\n"
            + "varying vec3      vPosition;\n"
            + "varying vec4      vTexCoord;\n"
            + "uniform mat4      invMatrix;\n"
            + "\n"
            + "void main( void )\n"
            + "{\n"
            + "\tvec3  light     = lightDir - vPosition;\n"
            + "\tvec3  invLight  = normalize( invMatrix * vec4( light, 0.0 ) ).xyz;\n"
            + "\tfloat diffuse   = clamp( dot( vNormal, invLight ), 0.3, 1.0 );\n"
            + "\tfloat shadow    = texture2DProj( texture, vTexCoord ).x;\n"
            + "\tvec4 depthColor = vec4( 1.0 );\n"
            + "\tif( vDepth.w > 0.0 ){\n"
            + "\t\tvec4 lightCoord = vDepth / vDepth.w;\n"
            + "\t\tlightCoord.z += 1.0;\n"
            + "\t\tlightCoord.z /= 2.0;\n"
            + "\t\tif( lightCoord.z - 0.002 > shadow ){\n"
            + "\t\t\tdepthColor = vec4( 0.5, 0.5, 0.5, 1.0 );\n"
            + "\t\t}\n"
            + "\t}\n"
            + "\tgl_FragColor = vColor * vec4( vec3( diffuse ),1.0 ) * depthColor;\n"
            + "}\n"
        };

        /// <summary>
        /// The shaded vertex shader carries three transforms of each vertex: vDepth through the
        /// light's dvpMatrix, vTexCoord through tMatrix for the projective lookup, and gl_Position
        /// through tmpMatrix, the camera's view-projection; mMatrix is the per-object model matrix
        /// in both shaders.
        /// </summary>
        static string[] SHADER_V = new string[] {
            // DepthShader.vertex
            "attribute vec3 position;\n"
            + "uniform   mat4 dvpMatrix;\n"
            + "uniform   mat4 mMatrix;\n"
            + "varying   vec4 vPosition;\n"
            + "\n"
            + "void main( void )\n"
            + "{\n"
            + "\tvPosition = dvpMatrix * mMatrix * vec4( position, 1.0 );\n"
            + "\tgl_Position = vPosition;\n"
            + "}\n",
            // Shader.vertex
            "attribute vec4 color;\n"
            + "attribute vec3 normal;\n"
            + "attribute vec3 position;\n"
            + "uniform   mat4 dvpMatrix;\n"
            + "uniform   mat4 tmpMatrix;\n"
            + "uniform   vec4 gColor;\n"
            + "uniform   mat4 mMatrix;\n"
            + "uniform   mat4 tMatrix;\n"
            + "varying   vec4 vColor;\n"
            + "varying   vec3 vNormal;\n"
            + "varying   vec4 vDepth;\n"
            + "varying   vec3 vPosition;\n"
            + "varying   vec4 vTexCoord;\n"
            + "\n"
            + "void main( void )\n"
            + "{\n"
            + "\tvColor      = gColor * color;\n"
            + "\tvNormal     = normal;\n"
            + "\tvDepth      = dvpMatrix * mMatrix * vec4( position, 1.0 );\n"
            + "\tvPosition   = ( mMatrix * vec4( position, 1.0 ) ).xyz;\n"
            + "\tvTexCoord   = tMatrix * vec4( vPosition, 1.0 );\n"
            + "\tgl_Position = tmpMatrix * mMatrix * vec4( position, 1.0 );\n"
            + "}\n"
        };

        /// <summary>
        /// Column-major, with the last four values as the translation, it scales by 0.5 and adds
        /// 0.5, mapping -1..1 to 0..1: x=-1 gives 0 and x=1 gives 1, turning light clip coordinates
        /// into texture coordinates.
        /// </summary>
        static float[] sTMatrix = new float[] {
                0.5f, 0.0f, 0.0f, 0.0f,
                0.0f, 0.5f, 0.0f, 0.0f,
                0.0f, 0.0f, 0.5f, 0.0f,
                0.5f, 0.5f, 0.5f, 1.0f
            };

        /// <summary>
        /// Leaves the new framebuffer and its 16-bit depth renderbuffer bound, which CreateTexture
        /// relies on to attach its color texture.
        /// </summary>
        public static uint CreateFrameBuffer(int width, int height)
        {
            uint framebuffer = GL.CreateFramebuffer();
            GL.BindFramebufferEXT(GL.FRAMEBUFFER, framebuffer);

            uint renderbuffer = GL.CreateRenderbuffer();
            GL.BindRenderbuffer(GL.RENDERBUFFER, renderbuffer);
            GL.RenderbufferStorage(GL.RENDERBUFFER, GL.DEPTH_COMPONENT16, width, height);
            GL.FramebufferRenderbuffer(GL.FRAMEBUFFER, GL.DEPTH_ATTACHMENT, GL.RENDERBUFFER, renderbuffer);

            return framebuffer;
        }

        /// <summary>
        /// Must follow CreateFrameBuffer: it attaches to whatever framebuffer is bound, then
        /// unbinds texture, renderbuffer and framebuffer so later drawing goes to the window.
        /// </summary>
        public static uint CreateTexture(int width, int height)
        {
            uint texture = GL.CreateTexture();
            GL.BindTexture(GL.TEXTURE_2D, texture);
            GL.TexImage2D(GL.TEXTURE_2D, 0, GL.RGBA, width, height, 0, GL.RGBA, GL.UNSIGNED_BYTE);
            GL.TexParameteri(GL.TEXTURE_2D, GL.TEXTURE_MAG_FILTER, (int)GL.LINEAR);
            GL.TexParameteri(GL.TEXTURE_2D, GL.TEXTURE_MIN_FILTER, (int)GL.LINEAR);
            GL.TexParameteri(GL.TEXTURE_2D, GL.TEXTURE_WRAP_S, (int)GL.CLAMP_TO_EDGE);
            GL.TexParameteri(GL.TEXTURE_2D, GL.TEXTURE_WRAP_T, (int)GL.CLAMP_TO_EDGE);
            GL.FramebufferTexture2DEXT(GL.FRAMEBUFFER, GL.COLOR_ATTACHMENT0, GL.TEXTURE_2D, texture, 0);
            GL.BindTexture(GL.TEXTURE_2D, 0);
            GL.BindRenderbuffer(GL.RENDERBUFFER, 0);
            GL.BindFramebufferEXT(GL.FRAMEBUFFER, 0);

            return texture;
        }

        /// <summary>
        /// Runs both passes each call: first into framebuffer at dwidth x dheight with the depth
        /// program, then into the window at cwidth x cheight with the main program. Each pass hands
        /// the uniform location named uni to Primitive.DrawLocation, and the second pass also hands
        /// it invMatrix.
        /// </summary>
        public static void Draw(
            Program prgd, Program prgm,
            int dwidth, int dheight,
            int cwidth, int cheight,
            uint framebuffer,
            float cr, float cg, float cb, float ca,
            Primitive[] pri,
            Attrib atrd, Attrib atrm,
            String uni,
            float[][] mvp)
        {
            prgd.use();
            GL.Viewport(0, 0, dwidth, dheight);
            GL.BindFramebufferEXT(GL.FRAMEBUFFER, framebuffer);
            // White clears the stored depth to 1.0 wherever nothing is drawn, so for points inside
            // the light's depth range z-0.002 never exceeds it and those areas are not shadowed.
            GL.ClearColor(1.0f, 1.0f, 1.0f, 1.0f);
            GL.ClearDepth(1.0);
            GL.Clear(GL.COLOR_BUFFER_BIT | GL.DEPTH_BUFFER_BIT);
            Primitive.DrawLocation(pri, atrd, prgd.mUniLoc[uni], mvp);

            prgm.use();
            GL.Viewport(0, 0, cwidth, cheight);
            GL.BindFramebufferEXT(GL.FRAMEBUFFER, 0);
            GL.ClearColor(cr, cg, cb, ca);
            GL.ClearDepth(1.0);
            GL.Clear(GL.COLOR_BUFFER_BIT | GL.DEPTH_BUFFER_BIT);
            Primitive.DrawLocation(pri, atrm, prgm.mUniLoc[uni], mvp, prgm.mUniLoc["invMatrix"]);
        }

        /// <summary>
        /// 0 gives the depth program and 1 the shaded one; mFormat stays V3F, so getPNCT does not
        /// describe these programs, and Scene builds their Attribs with explicit values.
        /// </summary>
        public static Program GetProgram(int idx)
        {
            Program p = new Program(SHADER_V[idx], SHADER_F[idx]);
            return p;
        }

        /// <summary>
        /// Copies 64 bytes (16 floats) into dst, allocating it when null; a shorter dst makes
        /// BlockCopy throw ArgumentException.
        /// </summary>
        public static float[] SetTMatrix(float[] dst)
        {
            if (dst == null)
            {
                dst = new float[16];
            }

            Buffer.BlockCopy(sTMatrix, 0, dst, 0, 16 * 4);

            return dst;
        }

        public static float[] SetTMatrix()
        {
            float[] tMatrix = SetTMatrix(null);
            return tMatrix;
        }


    }

    public class Scene
    {
        float[] mProjection;
        float[] mView;

        float[] mLightProj;
        float[] mLightView;

        float[] mColor;
        float[] mLightDir;

        /// <summary>
        /// mWidth and mHeight size the shadow map: framebuffer, texture and depth-pass viewport;
        /// the shaded pass uses the form's client size instead.
        /// </summary>
        int mWidth;
        int mHeight;

        bool mInit;

        Program mProgM;
        Program mProgD;

        Attrib mAtrb;
        Attrib mDAtr;

        uint mFrameBuffer;

        /// <summary>
        /// mPrim and mMVP are read on every paint, so they may be replaced between paints, unlike
        /// the matrices used only by init.
        /// </summary>
        public float[][] mMVP;

        public Primitive[] mPrim;

        public float mCR, mCG, mCB, mCA;

        /// <summary>
        /// GL work waits for the first paint; the light and camera setters, setColor and
        /// setLightDir must be called before that paint because init reads their values once.
        /// </summary>
        public Scene(Form f, int width, int height)
        {
            mInit = false;

            f.Paint += new PaintEventHandler(MyPaint);

            mWidth = width;
            mHeight = height;
        }

        public void MyPaint(Object sender, PaintEventArgs e)
        {
            Form f = null;

            // init runs once; mInit is set before calling it, so a throwing init is not retried on
            // later paints.
            if (!mInit)
            {
                mInit = true;
                init();
            }

            // The cast requires the Paint sender to be a System.Windows.Forms.Form, which holds
            // for the Form this constructor attached to.
            f = (Form)sender;

            Shadow.Draw(
                mProgD, mProgM,
                mWidth, mHeight,
                f.ClientSize.Width, f.ClientSize.Height,
                mFrameBuffer,
                mCR, mCG, mCB, mCA,
                mPrim,
                mDAtr, mAtrb,
                "mMatrix",
                mMVP);

            GL.SwapBuffers();
        }

        public void init()
        {
            mProgD = Shadow.GetProgram(0);
            mProgM = Shadow.GetProgram(1);

            // 0x0E and 0x08 equal the PNCT entries for C4UB_N3F_V3F and V3F, matching the
            // attributes each shader declares: color, normal and position for the shaded one,
            // position alone for depth.
            mAtrb = new Attrib(mProgM.mID, 0x0E);
            mDAtr = new Attrib(mProgD.mID, 0x08);

            // Depth testing and face culling stay enabled for the context from here on.
            GL.Enable(GL.DEPTH_TEST);
            GL.Enable(GL.CULL_FACE);

            mFrameBuffer = Shadow.CreateFrameBuffer(mWidth, mHeight);

            // Must run right after CreateFrameBuffer so the texture becomes that framebuffer's
            // color attachment.
            uint texture = Shadow.CreateTexture(mWidth, mHeight);

            // tMatrix is bias * light projection * light view, so a world position maps straight
            // to shadow-map texture coordinates; dvpMatrix is the same without the bias, used by
            // the depth pass and the depth comparison.
            float[] tMatrix = TUGL.Multiply(TUGL.Multiply(Shadow.SetTMatrix(), mLightProj), mLightView);
            float[] dvpMatrix = TUGL.Multiply(mLightProj, mLightView);
            float[] vpMatrix = TUGL.Multiply(mProjection, mView);

            mProgD.use();
            GL.UniformMatrix4fv(mProgD.mUniLoc["dvpMatrix"], 1, 0, dvpMatrix);

            // Uniforms are set once here and are kept by each program across frames; the texture
            // is bound to unit 0 only here, so the shaded pass samples it only as long as nothing
            // else rebinds that unit.
            mProgM.use();
            GL.BindTexture(GL.TEXTURE_2D, texture);
            GL.Uniform1i(mProgM.mUniLoc["texture"], 0);
            GL.Uniform4fv(mProgM.mUniLoc["gColor"], 1, mColor);
            GL.Uniform3fv(mProgM.mUniLoc["lightDir"], 1, mLightDir);
            GL.UniformMatrix4fv(mProgM.mUniLoc["tMatrix"], 1, 0, tMatrix);
            GL.UniformMatrix4fv(mProgM.mUniLoc["tmpMatrix"], 1, 0, vpMatrix);
            GL.UniformMatrix4fv(mProgM.mUniLoc["dvpMatrix"], 1, 0, dvpMatrix);
        }

        /// <summary>
        /// The setters keep the caller's array rather than a copy; since init uploads these values
        /// once, changes made after the first paint have no effect.
        /// </summary>
        public void setColor(float[] clr)
        {
            mColor = clr;
        }

        public void setLightDir(float[] dir)
        {
            mLightDir = dir;
        }

        public void setLightProj(float[] proj)
        {
            mLightProj = proj;
        }

        public void setLightView(float[] view)
        {
            mLightView = view;
        }

        public void setProjection(float[] proj)
        {
            mProjection = proj;
        }

        public void setView(float[] view)
        {
            mView = view;
        }



    }
}

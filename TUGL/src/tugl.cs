/*
 * Exposes OpenGL calls as static methods on GL and adds TUGL helpers for shader setup, buffer
 * creation, texture upload from bitmaps and 4x4 matrix math on 16-float arrays. GL keeps one
 * device context and one rendering context in static fields. The first two MakeCurrent overloads
 * set the device context, and SwapBuffers and the parameterless MakeCurrent read it, so a window
 * or paint-event MakeCurrent must come first. Array overloads hand the array to the native call
 * through Ptr, while int and IntPtr overloads pass an offset into a bound buffer or a raw address.
 * TUGL matrix helpers keep GL's column-major array layout and use System.Numerics.Matrix4x4 for
 * the arithmetic.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Text;

public unsafe partial class GL{
	/// <summary>
	/// GL enum values kept as static fields. Several share a value, such as LINES and ONE at 1, or
	/// LIGHT0 and COLOR_BUFFER_BIT at 0x4000, so each means something only for the parameter it is
	/// passed to.
	/// </summary>
	public static uint VERTEX_SHADER=0x8B31/*35633*/;
	public static uint VERTEX_ARRAY=0x8074/*32884*/;
	public static uint UNSIGNED_SHORT_4_4_4_4_REV=0x8365/*33637*/;
	public static uint UNSIGNED_SHORT_4_4_4_4=0x8033/*32819*/;
	public static uint UNSIGNED_SHORT=0x1403/*5123*/;
	public static uint UNSIGNED_INT=0x1405/*5125*/;
	public static uint UNSIGNED_BYTE=0x1401/*5121*/;
	public static uint TRIANGLE_STRIP=0x0005/*5*/;
	public static uint TRIANGLES=0x0004/*4*/;
	public static uint TEXTURE_WRAP_T=0x2803/*10243*/;
	public static uint TEXTURE_WRAP_S=0x2802/*10242*/;
	public static uint TEXTURE_MIN_FILTER=0x2801/*10241*/;
	public static uint TEXTURE_MAG_FILTER=0x2800/*10240*/;
	public static uint TEXTURE_COORD_ARRAY=0x8078/*32888*/;
	public static uint TEXTURE_2D=0x0DE1/*3553*/;
	public static uint TEXTURE0=0x84C0/*33984*/;
	public static uint STREAM_DRAW=0x88E0/*35040*/;
	public static uint STATIC_DRAW=0x88E4/*35044*/;
	public static uint SRC_ALPHA=0x0302/*770*/;
	public static uint SHORT=0x1402/*5122*/;
	public static uint RGBA=0x1908/*6408*/;
	/// <summary>
	/// REPEAT and NEAREST are typed int, unlike their neighbours, so they pass straight to
	/// TexParameteri's int param; LINEAR and CLAMP_TO_EDGE need a cast there.
	/// </summary>
	public static int REPEAT=0x2901;
	public static uint RENDERBUFFER=0x8D41/*36161*/;
	public static uint PROJECTION=0x1701/*5889*/;
	public static uint POSITION=0x1203/*4611*/;
	public static uint ONE_MINUS_SRC_ALPHA=0x0303/*771*/;
	public static uint ONE=0x0001/*1*/;
	public static uint NORMAL_ARRAY=0x8075/*32885*/;
	public static int NEAREST=0x2600;
	public static uint LIGHTING=0x0B50/*2896*/;
	public static uint LIGHT0=0x4000/*16384*/;
	public static uint LINES=0x0001/*1*/;
	public static uint LINEAR=0x2601/*9729*/;
	public static uint LEQUAL=0x0203/*515*/;
	public static uint INT=0x1404/*5124*/;
	public static uint INDEX_ARRAY=0x8077/*32887*/;
	public static uint INFO_LOG_LENGTH=0x8B84/*35716*/;
	public static uint GREATER=0x0204/*516*/;
	public static uint GEQUAL=0x0206/*518*/;
	public static uint FRAMEBUFFER=0x8D40/*36160*/;
	public static uint FRAGMENT_SHADER=0x8B30/*35632*/;
	public static uint FLOAT=0x1406/*5126*/;
	public static uint ELEMENT_ARRAY_BUFFER=0x8893/*34963*/;
	public static uint DYNAMIC_DRAW=0x88E8/*35048*/;
	public static uint DOUBLE=0x140A/*5130*/;
	public static uint DIFFUSE=0x1201/*4609*/;
	public static uint DEPTH_TEST=0x0B71/*2929*/;
	public static uint DEPTH_COMPONENT16=0x81A5/*33189*/;
	public static uint DEPTH_BUFFER_BIT=0x00000100/*256*/;
	public static uint DEPTH_ATTACHMENT=0x8D00/*36096*/;
	public static uint CULL_FACE=0x0B44/*2884*/;
	public static uint CURRENT_COLOR=0x0B00/*2816*/;
	public static uint CLAMP_TO_EDGE=0x812F/*33071*/;
	public static uint COMPILE_STATUS=0x8B81/*35713*/;
	public static uint COLOR_BUFFER_BIT=0x00004000/*16384*/;
	public static uint COLOR_ATTACHMENT0=0x8CE0/*36064*/;
	public static uint COLOR_ARRAY=0x8076/*32886*/;
	public static uint C4UB_V3F=0x2A23/*10787*/;
	public static uint C4UB_V2F=0x2A22/*10786*/;
	public static uint BYTE=0x1400/*5120*/;
	public static uint BLEND=0x0BE2/*3042*/;
	public static uint BGRA_EXT=0x80E1/*32993*/;
	public static uint ARRAY_BUFFER=0x8892/*34962*/;
	public static uint AMBIENT=0x1200/*4608*/;
	public static uint ALPHA_TEST=0x0BC0/*3008*/;
	public static uint ALPHA=0x1906/*6406*/;

	/// <summary>
	/// The alpha test compares each fragment's alpha against re using func, and it takes effect
	/// only while ALPHA_TEST is enabled.
	/// </summary>
	public static void AlphaFunc(uint func,float re){
		NativeMethods.glAlphaFunc(func,re);
	}

	public static void BindTexture(uint target,uint texture){
		NativeMethods.glBindTexture(target,texture);
	}
	/// <summary>
	/// Always binds to TEXTURE_2D; texture 0 unbinds it.
	/// </summary>
	public static void BindTexture(uint texture){
		NativeMethods.glBindTexture(TEXTURE_2D,texture);
	}

	public static void BlendFunc(uint sfactor,uint dfactor){
		NativeMethods.glBlendFunc(sfactor,dfactor);
	}

	/// <summary>
	/// mask takes COLOR_BUFFER_BIT, DEPTH_BUFFER_BIT or both ORed, e.g. 0x4000|0x100 = 0x4100
	/// clears color and depth in one call.
	/// </summary>
	public static void Clear(uint mask){
		NativeMethods.glClear(mask);
	}

	public static void ClearDepth(double depth){
		NativeMethods.glClearDepth(depth);
	}

	public static void ClearColor(float red,float green,float blue,float alpha){
		NativeMethods.glClearColor(red,green,blue,alpha);
	}

	public static void Color3ub(byte red,byte green,byte blue){
		NativeMethods.glColor3ub(red,green,blue);
	}

	public static void Color4ub(byte red,byte green,byte blue,byte alpha){
		NativeMethods.glColor4ub(red,green,blue,alpha);
	}

	/// <summary>
	/// The IntPtr forms pass a raw address that must stay valid until the draw that reads it,
	/// because without a bound buffer the client-array pointer calls only record the address.
	/// </summary>
	public static void ColorPointer<T>(int size,uint type,int stride,T[] pointer){
		NativeMethods.glColorPointer(size,type,stride,Ptr(pointer));
	}
	public static void ColorPointer(int size,uint type,int stride,IntPtr pointer){
		NativeMethods.glColorPointer(size,type,stride,pointer.ToPointer());
	}

	public static void DepthFunc(uint func){
		NativeMethods.glDepthFunc(func);
	}

	public static void DisableClientState(uint ary){
		NativeMethods.glDisableClientState(ary);
	}

	public static void DrawArrays(uint mode,int first,int count){
		NativeMethods.glDrawArrays(mode,first,count);
	}

	public static void DrawElements<T>(uint mode,int count,uint type,T[] indices){
		NativeMethods.glDrawElements(mode,count,type,Ptr(indices));
	}
	/// <summary>
	/// With an ELEMENT_ARRAY_BUFFER bound, GL reads this pointer as a byte offset into that buffer.
	/// For example, 6 with UNSIGNED_SHORT indices starts at the fourth index.
	/// </summary>
	public static void DrawElements(uint mode,int count,uint type,int offset){
		NativeMethods.glDrawElements(mode,count,type,(void*)offset);
	}
	public static void DrawElements(uint mode,int count,uint type,IntPtr indices){
		NativeMethods.glDrawElements(mode,count,type,indices.ToPointer());
	}

	public static void Enable(uint cap){
		NativeMethods.glEnable(cap);
	}

	public static void EnableClientState(uint ary){
		NativeMethods.glEnableClientState(ary);
	}

	public static void Finish(){
		NativeMethods.glFinish();
	}

	public static void Flush(){
		NativeMethods.glFlush();
	}

	/// <summary>
	/// The name is ASCII-encoded with '\0' appended to give the byte[] overload a zero-terminated
	/// string; non-ASCII characters become '?'.
	/// </summary>
	public static int GetAttribLocation(uint program,string name){
		int res=GetAttribLocation(program,Encoding.ASCII.GetBytes(name+"\0"));
		return res;
	}

	/// <summary>
	/// Maps an array's exact runtime type to a GL type enum, e.g. ushort[] gives UNSIGNED_SHORT and
	/// float[] gives FLOAT. Only the eight listed primitive arrays match; any other type, including
	/// struct arrays such as Vector3[], gives 0.
	/// </summary>
	public static uint GetType(Array ary){

		uint res;
		Type tt=default(Type);
		tt=ary.GetType();
		if(tt==typeof(byte[]))
		res=UNSIGNED_BYTE;
		else
		if(tt==typeof(ushort[]))
		res=UNSIGNED_SHORT;
		else
		if(tt==typeof(uint[]))
		res=UNSIGNED_INT;
		else
		if(tt==typeof(sbyte[]))
		res=BYTE;
		else
		if(tt==typeof(short[]))
		res=SHORT;
		else
		if(tt==typeof(int[]))
		res=INT;
		else
		if(tt==typeof(float[]))
		res=FLOAT;
		else
		if(tt==typeof(double[]))
		res=DOUBLE;
		else
		res=0;
		return res;
	}

	public static int GetUniformLocation(uint program,string name){
		byte[] nam=default(byte[]);
		nam=Encoding.ASCII.GetBytes(name);
		// Growing the array by one appends a zero byte, giving the same terminated string that
		// GetAttribLocation builds with '\0'.
		Array.Resize(ref nam,nam.Length+1);
		int res=GetUniformLocation(program,nam);
		return res;
	}
	public static void InterleavedArrays<T>(uint format,int stride,T[] pointer){
		NativeMethods.glInterleavedArrays(format,stride,Ptr(pointer));
	}
	public static void InterleavedArrays(uint format,int stride,void* pointer){
		NativeMethods.glInterleavedArrays(format,stride,pointer);
	}

	/// <summary>
	/// Returns GL's boolean as a byte, which is nonzero when cap is enabled.
	/// </summary>
	public static byte IsEnabled(uint cap){
		byte res=NativeMethods.glIsEnabled(cap);
		return res;
	}
	public static void Lightf(uint light,uint pname,float param){
		NativeMethods.glLightf(light,pname,param);
	}

	public static void LineWidth(float width){
		NativeMethods.glLineWidth(width);
	}

	public static void LoadIdentity(){
		NativeMethods.glLoadIdentity();
	}

	/// <summary>
	/// Multiplies the current fixed-function matrix by a view matrix through GLU; unlike
	/// TUGL.LookAt, it returns no array.
	/// </summary>
	public static void LookAt(float eyex,float eyey,float eyez,float centerx,float centery,float centerz,float upx,float upy,float upz){
		NativeMethods.gluLookAt(eyex,eyey,eyez,centerx,centery,centerz,upx,upy,upz);
	}

	public static IntPtr MakeCurrent(IntPtr ipHWnd){
		IntPtr res=default(IntPtr);
		// sHDC is stored before the context switch, so it stays set even when wglMakeCurrent
		// fails, and later SwapBuffers calls use it.
		sHDC=NativeMethods.GetDC(ipHWnd.ToInt32());
		// Binds the stored sHGLRC to this device context on the calling thread. The result is the
		// DC as an IntPtr, or IntPtr.Zero on failure.
		if(NativeMethods.wglMakeCurrent(sHDC,sHGLRC)==0){
		res=IntPtr.Zero;
		}
		else{
		res=new IntPtr(sHDC);
		}

		return res;
	}

	public static IntPtr MakeCurrent(PaintEventArgs e){
		IntPtr res=default(IntPtr);
		IntPtr hdc=default(IntPtr);
		// This HDC belongs to the paint Graphics, so it is usable only while that paint event
		// runs; drawing and SwapBuffers belong in the same handler.
		hdc=e.Graphics.GetHdc();
		sHDC=(HDC__*)hdc.ToInt32();
		if(NativeMethods.wglMakeCurrent(sHDC,sHGLRC)==0){
		res=IntPtr.Zero;
		}
		else{
		res=new IntPtr(sHDC);
		}

		return res;
	}

	/// <summary>
	/// A null rendering context detaches whatever context is current on this thread; true means the
	/// release succeeded.
	/// </summary>
	public static bool MakeCurrent(){
		bool res=default(bool);
		if(NativeMethods.wglMakeCurrent(sHDC,null)!=0){
		res=true;
		}
		else{
		res=false;
		}

		return res;
	}


	public static void MatrixMode(uint mode){
		NativeMethods.glMatrixMode(mode);
	}

	public static void NormalPointer<T>(uint type,int stride,T[] pointer){
		NativeMethods.glNormalPointer(type,stride,Ptr(pointer));
	}
	public static void NormalPointer(uint type,int stride,IntPtr pointer){
		NativeMethods.glNormalPointer(type,stride,pointer.ToPointer());
	}

	public static void Ortho(double left,double right,double bottom,double top,double zNear,double zFar){
		NativeMethods.glOrtho(left,right,bottom,top,zNear,zFar);
	}

	public static void PopMatrix(){
		NativeMethods.glPopMatrix();
	}

	public static void PushMatrix(){
		NativeMethods.glPushMatrix();
	}

	public static void Recti(int x1,int y1,int x2,int y2){
		NativeMethods.glRecti(x1,y1,x2,y2);
	}


	public static void Rotatef(float angle,float x,float y,float z){
		NativeMethods.glRotatef(angle,x,y,z);
	}


	public static void Scalef(float x,float y,float z){
		NativeMethods.glScalef(x,y,z);
	}

	public static void ShaderSource(uint shader,string source){
		ShaderSource(shader,Encoding.ASCII.GetBytes(source));
	}

	/// <summary>
	/// Presents the back buffer of sHDC, so it must follow a MakeCurrent that set that DC. It
	/// returns false when the native call reports 0.
	/// </summary>
	public static bool SwapBuffers(){
		bool res=default(bool);
		if(NativeMethods.SwapBuffers(sHDC)!=0){
		res=true;
		}
		else{
		res=false;
		}

		return res;
	}

	public static void TexCoordPointer<T>(int size,uint type,int stride,T[] pointer){
		NativeMethods.glTexCoordPointer(size,type,stride,Ptr(pointer));
	}
	public static void TexCoordPointer(int size,uint type,int stride,IntPtr pointer){
		NativeMethods.glTexCoordPointer(size,type,stride,pointer.ToPointer());
	}

	public static unsafe void TexImage2D<T>(uint target,int level,uint internalformat,int width,int height,int border,uint format,uint type,T[] pixels){
		NativeMethods.glTexImage2D(target,level,(int)(internalformat),width,height,border,format,type,Ptr(pixels));
	}
	/// <summary>
	/// Null pixel data makes GL allocate the level without filling it, for example to use as a
	/// render target or to fill later with TexSubImage2D.
	/// </summary>
	public static void TexImage2D(uint target,int level,uint internalformat,int width,int height,int border,uint format,uint type){
		NativeMethods.glTexImage2D(target,level,(int)(internalformat),width,height,border,format,type,null);
	}

	public static void TexParameteri(uint target,uint pname,int param){
		NativeMethods.glTexParameteri(target,pname,param);
	}

	/// <summary>
	/// Always writes level 0 of the texture bound to TEXTURE_2D, and the x,y,width,height region
	/// must lie inside that level.
	/// </summary>
	public static void TexSubImage2D<T>(int x,int y,int width,int height,uint format,uint type,T[] pixels){
		NativeMethods.glTexSubImage2D(TEXTURE_2D,0/*level=0*/,x,y,width,height,format,type,Ptr(pixels));
	}

	public static void Translatef(float x,float y,float z){
		NativeMethods.glTranslatef(x,y,z);
	}

	public static void VertexPointer<T>(int size,uint type,int stride,T[] pointer,int off){
		NativeMethods.glVertexPointer(size,type,stride,Ptr(pointer,off));
	}

	public static void VertexPointer<T>(int size,uint type,int stride,T[] pointer){
		NativeMethods.glVertexPointer(size,type,stride,Ptr(pointer));
	}

	/// <summary>
	/// The GL type comes from GetType, e.g. float[] gives FLOAT; for an unlisted element type, 0 is
	/// passed.
	/// </summary>
	public static void VertexPointer<T>(int size,int stride,T[] pointer){
		NativeMethods.glVertexPointer(size,GetType(pointer),stride,Ptr(pointer));
	}
	/// <summary>
	/// Use this form when an ARRAY_BUFFER is bound: the value is a byte offset into it, e.g. 12
	/// skips three floats of an interleaved vertex.
	/// </summary>
	public static void VertexPointer(int size,uint type,int stride,int offset){
		NativeMethods.glVertexPointer(size,type,stride,(void*)offset);
	}
	public static void VertexPointer(int size,uint type,int stride,IntPtr pointer){
		NativeMethods.glVertexPointer(size,type,stride,pointer.ToPointer());
	}

	public static void Viewport(int x,int y,int width,int height){
		NativeMethods.glViewport(x,y,width,height);
	}
	/// <summary>
	/// Shared handles for the device context and the rendering context. The first two MakeCurrent
	/// overloads write sHDC, and SwapBuffers and the release overload read it; MakeCurrent reads
	/// sHGLRC when binding.
	/// </summary>
	private static HDC__* sHDC;
	private static HGLRC__* sHGLRC;
};

public class TUGL{
	public static string AttachShaderSource(uint program,uint type,string source){
		 string res=AttachShaderSource(program,type,Encoding.ASCII.GetBytes(source));
		return res;
	}

	/// <summary>
	/// Compiles source as a shader of the given type and attaches it to program only if
	/// COMPILE_STATUS is nonzero; otherwise the info log is returned. A null return means success,
	/// and CreateLinkProgram relies on that.
	/// </summary>
	public static string AttachShaderSource(uint program,uint type,byte[] source){
		uint sh=default(uint);
		string log=default(string);
		sh=GL.CreateShader(type);
		GL.ShaderSource(sh,source);
		GL.CompileShader(sh);
		if(GL.GetShaderiv(sh,GL.COMPILE_STATUS)!=0)
		{
			GL.AttachShader(program,sh);
		}
		else
		{
			log=GL.GetShaderInfoLog(sh);
		}

		// Deleting here is valid even after attaching, because GL only flags an attached shader
		// and frees it once it is detached or its program is deleted. On the failure path, the
		// unattached shader is freed now.
		GL.DeleteShader(sh);
		return log;
	}

	/// <summary>
	/// Locks the whole bitmap for reading. The caller owns the returned BitmapData and must call
	/// UnlockBits on the same bitmap, as the texture helpers below do.
	/// </summary>
	public static System.Drawing.Imaging.BitmapData LockBits(System.Drawing.Bitmap bm){
		System.Drawing.Imaging.BitmapData res=default(System.Drawing.Imaging.BitmapData);
		System.Drawing.Rectangle rec=default(System.Drawing.Rectangle);
		rec=new System.Drawing.Rectangle(0,0,bm.Width,bm.Height);
		// Locked as 32-bit ARGB, converted if need be, since the BGRA uploads read 4 bytes a pixel.
		res=bm.LockBits(rec,System.Drawing.Imaging.ImageLockMode.ReadOnly,System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		return res;
	}

	/// <summary>
	/// Writes the flat normal of the triangle whose three indices start at ind[idx]. pos and nor
	/// hold packed x,y,z triples, so vertex k starts at element k*3.
	/// </summary>
	public static void CalcNormal(float[] pos,ushort[] ind,int idx,float[] nor){
		System.Numerics.Vector3 v1=new System.Numerics.Vector3();
		System.Numerics.Vector3 v0=new System.Numerics.Vector3();
		System.Numerics.Vector3 v2=new System.Numerics.Vector3();
		int i0=default(int);
		int i1=default(int);
		int i2=default(int);
		i0=ind[idx+0]*3;
		i1=ind[idx+1]*3;
		i2=ind[idx+2]*3;
		v0=new System.Numerics.Vector3(pos[i0],pos[i0+1],pos[i0+2]);
		v1=new System.Numerics.Vector3(pos[i1],pos[i1+1],pos[i1+2]);
		v2=new System.Numerics.Vector3(pos[i2],pos[i2+1],pos[i2+2]);
		// Example: v0=(1,0,0), v1=(0,0,0), v2=(0,1,0) give d10=(1,0,0), d21=(0,1,0) and
		// Cross(d21,d10)=(0,0,-1). Reversing the winding flips the sign. A degenerate triangle has
		// a zero cross product, and normalizing it gives NaN.
		System.Numerics.Vector3 d10=v0-v1;
		System.Numerics.Vector3 d21=v2-v1;
		System.Numerics.Vector3 nn=System.Numerics.Vector3.Normalize(System.Numerics.Vector3.Cross(d21,d10));
		// All three vertices get the same face normal, so a vertex shared by several triangles
		// keeps the normal of the last triangle CreateNormal processes, not an average.
		nor[i0+0]=nn.X;
		nor[i0+1]=nn.Y;
		nor[i0+2]=nn.Z;
		nor[i1+0]=nn.X;
		nor[i1+1]=nn.Y;
		nor[i1+2]=nn.Z;
		nor[i2+0]=nn.X;
		nor[i2+1]=nn.Y;
		nor[i2+2]=nn.Z;
	}

	/// <summary>
	/// Creates a buffer, binds it to target and reserves size bytes with no data. The buffer stays
	/// bound to target on return, so later offset-based pointer calls refer to it.
	/// </summary>
	public static uint CreateBuffer(uint target,int size,uint usage){
		uint res=default(uint);
		uint buff=default(uint);
		buff=GL.CreateBuffer();
		GL.BindBuffer(target,buff);
		GL.BufferData(target,size, IntPtr.Zero,usage);
		res=buff;
		return res;
	}

	/// <summary>
	/// Works like CreateBuffer, but fills the buffer from data, and it also leaves the buffer bound
	/// to target.
	/// </summary>
	public static uint CreateBufferData<T>(uint target,T[] data,uint usage){
		uint res=default(uint);
		uint buff=default(uint);
		buff=GL.CreateBuffer();
		GL.BindBuffer(target,buff);
		GL.BufferData<T>(target,data,usage);
		res=buff;
		return res;
	}

	/// <summary>
	/// Both stages are attached and the program is linked even when a stage failed. A compile error
	/// is only printed to the console with its log, and the program id is returned either way.
	/// </summary>
	public static uint CreateLinkProgram(string vert,string frag){
		string err=default(string);
		uint prg=GL.CreateProgram();
		err=AttachShaderSource(prg,GL.VERTEX_SHADER,vert);
		if(err!=null){
			Console.WriteLine("vertえらー["+err+"]");
		}
		err=AttachShaderSource(prg,GL.FRAGMENT_SHADER,frag);
		if(err!=null){
			Console.WriteLine("fragえらー["+err+"]");
		}
		GL.LinkProgram(prg);
		return prg;
	}

	/// <summary>
	/// nor has the same length as pos, so a vertex that no index refers to keeps a zero normal. ind
	/// is read in steps of three, so its length must be a multiple of three, or the last CalcNormal
	/// reads past its end and throws.
	/// </summary>
	public static float[] CreateNormal(float[] pos,ushort[] ind){
		int i=default(int);
		float[] nor=default(float[]);
		nor=new float[pos.Length];
		for(i=0;i<ind.Length;i+=3)
		CalcNormal(pos,ind,i,nor);
		return nor;
	}

	/// <summary>
	/// Reads 16 floats row by row into M11..M44. Because System.Numerics uses row vectors, this
	/// holds a GL column-major array in the matching layout unchanged: the translation at
	/// src[12..14] lands in M41..M43.
	/// </summary>
	public static System.Numerics.Matrix4x4 CreateMatrix4x4(float[] src){
		System.Numerics.Matrix4x4 res=default(System.Numerics.Matrix4x4);
		System.Numerics.Matrix4x4 m=new System.Numerics.Matrix4x4(
				src[0],src[1],src[2],src[3],
				src[4],src[5],src[6],src[7],
				src[8],src[9],src[10],src[11],
				src[12],src[13],src[14],src[15]);
		res=m;
		return res;
	}

	/// <summary>
	/// Each helper that takes dst fills and returns it, or allocates a new 16-float array when dst
	/// is null, so a caller can reuse one array every frame.
	/// </summary>
	public static float[] Identity(float[] dst){
		if(dst==null)
		dst=new float[16];
		float[] res=default(float[]);
		System.Numerics.Matrix4x4 m=System.Numerics.Matrix4x4.Identity;
		dst[0]=m.M11;
		dst[1]=m.M12;
		dst[2]=m.M13;
		dst[3]=m.M14;
		dst[4]=m.M21;
		dst[5]=m.M22;
		dst[6]=m.M23;
		dst[7]=m.M24;
		dst[8]=m.M31;
		dst[9]=m.M32;
		dst[10]=m.M33;
		dst[11]=m.M34;
		dst[12]=m.M41;
		dst[13]=m.M42;
		dst[14]=m.M43;
		dst[15]=m.M44;
		res=dst;
		return res;
	}

	public static float[] Identity(){
		float[] res=Identity(null);
		return res;
	}

	public static float[] Inverse(float[] src,float[] dst){
		if(dst==null)
		dst=new float[16];
		float[] res=default(float[]);
		System.Numerics.Matrix4x4 m;
		// The return value of Invert is not checked. For a singular src, System.Numerics fills the
		// output with NaN, and that NaN is copied into dst.
		System.Numerics.Matrix4x4.Invert(CreateMatrix4x4(src),out m);
		dst[0]=m.M11;
		dst[1]=m.M12;
		dst[2]=m.M13;
		dst[3]=m.M14;
		dst[4]=m.M21;
		dst[5]=m.M22;
		dst[6]=m.M23;
		dst[7]=m.M24;
		dst[8]=m.M31;
		dst[9]=m.M32;
		dst[10]=m.M33;
		dst[11]=m.M34;
		dst[12]=m.M41;
		dst[13]=m.M42;
		dst[14]=m.M43;
		dst[15]=m.M44;
		res=dst;
		return res;
	}

	public static float[] Inverse(float[] src){
		float[] res=Inverse(src,null);
		return res;
	}

	/// <summary>
	/// Builds a right-handed view matrix with System.Numerics in the same 16-float layout as the
	/// other helpers; unlike GL.LookAt, it changes no GL state.
	/// </summary>
	public static float[] LookAt(float eyeX,float eyeY,float eyeZ,float centerX,float centerY,float centerZ,float upX,float upY,float upZ,float[] dst){
		if(dst==null)
		dst=new float[16];
		float[] res=default(float[]);
		System.Numerics.Vector3 up=new System.Numerics.Vector3(upX,upY,upZ);
		System.Numerics.Vector3 center=new System.Numerics.Vector3(centerX,centerY,centerZ);
		System.Numerics.Vector3 eye=new System.Numerics.Vector3(eyeX,eyeY,eyeZ);
		System.Numerics.Matrix4x4 m=System.Numerics.Matrix4x4.CreateLookAt(eye,center,up);
		dst[0]=m.M11;
		dst[1]=m.M12;
		dst[2]=m.M13;
		dst[3]=m.M14;
		dst[4]=m.M21;
		dst[5]=m.M22;
		dst[6]=m.M23;
		dst[7]=m.M24;
		dst[8]=m.M31;
		dst[9]=m.M32;
		dst[10]=m.M33;
		dst[11]=m.M34;
		dst[12]=m.M41;
		dst[13]=m.M42;
		dst[14]=m.M43;
		dst[15]=m.M44;
		res=dst;
		return res;
	}

	public static float[] LookAt(float eyeX,float eyeY,float eyeZ,float centerX,float centerY,float centerZ,float upX,float upY,float upZ){
		float[] res=LookAt(eyeX,eyeY,eyeZ,centerX,centerY,centerZ,upX,upY,upZ,null);
		return res;
	}

	public static float[] Multiply(float[] val1,float[] val2,float[] dst){
		if(dst==null)
		dst=new float[16];
		float[] res=default(float[]);
		System.Numerics.Matrix4x4 ma=CreateMatrix4x4(val1);
		// Computes val2 × val1 in row-vector order, which is val1 × val2 in GL's column-major
		// terms: a vertex is transformed by val2 first, then by val1. For example, Multiply(proj,
		// view) gives the usual projection-times-view matrix.
		System.Numerics.Matrix4x4 m=System.Numerics.Matrix4x4.Multiply(CreateMatrix4x4(val2),ma);
		dst[0]=m.M11;
		dst[1]=m.M12;
		dst[2]=m.M13;
		dst[3]=m.M14;
		dst[4]=m.M21;
		dst[5]=m.M22;
		dst[6]=m.M23;
		dst[7]=m.M24;
		dst[8]=m.M31;
		dst[9]=m.M32;
		dst[10]=m.M33;
		dst[11]=m.M34;
		dst[12]=m.M41;
		dst[13]=m.M42;
		dst[14]=m.M43;
		dst[15]=m.M44;
		res=dst;
		return res;
	}

	public static float[] Multiply(float[] val1,float[] val2){
		float[] res=Multiply(val1,val2,null);
		return res;
	}

	public static float[] Ortho(float left,float right,float bottom,float top,float zNear,float zFar,float[] dst){
		if(dst==null)
		dst=new float[16];
		float[] res=default(float[]);
		// System.Numerics maps depth to the 0..1 range here, while the native glOrtho behind
		// GL.Ortho maps it to -1..1, so the two orthographic helpers give different z values.
		System.Numerics.Matrix4x4 m=System.Numerics.Matrix4x4.CreateOrthographicOffCenter(left,right,bottom,top,zNear,zFar);
		dst[0]=m.M11;
		dst[1]=m.M12;
		dst[2]=m.M13;
		dst[3]=m.M14;
		dst[4]=m.M21;
		dst[5]=m.M22;
		dst[6]=m.M23;
		dst[7]=m.M24;
		dst[8]=m.M31;
		dst[9]=m.M32;
		dst[10]=m.M33;
		dst[11]=m.M34;
		dst[12]=m.M41;
		dst[13]=m.M42;
		dst[14]=m.M43;
		dst[15]=m.M44;
		res=dst;
		return res;
	}

	public static float[] Ortho(float left,float right,float bottom,float top,float zNear,float zFar){
		float[] res=Ortho(left,right,bottom,top,zNear,zFar,null);
		return res;
	}

	public static float[] Perspective(float fovy,float aspect,float zNear,float zFar,float[] dst){
		if(dst==null)
		dst=new float[16];
		float[] res=default(float[]);
		// fovy is in degrees and is converted to radians, so 45 becomes about 0.7854.
		// System.Numerics throws ArgumentOutOfRangeException unless the angle is strictly between
		// 0 and π, both planes are positive and zNear is less than zFar.
		System.Numerics.Matrix4x4 m=System.Numerics.Matrix4x4.CreatePerspectiveFieldOfView((float)(fovy*(double)(float)Math.PI/180),aspect,zNear,zFar);
		dst[0]=m.M11;
		dst[1]=m.M12;
		dst[2]=m.M13;
		dst[3]=m.M14;
		dst[4]=m.M21;
		dst[5]=m.M22;
		dst[6]=m.M23;
		dst[7]=m.M24;
		dst[8]=m.M31;
		dst[9]=m.M32;
		dst[10]=m.M33;
		dst[11]=m.M34;
		dst[12]=m.M41;
		dst[13]=m.M42;
		dst[14]=m.M43;
		dst[15]=m.M44;
		res=dst;
		return res;
	}

	public static float[] Perspective(float fovy,float aspect,float zNear,float zFar){
		float[] res=Perspective(fovy,aspect,zNear,zFar,null);
		return res;
	}

	/// <summary>
	/// Here rad is already in radians, unlike fovy in Perspective. The rotation sits ahead of src
	/// in row-vector order, so vertices are rotated before src applies, as glRotatef does. src is
	/// overwritten in place and returned, and null starts from a new identity.
	/// </summary>
	public static float[] RotateX(float rad,float[] src){
		if(src==null)
		src=Identity();
		float[] res=default(float[]);
		System.Numerics.Matrix4x4 m;
		System.Numerics.Matrix4x4 m1=CreateMatrix4x4(src);
		m=System.Numerics.Matrix4x4.CreateRotationX(rad);
		System.Numerics.Matrix4x4 m2=System.Numerics.Matrix4x4.Multiply(m,m1);
		src[0]=m2.M11;
		src[1]=m2.M12;
		src[2]=m2.M13;
		src[3]=m2.M14;
		src[4]=m2.M21;
		src[5]=m2.M22;
		src[6]=m2.M23;
		src[7]=m2.M24;
		src[8]=m2.M31;
		src[9]=m2.M32;
		src[10]=m2.M33;
		src[11]=m2.M34;
		src[12]=m2.M41;
		src[13]=m2.M42;
		src[14]=m2.M43;
		src[15]=m2.M44;
		res=src;
		return res;
	}

	public static float[] RotateX(float rad){
		float[] res=RotateX(rad,null);
		return res;
	}

	/// <summary>
	/// Follows the same pattern as RotateX about the Y axis, and a passed src array changes for
	/// every holder of it.
	/// </summary>
	public static float[] RotateY(float rad,float[] src){
		if(src==null)
		src=Identity();
		float[] res=default(float[]);
		System.Numerics.Matrix4x4 m;
		System.Numerics.Matrix4x4 m1=CreateMatrix4x4(src);
		m=System.Numerics.Matrix4x4.CreateRotationY(rad);
		System.Numerics.Matrix4x4 m2=System.Numerics.Matrix4x4.Multiply(m,m1);
		src[0]=m2.M11;
		src[1]=m2.M12;
		src[2]=m2.M13;
		src[3]=m2.M14;
		src[4]=m2.M21;
		src[5]=m2.M22;
		src[6]=m2.M23;
		src[7]=m2.M24;
		src[8]=m2.M31;
		src[9]=m2.M32;
		src[10]=m2.M33;
		src[11]=m2.M34;
		src[12]=m2.M41;
		src[13]=m2.M42;
		src[14]=m2.M43;
		src[15]=m2.M44;
		res=src;
		return res;
	}

	public static float[] RotateY(float rad){
		float[] res=RotateY(rad,null);
		return res;
	}

	public static float[] RotateZ(float rad,float[] src){
		if(src==null)
		src=Identity();
		float[] res=default(float[]);
		System.Numerics.Matrix4x4 m;
		System.Numerics.Matrix4x4 m1=CreateMatrix4x4(src);
		m=System.Numerics.Matrix4x4.CreateRotationZ(rad);
		System.Numerics.Matrix4x4 m2=System.Numerics.Matrix4x4.Multiply(m,m1);
		src[0]=m2.M11;
		src[1]=m2.M12;
		src[2]=m2.M13;
		src[3]=m2.M14;
		src[4]=m2.M21;
		src[5]=m2.M22;
		src[6]=m2.M23;
		src[7]=m2.M24;
		src[8]=m2.M31;
		src[9]=m2.M32;
		src[10]=m2.M33;
		src[11]=m2.M34;
		src[12]=m2.M41;
		src[13]=m2.M42;
		src[14]=m2.M43;
		src[15]=m2.M44;
		res=src;
		return res;
	}

	public static float[] RotateZ(float rad){
		float[] res=RotateZ(rad,null);
		return res;
	}

	/// <summary>
	/// Scaling is multiplied in ahead of src the same way, e.g. Scale(2,2,2) on identity sets
	/// src[0], src[5] and src[10] to 2.
	/// </summary>
	public static float[] Scale(float x,float y,float z,float[] src){
		if(src==null)
		src=Identity();
		float[] res=default(float[]);
		System.Numerics.Matrix4x4 m;
		System.Numerics.Matrix4x4 m1=CreateMatrix4x4(src);
		m=System.Numerics.Matrix4x4.CreateScale(x,y,z);
		System.Numerics.Matrix4x4 m2=System.Numerics.Matrix4x4.Multiply(m,m1);
		src[0]=m2.M11;
		src[1]=m2.M12;
		src[2]=m2.M13;
		src[3]=m2.M14;
		src[4]=m2.M21;
		src[5]=m2.M22;
		src[6]=m2.M23;
		src[7]=m2.M24;
		src[8]=m2.M31;
		src[9]=m2.M32;
		src[10]=m2.M33;
		src[11]=m2.M34;
		src[12]=m2.M41;
		src[13]=m2.M42;
		src[14]=m2.M43;
		src[15]=m2.M44;
		res=src;
		return res;
	}

	public static float[] Scale(float x,float y,float z){
		float[] res=Scale(x,y,z,null);
		return res;
	}

	/// <summary>
	/// Format32bppArgb stores each pixel as bytes B,G,R,A in memory, which is why the upload uses
	/// BGRA_EXT with UNSIGNED_BYTE into an RGBA texture. Rows of 4-byte pixels have no padding, so
	/// GL's default unpack alignment of 4 fits.
	/// </summary>
	public static unsafe void TexImage2D(System.Drawing.Bitmap bm){
		System.Drawing.Imaging.BitmapData bmd=default(System.Drawing.Imaging.BitmapData);
		bmd=LockBits(bm);
		IntPtr pp=bmd.Scan0;
		NativeMethods.glTexImage2D(GL.TEXTURE_2D,0,(int)GL.RGBA,bm.Width,bm.Height,0,GL.BGRA_EXT,GL.UNSIGNED_BYTE,pp.ToPointer());
		// Unlocking right after the upload works because, without a bound unpack buffer,
		// glTexImage2D reads the client pixels during the call.
		bm.UnlockBits(bmd);
	}

	/// <summary>
	/// Applies one filter to both minification and magnification of the bound TEXTURE_2D;
	/// GL.NEAREST fits directly, and GL.LINEAR needs an int cast.
	/// </summary>
	public static void TexParameterFilter(int param){
		GL.TexParameteri(GL.TEXTURE_2D,GL.TEXTURE_MIN_FILTER,param);
		GL.TexParameteri(GL.TEXTURE_2D,GL.TEXTURE_MAG_FILTER,param);
	}

	/// <summary>
	/// The whole bitmap is written at x,y into level 0 of the bound texture, so x plus Width and y
	/// plus Height must not exceed that level's size.
	/// </summary>
	public static unsafe void TexSubImage2D(int x,int y,System.Drawing.Bitmap bm){
		System.Drawing.Imaging.BitmapData bmd=default(System.Drawing.Imaging.BitmapData);
		bmd=LockBits(bm);
		IntPtr pp=bmd.Scan0;
		NativeMethods.glTexSubImage2D(GL.TEXTURE_2D,0,x,y,bm.Width,bm.Height,GL.BGRA_EXT,GL.UNSIGNED_BYTE,pp.ToPointer());
		bm.UnlockBits(bmd);
	}

	public static float[] Translate(float x,float y,float z,float[] src){
		if(src==null)
		src=Identity();
		float[] res=default(float[]);
		System.Numerics.Matrix4x4 m=CreateMatrix4x4(src);
		System.Numerics.Vector3 trans=new System.Numerics.Vector3(x,y,z);
		// Adds to the translation row instead of multiplying, so the offset is neither scaled nor
		// rotated by src: on a matrix scaled by 2, Translate(1,2,3) moves src[12..14] by exactly
		// 1,2,3, where glTranslatef would move them by 2,4,6.
		m.Translation=m.Translation+trans;
		src[0]=m.M11;
		src[1]=m.M12;
		src[2]=m.M13;
		src[3]=m.M14;
		src[4]=m.M21;
		src[5]=m.M22;
		src[6]=m.M23;
		src[7]=m.M24;
		src[8]=m.M31;
		src[9]=m.M32;
		src[10]=m.M33;
		src[11]=m.M34;
		src[12]=m.M41;
		src[13]=m.M42;
		src[14]=m.M43;
		src[15]=m.M44;
		res=src;
		return res;
	}

	public static float[] Translate(float x,float y,float z){
		float[] res=Translate(x,y,z,null);
		return res;
	}
}

/*
 * Wraps the OpenGL entry points newer than 1.1 as delegates and exposes them as static methods.
 * Init picks a pixel format for the window's DC, creates a WGL context, keeps it in sHGLRC and
 * makes it current. It then fills every private static delegate field through wglGetProcAddress,
 * looking each up by the field's own name, so every wrapper that calls a delegate works only after
 * Init. Ptr pins arrays for good for client-array calls, while BufferData and BufferSubData pin
 * only for the length of the call.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

public unsafe partial class GL{
	/// <summary>
	/// Delegate names list the argument kinds after PROC_ and the return kind after a second
	/// underscore: PROC_U_U takes a uint and returns one, and PROC__U takes nothing and returns a
	/// uint.
	/// </summary>
	delegate void PROC_U(uint a);
	delegate uint PROC_U_U(uint a);
	delegate uint PROC__U();
	delegate void PROC_UU(uint a,uint b);
	/// <summary>
	/// Each glGen* goes through a single out uint, so every call asks for exactly one name (n is
	/// always 1 in the wrappers).
	/// </summary>
	delegate void PROC_GEN(int n,out uint name);
	/// <summary>
	/// The ref string pointer and ref length stand for one-element arrays, so count must be 1.
	/// </summary>
	delegate void PROC_SOURCE(uint shader,int count,ref IntPtr str,ref int length);
	delegate void PROC_GETIV(uint shader,uint pname,out int param);
	delegate void PROC_LOG(uint shader,int max,out int length,StringBuilder log);
	/// <summary>
	/// The byte array is passed as a pointer and GL reads the name up to a zero byte, so the array
	/// must end in 0.
	/// </summary>
	delegate int PROC_LOCATION(uint program,byte[] name);
	delegate void PROC_II(int a,int b);
	delegate void PROC_FV(int location,int count,float[] value);
	/// <summary>
	/// GLboolean is one byte; 0 means the matrix is taken as column-major, as given.
	/// </summary>
	delegate void PROC_MATRIX(int location,int count,byte transpose,float[] value);
	/// <summary>
	/// GLsizeiptr and GLintptr are pointer-sized, hence IntPtr for size and offset.
	/// </summary>
	delegate void PROC_DATA(uint target,IntPtr size,IntPtr data,uint usage);
	delegate void PROC_SUBDATA(uint target,IntPtr offset,IntPtr size,IntPtr data);
	/// <summary>
	/// With a buffer bound to ARRAY_BUFFER, offset is a byte offset into that buffer, not an
	/// address.
	/// </summary>
	delegate void PROC_POINTER(uint index,int size,uint type,byte normalized,int stride,IntPtr offset);
	delegate void PROC_STORAGE(uint target,uint format,int width,int height);
	delegate void PROC_UUUU(uint a,uint b,uint c,uint d);
	delegate void PROC_TEXTURE2D(uint target,uint attachment,uint textarget,uint texture,int level);

	// Filled by Init with wglGetProcAddress under their own names.
#pragma warning disable 649
	static PROC_U glCompileShader,glDeleteShader,glLinkProgram,glUseProgram,glEnableVertexAttribArray;
	static PROC_U_U glCreateShader;
	static PROC__U glCreateProgram;
	static PROC_UU glAttachShader,glBindBuffer,glBindFramebufferEXT,glBindRenderbuffer;
	static PROC_GEN glGenBuffers,glGenFramebuffers,glGenRenderbuffers;
	static PROC_SOURCE glShaderSource;
	static PROC_GETIV glGetShaderiv;
	static PROC_LOG glGetShaderInfoLog;
	static PROC_LOCATION glGetAttribLocation,glGetUniformLocation;
	static PROC_II glUniform1i;
	static PROC_FV glUniform3fv,glUniform4fv;
	static PROC_MATRIX glUniformMatrix4fv;
	static PROC_DATA glBufferData;
	static PROC_SUBDATA glBufferSubData;
	static PROC_POINTER glVertexAttribPointer;
	static PROC_STORAGE glRenderbufferStorage;
	static PROC_UUUU glFramebufferRenderbuffer;
	static PROC_TEXTURE2D glFramebufferTexture2DEXT;
#pragma warning restore 649

	/// <summary>
	/// Creates a double-buffered RGBA context with a depth buffer for the window and makes it
	/// current. Returns the DC and the context.
	/// </summary>
	public static IntPtr[] Init(IntPtr ipHWnd){
		IntPtr[] res=default(IntPtr[]);
		PIXELFORMATDESCRIPTOR pfd=default(PIXELFORMATDESCRIPTOR);
		HDC__* hdc=NativeMethods.GetDC(ipHWnd.ToInt32());
		// nSize must hold the size of the struct; iPixelType stays 0, which is PFD_TYPE_RGBA.
		pfd.nSize=(ushort)sizeof(PIXELFORMATDESCRIPTOR);
		pfd.nVersion=1;
		// PFD_DRAW_TO_WINDOW|PFD_SUPPORT_OPENGL|PFD_DOUBLEBUFFER
		pfd.dwFlags=0x04|0x20|0x01;
		// 32 colour bits and a 24-bit depth buffer are asked for; the format actually chosen is
		// the closest match.
		pfd.cColorBits=32;
		pfd.cDepthBits=24;
		NativeMethods.SetPixelFormat(hdc,NativeMethods.ChoosePixelFormat(hdc,&pfd),&pfd);
		// Only one context is held at a time; a second Init replaces sHGLRC.
		sHGLRC=NativeMethods.wglCreateContext(hdc);
		MakeCurrent(ipHWnd);
		// wglGetProcAddress answers only while a context is current.
		foreach(FieldInfo f in typeof(GL).GetFields(BindingFlags.NonPublic|BindingFlags.Static))
		if(f.FieldType.IsSubclassOf(typeof(Delegate)))
		f.SetValue(null,Marshal.GetDelegateForFunctionPointer(NativeMethods.wglGetProcAddress(f.Name),f.FieldType));
		// Index 0 is the DC and index 1 the context.
		res=new IntPtr[]{new IntPtr(sHDC),new IntPtr(sHGLRC)};
		return res;
	}

	/// <summary>
	/// GL reads client arrays again when it draws, so the array stays pinned for good. off counts
	/// elements.
	/// </summary>
	public static void* Ptr<T>(T[] ary,int off){
		void* res=null;
		if(ary!=null){
		GCHandle.Alloc(ary,GCHandleType.Pinned);
		// off is an element index: for a float array, off 3 gives the address 12 bytes in.
		res=Marshal.UnsafeAddrOfPinnedArrayElement(ary,off).ToPointer();
		}
		return res;
	}

	public static void* Ptr<T>(T[] ary){
		void* res=Ptr(ary,0);
		return res;
	}

	public static uint CreateShader(uint type){
		uint res=glCreateShader(type);
		return res;
	}

	public static void ShaderSource(uint shader,byte[] source){
		// The length is passed, so source needs no terminating zero; GL copies it during the call,
		// so pinning with fixed for the call is enough.
		int len=source.Length;
		fixed(byte* p=source){
		IntPtr str=(IntPtr)p;
		glShaderSource(shader,1,ref str,ref len);
		}
	}

	public static void CompileShader(uint shader){
		glCompileShader(shader);
	}

	public static int GetShaderiv(uint shader,uint pname){
		int res=default(int);
		glGetShaderiv(shader,pname,out res);
		return res;
	}

	public static string GetShaderInfoLog(uint shader){
		int len=default(int);
		// INFO_LOG_LENGTH is 0 when there is no log, so the +1 keeps the capacity at least 1 and
		// the result is then empty.
		StringBuilder log=new StringBuilder(GetShaderiv(shader,INFO_LOG_LENGTH)+1);
		// GL writes at most Capacity characters, terminator included.
		glGetShaderInfoLog(shader,log.Capacity,out len,log);
		string res=log.ToString();
		return res;
	}

	public static void AttachShader(uint program,uint shader){
		glAttachShader(program,shader);
	}

	public static void DeleteShader(uint shader){
		glDeleteShader(shader);
	}

	public static uint CreateProgram(){
		uint res=glCreateProgram();
		return res;
	}

	public static void LinkProgram(uint program){
		glLinkProgram(program);
	}

	public static void UseProgram(uint program){
		glUseProgram(program);
	}

	public static int GetAttribLocation(uint program,byte[] name){
		int res=glGetAttribLocation(program,name);
		return res;
	}

	public static int GetUniformLocation(uint program,byte[] name){
		int res=glGetUniformLocation(program,name);
		return res;
	}

	public static void Uniform1i(int location,int v0){
		glUniform1i(location,v0);
	}

	public static void Uniform3fv(int location,int count,float[] value){
		glUniform3fv(location,count,value);
	}

	public static void Uniform4fv(int location,int count,float[] value){
		glUniform4fv(location,count,value);
	}

	public static void UniformMatrix4fv(int location,int count,byte transpose,float[] value){
		glUniformMatrix4fv(location,count,transpose,value);
	}

	/// <summary>
	/// The name has no storage until BufferData is called with it bound.
	/// </summary>
	public static uint CreateBuffer(){
		uint res=default(uint);
		glGenBuffers(1,out res);
		return res;
	}

	public static void BindBuffer(uint target,uint buffer){
		glBindBuffer(target,buffer);
	}

	public static void BufferData(uint target,int size,IntPtr data,uint usage){
		glBufferData(target,(IntPtr)size,data,usage);
	}

	public static void BufferData<T>(uint target,T[] data,uint usage){
		// The data is copied during the call, so it is pinned only for the call.
		GCHandle h=GCHandle.Alloc(data,GCHandleType.Pinned);
		// Buffer.ByteLength takes only arrays of primitive types and throws otherwise; 24 uint
		// colours give 96 bytes.
		BufferData(target,Buffer.ByteLength(data),h.AddrOfPinnedObject(),usage);
		h.Free();
	}

	public static void BufferSubData<T>(uint target,long offset,T[] data){
		GCHandle h=GCHandle.Alloc(data,GCHandleType.Pinned);
		// offset is in bytes: replacing the second float triple of a buffer uses offset 12.
		glBufferSubData(target,(IntPtr)offset,(IntPtr)Buffer.ByteLength(data),h.AddrOfPinnedObject());
		h.Free();
	}

	public static void EnableVertexAttribArray(int index){
		glEnableVertexAttribArray((uint)index);
	}

	public static void VertexAttribPointer(int index,int size,uint type,byte normalized,int stride,int offset){
		// offset is a byte offset into the bound ARRAY_BUFFER.
		glVertexAttribPointer((uint)index,size,type,normalized,stride,(IntPtr)offset);
	}

	public static uint CreateTexture(){
		uint res=default(uint);
		// glGenTextures is an OpenGL 1.1 export, so it is called directly and works without the
		// delegates.
		NativeMethods.glGenTextures(1,&res);
		return res;
	}

	public static uint CreateFramebuffer(){
		uint res=default(uint);
		glGenFramebuffers(1,out res);
		return res;
	}

	public static void BindFramebufferEXT(uint target,uint framebuffer){
		glBindFramebufferEXT(target,framebuffer);
	}

	public static uint CreateRenderbuffer(){
		uint res=default(uint);
		glGenRenderbuffers(1,out res);
		return res;
	}

	public static void BindRenderbuffer(uint target,uint renderbuffer){
		glBindRenderbuffer(target,renderbuffer);
	}

	public static void RenderbufferStorage(uint target,uint internalformat,int width,int height){
		// Allocates storage for the renderbuffer bound to target; width and height are in pixels.
		glRenderbufferStorage(target,internalformat,width,height);
	}

	public static void FramebufferRenderbuffer(uint target,uint attachment,uint renderbuffertarget,uint renderbuffer){
		glFramebufferRenderbuffer(target,attachment,renderbuffertarget,renderbuffer);
	}

	public static void FramebufferTexture2DEXT(uint target,uint attachment,uint textarget,uint texture,int level){
		glFramebufferTexture2DEXT(target,attachment,textarget,texture,level);
	}
}

/*
 * Declares the native functions and structs used for drawing: OpenGL 1.1 and WGL from opengl32,
 * gluLookAt from glu32, GetDC from user32 and the pixel-format calls from gdi32. HDC__ and HGLRC__
 * are empty structs used only as pointer types, so a DC and a context cannot be passed in each
 * other's place. GL.Init fills a PIXELFORMATDESCRIPTOR and passes its address to ChoosePixelFormat
 * and SetPixelFormat. The array-taking calls take raw void* pointers, which callers get from
 * GL.Ptr.
 */
using System;
using System.Runtime.InteropServices;

// Opaque native handles; only pointers to them are kept.
public struct HDC__{}

public struct HGLRC__{}

/// <summary>
/// Field order and sizes must match the Win32 struct exactly: 2+2+4 bytes, 20 single bytes, then
/// three uints, 40 bytes in all, which GL.Init puts in nSize.
/// </summary>
public struct PIXELFORMATDESCRIPTOR{
	public ushort nSize;
	public ushort nVersion;
	public uint dwFlags;
	/// <summary>
	/// 0 asks for RGBA pixels and 1 for colour-index pixels.
	/// </summary>
	public byte iPixelType;
	public byte cColorBits;
	public byte cRedBits,cRedShift,cGreenBits,cGreenShift,cBlueBits,cBlueShift,cAlphaBits,cAlphaShift;
	public byte cAccumBits,cAccumRedBits,cAccumGreenBits,cAccumBlueBits,cAccumAlphaBits;
	public byte cDepthBits;
	public byte cStencilBits;
	public byte cAuxBuffers;
	public byte iLayerType;
	public byte bReserved;
	public uint dwLayerMask,dwVisibleMask,dwDamageMask;
}

/// <summary>
/// The native imports. opengl32.dll exports only OpenGL 1.1; later entry points are fetched by
/// GL.Init with wglGetProcAddress.
/// </summary>
public unsafe class NativeMethods{
	[DllImport("opengl32.dll")] public static extern void glAlphaFunc(uint func,float re);
	[DllImport("opengl32.dll")] public static extern void glBindTexture(uint target,uint texture);
	[DllImport("opengl32.dll")] public static extern void glBlendFunc(uint sfactor,uint dfactor);
	[DllImport("opengl32.dll")] public static extern void glClear(uint mask);
	[DllImport("opengl32.dll")] public static extern void glClearColor(float red,float green,float blue,float alpha);
	[DllImport("opengl32.dll")] public static extern void glClearDepth(double depth);
	[DllImport("opengl32.dll")] public static extern void glColor3ub(byte red,byte green,byte blue);
	[DllImport("opengl32.dll")] public static extern void glColor4ub(byte red,byte green,byte blue,byte alpha);
	/// <summary>
	/// GL keeps this pointer and reads it again at draw time, which is why GL.Ptr leaves arrays
	/// pinned.
	/// </summary>
	[DllImport("opengl32.dll")] public static extern void glColorPointer(int size,uint type,int stride,void* pointer);
	[DllImport("opengl32.dll")] public static extern void glDepthFunc(uint func);
	[DllImport("opengl32.dll")] public static extern void glDisableClientState(uint ary);
	[DllImport("opengl32.dll")] public static extern void glDrawArrays(uint mode,int first,int count);
	/// <summary>
	/// With no element buffer bound, indices point into client memory; type names their size, as
	/// UNSIGNED_SHORT does for ushort arrays.
	/// </summary>
	[DllImport("opengl32.dll")] public static extern void glDrawElements(uint mode,int count,uint type,void* indices);
	[DllImport("opengl32.dll")] public static extern void glEnable(uint cap);
	[DllImport("opengl32.dll")] public static extern void glEnableClientState(uint ary);
	[DllImport("opengl32.dll")] public static extern void glFinish();
	[DllImport("opengl32.dll")] public static extern void glFlush();
	[DllImport("opengl32.dll")] public static extern void glGenTextures(int n,uint* textures);
	/// <summary>
	/// One call sets the vertex, colour, normal and texcoord pointers from one interleaved array,
	/// as format describes.
	/// </summary>
	[DllImport("opengl32.dll")] public static extern void glInterleavedArrays(uint format,int stride,void* pointer);
	/// <summary>
	/// GLboolean comes back as a byte; 0 means the capability is off.
	/// </summary>
	[DllImport("opengl32.dll")] public static extern byte glIsEnabled(uint cap);
	[DllImport("opengl32.dll")] public static extern void glLightf(uint light,uint pname,float param);
	[DllImport("opengl32.dll")] public static extern void glLineWidth(float width);
	[DllImport("opengl32.dll")] public static extern void glLoadIdentity();
	[DllImport("opengl32.dll")] public static extern void glMatrixMode(uint mode);
	[DllImport("opengl32.dll")] public static extern void glNormalPointer(uint type,int stride,void* pointer);
	[DllImport("opengl32.dll")] public static extern void glOrtho(double left,double right,double bottom,double top,double zNear,double zFar);
	[DllImport("opengl32.dll")] public static extern void glPopMatrix();
	[DllImport("opengl32.dll")] public static extern void glPushMatrix();
	[DllImport("opengl32.dll")] public static extern void glRecti(int x1,int y1,int x2,int y2);
	[DllImport("opengl32.dll")] public static extern void glRotatef(float angle,float x,float y,float z);
	[DllImport("opengl32.dll")] public static extern void glScalef(float x,float y,float z);
	[DllImport("opengl32.dll")] public static extern void glTexCoordPointer(int size,uint type,int stride,void* pointer);
	/// <summary>
	/// internalformat is an int and format a uint, as in the OpenGL 1.1 signature.
	/// </summary>
	[DllImport("opengl32.dll")] public static extern void glTexImage2D(uint target,int level,int internalformat,int width,int height,int border,uint format,uint type,void* pixels);
	[DllImport("opengl32.dll")] public static extern void glTexParameteri(uint target,uint pname,int param);
	[DllImport("opengl32.dll")] public static extern void glTexSubImage2D(uint target,int level,int xoffset,int yoffset,int width,int height,uint format,uint type,void* pixels);
	[DllImport("opengl32.dll")] public static extern void glTranslatef(float x,float y,float z);
	[DllImport("opengl32.dll")] public static extern void glVertexPointer(int size,uint type,int stride,void* pointer);
	[DllImport("opengl32.dll")] public static extern void glViewport(int x,int y,int width,int height);
	[DllImport("opengl32.dll")] public static extern HGLRC__* wglCreateContext(HDC__* hdc);
	/// <summary>
	/// The name is marshalled as an ANSI string by default; the result is zero for an unknown name
	/// or with no current context, and GetDelegateForFunctionPointer throws on zero.
	/// </summary>
	[DllImport("opengl32.dll")] public static extern IntPtr wglGetProcAddress(string name);
	/// <summary>
	/// Returns nonzero on success.
	/// </summary>
	[DllImport("opengl32.dll")] public static extern int wglMakeCurrent(HDC__* hdc,HGLRC__* hglrc);
	[DllImport("glu32.dll")] public static extern void gluLookAt(double eyex,double eyey,double eyez,double centerx,double centery,double centerz,double upx,double upy,double upz);
	/// <summary>
	/// GL.Init passes the window handle converted with ToInt32.
	/// </summary>
	[DllImport("user32.dll")] public static extern HDC__* GetDC(int hWnd);
	[DllImport("gdi32.dll")] public static extern int ChoosePixelFormat(HDC__* hdc,PIXELFORMATDESCRIPTOR* ppfd);
	[DllImport("gdi32.dll")] public static extern int SetPixelFormat(HDC__* hdc,int format,PIXELFORMATDESCRIPTOR* ppfd);
	/// <summary>
	/// Shows the back buffer of the double-buffered format chosen in GL.Init.
	/// </summary>
	[DllImport("gdi32.dll")] public static extern int SwapBuffers(HDC__* hdc);
}

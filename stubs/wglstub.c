/* Stand-in for the Windows window-system calls that TUGL's NativeMethods imports beside OpenGL
 * proper: user32's GetDC, gdi32's ChoosePixelFormat, SetPixelFormat and SwapBuffers, and
 * opengl32's wglCreateContext, wglMakeCurrent and wglGetProcAddress. They do their work with
 * Xlib and GLX on the X window whose id Mono's WinForms gives as Control.Handle.
 * TUGL/TUGL.csproj builds it off Windows; TUGL.dll.config sends the calls here. */
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <GL/glx.h>

typedef struct {
	Window win;
	XVisualInfo *vi;
	unsigned int width, height;
} DC;

static Display *dpy;

DC *GetDC(int hwnd)
{
	DC *dc;

	if (!dpy)
		dpy = XOpenDisplay(NULL);
	dc = calloc(1, sizeof(DC));
	dc->win = (Window)(unsigned int)hwnd;
	return dc;
}

/* An X window keeps the visual it was made with, so its own visual is the pixel format. */
int ChoosePixelFormat(DC *dc, const void *pfd)
{
	XWindowAttributes wa;

	if (!XGetWindowAttributes(dpy, dc->win, &wa))
		return 0;
	return (int)XVisualIDFromVisual(wa.visual);
}

int SetPixelFormat(DC *dc, int format, const void *pfd)
{
	XVisualInfo tmpl;
	int n;

	tmpl.visualid = (VisualID)format;
	dc->vi = XGetVisualInfo(dpy, VisualIDMask, &tmpl, &n);
	return dc->vi != NULL;
}

GLXContext wglCreateContext(DC *dc)
{
	return dc->vi ? glXCreateContext(dpy, dc->vi, NULL, True) : NULL;
}

int wglMakeCurrent(DC *dc, GLXContext ctx)
{
	return glXMakeCurrent(dpy, ctx ? dc->win : None, ctx);
}

/* Mesa sizes its buffers when it validates them, which can come before a resize that WinForms
 * sends on its own connection, while on Windows the two never part. So once the window's size
 * has changed, the frame may have been drawn at the old size, and an expose asks for another. */
int SwapBuffers(DC *dc)
{
	Window root;
	int x, y;
	unsigned int width, height, border, depth;

	glXSwapBuffers(dpy, dc->win);
	XGetGeometry(dpy, dc->win, &root, &x, &y, &width, &height, &border, &depth);
	if (width != dc->width || height != dc->height) {
		dc->width = width;
		dc->height = height;
		XClearArea(dpy, dc->win, 0, 0, 0, 0, True);
		XFlush(dpy);
	}
	return 1;
}

void *wglGetProcAddress(const char *name)
{
	return (void *)glXGetProcAddressARB((const GLubyte *)name);
}

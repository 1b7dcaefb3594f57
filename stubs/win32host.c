/*
 * win32host.c - stand-in for the Windows host (user32, gdi32, kernel32 and
 * the wgl part of opengl32) that the viewer calls through P/Invoke.
 *
 * This is not a Windows emulator: it holds only the entry points that the
 * project's code reaches, and does their work on Linux with X11/GLX (window
 * and memory device contexts, GL contexts, fonts), libgdiplus (bitmaps, which
 * is what Image.FromHbitmap takes under Mono) and libc (memory, ini files).
 * Every other gl, glu and TIFF call goes straight to Mesa's libGL, libGLU and
 * libtiff through the <dllmap> entries in the *.dll.config / *.exe.config files.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <GL/gl.h>
#include <GL/glx.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <sys/mman.h>

/* ---- libgdiplus (the GDI+ that Mono's System.Drawing runs on) ---- */
typedef void GpBitmap;
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, GpBitmap **bitmap);
extern int GdipDisposeImage(GpBitmap *image);
#define PixelFormat32bppRGB 0x00022009

/* ---- Win32 constants ---- */
#define PFD_DOUBLEBUFFER   0x00000001
#define PFD_DRAW_TO_BITMAP 0x00000008
#define OBJ_BITMAP         7
#define GMEM_ZEROINIT      0x0040
#define MEM_RELEASE        0x8000
#define TBM_GETPOS         0x0400
#define TBM_GETRANGEMIN    0x0401
#define TBM_GETRANGEMAX    0x0402

typedef struct {
	uint16_t nSize, nVersion;
	uint32_t dwFlags;
	uint8_t iPixelType, cColorBits;
	uint8_t pad1[12];
	uint8_t cDepthBits, cStencilBits, cAuxBuffers, iLayerType, bReserved;
	uint32_t dwLayerMask, dwVisibleMask, dwDamageMask;
} PIXELFORMATDESCRIPTOR;

/* A GDI+ bitmap handed out as an HBITMAP, with the pixels it was made from. */
typedef struct Bitmap {
	GpBitmap *gp;
	unsigned char *bits;
	int width, height;
	struct Bitmap *next;
} Bitmap;

/* A device context: a window (X window id) or a memory DC drawing into a bitmap. */
typedef struct {
	Window window;
	int memory;
	uint32_t flags;
	XVisualInfo *visual;
	Bitmap *bitmap;     /* selected bitmap (memory DC) */
	Bitmap *snapshot;   /* last copy of the window handed out by GetCurrentObject */
	void *font;         /* selected font handle */
	Pixmap pixmap;
	GLXPixmap glxPixmap;
} DC;

static Display *s_display;
static Bitmap *s_bitmaps;
static DC *s_currentDC;

static Display *display(void)
{
	if (s_display == NULL) {
		s_display = XOpenDisplay(NULL);
	}
	return s_display;
}

static Bitmap *find_bitmap(void *handle)
{
	Bitmap *b;
	for (b = s_bitmaps; b != NULL; b = b->next) {
		if (b->gp == handle) return b;
	}
	return NULL;
}

static Bitmap *new_bitmap(int width, int height)
{
	Bitmap *b = calloc(1, sizeof(Bitmap));
	b->width = width > 0 ? width : 1;
	b->height = height > 0 ? height : 1;
	b->bits = calloc((size_t)b->width * b->height, 4);
	if (GdipCreateBitmapFromScan0(b->width, b->height, b->width * 4, PixelFormat32bppRGB, b->bits, &b->gp) != 0) {
		free(b->bits);
		free(b);
		return NULL;
	}
	b->next = s_bitmaps;
	s_bitmaps = b;
	return b;
}

static void delete_bitmap(Bitmap *b)
{
	Bitmap **p;
	for (p = &s_bitmaps; *p != NULL; p = &(*p)->next) {
		if (*p == b) {
			*p = b->next;
			break;
		}
	}
	GdipDisposeImage(b->gp);
	free(b->bits);
	free(b);
}

/* Copies what GL drew into a memory DC's drawable into its selected bitmap. */
static void flush_to_bitmap(DC *dc)
{
	Bitmap *b = dc->bitmap;
	int y, row = 0;
	if (b == NULL) return;
	glPixelStorei(GL_PACK_ALIGNMENT, 4);
	glReadPixels(0, 0, b->width, b->height, GL_BGRA, GL_UNSIGNED_BYTE, b->bits);
	row = b->width * 4;
	{
		unsigned char *tmp = malloc(row);
		for (y = 0; y < b->height / 2; y++) {
			unsigned char *top = b->bits + (size_t)row * y;
			unsigned char *bottom = b->bits + (size_t)row * (b->height - 1 - y);
			memcpy(tmp, top, row);
			memcpy(top, bottom, row);
			memcpy(bottom, tmp, row);
		}
		free(tmp);
	}
}

static void release_pixmap(DC *dc)
{
	if (dc->glxPixmap) {
		glXDestroyGLXPixmap(display(), dc->glxPixmap);
		dc->glxPixmap = 0;
	}
	if (dc->pixmap) {
		XFreePixmap(display(), dc->pixmap);
		dc->pixmap = 0;
	}
}

/* A memory DC draws through a GLX pixmap the size of its bitmap. */
static void prepare_pixmap(DC *dc)
{
	Display *d = display();
	if (!dc->memory || dc->visual == NULL || dc->bitmap == NULL || dc->glxPixmap) return;
	dc->pixmap = XCreatePixmap(d, DefaultRootWindow(d), dc->bitmap->width, dc->bitmap->height, dc->visual->depth);
	dc->glxPixmap = glXCreateGLXPixmap(d, dc->visual, dc->pixmap);
}

/* ================================ user32 ================================ */

/* A window has one DC of its own, as an OpenGL window class (CS_OWNDC) has on
 * Windows: GetDC hands out the same DC each time and ReleaseDC leaves it valid. */
typedef struct WindowDC {
	DC dc;
	struct WindowDC *next;
} WindowDC;
static WindowDC *s_windowDCs;

void *GetDC(void *hwnd)
{
	WindowDC *w;
	for (w = s_windowDCs; w != NULL; w = w->next) {
		if (w->dc.window == (Window)(uintptr_t)hwnd) return &w->dc;
	}
	w = calloc(1, sizeof(WindowDC));
	w->dc.window = (Window)(uintptr_t)hwnd;
	w->next = s_windowDCs;
	s_windowDCs = w;
	return &w->dc;
}

int ReleaseDC(void *hwnd, DC *dc)
{
	(void)hwnd;
	return dc != NULL;
}

/* Mono's TrackBar is drawn by Mono itself and answers no trackbar messages;
 * like any window that does not handle a message, the answer is 0. */
int SendMessage(void *hwnd, unsigned int msg, int wParam, int lParam)
{
	(void)hwnd; (void)msg; (void)wParam; (void)lParam;
	return 0;
}

/* ================================= gdi32 ================================ */

int ChoosePixelFormat(DC *dc, const PIXELFORMATDESCRIPTOR *pfd)
{
	Display *d = display();
	int attributes[16], n = 0;
	XVisualInfo *info;
	int id;
	if (d == NULL || dc == NULL || pfd == NULL) return 0;
	if (!(pfd->dwFlags & PFD_DRAW_TO_BITMAP) && !dc->memory) {
		/* a window keeps its own visual: the context must match it */
		XWindowAttributes wa;
		int useGL = 0, doubleBuffer = 0;
		XVisualInfo template;
		int count;
		if (!XGetWindowAttributes(d, dc->window, &wa)) return 0;
		template.visualid = XVisualIDFromVisual(wa.visual);
		info = XGetVisualInfo(d, VisualIDMask, &template, &count);
		if (info == NULL) return 0;
		glXGetConfig(d, info, GLX_USE_GL, &useGL);
		glXGetConfig(d, info, GLX_DOUBLEBUFFER, &doubleBuffer);
		id = (useGL && (!(pfd->dwFlags & PFD_DOUBLEBUFFER) || doubleBuffer)) ? (int)info->visualid : 0;
		XFree(info);
		return id;
	}
	attributes[n++] = GLX_RGBA;
	attributes[n++] = GLX_RED_SIZE; attributes[n++] = 8;
	attributes[n++] = GLX_GREEN_SIZE; attributes[n++] = 8;
	attributes[n++] = GLX_BLUE_SIZE; attributes[n++] = 8;
	attributes[n++] = GLX_DEPTH_SIZE; attributes[n++] = pfd->cDepthBits ? pfd->cDepthBits : 16;
	if (pfd->dwFlags & PFD_DOUBLEBUFFER) attributes[n++] = GLX_DOUBLEBUFFER;
	attributes[n++] = None;
	info = glXChooseVisual(d, DefaultScreen(d), attributes);
	if (info == NULL) return 0;
	id = (int)info->visualid;
	XFree(info);
	return id;
}

int SetPixelFormat(DC *dc, int format, const PIXELFORMATDESCRIPTOR *pfd)
{
	XVisualInfo template;
	int count;
	if (dc == NULL || format == 0) return 0;
	template.visualid = (VisualID)format;
	if (dc->visual) XFree(dc->visual);
	dc->visual = XGetVisualInfo(display(), VisualIDMask, &template, &count);
	dc->flags = pfd ? pfd->dwFlags : 0;
	if (dc->visual == NULL) return 0;
	release_pixmap(dc);
	prepare_pixmap(dc);
	return 1;
}

int SwapBuffers(DC *dc)
{
	if (dc == NULL) return 0;
	if (dc->memory) {
		glFinish();
		flush_to_bitmap(dc);
	} else if (dc->flags & PFD_DOUBLEBUFFER) {
		glXSwapBuffers(display(), dc->window);
	} else {
		glFlush();
	}
	return 1;
}

void *CreateCompatibleDC(DC *reference)
{
	DC *dc = calloc(1, sizeof(DC));
	(void)reference;
	dc->memory = 1;
	return dc;
}

void *CreateCompatibleBitmap(DC *reference, int width, int height)
{
	Bitmap *b = new_bitmap(width, height);
	(void)reference;
	return b ? b->gp : NULL;
}

void *SelectObject(DC *dc, void *object)
{
	Bitmap *b;
	void *previous;
	if (dc == NULL) return NULL;
	b = find_bitmap(object);
	if (b != NULL || (object == NULL && dc->bitmap != NULL)) {
		previous = dc->bitmap ? dc->bitmap->gp : NULL;
		if (b != dc->bitmap) release_pixmap(dc);
		dc->bitmap = b;
		prepare_pixmap(dc);
		return previous;
	}
	previous = dc->font;
	dc->font = object;
	return previous;
}

/* The bitmap a DC draws into; for a window, a copy of what it shows now. */
void *GetCurrentObject(DC *dc, unsigned int type)
{
	Display *d = display();
	XWindowAttributes wa;
	XImage *image;
	Bitmap *b;
	int x, y;
	if (dc == NULL) return NULL;
	if (type != OBJ_BITMAP) return NULL;
	if (dc->memory) return dc->bitmap ? dc->bitmap->gp : NULL;
	if (!XGetWindowAttributes(d, dc->window, &wa)) return NULL;
	b = new_bitmap(wa.width, wa.height);
	if (b == NULL) return NULL;
	image = XGetImage(d, dc->window, 0, 0, b->width, b->height, AllPlanes, ZPixmap);
	if (image != NULL) {
		for (y = 0; y < b->height; y++) {
			for (x = 0; x < b->width; x++) {
				unsigned long pixel = XGetPixel(image, x, y);
				((uint32_t *)b->bits)[(size_t)y * b->width + x] = (uint32_t)(pixel & 0xFFFFFF);
			}
		}
		XDestroyImage(image);
	}
	if (dc->snapshot) delete_bitmap(dc->snapshot);
	dc->snapshot = b;
	return b->gp;
}

int DeleteObject(void *object)
{
	Bitmap *b = find_bitmap(object);
	if (b == NULL) return 0;
	delete_bitmap(b);
	return 1;
}

int DeleteDC(DC *dc)
{
	if (dc == NULL || !dc->memory) return 0;
	if (dc == s_currentDC) s_currentDC = NULL;
	release_pixmap(dc);
	if (dc->visual) XFree(dc->visual);
	free(dc);
	return 1;
}

unsigned int GetPixel(DC *dc, int x, int y)
{
	XImage *image;
	unsigned long pixel;
	if (dc == NULL || dc->memory) return 0xFFFFFFFF;
	image = XGetImage(display(), dc->window, x, y, 1, 1, AllPlanes, ZPixmap);
	if (image == NULL) return 0xFFFFFFFF;
	pixel = XGetPixel(image, 0, 0);
	XDestroyImage(image);
	/* COLORREF is 0x00BBGGRR */
	return (unsigned int)(((pixel >> 16) & 0xFF) | (pixel & 0xFF00) | ((pixel & 0xFF) << 16));
}

unsigned int SetPixel(DC *dc, int x, int y, unsigned int color)
{
	Display *d = display();
	GC gc;
	if (dc == NULL || dc->memory) return 0xFFFFFFFF;
	gc = XCreateGC(d, dc->window, 0, NULL);
	XSetForeground(d, gc, ((color & 0xFF) << 16) | (color & 0xFF00) | ((color >> 16) & 0xFF));
	XDrawPoint(d, dc->window, gc, x, y);
	XFreeGC(d, gc);
	XFlush(d);
	return color;
}

/* ======================= opengl32 (wgl part) =========================== */

void *wglCreateContext(DC *dc)
{
	if (dc == NULL || dc->visual == NULL) return NULL;
	return glXCreateContext(display(), dc->visual, NULL, True);
}

int wglDeleteContext(void *context)
{
	if (context == NULL) return 0;
	glXDestroyContext(display(), (GLXContext)context);
	return 1;
}

int wglMakeCurrent(DC *dc, void *context)
{
	Display *d = display();
	Drawable drawable;
	if (dc == NULL || context == NULL) {
		s_currentDC = NULL;
		return glXMakeCurrent(d, None, NULL);
	}
	drawable = dc->memory ? dc->glxPixmap : dc->window;
	if (drawable == 0) return 0;
	s_currentDC = dc;
	return glXMakeCurrent(d, drawable, (GLXContext)context);
}

static int use_font(unsigned int first, unsigned int count, unsigned int listBase)
{
	Display *d = display();
	XFontStruct *font = XLoadQueryFont(d, "fixed");
	if (font == NULL) return 0;
	glXUseXFont(font->fid, (int)first, (int)count, (int)listBase);
	XFreeFont(d, font);
	return 1;
}

int wglUseFontBitmapsA(DC *dc, unsigned int first, unsigned int count, unsigned int listBase)
{
	(void)dc;
	return use_font(first, count, listBase);
}

int wglUseFontBitmapsW(DC *dc, unsigned int first, unsigned int count, unsigned int listBase)
{
	(void)dc;
	return use_font(first, count, listBase);
}

/* A memory DC holds the picture in its bitmap once GL has flushed it. */
void glFlushHost(void)
{
	glFlush();
	if (s_currentDC != NULL && s_currentDC->memory) {
		glFinish();
		flush_to_bitmap(s_currentDC);
	}
}

/* On the double-buffered window the frame that was drawn but not yet swapped
 * is in the back buffer: reading the "front" gives that frame. */
void glReadBufferHost(GLenum mode)
{
	if (mode == GL_FRONT && s_currentDC != NULL && (s_currentDC->flags & PFD_DOUBLEBUFFER)) {
		mode = GL_BACK;
	}
	glReadBuffer(mode);
}

/* ================================ kernel32 ============================== */

void *GlobalAlloc(unsigned int flags, size_t size)
{
	return (flags & GMEM_ZEROINIT) ? calloc(1, size ? size : 1) : malloc(size ? size : 1);
}

void *GlobalLock(void *handle)
{
	return handle;
}

int GlobalUnlock(void *handle)
{
	(void)handle;
	return 0;
}

void *GlobalFree(void *handle)
{
	free(handle);
	return NULL;
}

void *LocalAlloc(unsigned int flags, size_t size)
{
	return GlobalAlloc(flags, size);
}

void *LocalFree(void *handle)
{
	return GlobalFree(handle);
}

/* Each region keeps its length in front of it, so that MEM_RELEASE can unmap it. */
void *VirtualAlloc(void *address, size_t size, unsigned int type, unsigned int protect)
{
	unsigned char *p;
	(void)address; (void)type; (void)protect;
	p = mmap(NULL, size + 64, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
	if (p == MAP_FAILED) return NULL;
	*(size_t *)p = size + 64;
	return p + 64;
}

int VirtualFree(void *address, size_t size, unsigned int type)
{
	unsigned char *p = (unsigned char *)address - 64;
	(void)size;
	if (address == NULL) return 0;
	if (type & MEM_RELEASE) return munmap(p, *(size_t *)p) == 0;
	return 1;
}

int VirtualLock(void *address, size_t size)
{
	return mlock(address, size) == 0;
}

int VirtualUnlock(void *address, size_t size)
{
	return munlock(address, size) == 0;
}

static char *trim(char *s)
{
	char *end;
	while (isspace((unsigned char)*s)) s++;
	end = s + strlen(s);
	while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
	return s;
}

/* Reads key= from [section] of an ini file, or gives the default. */
unsigned int GetPrivateProfileStringA(const char *section, const char *key, const char *defaultValue,
	char *buffer, unsigned int size, const char *fileName)
{
	FILE *f = (fileName != NULL) ? fopen(fileName, "r") : NULL;
	char line[1024];
	int inSection = 0;
	const char *value = defaultValue ? defaultValue : "";
	char found[1024];
	if (buffer == NULL || size == 0) {
		if (f) fclose(f);
		return 0;
	}
	if (f != NULL) {
		while (fgets(line, sizeof(line), f) != NULL) {
			char *s = trim(line);
			char *eq;
			if (*s == ';' || *s == '\0') continue;
			if (*s == '[') {
				char *close = strchr(s, ']');
				if (close) *close = '\0';
				inSection = section != NULL && strcasecmp(trim(s + 1), section) == 0;
				continue;
			}
			eq = strchr(s, '=');
			if (!inSection || eq == NULL) continue;
			*eq = '\0';
			if (key != NULL && strcasecmp(trim(s), key) == 0) {
				strncpy(found, trim(eq + 1), sizeof(found) - 1);
				found[sizeof(found) - 1] = '\0';
				value = found;
				break;
			}
		}
		fclose(f);
	}
	strncpy(buffer, value, size - 1);
	buffer[size - 1] = '\0';
	return (unsigned int)strlen(buffer);
}

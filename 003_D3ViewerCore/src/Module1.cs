/*
 * Declares the native Win32, GDI, OpenGL, GLU, libtiff and C runtime entry points the viewer
 * calls, and adds small helpers built on them. The DIB helpers work on one packed bitmap block.
 * NewDIB and AllocDIB reserve a movable global block holding a 40-byte header, a colour table and
 * the pixel rows, and SetDIBPalette locks that block to copy palette entries in. DIBNumColors,
 * PaletteSize and FindDIBBits read a header back to find where the palette ends and the pixels
 * begin. The pseudo-colour helpers turn a normalised height into red, green and blue fractions,
 * and the Color overload clamps the height and scales the result to bytes. The geometry helpers
 * test whether an edge lies on the silhouette under the current ModelView and pick, among four
 * candidate edges, the one that projects furthest right on screen.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using MiraTo.D2Model.Roi;
using MiraTo.D3Viewer.Core;
using MiraTo.D3Viewer.Core.Utility;

internal partial class Module1 {
    // Methods
        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int GlobalUnlock(void* p0);

        /// <summary>
        /// GlobalLock turns a handle from GlobalAlloc into a usable pointer. AllocDIB and the
        /// handle overload of SetDIBPalette each pair it with GlobalUnlock before returning, so the
        /// block stays unlocked between calls and any new caller must lock it again before touching
        /// the header or pixels.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* GlobalLock(void* p0);

        /// <summary>
        /// GlobalAlloc takes the allocation flags first and the byte count second; AllocDIB passes
        /// the combined size of header, palette and pixel rows, so a whole bitmap lives in one
        /// block addressed by one handle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* GlobalAlloc(uint p0, uint p1);

        /// <summary>
        /// Fills a memory status structure in place, so the pointer must reference a _MEMORYSTATUS
        /// owned by the caller.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void GlobalMemoryStatus(_MEMORYSTATUS* p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glDisable(uint p0);

        /// <summary>
        /// gluProject maps an object-space point to window coordinates using the modelview matrix,
        /// projection matrix and viewport passed by pointer, and writes the three window
        /// coordinates through the last three pointers; gluUnProject below performs the inverse
        /// mapping. Both return nonzero on success.
        /// </summary>
        [DllImport("glu32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int gluProject(double p0, double p1, double p2, double* p3, double* p4, int* p5, double* p6, double* p7, double* p8);

        [DllImport("glu32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int gluUnProject(double p0, double p1, double p2, double* p3, double* p4, int* p5, double* p6, double* p7, double* p8);

        /// <summary>
        /// glGetDoublev and glGetIntegerv are the usual source of the matrices and viewport those
        /// GLU calls need, and they read from whichever rendering context is current on the calling
        /// thread.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glGetDoublev(uint p0, double* p1);

        /// <summary>
        /// glReadPixels copies a rectangle of the read buffer chosen with glReadBuffer into caller
        /// memory, which must be large enough for width times height pixels in the requested format
        /// and type.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glReadPixels(int p0, int p1, int p2, int p3, uint p4, uint p5, void* p6);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glGetIntegerv(uint p0, int* p1);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glColor3ub(byte p0, byte p1, byte p2);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glEnd();

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glColor3d(double p0, double p1, double p2);

        /// <summary>
        /// glBegin opens a primitive that glEnd closes; vertex, normal, colour and
        /// texture-coordinate calls between the two define that primitive.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glBegin(uint p0);

        /// <summary>
        /// SwapBuffers presents the back buffer of a double-buffered pixel format on the given
        /// device context.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int SwapBuffers(HDC__* p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glCallList(uint p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glRasterPos3d(double p0, double p1, double p2);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glVertex3d(double p0, double p1, double p2);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glFlush();

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glColorMaterial(uint p0, uint p1);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glMultMatrixd(double* p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glDepthFunc(uint p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glClearDepth(double p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glClear(uint p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glClearColor(float p0, float p1, float p2, float p3);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glLightfv(uint p0, uint p1, float* p2);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glOrtho(double p0, double p1, double p2, double p3, double p4, double p5);

        [DllImport("glu32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void gluPerspective(double p0, double p1, double p2, double p3);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glLoadIdentity();

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glMatrixMode(uint p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glViewport(int p0, int p1, int p2, int p3);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glDeleteLists(uint p0, int p1);

        /// <summary>
        /// wglUseFontBitmapsW and wglUseFontBitmapsA build one display list per glyph from the font
        /// selected into the device context, starting at a given list base; glCallList then draws a
        /// glyph at the position set by glRasterPos3d.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int wglUseFontBitmapsW(HDC__* p0, uint p1, uint p2, uint p3);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int wglUseFontBitmapsA(HDC__* p0, uint p1, uint p2, uint p3);

        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* SelectObject(HDC__* p0, void* p1);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glEnable(uint p0);

        /// <summary>
        /// wglCreateContext needs the device context to have a pixel format already, so
        /// ChoosePixelFormat and SetPixelFormat come first; the context is then bound with
        /// wglMakeCurrent and released with wglDeleteContext once it is no longer current.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe HGLRC__* wglCreateContext(HDC__* p0);

        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int SetPixelFormat(HDC__* p0, int p1, tagPIXELFORMATDESCRIPTOR* p2);

        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int ChoosePixelFormat(HDC__* p0, tagPIXELFORMATDESCRIPTOR* p1);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int wglDeleteContext(HGLRC__* p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int wglMakeCurrent(HDC__* p0, HGLRC__* p1);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* GlobalFree(void* p0);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int VirtualFree(void* p0, uint p1, uint p2);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int VirtualUnlock(void* p0, uint p1);

        /// <summary>
        /// VirtualLock and VirtualUnlock pin and release pages obtained from VirtualAlloc, which
        /// VirtualFree gives back; the size arguments are byte counts.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int VirtualLock(void* p0, uint p1);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* VirtualAlloc(void* p0, uint p1, uint p2, uint p3);

        /// <summary>
        /// The libtiff and msvcrt imports are declared Cdecl while the Windows and OpenGL ones are
        /// StdCall; each declaration must match the convention of its export or the stack is left
        /// unbalanced after the call.
        /// </summary>
        [DllImport("libtiff.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int TIFFReadEncodedStrip(tiff* p0, uint p1, void* p2, int p3);

        [DllImport("libtiff.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe uint TIFFNumberOfStrips(tiff* p0);

        [DllImport("libtiff.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int TIFFStripSize(tiff* p0);

        [DllImport("libtiff.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void TIFFClose(tiff* p0);

        [DllImport("libtiff.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int TIFFReadDirectory(tiff* p0);

        /// <summary>
        /// TIFFOpen takes a null-terminated file name and mode as byte strings; the handle it
        /// returns is read with TIFFReadDirectory, TIFFGetField and the strip functions, and is
        /// released with TIFFClose.
        /// </summary>
        [DllImport("libtiff.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe tiff* TIFFOpen(sbyte* p0, sbyte* p1);

        [DllImport("libtiff.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int TIFFGetField(tiff* p0, uint p1, void* p2);

        /// <summary>
        /// Reads one value from an initialisation file given section, key, default, output buffer,
        /// buffer size and file name, and returns the number of characters copied.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe uint GetPrivateProfileStringA(sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3, uint p4, sbyte* p5);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glTexCoord2d(double p0, double p1);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glTexSubImage2D(uint p0, int p1, int p2, int p3, int p4, int p5, uint p6, uint p7, void* p8);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* LocalFree(void* p0);

        /// <summary>
        /// glTexImage2D defines a whole texture level and glTexSubImage2D later replaces a
        /// rectangle of it; glBindTexture, given a name from glGenTextures, decides which texture
        /// both calls affect.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glTexImage2D(uint p0, int p1, int p2, int p3, int p4, int p5, uint p6, uint p7, void* p8);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* LocalAlloc(uint p0, uint p1);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glTexEnvi(uint p0, uint p1, int p2);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glTexParameteri(uint p0, uint p1, int p2);

        /// <summary>
        /// glPixelStorei sets how rows of client memory are aligned and unpacked, which matters for
        /// pixel rows padded to four bytes such as DIB rows.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glPixelStorei(uint p0, int p1);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glBindTexture(uint p0, uint p1);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glGenTextures(int p0, uint* p1);

        /// <summary>
        /// SetFilePointer moves the position of a handle from CreateFileW before ReadFile reads
        /// from it, and CloseHandle releases that handle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe uint SetFilePointer(void* p0, int p1, int* p2, uint p3);

        [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void delete(void* p0);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

        [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* @new(uint p0);

        /// <summary>
        /// _finite returns nonzero for a finite double and zero for infinity or NaN.
        /// </summary>
        [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern int _finite(double p0);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int CloseHandle(void* p0);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* CreateFileW(char* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);

        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int DeleteDC(HDC__* p0);

        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int DeleteObject(void* p0);

        /// <summary>
        /// CreateCompatibleDC and CreateCompatibleBitmap give a memory device context and bitmap;
        /// SelectObject returns the previously selected object, and the bitmap and DC are released
        /// with DeleteObject and DeleteDC.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe HBITMAP__* CreateCompatibleBitmap(HDC__* p0, int p1, int p2);

        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe HDC__* CreateCompatibleDC(HDC__* p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glReadBuffer(uint p0);

        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* GetCurrentObject(HDC__* p0, uint p1);

        [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int ReleaseDC(HWND__* p0, HDC__* p1);

        /// <summary>
        /// GetDC returns a window device context that is released with ReleaseDC on the same window
        /// handle.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe HDC__* GetDC(HWND__* p0);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int FreeLibrary(HINSTANCE__* p0);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe HINSTANCE__* LoadLibraryA(sbyte* p0);

        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe uint SetPixel(HDC__* p0, int p1, int p2, uint p3);

        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe uint GetPixel(HDC__* p0, int p1, int p2);

        [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe int GetTextExtentPoint32A(HDC__* p0, sbyte* p1, int p2, tagSIZE* p3);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glLineWidth(float p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glScaled(double p0, double p1, double p2);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glPolygonMode(uint p0, uint p1);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glMaterialfv(uint p0, uint p1, float* p2);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glPopMatrix();

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glDrawPixels(int p0, int p1, uint p2, uint p3, void* p4);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glDepthMask(byte p0);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glPushMatrix();

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glColor4d(double p0, double p1, double p2, double p3);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glBlendFunc(uint p0, uint p1);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glNormal3d(double p0, double p1, double p2);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glDisableClientState(uint p0);

        /// <summary>
        /// glDrawArrays draws from the arrays registered by the pointer calls below, but only for
        /// the array kinds switched on with glEnableClientState.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glDrawArrays(uint p0, int p1, int p2);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glTexCoordPointer(int p0, uint p1, int p2, void* p3);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glColorPointer(int p0, uint p1, int p2, void* p3);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glNormalPointer(uint p0, int p1, void* p2);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern unsafe void glVertexPointer(int p0, uint p1, int p2, void* p3);

        [DllImport("opengl32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void glEnableClientState(uint p0);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
        public static extern void Sleep(uint p0);

        /// <summary>
        /// Accepts only types 0, 1, 3 and 4 and returns null for any other value without
        /// allocating; type 4 reaches the default branch of AllocDIB and so gets 48 bits per pixel.
        /// The result is an unlocked global memory handle, not a pointer.
        /// </summary>
        internal static unsafe HDIB__* NewDIB(int width, int height, int type) {
            switch (type) {
            case 0:
            case 1:
            case 3:
            case 4:
                return AllocDIB(width, height, type);
            default:
                return null;
            }
        }

        /// <summary>
        /// Locks the handle to reach the BITMAPINFO it holds, copies the palette through the
        /// pointer overload, then unlocks the handle. It returns 1 in every case.
        /// </summary>
        internal static unsafe int SetDIBPalette(HDIB__* hDIB, tagRGBQUAD* rgbQuad) {
            SetDIBPalette((tagBITMAPINFO*)GlobalLock(hDIB), rgbQuad);
            GlobalUnlock(hDIB);
            return 1;
        }
        
        /// <summary>
        /// Copies palette entries from rgbQuad into the colour table that starts right after a
        /// 40-byte BITMAPINFOHEADER. The entry count comes from biClrUsed when that is nonzero,
        /// otherwise from biBitCount, and rgbQuad must hold at least that many four-byte entries.
        /// The block must have room for them, as AllocDIB leaves for its 8-bit and 16-bit types.
        /// </summary>
        internal static unsafe int SetDIBPalette(tagBITMAPINFO* lpBMI, tagRGBQUAD* rgbQuad) {
            int colorCount;
            byte* lpOut;
            byte* lpBits;
            // Offset 32 of a BITMAPINFOHEADER is biClrUsed; a nonzero value overrides the count
            // implied by the bit depth.
            uint clrUsed = (uint)(*((int*)(((byte*)lpBMI) + 32)));
            if (clrUsed != 0) {
                    colorCount = (int)clrUsed;
            } else {
                // Offset 14 is biBitCount, and the switch is on the bit count minus one. Case 0 is
                // 1 bit for 2 colours, case 3 is 4 bits for 16, and cases 7 and 15 are 8 and 16
                // bits for 256. Every other depth, including 24 and 48, gets no palette entries.
                switch ((*((ushort*)(((byte*)lpBMI) + 14)) - 1)) {
                    case 0:
                        colorCount = 2;
                        break;

                    case 1:
                    case 2:
                    case 4:
                    case 5:
                    case 6:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                    case 45:
                    case 46:
                        colorCount = 0;
                        break;

                    case 3:
                        colorCount = 0x10;
                        break;

                    case 7:
                    case 15:
                        colorCount = 0x100;
                        break;

                    case 23:
                    case 47:
                        colorCount = 0;
                        break;

                    default:
                        colorCount = 0;
                        break;
                }
            }
            // With a count of zero the loop is skipped and nothing is written, so 24-bit and
            // 48-bit bitmaps keep their blocks untouched.
            if (0 < colorCount) {
                    // Both pointers start one byte into their first entry so the four copies can
                    // use offsets -1 to 2. Together these copies move bytes 0 to 3 of each
                    // RGBQUAD: blue, green, red and reserved.
                    lpBits = ((byte*)lpBMI) + 40 + 1;
                    lpOut = ((byte*)rgbQuad) + 1;
                do {
                    lpBits[1] = lpOut[1];
                    lpBits[0] = lpOut[0];
                    lpBits[-1] = lpOut[-1];
                    lpBits[2] = lpOut[2];
                    // Stepping both pointers by four moves to the next RGBQUAD; for an 8-bit
                    // bitmap the loop runs 256 times and fills bytes 40 to 1063 of the block.
                    lpOut += 4;
                    lpBits += 4;
                    colorCount -= 1;
                }
                while (0 < colorCount);
            }
            return 1;
        }

        internal static unsafe sbyte* FindDIBBits(sbyte* lpbi) {
            ushort paletteSize;
            // The first field of either header is its own size. A value of 40 marks a
            // BITMAPINFOHEADER with four-byte RGBQUAD entries; any other size is treated as the
            // core header with three-byte RGBTRIPLE entries.
            uint headerSize = (uint)(*((int*)lpbi));
            if (headerSize == 0x28L) {
                    // Shifting left by 2 multiplies the colour count by four bytes per entry.
                    paletteSize = (ushort)(DIBNumColors(lpbi) << 2);
            } else {
                    paletteSize = (ushort)(DIBNumColors(lpbi) * 3L);
            }
            // Pixel data starts after the header and the colour table. For example, a 40-byte
            // header at 8 bits with biClrUsed 0 gives 256 colours, 1024 palette bytes and an
            // offset of 1064, while a 12-byte core header at 8 bits gives 12 + 768 = 780.
            return (lpbi + (paletteSize + headerSize));
        }

        /// <summary>
        /// Gives the byte size of the colour table by the same rule as FindDIBBits: four bytes per
        /// colour behind a 40-byte header, three bytes otherwise. The result is a ushort, which
        /// holds up to 16383 four-byte entries.
        /// </summary>
        internal static unsafe ushort PaletteSize(sbyte* lpbi) {
            if (*((int*)lpbi) == 40) {
                    return (ushort)(DIBNumColors(lpbi) << 2);
            }
            return (ushort)(DIBNumColors(lpbi) * 3L);
        }

        /// <summary>
        /// Counts colour-table entries. For a 40-byte header a nonzero biClrUsed is returned at
        /// once; otherwise the bit count decides. The core header keeps its bit count at offset 10
        /// because its width and height are 16-bit fields, which is why this offset differs from
        /// the 14 used for the info header.
        /// </summary>
        internal static unsafe ushort DIBNumColors(sbyte* lpbi) {
            ushort bitCount;
            if (*((int*)lpbi) == 40) {
                    uint clrUsed = (uint)(*((int*)(lpbi + 32)));
                    if (clrUsed != 0) {
                            return (ushort)clrUsed;
                    }
                bitCount = *((ushort*)(lpbi + 14));
            } else {
                bitCount = *((ushort*)(lpbi + 10));
            }
            // Switching on bit count minus one maps 1 bit to 2 colours, 4 bits to 16, and 8 or 16
            // bits to 256. The listed cases break to the final return of 0 and the rest reach the
            // default, which also returns 0, so only those four depths report a palette.
            switch ((bitCount - 1)) {
                case 0:
                    return 2;

                case 1:
                case 2:
                case 4:
                case 5:
                case 6:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                case 32:
                case 33:
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 46:
                    break;

                case 3:
                    return 0x10;

                case 7:
                case 15:
                    return 0x100;

                default:
                    return 0;
            }
            return 0;
        }

        /// <summary>
        /// Writes the colour for one mode through the three pointers, each component a fraction
        /// when height lies in 0 to 1. Mono and Yellow are computed inline and give the same result
        /// as SetMonoColor and SetYellowColor. A mode with no case here leaves all three outputs as
        /// they were, so callers should initialise them, as the Color overload does with zeros.
        /// </summary>
        internal static unsafe void GetPseudoColor(PseudoColors mode, double height, double* pRed, double* pGreen, double* pBlue) {
            switch (mode) {
                case PseudoColors.Rainbow:
                    SetRainbowColor(height, pRed, pGreen, pBlue);
                    return;

                case PseudoColors.Rainbow2:
                    SetRainbow2Color(height, pRed, pGreen, pBlue);
                    return;

                case PseudoColors.Mono:
                    *pRed = height;
                    *pGreen = height;
                    *pBlue = height;
                    return;

                case PseudoColors.Gold:
                    SetGoldColor(height, pRed, pGreen, pBlue);
                    return;

                case PseudoColors.Blue:
                    SetBlueColor(height, pRed, pGreen, pBlue);
                    return;

                case PseudoColors.Green:
                    SetGreenColor(height, pRed, pGreen, pBlue);
                    return;

                case PseudoColors.Red:
                    SetRedColor(height, pRed, pGreen, pBlue);
                    return;

                case PseudoColors.Yellow:
                    *pRed = height;
                    *pGreen = height;
                    *pBlue = 0;
                    return;

                case PseudoColors.Cyan:
                    SetCyanColor(height, pRed, pGreen, pBlue);
                    return;

                case PseudoColors.Magenta:
                    SetMagentaColor(height, pRed, pGreen, pBlue);
                    return;
            }
        }

        /// <summary>
        /// Splits 0 to 1 into four equal bands running blue, cyan, green, yellow, red, with one
        /// channel ramping in each band. For example, 0.1 gives (0, 0.4, 1), 0.375 gives (0, 1,
        /// 0.5), 0.6 gives (0.4, 1, 0) and 0.9 gives (1, 0.4, 0). Any height failing the first
        /// three tests, negatives included, falls to the last branch, where values below 0.75 push
        /// green above 1, so inputs should be clamped first.
        /// </summary>
        internal static unsafe void SetRainbowColor(double height, double* pRed, double* pGreen, double* pBlue) {
            if ((0 <= height) && (height < 0.25)) {
                *pRed = 0;
                *pGreen = height * 4;
                *pBlue = 1;
            } else if ((0.25 <= height) && (height < 0.5)) {
                *pRed = 0;
                *pGreen = 1;
                *pBlue = 2 - (height * 4);
            } else if ((0.5 <= height) && (height < 0.75)) {
                *pRed = (height * 4) - 2;
                *pGreen = 1;
                *pBlue = 0;
            } else {
                *pRed = 1;
                *pGreen = 4 - (height * 4);
                *pBlue = 0;
            }
        }

        /// <summary>
        /// Uses two halves, blue to green below 0.5 and green to red from 0.5 up, with the three
        /// channels always summing to 1. For example, 0.25 doubles to 0.5 for (0, 0.5, 0.5), and
        /// 0.75 doubles to 1.5 for (0.5, 0.5, 0). Negative heights take the second branch and yield
        /// a negative red, so the input must already lie in 0 to 1.
        /// </summary>
        internal static unsafe void SetRainbow2Color(double height, double* pRed, double* pGreen, double* pBlue) {
            double doubled;
            if ((0 <= height) && (height < 0.5)) {
                *pRed = 0;
                // Doubling rescales the lower half-range to 0..1 so green can rise while blue
                // falls by the same amount.
                doubled = height * 2;
                *pGreen = doubled;
                *pBlue = 1 - doubled;
            } else {
                // In the upper half the doubled value runs from 1 to 2, so red rises from 0 and
                // green falls from 1.
                doubled = height * 2;
                *pRed = doubled - 1;
                *pGreen = 2 - doubled;
                *pBlue = 0;
            }
        }

        /// <summary>
        /// Grey level: all three channels equal the height.
        /// </summary>
        internal static unsafe void SetMonoColor(double height, double* pRed, double* pGreen, double* pBlue) {
            *pRed = height;
            *pGreen = height;
            *pBlue = height;
        }

        /// <summary>
        /// Scales red, green and blue by 1, 0.8 and 0.2 so the hue stays fixed while brightness
        /// follows height; 0.5 gives (0.5, 0.4, 0.1).
        /// </summary>
        internal static unsafe void SetGoldColor(double height, double* pRed, double* pGreen, double* pBlue) {
            *pRed = height;
            *pGreen = height * 0.8;
            *pBlue = height * 0.2;
        }

        /// <summary>
        /// The single-channel modes put the height on one channel and zero on the others, so a
        /// height of 0 is black in each of them.
        /// </summary>
        internal static unsafe void SetRedColor(double height, double* pRed, double* pGreen, double* pBlue) {
            *pRed = height;
            *pGreen = 0;
            *pBlue = 0;
        }

        internal static unsafe void SetGreenColor(double height, double* pRed, double* pGreen, double* pBlue) {
            *pRed = 0;
            *pGreen = height;
            *pBlue = 0;
        }

        internal static unsafe void SetBlueColor(double height, double* pRed, double* pGreen, double* pBlue) {
            *pRed = 0;
            *pGreen = 0;
            *pBlue = height;
        }

        /// <summary>
        /// The two-channel modes put the height on a pair of channels; cyan pairs green and blue,
        /// magenta pairs red and blue, and yellow pairs red and green.
        /// </summary>
        internal static unsafe void SetCyanColor(double height, double* pRed, double* pGreen, double* pBlue) {
            *pRed = 0;
            *pGreen = height;
            *pBlue = height;
        }

        internal static unsafe void SetMagentaColor(double height, double* pRed, double* pGreen, double* pBlue) {
            *pRed = height;
            *pGreen = 0;
            *pBlue = height;
        }

        internal static unsafe void SetYellowColor(double height, double* pRed, double* pGreen, double* pBlue) {
            *pRed = height;
            *pGreen = height;
            *pBlue = 0;
        }
        
        internal static void Monitor(List<MemoryBlock> _allocations, uint _maxSize) {
        }

        /// <summary>
        /// Plain three-component dot product; zero means the vectors are perpendicular.
        /// </summary>
        internal static double GetDotProduct(Point3D v1, Point3D v2) {
            return v1.X * v2.X + v1.Y * v2.Y + v1.Z * v2.Z;
        }

        /// <summary>
        /// Reports whether the normal from D3Utility.GetNormal for the triangle points toward the
        /// origin after each vertex's Z has been shifted. The origin acts as the viewing position,
        /// so swapping two vertices reverses the winding and flips the answer. Of the ModelView,
        /// only the Z translation term is read.
        /// </summary>
        internal static bool IsFrontPolygon(Point3D point1, Point3D point2, Point3D point3, ModelView mv, PictureBox pic) {
            double dot;
            Point3D normal;
            Point3D other;
            // TranslateMatrix[2, 3] is the Z entry of the translation column, and twice that value
            // is added to every vertex Z; a translation Z of -5 adds -10 to each vertex.
            double z = mv.TranslateMatrix[2, 3] * 2;
            point1.Z += z;
            point2.Z += z;
            point3.Z += z;
            normal = D3Utility.GetNormal(point1, point2, point3);
            // This is the vector from the first shifted vertex back to the origin. Any of the
            // three vertices would give the same sign, because all of them lie in the triangle's
            // plane.
            other = new Point3D(-point1.X, -point1.Y, -point1.Z);
            dot = (normal.X * other.X) + (normal.Y * other.Y) + (normal.Z * other.Z);
            // A zero dot product, when the plane passes through the origin or the normal is zero,
            // counts as not facing the origin.
            return (dot > 0);
        }

        /// <summary>
        /// Treats start-end as an edge shared by two triangles, one closed by left and one by
        /// right, and transforms all four points by the current model matrix before testing each
        /// triangle for facing. The second triangle lists the edge as end-start so both triangles
        /// are wound the same way around the shared edge.
        /// </summary>
        internal static bool IsOutline(Point3D start, Point3D end, Point3D left, Point3D right, ModelView mv) {
            Point3D viewStart;
            Point3D viewEnd;
            Point3D viewLeft;
            Point3D viewRight;
            viewStart = mv.Matrix.Transform(start);
            viewEnd = mv.Matrix.Transform(end);
            viewLeft = mv.Matrix.Transform(left);
            viewRight = mv.Matrix.Transform(right);
            // The comparison A == !B is true exactly when the two results differ, meaning one face
            // points toward the viewer and the other away, which makes the edge part of the
            // silhouette.
            return (IsFrontPolygon(viewStart, viewEnd, viewLeft, mv, null) == !(IsFrontPolygon(viewEnd, viewStart, viewRight, mv, null)));
        }

        /// <summary>
        /// Examines the four edges at indices offset to offset+3 of the parallel arrays, which must
        /// each hold at least offset+4 entries. For each edge that IsOutline reports as a
        /// silhouette edge, both endpoints are projected with GetD2Position. The edge owning the
        /// point with the largest screen X is kept, and ties on X go to the larger Y. A later edge
        /// replaces an earlier one only on a strictly greater value.
        /// </summary>
        internal static int ChooseAxis(Point3D[] starts, Point3D[] ends, Point3D[] lefts, Point3D[] rights, int offset, D3ViewOpenGL openGL) {
            int i;
            int maxY;
            int maxX;
            // The result defaults to offset. That value is returned when no edge is an outline, or
            // when no projected endpoint has X above 0 or X equal to 0 with Y above 0, since both
            // maximums start at 0.
            int chosen = offset;
            maxX = 0;
            maxY = 0;
            i = offset;
            int end = offset + 4;
            while (i < end) {
                if (IsOutline(starts[i], ends[i], lefts[i], rights[i], openGL.CurrentModelView)) {
                    Point point = openGL.GetD2Position(starts[i]);
                    // For example, if edge offset+1 ends at (120, 40) and edge offset+2 starts at
                    // (120, 80), the second has the same X and a larger Y, so offset+2 is kept; a
                    // point at (119, 500) would replace neither.
                    if (point.X > maxX) {
                        chosen = i;
                        maxX = point.X;
                        maxY = point.Y;
                    } else if ((point.X == maxX) && (point.Y > maxY)) {
                        chosen = i;
                        maxY = point.Y;
                    }
                    // The end point is tested after the start point, so an edge can claim the
                    // maximum with either of its endpoints.
                    Point point2 = openGL.GetD2Position(ends[i]);
                    if (point2.X > maxX) {
                        chosen = i;
                        maxX = point2.X;
                        maxY = point2.Y;
                    } else if ((point2.X == maxX) && (point2.Y > maxY)) {
                        chosen = i;
                        maxY = point2.Y;
                    }
                }
                i++;
            }
            return chosen;
        }

        /// <summary>
        /// Clamps height into 0..1, fills the components with the pointer overload, and converts
        /// each fraction to a byte by multiplying by 255 and truncating; alpha is left at 255 by
        /// Color.FromArgb. For example, Gold at 0.5 gives fractions (0.5, 0.4, 0.1) and bytes (127,
        /// 102, 25).
        /// </summary>
        internal static unsafe Color GetPseudoColor(PseudoColors mode, double height) {
            double r, g, b;
            // Clamping keeps the rainbow formulas inside their ranges: 1.3 is treated as 1 and
            // -0.2 as 0. For any height other than NaN, every component therefore stays in 0..1
            // and FromArgb receives values from 0 to 255.
            height = System.Math.Max(0.0, System.Math.Min(1.0, height));
            // Starting at zero gives black for a mode the pointer overload does not handle, since
            // that overload then writes nothing.
            r = g = b = 0;
            GetPseudoColor(mode, height, &r, &g, &b);
            return Color.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255));
        }

        /// <summary>
        /// Allocates one movable, zero-filled global block sized for a 40-byte BITMAPINFOHEADER,
        /// the colour table and the pixel rows, then writes the header fields the other helpers
        /// read. Type 0 is 8 bits with 256 palette entries, 1 is 24 bits with none, and 3 is 16
        /// bits with 256 entries. Any other type, such as 4 from NewDIB, is 48 bits with none.
        /// </summary>
        internal static unsafe HDIB__* AllocDIB(int width, int height, int type) {
            int bits, colors;
            switch (type) {
            case 0:
                bits = 8; colors = 256;
                break;
            case 1:
                bits = 24; colors = 0;
                break;
            case 3:
                bits = 16; colors = 256;
                break;
            default:
                bits = 48; colors = 0;
                break;
            }
            // Each row is rounded up to a multiple of four bytes: add 31 to the bits per row,
            // shift right 5 to count 32-bit words, then shift left 2 to get bytes. For example,
            // width 10 at 24 bits is 240 bits, and (271 >> 5) << 2 = 32 bytes per row, so height 5
            // needs 160 bytes. The arithmetic is done in int, so bits times width and the image
            // size must stay within int range.
            int sizeImage = (((bits * width + 31) >> 5) << 2) * height;
            // The value 0x42 combines the movable and zero-initialise flags, so the block is
            // addressed through a handle and every field not written below, including
            // biCompression and biClrUsed, starts at zero. Because biClrUsed stays zero,
            // DIBNumColors later derives 256 colours from the 8-bit and 16-bit depths, matching
            // the palette reserved here.
            void* hDIB = GlobalAlloc(0x42, (uint)(40 + colors * 4 + sizeImage));
            // When the allocation fails, null is returned to the caller and nothing is locked.
            if (hDIB == null) {
                return null;
            }
            int* p = (int*)GlobalLock(hDIB);
            // The header fields are written through int and short pointers at their offsets:
            // biSize 40 at 0, biWidth at 4, biHeight at 8, biPlanes 1 at 12, biBitCount at 14 and
            // biSizeImage at 20. A positive height marks a bottom-up bitmap in the DIB format.
            p[0] = 40;
            p[1] = width;
            p[2] = height;
            *(short*)((byte*)p + 12) = 1;
            *(short*)((byte*)p + 14) = (short)bits;
            p[5] = sizeImage;
            // The block is unlocked before returning, so callers receive the handle itself and
            // must lock it again, as SetDIBPalette does, to reach the header, palette or pixels.
            GlobalUnlock(hDIB);
            return (HDIB__*)hDIB;
        }
}

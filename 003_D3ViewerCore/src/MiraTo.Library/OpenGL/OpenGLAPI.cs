/*
 * Declares the native WGL, GDI and immediate-mode OpenGL calls as unsafe externs that take device
 * and rendering context pointers directly and return the native results unchanged.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace MiraTo.Library.OpenGL
{
    /// <summary>
    /// OpenGL / WGL / GDI entry points used by D3ViewOpenGL.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe class OpenGLAPI
    {
        /// <summary>
        /// The class skips the runtime's per-call security stack walk; SetLastError on the WGL and
        /// GDI calls lets Marshal.GetLastWin32Error read the failure code after a zero result,
        /// while the gl* calls omit it because OpenGL reports errors through glGetError.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true)]
        public static extern int wglMakeCurrent(HDC__* hdc, HGLRC__* hglrc);

        [DllImport("opengl32.dll", SetLastError = true)]
        public static extern int wglDeleteContext(HGLRC__* hglrc);

        /// <summary>
        /// The string is marshaled as ANSI by default, which is the form the native function takes.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true)]
        public static extern System.IntPtr wglGetProcAddress(string name);

        [DllImport("opengl32.dll", SetLastError = true)]
        public static extern System.IntPtr wglGetCurrentContext();

        /// <summary>
        /// The ANSI and wide variants are named explicitly; each builds count display lists from
        /// the glyphs starting at first, numbered from listBase, which glCallList can run and
        /// glDeleteLists can free.
        /// </summary>
        [DllImport("opengl32.dll", SetLastError = true)]
        public static extern int wglUseFontBitmapsA(HDC__* hdc, uint first, uint count, uint listBase);

        [DllImport("opengl32.dll", SetLastError = true)]
        public static extern int wglUseFontBitmapsW(HDC__* hdc, uint first, uint count, uint listBase);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern int SwapBuffers(HDC__* hdc);

        /// <summary>
        /// Returns the object previously selected into the device context.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern void* SelectObject(HDC__* hdc, void* obj);

        [DllImport("opengl32.dll")]
        public static extern void glBegin(uint mode);

        [DllImport("opengl32.dll")]
        public static extern void glEnd();

        [DllImport("opengl32.dll")]
        public static extern void glVertex3d(double x, double y, double z);

        [DllImport("opengl32.dll")]
        public static extern void glColor3d(double red, double green, double blue);

        [DllImport("opengl32.dll")]
        public static extern void glColor3ub(byte red, byte green, byte blue);

        [DllImport("opengl32.dll")]
        public static extern void glRasterPos3d(double x, double y, double z);

        [DllImport("opengl32.dll")]
        public static extern void glCallList(uint list);

        [DllImport("opengl32.dll")]
        public static extern void glDeleteLists(uint list, int range);
    }
}

/*
 * Declares fieldless structs used only as pointer target types, letting native handles and C++
 * structures appear in managed signatures without exposing their contents. One struct, the pixel
 * format descriptor, has real fields, laid out to match the native struct so it can be passed to
 * Win32 pixel-format calls.
 */
using System.Runtime.InteropServices;

// Win32 / C++ handle and structure types used through pointers by Module1,
// D3ViewOpenGL, Dib and OlsFilePersister. Handles are opaque.

internal struct HDC__ { }
internal struct HGLRC__ { }
internal struct HWND__ { }
internal struct HINSTANCE__ { }
internal struct HBITMAP__ { }
internal struct HDIB__ { }
internal struct HFONT__ { }
internal struct tiff { }
internal struct tagBITMAPINFO { }
internal struct tagRGBQUAD { }
internal struct tagSIZE { }
internal struct _MEMORYSTATUS { }
internal struct _OVERLAPPED { }
internal struct _SECURITY_ATTRIBUTES { }

/// <summary>PIXELFORMATDESCRIPTOR (wingdi.h), filled by D3ViewOpenGL.Setup.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct tagPIXELFORMATDESCRIPTOR
{
    /// <summary>
    /// Sequential layout keeps the fields in the native order and widths; under the Win32
    /// convention nSize holds the struct's size and nVersion holds 1.
    /// </summary>
    public ushort nSize;
    public ushort nVersion;
    /// <summary>
    /// Bit flags in the Win32 PFD_ set, such as drawing to a window, OpenGL support and double
    /// buffering.
    /// </summary>
    public uint dwFlags;
    public byte iPixelType;
    public byte cColorBits;
    public byte cRedBits;
    public byte cRedShift;
    public byte cGreenBits;
    public byte cGreenShift;
    public byte cBlueBits;
    public byte cBlueShift;
    public byte cAlphaBits;
    public byte cAlphaShift;
    public byte cAccumBits;
    public byte cAccumRedBits;
    public byte cAccumGreenBits;
    public byte cAccumBlueBits;
    public byte cAccumAlphaBits;
    public byte cDepthBits;
    public byte cStencilBits;
    public byte cAuxBuffers;
    public byte iLayerType;
    public byte bReserved;
    public uint dwLayerMask;
    public uint dwVisibleMask;
    public uint dwDamageMask;
}

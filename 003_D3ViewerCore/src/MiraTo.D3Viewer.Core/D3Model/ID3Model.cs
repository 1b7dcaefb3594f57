/*
 * Contract for a 3D scene object that can be switched on or off, drawn by Render and disposed;
 * Enabled marshals as a one-byte boolean.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.D3Viewer.Core.D3Model
{
    public interface ID3Model : IDisposable
    {
        bool Enabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        void Render();
    }
}

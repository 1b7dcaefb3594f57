/*
 * Contract for the 3D viewer control: it exposes its data, model view and renderer, takes new data
 * and a mouse operation, renders on demand with SuspendRender and ResumeRender to pause it, and
 * can return the view as an Image or reset it. Ready marshals as a one-byte boolean.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiraTo.D2Model.Drawing;

namespace MiraTo.D3Viewer.Core
{
    public interface ID3ViewerControl
    {
        D3ViewerData D3ViewerData
        {
            get;
        }
        ModelView ModelView
        {
            get;
        }
        IRenderer Renderer
        {
            get;
        }
        bool Ready
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [System.Obsolete]
        Control D2ViewerControl
        {
            get;
        }
        [System.Obsolete]
        D2ModelManager D2ModelManager
        {
            get;
        }
        void SetOperation(ID3ViewerControlOperation operation);
        void SetData(D3ViewerData data);
        void Render();
        void SuspendRender();
        void ResumeRender();
        Image GetImage();
        void Reset();
    }
}

/*
 * Mouse handling strategy for the 3D control, given through SetOperation, with Initialize and
 * Uninitialize around its mouse event handlers.
 */
using System.Windows.Forms;

namespace MiraTo.D3Viewer.Core
{
    public interface ID3ViewerControlOperation
    {
        void Initialize();
        void Uninitialize();
        void MouseDown(object sender, MouseEventArgs e);
        void MouseUp(object sender, MouseEventArgs e);
        void MouseMove(object sender, MouseEventArgs e);
        void MouseWheel(object sender, MouseEventArgs e);
    }
}

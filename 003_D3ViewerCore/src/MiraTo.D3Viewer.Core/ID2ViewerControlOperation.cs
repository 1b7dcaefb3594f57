/*
 * Mouse handling strategy for models in a 2D view: Initialize and Uninitialize bracket its use,
 * and the other members receive down, up, move, wheel, enter and leave events on a model.
 */
using System;
namespace MiraTo.D3Viewer.Core
{
    public interface ID2ViewerControlOperation
    {
        void Initialize();
        void Uninitialize();
        void MouseDownOnModel(object sender, D2MouseEventArgs e);
        void MouseUpOnModel(object sender, D2MouseEventArgs e);
        void MouseMoveOnModel(object sender, D2MouseEventArgs e);
        void MouseWheelOnModel(object sender, D2MouseEventArgs e);
        void MouseEnterOnModel(object sender, EventArgs e);
        void MouseLeaveOnModel(object sender, EventArgs e);
    }
}

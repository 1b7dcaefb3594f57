/*
 * What a mouse drag does: nothing, a move, or a resize from one of eight edges or corners.
 */
namespace MiraTo.D3Viewer.Core
{
    internal enum DragMode
    {
        SizeBottom = 9,
        SizeRight = 8,
        SizeTop = 7,
        SizeLeft = 6,
        SizeBottomRight = 5,
        SizeTopRight = 4,
        SizeBottomLeft = 3,
        SizeTopLeft = 2,
        Move = 1,
        None = 0
    }
}

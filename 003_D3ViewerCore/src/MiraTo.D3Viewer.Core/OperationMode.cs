/*
 * Current mouse operation in the 3D view: none, translate or rotate.
 */
namespace MiraTo.D3Viewer.Core
{
    internal enum OperationMode
    {
        Rotate = 2,
        Translate = 1,
        None = 0
    }
}

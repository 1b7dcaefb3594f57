
namespace MiraTo.D3Viewer.Core.D3Model
{
    /// <summary>
    /// 可用于切面切片的坐标系
    /// </summary>
    public enum SlicerPlane
    {
        /// <summary>
        /// 与XY坐标系正交的面
        /// 平面法向
        /// </summary>
        OrthogonalXY = 0, OrthogonalXZ = 1, OrthogonalYZ = 2
    }
}

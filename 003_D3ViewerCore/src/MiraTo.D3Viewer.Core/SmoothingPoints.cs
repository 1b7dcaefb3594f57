/*
 * Named smoothing sizes, each constant equal to the side length of its square window.
 */
namespace MiraTo.D3Viewer.Core
{
    /// <summary>
    /// 平滑化ポイント数 (D3ViewerApplicationData.SmoothingPoint の値)
    /// </summary>
    public static class SmoothingPoints
    {
        public const int S3X3 = 3;
        public const int S5X5 = 5;
        public const int S7X7 = 7;
        public const int S9X9 = 9;
    }
}

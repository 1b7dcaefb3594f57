/*
 * Pixel sizes for the resize border band and the default control width and height.
 */
namespace MiraTo.D3Viewer.Core {
    internal class D2ViewerConstants {
        public const int ResizeWidth    = 5;
        public const int DefaultWidth   = 200;
        public const int DefaultHeight  = 150;
    }
}

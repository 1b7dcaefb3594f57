/*
 * Chooses a 2D or 3D color guide; D3 is 0 and so is the default value.
 */
namespace MiraTo.D3Viewer.Core
{
    public enum ColorGuideStyle
    {
        D2 = 1,
        D3 = 0
    }
}

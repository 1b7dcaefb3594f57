/*
 * Ways to draw the 3D model; Texture is 0 and so is the default.
 */
namespace MiraTo.D3Viewer.Core
{
    public enum DisplayMethods
    {
        TextureSurfaceBlend = 4,
        Brightness = 3,
        WireFrame = 2,
        Surface = 1,
        Texture = 0
    }
}

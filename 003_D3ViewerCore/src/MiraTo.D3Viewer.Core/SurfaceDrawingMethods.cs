/*
 * Surface coloring: per-vertex colors (0) or a texture (1).
 */
namespace MiraTo.D3Viewer.Core
{
    public enum SurfaceDrawingMethods
    {
        Texture = 1,
        VertexColor = 0
    }
}

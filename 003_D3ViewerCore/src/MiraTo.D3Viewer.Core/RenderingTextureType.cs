/*
 * Texture chosen through IRenderer.SelectTexture: D3 (0) or MixShading (1).
 */
namespace MiraTo.D3Viewer.Core
{
    public enum RenderingTextureType
    {
        MixShading = 1,
        D3 = 0
    }
}

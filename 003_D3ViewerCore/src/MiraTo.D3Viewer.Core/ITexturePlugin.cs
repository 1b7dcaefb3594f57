/*
 * Extension notified when attached to or detached from a texture, and when an image is set.
 */
namespace MiraTo.D3Viewer.Core
{
    public interface ITexturePlugin
    {
        void Attached(ITexture texture);
        void Detached(ITexture texture);
        void OnSetImage();
    }
}

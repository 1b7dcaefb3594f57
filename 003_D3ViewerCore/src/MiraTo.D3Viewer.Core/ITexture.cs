/*
 * Disposable texture that takes an image through TransferImage, becomes current on Activate, and
 * can be given a plugin.
 */
using System.Drawing;
namespace MiraTo.D3Viewer.Core
{
    public interface ITexture : System.IDisposable
    {
        Dib DibTexture
        {
            get;
        }
        void TransferImage(Dib dib);
        void Activate();
        void SetPoint(Point point);
        void SetPlugin(ITexturePlugin plugin);
    }
}

/*
 * Ordered set of 3D models: append, insert at an index, remove, or move one to the front.
 */
using MiraTo.D3Viewer.Core.D3Model;

namespace MiraTo.D3Viewer.Core
{
    public interface ID3ModelManager
    {
        void Add(ID3Model model);
        void Insert(int index, ID3Model model);
        void Remove(ID3Model model);
        void BringToFront(ID3Model model);
    }
}

/*
 * Loads viewer data from a named file and saves it back.
 */
namespace MiraTo.D3Viewer.Core
{
    public interface IFilePersister
    {
        D3ViewerData Load(string strFileName);
        void Save(string strFileName, D3ViewerData data);
    }
}

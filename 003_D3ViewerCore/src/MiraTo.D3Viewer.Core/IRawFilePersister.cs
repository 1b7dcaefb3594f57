/*
 * Persister setting that holds the path of an INI file.
 */
namespace MiraTo.D3Viewer.Core
{
    public interface IRawFilePersister
    {
        string IniFilePath
        {
            get;
            set;
        }
    }
}

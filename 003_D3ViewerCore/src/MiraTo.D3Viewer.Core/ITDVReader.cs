/*
 * Builds viewer data by reading it from a BinaryReader.
 */
using System.IO;

namespace MiraTo.D3Viewer.Core
{
    public interface ITDVReader
    {
        D3ViewerData Read(BinaryReader br);
    }
}

/*
 * Writes viewer data to a BinaryWriter, the counterpart of ITDVReader.
 */
using System.IO;

namespace MiraTo.D3Viewer.Core
{
    public interface ITDVWriter
    {
        void Write(BinaryWriter bw, D3ViewerData data);
    }
}

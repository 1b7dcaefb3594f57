/*
 * Reads and writes the TDV format by delegating to the shared routines in BaseTdvFilePersister,
 * both for named files and for streams that are already open.
 */
namespace MiraTo.D3Viewer.Core {
    /// <summary>
    /// Summary description for TDVFilePersister.
    /// </summary>
    internal class TdvFilePersister : BaseTdvFilePersister, ITDVReader, ITDVWriter {
        public TdvFilePersister() {
        }

        public override D3ViewerData Load(string strFileName) {
            return LoadFile(strFileName);
        }

        public override void Save(string strFileName, D3ViewerData data) {
            // The using block closes the file even if SaveData throws.
            using (System.IO.BinaryWriter bw = new System.IO.BinaryWriter(System.IO.File.Create(strFileName))) {
                SaveData(bw, strFileName, data);
            }
        }

        public D3ViewerData Read(System.IO.BinaryReader br) {
            // Stream reads and writes pass a null file name to the shared routines.
            return LoadData(br, null);
        }

        public void Write(System.IO.BinaryWriter bw, D3ViewerData data) {
            SaveData(bw, null, data);
        }
    }
}

namespace MiraTo.D3Viewer.Core {
    /// <summary>
    /// Summary description for TDVFilePersister.
    /// </summary>
    internal class TdvFilePersister : BaseTdvFilePersister, ITDVReader, ITDVWriter {
        public TdvFilePersister() {
        }
    }
}

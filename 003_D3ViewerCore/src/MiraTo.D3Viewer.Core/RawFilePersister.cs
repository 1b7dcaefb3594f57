using System;
using System.Drawing;

namespace MiraTo.D3Viewer.Core {
    /// <summary>
    /// Summary description for RawFilePersister.
    /// </summary>
    internal class RawFilePersister : IFilePersisterExtend, IRawFilePersister {
        private Size m_d2ImageSize = new Size(0, 0);
        private string iniFilePath;

        public RawFilePersister() {
        }
        #region Utility

        public virtual Size D2ImageSize {
            get { return m_d2ImageSize; }
            set { m_d2ImageSize = value; }
        }

        public virtual string IniFilePath {
            get { return iniFilePath; }
            set { iniFilePath = value; }
        }

        #endregion
        public virtual void Save(string strFileName, D3ViewerData data) {
            throw (new System.NotSupportedException());
        }
    }
}

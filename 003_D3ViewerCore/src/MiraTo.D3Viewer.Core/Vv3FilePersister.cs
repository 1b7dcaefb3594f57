/*
 * A persister for VV3 files that never loads or saves. Load always throws UnsupportedFileException
 * with the file name, and Save always throws NotSupportedException. D2ImageSize is only stored and
 * returned.
 */
using System;
using System.Drawing;
using MiraTo.D3Viewer.Core;
using MiraTo.D2Model;
using MiraTo.D2Model.Roi;

namespace MiraTo.D3Viewer.Core {
    /// <summary>
    /// Summary description for Vv3FilePersister.
    /// </summary>
    internal class Vv3FilePersister : IFilePersisterExtend {
        private Size m_d2ImageSize;

        public Vv3FilePersister() {
        }

        #region Utility

        public virtual Size D2ImageSize {
            get { return m_d2ImageSize; }
            set { m_d2ImageSize = value; }
        }
        #endregion

        /// <summary>VV3 の形式は公開されていないため読み込めない。</summary>
        public virtual D3ViewerData Load(string strFileName) {
            // Throws the same exception type the other persisters here use for files they reject,
            // so callers see a VV3 file as an unsupported file.
            throw new UnsupportedFileException(null, strFileName);
        }

        public virtual void Save(string strFileName, D3ViewerData data) {
            throw (new System.NotSupportedException());
		}
    }
}

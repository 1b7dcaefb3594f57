using System.Drawing;
using MiraTo.D3Viewer.Core;
using MiraTo.D2Model.Roi;
using MiraTo.D2Model;

namespace MiraTo.D3Viewer.Core {
    /// <summary>
    /// Summary description for Vk3FilePersister.
    /// </summary>
    internal class Vk3FilePersister : IFilePersisterExtend {
        private Size m_d2ImageSize;

        public Vk3FilePersister() {
        }

        #region Utility

        public virtual Size D2ImageSize {
            get { return m_d2ImageSize; }
            set { m_d2ImageSize = value; }
        }
        #endregion

        public virtual void Save(string strFileName, D3ViewerData data) {
        }
    }
}

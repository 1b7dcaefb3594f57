using System.Drawing;

namespace MiraTo.D3Viewer.Core
{
    public class TdrFilePersister : IFilePersisterExtend
    {
        private Size m_d2ImageSize;

        #region Constructors
        public TdrFilePersister()
        {
            Size size = new Size(0, 0);
            this.m_d2ImageSize = size;
        }
        #endregion

        #region Public properties
        public virtual Size D2ImageSize
        {
            get { return this.m_d2ImageSize; }
            set { m_d2ImageSize = value; }
        }
        #endregion
    }
}

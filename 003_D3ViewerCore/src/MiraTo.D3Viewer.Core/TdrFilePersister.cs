/*
 * Persister for TDR files: Load always throws UnsupportedFileException carrying the file name, and
 * Save always throws NotSupportedException. D2ImageSize is only stored and starts at 0 × 0.
 */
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
        /// <summary>
        /// Nothing in this class reads the value.
        /// </summary>
        public virtual Size D2ImageSize
        {
            get { return this.m_d2ImageSize; }
            set { m_d2ImageSize = value; }
        }
        #endregion

        #region Public methods
        /// <summary>TDR の形式は公開されていないため読み込めない。</summary>
        public virtual D3ViewerData Load(string strFileName)
        {
            throw new UnsupportedFileException(null, strFileName);
        }

        public virtual void Save(string strFileName, D3ViewerData data)
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}

/*
 * Loads HRX files through the loader shared with TDV files in BaseTdvFilePersister; saving is not
 * supported.
 */
using System;

namespace MiraTo.D3Viewer.Core
{
    /// <summary>
    /// IO class for HRX file
    /// </summary>
    class HrxFilePersister : BaseTdvFilePersister
    {
        #region Constructors
        public HrxFilePersister()
        {
        }
        #endregion

        #region Public methods
        public override D3ViewerData Load(string strFileName)
        {
            return LoadFile(strFileName);
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public override void Save(string strFileName, D3ViewerData data)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}

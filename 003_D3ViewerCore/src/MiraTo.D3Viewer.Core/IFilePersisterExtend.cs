/*
 * File persister that also carries a 2D image size.
 */
using System.Drawing;

namespace MiraTo.D3Viewer.Core
{
    public interface IFilePersisterExtend : IFilePersister
    {
        Size D2ImageSize
        {
            get;
            set;
        }
    }
}

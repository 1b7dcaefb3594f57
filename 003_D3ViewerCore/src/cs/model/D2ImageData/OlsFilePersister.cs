/*
 * @file OlsFilePersister.cs
 * @brief D3Viewer 3D image data load&save
 * @date 2004/06/30 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core
{
    using System;
    using System.Drawing;

    /// <summary>
    /// OlsFile 形式の 3 次元画像データ単独入出力制御クラス
    /// </summary>
    internal class OlsFilePersister : IFilePersisterExtend
    {
        /// <summary>
        /// GlobalAlloc のフラグ（GMEM_MOVEABLE | GMEM_ZEROINIT）
        /// </summary>
        private const uint GHND = 0x0042;

        private Size m_d2ImageSize;

        public OlsFilePersister()
        {
            m_d2ImageSize = new Size(0, 0);
        }

        #region IFilePersisterExtend メンバ

        /// <summary>
        /// ２次元画像のサイズ指定（拡張子が ols 以外なら指定すること）
        /// </summary>
        public virtual Size D2ImageSize
        {
            get { return m_d2ImageSize; }
            set { m_d2ImageSize = value; }
        }

        /// <summary>
        /// 3 次元モデルデータを指定されたファイルへ書き出す
        /// </summary>
        /// <param name="strFileName">書き出すファイルの絶対パス</param>
        /// <param name="data">出力する画像データ</param>
        public virtual void Save(string strFileName, D3ViewerData data)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Dib（16-bit Gray）を読み込む
        /// </summary>
        /// <param name="image">読み込み元の tiff</param>
        /// <param name="width">ファイルの幅</param>
        /// <param name="height">ファイルの高さ</param>
        /// <exception cref="System.OutOfMemoryException">所定のバッファを生成できないとき．</exception>
        private unsafe Dib ReadDib(tiff* image, int width, int height)
        {
            int size = Module1.TIFFStripSize(image);
            int strip = (int)Module1.TIFFNumberOfStrips(image);

            long bufferSize = (long)strip * size;
            long requiredSize = (long)width * height * sizeof(ushort);
            if (size < 0 || strip < 0 || bufferSize > uint.MaxValue ||
                bufferSize < requiredSize)
            {
                throw new FormatException();
            }

            void* ptr = Module1.GlobalAlloc(
                GHND, (uint)(strip * size));
            byte* buffer = (byte*)Module1.GlobalLock(ptr);
            byte* stripBuffer = buffer;
            for (int i = 0; i < strip; ++i)
            {
                Module1.TIFFReadEncodedStrip(image,
                    (uint)i, (void*)stripBuffer, size);
                stripBuffer += size;
            }

            Dib dib = new Dib(width, height, ImageTypes.Gray16);

            ushort* dst = (ushort*)dib.DibBits.ToPointer();
            ushort* src = ((ushort*)buffer) + ((height - 1) * width);
            for (ushort* column = dst;
                0 < height; --height,
                column += width,
                src -= width)
            {
                for (int c = 0; c < width; ++c)
                {
                    *(column + c) = *(src + c);
                }
            }

            Module1.GlobalUnlock(ptr);
            Module1.GlobalFree(ptr);

            return dib;
        }
    }
}

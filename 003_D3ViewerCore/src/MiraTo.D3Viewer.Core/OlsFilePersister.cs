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

        // TIFF のタグ
        private const uint TiffTagImageWidth = 256;
        private const uint TiffTagImageLength = 257;
        private const uint TiffTagImageDescription = 270;

        /// <summary>
        /// Exists for the interface; Load uses the TIFF's own width and height as the 2D size
        /// instead.
        /// </summary>
        private Size m_d2ImageSize;

        public OlsFilePersister()
        {
            m_d2ImageSize = new Size(0, 0);
        }

        #region IFilePersisterExtend メンバ

        /// <summary>
        /// OLS (TIFF) を読み込む: 1 ページ目が高さ、2 ページ目があれば輝度。
        /// 校正値と撮影条件は ImageDescription の [Acquisition Parameters] から取る。
        /// </summary>
        public virtual unsafe D3ViewerData Load(string strFileName)
        {
            // Checked first so a missing file reports FileNotFoundException rather than the
            // unsupported-file error from a failed open.
            if (!System.IO.File.Exists(strFileName))
            {
                throw new System.IO.FileNotFoundException(null, strFileName);
            }
            // libtiff takes NUL-terminated narrow strings, so the path and mode are encoded with
            // the system default code page and a trailing NUL is appended.
            System.Text.Encoding ansi = System.Text.Encoding.Default;
            tiff* image;
            // fixed pins both byte arrays only for the duration of TIFFOpen.
            fixed (byte* name = ansi.GetBytes(strFileName + "\0"), mode = ansi.GetBytes("r\0"))
            {
                image = Module1.TIFFOpen((sbyte*)name, (sbyte*)mode);
            }
            if (image == null)
            {
                throw new UnsupportedFileException(null, strFileName);
            }
            try
            {
                uint width = 0, height = 0;
                sbyte* text = null;
                // width and height start at 0, so a missing tag leaves them 0 and the check below
                // rejects the file. text stays null when there is no description.
                Module1.TIFFGetField(image, TiffTagImageWidth, &width);
                Module1.TIFFGetField(image, TiffTagImageLength, &height);
                Module1.TIFFGetField(image, TiffTagImageDescription, &text);
                OlsImageDescription description = new OlsImageDescription(text != null ? new string(text) : string.Empty);
                string section = OlsImageDescription.Section_AcquisitionParameters;
                // Files without an XY Convert Value key in [Acquisition Parameters] are rejected.
                // Passing this check also proves the section exists, so the Get calls below find
                // it.
                if (width == 0 || height == 0 || !description.Contains(section, OlsImageDescription.Key_XYConvertValue))
                {
                    throw new UnsupportedFileException(null, strFileName);
                }

                Dib dibHeight = ReadDib(image, (int)width, (int)height);
                Dib dibBrightness = null;
                // TIFFReadDirectory moves to the next page and returns nonzero only if one exists.
                // That page is read at the first page's size and converted to RGB24, and the
                // 16-bit copy is disposed.
                if (Module1.TIFFReadDirectory(image) != 0)
                {
                    using (Dib page = ReadDib(image, (int)width, (int)height))
                    {
                        dibBrightness = page.ToRGB24();
                    }
                }

                OlsFormatDependentData fdd = new OlsFormatDependentData();
                // Only the presence of Real Lower Pos marks that height data exists; its value is
                // not read.
                fdd.HeightExists = description.Contains(section, OlsImageDescription.Key_RealLowerPos);
                if (description.Contains(section, OlsImageDescription.Key_Magnification))
                {
                    fdd.Magnification = description.GetInt(section, OlsImageDescription.Key_Magnification);
                }
                if (description.Contains(section, OlsImageDescription.Key_ZoomSize))
                {
                    fdd.ZoomSize = description.GetDouble(section, OlsImageDescription.Key_ZoomSize);
                    // Digital zoom counts as on for any zoom size other than exactly 1.0.
                    fdd.DigitalZoom = fdd.ZoomSize != 1.0;
                }
                // GetString returns null when the key is missing, so ScanMode and Confcal may be
                // null.
                fdd.ScanMode = description.GetString(section, OlsImageDescription.Key_ScanMode);
                fdd.Confcal = description.GetString(section, OlsImageDescription.Key_Confcal);

                // The brightness Dib, when present, goes into the constructor; the height Dib
                // replaces the default HeightData below.
                D3ViewerData data = new D3ViewerData(new Size((int)width, (int)height), null, dibBrightness, new Size((int)width, (int)height), true);
                data.ModelData.HeightData.Dispose();
                data.ModelData.HeightData = new HeightData(dibHeight);
                double xy = description.GetDouble(section, OlsImageDescription.Key_XYConvertValue);
                data.ModelData.Calibration = xy;
                data.ModelData.RealSizePerPixX = xy;
                data.ModelData.RealSizePerPixY = xy;
                data.ModelData.CalibrationUnit = OlsConstants.CalibrationUnit;
                // The Z conversion defaults to 1.0 when the key is absent.
                data.ModelData.GCalibration = description.Contains(section, OlsImageDescription.Key_ZConvertValue) ?
                    description.GetDouble(section, OlsImageDescription.Key_ZConvertValue) : 1.0;
                data.ModelData.GCalibrationUnit = OlsConstants.CalibrationUnit;
                data.ModelData.Comment = description.Comment;
                data.ApplicationData.BackgroundColor = OlsConstants.BackgroundColor;
                data.FormatDependentData = fdd;
                data.FileName = strFileName;
                data.EndUpdate();
                return data;
            }
            finally
            {
                // TIFFClose runs on every path after a successful open, including the exceptions
                // above.
                Module1.TIFFClose(image);
            }
        }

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

            // Sizes are multiplied as long so the check itself cannot overflow. The strip buffer
            // must cover width*height 16-bit samples; 512 by 512 needs 524288 bytes.
            long bufferSize = (long)strip * size;
            long requiredSize = (long)width * height * sizeof(ushort);
            if (size < 0 || strip < 0 || bufferSize > uint.MaxValue ||
                bufferSize < requiredSize)
            {
                throw new FormatException();
            }

            // GHND memory is zero-filled, so any bytes beyond the read data stay 0.
            void* ptr = Module1.GlobalAlloc(
                GHND, (uint)(strip * size));
            byte* buffer = (byte*)Module1.GlobalLock(ptr);
            byte* stripBuffer = buffer;
            for (int i = 0; i < strip; ++i)
            {
                // A negative return from TIFFReadEncodedStrip is an error; the buffer is unlocked
                // and freed before FormatException is thrown.
                if (Module1.TIFFReadEncodedStrip(image,
                    (uint)i, stripBuffer, size) < 0)
                {
                    Module1.GlobalUnlock(ptr);
                    Module1.GlobalFree(ptr);
                    throw new FormatException();
                }
                // Strips are laid out at full strip size, so each one starts size bytes after the
                // previous one.
                stripBuffer += size;
            }

            Dib dib = new Dib(width, height, ImageTypes.Gray16);

            ushort* dst = (ushort*)dib.DibBits.ToPointer();
            // src starts at the last buffer row and moves up while column moves down the Dib,
            // which flips the rows. With height 3, buffer row 2 becomes Dib row 0.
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

            // The global buffer is released once the pixels have been copied into the Dib.
            Module1.GlobalUnlock(ptr);
            Module1.GlobalFree(ptr);

            return dib;
        }
    }
}

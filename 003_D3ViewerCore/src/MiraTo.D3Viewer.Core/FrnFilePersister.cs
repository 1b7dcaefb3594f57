/*
 * @file FrnFilePersister.cs
 * @brief D3Viewer 3D image data load&save
 * @date 2004/06/30 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core
{
    using System;
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// FrnFile 形式の 3 次元画像データ単独入出力制御クラス
    /// </summary>
    internal class FrnFilePersister : IFilePersisterExtend
    {
        /// <summary>
        /// version      Image image version
        /// </summary>
        private const int VersionIndex = 5;

        /// <summary>
        /// version      Image image version
        /// </summary>
        private const int VersionSize = 1;

        /// <summary>
        /// imageType ImageType
        /// </summary>
        private const int ImageTypeIndex = 416;

        /// <summary>
        /// imageType ImageType
        /// </summary>
        private const int ImageTypeSize = 2;

        /// <summary>
        /// width ImageSize
        /// </summary>
        private const int WidthIndex = 16;

        /// <summary>
        /// width ImageSize
        /// </summary>
        private const int WidthSize = 5;

        /// <summary>
        /// height ImageSize
        /// </summary>
        private const int HeightIndex = 22;

        /// <summary>
        /// height ImageSize
        /// </summary>
        private const int HeightSize = 5;

        /// <summary>
        /// calibration  Image MidCalibration
        /// </summary>
        private const int CalibrationIndex = 32;

        /// <summary>
        /// calibration  Image MidCalibration
        /// </summary>
        private const int CalibrationSize1 = 21;

        /// <summary>
        /// gCalibration Image GCalibration
        /// </summary>
        private const int GCalibrationIndex1 = 72;

        /// <summary>
        /// gCalibration Image GCalibration
        /// </summary>
        private const int GCalibrationSize1 = 21;

        /// <summary>
        /// gCalibration Image GCalibration
        /// </summary>
        private const int GCalibrationIndex2 = 80;

        /// <summary>
        /// existMax     Image MaxExists
        /// </summary>
        private const int ExistMaxIndex = 460;

        /// <summary>
        /// existMax     Image MaxExists
        /// </summary>
        private const int ExistMaxSize = 5;

        /// <summary>
        /// In older headers the unit sits one byte past the 21-byte value field (32 + 21 = 53, unit
        /// at 54). From version 2 the 9-byte value ends at 41, where the unit starts.
        /// </summary>
        private static int CalibrationUnitIndex1 = 54;
        private static int CalibrationUnitIndex2 = 41;

        /// <summary>
        /// calibrationUnit   Image MidCalibration.mUnit
        /// </summary>
        private const int CalibrationUnitSize1 = 15;

        /// <summary>
        /// The gray-level calibration uses the same layout: 72 + 21 + 1 = 94 for older headers, and
        /// 80 + 9 = 89 from version 2.
        /// </summary>
        private static int GCalibrationUnitIndex1 = 94;
        private static int GCalibrationUnitIndex2 = 89;

        /// <summary>
        /// calibrationUnit   Image MidCalibration.mUnit
        /// </summary>
        private const int CalibrationUnitSize2 = 21;

        /// <summary>
        /// 頭から 512 バイトが、DIB のヘッダデータ領域(読み捨て)
        /// あとは指定されたサイズの DIB のデータが続く
        /// </summary>
        private const int ImageIndex = 512;

        /// <summary>
        /// Passed unchanged into each loaded D3ViewerData; it stays (0, 0) unless the D2ImageSize
        /// setter is called first.
        /// </summary>
        private Size m_d2ImageSize;

        public FrnFilePersister()
        {
            m_d2ImageSize = new Size(0, 0);
        }

        #region IFilePersisterExtend メンバ

        /// <summary>
        /// 指定されたファイルから 3 次元モデルデータを読み込む
        /// </summary>
        /// <remarks>
        /// ヘッダの各項目は文字列で書かれている。バージョンが 2 以上のファイルは校正値が
        /// 9 バイトで単位がその直後 (CalibrationUnitIndex2 / GCalibrationUnitIndex2)、
        /// それ以外は 21 バイトの値の後に単位がある (CalibrationUnitIndex1 / GCalibrationUnitIndex1)。
        /// </remarks>
        /// <param name="strFileName">読み込むファイルの絶対パス</param>
        public virtual D3ViewerData Load(string strFileName)
        {
            // The using block closes the reader and its file stream on every path, including the
            // exceptions thrown below.
            using (BinaryReader br = new BinaryReader(File.OpenRead(strFileName)))
            {
                // ReadBytes returns fewer bytes at end of stream, so a file shorter than the
                // 512-byte header is rejected here.
                byte[] header = br.ReadBytes(ImageIndex);
                if (header.Length != ImageIndex)
                {
                    throw new UnsupportedFileException(null, strFileName);
                }
                string version = GetText(header, VersionIndex, VersionSize);
                // The version is one character, compared ordinally: "2" or "3" select the
                // short-value layout, and "1" selects the older one.
                bool shortValues = string.CompareOrdinal(version, "2") >= 0;
                int width = GetInt(header, WidthIndex, WidthSize);
                int height = GetInt(header, HeightIndex, HeightSize);
                // GetInt returns 0 for text that does not parse, so a missing width, height or
                // type fails the check below.
                ImageTypes imageType = (ImageTypes)GetInt(header, ImageTypeIndex, ImageTypeSize);
                if (width <= 0 || height <= 0 || (imageType != ImageTypes.Gray8 && imageType != ImageTypes.Gray16))
                {
                    throw new UnsupportedFileException(null, strFileName, version);
                }
                // In the short layout the value length comes from the unit offset, 41 - 32 = 9
                // bytes.
                double calibration = GetDouble(header, CalibrationIndex, shortValues ? CalibrationUnitIndex2 - CalibrationIndex : CalibrationSize1);
                string calibrationUnit = GetText(header, shortValues ? CalibrationUnitIndex2 : CalibrationUnitIndex1, CalibrationUnitSize1);
                int gIndex = shortValues ? GCalibrationIndex2 : GCalibrationIndex1;
                double gCalibration = GetDouble(header, gIndex, shortValues ? GCalibrationUnitIndex2 - gIndex : GCalibrationSize1);
                string gCalibrationUnit = GetText(header, shortValues ? GCalibrationUnitIndex2 : GCalibrationUnitIndex1, CalibrationUnitSize2);
                // A missing or unparsable existMax reads as 0, which disables the stretch below.
                int existMax = GetInt(header, ExistMaxIndex, ExistMaxSize);

                // The pixel reader is chosen by image type; both readers start at byte 512.
                Dib dib = (imageType == ImageTypes.Gray8) ? ReadDib8(br, width, height) : ReadDib16(br, width, height);
                int maxValue = Utility.D3Utility.GetMaxValue(imageType);
                // The stretch runs only when the recorded maximum is positive and below the type
                // maximum. gCalibration is scaled by the same ratio, so when existMax is half of
                // maxValue it halves.
                if (0 < existMax && existMax < maxValue)
                {
                    // 高さの最大値を型の最大値まで伸ばした分、1 段階あたりの高さは小さくなる
                    Utility.D3Utility.ExtendDib(dib, existMax);
                    gCalibration = gCalibration * existMax / maxValue;
                }
                // 8-bit images are converted so both image types reach HeightData as 16-bit.
                // gCalibration is divided by 256, the ratio between 16-bit and 8-bit level counts.
                if (imageType == ImageTypes.Gray8)
                {
                    Dib dib16 = dib.ToGRAY16();
                    // The 8-bit Dib is disposed once its 16-bit copy exists, so only one Dib ends
                    // up in the data.
                    dib.Dispose();
                    dib = dib16;
                    gCalibration /= 256;
                }

                // The data object's default HeightData is disposed before being replaced with the
                // loaded Dib.
                D3ViewerData data = new D3ViewerData(new Size(width, height), null, null, m_d2ImageSize, true);
                data.ModelData.HeightData.Dispose();
                data.ModelData.HeightData = new HeightData(dib);
                data.ModelData.Calibration = calibration;
                // Pixels are treated as square: one calibration value sets both the X and Y pixel
                // sizes.
                data.ModelData.RealSizePerPixX = calibration;
                data.ModelData.RealSizePerPixY = calibration;
                data.ModelData.CalibrationUnit = calibrationUnit;
                data.ModelData.GCalibration = gCalibration;
                data.ModelData.GCalibrationUnit = gCalibrationUnit;
                data.FileName = strFileName;
                // EndUpdate comes last, after every model field has been set.
                data.EndUpdate();
                return data;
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
            // This format cannot be written; every call throws NotSupportedException.
            throw new NotSupportedException();
        }

        #endregion

        // ヘッダの文字列項目 (空白と NUL を除く)
        private static string GetText(byte[] header, int index, int size)
        {
            // Header fields are fixed-width ASCII padded with spaces or NULs, which are trimmed
            // from both ends.
            return System.Text.Encoding.ASCII.GetString(header, index, size).Trim(' ', '\0');
        }

        private static int GetInt(byte[] header, int index, int size)
        {
            int value;
            // Text that does not parse yields 0, which Load treats as missing or invalid.
            return int.TryParse(GetText(header, index, size), out value) ? value : 0;
        }

        private static double GetDouble(byte[] header, int index, int size)
        {
            double value;
            // The invariant culture makes "0.25" parse the same under any system locale; failure
            // yields 0.
            return double.TryParse(GetText(header, index, size), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// Dib（8-bit Gray）を読み込む
        /// </summary>
        /// <param name="br">読み込み元</param>
        /// <param name="width">ファイルの幅</param>
        /// <param name="height">ファイルの高さ</param>
        /// <exception cref="System.OutOfMemoryException">所定のバッファを生成できないとき．</exception>
        private unsafe Dib ReadDib8(BinaryReader br, int width, int height)
        {
            // ヘッダデータ 512 byte 捨てる
            br.BaseStream.Seek(ImageIndex, SeekOrigin.Begin);
            Dib dib = new Dib(width, height, ImageTypes.Gray8);
            // diff steps back one row, so rows are written from the bottom of the Dib to the top.
            int diff = -width;

            byte* dst = (byte*)dib.DibBits.ToPointer();
            try
            {
                // The first file row lands in the last Dib row: with height 3 and width 4, rows go
                // to offsets 8, 4 and 0. The pointer moves by exactly width elements, so rows are
                // treated as packed, and the height parameter doubles as the loop counter.
                for (byte* column = dst + ((height - 1) * width);
                    0 < height; --height, column += diff)
                {
                    for (int r = 0; r < width; ++r)
                    {
                        *(column + r) = br.ReadByte();
                    }
                }
            }
            catch
            {
                // BinaryReader.ReadByte throws at end of stream; the Dib is disposed before the
                // exception is rethrown.
                dib.Dispose();
                throw;
            }

            return dib;
        }

        /// <summary>
        /// Dib（16-bit Gray）を読み込む
        /// </summary>
        /// <param name="br">読み込み元</param>
        /// <param name="width">ファイルの幅</param>
        /// <param name="height">ファイルの高さ</param>
        /// <exception cref="System.OutOfMemoryException">所定のバッファを生成できないとき．</exception>
        private unsafe Dib ReadDib16(BinaryReader br, int width, int height)
        {
            // ヘッダデータ 512 byte 捨てる
            br.BaseStream.Seek(ImageIndex, SeekOrigin.Begin);
            Dib dib = new Dib(width, height, ImageTypes.Gray16);
            // 1 行下へ移動
            int diff = -width;

            ushort* dst = (ushort*)dib.DibBits.ToPointer();
            try
            {
                // Rows follow the same bottom-to-top order as ReadDib8, with two-byte
                // little-endian samples from ReadUInt16.
                for (ushort* column = dst + ((height - 1) * width);
                    0 < height; --height, column += diff)
                {
                    for (int c = 0; c < width; ++c)
                    {
                        *(column + c) = br.ReadUInt16();
                    }
                }
            }
            catch
            {
                dib.Dispose();
                throw;
            }

            return dib;
        }
    }
}

/*
 * Loads headerless 16-bit height files into D3ViewerData, optionally guided by a [Raw] section in
 * an INI file. Load reads the whole file and takes the width, height and calibration from INI
 * keys. It falls back to D2ImageSize and the model's defaults, copies the bytes into the height
 * bitmap and flips the row order. GetIniValue and GetIniString return the caller's default when
 * IniFilePath is null, the key is missing, or the text does not parse. Saving throws
 * NotSupportedException.
 */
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

        /// <summary>
        /// ヘッダのない 16 ビット (リトルエンディアン、上の行から) の高さを読み込む。
        /// 大きさは D2ImageSize、ini ファイルがあればその [Raw] の Width, Height と
        /// 校正値 Calibration, CalibrationUnit, GCalibration, GCalibrationUnit を使う。
        /// </summary>
        public virtual D3ViewerData Load(string strFileName) {
            int width = (int)GetIniValue("Width", m_d2ImageSize.Width);
            int height = (int)GetIniValue("Height", m_d2ImageSize.Height);
            byte[] bytes = System.IO.File.ReadAllBytes(strFileName);
            // The byte count must equal width*height*2 exactly, so 640x480 needs 614400 bytes. Any
            // other length, or a size of zero, is rejected.
            if (width <= 0 || height <= 0 || bytes.Length != width * height * 2) {
                throw new UnsupportedFileException(null, strFileName);
            }
            D3ViewerData data = new D3ViewerData(new Size(width, height), null, null, m_d2ImageSize, true);
            Dib dib = data.ModelData.HeightData.DibHeight;
            // The file bytes go straight into the bitmap with no conversion, and the next call
            // reverses the row order.
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, dib.DibBits, bytes.Length);
            dib.InvertScanDirection();
            double calibration = GetIniValue("Calibration", data.ModelData.Calibration);
            data.ModelData.Calibration = calibration;
            // One calibration value sets both pixel pitches, so the pixels are treated as square.
            data.ModelData.RealSizePerPixX = calibration;
            data.ModelData.RealSizePerPixY = calibration;
            data.ModelData.CalibrationUnit = GetIniString("CalibrationUnit", data.ModelData.CalibrationUnit);
            data.ModelData.GCalibration = GetIniValue("GCalibration", data.ModelData.GCalibration);
            data.ModelData.GCalibrationUnit = GetIniString("GCalibrationUnit", data.ModelData.GCalibrationUnit);
            data.FileName = strFileName;
            // EndUpdate runs only after every model field has been set.
            data.EndUpdate();
            return data;
        }

        private double GetIniValue(string key, double defaultValue) {
            double value;
            // Parses with the invariant culture, so "0.5" reads the same in any locale. A missing
            // entry arrives as null and falls back to defaultValue.
            return double.TryParse(GetIniString(key, null), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private unsafe string GetIniString(string key, string defaultValue) {
            if (iniFilePath == null) {
                return defaultValue;
            }
            System.Text.Encoding ansi = System.Text.Encoding.Default;
            byte[] buffer = new byte[256];
            // The section, key and path are pinned as null-terminated ANSI bytes for the native
            // call. The API's own default is a one-byte zero buffer.
            fixed (byte* section = ansi.GetBytes("Raw\0"), pKey = ansi.GetBytes(key + "\0"), empty = new byte[1],
                pBuffer = buffer, file = ansi.GetBytes(iniFilePath + "\0")) {
                uint length = Module1.GetPrivateProfileStringA((sbyte*)section, (sbyte*)pKey, (sbyte*)empty,
                    (sbyte*)pBuffer, (uint)buffer.Length, (sbyte*)file);
                // A length of zero, from a missing key or an empty value, gives the caller's
                // default. Values longer than the 256-byte buffer come back cut short.
                return (length == 0) ? defaultValue : ansi.GetString(buffer, 0, (int)length);
            }
        }

        public virtual void Save(string strFileName, D3ViewerData data) {
            throw (new System.NotSupportedException());
        }
    }
}

/*
 * Reads VK3 files into D3ViewerData, and saving throws NotSupportedException. Load checks the
 * header, finds the measurement-condition block and the height block through the offset table, and
 * scans every height sample for its minimum and maximum. It then stretches the samples linearly
 * onto 0..65535 with the rows flipped. ReadColour and ReadLight add an optional texture and
 * brightness image, and return null instead of throwing when their block is absent or does not
 * match. Calibration is set so the stored 16-bit values map back to the original depth in
 * nanometres.
 */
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

        /// <summary>
        /// Keyence VK3 を読み込む: 高さ画像 height[0] を 16 ビットに伸ばし、
        /// 光量画像 light[0] の上位 8 ビットを輝度、カラー画像 colour_peak をテクスチャーにする。
        /// 校正値は測定条件ブロックのピコメートル値 (x/y_length_per_pixel, z_length_per_digit)。
        /// </summary>
        public virtual D3ViewerData Load(string strFileName) {
            byte[] file = System.IO.File.ReadAllBytes(strFileName);
            // The file must be at least 80 bytes, start with the four checked ASCII bytes, and
            // hold zero at byte 8. Eighty is also the smallest offset any block may have.
            if (file.Length < 80 || System.Text.Encoding.ASCII.GetString(file, 0, 4) != "VK3_" || System.BitConverter.ToUInt32(file, 8) != 0) {
                throw new UnsupportedFileException(null, strFileName);
            }
            // Both blocks must fit wholly inside the file at their stated sizes, or loading fails.
            int setting = ReadOffset(file, 12, 304, strFileName);
            int heightBlock = ReadOffset(file, 36, 796, strFileName);
            int width = System.BitConverter.ToInt32(file, heightBlock);
            int height = System.BitConverter.ToInt32(file, heightBlock + 4);
            int bits = System.BitConverter.ToInt32(file, heightBlock + 8);
            // Samples must be 8, 16 or 32 bits, the stored byte count must equal
            // width*height*bytes, and the data after the block header must fit in the file. The
            // long cast keeps the end-of-data check in 64-bit arithmetic.
            if (width <= 0 || height <= 0 || (bits != 8 && bits != 16 && bits != 32) ||
                System.BitConverter.ToInt32(file, heightBlock + 16) != width * height * (bits / 8) ||
                heightBlock + 796 + (long)width * height * (bits / 8) > file.Length) {
                throw new UnsupportedFileException(null, strFileName);
            }
            // Pixel pitches are stored in picometres and become micrometres, and the depth step
            // becomes nanometres. For example, a stored 1500 gives 0.0015 um.
            double xPerPixel = System.BitConverter.ToUInt32(file, setting + 168) * 1e-6;  // pm -> um
            double yPerPixel = System.BitConverter.ToUInt32(file, setting + 172) * 1e-6;
            double zPerDigit = System.BitConverter.ToUInt32(file, setting + 176) * 1e-3;  // pm -> nm

            long[] raw = new long[width * height];
            long min = long.MaxValue, max = long.MinValue;
            for (int i = 0; i < raw.Length; i++) {
                raw[i] = ReadSample(file, heightBlock + 796, i, bits);
                min = System.Math.Min(min, raw[i]);
                max = System.Math.Max(max, raw[i]);
            }
            // A flat image, where max equals min, uses a range of 1, so every sample maps to 0
            // instead of dividing by zero.
            double range = (max > min) ? max - min : 1;

            D3ViewerData data = new D3ViewerData(new Size(width, height), ReadColour(file, width, height), ReadLight(file, width, height), m_d2ImageSize, true);
            unsafe {
                ushort* p = (ushort*)data.ModelData.HeightData.Data.ToPointer();
                for (int y = 0; y < height; y++) {
                    for (int x = 0; x < width; x++) {
                        // Stores round((raw - min) * 65535 / range) in row height-1-y. With min
                        // 1000 and max 3000, raw 2000 gives 32767.5, which rounds to even as
                        // 32768.
                        p[width * (height - 1 - y) + x] = (ushort)System.Math.Round((raw[width * y + x] - min) * 65535 / range);
                    }
                }
            }
            data.ModelData.RealSizePerPixX = xPerPixel;
            data.ModelData.RealSizePerPixY = yPerPixel;
            data.ModelData.Calibration = xPerPixel;
            data.ModelData.CalibrationUnit = "um";
            // With these values, min*zPerDigit + stored*GCalibration equals raw*zPerDigit, up to
            // rounding.
            data.ModelData.GCalibration = range * zPerDigit / 65535;
            data.ModelData.GCalibrationUnit = "nm";
            data.ModelData.Offset = min * zPerDigit;
            data.FileName = strFileName;
            data.EndUpdate();
            return data;
        }

        public virtual void Save(string strFileName, D3ViewerData data) {
            throw new System.NotSupportedException();
        }

        // オフセット表の項目 (0 はブロックなし)
        private static int ReadOffset(byte[] file, int entry, int blockSize, string strFileName) {
            // Reads an unsigned 32-bit offset. Values below 80, including 0, or ones that leave no
            // room for blockSize bytes are rejected.
            long offset = System.BitConverter.ToUInt32(file, entry);
            if (offset < 80 || offset + blockSize > file.Length) {
                throw new UnsupportedFileException(null, strFileName);
            }
            return (int)offset;
        }

        /// <summary>
        /// Reads with BitConverter in the machine's byte order. 32-bit samples are unsigned and
        /// widened to long, so they never turn negative.
        /// </summary>
        private static long ReadSample(byte[] file, int start, int index, int bits) {
            switch (bits) {
                case 8:
                    return file[start + index];
                case 16:
                    return System.BitConverter.ToUInt16(file, start + index * 2);
                default:
                    return System.BitConverter.ToUInt32(file, start + index * 4);
            }
        }

        // light[0] (8/16 ビット) の上位 8 ビットを輝度 (RGB24) にする
        private static unsafe Dib ReadLight(byte[] file, int width, int height) {
            // The light image is optional. A bad offset, a size that does not match, another bit
            // depth or truncated data all give null.
            long offset = System.BitConverter.ToUInt32(file, 24);
            if (offset < 80 || offset + 796 > file.Length) {
                return null;
            }
            int start = (int)offset;
            int bits = System.BitConverter.ToInt32(file, start + 8);
            if (System.BitConverter.ToInt32(file, start) != width || System.BitConverter.ToInt32(file, start + 4) != height ||
                (bits != 8 && bits != 16) || start + 796 + (long)width * height * (bits / 8) > file.Length) {
                return null;
            }
            Dib dib = new Dib(width, height, ImageTypes.RGB24);
            byte* p = (byte*)dib.DibBits.ToPointer();
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    // Shifting by bits-8 keeps the top 8 bits, so a 16-bit 51200 becomes 200 and
                    // 8-bit samples shift by 0.
                    byte value = (byte)(ReadSample(file, start + 796, width * y + x, bits) >> (bits - 8));
                    byte* pixel = p + 3 * (width * (height - 1 - y) + x);
                    // The same byte goes to all three channels, in the flipped row as for the
                    // height data.
                    pixel[0] = pixel[1] = pixel[2] = value;
                }
            }
            return dib;
        }

        // colour_peak (24 ビット、1 バイト目を R とする) をテクスチャーにする
        private static unsafe Dib ReadColour(byte[] file, int width, int height) {
            long offset = System.BitConverter.ToUInt32(file, 16);
            // Only 24-bit data with the same width and height that fits in the file is accepted;
            // anything else gives null.
            if (offset < 80 || offset + 20 > file.Length) {
                return null;
            }
            int start = (int)offset;
            if (System.BitConverter.ToInt32(file, start) != width || System.BitConverter.ToInt32(file, start + 4) != height ||
                System.BitConverter.ToInt32(file, start + 8) != 24 || start + 20 + (long)width * height * 3 > file.Length) {
                return null;
            }
            Dib dib = new Dib(width, height, ImageTypes.RGB24);
            byte* p = (byte*)dib.DibBits.ToPointer();
            for (int y = 0; y < height; y++) {
                // Each row of width*3 bytes is copied whole into its flipped position. Bytes keep
                // their file order, so no channel swap happens here.
                System.Runtime.InteropServices.Marshal.Copy(file, start + 20 + width * 3 * y, new System.IntPtr(p + width * 3 * (height - 1 - y)), width * 3);
            }
            return dib;
        }
    }
}

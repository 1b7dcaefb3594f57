/*
 * Writes small files in each format that FilePersisterFactory handles, loads them back and checks
 * sizes, heights, calibration, comments and format-dependent data. SetUp gives each test a fresh
 * temporary folder, and TearDown deletes it with everything in it. Load picks the persister by
 * file extension, gives it a D2ImageSize of 4 by 3, then loads. The writer helpers lay out the VK3
 * blocks and the TIFF directories of the OLS file byte by byte. Unknown extensions and damaged
 * headers must raise UnsupportedFileException.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using NUnit.Framework;

namespace MiraTo.D3Viewer.Core.Test.Core
{
    /// <summary>
    /// Each format that FilePersisterFactory offers, loaded from a small file the test writes.
    /// </summary>
    [TestFixture]
    public class FilePersisterTest
    {
        /// <summary>
        /// Folder of the current test, set in SetUp and removed in TearDown.
        /// </summary>
        private string m_folder;

        [SetUp]
        public void CreateFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each test gets a folder name
            // of its own.
            m_folder = Path.Combine(Path.GetTempPath(), "d3viewer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_folder);
        }

        [TearDown]
        public void DeleteFolder()
        {
            Directory.Delete(m_folder, true);
        }

        private string FileName(string name)
        {
            return Path.Combine(m_folder, name);
        }

        private static D3ViewerData Load(string fileName)
        {
            IFilePersister persister = FilePersisterFactory.GetInstance(fileName);
            ((IFilePersisterExtend)persister).D2ImageSize = new Size(4, 3);
            return persister.Load(fileName);
        }

        /// <summary>
        /// Returns a fixed-width field: the text's ASCII bytes followed by zero bytes up to size.
        /// For example, ("3", 5) gives '3' and four zeros. Text longer than size makes
        /// Encoding.GetBytes throw.
        /// </summary>
        private static byte[] Ascii(string text, int size)
        {
            byte[] bytes = new byte[size];
            Encoding.ASCII.GetBytes(text, 0, text.Length, bytes, 0);
            return bytes;
        }

        [Test]
        public void TdvSavedAndLoadedAgainKeepsDataAndSettings()
        {
            string fileName = FileName("dome.tdv");
            using (D3ViewerData data = TestData.MakeData(6, 5, true))
            {
                data.ModelData.Comment = "dome";
                data.ApplicationData.D3RatioZ = 2.5;
                data.ApplicationData.PseudoColor = PseudoColors.Gold;
                data.ApplicationData.BackgroundColor = Color.FromArgb(1, 2, 3);
                // The factory picks the TDV persister from the extension for saving as well as for
                // loading.
                FilePersisterFactory.GetInstance(fileName).Save(fileName, data);

                using (D3ViewerData loaded = Load(fileName))
                {
                    Assert.AreEqual(new Size(6, 5), loaded.ModelData.ImageSize);
                    for (int y = 0; y < 5; y++)
                    {
                        for (int x = 0; x < 6; x++)
                        {
                            Assert.AreEqual(data.GetHeight(x, y), loaded.GetHeight(x, y));
                        }
                    }
                    // Green 200 at the last pixel, (5, 4), shows the texture was saved and read
                    // back to its end.
                    Assert.AreEqual(200, loaded.ModelData.DibTexture.GetPixel(5, 4, Dib.Plane.G));
                    Assert.AreEqual("dome", loaded.ModelData.Comment);
                    Assert.AreEqual("nm", loaded.ModelData.GCalibrationUnit);
                    Assert.AreEqual(0.001, loaded.ModelData.GCalibration);
                    Assert.AreEqual(2.5, loaded.ApplicationData.D3RatioZ);
                    Assert.AreEqual(PseudoColors.Gold, loaded.ApplicationData.PseudoColor);
                    Assert.AreEqual(Color.FromArgb(1, 2, 3).ToArgb(), loaded.ApplicationData.BackgroundColor.ToArgb());
                }

                // HRX loads through the same reader, and refuses to save
                File.Copy(fileName, FileName("dome.hrx"));
                using (D3ViewerData loaded = Load(FileName("dome.hrx")))
                {
                    Assert.AreEqual(data.GetHeight(3, 2), loaded.GetHeight(3, 2));
                }
                // The name ends in .hrx, so the HRX persister is chosen. Its Save throws even
                // though the path it is given is the TDV file.
                Assert.Throws<NotSupportedException>(delegate { FilePersisterFactory.GetInstance(fileName + ".hrx").Save(fileName, data); });
            }
        }

        [Test]
        public void UnknownExtensionAndDamagedHeaderAreUnsupported()
        {
            // An unknown extension fails in GetInstance itself, before any file is read.
            Assert.Throws<UnsupportedFileException>(delegate { FilePersisterFactory.GetInstance(FileName("a.bmp")); });
            File.WriteAllBytes(FileName("bad.tdv"), Ascii("TDV002", 700));
            // A 700-byte file holding only "TDV002" followed by zeros is refused, and the
            // exception carries that version text.
            UnsupportedFileException e = Assert.Throws<UnsupportedFileException>(delegate { Load(FileName("bad.tdv")); });
            Assert.AreEqual("TDV002", e.Version);
            // Files of 100 zero bytes are refused for FRN, VV3 and TDR alike.
            File.WriteAllBytes(FileName("bad.frn"), new byte[100]);
            Assert.Throws<UnsupportedFileException>(delegate { Load(FileName("bad.frn")); });
            File.WriteAllBytes(FileName("a.vv3"), new byte[100]);
            Assert.Throws<UnsupportedFileException>(delegate { Load(FileName("a.vv3")); });
            File.WriteAllBytes(FileName("a.tdr"), new byte[100]);
            Assert.Throws<UnsupportedFileException>(delegate { Load(FileName("a.tdr")); });
        }

        [Test]
        public void FrnEightBitHeightsAreStretchedByExistMax()
        {
            string fileName = FileName("a.frn");
            using (BinaryWriter bw = new BinaryWriter(File.Create(fileName)))
            {
                // A 512-byte header of zero-padded ASCII fields. It holds the width "3" at 16 and
                // the height "2" at 22. The pixel size "0.5" is at 32, with its unit "um" at 54.
                // The height step "2.0" is at 72, with its unit "nm" at 94, and existMax "100" is
                // at 460.
                byte[] header = new byte[512];
                Ascii("1", 1).CopyTo(header, 5);
                Ascii("3", 5).CopyTo(header, 16);
                Ascii("2", 5).CopyTo(header, 22);
                Ascii("0.5", 21).CopyTo(header, 32);
                Ascii("um", 15).CopyTo(header, 54);
                Ascii("2.0", 21).CopyTo(header, 72);
                Ascii("nm", 21).CopyTo(header, 94);
                Ascii("0", 2).CopyTo(header, 416);
                Ascii("100", 5).CopyTo(header, 460);
                bw.Write(header);
                // Six 8-bit heights, row by row: 0, 50, 100 in row 0 and 10, 20, 30 in row 1.
                bw.Write(new byte[] { 0, 50, 100, 10, 20, 30 });
            }
            using (D3ViewerData data = Load(fileName))
            {
                Assert.AreEqual(new Size(3, 2), data.ModelData.ImageSize);
                // as D3Utility.ExtendDib stretches 8-bit values: v * (255 / existMax), cut to an integer
                Assert.AreEqual((int)(100 * (255 / 100.0)) * 256, data.GetHeight(2, 0));
                // Worked example: 50 * (255 / 100.0) is about 127.5, truncated to 127, and times
                // 256 that gives 32512.
                Assert.AreEqual((int)(50 * (255 / 100.0)) * 256, data.GetHeight(1, 0));
                Assert.AreEqual((int)(10 * (255 / 100.0)) * 256, data.GetHeight(0, 1));
                Assert.AreEqual(0.5, data.ModelData.RealSizePerPixX);
                Assert.AreEqual("um", data.ModelData.CalibrationUnit);
                // 100 file steps of 2 nm span the heights 0..255*256
                Assert.AreEqual(200.0, data.ModelData.GCalibration * 255 * 256, 1e-9);
            }
        }

        [Test]
        public void CsvPointsBecomeAGridWithTheirOffsets()
        {
            string fileName = FileName("a.csv");
            // Four points at X 10 and 12 and Y 5 and 7 make a 2 by 2 grid with a step of 2, and Z
            // runs from 1 to 5.
            File.WriteAllText(fileName, "X,Y,Z\n12,5,3\n10,5,1\n10,7,2\n12,7,5\n");
            using (D3ViewerData data = Load(fileName))
            {
                Assert.AreEqual(new Size(2, 2), data.ModelData.ImageSize);
                // the smallest Y is the bottom row, where the Y axis starts
                Assert.AreEqual(0, data.GetHeight(0, 1));
                // The point (12, 7, 5) is in row 0 with the highest Z, so it becomes 65535.
                Assert.AreEqual(65535, data.GetHeight(1, 0));
                // The point (12, 5, 3) is halfway up: 32767.5, which Math.Round takes to the even
                // 32768.
                Assert.AreEqual((int)Math.Round(65535 / 2.0), data.GetHeight(1, 1));
                Assert.AreEqual(2.0, data.ModelData.RealSizePerPixX);
                // The Z span of 4 is spread over 65535 steps.
                Assert.AreEqual(4.0 / 65535, data.ModelData.GCalibration, 1e-12);
                CsvFormatDependentData offsets = (CsvFormatDependentData)data.FormatDependentData;
                // The offsets are the smallest X and the smallest Y of the points.
                Assert.AreEqual(10.0, offsets.OffsetX);
                Assert.AreEqual(5.0, offsets.OffsetY);
            }
        }

        [Test]
        public void RawTakesItsSizeFromTheIniFileOrTheD2ImageSize()
        {
            string fileName = FileName("a.raw");
            // 4 * 3 pixels of two bytes each. The first pixel is stored low byte first, 0x34 then
            // 0x12, which reads back as 0x1234.
            byte[] bytes = new byte[4 * 3 * 2];
            bytes[0] = 0x34;
            bytes[1] = 0x12;
            File.WriteAllBytes(fileName, bytes);
            using (D3ViewerData data = Load(fileName))
            {
                // No INI file is given, so the size is the 4 by 3 D2ImageSize set in Load.
                Assert.AreEqual(new Size(4, 3), data.ModelData.ImageSize);
                Assert.AreEqual(0x1234, data.GetHeight(0, 0));
            }

            IFilePersister persister = FilePersisterFactory.GetInstance(fileName);
            // The same 24 bytes now read as 2 by 6. "Height = 6" checks that spaces around the
            // equals sign are accepted.
            File.WriteAllText(FileName("a.ini"), "[Raw]\nWidth=2\nHeight = 6\nGCalibration=0.25\nGCalibrationUnit=um\n");
            ((IRawFilePersister)persister).IniFilePath = FileName("a.ini");
            using (D3ViewerData data = persister.Load(fileName))
            {
                Assert.AreEqual(new Size(2, 6), data.ModelData.ImageSize);
                Assert.AreEqual(0.25, data.ModelData.GCalibration);
                Assert.AreEqual("um", data.ModelData.GCalibrationUnit);
            }
        }

        [Test]
        public void Vk3HeightsLightAndColourAreRead()
        {
            // The 80-byte header holds the 4-byte magic, two ints and 17 offsets, and the 304-byte
            // settings block follows it. The height block starts at 384: a 796-byte header plus 24
            // bytes of 32-bit heights. The light block starts at 1204: 796 bytes plus 12 bytes of
            // 16-bit values. The colour block starts at 2012.
            const int width = 3, height = 2;
            int setting = 80, heightBlock = setting + 304, lightBlock = heightBlock + 796 + width * height * 4;
            int colourBlock = lightBlock + 796 + width * height * 2;
            string fileName = FileName("a.vk3");
            using (BinaryWriter bw = new BinaryWriter(File.Create(fileName)))
            {
                bw.Write(Encoding.ASCII.GetBytes("VK3_"));
                bw.Write(0x01000000);
                // This zero int begins at byte 8; the damaged copy below sets byte 8 to 1 and must
                // be refused.
                bw.Write(0);
                // Only slots 0, 1, 3 and 6 point to blocks; the other slots stay zero.
                int[] offsets = new int[17];
                offsets[0] = setting;
                offsets[1] = colourBlock;
                offsets[3] = lightBlock;
                offsets[6] = heightBlock;
                foreach (int offset in offsets)
                {
                    bw.Write(offset);
                }
                byte[] conditions = new byte[304];
                // The settings block starts with its own size.
                BitConverter.GetBytes(304).CopyTo(conditions, 0);
                BitConverter.GetBytes(500000).CopyTo(conditions, 168);   // 0.5 um
                BitConverter.GetBytes(250000).CopyTo(conditions, 172);   // 0.25 um
                BitConverter.GetBytes(1000).CopyTo(conditions, 176);     // 1 nm a count
                bw.Write(conditions);
                WriteImageHeader(bw, width, height, 32);
                // Heights from 100 to 400: the lowest becomes 0 and the highest, at (2, 1),
                // becomes 65535. The 300 counts of 1 nm give GCalibration * 65535 = 300 nm.
                foreach (int value in new[] { 100, 150, 200, 300, 350, 400 })
                {
                    bw.Write(value);
                }
                WriteImageHeader(bw, width, height, 16);
                // 16-bit light values. The brightness image keeps their high byte, so 0xFF00 gives
                // 0xFF and 0x8000 gives 0x80.
                foreach (int value in new[] { 0xFF00, 0x8000, 0, 0, 0, 0 })
                {
                    bw.Write((ushort)value);
                }
                // The colour block has a 20-byte header and no padding, unlike the 796 bytes
                // written by WriteImageHeader.
                bw.Write(width);
                bw.Write(height);
                bw.Write(24);
                bw.Write(0);
                bw.Write(width * height * 3);
                for (int i = 0; i < width * height; i++)
                {
                    // Three bytes per pixel; the check below reads the third byte, 30, as blue.
                    bw.Write(new byte[] { 10, 20, 30 });
                }
            }
            using (D3ViewerData data = Load(fileName))
            {
                Assert.AreEqual(new Size(3, 2), data.ModelData.ImageSize);
                Assert.AreEqual(0, data.GetHeight(0, 0));
                Assert.AreEqual(65535, data.GetHeight(2, 1));
                Assert.AreEqual(300.0, data.ModelData.GCalibration * 65535, 1e-9);
                Assert.AreEqual("nm", data.ModelData.GCalibrationUnit);
                Assert.AreEqual(0.5, data.ModelData.RealSizePerPixX, 1e-12);
                Assert.AreEqual(0.25, data.ModelData.RealSizePerPixY, 1e-12);
                Assert.AreEqual(0xFF, data.ModelData.DibBrightness.GetPixel(0, 0, Dib.Plane.R));
                Assert.AreEqual(0x80, data.ModelData.DibBrightness.GetPixel(1, 0, Dib.Plane.R));
                Assert.AreEqual(30, data.ModelData.DibTexture.GetPixel(2, 1, Dib.Plane.B));
            }
            byte[] damaged = File.ReadAllBytes(fileName);
            // Byte 8 is the first byte of the zero int that follows the version.
            damaged[8] = 1;
            File.WriteAllBytes(FileName("b.vk3"), damaged);
            Assert.Throws<UnsupportedFileException>(delegate { Load(FileName("b.vk3")); });
        }

        /// <summary>
        /// Writes five ints: width, height, bits, zero and the data size in bytes (3 * 2 * 32 / 8 =
        /// 24 for the heights). Zeros then fill the header out to 796 bytes.
        /// </summary>
        private static void WriteImageHeader(BinaryWriter bw, int width, int height, int bits)
        {
            bw.Write(width);
            bw.Write(height);
            bw.Write(bits);
            bw.Write(0);
            bw.Write(width * height * bits / 8);
            bw.Write(new byte[796 - 20]);
        }

        [Test]
        public void OlsTiffPagesAndDescriptionAreRead()
        {
            const int width = 2, height = 2;
            // Settings read from the description. "XY Convert Value" becomes the pixel size and "Z
            // Convert Value" the height calibration. Magnification gives the magnification, and
            // with a "Zoom Size" of 2 DigitalZoom reads true. The text between [Description] and
            // [Description End] becomes the comment.
            string description = "[Acquisition Parameters]\r\nXY Convert Value=0.125\r\nZ Convert Value=0.01\r\n" +
                "Magnification=50\r\nZoom Size=2\r\nReal Lower Pos=10\r\n[Description]\r\nsample\r\n[Description End]\r\n";
            string fileName = FileName("a.ols");
            using (BinaryWriter bw = new BinaryWriter(File.Create(fileName)))
            {
                byte[] text = Encoding.ASCII.GetBytes(description + "\0");
                // Little-endian TIFF header: "II", the number 42, and the offset of the first
                // page's directory, 8.
                bw.Write(Encoding.ASCII.GetBytes("II"));
                bw.Write((ushort)42);
                bw.Write(8);
                // two pages: heights 1..4, then brightness 0xFF00 everywhere
                int page1 = 8, pageSize = 2 + 10 * 12 + 4;
                int page2 = page1 + pageSize;
                int data1 = page2 + pageSize, data2 = data1 + 8, textOffset = data2 + 8;
                // The first page links to the second, and the second's next offset of 0 ends the
                // chain. Both pages point to the same description text.
                WriteIfd(bw, width, height, data1, textOffset, text.Length, page2);
                WriteIfd(bw, width, height, data2, textOffset, text.Length, 0);
                foreach (int value in new[] { 1, 2, 3, 4, 0xFF00, 0xFF00, 0xFF00, 0xFF00 })
                {
                    bw.Write((ushort)value);
                }
                bw.Write(text);
            }
            using (D3ViewerData data = Load(fileName))
            {
                Assert.AreEqual(new Size(2, 2), data.ModelData.ImageSize);
                Assert.AreEqual(1, data.GetHeight(0, 0));
                Assert.AreEqual(4, data.GetHeight(1, 1));
                Assert.AreEqual(0xFF, data.ModelData.DibBrightness.GetPixel(1, 0, Dib.Plane.R));
                Assert.AreEqual(0.125, data.ModelData.RealSizePerPixX);
                Assert.AreEqual(0.01, data.ModelData.GCalibration);
                Assert.AreEqual("um", data.ModelData.CalibrationUnit);
                Assert.AreEqual("sample", data.ModelData.Comment);
                OlsFormatDependentData ols = (OlsFormatDependentData)data.FormatDependentData;
                Assert.AreEqual(50, ols.Magnification);
                Assert.IsTrue(ols.DigitalZoom);
                Assert.IsFalse(data.IsNotHeightExists());
            }

            // where the locale writes decimals with a comma, the file's points read the same
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (D3ViewerData data = Load(fileName))
                {
                    Assert.AreEqual(0.125, data.ModelData.RealSizePerPixX);
                }
            }
            finally
            {
                // Restored in finally so that later tests run with the thread's own culture even
                // if an assertion fails.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Writes one TIFF directory of ten entries, each giving tag, type, count and value. Tags
        /// 256 and 257 give width and height, and 258 gives 16 bits. 259 is no compression, 262
        /// BlackIsZero, and 270 the ASCII description stored at textOffset. 273 gives the strip's
        /// offset, 277 one sample, 278 all rows in one strip, and 279 its byte count.
        /// </summary>
        private static void WriteIfd(BinaryWriter bw, int width, int height, int dataOffset, int textOffset, int textLength, int next)
        {
            int[,] entries = {
                { 256, 4, 1, width }, { 257, 4, 1, height }, { 258, 3, 1, 16 }, { 259, 3, 1, 1 }, { 262, 3, 1, 1 },
                { 270, 2, textLength, textOffset }, { 273, 4, 1, dataOffset }, { 277, 3, 1, 1 }, { 278, 4, 1, height },
                { 279, 4, 1, width * height * 2 } };
            bw.Write((ushort)entries.GetLength(0));
            for (int i = 0; i < entries.GetLength(0); i++)
            {
                bw.Write((ushort)entries[i, 0]);
                bw.Write((ushort)entries[i, 1]);
                bw.Write(entries[i, 2]);
                // Type 3 is SHORT, so the 16-bit value fills the first half of the 4-byte value
                // field and two zero bytes pad it. LONG values and the description offset take all
                // four bytes.
                if (entries[i, 1] == 3)
                {
                    bw.Write((ushort)entries[i, 3]);
                    bw.Write((ushort)0);
                }
                else
                {
                    bw.Write(entries[i, 3]);
                }
            }
            // An offset of 0 marks the last directory.
            bw.Write(next);
        }
    }
}

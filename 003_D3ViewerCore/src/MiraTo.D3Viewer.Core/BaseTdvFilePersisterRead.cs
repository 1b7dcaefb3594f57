/*
 * Reads a TDV003 file back into a D3ViewerData and converts between strings and fixed-length byte
 * fields. LoadFile opens the file and hands the reader to LoadData. LoadData checks the type tag,
 * reads the header fields in file order (skipping the unused ones), then reads the three colour
 * planes with ReadPlanes and the 16-bit heights with ReadHeight. Only after that does it copy the
 * header values into the model and application data. Every read is positional, so the number and
 * order of reads must match the layout exactly.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>TDV003 の読み込み (SaveData の逆) と文字列領域の変換。</summary>
	abstract partial class BaseTdvFilePersister
	{
		/// <summary>TDV ファイルの種類。</summary>
		protected const string TdvFileType = "TDV003";

		/// <summary>文字列を固定長のバイト列にする (余りは 0 で埋める)。</summary>
		protected static byte[] StringToByte(string str, int length)
		{
			// A null string yields an all-zero buffer. A longer string is cut to length, and a
			// shorter one leaves zero padding that ByteToString later treats as the terminator.
			byte[] buffer = new byte[length];
			if (str != null)
			{
				byte[] bytes = Encoding.Default.GetBytes(str);
				Array.Copy(bytes, buffer, Math.Min(bytes.Length, length));
			}
			return buffer;
		}

		/// <summary>固定長のバイト列を文字列にする (最初の 0 まで)。</summary>
		protected static string ByteToString(byte[] bytes)
		{
			// The text ends at the first zero byte, or runs the whole array if there is none. For
			// example, 'u','m',0,0 gives "um".
			int length = Array.IndexOf(bytes, (byte)0);
			return Encoding.Default.GetString(bytes, 0, length < 0 ? bytes.Length : length);
		}

		/// <summary>ファイルから TDV003 のデータを読み込む。</summary>
		protected D3ViewerData LoadFile(string strFileName)
		{
			// The using disposes the reader and the file even when LoadData throws.
			using (BinaryReader br = new BinaryReader(File.OpenRead(strFileName)))
			{
				return LoadData(br, strFileName);
			}
		}

		/// <summary>ストリームから TDV003 のデータを読み込む。</summary>
		protected D3ViewerData LoadData(BinaryReader br, string strFileName)
		{
			string fileType = ByteToString(br.ReadBytes(6));
			if (fileType != TdvFileType)
			{
				throw new UnsupportedFileException(null, strFileName, fileType);
			}
			// Fields read and discarded still have to be read so that the following fields land at
			// the right offsets.
			br.ReadInt16();
			double sliceZPos = br.ReadDouble();
			double d3DispScaleZ = br.ReadDouble();
			bool d3DispZLock = br.ReadInt32() != 0;
			bool d3DispScaleLine = br.ReadInt32() != 0;
			bool d3RatioZLock = br.ReadInt32() != 0;
			double d3RatioZ = br.ReadDouble();
			bool d3RatioZOptionLock = br.ReadInt32() != 0;
			double d3RatioZOption = br.ReadDouble();
			bool angleLock = br.ReadInt32() != 0;
			double angleX = br.ReadDouble();
			double angleY = br.ReadDouble();
			double angleZ = br.ReadDouble();
			double zoom = br.ReadDouble();
			br.ReadDouble();
			br.ReadDouble();
			bool smoothing = br.ReadInt32() != 0;
			SmoothingMethods smoothingMethod = (SmoothingMethods)br.ReadInt32();
			int[] smoothingPoints = { SmoothingPoints.S3X3, SmoothingPoints.S5X5, SmoothingPoints.S7X7, SmoothingPoints.S9X9 };
			// The stored index is clamped to 0..3 before the lookup, so 7 maps to S9X9 and -1 maps
			// to S3X3.
			int smoothingPoint = smoothingPoints[Math.Max(0, Math.Min(3, br.ReadInt32()))];
			string comment = ByteToString(br.ReadBytes(258));
			DisplayMethods d3DispMode = (DisplayMethods)br.ReadInt32();
			br.ReadByte();
			byte red = br.ReadByte();
			byte green = br.ReadByte();
			byte blue = br.ReadByte();
			PseudoColors pseudoColor = (PseudoColors)br.ReadInt32();
			int divideCountX = br.ReadInt32();
			double realSizePerPixX = br.ReadDouble();
			double realSizePerPixY = br.ReadDouble();
			br.ReadDouble();
			bool graphRatioZOptionLock = br.ReadInt32() != 0;
			br.ReadDouble();
			bool[] analysisPosLockFlag = new bool[3];
			for (int i = 0; i < 3; i++)
			{
				analysisPosLockFlag[i] = br.ReadInt32() != 0;
			}
			int[] analysisPosLock = new int[3];
			for (int i = 0; i < 3; i++)
			{
				analysisPosLock[i] = br.ReadInt32();
			}
			for (int i = 0; i < 4; i++)
			{
				br.ReadDouble();
			}
			int profileRangeMode = br.ReadInt32();
			int analysisMultiLine = br.ReadInt32();
			int width = br.ReadInt32();
			int height = br.ReadInt32();
			int textureType = br.ReadInt32();
			br.ReadInt32();
			double calibration = br.ReadDouble();
			string calibrationUnit = ByteToString(br.ReadBytes(21));
			double gCalibration = br.ReadDouble();
			string gCalibrationUnit = ByteToString(br.ReadBytes(21));
			br.ReadInt32();
			double offset = br.ReadDouble();
			// The size is checked only after the whole header has been read, and before any image
			// buffer is allocated.
			if (width <= 0 || height <= 0)
			{
				throw new UnsupportedFileException(null, strFileName, fileType);
			}

			// The planes are read even when textureType is negative, so the stream is positioned
			// at the height data when ReadHeight runs.
			Dib dibTexture = ReadPlanes(br, width, height);
			if (textureType < 0)
			{
				dibTexture.Dispose();
				dibTexture = null;
			}
			// The brightness image is null, and the 2D image size comes from m_d2ImageSize rather
			// than from the file.
			D3ViewerData data = new D3ViewerData(new Size(width, height), dibTexture, null, m_d2ImageSize, true);
			ReadHeight(br, data.ModelData.HeightData.DibHeight);

			D3ViewerModelData model = data.ModelData;
			model.Comment = comment;
			model.RealSizePerPixX = realSizePerPixX;
			model.RealSizePerPixY = realSizePerPixY;
			model.Calibration = calibration;
			model.CalibrationUnit = calibrationUnit;
			model.GCalibration = gCalibration;
			model.GCalibrationUnit = gCalibrationUnit;
			model.Offset = offset;

			D3ViewerApplicationData application = data.ApplicationData;
			application.SliceZPos = sliceZPos;
			application.D3DispScaleZ = d3DispScaleZ;
			application.D3DispZLock = d3DispZLock;
			application.D3DispScaleLine = d3DispScaleLine;
			application.D3RatioZLock = d3RatioZLock;
			application.D3RatioZ = d3RatioZ;
			application.D3RatioZOptionLock = d3RatioZOptionLock;
			application.D3RatioZOption = d3RatioZOption;
			application.AngleLock = angleLock;
			application.AngleX = angleX;
			application.AngleY = angleY;
			application.AngleZ = angleZ;
			application.Zoom = zoom;
			application.Smoothing = smoothing;
			application.SmoothingMethod = smoothingMethod;
			application.SmoothingPoint = smoothingPoint;
			// A display mode that IsValidD3DispMode rejects is ignored, so the default mode stays.
			if (application.IsValidD3DispMode(d3DispMode))
			{
				application.D3DispMode = d3DispMode;
			}
			// The byte skipped before red is dropped, and FromArgb with three values gives an
			// opaque colour.
			application.BackgroundColor = Color.FromArgb(red, green, blue);
			application.PseudoColor = pseudoColor;
			application.DivideCountX = divideCountX;
			application.GraphRatioZOptionLock = graphRatioZOptionLock;
			application.AnalysisPosLockFlag = analysisPosLockFlag;
			application.AnalysisPosLock = analysisPosLock;
			application.ProfileRangeMode = profileRangeMode;
			application.AnalysisMultiLine = analysisMultiLine;
			data.FileName = strFileName;
			data.EndUpdate();
			return data;
		}

		/// <summary>WriteBytes が書いた面順 (R面, G面, B面、上の行から) の RGB を読む。</summary>
		private static Dib ReadPlanes(BinaryReader br, int width, int height)
		{
			int planeSize = width * height;
			byte[] planes = br.ReadBytes(planeSize * 3);
			if (planes.Length != planeSize * 3)
			{
				throw new EndOfStreamException();
			}
			Dib dib = new Dib(width, height, ImageTypes.RGB24);
			unsafe
			{
				byte* p = (byte*)dib.DibBits.ToPointer();
				for (int y = 0; y < height; y++)
				{
					// The file stores rows top first, but the Dib rows run bottom up, so file row
					// y goes to buffer row height-1-y.
					byte* line = p + (height - 1 - y) * width * 3;
					for (int x = 0; x < width; x++)
					{
						for (int n = 0; n < 3; n++)
						{
							// Plane n holds channel n for the whole image, so the byte for (x, y)
							// sits at n*planeSize + y*width + x.
							line[x * 3 + n] = planes[n * planeSize + y * width + x];
						}
					}
				}
			}
			return dib;
		}

		/// <summary>上の行から並んだ 16 ビットの高さを読む。</summary>
		private static void ReadHeight(BinaryReader br, Dib dib)
		{
			// Each row is copied with a stride of Width*2 bytes. A short read throws
			// EndOfStreamException instead of leaving part of the buffer unfilled.
			int lineSize = dib.Width * 2;
			for (int y = 0; y < dib.Height; y++)
			{
				byte[] line = br.ReadBytes(lineSize);
				if (line.Length != lineSize)
				{
					throw new EndOfStreamException();
				}
				// The rows are flipped as in ReadPlanes: with a height of 4, file row 0 is written
				// at buffer row 3.
				System.Runtime.InteropServices.Marshal.Copy(line, 0, new IntPtr(dib.DibBits.ToInt64() + (long)(dib.Height - 1 - y) * lineSize), lineSize);
			}
		}
	}
}

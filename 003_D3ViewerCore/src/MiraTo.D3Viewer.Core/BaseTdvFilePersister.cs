/*
 * Writes a viewer data set to a binary stream in a fixed field order. It starts with a six-byte
 * type tag, then display and analysis settings from ApplicationData and model metadata such as
 * image size, calibration and offset, and ends with the texture and height pixel blocks.
 * Subclasses supply Load and Save; SaveData writes to a BinaryWriter the caller opens and
 * positions, and WriteBytes converts each image into the layout the file stores. Any exception
 * during writing is printed to the console and rethrown, so a failed write still reaches the
 * caller.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using MiraTo.D2Model.Roi;
using MiraTo.D3Viewer.Core.Utility;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>ファイルを入出力するための最も原始的クラス。</summary>
	abstract partial class BaseTdvFilePersister : IFilePersisterExtend
	{
		/// <summary>2D撮影画面サイズ。</summary>
		private Size m_d2ImageSize = new Size(0, 0);

		/// <summary>ファイルからデータをロードする</summary>
		/// <param name="strFileName">ファイル名</param>
		public abstract D3ViewerData Load(string strFileName);
		/// <summary>ファイルにデータを保存する。</summary>
		public abstract void Save(string strFileName, D3ViewerData data);
		/// <summary>2D撮影画面サイズを取得・設定する。</summary>
		public virtual Size D2ImageSize
		{
			get { return m_d2ImageSize; }
			set { m_d2ImageSize = value; }
		}

		/// <summary>ファイルにデータを保存する。</summary>
		protected void SaveData(BinaryWriter bw, string strFileName, D3ViewerData data)
		{
			try
			{
				// The tag and the reserved Int16 fill the first 8 bytes, as the running offsets in
				// the trailing comments show. Every later field is positional, so adding, removing
				// or resizing any write shifts the offset of everything after it for a reader.
				bw.Write(StringToByte("TDV003", 6));	//ファイル種類	 6*1	6
				bw.Write((Int16)0);						//Reserve		 2*1	8
				bw.Write(data.ApplicationData.SliceZPos);
				bw.Write(data.ApplicationData.D3DispScaleZ);
				// Each flag is stored as a 4-byte integer, 1 for true and 0 for false.
				bw.Write(Convert.ToInt32(data.ApplicationData.D3DispZLock));
				bw.Write(Convert.ToInt32(data.ApplicationData.D3DispScaleLine));
				bw.Write(Convert.ToInt32(data.ApplicationData.D3RatioZLock));
				bw.Write(data.ApplicationData.D3RatioZ);
				bw.Write(Convert.ToInt32(data.ApplicationData.D3RatioZOptionLock));
				bw.Write(data.ApplicationData.D3RatioZOption);
				bw.Write(Convert.ToInt32(data.ApplicationData.AngleLock));
				bw.Write(data.ApplicationData.AngleX);
				bw.Write(data.ApplicationData.AngleY);
				bw.Write(data.ApplicationData.AngleZ);
				bw.Write(data.ApplicationData.Zoom);
				// These zero doubles fill 8-byte positions so the following fields keep their
				// offsets.
				bw.Write((double)0);
				bw.Write((double)0);
				bw.Write(Convert.ToInt32(data.ApplicationData.Smoothing));
				bw.Write((Int32)data.ApplicationData.SmoothingMethod);

				// The enum is mapped to explicit codes 0 to 3, so the stored value does not depend
				// on the enum's numeric values. Any other value is written as 0, the same as 3x3.
				switch (data.ApplicationData.SmoothingPoint)
				{
					case SmoothingPoints.S3X3:
						bw.Write(0);
						break;

					case SmoothingPoints.S5X5:
						bw.Write(1);
						break;

					case SmoothingPoints.S7X7:
						bw.Write(2);
						break;

					case SmoothingPoints.S9X9:
						bw.Write(3);
						break;

					default:
						bw.Write(0);
						break;
				}
				// The comment occupies a fixed 258-byte area, ending at offset 1133 per the
				// trailing note.
				bw.Write(StringToByte(data.ModelData.Comment, 258));//自由入力Comment用の領域  258*1 1133
				bw.Write((Int32)data.ApplicationData.D3DispMode);
				bw.Write((byte)0);

				// Color components are bytes, so each of these writes exactly one byte.
				bw.Write(data.ApplicationData.BackgroundColor.R);
				bw.Write(data.ApplicationData.BackgroundColor.G);
				bw.Write(data.ApplicationData.BackgroundColor.B);

				bw.Write((Int32)data.ApplicationData.PseudoColor);

				bw.Write(data.ApplicationData.DivideCountX);

				bw.Write(data.ModelData.RealSizePerPixX);
				bw.Write(data.ModelData.RealSizePerPixY);
				bw.Write((double)0);

				bw.Write(Convert.ToInt32(data.ApplicationData.GraphRatioZOptionLock));
				bw.Write((double)0);

				bw.Write(Convert.ToInt32(data.ApplicationData.AnalysisPosLockFlag[0]));
				bw.Write(Convert.ToInt32(data.ApplicationData.AnalysisPosLockFlag[1]));
				bw.Write(Convert.ToInt32(data.ApplicationData.AnalysisPosLockFlag[2]));
				bw.Write(data.ApplicationData.AnalysisPosLock[0]);
				bw.Write(data.ApplicationData.AnalysisPosLock[1]);
				bw.Write(data.ApplicationData.AnalysisPosLock[2]);

				bw.Write((double)0);
				bw.Write((double)0);
				bw.Write((double)0);
				bw.Write((double)0);

				bw.Write(data.ApplicationData.ProfileRangeMode);
				bw.Write(data.ApplicationData.AnalysisMultiLine);

				bw.Write(data.ModelData.ImageWidth);
				bw.Write(data.ModelData.ImageHeight);
				if (data.ModelData.DibTexture != null)
				{
					bw.Write(Convert.ToInt32(data.ModelData.DibTexture.ImageType));
				}
				else
				{
					// When there is no texture, -1 takes the place of the image type.
					bw.Write(-1);
				}
				bw.Write(Convert.ToInt32(6));

				bw.Write(data.ModelData.Calibration);
				bw.Write(StringToByte(data.ModelData.CalibrationUnit, 21));//領域  21*1 1368
				bw.Write(data.ModelData.GCalibration);
				bw.Write(StringToByte(data.ModelData.GCalibrationUnit, 21));//領域  21*1 1410
				bw.Write(65535);
				bw.Write(data.ModelData.Offset);

				if (data.ModelData.DibTexture != null)
				{
					// WriteBytes works out the texture's byte layout from its BitCount.
					WriteBytes(bw, data.ModelData.DibTexture);
				}
				else
				{
					// Without a texture, the writer skips the bytes a 24-bit texture would occupy,
					// so the height block still starts at the same position. For example, a
					// 640x480 image skips 921600 bytes. This needs a seekable stream.
					bw.Seek(data.ModelData.ImageWidth * data.ModelData.ImageHeight * 3, SeekOrigin.Current);
				}
				WriteBytes(bw, data.ModelData.HeightData.DibHeight);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}

		/// <summary>指定したストリームに指定したデータを指定した条件で書き込む。</summary>
		/// <param name="bw">ストリーム。</param>
		/// <param name="dib">データ。</param>
		protected void WriteBytes(BinaryWriter bw, Dib dib)
		{
			// Despite the names, iStride holds the pixel width and iBits holds the row count.
			int iStride = dib.Width;
			int iBits = dib.Height;
			byte[] pBuf;

			if (dib.BitCount == 24)
			{
				// The 24-bit branch splits interleaved pixels into three separate byte planes. It
				// reads source rows from last to first, so the last row in memory becomes the
				// first in the file.
				byte[] pTmp = new byte[dib.DibSize];
				byte[] pSrc = new byte[dib.DibSize];
				Marshal.Copy(dib.DibBits, pSrc, 0, dib.DibSize);

				int iBytePerPix = dib.BitCount/8;
				int iBytePerLineSrc = iBytePerPix * iStride;
				// Byte n of each pixel lands in plane n at iDest plus n times iPlaneSize. For
				// width 4 and height 2, the plane size is 8; pixel x=1 of the last source row
				// (iSrc 15) goes to pTmp[1], pTmp[9] and pTmp[17].
				int iPlaneSize = iBits * iStride;
				int iPtrSrc = (iBits - 1) * iBytePerLineSrc;
				int iPtrDest = 0;
				for (uint y = (uint)iBits; y > 0; y--, iPtrSrc -= iBytePerLineSrc, iPtrDest += iStride)
				{
					for (int x = 0, iSrc = iPtrSrc; x < iStride; x++, iSrc += iBytePerPix)
					{
						for (int n = 0, iDest = iPtrDest + x; n < iBytePerPix; n++, iDest += iPlaneSize)
						{
							pTmp[iDest] = pSrc[iSrc + n];
						}
					}
				}
				bw.Write(pTmp);
			}
			else if (dib.BitCount == 16)
			{
				// The 16-bit branch keeps pixel bytes as they are, 2 per pixel, and writes one row
				// at a time from the last row to the first. Any other BitCount writes nothing.
				int iByteLine = dib.BitCount/8 * iStride;
				pBuf = new byte[iByteLine];
				int iPtr = (iBits - 1) * iByteLine;
				for (uint y = (uint)iBits; y > 0; y--, iPtr -= iByteLine)
				{
					// The row start is addressed by adding the byte offset to the buffer address
					// as a 64-bit value.
					Marshal.Copy(new IntPtr(dib.DibBits.ToInt64() + iPtr), pBuf, 0, iByteLine);
					bw.Write(pBuf);
				}
			}
		}
	}
}

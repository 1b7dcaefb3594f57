/*
 * Static helpers for the viewer. They convert between angles and Cartesian positions, compute a
 * plane normal from three points, resize Gray16 and RGB24 images by nearest neighbour, alpha-blend
 * 24-bit images, and stretch 8- and 16-bit grey or indexed pixel values in place. The pixel
 * routines work through raw pointers into Dib memory and index rows as width times pixel size.
 * They throw NotSupportedException for image types they do not handle.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using MiraTo.D2Model.Roi;
using MiraTo.D3Viewer.Core;

namespace MiraTo.D3Viewer.Core.Utility
{
	public class D3Utility
	{

		#region 独自の補助メソッド(Public)
		/// <summary>
		///	与えられた仰角、方向角、距離を直交座標に変換する
		/// </summary>
		public static Point3D AngleToPosition(double elevation, double horizontal, double distance)
		{
			double e_cos = Math.Cos(horizontal);
			double e_sin = Math.Sin(horizontal);

			if (Math.Cos(elevation) != 0)	//0除算の検査
			{
				e_cos = Math.Cos(elevation) * e_cos;
				e_sin = Math.Cos(elevation) * e_sin;
			}

			// The result is (cos e·cos h, −cos e·sin h, −sin e) times distance. For example,
			// elevation 0, horizontal π/2 and distance 2 give about (0, −2, 0).
			Point3D returnValue = new Point3D(e_cos * distance, -e_sin * distance, -Math.Sin(elevation) * distance);
			return returnValue;
		}
		/// <summary>
		///	与えられた球面座標の直交座標を仰角、方向角に変換する
		/// </summary>
		public static Point3D PositionToAngle(Point3D point)
		{
			double atan = 0;
			
			// Returns (elevation, horizontal, distance), inverting AngleToPosition including its Y
			// and Z negations. For example, (0, −2, 0) gives (0, π/2, 2).
			double distance = Math.Sqrt(Math.Pow(point.Z, 2) + Math.Pow(point.X, 2) + Math.Pow(point.Y, 2));
			double div1 = point.X;
			double div2 = -point.Y;
			double div3 = -point.Z;
			// The quadrant cases put the horizontal angle in the range 0 to 2π. The x = 0 case
			// picks π/2 or 3π/2 by the sign of −Y, and the origin gives π/2.
			if (div1 > 0)
			{
				if(div2 >= 0)
					atan = Math.Atan(div2 / div1);
				else
					atan = Math.Atan(div2 / div1) + (Math.PI*2);
			}
			else if (div1 < 0)
			{
				atan = Math.Atan(div2 / div1) + (Math.PI);				
			}
			else
			{
				if( div2 >= 0)
					atan = Math.PI / 2;
				else
					atan = 3.0 / 2 * Math.PI;
			}

			double atan2 = 0;

			double div3_4 = Math.Sqrt(Math.Pow(point.X,2) + Math.Pow(point.Y,2));
			// The elevation lies between −π/2 and π/2; on the Z axis it is set directly to ±π/2 to
			// avoid dividing by zero.
			if(div3_4 !=0)
				atan2 = Math.Atan(div3 / div3_4);
			else
			{				
				if(div3 >=0)
					atan2 = Math.PI /2;
				else
					atan2 = -Math.PI/2;
			}

			Point3D returnValue = new Point3D(atan2, atan, distance);

			return returnValue;
		}


		//点を三つ与えられた時にできる平面の法線ベクトルを返す
		public static Point3D GetNormal(Point3D point1,Point3D point2,Point3D point3)
		{
			double a,b, c;

			// Computes the cross product (p3−p2)×(p1−p3) without normalizing it, so collinear
			// points give zero. For example, (0,0,0), (1,0,0), (0,1,0) give (0,0,1).
			a = ((point1.Z-point3.Z)*(point3.Y-point2.Y))-((point1.Y-point3.Y)*(point3.Z-point2.Z));
			b = ((point1.X-point3.X)*(point3.Z-point2.Z))-((point1.Z-point3.Z)*(point3.X-point2.X));
			c = ((point1.Y-point3.Y)*(point3.X-point2.X))-((point1.X-point3.X)*(point3.Y-point2.Y));

			Point3D returnValue = new Point3D(a, b, c);
			return returnValue;
		}
		#endregion
		/// <summary>指定された Dib を指定されたサイズにリサイズする。</summary>
		public static Dib Resize(Dib src, Size size)
		{
			// Returns a new Dib and leaves the source untouched. Only Gray16 and RGB24 are
			// handled.
			ImageTypes type = src.ImageType;
			switch (type)
			{
			case ImageTypes.Gray16:
				return ResizeGray16(src, size);
			case ImageTypes.RGB24:
				return ResizeRGB24(src, size);
			default:
				throw new NotSupportedException();
			}
		}

		/// <summary>src1とsrc2の重ねあわせが行われ、その結果はdestに書かれる</summary>
		public unsafe static void Blend(Dib src1, Dib src2, Dib dest, double alpha)
		{
			if (src1 != null && src2 != null && dest != null)
			{
				if (src1.Size == dest.Size && src2.Size == dest.Size)
				{
					int iWidth = dest.Width;
					int iHeight = dest.Height;
					// The weights use 1/256 steps. For example, alpha 0.25 gives weights 192 and
					// 64, so values 200 and 100 blend to 175.
					int iAlpha2 = (int)(alpha * 256);
					int iAlpha1 = 256 - iAlpha2;

					byte* pSrc1, pSrc2, pDest;
					pSrc1 = (byte*)src1.DibBits.ToPointer();
					pSrc2 = (byte*)src2.DibBits.ToPointer();
					pDest = (byte*)dest.DibBits.ToPointer();

					for (int i = 0; i < iHeight; i++)
					{
						for (int j = 0; j < iWidth; j++)
						{
							// Each pixel is 3 bytes, and the three channels are blended
							// separately.
							pDest[j * 3 + i * iWidth * 3 + 0] = (byte)((pSrc1[j * 3 + i * iWidth * 3 + 0] * iAlpha1 + pSrc2[j * 3 + i * iWidth * 3 + 0] * iAlpha2) / 256);
							pDest[j * 3 + i * iWidth * 3 + 1] = (byte)((pSrc1[j * 3 + i * iWidth * 3 + 1] * iAlpha1 + pSrc2[j * 3 + i * iWidth * 3 + 1] * iAlpha2) / 256);
							pDest[j * 3 + i * iWidth * 3 + 2] = (byte)((pSrc1[j * 3 + i * iWidth * 3 + 2] * iAlpha1 + pSrc2[j * 3 + i * iWidth * 3 + 2] * iAlpha2) / 256);
						}
					}
				}
				else
				{
					// Sizes that do not match throw ArgumentException, and a null image throws
					// NullReferenceException.
					throw new ArgumentException();
				}
			}
			else
			{
				throw new NullReferenceException();
			}
		}

		/// <summary>最大値を正規化した後レングスを最大値まで伸ばす
		/// 飽和の対策
		/// 必要あれば最大値を返す</summary>
		public unsafe static void OptimizeDib(Dib srcDib, int* pMax)
		{

			int width = srcDib.Size.Width;
			int height = srcDib.Size.Height;

			if (srcDib.ImageType == ImageTypes.Gray16 || srcDib.ImageType == ImageTypes.Index16)
			{
				ushort* pSrc = (ushort*)srcDib.DibBits.ToPointer();

				int max = 0;
				int n = height * width;

				for (int i = 0; i < n; i++)
				{
					max = Math.Max(max, *(pSrc + i));
				}

				// An all-zero image gets the full-scale value as max, so the coefficient is 1, the
				// pixels are unchanged and the full-scale value is reported.
				if (max == 0)
				{
					max = 0xFFFF;
				}

				// Stretches so that max reaches full scale. In 8-bit, max 100 gives a coefficient
				// of 2.55, and a value of 40 becomes 102.
				double coeff = 0xFFFF / (double)max;

				for (int idx = 0; idx < n; idx++)
				{
					*(pSrc + idx) = (ushort)((uint)(*(pSrc + idx) * coeff) & 65535u);
				}

				// pMax may be null when the caller does not need the maximum.
				if (pMax != null)
				{
					*pMax = max;
				}
			}
			else
			{
				if (srcDib.ImageType != ImageTypes.Gray8 && srcDib.ImageType != ImageTypes.Index8)
				{
					throw new NotSupportedException();
				}

				byte* pSrc2 = (byte*)srcDib.DibBits.ToPointer();

				int max = 0;
				int n = height * width;

				for (int i = 0; i < n; i++)
				{
					max = Math.Max(max, *(pSrc2 + i));
				}

				if (max == 0)
				{
					max = 255;
				}

				double coeff = 255 / (double)max;

				for (int idx = 0; idx < n; idx++)
				{
					*(pSrc2 + idx) = (byte)((uint)(*(pSrc2 + idx) * coeff) & 255u);
				}

				if (pMax != null)
				{
					*pMax = max;
				}
			}

		}
		/// <summary>最小値、最大値を正規化する
		/// カスタムコグ用
		/// 必要あれば最大値と最小値を返す</summary>
		public unsafe static void OptimizeDib(Dib srcDib, int* pMin, int* pMax)
		{

			int width = srcDib.Size.Width;
			int height = srcDib.Size.Height;

			if (srcDib.ImageType == ImageTypes.Gray16 || srcDib.ImageType == ImageTypes.Index16)
			{
				ushort* pSrc = (ushort*)srcDib.DibBits.ToPointer();

				int min = 65535;
				int max = 0;
				int n = height * width;

				for (int i = 0; i < n; i++)
				{
					min = Math.Min(min, *(pSrc + i));
					max = Math.Max(max, *(pSrc + i));
				}

				// Maps min to 0 and max to full scale. A uniform image gets coefficient 0, so
				// every pixel becomes 0.
				double coeff = (max == min) ? 0 : 65535 / (double)(max - min);

				for (int idx = 0; idx < n; idx++)
				{
					*(pSrc + idx) = (ushort)((uint)((*(pSrc + idx) - min) * coeff) & 65535u);
				}

				if (pMin != null)
				{
					*pMin = min;
				}
				if (pMax != null)
				{
					*pMax = max;
				}
			}
			else
			{
				if (srcDib.ImageType != ImageTypes.Gray8 && srcDib.ImageType != ImageTypes.Index8)
				{
					throw new NotSupportedException();
				}

				byte* pSrc2 = (byte*)srcDib.DibBits.ToPointer();

				int min = 255;
				int max = 0;
				int n = height * width;

				for (int i = 0; i < n; i++)
				{
					min = Math.Min(min, *(pSrc2 + i));
					max = Math.Max(max, *(pSrc2 + i));
				}

				double coeff = (max == min) ? 0 : 255 / (double)(max - min);

				// In 8-bit, min 50 and max 150 give a coefficient of 2.55, and a value of 100
				// becomes 127 after truncation.
				for (int idx = 0; idx < n; idx++)
				{
					*(pSrc2 + idx) = (byte)((uint)((*(pSrc2 + idx) - min) * coeff) & 255u);
				}

				if (pMin != null)
				{
					*pMin = min;
				}
				if (pMax != null)
				{
					*pMax = max;
				}
			}
		}

		/// <summary>5値化したvofファイルでは最大値が最大に届いていないため、
		///    dibを伸ばして値を正常化する</summary>
		public unsafe static void ExtendDib(Dib srcDib, int existMax)
		{

			int width = srcDib.Size.Width;
			int height = srcDib.Size.Height;

			if (srcDib.ImageType == ImageTypes.Gray16 || srcDib.ImageType == ImageTypes.Index16)
			{
				ushort* pSrc = (ushort*)srcDib.DibBits.ToPointer();

				// Stretches so that existMax reaches full scale. In 8-bit, existMax 4 gives a
				// coefficient of 63.75: 4 becomes 255 and 2 becomes 127.
				double coeff = 65535 / (double)existMax;

				int n = height * width;

				for (int i = 0; i < n; i++)
				{
					*(pSrc + i) = (ushort)((uint)(*(pSrc + i) * coeff) & 65535u);
				}
			}
			else
			{
				if (srcDib.ImageType != ImageTypes.Gray8 && srcDib.ImageType != ImageTypes.Index8)
				{
					throw new NotSupportedException();
				}

				byte* pSrc2 = (byte*)srcDib.DibBits.ToPointer();

				double coeff = 255 / (double)existMax;

				int n = height * width;

				for (int i = 0; i < n; i++)
				{
					*(pSrc2 + i) = (byte)((uint)(*(pSrc2 + i) * coeff) & 255u);
				}
			}
		}
		/// <summary>型ごとの最大値を返す</summary>
		public static int GetMaxValue(ImageTypes type)
		{
			switch (type)
			{
			case ImageTypes.Gray16:
			case ImageTypes.Index16:
				return 0xFFFF;
			case ImageTypes.Gray8:
			case ImageTypes.Index8:
				return 0xFF;
			default:
				throw new NotSupportedException();
			}
		}

		/// <summary>Dibサイズ変更(RGB24用)</summary>
		private unsafe static Dib ResizeRGB24(Dib src, Size size)
		{
			Dib dib = new Dib(size, ImageTypes.RGB24);

			byte* pSrc = (byte*)src.DibBits.ToPointer();
			byte* pDist = (byte*)dib.DibBits.ToPointer();

			for (int y = 0; y < size.Height; y++)
			{
				// Nearest neighbour by integer division. For example, a source 100 rows high
				// resized to 50 makes destination row 10 sample source row 20.
				int y2 = src.Height * y / size.Height;
				int yOffsetDist = size.Width * y * 3;
				int yOffsetSrc = src.Width * y2 * 3;

				for (int x = 0; x < size.Width; x++)
				{
					int x2 = src.Width * x / size.Width * 3 + yOffsetSrc;

					// Offsetting both pointers by 1 and reading at −1, 0 and +1 copies the source
					// pixel's three bytes in their original order.
					byte* pDist1 = pDist + 1 + yOffsetDist;
					byte* pSrc1 = pSrc + 1;
					*(pDist1 - 1) = *(pSrc1 + x2 - 1);
					*pDist1 = *(pSrc1 + x2);
					*(pDist1 + 1) = *(pSrc1 + x2 + 1);

					// yOffsetDist moves forward one 3-byte pixel per column.
					yOffsetDist += 3;
				}
			}
			return dib;
		}

		/// <summary>Dibサイズ変更(Gray16用)</summary>
		private unsafe static Dib ResizeGray16(Dib src, Size size)
		{
			Dib dib = new Dib(size, ImageTypes.Gray16);

			ushort* pSrc = (ushort*)src.DibBits.ToPointer();
			ushort* pDist = (ushort*)dib.DibBits.ToPointer();

			for (int y = 0; y < size.Height; y++)
			{
				int y2 = src.Height * y / size.Height;
				int yOffsetDist = size.Width * y;
				int yOffsetSrc = src.Width * y2;

				for (int x = 0; x < size.Width; x++)
				{
					// Uses the same index math as the RGB24 version, with one 16-bit value per
					// pixel.
					int x2 = src.Width * x / size.Width + yOffsetSrc;
					*(pDist + yOffsetDist) = *(pSrc + x2);

					yOffsetDist++;
				}
			}

			return dib;
		}
	}
}

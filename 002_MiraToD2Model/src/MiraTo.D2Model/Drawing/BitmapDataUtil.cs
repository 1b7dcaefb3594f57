using System.Drawing.Imaging;

namespace MiraTo.D2Model.Drawing
{
	public sealed class BitmapDataUtil
	{
		private BitmapDataUtil()
		{
		}

		/// <summary>
		/// ビットマップの指定位置のバイトへのポインタを、取得する。
		/// </summary>
		/// <param name="data">BitmapDataオブジェクト</param>
		/// <param name="x">取得する座標</param>
		/// <param name="y">取得する座標</param>
		/// <param name="iPlaneCount">１画素当りのバイト数 (*注1) </param>
		/// <returns>ビットマップの指定位置のバイトへのポインタ</returns>
		/// <remarks>(注1) グレースケールの画像は Format8bppIndexedFormat になっているが画素当り、１バイト。
		///RGBのカラ画像は Format24bppRgb になっており、画素当り３バイトで順序はB, G, R　となる。
		///灰色の画素のRGB値は等しくなる。
		///</remarks>
		public unsafe static byte* GetPixelBytePointer(BitmapData data, int x, int y, int iPlaneCount)
		{
			byte* p = (byte*)data.Scan0;
			// Stride is the byte length of one row including any padding, so rows are stepped by
			// Stride rather than by width times bytes per pixel.
			p += data.Stride * y + x * iPlaneCount;
			return p;
		}
		public unsafe static ushort* GetPixelUshortPointer(BitmapData data, int x, int y, int iPlaneCount)
		{
			ushort* p = (ushort*)((byte*)data.Scan0 + data.Stride * y);
			// The row start is found in bytes, but this offset counts ushorts, because arithmetic
			// on a ushort pointer moves two bytes per step.
			p += x * iPlaneCount;
			return p;
		}
	}
}

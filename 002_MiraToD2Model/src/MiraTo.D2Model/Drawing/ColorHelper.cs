using System.Drawing;

namespace MiraTo.D2Model.Drawing
{
	/// <summary>
	/// Only static helpers; the private constructor stops instances being made.
	/// </summary>
	public sealed class ColorHelper
	{
		private ColorHelper()
		{
		}

		/// <summary>
		/// ARGB位置にある整数値から赤色の値を取り出す
		/// </summary>
		/// <param name="ARGB">色の整数値</param>
		/// <returns>R</returns>
		public static byte GetR(int ARGB)
		{
			// GetR reads the lowest byte, the layout RGBA and RGB build: RGBA(0x11, 0x22, 0x33,
			// 0xFF) gives 0xFF332211, and GetR returns 0x11, GetG 0x22, GetB 0x33 and GetA 0xFF.
			return LoByte(LoWord(ARGB));
		}
		/// <summary>
		/// ARGB位置にある整数値から緑色の値を取り出す
		/// </summary>
		/// <param name="ARGB">色の整数値</param>
		/// <returns>G</returns>
		public static byte GetG(int ARGB)
		{
			return HiByte(LoWord(ARGB));
		}
		/// <summary>
		/// ARGB位置にある整数値から青色の値を取り出す
		/// </summary>
		/// <param name="ARGB">色の整数値</param>
		/// <returns>B</returns>
		public static byte GetB(int ARGB)
		{
			return LoByte(HiWord(ARGB));
		}
		/// <summary>
		/// ARGB位置にある整数値から透明度の値を取り出す
		/// </summary>
		/// <param name="ARGB">色の整数値</param>
		/// <returns>透明度</returns>
		public static byte GetA(int ARGB)
		{
			return HiByte(HiWord(ARGB));
		}
		
		/// <summary>
		/// 色を左右逆転整数値に変換する
		/// </summary>
		/// <param name="c">Color</param>
		/// <returns>左右逆転整数値</returns>
		public static int RGBA(Color c)
		{
			return RGBA(c.R , c.G , c.B, c.A);
		}
		/// <summary>
		/// ４つのバイト値を左右逆転整数値に変換する
		/// </summary>
		/// <param name="R">赤</param>
		/// <param name="G">緑</param>
		/// <param name="B">青</param>
		/// <param name="A">透明度</param>
		/// <returns>左右逆転整数値</returns>
		public static int RGBA(byte R, byte G, byte B, byte A)
		{
			// With A of 128 or more the result has the sign bit set and is negative as an int. The
			// byte getters mask this away.
			return R + (G << 8) + (B << 16) +(A << 24) ;
		}
		/// <summary>
		/// ３つのバイト値を左右逆転整数値に変換する
		/// </summary>
		/// <param name="R">赤</param>
		/// <param name="G">緑</param>
		/// <param name="B">青</param>
		/// <returns>左右逆転整数値</returns>
		public static int RGB(byte R, byte G, byte B)
		{
			return R + (G << 8) + (B << 16);
		}

		/// <summary>
		/// 色を左右順整数値に変換する
		/// </summary>
		/// <param name="c">Color</param>
		/// <returns>左右順整数値</returns>
		public static int BGRA(Color c)
		{
			// B sits in the lowest byte here, the same order as Color.ToArgb, so the result cannot
			// be read back with GetR or GetB.
			return c.B + (c.G << 8) + (c.R << 16) +(c.A << 24) ;
		}
		/// <summary>
		/// ４つのバイト値を左右順整数値に変換する
		/// </summary>
		/// <param name="B">青</param>
		/// <param name="G">緑</param>
		/// <param name="R">赤</param>
		/// <param name="A">透明度</param>
		/// <returns>左右順整数値</returns>
		public static int BGRA(byte B, byte G, byte R, byte A)
		{
			return B + (G << 8) + (R << 16) +(A << 24) ;
		}

		/// <summary>
		/// 指定した32 ビット整数の下位の 16 ビットを返す。
		/// </summary>
		/// <param name="n">整数値</param>
		/// <returns></returns>
		public static short LoWord(int n)
		{
			// The short cast keeps all 16 bits, so values above 0x7FFF come out negative.
			return (short)(n & 0x0ffff);
		}
		/// <summary>
		/// 指定した32 ビット整数の上位の 16 ビットを返す。
		/// </summary>
		/// <param name="n">整数値</param>
		/// <returns></returns>
		public static short HiWord(int n)
		{
			return (short)((n >> 16) & 0x0ffff);
		}

		/// <summary>
		/// 指定した16ビット整数の下位の8ビットを返す
		/// </summary>
		/// <param name="n">整数値</param>
		/// <returns></returns>
		public static byte LoByte(short n)
		{
			return (byte)(n & 0xff);
		}
		/// <summary>
		/// 指定した16ビット整数の上位の8ビットを返す。
		/// </summary>
		/// <param name="n">整数値</param>
		/// <returns></returns>
		public static byte HiByte(short n)
		{
			// The shift sign-extends a negative short, and the mask drops the copied bits. For
			// example, 0xFF33 as a short is -205, which shifts to -1 and masks to 0xFF.
			return (byte) ((n >> 8) & 0xff);
			
		}
	}
}

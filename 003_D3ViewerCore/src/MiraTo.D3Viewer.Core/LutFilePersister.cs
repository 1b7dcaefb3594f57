/*
 * Reads a 256-entry colour palette from a file split into three equal planes of red, green and
 * blue bytes, taking byte i of each plane as entry i.
 */
using System.IO;
using System.Drawing;

namespace MiraTo.D3Viewer.Core
{
	#region LutFilePersister
	/// <summary>
	/// LUTファイルのロードを行うクラスです。
	/// </summary>
	public class LutFilePersister
	{
		#region 定数

		/// <summary>
		/// ファイルから読み込むパレット数です。
		/// </summary>
		private const int PaletteCount = 256;

		#endregion 定数

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public LutFilePersister(){}
		
		#region Load
		/// <summary>
		/// Lutファイルをロードします。
		/// </summary>
		/// <param name="fileName">Lutファイル名</param>
		/// <returns>パレットデータ</returns>
		/// <exception cref="FileNotFoundException">指定したファイルが存在しない場合に発生します。</exception>
		public Color[] Load( string fileName )
		{
			// LutファイルはBMP3つ分の長さのデータしか読み出しません。
			FileStream stream = new FileStream( fileName, FileMode.Open, FileAccess.Read );
			// A 768 byte file gives recordLen 256, so entry 10 reads offsets 10, 266 and 522; a
			// longer file has only its first 256 bytes per plane read.
			int recordLen		= (int)stream.Length / 3;
			
			Color[] result = new Color[PaletteCount];
			try
			{
				for( int i=0; i<PaletteCount; ++i )
				{
					stream.Seek( i, SeekOrigin.Begin );
					int red = stream.ReadByte();

					stream.Seek( recordLen + i, SeekOrigin.Begin );
					int green = stream.ReadByte();

					stream.Seek( recordLen * 2 + i, SeekOrigin.Begin );
					int blue = stream.ReadByte();

					// ReadByte returns -1 past the end of the stream, which Color.FromArgb rejects
					// with ArgumentException; the finally block still closes the stream.
					Color color = Color.FromArgb( red, green, blue );
				
					result[i] = color;
				}
			}
			finally
			{
				stream.Close();
			}

			return result;
		}
		#endregion Load
	}
	#endregion LutFilePersister
}

using System;
using System.Drawing;

namespace MiraTo.D3Viewer.Core.D3Model
{
	#region D3Annotation
	/// <summary>
	/// 注釈を表します。
	/// </summary>
	public class D3Annotation : D3ModelBase
	{
		#region フィールド
		
		/// <summary>
		/// ３Ｄビューデータです。
		/// </summary>
		private D3ViewerData m_data;
		/// <summary>
		/// レンダラです。
		/// </summary>
		private IRenderer m_renderer;
		/// <summary>
		/// 文字列です。
		/// </summary>
		private String m_text;
		/// <summary>
		/// 文字列の位置です。
		/// </summary>
		private Point m_location;
		/// <summary>
		/// 文字列を描画するフォントです。
		/// </summary>
		private Font m_font;
		/// <summary>
		/// 文字列色です。
		/// </summary>
		private Color m_color;
		/// <summary>
		/// 背景色です。
		/// </summary>
		private Color m_backColor;
		#endregion フィールド

		#region プロパティ

		/// <summary>
		/// 文字列を設定または取得します。
		/// </summary>
		public String Text
		{
			get { return m_text; }
			set { m_text = value; }
		}
		/// <summary>
		/// 文字列の位置を設定または取得します。
		/// </summary>
		public Point Location
		{
			get { return m_location; }
			set { m_location = value; }
		}

		/// <summary>
		/// 文字列を表示させるのに必要なサイズを取得します。
		/// </summary>
		public Size Size
		{
			get
			{
				// A 1×1 bitmap supplies a Graphics to measure with. The fractional size is
				// truncated, so 10.7 becomes 10.
				using( Image i = new Bitmap(1,1))
				{
					using( Graphics g = Graphics.FromImage( i ) )
					{
						SizeF size = g.MeasureString( m_text, m_font );
	
						return new Size( (int)size.Width, (int)size.Height );
					}
				}
			}
		}

		/// <summary>
		/// 文字列を描画するフォントを設定または取得します。
		/// </summary>
		public Font Font
		{
			get { return m_font; }
			set { m_font = value; }
		}

		/// <summary>
		/// 文字列色を設定または取得します。
		/// </summary>
		public Color Color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		/// <summary>
		/// グラフィック領域の背景色を設定または取得します。
		/// </summary>
		public Color BackColor
		{
			get { return m_backColor; }
			set { m_backColor = value; }
		}
		#endregion プロパティ	

		#region コンストラクタ
		/// <summary>
		/// The renderer must be a D3ViewOpenGL, because Render casts it to that type. Any other
		/// IRenderer fails when drawing.
		/// </summary>
		public D3Annotation( D3ViewerData data, IRenderer renderer )
		{
			m_data = data;
			m_renderer = renderer;
			m_text = string.Empty;
			// When the application data has no font, the system default font is used.
			m_font = data.ApplicationData.Font ?? SystemFonts.DefaultFont;
			m_color = Color.Black;
			m_backColor = Color.White;
		}
		#endregion コンストラクタ

		#region 描画
		/// <summary>
		/// 画面上の位置に注記を描きます。
		/// </summary>
		public override void Render()
		{
			((D3ViewOpenGL)m_renderer).DrawText( m_location, m_text, m_font, m_color, m_backColor );
		}
		#endregion 描画
	}
	#endregion D3Annotation
}

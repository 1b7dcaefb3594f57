/*
 * Shows the model data's comment string as 2D text at a pixel location on the view. Render and
 * Size both get their text from GetString, so a null comment is drawn and measured as an empty
 * string. Font, colors and location are plain settable state, read again on every call.
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
	using System.Drawing;
	using MiraTo.D2Model.Roi;
	using OpenTK.Graphics.OpenGL;

	/// <summary>
	/// 文字列情報
	/// </summary>
	public partial class D3Comment : D3ModelBase
	{
		private D3ViewerData m_data = null;
		private IRenderer m_renderer = null;
		private Point m_location = default(Point);
		private Font m_font = default(Font);
		private Color m_color = default(Color);
		private Color m_backColor = default(Color);

		/// <summary>
		/// 文字列の表示位置を設定もしくは取得します。
		/// </summary>
		/// <remarks>単位はピクセルです。</remarks>
		public Point Location
		{
			get { return m_location; }
			set { m_location = value; }
		}

		/// <summary>
		/// 文字列のサイズを取得します。
		/// </summary>
		/// <remarks>単位はピクセルです。</remarks>
		public Size Size
		{
			get
			{
				// The 1x1 bitmap exists only to supply a Graphics to measure with. MeasureString
				// returns fractional sizes and the casts drop the fraction, so 52.7 by 13.9
				// becomes 52 by 13.
				using (System.Drawing.Image image = new System.Drawing.Bitmap(1, 1))
				using (Graphics graphics = Graphics.FromImage(image))
				{
					Font font = m_font;
					SizeF size = graphics.MeasureString(GetString(), font);
					return new Size((int)size.Width, (int)size.Height);
				}
			}
		}

		/// <summary>
		/// 文字情報を設定もしくは取得します。
		/// </summary>
		public Font Font
		{
			get { return m_font; }
			set { m_font = value; }
		}

		/// <summary>
		/// Color を取得もしくは設定します。
		/// </summary>
		public Color Color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		/// <summary>
		/// BackColor を取得もしくは設定します。
		/// </summary>
		public Color BackColor
		{
			get { return m_backColor; }
			set { m_backColor = value; }
		}

		/// <summary>
		/// 指定したデータのコメントを表示するモデルを作成します。
		/// </summary>
		public D3Comment(D3ViewerData data, IRenderer renderer)
		{
			m_data = data;
			m_renderer = renderer;
			// Falls back to the system default font when the application has none set, so a new
			// instance has a font for Size and Render.
			m_font = data.ApplicationData.Font ?? SystemFonts.DefaultFont;
			m_color = Color.Black;
			m_backColor = Color.White;
		}

		/// <summary>
		/// 画面上の位置にコメントを描きます。
		/// </summary>
		public override void Render()
		{
			((D3ViewOpenGL)m_renderer).DrawText(m_location, GetString(), m_font, m_color, m_backColor);
		}

		/// <summary>
		/// 表示する文字列 (コメント)
		/// </summary>
		private string GetString()
		{
			// A null comment becomes an empty string, so Render and Size get non-null text.
			return m_data.ModelData.Comment ?? string.Empty;
		}
	}
}

/*
 * Plants a flag on the 3D surface: a vertical pole rises from the surface point under image pixel
 * (X, Y) and carries a text bitmap at its top. MakeDib renders the text, font and colors into a
 * cached Dib whenever one of them changes. Render only draws the pole and hands that cached Dib to
 * the renderer at the pole tip. BeginUpdate and EndUpdate bracket several property changes so that
 * the Dib is rebuilt once, at EndUpdate. Dispose releases the cached Dib.
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
	using System.Drawing.Imaging;
	using System.Drawing;
	using OpenTK.Graphics.OpenGL;
	using MiraTo.D2Model.Roi;
	using MiraTo.D3Viewer.Core.Utility;
	using System.Security.Permissions;

	/// <summary>
	/// 計測点を表す旗
	/// </summary>
	public partial class D3Flag : D3ModelBase
	{
		/// <summary>フィールドです。</summary>
		private D3ViewerData m_data = null;

		/// <summary>フィールドです。</summary>
		private IRenderer m_renderer = null;

		/// <summary>プロパティです。</summary>
		private string m_text = default(string);

		/// <summary>プロパティです。</summary>
		private int m_x = default(int);

		/// <summary>プロパティです。</summary>
		private int m_y = default(int);

		/// <summary>プロパティです。</summary>
		private Color m_backColor = default(Color);

		/// <summary>プロパティです。</summary>
		private Color m_foreColor = default(Color);

		/// <summary>プロパティです。</summary>
		private double m_lineLength = default(double);

		/// <summary>プロパティです。</summary>
		private Font m_font = default(Font);

		/// <summary>フィールドです。</summary>
		private Dib m_dib = default(Dib);

		/// <summary>フィールドです。</summary>
		private bool m_update = default(bool);

		/// <summary>
		/// 文字情報を取得もしくは設定します。
		/// </summary>
		public string Text
		{
			get { return m_text; }
			set 
			{ 
				m_text = value;
				// Text, BackColor, ForeColor and Font setters all rebuild the Dib at once, unless
				// BeginUpdate is in effect.
				MakeDib();
			}
		}

		/// <summary>
		/// 表示位置のX座標を取得もしくは設定します。
		/// </summary>
		public int X
		{
			get { return m_x; }
			set { m_x = value; }
		}

		/// <summary>
		/// 表示位置のY座標を取得もしくは設定します。
		/// </summary>
		public int Y
		{
			get { return m_y; }
			set { m_y = value; }
		}

		/// <summary>
		/// BackColor を取得もしくは設定します。
		/// </summary>
		public Color BackColor
		{
			get { return m_backColor; }
			set 
			{ 
				m_backColor = value;
				MakeDib();
			}
		}

		/// <summary>
		/// ForeColor を取得もしくは設定します。
		/// </summary>
		public Color ForeColor
		{
			get { return m_foreColor; }
			set 
			{ 
				m_foreColor = value;
				MakeDib();
			}
		}

		/// <summary>
		/// LineLength を取得もしくは設定します。
		/// </summary>
		public double LineLength
		{
			get { return m_lineLength; }
			set { }
		}

		/// <summary>
		/// Font を取得もしくは設定します。
		/// </summary>
		public Font Font
		{
			get { return m_font; }
			set 
			{
				m_font = value;
				MakeDib();
			}
		}

		/// <summary>
		/// Dib の生成抑止フラグを有効にします。
		/// </summary>
		public void BeginUpdate()
		{
			// While this is true, MakeDib returns without doing work, so Render keeps drawing the
			// older bitmap until EndUpdate.
			m_update = true;
		}

		/// <summary>
		/// Dib の生成抑止フラグを無効にします。
		/// </summary>
		public void EndUpdate()
		{
			m_update = false;
			// The flag is cleared before MakeDib runs, otherwise the rebuild would be skipped.
			MakeDib();
		}

		/// <summary>
		/// 指定したデータの面の上に立てる旗を作成します。
		/// </summary>
		public D3Flag(D3ViewerData data, IRenderer renderer)
		{
			m_data = data;
			m_renderer = renderer;
			m_text = string.Empty;
			// Falls back to the system default font when the application has none, so the MakeDib
			// call below can build a bitmap.
			m_font = data.ApplicationData.Font ?? SystemFonts.DefaultFont;
			m_foreColor = Color.Black;
			m_backColor = Color.White;
			// The pole length of 0.3 is added after Z scaling in Render, so it does not grow or
			// shrink with DisplayRatioZ.
			m_lineLength = 0.3;
			// Builds the first Dib so Render has one before any property is set.
			MakeDib();
		}

		/// <summary>
		/// 面の上の点 (X, Y) から竿を立て、その先に旗 (文字列) を描きます。
		/// </summary>
		public override void Render()
		{
			D3ViewOpenGL d3View = (D3ViewOpenGL)m_renderer;
			// Pixels outside the image draw nothing. With a width of 640, X 639 is accepted and X
			// 640 is rejected.
			if (m_x < 0 || m_x >= m_data.ModelData.ImageWidth || m_y < 0 || m_y >= m_data.ModelData.ImageHeight)
			{
				return;
			}
			Point3D start = d3View.Vertices.GetInterpolatedVertex(m_x, m_y);
			// An empty interpolated vertex means there is no surface at this pixel, so no flag is
			// drawn.
			if (start.IsEmpty)
			{
				return;
			}
			double ratioZ = d3View.DisplayRatioZ;
			// Only the surface Z is scaled by DisplayRatioZ; the pole length is added afterwards.
			// Z 2, ratio 0.5 and length 0.3 give a top of 1.3.
			double top = start.Z * ratioZ + m_lineLength;
			m_renderer.EnableStrictColorLight(true);
			GL.Disable(EnableCap.Texture2D);
			m_renderer.SetMaterialColor(m_foreColor);
			GL.Begin(BeginMode.Lines);
			GL.Vertex3(start.X, start.Y, start.Z * ratioZ);
			GL.Vertex3(start.X, start.Y, top);
			GL.End();
			// The raster position is moved to the pole tip just before DrawDib is called with the
			// cached bitmap.
			GL.RasterPos3(start.X, start.Y, top);
			d3View.DrawDib(m_dib);
			m_renderer.EnableStrictColorLight(false);
		}

		public override void Dispose()
		{
			// Setting the field to null after disposing stops a second Dispose call from disposing
			// the Dib again.
			if (m_dib != null)
			{
				m_dib.Dispose();
				m_dib = null;
			}
		}

		/// <summary>
		/// 旗の画像 (文字列) を作り直します。BeginUpdate から EndUpdate の間は作りません。
		/// </summary>
		private void MakeDib()
		{
			// With no font, no bitmap can be built, so the previous Dib is kept as it is.
			if (m_update || m_font == null)
			{
				return;
			}
			if (m_dib != null)
			{
				// The old Dib is released before it is replaced by the new one.
				m_dib.Dispose();
			}
			m_dib = D3ViewOpenGL.MakeTextDib(m_text, m_font, m_foreColor, m_backColor);
		}
	}
}

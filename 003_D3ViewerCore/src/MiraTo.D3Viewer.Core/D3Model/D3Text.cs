/*
 * Draws a string at a screen pixel position given by Left and Top. It passes the application's
 * font and background color, read afresh on each Render. Location is a Point view over Left and
 * Top. The renderer is cast to D3ViewOpenGL once, in the constructor, so a different IRenderer
 * fails at construction rather than at draw time.
 */
using System;
using System.Drawing;
using OpenTK.Graphics.OpenGL;
using MiraTo.D2Model.Roi;

namespace MiraTo.D3Viewer.Core.D3Model
{
	/// <summary>
	/// 文字列を表すクラスです。
	/// </summary>
	public class D3Text : D3ModelBase
	{
		#region 定数

		/// <summary>
		/// Z方向のオフセット位置
		/// </summary>
		private static double ZOffset = 0.05;

		#endregion

		#region フィールド

		/// <summary>フィールドです。</summary>
		private D3ViewerData m_data = null;

		/// <summary>フィールドです。</summary>
		private D3ViewOpenGL m_renderer = null;

		/// <summary>プロパティです。</summary>
		private String m_text = default(String);

		/// <summary>プロパティです。</summary>
		private int m_left = default(int);

		/// <summary>プロパティです。</summary>
		private int m_top = default(int);

		/// <summary>プロパティです。</summary>
		private Color m_color = default(Color);

		#endregion

		#region コンストラクタ

		/// <summary>
		/// D3Text クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="data">データクラスのインスタンス。</param>
		/// <param name="renderer">レンダラのインスタンス。</param>
		public D3Text(D3ViewerData data, IRenderer renderer)
		{
			m_data = data;
			// The explicit cast throws InvalidCastException for any IRenderer that is not a
			// D3ViewOpenGL.
			m_renderer = (D3ViewOpenGL)renderer;
			// Text starts null and Left and Top start at 0; only the color gets a default.
			m_color = Color.White;
		}

		#endregion

		#region 公開プロパティ

		/// <summary>
		/// 文字列情報を取得もしくは設定します。
		/// </summary>
		public String Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		/// <summary>
		/// 表示位置の左上のX座標を取得もしくは設定します。
		/// </summary>
		public int Left
		{
			get { return m_left; }
			set { m_left = value; }
		}

		/// <summary>
		/// 表示位置の左上のY座標を取得もしくは設定します。
		/// </summary>
		public int Top
		{
			get { return m_top; }
			set { m_top = value; }
		}

		/// <summary>
		/// 表示位置の左上の座標を取得もしくは設定します。
		/// </summary>
		public Point Location
		{
			get {
				// The Point is built fresh on each get, so changing the returned value does not
				// move the text. Assign Location, Left or Top instead.
				Point location = new Point(m_left, m_top); 
				return location;
			}
			set
			{
				// Setting Location writes both coordinates, so Left and Top read back the new X
				// and Y.
				m_left = value.X;
				m_top = value.Y;
			}
		}

		/// <summary>
		/// 文字色を取得もしくは設定します。
		/// </summary>
		public Color Color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		#endregion

		#region 描画

		/// <summary>
		/// 画面上の位置に文字列を描きます。
		/// </summary>
		public override void Render()
		{
			// Font and background come from ApplicationData on each call, so changes there show on
			// the next Render without touching this object.
			m_renderer.DrawText(Location, m_text, m_data.ApplicationData.Font, m_color, m_data.ApplicationData.BackgroundColor);
		}

		#endregion
	}
}

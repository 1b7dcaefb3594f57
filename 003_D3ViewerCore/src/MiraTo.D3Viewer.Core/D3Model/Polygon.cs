/*
 * Draws a translucent triangle from three model points. Render maps each point's Z through
 * RawHeightToClippedHeight, converts the point with the renderer's ModelToD3, multiplies the
 * resulting Z by RatioOfMovedHeight, and emits it in a Triangles batch. Around the draw it scales
 * the current matrix's Z by the application's D3RatioZ and turns depth writes off. It also blends
 * when bit 4 of the renderer's Flags is set. Finally blocks undo these steps in reverse order, and
 * lighting is enabled at the end.
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
	using MiraTo.D2Model.Roi;
	using System.Drawing;
	using System;
	using System.Diagnostics;
	using System.Windows.Forms;
	using OpenTK.Graphics.OpenGL;

	/// <summary>
	/// 多角形を表現するクラスです。
	/// </summary>
	/// <remarks>
	/// Polygon クラスにおける頂点の Z 座標は絶対高さに対する相対高さです。
	/// </remarks>
	public class Polygon : D3ModelBase
	{
		#region 定数

		/// <summary>
		/// 点の個数です。
		/// </summary>
		private const int PointCount = 3;

		#endregion

		#region フィールド

		/// <summary>フィールドです。</summary>
		private IRenderer m_openGL = null;

		/// <summary>フィールドです。</summary>
		private D3ViewerData m_data = null;

		/// <summary>プロパティです。</summary>
		private MiraTo.D2Model.Roi.Point3[] m_points = default(MiraTo.D2Model.Roi.Point3[]);

		/// <summary>プロパティです。</summary>
		private Color m_color = default(Color);

		/// <summary>プロパティです。</summary>
		private double m_alpha = default(double);

		/// <summary>プロパティです。</summary>
		private double m_ratioOfMovedHeight = default(double);

		#endregion

		#region コンストラクタ

		/// <summary>
		/// Polygon クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="openGL">レンダラ。</param>
		/// <param name="data">ビューアデータ。</param>
		public Polygon(IRenderer openGL, D3ViewerData data)
		{
			// Both arguments must be non-null; the asserts check this only in debug builds.
			Debug.Assert(openGL != null);
			Debug.Assert(data != null);
			m_openGL = openGL;
			m_data = data;
			m_color = Color.White;
			// Defaults are white at half alpha with a height ratio of 1.
			m_alpha = 0.5;
			m_ratioOfMovedHeight = 1.0;
			m_points = new MiraTo.D2Model.Roi.Point3[PointCount];
		}

		#endregion

		#region 公開プロパティ

		/// <summary>
		/// 頂点を取得もしくは設定します。
		/// </summary>
		public MiraTo.D2Model.Roi.Point3[] Points
		{
			get { return m_points; }
			set
			{
				// The length is checked only in debug builds. Render emits every entry, and GL
				// Triangles drops any trailing one or two vertices.
				Debug.Assert(value.Length == PointCount);
				m_points = value;
			}
		}

		/// <summary>
		/// Color を取得もしくは設定します。
		/// </summary>
		public Color Color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		/// <summary>Alpha を取得もしくは設定します。</summary>
		/// <remarks>
		/// 0（透明）から1（不透明）の範囲を指定します。
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException">
		/// 0～1 外の値が与えられたとき。
		/// </exception>
		public double Alpha
		{
			get { return m_alpha; }
			set
			{
				// Both bounds are inclusive, so 0 and 1 are accepted and anything outside throws.
				if (value < 0 || 1 < value)
				{
					throw new ArgumentOutOfRangeException();
				}
				m_alpha = value;
			}
		}

		/// <summary>
		/// RatioOfMovedHeight を取得もしくは設定します。
		/// </summary>
		public double RatioOfMovedHeight
		{
			get { return m_ratioOfMovedHeight; }
			set { m_ratioOfMovedHeight = value; }
		}

		#endregion

		#region 公開メソッド

		/// <summary>
		/// 描画を行います。
		/// </summary>
		public override void Render()
		{
			D3ViewOpenGL d3viewOpenGL = (D3ViewOpenGL)(m_openGL);
			GL.Disable(EnableCap.Texture2D);	// ※override しないのはテクスチャが表示される可能性があるため
			GL.Disable(EnableCap.Lighting);	// ※override しないのはライティングが必要な可能性があるため 
			// A ratio of 0 skips both this scale and its inverse in the finally block, which
			// avoids dividing by zero there.
			if (m_data.ApplicationData.D3RatioZ != 0)
			{
				GL.Scale(1.0, 1.0, m_data.ApplicationData.D3RatioZ);
			}

			// The flag test is kept in a local, so the finally block disables Blend only when it
			// was enabled here.
			bool blendFlag = ((d3viewOpenGL.Flags & 4) != 0);
			if (blendFlag)
			{
				// アルファブレンドを有効
				GL.Enable(EnableCap.Blend);
				GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
			}
			GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
			try
			{
				// 深度バッファを無効化する
				GL.DepthMask(false);
				try
				{
					// Depth writes are off, so this translucent triangle does not hide geometry
					// drawn after it. Color bytes are scaled to 0..1, so 255 gives 1.0, and alpha
					// comes from Alpha.
					GL.Color4(Color.R / 255.0, Color.G / 255.0, Color.B / 255.0, m_alpha);
					GL.Begin(BeginMode.Triangles);
					try
					{
						for (int i = 0; i < m_points.Length; i++)
						{
							// Only Z is passed through RawHeightToClippedHeight; X and Y go
							// unchanged into ModelToD3.
							MiraTo.D2Model.Roi.Point3 model = new MiraTo.D2Model.Roi.Point3(m_points[i].X, m_points[i].Y, m_data.RawHeightToClippedHeight(m_points[i].Z));
							MiraTo.D2Model.Roi.Point3 point = model;
							MiraTo.D2Model.Roi.Point3D d3 = m_openGL.ModelToD3(point);
							// RatioOfMovedHeight scales only the converted Z, on top of the matrix
							// Z scale. A ratio of 0.5 halves each vertex's height, and 0 flattens
							// the triangle onto Z 0.
							GL.Vertex3(d3.X, d3.Y, d3.Z * m_ratioOfMovedHeight);
						}
					}
					finally
					{
						GL.End();
					}
				}
				finally
				{
					// Depth writes are turned back on even if drawing throws.
					GL.DepthMask(true);
				}
			}
			finally
			{
				// アルファブレンドを無効
				if (blendFlag)
				{
					GL.Disable(EnableCap.Blend);
				}
				if (m_data.ApplicationData.D3RatioZ != 0)
				{
					// The inverse scale restores the matrix without a push and pop. A ratio of 2
					// is undone by scaling with 0.5.
					GL.Scale(1.0, 1.0, 1.0 / m_data.ApplicationData.D3RatioZ);
				}
				// Lighting is enabled here whatever its state was before Render.
				GL.Enable(EnableCap.Lighting);
			}
		}

		#endregion
	}
}

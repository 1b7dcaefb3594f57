/*
 * Draws a measurement cursor on the 3D surface at image pixel (X, Y). It is a vertical line rising
 * LineLength above the Z-scaled surface point, capped by a sphere of HeadRadius built from 10 by
 * 10 quads. The surface point comes from the renderer's interpolated vertices, so nothing is drawn
 * for a pixel outside the image or where the vertex is empty. Line and head are colored through
 * SetMaterialColor. Strict color light is turned on for the draw and off again on both the normal
 * and the early exit path.
 */
using System;
using System.Drawing;
using OpenTK.Graphics.OpenGL;
using MiraTo.D3Viewer.Core.Utility;

namespace MiraTo.D3Viewer.Core.D3Model
{
	/// <summary>
	/// デプスアイの計測カーソルを表すクラスです。
	/// </summary>
	public class D3Machibari : D3ModelBase
	{
		#region フィールド

		/// <summary>フィールドです。</summary>
		private D3ViewerData m_data = null;

		/// <summary>フィールドです。</summary>
		private IRenderer m_renderer = null;

		/// <summary>プロパティです。</summary>
		private int m_x = default(int);

		/// <summary>プロパティです。</summary>
		private int m_y = default(int);

		/// <summary>プロパティです。</summary>
		private Color m_headColor = default(Color);

		/// <summary>プロパティです。</summary>
		private Color m_lineColor = default(Color);

		/// <summary>プロパティです。</summary>
		private double m_headRadius = default(double);

		/// <summary>プロパティです。</summary>
		private double m_lineLength = default(double);

		#endregion

		#region コンストラクタ

		/// <summary>
		/// D3Machibari クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="data">データクラスのインスタンス。</param>
		/// <param name="renderer">レンダラのインスタンス。</param>
		public D3Machibari(D3ViewerData data, IRenderer renderer)
		{
			// Defaults are pixel (0, 0) and a red head of radius 0.03 on a black line of length
			// 0.2.
			m_data = data;
			m_renderer = renderer;
			m_x = 0;
			m_y = 0;
			m_headColor = Color.Red;
			m_lineColor = Color.Black;
			m_headRadius = 0.03;
			m_lineLength = 0.2;
		}

		#endregion

		#region 公開プロパティ

		/// <summary>
		/// 線の始点のX座標を取得もしくは設定します。
		/// </summary>
		public int X
		{
			get { return m_x; }
			set { m_x = value; }
		}

		/// <summary>
		/// 線の始点のY座標を取得もしくは設定します。
		/// </summary>
		public int Y
		{
			get { return m_y; }
			set { m_y = value; }
		}

		/// <summary>
		/// 先端球の色を取得もしくは設定します。
		/// </summary>
		public Color HeadColor
		{
			get { return m_headColor; }
			set { m_headColor = value; }
		}

		/// <summary>
		/// 線の色を取得もしくは設定します。
		/// </summary>
		public Color LineColor
		{
			get { return m_lineColor; }
			set { m_lineColor = value; }
		}

		/// <summary>
		/// 先端球の半径を取得もしくは設定を行います。
		/// </summary>
		public double HeadRadius
		{
			get { return m_headRadius; }
			set { m_headRadius = value; }
		}

		/// <summary>
		/// 線の長さを取得もしくは設定を行います。
		/// </summary>
		public double LineLength
		{
			get { return m_lineLength; }
			set { }
		}
		#endregion

		#region 公開メソッド

		/// <summary>
		/// 再生を行います。
		/// </summary>
		public override void Render()
		{
			// The bounds are half-open, so a 512-pixel-high image accepts Y 0 to 511.
			if (0 <= m_x && m_x < m_data.ModelData.ImageWidth &&
				0 <= m_y && m_y < m_data.ModelData.ImageHeight)
			{
				m_renderer.EnableStrictColorLight(true);

				D3ViewOpenGL d3ViewOpenGL = (D3ViewOpenGL)m_renderer;
				MiraTo.D2Model.Roi.Point3D start= d3ViewOpenGL.Vertices.GetInterpolatedVertex(m_x, m_y);
				if (start.IsEmpty)
				{
					// Strict color light is turned off before the early return so that it does not
					// stay on.
					m_renderer.EnableStrictColorLight(false);
					return;
				}
				// Only the surface point is scaled by DisplayRatioZ, and the line length is added
				// unscaled. Z 3, ratio 0.1 and length 0.2 put the head center at 0.5.
				start.Z *= d3ViewOpenGL.DisplayRatioZ;
				// end is the sphere's center, placed at the top of the line.
				MiraTo.D2Model.Roi.Point3D end= new MiraTo.D2Model.Roi.Point3D(start.X, start.Y, start.Z + m_lineLength);

				// 陰線消去は法線ベクトルの向きを考える必要がある。
				GL.Disable(EnableCap.Texture2D);
				GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);

				m_renderer.SetMaterialColor(m_lineColor);
				GL.Begin(BeginMode.Lines);
				try
				{
					GL.Vertex3(start.X, start.Y, start.Z);
					GL.Vertex3(start.X, start.Y, start.Z + m_lineLength);
				}
				finally
				{
					GL.End();
				}

				// Longitude runs from 0 to 2π and latitude from -π/2 to π/2, in 10 steps each, so
				// each quad spans 36 by 18 degrees.
				const int NUM = 10;
				const double PI = Math.PI;
				m_renderer.SetMaterialColor(m_headColor);
				GL.Begin(BeginMode.Quads);
				try
				{
					double phiStart = -PI / 2;
					double phiEnd = PI / 2;
					double thetaStart = 0;
					double thetaEnd = PI * 2;
					for (int lon = 0; lon < NUM; lon++)
					{
						// 一周を10分割。
						for (int lat = 0; lat < NUM; lat++)
						{
							double ph1 = thetaStart + lon / (double)NUM * (thetaEnd - thetaStart);
							double ph2 = thetaStart + (lon + 1) / (double)NUM * (thetaEnd - thetaStart);
							double th1 = phiStart + lat / (double)NUM * (phiEnd - phiStart);
							double th2 = phiStart + (lat + 1) / (double)NUM * (phiEnd - phiStart);
							MiraTo.D2Model.Roi.Point3D position;

							// p0, p1, p2, p3
							position = D3Utility.AngleToPosition(th1, ph1, m_headRadius);
							// Each quad's corners go (th1, ph1), (th2, ph1), (th2, ph2), (th1,
							// ph2), each offset to end, which walks round the quad in order.
							GL.Vertex3(position.X + end.X, position.Y + end.Y, position.Z + end.Z);
							position = D3Utility.AngleToPosition(th2, ph1, m_headRadius);
							GL.Vertex3(position.X + end.X, position.Y + end.Y, position.Z + end.Z);
							position = D3Utility.AngleToPosition(th2, ph2, m_headRadius);
							GL.Vertex3(position.X + end.X, position.Y + end.Y, position.Z + end.Z);
							position = D3Utility.AngleToPosition(th1, ph2, m_headRadius);
							GL.Vertex3(position.X + end.X, position.Y + end.Y, position.Z + end.Z);
						}
					}
				}
				finally
				{
					// GL.End sits in finally, so an exception in AngleToPosition cannot leave GL
					// between Begin and End.
					GL.End();
				}
				// This is reached only after both batches are drawn; the empty-vertex path
				// switches the light off separately above.
				m_renderer.EnableStrictColorLight(false);
			}
		}

		#endregion
	}
}

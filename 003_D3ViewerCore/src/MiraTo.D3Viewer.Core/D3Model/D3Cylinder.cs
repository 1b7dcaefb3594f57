/*
 * Draws a cylinder between two 3D end points as a ring of ten side quads, using immediate-mode
 * OpenGL. Render takes the axis vector from Start to End and turns it into angles with
 * D3Utility.PositionToAngle. It builds two rotation matrices from those angles and applies them to
 * points on a circle of Radius in the XY plane. Each rotated offset is added to both end points to
 * form the side faces, and no end caps are drawn. Blending is switched on around the draw only
 * when bit 4 of the renderer's Flags is set, with the alpha taken from Alpha.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace MiraTo.D3Viewer.Core.D3Model
{
	using MiraTo.D2Model.Roi;
	using MiraTo.D3Viewer.Core.Utility;
	using OpenTK.Graphics.OpenGL;

	/// <summary>
	/// 円柱を表現するクラスです。
	/// </summary>
	public class D3Cylinder : D3ModelBase
	{
		#region フィールド

		/// <summary>フィールドです。</summary>
		private IRenderer m_renderer = null;

		/// <summary>プロパティです。</summary>
		private MiraTo.D2Model.Roi.Point3D m_start = default(MiraTo.D2Model.Roi.Point3D);

		/// <summary>プロパティです。</summary>
		private MiraTo.D2Model.Roi.Point3D m_end = default(MiraTo.D2Model.Roi.Point3D);

		/// <summary>プロパティです。</summary>
		private Color m_color = default(Color);

		/// <summary>プロパティです。</summary>
		private double m_radius = default(double);

		/// <summary>プロパティです。</summary>
		private double m_alpha = default(double);

		#endregion

		#region コンストラクタ

		/// <summary>
		/// D3Cylinder クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="renderer">レンダラのインスタンス。</param>
		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		public D3Cylinder(IRenderer renderer)
		{
			// Defaults give a segment from the origin to 0.5 on Z, with radius 0.03, white and
			// opaque.
			m_renderer = renderer;
			Start = new MiraTo.D2Model.Roi.Point3D(0, 0, 0);
			End = new MiraTo.D2Model.Roi.Point3D(0, 0, 0.5);
			m_color = Color.White;
			m_radius = 0.03;
			m_alpha = 1.0;
		}

		#endregion

		#region 公開プロパティ

		/// <summary>
		/// 円柱の端点の1つを取得もしくは設定します。
		/// </summary>
		public MiraTo.D2Model.Roi.Point3D Start
		{
			get { return m_start; }
			set { m_start = value; }
		}

		/// <summary>
		/// 円柱の端点の1つを取得もしくは設定します。
		/// </summary>
		public MiraTo.D2Model.Roi.Point3D End
		{
			get { return m_end; }
			set { m_end = value; }
		}

		/// <summary>
		/// 色を取得もしくは設定します。
		/// </summary>
		public Color Color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		/// <summary>半径を取得もしくは設定します。</summary>
		/// <remarks>単位はメートルです。</remarks>
		public double Radius
		{
			get { return m_radius; }
			set { m_radius = value; }
		}

		/// <summary>透明度を取得もしくは設定します。</summary>
		/// <remarks>0（透明）から1（不透明）の範囲を指定します。</remarks>
		/// <exception cref="ArgumentOutOfRangeException">0から1の範囲外の値が与えられたとき。</exception>
		public double Alpha
		{
			get { return m_alpha; }
			set
			{
				// Both bounds are inclusive, so 0 and 1 are accepted while -0.01 or 1.01 throw.
				if (value < 0 || 1 < value)
				{
					throw new ArgumentOutOfRangeException();
				}
				m_alpha = value;
			}
		}

		#endregion

		#region 公開メソッド

		/// <summary>
		/// 描画を行います。
		/// </summary>
		public override void Render()
		{
			// この中で使用する glPolygonMode はレンダラのプロパティで変更する対象ではない。
			IRenderer renderer = m_renderer;
			// The explicit cast needs the renderer to be a D3ViewOpenGL; any other IRenderer
			// throws InvalidCastException here.
			D3ViewOpenGL d3viewOpenGL = (D3ViewOpenGL)renderer;

			renderer.EnableStrictColorLight(true);
			GL.Enable(EnableCap.ColorMaterial);
			GL.Disable(EnableCap.Texture2D);
			GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
			// The same Flags test is repeated in the finally block, so Blend is disabled only in
			// the case where this method enabled it.
			if ((d3viewOpenGL.Flags & 4) != 0)
			{
				// アルファブレンドを有効
				GL.Enable(EnableCap.Blend);
				GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
			}
			// Color bytes are scaled to 0..1 for GL.Color4, so R 255 gives 1.0 and R 128 about
			// 0.502. Alpha is already in that range. ColorMaterial, enabled above, lets this color
			// drive the material.
			GL.Color4(m_color.R / 255.0, m_color.G / 255.0, m_color.B / 255.0, m_alpha);
			try
			{
				const int NUM = 10;
				const double PI = Math.PI;
				MiraTo.D2Model.Roi.Point3D vectorCylinder = new MiraTo.D2Model.Roi.Point3D(m_end.X - m_start.X, m_end.Y - m_start.Y, m_end.Z - m_start.Z);
				// The two rotations orient the circle, built flat in the XY plane, by the axis
				// angles. X is rotated by angle.X plus 90 degrees and Z by 90 degrees minus
				// angle.Y.
				MiraTo.D2Model.Roi.Point3D angle = D3Utility.PositionToAngle(vectorCylinder);
				AffineMatrix matrixX = AffineMatrix.GetRotateMatrix(Axis.X, angle.X + PI / 2);
				AffineMatrix matrixZ = AffineMatrix.GetRotateMatrix(Axis.Z, PI / 2 - angle.Y);
				GL.Begin(BeginMode.Quads);
				try
				{
					//一周を10分割
					for (int lon = 0; lon < NUM; lon++)
					{
						// Slice lon spans lon/10 to (lon+1)/10 of a full turn, so lon 2 covers
						// 0.4π to 0.6π, which is 72 to 108 degrees. The last slice ends at 2π and
						// closes the ring.
						double ph1 = lon / (double)NUM * (PI * 2);
						double ph2 = (lon + 1) / (double)NUM * (PI * 2);
						MiraTo.D2Model.Roi.Point3D p1;
						MiraTo.D2Model.Roi.Point3D p2;

						// The same rim offset is used at both ends, so every quad edge runs
						// parallel to the Start-End axis.
						p1 = new MiraTo.D2Model.Roi.Point3D(Math.Cos(ph1) * m_radius, Math.Sin(ph1) * m_radius, 0);
						p1 = matrixX.Transform(p1);
						p1 = matrixZ.Transform(p1);

						p2 = new MiraTo.D2Model.Roi.Point3D(Math.Cos(ph2) * m_radius, Math.Sin(ph2) * m_radius, 0);
						p2 = matrixX.Transform(p2);
						p2 = matrixZ.Transform(p2);

						// p0, p1, p2, p3
						GL.Vertex3(m_start.X + p1.X, m_start.Y + p1.Y, m_start.Z + p1.Z);
						// Together with the preceding vertex, the corners go start+p1, start+p2,
						// end+p2, end+p1. This walks round the quad in order, so it is not drawn
						// as a bow tie.
						GL.Vertex3(m_start.X + p2.X, m_start.Y + p2.Y, m_start.Z + p2.Z);
						GL.Vertex3(m_end.X + p2.X, m_end.Y + p2.Y, m_end.Z + p2.Z);
						GL.Vertex3(m_end.X + p1.X, m_end.Y + p1.Y, m_end.Z + p1.Z);
					}
				}
				finally
				{
					// GL.End sits in finally, so an exception inside the loop cannot leave GL
					// between Begin and End.
					GL.End();
				}
			}
			finally
			{
				// Only Blend is restored here. The BlendFunc, ColorMaterial, polygon mode and
				// strict color light set above stay as they are for whatever draws next.
				if ((d3viewOpenGL.Flags & 4) != 0)
				{
					GL.Disable(EnableCap.Blend);
				}
			}
		}

		#endregion
	}
}

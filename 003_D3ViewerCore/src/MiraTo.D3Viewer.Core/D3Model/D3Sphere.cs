/*
 * Draws a sphere of Radius around Center as a grid of Slices by Stacks quads, with a unit normal
 * given for each corner. Alpha decides the shading path. Below 1, the color is set with GL.Color4
 * and strict color light is turned on, and blending is used only if bit 4 of the renderer's Flags
 * is also set. At 1, the color goes through SetMaterialColor and strict color light is turned off.
 * The setters keep Slices and Stacks at 1 or more and Alpha within 0..1, so the nested loops
 * always emit at least one quad.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using OpenTK.Graphics.OpenGL;
using MiraTo.D3Viewer.Core.Utility;

namespace MiraTo.D3Viewer.Core.D3Model
{
	/// <summary>
	/// 球を表現するクラスです。
	/// </summary>
	public class D3Sphere : D3ModelBase
	{
		#region フィールド

		/// <summary>フィールドです。</summary>
		private IRenderer m_renderer = null;

		/// <summary>プロパティです。</summary>
		private MiraTo.D2Model.Roi.Point3D m_center = default(MiraTo.D2Model.Roi.Point3D);

		/// <summary>プロパティです。</summary>
		private Color m_color = default(Color);

		/// <summary>プロパティです。</summary>
		private double m_radius = default(double);

		/// <summary>プロパティです。</summary>
		private double m_alpha = default(double);

		/// <summary>プロパティです。</summary>
		private int m_slices = default(int);

		/// <summary>プロパティです。</summary>
		private int m_stacks = default(int);

		#endregion

		#region コンストラクタ

		/// <summary>
		/// D3Sphere クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="renderer">レンダラのインスタンス。</param>
		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		public D3Sphere(IRenderer renderer)
		{
			// Defaults are a white, opaque sphere of radius 0.03 at the origin, with 10 slices and
			// 10 stacks.
			m_renderer = renderer;
			m_center = new MiraTo.D2Model.Roi.Point3D(0, 0, 0);
			m_color = Color.White;
			m_radius = 0.03;
			m_alpha = 1.0;
			m_slices = 10;
			m_stacks = 10;
		}

		#endregion

		#region 公開プロパティ

		/// <summary>
		/// 端点を取得もしくは設定します。
		/// </summary>
		public MiraTo.D2Model.Roi.Point3D Center
		{
			get { return m_center; }
			set { m_center = value; }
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
				// Both bounds are inclusive. Alpha 1 selects the opaque path in Render, and any
				// value below 1 selects the translucent path.
				if (value < 0 || 1 < value)
				{
					throw new ArgumentOutOfRangeException();
				}
				m_alpha = value;
			}
		}

		/// <summary>スライス数を取得もしくは設定します。</summary>
		/// <remarks>デフォルト値は10です。</remarks>
		/// <exception cref="ArgumentOutOfRangeException">1未満の値が与えられたとき。</exception>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public int Slices
		{
			get { return m_slices; }
			set
			{
				// Zero or negative values throw, so the loop in Render runs at least once per
				// dimension.
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException();
				}
				m_slices = value;
			}
		}

		/// <summary>スタック数を取得もしくは設定します。</summary>
		/// <remarks>デフォルト値は10です。</remarks>
		/// <exception cref="ArgumentOutOfRangeException">1未満の値が与えられたとき。</exception>
		public int Stacks
		{
			get { return m_stacks; }
			set
			{
				// The same rule as Slices applies here: values below 1 throw.
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException();
				}
				m_stacks = value;
			}
		}

		#endregion

		#region 公開メソッド

		/// <summary>
		/// 描画を行います。
		/// </summary>
		public override void Render()
		{
			// Translucent spheres use strict color light and opaque ones do not. Render does not
			// reset this setting when it returns.
			if (m_alpha < 1)
			{
				m_renderer.EnableStrictColorLight(true);
			}
			else
			{
				m_renderer.EnableStrictColorLight(false);
			}

			D3ViewOpenGL d3viewOpenGL = (D3ViewOpenGL)m_renderer;
			GL.Enable(EnableCap.ColorMaterial);
			GL.Disable(EnableCap.Texture2D);
			GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
			// Blending needs both bit 4 of Flags and a translucent alpha. The result is kept in a
			// local so the finally block disables Blend only when it was enabled here.
			bool blendEnabled = ((d3viewOpenGL.Flags & 4) != 0 && m_alpha < 1);
			if (blendEnabled)
			{
				// アルファブレンドを有効
				GL.Enable(EnableCap.Blend);
				GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
			}
			// Color4 carries the alpha, so Color (255, 0, 0) with alpha 0.5 gives (1, 0, 0, 0.5).
			// The opaque path passes the Color to SetMaterialColor instead.
			if (m_alpha < 1)
			{
				GL.Color4(m_color.R / 255.0, m_color.G / 255.0, m_color.B / 255.0, m_alpha);
			}
			else
			{
				m_renderer.SetMaterialColor(m_color);
			}
			try
			{
				GL.Begin(BeginMode.Quads);
				try
				{
					const double PI = Math.PI;
					double phiStart = -PI / 2;
					double phiEnd = PI / 2;
					double thetaStart = 0;
					double thetaEnd = PI * 2;
					// lat steps the angle over 0 to 2π in Slices steps, and lon steps over -π/2 to
					// π/2 in Stacks steps. With 10 of each, one quad spans 36 by 18 degrees.
					for (int lat = 0; lat < m_slices; lat++)
					{
						for (int lon = 0; lon < m_stacks; lon++)
						{
							int lat2 = lat + 1;
							int lon2 = lon + 1;
							double ph11 = thetaStart + lat / (double)m_slices * (thetaEnd - thetaStart);
							double ph12 = thetaStart + lat2 / (double)m_slices * (thetaEnd - thetaStart);
							double th11 = phiStart + lon / (double)m_stacks * (phiEnd - phiStart);
							double th12 = phiStart + lon2 / (double)m_stacks * (phiEnd - phiStart);
							MiraTo.D2Model.Roi.Point3D position;
							MiraTo.D2Model.Roi.Point3D position2;
							MiraTo.D2Model.Roi.Point3D normal;

							// p0
							position = D3Utility.AngleToPosition(th11, ph11, m_radius);
							// position is the offset from the center given by AngleToPosition, and
							// position2 places that offset in the scene.
							position2 = new MiraTo.D2Model.Roi.Point3D(m_center.X + position.X, m_center.Y + position.Y, m_center.Z + position.Z);
							// The normal is the offset negated and then scaled to length 1, so an
							// offset of (0, 0, 0.03) gives (0, 0, -1). Each corner gets its normal
							// before its vertex, as GL uses the current normal.
							normal = new MiraTo.D2Model.Roi.Point3D(-position.X, -position.Y, -position.Z);
							normal.Normalize();
							GL.Normal3(normal.X, normal.Y, normal.Z);
							GL.Vertex3(position2.X, position2.Y, position2.Z);

							// p1
							position = D3Utility.AngleToPosition(th12, ph11, m_radius);
							// p1 advances the first angle argument. p2 advances both, and p3 only
							// the second, so the four corners walk round the quad in order.
							position2 = new MiraTo.D2Model.Roi.Point3D(m_center.X + position.X, m_center.Y + position.Y, m_center.Z + position.Z);
							normal = new MiraTo.D2Model.Roi.Point3D(-position.X, -position.Y, -position.Z);
							normal.Normalize();
							GL.Normal3(normal.X, normal.Y, normal.Z);
							GL.Vertex3(position2.X, position2.Y, position2.Z);

							// p2
							position = D3Utility.AngleToPosition(th12, ph12, m_radius);
							position2 = new MiraTo.D2Model.Roi.Point3D(m_center.X + position.X, m_center.Y + position.Y, m_center.Z + position.Z);
							normal = new MiraTo.D2Model.Roi.Point3D(-position.X, -position.Y, -position.Z);
							normal.Normalize();
							GL.Normal3(normal.X, normal.Y, normal.Z);
							GL.Vertex3(position2.X, position2.Y, position2.Z);

							// p3
							position = D3Utility.AngleToPosition(th11, ph12, m_radius);
							position2 = new MiraTo.D2Model.Roi.Point3D(m_center.X + position.X, m_center.Y + position.Y, m_center.Z + position.Z);
							normal = new MiraTo.D2Model.Roi.Point3D(-position.X, -position.Y, -position.Z);
							normal.Normalize();
							GL.Normal3(normal.X, normal.Y, normal.Z);
							GL.Vertex3(position2.X, position2.Y, position2.Z);
						}
					}
				}
				finally
				{
					// GL.End sits in finally, so an exception during vertex generation still
					// closes the Quads batch.
					GL.End();
				}
			}
			finally
			{
				// アルファブレンドを無効
				if (blendEnabled)
				{
					// Only Blend is restored here. ColorMaterial, the polygon mode and the strict
					// color light setting from above stay as they are for the next model.
					GL.Disable(EnableCap.Blend);
				}
			}
		}
		#endregion
	}
}

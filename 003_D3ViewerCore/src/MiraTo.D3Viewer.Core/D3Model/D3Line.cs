/*
 * Draws a LineRoi, given in image pixels, as a line lying on the 3D surface. Render splits the
 * segment into 200 pieces. For each piece, SetLineVertex looks up the interpolated surface vertex
 * at both pixel ends, lifts them by a small Z offset and emits them as one GL line, so the line
 * follows the terrain. A piece with an empty vertex at either end is skipped, which leaves a gap.
 * Width, color and an optional dotted stipple are set before drawing and reset in a finally block.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MiraTo.D3Viewer.Core.D3Model
{
	using MiraTo.D2Model.Roi;
	using MiraTo.D3Viewer.Core.Utility;
	using OpenTK.Graphics.OpenGL;

	/// <summary>
	/// 線を表現するクラスです。
	/// </summary>
	public class D3Line : D3ModelBase
	{
		#region 定数

		/// <summary>
		/// 線の分割数です。
		/// </summary>
		private const int LineDivideCount = 200;

		/// <summary>
		/// 線のオフセット値です。
		/// </summary>
		private static double LineOffset = 0.02;

		#endregion

		#region フィールド

		/// <summary>
		/// フィールドです。
		/// </summary>
		private IRenderer m_renderer = null;

		/// <summary>フィールドです。</summary>
		private D3ViewerData m_data = null;

		/// <summary>プロパティです。</summary>
		private LineRoi m_roi = default(LineRoi);

		/// <summary>プロパティです。</summary>
		private Color m_color = default(Color);

		/// <summary>プロパティです。</summary>
		private float m_width = default(float);

		/// <summary>プロパティです。</summary>
		private bool m_dotted = default(bool);

		#endregion

		#region コンストラクタ

		/// <summary>
		/// D3Line クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="renderer">レンダラのインスタンス。</param>
		/// <param name="data">データクラスのインスタンス。</param>
		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		public D3Line(IRenderer renderer, D3ViewerData data)
		{
			// Defaults are white, width 1 and solid. Roi stays at its default until set, and
			// Render skips an empty Roi.
			m_renderer = renderer;
			m_data = data;
			m_color = Color.White;
			m_width = 1;
			m_dotted = false;
		}
		#endregion

		#region 公開プロパティ

		/// <summary>
		/// 線の位置情報を取得もしくは設定します。
		/// </summary>
		public LineRoi Roi
		{
			get { return m_roi; }
			set { m_roi = value; }
		}

		/// <summary>
		/// 線の色を取得もしくは設定します。
		/// </summary>
		public Color Color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		/// <summary>
		/// 線の幅を取得もしくは設定を行います。
		/// </summary>
		public float Width
		{
			get { return m_width; }
			set { m_width = value; }
		}

		/// <summary>
		/// 点線の有効を取得もしくは設定を行います。
		/// </summary>
		public bool Dotted
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_dotted; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_dotted = value; }
		}

		#endregion

		#region 非公開メソッド

		/// <summary>
		/// 線の頂点を設定します。
		/// </summary>
		/// <param name="start">始点。</param>
		/// <param name="end">終点。</param>
		/// <param name="lineOffset">線のZ方向のオフセット位置。</param>
		private void SetLineVertex(Point start, Point end, double lineOffset)
		{
			D3ViewOpenGL d3View = (D3ViewOpenGL)m_renderer;
			// The lookups take pixel coordinates. If either end has no surface vertex, neither
			// vertex is emitted, so the vertices still pair up for GL Lines.
			MiraTo.D2Model.Roi.Point3D startPosition = d3View.Vertices.GetInterpolatedVertex(start.X, start.Y);
			MiraTo.D2Model.Roi.Point3D endPosition = d3View.Vertices.GetInterpolatedVertex(end.X, end.Y);
			if (startPosition.IsEmpty == false && endPosition.IsEmpty == false)
			{
				// The offset is added in model Z, before the Z scale that Render pushes onto the
				// matrix.
				startPosition.Z += lineOffset;
				endPosition.Z += lineOffset;
				m_renderer.SetVertex(startPosition);
				m_renderer.SetVertex(endPosition);
			}
		}

		#endregion

		#region 描画

		/// <summary>
		/// 面の上に Roi の線を引きます (点線も可)。
		/// </summary>
		public override void Render()
		{
			if (m_roi.IsEmpty)
			{
				return;
			}
			D3ViewOpenGL d3View = (D3ViewOpenGL)m_renderer;
			m_renderer.EnableStrictColorLight(true);
			GL.Disable(EnableCap.Texture2D);
			GL.LineWidth(m_width);
			if (m_dotted)
			{
				GL.Enable(EnableCap.LineStipple);
				// Pattern 0x0F0F with factor 1 alternates four drawn pixels and four skipped
				// pixels along the line.
				GL.LineStipple(1, 0x0F0F);
			}
			GL.PushMatrix();
			// Surface Z is scaled on the matrix stack rather than per vertex. PopMatrix in the
			// finally block undoes the scale.
			GL.Scale(1.0, 1.0, d3View.DisplayRatioZ);
			m_renderer.SetMaterialColor(m_color);
			GL.Begin(BeginMode.Lines);
			try
			{
				// Dividing by the ratio cancels the Z scale, so the lift on screen stays 0.02. A
				// ratio of 4 gives 0.005, which scales back to 0.02. A ratio of 0 gets no offset
				// at all.
				double offset = (d3View.DisplayRatioZ != 0) ? LineOffset / d3View.DisplayRatioZ : 0;
				Point previous = m_roi.Start;
				for (int i = 1; i <= LineDivideCount; i++)
				{
					// This is integer math with the multiply before the divide, so each point
					// lands on a whole pixel. Start X 0, end X 100 and i 3 give 300/200 = 1.
					// Consecutive points can be equal, which gives zero-length pieces.
					Point next = new Point(
						m_roi.Start.X + (m_roi.End.X - m_roi.Start.X) * i / LineDivideCount,
						m_roi.Start.Y + (m_roi.End.Y - m_roi.Start.Y) * i / LineDivideCount);
					SetLineVertex(previous, next, offset);
					previous = next;
				}
			}
			finally
			{
				GL.End();
				GL.PopMatrix();
				// Stipple is disabled whether or not it was enabled, and the width goes back to 1.
				GL.Disable(EnableCap.LineStipple);
				GL.LineWidth(1f);
				m_renderer.EnableStrictColorLight(false);
			}
		}

		#endregion
	}
}

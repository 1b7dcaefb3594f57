/*
 * Common drawing for line shapes: Draw builds a pen whose width is divided by the transform's
 * scale so lines keep their on-screen thickness. It applies the dash style and passes the pen to
 * DrawLines, which subclasses override to draw their geometry.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Model.Drawing
{
	public class D2LineBase : ID2Model
	{
		private bool enabled = true;
		private Color color = Color.White;
		private float width = 1;
		private DashStyle dashStyle;
		private float[] dashPattern;

		public D2LineBase()
		{
		}

		#region ID2Model メンバ

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
		/// <summary>
		/// 線分の色
		/// </summary>
		public Color Color
		{
			get { return color; }
			set { color = value; }
		}
		/// <summary>
		/// 線分の太さ
		/// </summary>
		public float Width
		{
			get { return width; }
			set { width = value; }
		}
		public DashStyle DashStyle
		{
			get { return dashStyle; }
			set { dashStyle = value; }
		}
		public float[] DashPattern
		{
			get { return dashPattern; }
			set { dashPattern = value; }
		}

		public void Draw(Graphics g, Rectangle clipRect)
		{
			// Color.Empty turns the shape off; Enabled is not checked here.
			if (Color == Color.Empty)
			{
				return;
			}

			Matrix matrix = g.Transform;
			float widthModifier = Math.Max(1f / matrix.Elements[0], 1f / matrix.Elements[3]);
			matrix.Dispose();
			using (Pen pen = new Pen(Color, Width * widthModifier))
			{
				pen.DashStyle = dashStyle;
				// DashPattern is applied only with DashStyle.Custom and is ignored otherwise.
				if (dashStyle == DashStyle.Custom)
				{
					pen.DashPattern = dashPattern;
				}
				DrawLines(g, pen);
			}
		}

		#endregion

		protected virtual void DrawLines(Graphics g, Pen pen)
		{
		}
	}
}

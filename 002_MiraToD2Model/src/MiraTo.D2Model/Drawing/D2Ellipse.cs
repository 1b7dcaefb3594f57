/*
 * Draws an ellipse within a RectangleRoi's Bounds, with an optional fill and an outline whose
 * width stays constant on screen under zoom. Draw does not check Enabled, so the caller has to.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using MiraTo.D2Model.Roi;

namespace MiraTo.D2Model.Drawing
{
	public class D2Ellipse : ID2Model 
	{
		private bool enabled = true;
		private RectangleRoi roi;
		private Color color = Color.White;
		private Color backColor = Color.Transparent;
		private float width = 1f;

		public D2Ellipse()
		{
		}

		#region ID2Model メンバ

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
		/// <summary>
		/// 楕円の外接する長方形を表す関心領域
		/// </summary>
		public RectangleRoi Roi
		{
			get { return roi; }
			set { roi = value; }
		}
		/// <summary>
		/// 楕円の輪郭線の色
		/// </summary>
		public Color Color
		{
			get { return color; }
			set { color = value; }
		}
		/// <summary>
		/// 楕円の内部の色
		/// </summary>
		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; }
		}
		/// <summary>
		/// 楕円の輪郭線の幅
		/// </summary>
		public float Width
		{
			get { return width; }
			set { width = value; }
		}

		public void Draw(Graphics g, Rectangle clipRect)
		{
			// Transparent, the default, means no fill; a null Roi draws nothing.
			if (backColor != Color.Transparent && this.Roi != null)
			{
				using (Brush brush = new SolidBrush(backColor))
				{
					g.FillEllipse(brush, this.Roi.Bounds);
				}
			}

			// An outline in the fill colour would not show, so it is skipped.
			if (color != backColor)
			{
				Matrix matrix = g.Transform;
				// Elements[0] and [3] hold the X and Y scale; with scale 4 this gives 0.25, so a
				// Width of 1 appears one pixel wide.
				float widthModifier = Math.Max(1f / matrix.Elements[0], 1f / matrix.Elements[3]);
				matrix.Dispose();
				if (this.Roi != null)
				{
					using (Pen pen = new Pen(Color, Width * widthModifier))
					{
						g.DrawEllipse(pen, this.Roi.Bounds);
					}
				}
			}
		}

		#endregion
	}
}

/*
 * Draws a text label in a filled, framed box next to a point on the image, at a constant on-screen
 * size. Draw maps Location through the Graphics transform in effect at the call, then switches to
 * an identity transform so the text, margins and frame are measured and painted in untransformed
 * pixels. It flips or clamps the box to stay within clipRect, and a finally block puts back and
 * disposes the caller's transform even if painting throws.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Model.Drawing
{
	/// <summary>
	/// 画像上に文字を注記するクラス
	/// </summary>
	public class D2Annotation : ID2Model
	{
		private bool bEnabled = true;
		private Point ptLocation;
		private string strAnnotation = string.Empty;
		private Font font;

		private Color backColor = Color.White;
		private Color foreColor = Color.Black;
		private Color frameColor = Color.Black;

		/// <summary>
		/// Frame width and margins have no public setters; together with the measured text they fix
		/// the box size in untransformed pixels.
		/// </summary>
		private float fFrameWidth = 1.0f;// 枠の幅
		private float fLeftMargin = 2f;// 左余白
		private float fTopMargin = 1f; // 上余白
		private float fRightMargin = 2f; // 右余白
		private float fBottomMargin = 1f; // 下余白

		/// <summary>
		/// Offsets from the transformed Location to the box's top-left corner (5 right, 5 up by
		/// default); the X offset is reused, mirrored, when the box flips to the left.
		/// </summary>
		private float fCursorOffsetX = 5f; // カーソル位置から吹き出し位置までのオフセット量X
		private float fCursorOffsetY = -5f; // カーソル位置から吹き出し位置までのオフセット量Y

		public D2Annotation(Point ptLocation, string strAnnotation, Font font)
		{
			this.Location = ptLocation;
			this.Annotation = strAnnotation;
			this.Font = font;
		}

		/// <summary>
		/// 有効フラグ
		/// </summary>
		public bool Enabled
		{
			get { return bEnabled; }
			set { bEnabled = value; }
		}
		/// <summary>
		/// 描画位置
		/// </summary>
		public Point Location 
		{
			get { return ptLocation; }
			set { ptLocation = value; }
		}
		/// <summary>
		/// 吹き出しに表示する文字列
		/// </summary>
		public string Annotation
		{
			get { return strAnnotation; }
			set { strAnnotation = value; }
		}
		/// <summary>
		/// 吹き出しに表示する文字列のフォント
		/// </summary>
		public Font Font
		{
			get { return font; }
			set { font = value; }
		}
		/// <summary>
		/// 吹き出しの背景色
		/// </summary>
		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; }
		}
		/// <summary>
		/// 吹き出しに表示する文字色
		/// </summary>
		public Color ForeColor
		{
			get { return foreColor; }
			set { foreColor = value; }
		}
		/// <summary>
		/// 吹き出しの枠線色
		/// </summary>
		public Color FrameColor
		{
			get { return frameColor; }
			set { frameColor = value; }
		}
		/// <summary>
		/// 吹き出しの横方向のオフセット量
		/// </summary>
		public float CursorOffsetX
		{
			get { return fCursorOffsetX; }
			set { fCursorOffsetX = value; }
		}
		/// <summary>
		/// 吹き出しの縦方向のオフセット量
		/// </summary>
		public float CursorOffsetY
		{
			get { return fCursorOffsetY; }
			set { fCursorOffsetY = value; }
		}

		#region ID2Model メンバ

		public void Draw(Graphics g, Rectangle clipRect)
		{
			if (!Enabled)
				return;

			Matrix m = g.Transform ;
			try
			{
				// A new Matrix is identity and scaling by 1 keeps it so, which cancels any zoom or
				// pan so the label is not scaled with the image.
				Matrix mNew = new Matrix();
				mNew.Scale(1f, 1f);
				g.Transform = mNew;
				mNew.Dispose();

				// 必要な領域のサイズを求める
				SizeF strSize = g.MeasureString(strAnnotation, font);

				// Example: text measuring 50 by 14 gives a box of 1*2+2+2+50 = 56 by 1*2+1+1+14 =
				// 18.
				float fRegionWidth = fFrameWidth * 2 + fLeftMargin + fRightMargin + strSize.Width;
				float fRegionHeight = fFrameWidth * 2 + fTopMargin + fBottomMargin + strSize.Height;

				PointF[] pts = new PointF[1];
				pts[0] = new PointF(ptLocation.X, ptLocation.Y);
				// Location is in image coordinates, so it is mapped with the saved transform into
				// the coordinates used by clipRect and the box.
				m.TransformPoints( pts );
				
				// 描画位置
				float x = pts[0].X + fCursorOffsetX;
				// Example: point x 100, width 56, clipRect.Right 150: 105+56 = 161 reaches the
				// edge, so x becomes 100-56-5 = 39, then is clamped to clipRect.Left.
				if (x + fRegionWidth >= clipRect.Right)
				{
					x = pts[0].X - fRegionWidth - fCursorOffsetX;
					if (x < clipRect.Left)
						x = clipRect.Left;
				}
				float y = pts[0].Y + fCursorOffsetY;
				// Near the bottom the box sits fully above the point, without the Y offset; the
				// top clamp below runs in every case and wins if both edges are crossed.
				if (y + fRegionHeight >= clipRect.Bottom)
				{
					y = pts[0].Y - fRegionHeight;
				}
				if (y < clipRect.Top)
					y = clipRect.Top;

				RectangleF rectBox = new RectangleF( x , y , fRegionWidth , fRegionHeight );

                // 領域を塗りつぶす
				using (Brush brushBack = new SolidBrush(backColor))
				{
					g.FillRectangle(brushBack, rectBox);
				}

				// 枠
				using (Pen penFrame = new Pen(frameColor, fFrameWidth))
				{
					g.DrawRectangle(penFrame, rectBox.X, rectBox.Y, rectBox.Width, rectBox.Height);
				}
				// 文字列
				using (Brush brushFore = new SolidBrush(foreColor))
				{
					g.DrawString(strAnnotation, 
						font, 
						brushFore, 
						rectBox.X + fFrameWidth + fLeftMargin,
						rectBox.Y + fFrameWidth + fTopMargin);
				}
			}
			finally
			{
				g.Transform = m;
				m.Dispose();
			}
		}

		#endregion
	}
}

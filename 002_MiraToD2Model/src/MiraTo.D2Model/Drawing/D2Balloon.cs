/*
 * Draws a text callout whose box sits at a fixed offset from an anchor point, with a tail pointing
 * back to the anchor, at a constant on-screen size. Draw maps Location through the current
 * Graphics transform and switches to identity. It converts Data to text, sizes the box from the
 * measured text and optionally shifts it inside clipRect. It then builds a single polygon for box
 * and tail according to where the anchor lies relative to the box. The polygon is filled, outlined
 * and overlaid with text, and the box is kept for BalloonRectangle; the caller's transform is
 * restored and disposed in finally.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Model.Drawing
{
	/// <summary>
	/// 画像上に文字などのデータを吹き出し形式で表示するクラス
	/// </summary>
	public class D2Balloon : ID2Model
	{
		/// <summary>
		/// Half-width of the tail base when the anchor is directly above or below the box, as a
		/// fraction of box width; a 64-wide box gives a base from its centre minus 2 to plus 2.
		/// </summary>
		private const float DivWidth = 32f; // 文字数で割る約数
		/// <summary>
		/// Half-height of the tail base when the anchor is directly left or right; a 16-high box
		/// gives plus or minus 2 around its middle.
		/// </summary>
		private const float DivHeight = 8f; // 文字数で割る約数

		/// <summary>
		/// Used when the anchor is off a corner: the tail's second point is moved from that corner
		/// by width/16 along the horizontal edge or height/4 along the vertical edge.
		/// </summary>
		private const float DivWidth2 = 16f; // 文字数で割る約数
		private const float DivHeight2 = 4f; // 文字数で割る約数

		private bool bEnabled = true;
		private Point ptLocation;
		/// <summary>
		/// Added after Location is transformed, so this offset is in untransformed pixels and the
		/// gap to the box does not change with zoom.
		/// </summary>
		private Point ptBalloonOffset;
		private object data;
		private Font font;

		private Color backColor = Color.White;
		private Color foreColor = Color.Black;
		private Color frameColor = Color.Black;

		private float fFrameWidth = 1.0f;// 枠の幅
		private float fLeftMargin = 2f; // 左余白
		private float fTopMargin = 1f; // 上余白
		private float fRightMargin = 2f; // 右余白
		private float fBottomMargin = 1f; // 下余白
		
		/// <summary>
		/// Set only through AdjustInMonitor; false by default, in which case the box may extend
		/// past clipRect.
		/// </summary>
		private bool bAdjustInMonitor;// モニタ内で表示位置を自動調整する

		/// <summary>
		/// Box from the last Draw call that reached its end, in untransformed coordinates; Empty
		/// until then.
		/// </summary>
		private RectangleF prevRectBox = RectangleF.Empty;

		public D2Balloon(
			Point ptLocation,
			Point ptBalloonOffset,
			object data,
			Font font)
		{
			this.Location = ptLocation;
			this.BalloonOffset = ptBalloonOffset;
			this.Data = data;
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
		///吹き出しを表示する位置
		/// </summary>
		public Point Location 
		{
			get { return ptLocation; }
			set { ptLocation = value; }
		}
		/// <summary>
		///Locationから吹き出しの左上コーナーまでのオフセット量
		/// </summary>
		public Point BalloonOffset 
		{
			get { return ptBalloonOffset; }
			set { ptBalloonOffset = value; }
		}
		/// <summary>
		/// 吹き出しに表示するオブジェクト
		/// ToString()が呼ばれて文字列に変換されて表示される。
		/// </summary>
		public object Data
		{
			get { return data; }
			set { data = value; }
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
		/// 枠線幅
		/// </summary>
		public float FrameWidth
		{
			get { return fFrameWidth; }
			set 
			{ 
				if (fFrameWidth != value)
				{
					fFrameWidth = value;
				}
			}
		}
		/// <summary>
		/// 表示された吹き出しの領域
		/// </summary>
		public RectangleF BalloonRectangle
		{
			// Reflects the last draw only; changing Location, Data or Font does not update it
			// until Draw runs again.
			get { return prevRectBox; }
		}
		
		/// <summary>
		/// モニタ内で自動的に表示位置を調整するフラグ
		/// </summary>
		public bool AdjustInMonitor
		{
			set { bAdjustInMonitor = value; }
		}

		#region ID2Model メンバ

		public void Draw(Graphics g, Rectangle clipRect)
		{
			if (!Enabled)
				return;

			Matrix m = g.Transform ;
			try
			{
				// Identity transform so text, margins, frame and tail are drawn in untransformed
				// pixels regardless of zoom.
				Matrix mNew = new Matrix();
				mNew.Scale(1f, 1f);
				g.Transform = mNew;
				mNew.Dispose();

				PointF[] pts ;

				// 吹き出し基準点
				pts = new PointF[1];
				pts[0] = new PointF( ptLocation.X , ptLocation.Y );
				m.TransformPoints(pts);
				PointF pt = pts[0];

				// データを文字列に変換する
				string str = string.Empty;
				// A null Data is shown as an empty string, giving a box made of frame and margins
				// only.
				if (data != null)
				{
					str = data.ToString();
				}
				
				// 必要な領域のサイズを求める
				SizeF strSize = g.MeasureString(str, Font);

				// Example: text measuring 40 by 12 with the defaults gives a box of 1*2+2+40+2 =
				// 46 by 1*2+1+12+1 = 16.
				float fRegionWidth = fFrameWidth * 2 + fLeftMargin + strSize.Width + fRightMargin;
				float fRegionHeight = fFrameWidth * 2 + fTopMargin + strSize.Height + fBottomMargin;
				
				// 描画位置を求める
				RectangleF rectBox = new RectangleF(
                    pt.X + ptBalloonOffset.X , pt.Y + ptBalloonOffset.Y,
					fRegionWidth, fRegionHeight); 

				// モニタ内で表示位置を自動的に調整する
				if (bAdjustInMonitor)
				{
					// Each axis is shifted at most once, by the overflow amount: Left -10 against
					// clipRect.Left 0 gives fAdjust -10, moving X to 0. Left is checked before
					// Right and Top before Bottom, so only one side per axis is corrected.
					if (rectBox.Left < clipRect.Left)
					{
						float fAdjust = rectBox.Left - clipRect.Left;
						rectBox.X -= fAdjust;
					}
					else if (rectBox.Right >= clipRect.Right)
					{
						float fAdjust = rectBox.Right - clipRect.Right;
						rectBox.X -= fAdjust;
					}
					if (rectBox.Top < clipRect.Top)
					{
						float fAdjust = rectBox.Top - clipRect.Top;
						rectBox.Y -= fAdjust;
					}
					else if (rectBox.Bottom >= clipRect.Bottom)
					{
						float fAdjust = rectBox.Bottom - clipRect.Bottom;
						rectBox.Y -= fAdjust;
					}
				}

				// 吹き出しを描く
				// 描画位置の座標が吹き出し四角形の挟まれているかどうかを調べる
				//   ┏━━┓    
				//   ┃    ┃    
				//   ┗━━┛    

				// 横方向で挟まれてるか？
				bool bIncludeX = (pt.X >= rectBox.Left) && (pt.X <= rectBox.Right);
				// 縦方向で挟まれているか？
				bool bIncludeY = (pt.Y >= rectBox.Top) && (pt.Y <= rectBox.Bottom);

				// The anchor's position relative to the box picks the shape: inside both ranges
				// gives a plain rectangle, inside one range a tail from the middle of the nearer
				// edge, inside neither a tail from the nearest corner. The bounds are inclusive,
				// so an anchor exactly on an edge counts as inside.
				PointF[] ptsBox = null;

				// The anchor lies within the box, so no tail is drawn; the fifth point repeats the
				// first to close the outline.
				if (bIncludeX && bIncludeY)
				{
					//       ○
					//   ┏━┿━┓
					//   ┃  │  ┃
					//   ┗━┴━┛
					ptsBox = new PointF[5];
					int i = 0;
					ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
					ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
					ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
					ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
					ptsBox[i++] = ptsBox[0];
				}
				else if (bIncludeX && !bIncludeY)
				{
					// Anchor directly above or below: the tail base spans x1 to x2 around the
					// horizontal centre of the box, not beneath the anchor itself.
					float fXDiv = rectBox.Width / DivWidth;
					float x = (rectBox.Left + rectBox.Right) / 2f;
					float x1 = x - fXDiv;
					float x2 = x + fXDiv;
					//      │  ○
					//   ┏━┷━┓
					//   ┃    ┃
					//   ┗━━┛
					if (pt.Y > rectBox.Bottom)
					{
						// Anchor below: the path leaves the anchor, meets the bottom edge at x1,
						// runs round all four corners and returns through x2, so the tail and box
						// form one outline.
						ptsBox = new PointF[8];
						int i = 0;
						ptsBox[i++] = new PointF(pt.X, pt.Y);
						ptsBox[i++] = new PointF(x1, rectBox.Bottom);
						ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
						ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
						ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
						ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
						ptsBox[i++] = new PointF(x2, rectBox.Bottom);
						ptsBox[i++] = new PointF(pt.X, pt.Y);
					}
					//   ┏━━┓
					//		┃    ┃
					//   ┗━┯━┛
					//      │  ○
					else
					{
						// Anchor above: the same path mirrored onto the top edge, entering at x2
						// and leaving at x1.
						ptsBox = new PointF[8];
						int i = 0;
						ptsBox[i++] = new PointF(pt.X, pt.Y);
						ptsBox[i++] = new PointF(x2, rectBox.Top);
						ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
						ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
						ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
						ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
						ptsBox[i++] = new PointF(x1, rectBox.Top);
						ptsBox[i++] = new PointF(pt.X, pt.Y);
					}
				}
				else if (!bIncludeX && bIncludeY)
				{
					// Anchor directly left or right: the tail base spans y1 to y2 around the
					// vertical middle of the nearer side.
					float fYDiv = rectBox.Height / DivHeight;
					float y = (rectBox.Top + rectBox.Bottom) / 2f;
					float y1 = y - fYDiv;
					float y2 = y + fYDiv;
					//   ┏━━        ━━┓
					//　○│      │○   ┃
					//   ┗━━        ━━┛
					if (pt.X > rectBox.Right)
					{
						// Anchor right of the box: the tail meets the right side at y2 and y1.
						ptsBox = new PointF[8];
						int i = 0;
						ptsBox[i++] = new PointF(pt.X, pt.Y);
						ptsBox[i++] = new PointF(rectBox.Right, y2);
						ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
						ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
						ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
						ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
						ptsBox[i++] = new PointF(rectBox.Right, y1);
						ptsBox[i++] = new PointF(pt.X, pt.Y);
					}
					else
					{
						// Anchor left of the box: the tail meets the left side at y1 and y2.
						ptsBox = new PointF[8];
						int i = 0;
						ptsBox[i++] = new PointF(pt.X, pt.Y);
						ptsBox[i++] = new PointF(rectBox.Left, y1);
						ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
						ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
						ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
						ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
						ptsBox[i++] = new PointF(rectBox.Left, y2);
						ptsBox[i++] = new PointF(pt.X, pt.Y);
					}
				}
				else 
				{
					// Anchor is off a corner. The four branches below cover every combination of
					// left or right with above or below, so exactly one runs and the array always
					// holds seven points: anchor, five outline points, anchor.
					ptsBox = new PointF[7];
					int i = 0;
					float xDiv = rectBox.Width / DivWidth2;
					float yDiv = rectBox.Height / DivHeight2;

					ptsBox[i++] = new PointF(pt.X, pt.Y);

					if (rectBox.Right < pt.X && rectBox.Bottom < pt.Y)
					{
						//       ○
						//   ┏━━┛
						//   ┃
						//   ┗━
						float xp = pt.X - rectBox.Right;
						float yp = pt.Y - rectBox.Bottom;

						// The tail runs along the edge the anchor is farther from. Example: box
						// (0,0,32,16) with anchor (40,30) gives xp 8 < yp 14, so the tail meets
						// the bottom edge at (30,16) and the corner (32,16); otherwise it would
						// meet the right edge at (32,12).
						if (xp < yp)
						{
							ptsBox[i++] = new PointF(rectBox.Right - xDiv, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
						}
						else
						{
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom - yDiv);
						}						
					}else if (rectBox.Left > pt.X && rectBox.Bottom < pt.Y)
					{
						//	○
						//  ┗━━┓
						//	    ┃
						//	    ━┛
						float xp = rectBox.Left - pt.X;
						float yp = pt.Y - rectBox.Bottom;
						
						// Anchor below-left: the same rule at the bottom-left corner, with the
						// offset point placed last or first.
						if (xp < yp)
						{
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left + xDiv, rectBox.Bottom);
						}
						else
						{
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom - yDiv);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
						}
					}else if (rectBox.Left > pt.X && rectBox.Top > pt.Y)
					{
						//	    ━┓
						//  ┏━━┛
						//	┃
						//	○
						float xp = rectBox.Left - pt.X;
						float yp = rectBox.Top - pt.Y;
						
						// Anchor above-left: the same rule at the top-left corner.
						if (xp < yp)
						{
							ptsBox[i++] = new PointF(rectBox.Left + xDiv, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
						}
						else
						{
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top + yDiv);
						}
					}else if (rectBox.Right < pt.X && rectBox.Top > pt.Y)
					{
						//	  ┏━━
						//	  ┃
						//	━┛
						//	○
						float xp = pt.X - rectBox.Right;
						float yp = rectBox.Top - pt.Y;
						
						// Anchor above-right: the same rule at the top-right corner.
						if (xp < yp)
						{
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right - xDiv, rectBox.Top);
						}
						else
						{
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top + yDiv);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Bottom);
							ptsBox[i++] = new PointF(rectBox.Left, rectBox.Top);
							ptsBox[i++] = new PointF(rectBox.Right, rectBox.Top);
						}
					}
					
					// Closes the polygon back at the anchor.
					ptsBox[i++] = new PointF(pt.X, pt.Y);
				}

				// 吹き出し領域を塗りつぶす
				using (Brush brush = new SolidBrush(backColor))
				{
					// Filling and outlining the same point array draws box and tail as one shape
					// with one continuous border.
					g.FillPolygon(brush, ptsBox);
				}
				// 枠を描く
				using (Pen pen = new Pen(frameColor, fFrameWidth))
				{
					g.DrawPolygon(pen, ptsBox);
				}
				// 文字を描く
				using (Brush brush = new SolidBrush(foreColor))
				{
					// The text offset matches the frame and margins added into the box size.
					g.DrawString(str, 
						font,
						brush,
						rectBox.X + fFrameWidth + fLeftMargin,
						rectBox.Y + fFrameWidth + fTopMargin);
				}
				// 領域を保存する
				prevRectBox = rectBox;
			}
			finally
			{
				// Restores the caller's transform even when painting throws, so later shapes draw
				// in image coordinates.
				g.Transform = m;
				m.Dispose();
			}
		}

		#endregion
	}
}

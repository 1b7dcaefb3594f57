/*
 * Owner-draws a tab control so its tab strip shows a copy of an ancestor's background and its tabs
 * use on/off images. On each layout it looks up the background container through
 * CustomControlUtil, moves its BackgroundRedraw subscription to that container, and rebuilds a
 * cached bitmap of the parent's background in SetBackgroundImage. Resizing and the container's
 * redraw event rebuild the bitmap too. OnPaint copies the clipped part of that bitmap, fills the
 * page area with TabPageColor, then draws each tab's image, its centred text and a dotted focus
 * box. Mouse tracking keeps the hovered tab index, so hovered and selected tabs both get the on
 * image.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using MiraTo.D3Viewer.Wellatec.Resources;


namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	/// <summary>
	/// Also serves as a background container for its own children: it reports no image and
	/// TabPageColor as back color, and raises BackgroundRedraw when that color is set.
	/// </summary>
	internal class MenuTabControl : TabControl, IBackgroundImageContainer
	{
		[Browsable(false)]
		public event EventHandler BackgroundRedraw;

		private static readonly Color tabPageBorderColor = Color.DimGray;
		private static readonly Image OnImage	= CustomControlResource.Tab_On;
		private static readonly Image OffImage	= CustomControlResource.Tab_Off;

		/// <summary>
		/// Index of the tab under the pointer, or -1 when none; set by OnMouseMove and cleared by
		/// OnMouseLeave.
		/// </summary>
		private int mouseOverPage = -1;
		private Color tabPageColor = SystemColors.Control;

		/// <summary>
		/// Ancestor whose background is copied, found again on every layout; kept so its
		/// BackgroundRedraw handler can be detached later.
		/// </summary>
		private IBackgroundImageContainer backgroundImageContainer = null;
		/// <summary>
		/// Bitmap of the parent's background at this control's size; owned here, reused while the
		/// size matches and disposed in Dispose.
		/// </summary>
		private Image backgroundImage = null;
			
		public MenuTabControl()
		{
			// Owner-drawn fixed mode together with UserPaint hands all painting of tabs and page
			// area to OnPaint.
			this.DrawMode = TabDrawMode.OwnerDrawFixed;

			// 非表示でもInvalidateを呼び出せるように
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );

			// The cached bitmap is released, and the handler is detached only from a container
			// that is not yet disposed; the field is cleared either way.
			if(this.backgroundImage != null)
			{
				this.backgroundImage.Dispose();
				this.backgroundImage = null;
			}

			if(this.backgroundImageContainer != null &&
			   !((Control)this.backgroundImageContainer).IsDisposed)
			{
				this.backgroundImageContainer.BackgroundRedraw -= new EventHandler(this.backgroundImageContainer_BackgroundRedraw);
			}
			this.backgroundImageContainer = null;
		}
		#region プロパティ
		[Category("Custom"), Description("タブページの色")]
		public Color TabPageColor
		{
			get {return this.tabPageColor;}
			set 
			{
				this.tabPageColor = value;

				// Lets children that use this control as their background container repaint with
				// the new color.
				if(this.BackgroundRedraw != null)
				{
					BackgroundRedraw(this, EventArgs.Empty);
				}
			}
		}
		#endregion

		#region IBackgroundImageContainer メンバー
		[Browsable(false)]
		public Image GetBackgroundImage()
		{
			// Children get only a flat color from this control, never an image.
			return null;
		}

		[Browsable(false)]
		public Color GetBackColor()
		{
			return this.TabPageColor;
		}
		#endregion

		#region OnXXX
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			// Detaching before the lookup keeps at most one handler on the previous container,
			// since the lookup runs again on every layout and may return a different one.
			if(this.backgroundImageContainer != null)
			{
				this.backgroundImageContainer.BackgroundRedraw -= new EventHandler(this.backgroundImageContainer_BackgroundRedraw);
			}
			this.backgroundImageContainer = CustomControlUtil.GetBackgroundImageContainer(this);
			if(this.backgroundImageContainer != null)
			{
				this.backgroundImageContainer.BackgroundRedraw += new EventHandler(this.backgroundImageContainer_BackgroundRedraw);
			}
			this.SetBackgroundImage();

			// Keeps every page's BackColor equal to TabPageColor; OnPaint also corrects the
			// selected page if it differs.
			foreach(TabPage p in this.TabPages)
			{
				p.BackColor = this.tabPageColor;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Catches a selected page whose BackColor no longer matches TabPageColor since the
			// last layout.
			if(this.SelectedTab != null && this.SelectedTab.BackColor != this.tabPageColor)
			{
				this.SelectedTab.BackColor = this.tabPageColor;
			}

			if(this.backgroundImage != null)
			{
				// Source and destination are the same rectangle, which lines up because the bitmap
				// has the control's size and uses control coordinates.
				e.Graphics.DrawImage(this.backgroundImage, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
			}

			// タブページ背景塗りつぶし
			Rectangle tabRect = (this.TabCount > 0) ? this.GetTabRect(0) : Rectangle.Empty;
			// The page area starts at the bottom of tab 0. With no tabs, Rectangle.Empty has
			// Bottom 0, so the whole control is filled. Example: a tab bottom of 24 on a 300x200
			// control fills (0,24,300,176), then clipped to the update region.
			Rectangle tabPageRect = new Rectangle(0, tabRect.Bottom, this.Width, this.Height - tabRect.Bottom);
			tabPageRect.Intersect(e.ClipRectangle);
			using(SolidBrush br = new SolidBrush(this.tabPageColor))
			{
				e.Graphics.FillRectangle(br, tabPageRect);
			}

			for(int i = 0; i < this.TabPages.Count; ++i)
			{
				TabPage tabPage = this.TabPages[i];
				Rectangle rc = this.GetTabRect(i);
				// Tabs outside the update region are skipped entirely.
				if(rc.IntersectsWith(e.ClipRectangle))
				{
					// Hovered or selected tabs get the on image and the rest the off image, each
					// stretched to the tab rectangle.
					if(i == this.mouseOverPage || tabPage == this.SelectedTab)
					{
						e.Graphics.DrawImage(OnImage, rc);
					}
					else
					{
						e.Graphics.DrawImage(OffImage, rc);
					}

					// 文字描画
					using(StringFormat sf = new StringFormat())
					{
						sf.Alignment = StringAlignment.Center;
						sf.LineAlignment = StringAlignment.Center;
						using(SolidBrush br = new SolidBrush(tabPage.ForeColor))
						{
							// Text is centred both ways in the tab rectangle, using the page's own
							// Font and ForeColor.
							e.Graphics.DrawString(tabPage.Text, tabPage.Font, br, rc, sf);
						}
					}
				}
			}
					
			// フォーカス枠
			if(this.Focused && this.SelectedIndex >= 0)
			{
				// Drawn only while the control has focus and a tab is selected. The dotted box is
				// inset 2 px on each side, e.g. a 100x24 tab gives a 96x20 box starting at
				// (Left+2, Top+2).
				Rectangle rc = this.GetTabRect(this.SelectedIndex);
				if(rc.IntersectsWith(e.ClipRectangle))
				{
					using(Pen p = new Pen(Color.Black, 1))
					{
						p.DashStyle= DashStyle.Dot;
						e.Graphics.DrawRectangle(p, rc.Left+2, rc.Top+2, rc.Width-4, rc.Height-4);
					}
				}
			}
		}
				
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// The cached background must follow the new size; SetBackgroundImage reallocates when
			// the sizes differ.
			this.SetBackgroundImage();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Hit-tests each tab in order; the first one containing the pointer wins, and -1
			// remains if none does.
			int oldMouseOverPage = this.mouseOverPage;
			this.mouseOverPage = -1;
			for(int i = 0; i < this.TabPages.Count; ++i)
			{
				if(this.GetTabRect(i).Contains(e.Location))
				{
					this.mouseOverPage = i;
					break;
				}
			}

			base.OnMouseMove(e);

			// Repaints only when the hovered tab changed; Update paints at once instead of waiting
			// for the queued paint.
			if(this.mouseOverPage != oldMouseOverPage)
			{
				this.Invalidate();
				this.Update();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Leaving the control drops the on image from whichever tab was hovered.
			int oldMouseOverPage = this.mouseOverPage;
			this.mouseOverPage = -1;

			base.OnMouseLeave(e);

			if(this.mouseOverPage != oldMouseOverPage)
			{
				this.Invalidate();
				this.Update();
			}
		}
		#endregion

		private void backgroundImageContainer_BackgroundRedraw(object sender, EventArgs e)
		{
			// Captures the parent's background again when the container reports a change, then
			// queues a repaint.
			this.SetBackgroundImage();
			this.Invalidate();
		}

		private void SetBackgroundImage()
		{
			// Nothing to capture without a container or at zero size, since a Bitmap cannot have
			// zero width or height.
			if(this.backgroundImageContainer == null || this.Width <= 0 || this.Height <= 0)
			{
				return;
			}

			Image oldImage = null;
			Image newImage = null;
			// Reuses the bitmap while its size matches. Otherwise a new one is allocated, and the
			// old one is kept so it can be disposed after the swap.
			if(this.backgroundImage == null)
			{
				newImage = new Bitmap(this.Width, this.Height);
			}
			else if(this.backgroundImage.Size != this.Size)
			{
				oldImage = this.backgroundImage;
				newImage = new Bitmap(this.Width, this.Height);
			}
			else
			{
				newImage = this.backgroundImage;
			}


			using(Graphics g = Graphics.FromImage(newImage))
			{
				// Paints the ancestor's background for this control's full area into the bitmap.
				CustomControlUtil.DrawParentBackground(g, 
					new Rectangle(0, 0, newImage.Width, newImage.Height), 
					this, 
					this.backgroundImageContainer);
			}

			if(!object.ReferenceEquals(newImage, this.backgroundImage))
			{
				this.backgroundImage = newImage;
			}

			// The old bitmap is disposed only after the field already points at its replacement.
			if(oldImage != null)
			{
				oldImage.Dispose();
			}
		}
	}
}

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MiraTo.D3Viewer.Wellatec.CustomControls {
	/// <summary>
	/// ランチャメニューでのメニューグループボックスクラス
	/// </summary>
	internal class MenuGroupBox : GroupBox {
		#region Fields

		/// <summary>
		/// ラインの色
		/// </summary>
		private static readonly Color LineColor = Color.FromArgb(110, 110, 110);

		/// <summary>
		/// テキスト色
		/// </summary>
		private static readonly Color TextColor = Color.Black;

		/// <summary>
		/// ラインの太さ
		/// </summary>
		private const int LineWidth = 2;

		/// <summary>
		/// テキストの描画オフセット
		/// </summary>
		private const int TextOffset = 24;

		/// <summary>
		/// 背景イメージ容器
		/// </summary>
		private IBackgroundImageContainer backgroundImageContainer;

		/// <summary>
		/// 背景イメージ
		/// </summary>
		private Image backgroundImage;

		#endregion

		#region Consractor

		/// <summary>
		/// Initializes a new instance of the <see cref="MenuGroupBox"/> class.
		/// </summary>
		public MenuGroupBox() {
			this.DoubleBuffered = true;
		}

		#endregion

		#region Override Event Handlers

		/// <summary>
		/// コントロールで使用されているリソースをすべて解放します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、作成されたアンマネージ リソースのみを破棄する場合は false を指定します。</param>
		protected override void Dispose(bool disposing) {
			// Base is disposed first, then the cached bitmap is released and the handler is
			// detached.
			base.Dispose(disposing);
			// バックグラウンド変更の解除
			if(this.backgroundImage != null) {
				this.backgroundImage.Dispose();
				this.backgroundImage = null;
			}
			// バックグラウンド変更の解除
			if(this.backgroundImageContainer != null &&
				!((Control)this.backgroundImageContainer).IsDisposed) {
				this.backgroundImageContainer.BackgroundRedraw -=
					new EventHandler(this.backgroundImageContainer_BackgroundRedraw);
			}
			this.backgroundImageContainer = null;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.HandleCreated"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			// バックグラウンド変更
			if(this.backgroundImageContainer != null) {
				// Detaching from the previous container first keeps a recreated handle from
				// stacking duplicate subscriptions.
				this.backgroundImageContainer.BackgroundRedraw -=
					new EventHandler(this.backgroundImageContainer_BackgroundRedraw);
			}
			// The container is looked up when the handle is created, because the parent chain is
			// in place by then.
			this.backgroundImageContainer =
				CustomControlUtil.GetBackgroundImageContainer(this);
			if(this.backgroundImageContainer != null) {
				this.backgroundImageContainer.BackgroundRedraw +=
					new EventHandler(this.backgroundImageContainer_BackgroundRedraw);
			}
			// 背景作成
			this.SetBackgroundImage();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs e) {
			// The cached image is the same size as the control, so the clip rectangle serves as
			// both source and destination. Base painting is used only while no cache exists, which
			// happens with no container or with a zero size.
			if(this.backgroundImage != null) {
				e.Graphics.DrawImage(this.backgroundImage, e.ClipRectangle,
					e.ClipRectangle, GraphicsUnit.Pixel);
			} else {
				base.OnPaint(e);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Resize"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnResize(EventArgs e) {
			// The background is rebuilt before base raises Resize, so handlers see the new image.
			this.SetBackgroundImage();
			base.OnResize(e);
		}

		/// <summary>
		/// Handles the BackgroundRedraw event of the backgroundImageContainer control.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// The <see cref="T:System.EventArgs"/> instance containing the event data.
		/// </param>
		private void backgroundImageContainer_BackgroundRedraw(
			Object sender, EventArgs e) {
			// The container's background changed, so the cached copy is rebuilt and the control
			// repaints.
			this.SetBackgroundImage();
			this.Invalidate();
		}

		/// <summary>
		/// 背景イメージの設定
		/// </summary>
		private void SetBackgroundImage() {
			// Bitmap cannot be created with a zero or negative size. In that case the previous
			// image, if any, is kept.
			if(this.backgroundImageContainer == null || this.Width <= 0 || this.Height <= 0) {
				return;
			}
			// 背景イメージを生成
			Image before = null;
			Image background = null;
			// A bitmap of matching size is reused and redrawn in place. On a size change, the old
			// bitmap is disposed only after the field points to the new one.
			if(this.backgroundImage == null) {
				background = new Bitmap(this.Width, this.Height);
			} else if(this.backgroundImage.Size != this.Size) {
				before = this.backgroundImage;
				background = new Bitmap(this.Width, this.Height);
			} else {
				background = this.backgroundImage;
			}
			using(Graphics g = Graphics.FromImage(background)) {
				// 背景の描画
				CustomControlUtil.DrawParentBackground(g,
					new Rectangle(0, 0, background.Width, background.Height),
					this, this.backgroundImageContainer);
				Rectangle backgroundImageRectangle = new Rectangle(0, 0,
					background.Width, background.Height);
				// The frame top is moved down by half the text height so the line runs through the
				// caption. For example, with a text height of 16 and a control height of 100, the
				// top is floor(0+8-2)+2 = 8 and the height is floor(100-8)-4 = 88.
				if(!String.IsNullOrEmpty(this.Text)) {
					// measure the string to see how big the box will need to be
					SizeF textSize = g.MeasureString(this.Text, this.Font);
					// create the actual bounding rectangle offset by the text
					var _border = new Rectangle(
						backgroundImageRectangle.X + 2,
						(int)Math.Floor(backgroundImageRectangle.Y + (textSize.Height / 2f) - 2) + 2,
						backgroundImageRectangle.Width - 4,
						(int)Math.Floor(backgroundImageRectangle.Height - (textSize.Height / 2f)) - 4);

					// and the text area itself
					var _textRect = new Rectangle(
						_border.X + TextOffset,
						backgroundImageRectangle.Y,
						(int)Math.Ceiling(textSize.Width),
						(int)Math.Ceiling(textSize.Height));

					// inflat the clearing rectangle so that the border doesn't overlap the text
					Rectangle _maskTextRect = new Rectangle(
						_textRect.X - 6,
						_textRect.Y,
						_textRect.Width + 12,
						_textRect.Height);

					// need a bitmap equal in size to the display rectangle
					using(Image _renderImage = new Bitmap(_maskTextRect.Width, _maskTextRect.Height)) {
						// get a graphics context for between bitmaps
						using(Graphics _g = Graphics.FromImage(_renderImage)) {
							// copy the bitmap from the destination buffer so that what gets rendered
							// after is mixed into the existing drawing. Essentially a transparent write
							_g.DrawImage(background,
								new Rectangle(0, 0, _renderImage.Width, _renderImage.Height), _maskTextRect,
							  GraphicsUnit.Pixel);
						}
						// The order matters here. The patch under the caption was saved before the
						// frame is drawn, so drawing the patch back erases the line behind the
						// text. The text is then drawn on top.
						using(var _pen = new Pen(LineColor, LineWidth)) {
							_pen.LineJoin = LineJoin.Round;
							g.DrawRectangle(_pen, _border);
						}
						// render a transparent colour
						using(new SolidBrush(Color.Transparent)) {
							// and fill in the gap so that it doesn't look like the text is sitting on a hole
							g.DrawImage(_renderImage, _maskTextRect);
						}
						using(var _brush = new SolidBrush(TextColor)) {
							g.DrawString(this.Text, this.Font, _brush, _textRect.Location);
						}
					}
				} else {
					// Without a caption, the frame is inset 2 pixels on every side.
					var _border = new Rectangle(
						backgroundImageRectangle.X + 2,
						backgroundImageRectangle.Y + 2,
						backgroundImageRectangle.Width - 4,
						backgroundImageRectangle.Height - 4);
					using(var _pen = new Pen(LineColor, LineWidth)) {
						_pen.LineJoin = LineJoin.Round;
						g.DrawRectangle(_pen, _border);
					}
				}
			}
			// The field is swapped before the old bitmap is disposed, so the field never refers to
			// a disposed image.
			if(!ReferenceEquals(background, this.backgroundImage)) {
				this.backgroundImage = background;
			}
			if(before != null) {
				before.Dispose();
			}
		}
		#endregion
	}
}

/*
 * Paints a custom button for a ButtonBase. The owner calls OnResize to lay out the foreground
 * image and text areas from the control's size, ImageAlign and TextImageRelation, and calls Draw
 * on each paint. Draw layers the parent background, then the background image stretched to the
 * control or a fill in BackColor, then the image, the text in the set colour, and a dotted focus
 * border while the control has focus. The setters only store values, so OnResize has to run after
 * the image, the margin or the size changes, before Draw uses the cached rectangles.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	/// <summary>
	/// ボタンの描画機能を提供します。
	// カスタマイズしたボタンを作る場合は、
	// このクラスのメソッドを利用します。
	/// </summary>
	/// <seealso cref="System.Windows.Forms.ButtonBase"></seealso>
	/// <seealso cref="CustomControls.Invokers.TitleButton"></seealso>
	/// <seealso cref="MiraTo.D3Viewer.Wellatec.CustomControls.Invokers.ToolBarButton"></seealso>
	internal class ButtonDrawer
	{
		#region Enum

		/// <summary>
		/// フォーカスのボーダーの有無
		/// </summary>
		public enum FocusBorderTypes
		{
			/// <summary>
			/// 対象となるフォーカスのボーダーなしを表します。
			/// </summary>
			None,
			/// <summary>
			/// テキストまたは画像のフォーカスのボーダーを表します。
			/// </summary>
			TextOrImage,
			/// <summary>
			/// ボタンのサイズにあわせたフォーカスのボーダーを表します。
			/// </summary>
			All
		}

		#endregion Enum

		#region Private Fields (8) 

		// 画像の左マージン(px)
		private const int ImageHorizontalMargin = 2;
		// テキストエリアと画像の衝突防止用のマージン(px)
		private const int ImageToTextSpan = 5;

		// 背景画像
		private Image backgroundImage;
		// 前景画像
		private Image image;
		// 前景画像の描画位置
        private Rectangle imageRect = Rectangle.Empty;
        // 前景画像マージン
        private Size imageMargin = Size.Empty;
		// コントロール
		private ButtonBase control;
		// テキストの色
		private Color textColor;
		// テキストの描画範囲
        private Rectangle textArea = Rectangle.Empty;
        // フォーカスのボーダー
		private FocusBorderTypes focusBorderType;

		#endregion Private Fields

		#region Public Constructors (1) 
		/// <summary>
		/// 描画を処理する<see cref="System.Windows.Forms.ButtonBase"></see>を指定して初期化します。
		/// </summary>
		/// <param name="_control">描画を処理するコントロール</param>
		public ButtonDrawer(ButtonBase _control)
		{
			// The control is kept rather than copied, because its size, text, font, alignments and
			// focus are read fresh at layout and paint time.
			control = _control;
		}
		#endregion Public Constructors
		#region Public Properties (7) 
		/// <summary>
		/// 背景画像を設定します。
		/// </summary>
		/// <value>背景画像を<see cref="System.Drawing.Image"></see>で指定します。</value>
		public Image BackgroundImage
		{
			set
			{
				this.backgroundImage = value;
			}
		}

		/// <summary>
		/// 前景画像を設定します。
		/// </summary>
		/// <value>前景画像を<see cref="System.Drawing.Image"></see>で指定します。</value>
		public Image Image
		{
			set
			{
				this.image = value;
			}
		}

		/// <summary>
		/// テキストの色を設定します。
		/// </summary>
		/// <value>テキストの色を<see cref="System.Drawing.Color"></see>で指定します。</value>
		public Color TextColor
		{
			set
			{
				this.textColor = value;
			}
		}

		/// <summary>
		/// フォーカスのボーダーを設定します。
		/// </summary>
		public FocusBorderTypes FocusBorderType
		{
			set
			{
				this.focusBorderType = value;
			}
		}

        /// <summary>
        /// 前景画像のマージンを設定します。
        /// </summary>
        public Size ImageMargin
        {
            set
            {
                this.imageMargin = value;
            }
        }
		#endregion Public Properties
		#region Public Methods (2) 
		/// <summary>
		/// The image rectangle is computed first because the text area is placed relative to it.
		/// With no image, the old image rectangle is left as it is and the text takes the whole
		/// control.
		/// </summary>
		public void OnResize()
		{
			if (this.image != null)
			{
				this.SetImageRect();
			}

			this.SetTextArea();
		}

		/// <summary>
		/// ボタンを描画します。
		/// </summary>
		/// <param name="g">描画先の<see cref="System.Drawing.Graphics"></see></param>
		/// <param name="clipRectangle">再描画するの範囲を、<see cref="System.Drawing.Rectangle"></see>指定します。</param>
		public void Draw(Graphics g, Rectangle clipRectangle)
		{
			// Painting always covers the full client rectangle; clipRectangle is not read.
			Rectangle rect = new Rectangle(0, 0, this.control.Width, this.control.Height);

			// 親の背景を描画
            ButtonRenderer.DrawParentBackground(g, rect, this.control);

			if (this.backgroundImage != null)
			{
				// The whole background image is scaled to fill the control, whatever its own size.
				g.DrawImage(this.backgroundImage, rect, new Rectangle(0, 0, this.backgroundImage.Width, this.backgroundImage.Height), GraphicsUnit.Pixel);
			} 
			else
			{
				using (SolidBrush sb = new SolidBrush(this.control.BackColor))
				{
					g.FillRectangle(sb, rect);
				}
			}


			if (this.image != null)
			{
				g.DrawImage(this.image, this.imageRect);
			}

			// stays null when there is no text, and DrawFocusBorder takes that as the signal to
			// frame the image instead.
			StringFormat stringFormat = null;
			try
			{
				if (!String.IsNullOrEmpty(this.control.Text))
				{
					stringFormat = CustomControlUtil.CreateStringFormat(this.control.TextAlign);
					using (SolidBrush sb = new SolidBrush(this.textColor))
					{
						g.DrawString(
							this.control.Text,
							this.control.Font,
							sb,
							this.textArea,
							stringFormat);
					}
				}

				if (this.control.Focused)
				{
					this.DrawFocusBorder(g, stringFormat);
				}
			}
			finally
			{
				if (stringFormat != null)
				{
					stringFormat.Dispose();
				}
			}
		}
		#endregion Public Methods
		#region Private Methods (3) 

		/// <summary>
		/// フォーカスのボーダーを描画します。
		/// </summary>
		private void DrawFocusBorder(Graphics g, StringFormat stringFormat)
		{
			// With TextOrImage, the text is framed when present, otherwise the image is framed if
			// one exists. All frames the whole button, and None draws nothing.
			if (this.focusBorderType == FocusBorderTypes.None)
			{
				return;
			}

			using (Pen pen = new Pen(Color.Black, 1.0f))
			{
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

				if (this.focusBorderType == FocusBorderTypes.TextOrImage)
				{
					if (stringFormat != null)
					{
						// The measured text is placed in textArea using the same alignments it was
						// drawn with, so the frame fits the text. For a 100-wide area at X 10
						// holding centred text 40 wide, x = (100 - 40) / 2 + 10 = 40.
						SizeF textSize = g.MeasureString(this.control.Text, this.control.Font, this.textArea.Size, stringFormat);
						float x = 0;
						switch (stringFormat.Alignment)
						{
							case StringAlignment.Near:
								x = this.textArea.Left;
								break;
							case StringAlignment.Far:
								x = this.textArea.Right - textSize.Width;
								break;
							case StringAlignment.Center:
								x = (this.textArea.Width - textSize.Width) / 2 + this.textArea.X;
								break;
						}

						float y = 0;
						switch (stringFormat.LineAlignment)
						{
							case StringAlignment.Near:
								y = this.textArea.Top;
								break;
							case StringAlignment.Far:
								y = this.textArea.Bottom - textSize.Height;
								break;
							case StringAlignment.Center:
								y = (this.textArea.Height - textSize.Height) / 2 + this.textArea.Y;
								break;
						}

						// The frame is widened by one pixel on every side so that its dots stay
						// off the glyphs.
						g.DrawRectangle(pen, x - 1, y - 1, textSize.Width + 2, textSize.Height + 2);
					}
					else if (this.image != null)
					{
						g.DrawRectangle(pen, imageRect.X - 1, imageRect.Y - 1, imageRect.Width + 2, imageRect.Height + 2);
					}
				}
				else
				{
					// A frame inset by one pixel from the button's edges.
					g.DrawRectangle(pen, 1, 1, control.Width - 2, control.Height - 2);
				}
			}
		}

		/// <summary>
		/// 前景画像の座標をセットします。
		/// </summary>
		private void SetImageRect()
		{
			// The image keeps its natural size; only its position depends on ImageAlign. Left and
			// right placements add the 2 px constant to the margin width, top and bottom
			// placements use the margin height, and centred axes ignore the margins. For a 100 px
			// wide control, a 16 px image and a margin width of 3 aligned right, X = 100 - (2 + 3)
			// - 16 = 79.
			Size imageSize = this.image.Size;
			this.imageRect.Size = imageSize;

			// 前景画像の座標算出（left → center → right の順）
			switch (this.control.ImageAlign)
			{
				case ContentAlignment.TopLeft:
					this.imageRect.X = ButtonDrawer.ImageHorizontalMargin + this.imageMargin.Width;
					this.imageRect.Y = this.imageMargin.Height;
					break;
				case ContentAlignment.TopCenter:
					this.imageRect.X = (this.control.Width - imageSize.Width) / 2;
					this.imageRect.Y = this.imageMargin.Height;
					break;
				case ContentAlignment.TopRight:
					this.imageRect.X = this.control.Width - (ButtonDrawer.ImageHorizontalMargin + this.imageMargin.Width) - imageSize.Width;
					this.imageRect.Y = this.imageMargin.Height;
					break;
				case ContentAlignment.MiddleLeft:
					this.imageRect.X = ButtonDrawer.ImageHorizontalMargin + this.imageMargin.Width;
					this.imageRect.Y = (this.control.Height - imageSize.Height) / 2;
					break;
				case ContentAlignment.MiddleCenter:
					this.imageRect.X = (this.control.Width - imageSize.Width) / 2;
					this.imageRect.Y = (this.control.Height - imageSize.Height) / 2;
					break;
				case ContentAlignment.MiddleRight:
					this.imageRect.X = this.control.Width - (ButtonDrawer.ImageHorizontalMargin + this.imageMargin.Width) - imageSize.Width;
					this.imageRect.Y = (this.control.Height - imageSize.Height) / 2;
					break;
				case ContentAlignment.BottomLeft:
					this.imageRect.X = ButtonDrawer.ImageHorizontalMargin + this.imageMargin.Width;
					this.imageRect.Y = this.control.Height - this.imageMargin.Height - imageSize.Height;
					break;
				case ContentAlignment.BottomCenter:
					this.imageRect.X = (this.control.Width - imageSize.Width) / 2;
					this.imageRect.Y = this.control.Height - this.imageMargin.Height - imageSize.Height;
					break;
				case ContentAlignment.BottomRight:
					this.imageRect.X = this.control.Width - (ButtonDrawer.ImageHorizontalMargin + this.imageMargin.Width) - imageSize.Width;
					this.imageRect.Y = this.control.Height - this.imageMargin.Height - imageSize.Height;
					break;
			}
		}

		/// <summary>
		/// テキスト描画エリアをセットします。
		///
		/// </summary>
		private void SetTextArea()
		{
			// Overlay, or no image, lets the text use the whole control and skips the spacing
			// rules below.
			if (this.image == null || this.control.TextImageRelation == TextImageRelation.Overlay)
			{
				this.textArea.X = 0;
				this.textArea.Y = 0;
				this.textArea.Width = this.control.Width;
				this.textArea.Height = this.control.Height;
				return;
			}

			// テキスト描画エリアの座標をセット
			switch (this.control.TextImageRelation)
			{
				case TextImageRelation.ImageAboveText:
					this.textArea.X = 0;
					// Text starts 5 px below the image and runs to the bottom edge. For an image
					// bottom of 26 in a 60 px control, Y is 31 and the height is 29.
					this.textArea.Y = imageRect.Bottom + ButtonDrawer.ImageToTextSpan;
					this.textArea.Width = this.control.Width;
					this.textArea.Height = this.control.Height - this.textArea.Y;
					break;
				case TextImageRelation.TextAboveImage:
					this.textArea.X = 0;
					this.textArea.Y = 0;
					this.textArea.Width = this.control.Width;
					// Text runs from the top edge to 5 px above the image's top.
					this.textArea.Height = imageRect.Y - ButtonDrawer.ImageToTextSpan;
					break;
				case TextImageRelation.ImageBeforeText:
					// Text starts 5 px right of the image and runs to the right edge. For an image
					// right edge of 18 in a 100 px control, X is 23 and the width is 77.
					this.textArea.X = imageRect.Right + ButtonDrawer.ImageToTextSpan;
					this.textArea.Y = 0;
					this.textArea.Width = this.control.Width - this.textArea.X;
					this.textArea.Height = this.control.Height;
					break;
				case TextImageRelation.TextBeforeImage:
					this.textArea.X = 0;
					this.textArea.Y = 0;
					// Text runs from the left edge to 5 px before the image's left side.
					this.textArea.Width = imageRect.X - ButtonDrawer.ImageToTextSpan;
					this.textArea.Height = this.control.Height;
					break;
			}
		}
		#endregion Private Methods
	}
}

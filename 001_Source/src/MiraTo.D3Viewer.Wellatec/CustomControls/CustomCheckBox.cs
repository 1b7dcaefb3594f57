/*
 * A checkbox that paints itself over its parent's background. OnPaint first fills the control with
 * the parent background. It then draws one of four shared glyph images, chosen by Enabled and
 * Checked, at the left edge and vertically centred. Next comes the Text immediately to the right
 * of the glyph, and finally a dotted focus outline when focused. The text rectangle computed for
 * drawing is reused for that outline, so the outline fits the measured text rather than the whole
 * control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec.Resources;

namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	/// <summary>
	/// チェックボックスコントロール
	/// </summary>
	internal class CustomCheckBox : CheckBox
	{
		#region 定数・静的フィールド

		/// <summary>テキスト水平方向の余白</summary>
		private const int TextHorizontalMargin = 0;
		private static readonly Image CheckImage = CustomControlResource.CheckBox_Check;
		private static readonly Image CheckDisableImage = CustomControlResource.CheckBox_Check_Disable;
		private static readonly Image UncheckImage = CustomControlResource.CheckBox_Uncheck;
		private static readonly Image UncheckDisableImage = CustomControlResource.CheckBox_Uncheck_Disable;

		/// <summary>
		/// A non-null result from GetControlImage replaces the matching resource image; otherwise
		/// the resource image stays.
		/// </summary>
		static CustomCheckBox()
		{
			var tmp = CustomControlUtil.GetControlImage("check1.png");
			if (tmp != null)
			{
				CheckImage = tmp;
			}
			tmp = CustomControlUtil.GetControlImage("check1.l.png");
			if (tmp != null)
			{
				CheckDisableImage = tmp;
			}
			tmp = CustomControlUtil.GetControlImage("check0.png");
			if (tmp != null)
			{
				UncheckImage = tmp;
			}
			tmp = CustomControlUtil.GetControlImage("check0.l.png");
			if (tmp != null)
			{
				UncheckDisableImage = tmp;
			}
		}

		#endregion

		#region インスタンスフィールド

		private ButtonMouseStatuses mouseStatus;

		#endregion

		#region インスタンス初期化

		public CustomCheckBox()
		{
			DoubleBuffered = true;
		}

		#endregion

		#region インスタンスプロパティ

		/// <summary>
		/// True exactly when Checked is true. WinForms also reports Checked for the Indeterminate
		/// state, so that state draws the checked glyph.
		/// </summary>
		private bool IsOn
		{
			get
			{
				if (Checked)
				{
					return true;
				}

				return false;
			}
		}

		#endregion

		#region イベントハンドラ

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			if ((mevent.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				mouseStatus |= ButtonMouseStatuses.ButtonDown;
			}
			base.OnMouseDown(mevent);
		}

		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			if ((mevent.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				mouseStatus &= ~ButtonMouseStatuses.ButtonDown;
			}
			base.OnMouseUp(mevent);
		}

		protected override void OnMouseEnter(EventArgs eventargs)
		{
			mouseStatus |= ButtonMouseStatuses.Over;
			base.OnMouseEnter(eventargs);
		}

		protected override void OnMouseLeave(EventArgs eventargs)
		{
			mouseStatus &= ~ButtonMouseStatuses.Over;
			base.OnMouseLeave(eventargs);
		}

		#endregion

		#region オーバーライドメソッド

		protected override void OnPaint(PaintEventArgs pevent)
		{
			var g = pevent.Graphics;
			var bounds = new Rectangle(0, 0, Width, Height);

			// 背景を描画
			RadioButtonRenderer.DrawParentBackground(g, bounds, this);

			// チェック画像を描画
			Image image;
			if (Enabled)
			{
				image = (IsOn) ? CheckImage : UncheckImage;
			}
			else
			{
				image = (IsOn) ? CheckDisableImage : UncheckDisableImage;
			}
			// Centring uses integer division: a 13-pixel image in a 20-pixel-high control gets Y =
			// (20 - 13) / 2 = 3. An image taller than the control gets a negative Y and is cut off
			// at the top.
			var imageRect = new Rectangle(0, (Height - image.Height) / 2, image.Width, image.Height);
			g.DrawImage(image, imageRect);

			// テキストを描画
			var textRect = Rectangle.Empty;
			if (!string.IsNullOrEmpty(Text))
			{
				using (var sf = CustomControlUtil.CreateStringFormat(ContentAlignment.MiddleLeft))
				{
					textRect.X = imageRect.Right;
					textRect.Y = 0;
					textRect.Width = Width - textRect.X;
					textRect.Height = Height;
					// Measuring against the width left after the glyph lets long text wrap inside
					// it.
					var textSize = g.MeasureString(Text, Font, textRect.Width, sf);
					// The rectangle is then shrunk to the measured size and centred vertically:
					// height 20 and a measured height of 15.4 give Y = floor(2.3) = 2 and Height =
					// ceil(15.4) = 16.
					textRect.Y = (int)Math.Floor((Height - textSize.Height) / 2f);
					textRect.Width = (int)Math.Ceiling(textSize.Width);
					textRect.Height = (int)Math.Ceiling(textSize.Height);

					if (Enabled)
					{
						using (var brush = new SolidBrush(ForeColor))
						{
							g.DrawString(Text, Font, brush, textRect, sf);
						}
					}
					else
					{
						using (var brush = new SolidBrush(CustomControlUtil.TextDisableColor))
						{
							g.DrawString(Text, Font, brush, textRect, sf);
						}
					}
				}
			}

			// フォーカスを描画
			if (Focused)
			{
				using (var pen = new Pen(Color.Black, 1))
				{
					pen.DashStyle = DashStyle.Dot;

					if (!string.IsNullOrEmpty(Text))
					{
						// The outline sits one pixel above the text rectangle and is one pixel
						// shorter, so it frames only the measured text.
						g.DrawRectangle(pen, textRect.Left, textRect.Top - 1, textRect.Width, textRect.Height - 1);
					}
					else if (image != null)
					{
						// Without text, the outline frames the whole control, inset by one pixel
						// on every side.
						g.DrawRectangle(pen, 1, 1, Width - 2, Height - 2);
					}
				}
			}
		}

		#endregion
	}
}

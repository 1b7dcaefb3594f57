/*
 * A launcher menu button painted through a ButtonDrawer over one of three shared background
 * images. The constructor removes the flat border and the hover and press colours, and sets a
 * transparent back colour. Handle creation sets the Off image as the Button's own BackgroundImage
 * and passes Image to the drawer. OnPaint chooses the image and text colour from Enabled and
 * mouseStatus, which the mouse overrides maintain as Over and ButtonDown flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec.Resources;

namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	/// <summary>
	/// ランチャーメニュー用のボタンコントロール
	/// </summary>
	internal class LauncherMenuButton : Button
	{
		#region 定数・静的フィールド

		private static readonly Image OnImage = CustomControlResource.Launcher_On;
		private static readonly Image OffImage = CustomControlResource.Launcher_Off;
		private static readonly Image DisableImage = CustomControlResource.Launcher_Disable;
		private static readonly Color TextOnColor = Color.White;

		/// <summary>
		/// Resource images are kept unless GetControlImage returns a replacement.
		/// </summary>
		static LauncherMenuButton()
		{
			var tmp = CustomControlUtil.GetControlImage("launcher.menu.b.png");
			if (tmp != null)
			{
				OnImage = tmp;
			}
			tmp = CustomControlUtil.GetControlImage("launcher.menu.png");
			if (tmp != null)
			{
				OffImage = tmp;
			}
			tmp = CustomControlUtil.GetControlImage("launcher.menu.l.png");
			if (tmp != null)
			{
				DisableImage = tmp;
			}
		}

		#endregion

		#region インスタンスフィールド

		private ButtonDrawer drawer;

		private ButtonMouseStatuses mouseStatus;

		#endregion

		#region インスタンス初期化

		public LauncherMenuButton()
		{
			FlatStyle = FlatStyle.Flat;
			BackColor = Color.Transparent;
			FlatAppearance.BorderSize = 0;
			FlatAppearance.MouseDownBackColor = Color.Transparent;
			FlatAppearance.MouseOverBackColor = Color.Transparent;
			BackgroundImageLayout = ImageLayout.Stretch;
			DoubleBuffered = true;

			drawer = new ButtonDrawer(this);
			drawer.FocusBorderType = ButtonDrawer.FocusBorderTypes.All;
		}

		#endregion

		#region オーバーライドメソッド

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			BackgroundImage = OffImage;
			drawer.Image = Image;
			drawer.OnResize();
		}

		protected override void OnResize(EventArgs e)
		{
			drawer.OnResize();
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			// 背景を描画
			if (!Enabled)
			{
				drawer.BackgroundImage = DisableImage;
				drawer.TextColor = CustomControlUtil.TextDisableColor;
			}
			else
			{
				// Only hover with no button held counts. Entering sets Over and shows the On
				// image; pressing the left button adds ButtonDown, so the Off image returns until
				// release.
				if (mouseStatus == ButtonMouseStatuses.Over)
				{
					drawer.BackgroundImage = OnImage;
					drawer.TextColor = TextOnColor;
				}
				else
				{
					drawer.BackgroundImage = OffImage;
					drawer.TextColor = ForeColor;
				}
			}

			drawer.Draw(pevent.Graphics, pevent.ClipRectangle);
		}

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			if ((mevent.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				// Right and middle clicks leave the flags, and so the drawn state, unchanged.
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
			// Clearing Over here means the next paint falls back to the Off image.
			mouseStatus &= ~ButtonMouseStatuses.Over;
			base.OnMouseLeave(eventargs);
		}

		#endregion
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec.Resources;

namespace MiraTo.D3Viewer.Wellatec.CustomControls {
	/// <summary>
	/// ランチャメニューのボタンクラス
	/// </summary>
	internal class MenuButton : Button {
		#region Fields

		/// <summary>
		/// オン時の画像
		/// </summary>
		private static readonly Image OnImage;

		/// <summary>
		/// オフ時の画像
		/// </summary>
		private static readonly Image OffImage;

		/// <summary>
		/// オン時のテキスト色
		/// </summary>
		private static readonly Color TextOnColor = Color.White;

		/// <summary>
		/// 画像のマージン
		/// </summary>
		private static readonly Size ImageMargin = new Size(4, 0);

		/// <summary>
		/// ボタンの描画クラス
		/// </summary>
		private ButtonDrawer drawer;

		/// <summary>
		/// マウスの状態
		/// </summary>
		private ButtonMouseStatuses mouseStatus;

		#endregion

		#region static Constractor

		/// <summary>
		/// Initializes the <see cref="MenuButton"/> class.
		/// </summary>
		static MenuButton() {
			// Built-in images are assigned first, so both fields stay non-null when no custom
			// image is found. A non-null result from GetControlImage replaces the default.
			OnImage = CustomControlResource.MenuButton_On;
			OffImage = CustomControlResource.MenuButton_Off;
			// 個別処理設定があるかどうか調べる
			Image onImage = CustomControlUtil.GetControlImage("main.menu.png");
			if(onImage != null) {
				OnImage = onImage;
			}
			Image offImage = CustomControlUtil.GetControlImage("main.menu.l.png");
			if(offImage != null) {
				OffImage = offImage;
			}
		}

		#endregion

		#region Consractor

		/// <summary>
		/// Initializes a new instance of the <see cref="MenuButton"/> class.
		/// </summary>
		public MenuButton() {
			this.FlatStyle = FlatStyle.Flat;
			this.BackgroundImageLayout = ImageLayout.Stretch;
			// Transparent back colors keep the flat style from painting its own hover or press
			// highlight over the background image.
			this.BackColor = Color.Transparent;
			this.FlatAppearance.BorderSize = 0;
			this.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.DoubleBuffered = true;
			this.drawer = new ButtonDrawer(this);
			this.drawer.FocusBorderType = ButtonDrawer.FocusBorderTypes.TextOrImage;
			this.drawer.ImageMargin = ImageMargin;
		}

		#endregion

		#region Override Event Handlers

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.HandleCreated"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			// 初期状態の背景
			this.BackgroundImage = OffImage;
			// 画像
			this.drawer.Image = this.Image;
			// リサイズ
			this.drawer.OnResize();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Resize"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnResize(EventArgs e) {
			// The drawer updates its layout before base.OnResize raises Resize to subscribers.
			this.drawer.OnResize();
			base.OnResize(e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
		/// </summary>
		/// <param name="pevent">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs pevent) {
			// A disabled button uses the base painting instead of the drawer, so the background
			// images and text colors are not applied.
			if(!this.Enabled) {
				// 強制的な設定なので、ドロワーを使わない
				base.OnPaint(pevent);
				return;
			}
			// mouseStatus is a flag set, so this exact match fails while the left button is held
			// (Over | ButtonDown). A pressed button is therefore drawn with the off image and
			// ForeColor.
			if(this.mouseStatus == ButtonMouseStatuses.Over) {
				// Mouse on
				this.drawer.BackgroundImage = OnImage;
				this.drawer.TextColor = TextOnColor;
			} else {
				// Mouse out
				this.drawer.BackgroundImage = OffImage;
				this.drawer.TextColor = this.ForeColor;
			}
			this.drawer.Draw(pevent.Graphics, pevent.ClipRectangle);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.OnMouseDown"/> event.
		/// </summary>
		/// <param name="mevent">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseDown(MouseEventArgs mevent) {
			// Only the left button sets or clears ButtonDown. The mask test still matches when
			// other buttons are pressed at the same time.
			if((mevent.Button & MouseButtons.Left) == MouseButtons.Left) {
				this.mouseStatus |= ButtonMouseStatuses.ButtonDown;
			}
			base.OnMouseDown(mevent);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.OnMouseUp"/> event.
		/// </summary>
		/// <param name="mevent">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseUp(MouseEventArgs mevent) {
			if((mevent.Button & MouseButtons.Left) == MouseButtons.Left) {
				this.mouseStatus &= ~ButtonMouseStatuses.ButtonDown;
			}
			base.OnMouseUp(mevent);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseEnter"/> event.
		/// </summary>
		/// <param name="eventargs">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnMouseEnter(EventArgs eventargs) {
			this.mouseStatus |= ButtonMouseStatuses.Over;
			base.OnMouseEnter(eventargs);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseLeave"/> event.
		/// </summary>
		/// <param name="eventargs">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnMouseLeave(EventArgs eventargs) {
			this.mouseStatus &= ~ButtonMouseStatuses.Over;
			base.OnMouseLeave(eventargs);
		}

		#endregion
	}
}

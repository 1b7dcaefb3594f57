using System;
using System.Drawing;
using System.Windows.Forms;

namespace MiraTo.D3Viewer.Wellatec.CustomControls {
	/// <summary>
	/// 上部MENUのチェックボックス
	/// </summary>
	internal class LauncherMenuCheckBox : CheckBox {
		#region Fields

		/// <summary>
		/// On時の背景画像
		/// </summary>
		private static readonly Image OnImage;

		/// <summary>
		/// Off時の背景画像
		/// </summary>
		private static readonly Image OffImage;

		/// <summary>
		/// Disable時の背景画像
		/// </summary>
		private static readonly Image DisableImage;

		/// <summary>
		/// On時のテキストカラー
		/// </summary>
		private static readonly Color TextOnColor = Color.White;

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
		/// Initializes the <see cref="LauncherMenuCheckBox"/> class.
		/// </summary>
		static LauncherMenuCheckBox() {
			// Embedded resources are assigned first, so each field has an image even when no
			// replacement is found.
			OnImage = Resources.CustomControlResource.Launcher_On;
			OffImage = Resources.CustomControlResource.Launcher_Off;
			DisableImage = Resources.CustomControlResource.Launcher_Disable;
			// 個別処理設定があるかどうか調べる
			Image onImage = CustomControlUtil.GetControlImage("launcher.menu.b.png");
			if(onImage != null) {
				OnImage = onImage;
			}
			Image offImage = CustomControlUtil.GetControlImage("launcher.menu.png");
			if(offImage != null) {
				OffImage = offImage;
			}
			Image disableImage = CustomControlUtil.GetControlImage("launcher.menu.l.png");
			if(disableImage != null) {
				DisableImage = disableImage;
			}
		}

		#endregion

		#region Constractor

		/// <summary>
		/// Initializes a new instance of the <see cref="LauncherMenuCheckBox"/> class.
		/// </summary>
		public LauncherMenuCheckBox() {
			this.FlatStyle = FlatStyle.Flat;
			this.BackColor = Color.Transparent;
			this.FlatAppearance.BorderSize = 0;
			this.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.BackgroundImageLayout = ImageLayout.Stretch;
			this.DoubleBuffered = true;
			// Created in the constructor because OnResize can run before the handle exists.
			this.drawer = new ButtonDrawer(this);
			this.drawer.FocusBorderType = ButtonDrawer.FocusBorderTypes.All;
		}

		#endregion

		#region Override Event Handlers

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.HandleCreated"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnHandleCreated(EventArgs e) {
			// Base runs first so the handle exists before the images and the drawer are set up.
			base.OnHandleCreated(e);
			// 背景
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
			// The drawer recalculates its layout before base raises Resize.
			this.drawer.OnResize();
			base.OnResize(e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
		/// </summary>
		/// <param name="pevent">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs pevent) {
			// ここに入った時点で可視状態、つまりHaveに考慮が入っている
			// Checked・Enable・mouseStatusに合わせて画像切り替え
			if(this.Enabled == false) { // Enable=false
				// Disabled takes precedence over both Checked and hover.
				this.drawer.BackgroundImage = DisableImage;
				this.drawer.TextColor = CustomControlUtil.TextDisableColor;
			} else if(this.Checked == true || (this.mouseStatus & ButtonMouseStatuses.Over) == ButtonMouseStatuses.Over) {
				// Checked=true or mouse on, ボタン押していないかどうかは
				// 見ない, つまり押しているときも強調する
				this.drawer.BackgroundImage = OnImage;
				this.drawer.TextColor = TextOnColor;
			} else {
				// Checked=false and mouse out
				this.drawer.BackgroundImage = OffImage;
				this.drawer.TextColor = this.ForeColor;
			}
			// The drawer paints with the clip rectangle supplied for this paint.
			this.drawer.Draw(pevent.Graphics, pevent.ClipRectangle);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.OnMouseDown"/> event.
		/// </summary>
		/// <param name="mevent">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseDown(MouseEventArgs mevent) {
			// ButtonDown follows only the left button; the paint logic here does not read it.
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
			// Over is set on enter and cleared on leave, independently of ButtonDown.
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

using System;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec.Resources;

namespace MiraTo.D3Viewer.Wellatec.CustomControls {
	/// <summary>
	/// Button that represents a measurement sub menu button
	/// </summary>
	internal class MeasurementMenuButton : Button {
		#region Fields

		/// <summary>
		/// On状態の画像
		/// </summary>
		private static readonly Image OnImage;

		/// <summary>
		/// Off状態の画像
		/// </summary>
		private static readonly Image OffImage;

		/// <summary>
		/// Disable状態の画像
		/// </summary>
		private static readonly Image DisableImage;

		/// <summary>
		/// On状態のテキスト色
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

		/// <summary>
		/// 選択状態かどうか
		/// </summary>
		private bool isSelected;

		/// <summary>
		/// 無効状態かどうか
		/// </summary>
		private bool isDisabled;

		#endregion

		#region static Constractor

		/// <summary>
		/// Initializes the <see cref="MeasurementMenuButton"/> class.
		/// </summary>
		static MeasurementMenuButton() {
			// The built-in resource images are the defaults. Each one is replaced only when
			// GetControlImage returns a non-null image for its file name. Because this is a static
			// constructor, it runs once and every instance shares these images.
			OnImage = CustomControlResource.SubMenuButton_On;
			OffImage = CustomControlResource.SubMenuButton_Off;
			DisableImage = CustomControlResource.SubMenuButton_Disable;
			// 個別処理設定があるかどうか調べる
			Image onImage = CustomControlUtil.GetControlImage("sub.menu3.b.png");
			if(onImage != null) {
				OnImage = onImage;
			}
			Image offImage = CustomControlUtil.GetControlImage("sub.menu3.png");
			if(offImage != null) {
				OffImage = offImage;
			}
			Image disableImage = CustomControlUtil.GetControlImage("sub.menu3.l.png");
			if(disableImage != null) {
				DisableImage = disableImage;
			}
		}

		#endregion

		#region Constractor

		/// <summary>
		/// Initializes a new instance of the <see cref="MeasurementMenuButton"/> class.
		/// </summary>
		public MeasurementMenuButton() {
			// A flat style, a zero border and transparent mouse-over and mouse-down colours stop
			// the base Button from painting its own highlight over the drawer's images.
			this.FlatStyle = FlatStyle.Flat;
			this.BackgroundImageLayout = ImageLayout.Stretch;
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

		#region Public Properties

		/// <summary>
		/// 選択状態かどうかを示す値を取得または設定します。
		/// </summary>
		public bool IsSelected {
			get {
				return this.isSelected;
			}
			set {
				// The control repaints only on a real change, so setting the same value costs
				// nothing.
				if(this.isSelected != value) {
					this.isSelected = value;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// 無効状態かどうかを示す値を取得または設定します。
		/// </summary>
		public bool IsDisabled {
			get {
				return this.isDisabled;
			}
			set {
				this.isDisabled = value;
				// A change to Enabled is left to trigger the repaint. An explicit Invalidate is
				// needed only when Enabled already matches. Setting Enabled to false elsewhere
				// does not set IsDisabled, and OnPaint reads only IsDisabled.
				if(this.isDisabled && this.Enabled) {
					this.Enabled = false;
				} else if(!this.isDisabled && !this.Enabled) {
					this.Enabled = true;
				} else {
					this.Invalidate();
				}
			}
		}

		#endregion

		#region Override Event Handlers

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.HandleCreated"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			// The drawer reads Image only here, so an Image assigned after the handle exists is
			// not passed to the drawer by this method.
			this.BackgroundImage = OffImage;
			this.drawer.Image = this.Image;
			this.drawer.OnResize();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Resize"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnResize(EventArgs e) {
			// The drawer layout is updated before base raises Resize, so handlers already see the
			// new layout.
			this.drawer.OnResize();
			base.OnResize(e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
		/// </summary>
		/// <param name="pevent">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs pevent) {
			// 無効状態かどうか
			if(this.IsDisabled) {
				// Disabled takes priority over selected and hover. Hover counts only when
				// mouseStatus equals Over exactly. While the left button is held
				// (Over|ButtonDown), an unselected button shows the Off image.
				this.drawer.BackgroundImage = DisableImage;
				this.drawer.TextColor = CustomControlUtil.TextDisableColor;
			} else if(this.IsSelected || this.mouseStatus == ButtonMouseStatuses.Over) {
				this.drawer.BackgroundImage = OnImage;
				this.drawer.TextColor = TextOnColor;
			} else {
				this.drawer.BackgroundImage = OffImage;
				this.drawer.TextColor = this.ForeColor;
			}
			// Base painting is never called, so the drawer paints the whole button.
			this.drawer.Draw(pevent.Graphics, pevent.ClipRectangle);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.OnMouseDown"/> event.
		/// </summary>
		/// <param name="mevent">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseDown(MouseEventArgs mevent) {
			// Only the left button is tracked. The flags are combined bitwise, so Over and
			// ButtonDown can be set together.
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
			// The flag is set before the base call, so any repaint it triggers already sees the
			// hover state.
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

/*
 * A trackbar painted here with user painting turned on. It reads its position and range from the
 * native control through window messages. On handle creation it subscribes to the nearest
 * IBackgroundImageContainer ancestor and caches a bitmap of the parent background behind the
 * control. Resizing and that container's BackgroundRedraw event rebuild the cache, and Dispose
 * frees it and unsubscribes. Painting draws the cache, a gradient bar and the slider image, and
 * forces a full repaint whenever the value has moved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using MiraTo.D3Viewer.Wellatec.Resources;

namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	/// <summary>
	/// トラックバーコントロール
	/// </summary>
	internal class CustomTrackBar : TrackBar
	{
		#region 定数・静的フィールド

		/// <summary>現在の位置を取得するメッセージ</summary>
		private const uint TBM_GETPOS = 1024;
		/// <summary>選択可能な最小値を取得するメッセージ</summary>
		private const uint TBM_GETRANGEMIN = 1025;
		/// <summary>選択可能な最大値を取得するメッセージ</summary>
		private const uint TBM_GETRANGEMAX = 1026;
		/// <summary>描画マージン</summary>
		private const int DrawingMargin = 2;
		/// <summary>バーの幅</summary>
		private const int BarWidth = 3;
		/// <summary>バーの始点カラー</summary>
		private static readonly Color BarStartColor = Color.FromArgb(150, 150, 150);
		/// <summary>バーの終点カラー</summary>
		private static readonly Color BarEndColor = Color.FromArgb(90, 90, 90);
		private static readonly Image ButtonImage = CustomControlResource.SliderButton;
		private static readonly Image ButtonDisableImage = CustomControlResource.SliderButton_Disable;

		static CustomTrackBar()
		{
			var tmp = CustomControlUtil.GetControlImage("slider.button.png");
			if (tmp != null)
			{
				ButtonImage = tmp;
			}
		}

		#endregion

		#region インスタンスフィールド

		/// <summary>
		/// Kept so the BackgroundRedraw subscription can be removed on handle recreation and in
		/// Dispose.
		/// </summary>
		private IBackgroundImageContainer backgroundImageContainer;
		private Image backgroundImage;
		/// <summary>
		/// The native position seen at the last paint; a mismatch triggers a full repaint.
		/// </summary>
		private int beforeValue;

		#endregion

		#region インスタンス初期化

		public CustomTrackBar()
		{
			SetStyle(ControlStyles.UserPaint, true);
		}

		#endregion

		#region インスタンスメソッド

		/// <summary>
		/// 使用しているリソースを解放する
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true。破棄しない場合は false。</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (backgroundImage != null)
			{
				// リソースを解放する
				backgroundImage.Dispose();
				backgroundImage = null;
			}
			// イベントハンドラを破棄
			if (backgroundImageContainer != null && !((Control)backgroundImageContainer).IsDisposed)
			{
				backgroundImageContainer.BackgroundRedraw -= new EventHandler(backgroundImageContainer_BackgroundRedraw);
			}
			backgroundImageContainer = null;
		}

		#endregion

		#region オーバーライドメソッド

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			// 背景画像があるコントロール（コントロールがない場合はnull）
			if (backgroundImageContainer != null)
			{
				// The handle can be recreated, so any subscription from an earlier creation is
				// removed first, to avoid attaching twice.
				backgroundImageContainer.BackgroundRedraw -= new EventHandler(backgroundImageContainer_BackgroundRedraw);
			}
			this.backgroundImageContainer = CustomControlUtil.GetBackgroundImageContainer(this);
			if (backgroundImageContainer != null)
			{
				// 背景を再描画するイベントを取得
				backgroundImageContainer.BackgroundRedraw += new EventHandler(backgroundImageContainer_BackgroundRedraw);
			}
			// 背景を作成
			SetBackgroundImage();
			// Seeding with the current Value stops the first paint from forcing a redraw.
			beforeValue = Value;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The position and range come from the native control through SendMessage.
			var value = User32.SendMessage(Handle, TBM_GETPOS, 0, 0);
			if (beforeValue != value)
			{
				// 値が変わった場合は全体を再描画する
				beforeValue = value;
				// Invalidate followed by Update repaints the whole control immediately. That
				// nested paint sees a matching value and draws, and this partial paint is dropped,
				// so the old slider area is covered as well.
				Invalidate();
				Update();
				return;
			}
			var minValue = User32.SendMessage(Handle, TBM_GETRANGEMIN, 0, 0);
			var maxValue = User32.SendMessage(Handle, TBM_GETRANGEMAX, 0, 0);
			Draw(e.Graphics, e.ClipRectangle, value, minValue, maxValue);
		}

		protected override void OnResize(EventArgs e)
		{
			SetBackgroundImage();
			base.OnResize(e);
		}

		private void backgroundImageContainer_BackgroundRedraw(object sender, EventArgs e)
		{
			SetBackgroundImage();
			Invalidate();
		}

		#endregion

		/// <summary>
		/// 親コントロールの背景色を元に、背景画像を作ります
		/// </summary>
		private void SetBackgroundImage()
		{
			// Without a container, the cache stays null and Draw fills with BackColor instead.
			if (backgroundImageContainer == null || Width <= 0 || Height <= 0)
			{
				// 背景色を取得できる親コントロールが無い場合、大きさが無い場合は何もしない
				return;
			}

			Image oldImg = null;
			Image img = null;
			// A bitmap of matching size is reused and redrawn in place. Going from 100x30 to
			// 120x30 allocates a new bitmap, and the old one is disposed after the swap.
			if (backgroundImage == null)
			{
				img = new Bitmap(Width, Height);
			}
			else if (backgroundImage.Size != Size)
			{
				// サイズが異なる場合はImageオブジェクトを生成しなおす
				oldImg = backgroundImage;
				img = new Bitmap(Width, Height);
			}
			else
			{
				// サイズが一緒ならそのまま使う
				img = backgroundImage;
			}

			using (var g = Graphics.FromImage(img))
			{
				CustomControlUtil.DrawParentBackground(g, new Rectangle(0, 0, img.Width, img.Height), this, backgroundImageContainer);
			}
			if (img != backgroundImage)
			{
				backgroundImage = img;
			}
			if (oldImg != null)
			{
				oldImg.Dispose();
			}
		}

		/// <summary>
		/// スライドバーを描画
		/// </summary>
		/// <param name="g">Graphicsオブジェクト</param>
		/// <param name="rectClip">描画依頼を受けたエリア</param>
		private void Draw(Graphics g, Rectangle rectClip, int value, int minValue, int maxValue)
		{
			var bounds = new Rectangle(0, 0, Width, Height);

			// 背景を描画
			if (backgroundImage != null)
			{
				g.DrawImage(backgroundImage, 0, 0);
			}
			else
			{
				// 背景画像が無い場合は塗りつぶしで
				using (var brush = new SolidBrush(BackColor))
				{
					g.FillRectangle(brush, bounds);
				}
			}

			var imgSlider = Enabled ? ButtonImage : ButtonDisableImage;
			// Half the slider size, rounded down, centres the image on a point: a 10x12 image
			// gives 5 and 6.
			var offsetX = (int)Math.Floor(imgSlider.Width / 2d);
			var offsetY = (int)Math.Floor(imgSlider.Height / 2d);
			if (Orientation == Orientation.Horizontal)
			{
				var offset = DrawingMargin + offsetY + 1;
				// The bar is inset by the margin plus half the slider, so the slider centre stays
				// on it. Width 100 gives left 2 + 5 = 7, width 100 - 4 - 10 = 86, and top 2 + 6 +
				// 1 = 9.
				var rectBar = new Rectangle(DrawingMargin + offsetX, offset, bounds.Width - DrawingMargin * 2 - imgSlider.Width, BarWidth);
				var barCenter = rectBar.Top + rectBar.Height / 2;
				var rate = (double)(value - minValue) / (double)(maxValue - minValue);
				// Value 30 in the range 0..100 gives rate 0.3 and sliderX = round(86 * 0.3 + 7) =
				// round(32.8) = 33, so the 10-pixel image is drawn from x 28.
				var sliderX = (int)Math.Round(rectBar.Width * rate + rectBar.Left, 0, System.MidpointRounding.AwayFromZero);

				// バーを描画
				using (var br = new LinearGradientBrush(rectBar, BarStartColor, BarEndColor, LinearGradientMode.Horizontal))
				{
					g.FillRectangle(br, rectBar);
				}
				using (var br = new SolidBrush(BarStartColor))
				{
					// Paints the bar's leftmost column solid in the start colour.
					g.FillRectangle(br, new Rectangle(rectBar.Left, rectBar.Top, 1, rectBar.Height));
				}
				// スライダーを描画
				g.DrawImage(imgSlider, sliderX - offsetX, barCenter - offsetY);
			}
			else
			{
				var offset = DrawingMargin + offsetX + 1;
				var rectBar = new Rectangle(offset, DrawingMargin + offsetY, BarWidth, bounds.Height - DrawingMargin * 2 - imgSlider.Height);
				var barCenter = rectBar.Left + rectBar.Width / 2;
				var rate = (double)(value - minValue) / (double)(maxValue - minValue);
				// Y grows downward, so Minimum sits at the top of the bar and Maximum at the
				// bottom.
				var sliderY = (int)Math.Round(rectBar.Height * rate + rectBar.Top, 0, System.MidpointRounding.AwayFromZero);

				// バーを描画
				using (var br = new LinearGradientBrush(rectBar, BarStartColor, BarEndColor, LinearGradientMode.Vertical))
				{
					g.FillRectangle(br, rectBar);
				}
				// スライダーを描画
				g.DrawImage(imgSlider, barCenter - offsetX, sliderY - offsetY);

				// VisualStyleが有効な状態ならば、目盛も描画
				if (TrackBarRenderer.IsSupported)
				{
					var tickBounds = new Rectangle(rectBar.X + rectBar.Width + 15, rectBar.Y, Bounds.Width, Bounds.Height);
					// The range span plus two, for example 12 for a range of 0..10.
					var ticks = Math.Abs(Minimum - Maximum) + 2;
					TrackBarRenderer.DrawVerticalTicks(g, tickBounds, ticks, System.Windows.Forms.VisualStyles.EdgeStyle.Sunken);
				}
			}
		}
	}
}

/*
 * Shared drawing helpers for the custom controls. GetBackgroundImageContainer walks up the parent
 * chain to the nearest IBackgroundImageContainer. DrawParentBackground then copies the matching
 * region of that container's background image into a target, or fills the container's back colour.
 * It uses GetParentRect to add up the Location offsets between the control and the container.
 * CreateStringFormat turns a ContentAlignment into a StringFormat, and SetContainerBackgroundImage
 * gives a container a freshly drawn gradient background.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	/// <summary>
	/// カスタムコントロールのユーティリティ機能を提供します
	/// </summary>
	internal static class CustomControlUtil
	{
		/// <summary>テキスト無効時の前景色</summary>
		public static readonly Color TextDisableColor = Color.FromArgb(80, 80, 80);

		/// <summary>
		/// 部品用画像を取得します。
		/// 差し替え用の画像はないため、常にnullを返します
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		/// <returns>Imageオブジェクト（取得できない場合はnull）</returns>
		public static Image GetControlImage(string fileName)
		{
			return null;
		}

		/// <summary>
		/// StringFormatオブジェクトを生成します。
		/// </summary>
		/// <param name="alignment">StringFormatオブジェクトのAlignmentとLineAlignmentにセットする値</param>
		/// <returns>StringFormatオブジェクト</returns>
		public static StringFormat CreateStringFormat(ContentAlignment alignment)
		{
			// StringFormat is disposable and the caller owns it; the controls here wrap it in
			// using.
			var sf = new StringFormat();

			// The horizontal part goes to Alignment and the vertical part to LineAlignment: Left
			// and Top map to Near, Center and Middle to Center, Right and Bottom to Far. A value
			// outside the nine cases keeps the default Near/Near.
			switch (alignment)
			{
				case ContentAlignment.TopLeft:
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Near;
					break;
				case ContentAlignment.TopCenter:
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Near;
					break;
				case ContentAlignment.TopRight:
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Near;
					break;
				case ContentAlignment.MiddleLeft:
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Center;
					break;
				case ContentAlignment.MiddleCenter:
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Center;
					break;
				case ContentAlignment.MiddleRight:
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Center;
					break;
				case ContentAlignment.BottomLeft:
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Far;
					break;
				case ContentAlignment.BottomCenter:
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Far;
					break;
				case ContentAlignment.BottomRight:
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Far;
					break;
			}

			return sf;
		}

		/// <summary>
		/// コントロールが所属する背景画像をもつコントロールを取得します
		/// </summary>
		/// <remarks>
		/// 所属する背景画像をもつコントロールがなかった場合はnullを返します
		/// </remarks>
		public static IBackgroundImageContainer GetBackgroundImageContainer(Control control)
		{
			// Recursion stops at the first ancestor implementing the interface, or at a control
			// with no parent. Only ancestors are tested, never the control itself.
			if (control.Parent == null)
			{
				return null;
			}
			else if (control.Parent is IBackgroundImageContainer)
			{
				return (IBackgroundImageContainer)control.Parent;
			}
			else
			{
				return GetBackgroundImageContainer(control.Parent);
			}
		}

		/// <summary>
		/// 親コントロールのの背景画像を元に、当該コントロールの背景を描画します
		/// </summary>
		/// <param name="g">Graphicsオブジェクト</param>
		/// <param name="bounds">描画位置</param>
		/// <param name="control">当該コントロール</param>
		/// <param name="parentControl">親コントロール</param>
		/// <remarks>
		/// 親コントロールの背景画像を使って背景色を描画するため、
		/// 背景画像が設定されていなかった場合は親コントロールの背景色を塗りつぶしに使います
		/// </remarks>
		public static void DrawParentBackground(Graphics g, Rectangle bounds, Control control, IBackgroundImageContainer parentControl)
		{
			// A control without a parent draws nothing and leaves the target untouched.
			if (control.Parent == null)
			{
				return;
			}

			// parentControl must also be a Control, otherwise this cast throws.
			var c = (Control)parentControl;
			var img = parentControl.GetBackgroundImage();
			if (img == null)
			{
				// 背景画像がない場合は単色で塗りつぶす
				using (var br = new SolidBrush(parentControl.GetBackColor()))
				{
					g.FillRectangle(br, bounds);
				}
			}
			else
			{
				// 親コントロールの背景画像から該当部分を描画する
				var parentRect = bounds;
				// The source rectangle is bounds shifted by every Location from the control up to
				// the container. For example, bounds (0,0,50,20) for a control at (10,5) inside a
				// panel at (20,30) in the container give (30,35,50,20) in the image.
				GetParentRect(c, control, ref parentRect);
				// Source and destination have the same size, so the region is copied without
				// scaling.
				g.DrawImage(img, bounds, parentRect, GraphicsUnit.Pixel);
			}
		}

		/// <summary>
		/// コントロール階層をさかのぼって引数のコントロールの描画に使うRectangleを取得します
		/// </summary>
		/// <remarks>
		/// 各階層のコントロールの位置を加算して親コントロール上の矩形を求めます
		/// 描画エリアを算出する階層の終端が引数の親コントルールになるため、
		/// 引数parentControlに親コントロールを指定しない場合は
		/// 取得したRectangleとparentControlの実際に描画されている矩形が一致しないことがあります
		/// </remarks>
		private static void GetParentRect(Control parentControl, Control control, ref Rectangle rect)
		{
			// If parentControl is not an ancestor, the walk stops at the root, and the result then
			// holds offsets relative to the top-level control.
			if (control.Parent == null)
			{
				return;
			}
			// The offset is added before the parent check, so the last Location added is that of
			// the child sitting directly inside parentControl.
			rect.Offset(control.Location);
			if (control.Parent == parentControl)
			{
				return;
			}

			GetParentRect(parentControl, control.Parent, ref rect);
		}

		/// <summary>
		/// コンテナコントロールの背景画像を作成し、コントロールにセットします
		/// </summary>
		/// <param name="control">コンテナコントロール</param>
		/// <remarks>
		/// 引数のコントロールのサイズに合わせて背景画像を生成するため
		/// 既に背景に画像が設定してあった場合は新しく設定した背景画像に置き換わります
		/// 背景画像が設定されていた場合、既存の画像はDisposeされます
		/// </remarks>
		/// <remarks>背景画像はグレーから明るいグレーへの縦方向のグラデーション</remarks>
		public static void SetContainerBackgroundImage(Control control)
		{
			// A zero or negative size would make the Bitmap constructor throw, so such a control
			// keeps its current image.
			if (control.Width <= 0 || control.Height <= 0)
			{
				return;
			}

			var oldImg = control.BackgroundImage;
			var img = new Bitmap(control.Width, control.Height);
			using (var g = Graphics.FromImage(img))
			{
				var rectangle = new Rectangle(0, 0, img.Width, img.Height);
				var top = Color.FromArgb(148, 148, 148);
				var bottom = Color.FromArgb(245, 245, 245);
				using (var br = new LinearGradientBrush(rectangle, top, bottom, LinearGradientMode.Vertical))
				{
					g.FillRectangle(br, rectangle);
				}
			}

			// The new image is assigned before the old one is disposed, so the control never holds
			// a disposed image.
			control.BackgroundImage = img;
			if (oldImg != null)
			{
				oldImg.Dispose();
			}
		}
	}
}

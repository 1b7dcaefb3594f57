using System;
using System.Drawing;

namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	/// <summary>
	/// 子コントロールに背景 (画像または色) を提供するコンテナ
	/// </summary>
	internal interface IBackgroundImageContainer
	{
		/// <summary>
		/// 背景を描き直す必要ができたときに発生する
		/// </summary>
		event EventHandler BackgroundRedraw;

		/// <summary>
		/// May return null; callers then fill with GetBackColor.
		/// </summary>
		Image GetBackgroundImage();

		/// <summary>
		/// Used only when there is no background image.
		/// </summary>
		Color GetBackColor();
	}
}

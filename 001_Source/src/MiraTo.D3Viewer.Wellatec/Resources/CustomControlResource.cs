/*
 * Supplies the images that custom controls draw for each state (on, off, disabled, checked,
 * unchecked) as blank bitmaps of fixed sizes. Every property builds a new Bitmap on each get, so
 * each read allocates and callers receive separate instances whose disposal is theirs.
 */
using System.Drawing;

namespace MiraTo.D3Viewer.Wellatec.Resources
{
	/// <summary>
	/// カスタムコントロールが描く画像。
	/// 画像はまだないため、どれもコントロールに合った大きさの空白の画像です。
	/// </summary>
	internal static class CustomControlResource
	{
		/// <summary>
		/// Sizes follow the control kind: 80x24 for standard buttons and tabs, 16x16 for check and
		/// radio glyphs, 64x64 for launchers.
		/// </summary>
		internal static Image StandardButton_On { get { return Blank(80, 24); } }
		internal static Image StandardButton_Off { get { return Blank(80, 24); } }
		internal static Image StandardButton_Disable { get { return Blank(80, 24); } }

		internal static Image CheckBox_Check { get { return Blank(16, 16); } }
		internal static Image CheckBox_Check_Disable { get { return Blank(16, 16); } }
		internal static Image CheckBox_Uncheck { get { return Blank(16, 16); } }
		internal static Image CheckBox_Uncheck_Disable { get { return Blank(16, 16); } }

		internal static Image Radio_Check { get { return Blank(16, 16); } }
		internal static Image Radio_Check_Disable { get { return Blank(16, 16); } }
		internal static Image Radio_Uncheck { get { return Blank(16, 16); } }
		internal static Image Radio_Uncheck_Disable { get { return Blank(16, 16); } }

		internal static Image SliderButton { get { return Blank(11, 21); } }
		internal static Image SliderButton_Disable { get { return Blank(11, 21); } }

		internal static Image Launcher_On { get { return Blank(64, 64); } }
		internal static Image Launcher_Off { get { return Blank(64, 64); } }
		internal static Image Launcher_Disable { get { return Blank(64, 64); } }

		internal static Image Tab_On { get { return Blank(80, 24); } }
		internal static Image Tab_Off { get { return Blank(80, 24); } }

		internal static Image SubMenuButton_On { get { return Blank(120, 28); } }
		internal static Image SubMenuButton_Off { get { return Blank(120, 28); } }
		internal static Image SubMenuButton_Disable { get { return Blank(120, 28); } }

		internal static Image MenuButton_On { get { return Blank(120, 32); } }
		internal static Image MenuButton_Off { get { return Blank(120, 32); } }

		/// <summary>
		/// new Bitmap(width, height) is 32bpp ARGB with every pixel zero, which is fully
		/// transparent, so drawing it leaves the background visible.
		/// </summary>
		private static Image Blank(int width, int height)
		{
			return new Bitmap(width, height);
		}
	}
}

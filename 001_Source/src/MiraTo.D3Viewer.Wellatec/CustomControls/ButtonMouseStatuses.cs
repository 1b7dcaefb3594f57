/*
 * Bit flags for the mouse state over a button; Over and ButtonDown can be set together.
 */
using System;

namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	/// <summary>
	/// ボタン上のマウスの状態
	/// </summary>
	[Flags]
	internal enum ButtonMouseStatuses
	{
		None = 0,
		Over = 1,
		ButtonDown = 2
	}
}

/*
 * Exposes the Win32 SendMessage function from user32.dll through P/Invoke, for sending a window
 * message straight to a handle.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	/// <summary>
	/// user32.dll の関数
	/// </summary>
	internal static class User32
	{
		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);
	}
}

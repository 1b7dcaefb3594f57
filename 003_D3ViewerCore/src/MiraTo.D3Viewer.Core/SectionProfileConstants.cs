/*
 * Holds the screen-pixel tolerance used by the section profile line hit test.
 */
namespace MiraTo.D3Viewer.Core
{
	#region SectionProfileConstants
	internal class SectionProfileConstants
	{
		#region 定数
		/// <summary>
		/// オン判定範囲です。
		/// </summary>
		public const int OnLineMargin = 5;
		#endregion 定数
	}
	#endregion SectionProfileConstants
}

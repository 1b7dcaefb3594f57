/*
 * Lazily creates one ResourceManager for this assembly's Messages resources and reads strings from
 * it, either through named properties or by key through MessageResource.
 */
using System.Resources;

namespace MiraTo.D3Viewer.Wellatec.Resources
{
	/// <summary>
	/// メッセージ (Messages.resx) の文字列
	/// </summary>
	internal static class Messages
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					// The base name must match the embedded resource's namespace path; GetString
					// uses the current UI culture and returns null for an unknown key.
					resourceManager = new ResourceManager("MiraTo.D3Viewer.Wellatec.Resources.Messages", typeof(Messages).Assembly);
				}
				return resourceManager;
			}
		}

		internal static string ErrMultiBoot { get { return ResourceManager.GetString("ErrMultiBoot"); } }
		internal static string ErrNotSupportedFile { get { return ResourceManager.GetString("ErrNotSupportedFile"); } }
		internal static string ErrNotFoundFile { get { return ResourceManager.GetString("ErrNotFoundFile"); } }
		internal static string ErrLoadFile { get { return ResourceManager.GetString("ErrLoadFile"); } }
		internal static string ErrCopyBitmap { get { return ResourceManager.GetString("ErrCopyBitmap"); } }
	}

	/// <summary>
	/// キーでメッセージを取得する
	/// </summary>
	internal static class MessageResource
	{
		public static string GetMessage(string key)
		{
			return Messages.ResourceManager.GetString(key);
		}
	}
}

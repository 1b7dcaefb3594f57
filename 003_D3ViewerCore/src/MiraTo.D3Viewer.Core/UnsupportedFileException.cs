/*
 * Exception that carries the file name, and optionally a version string, for a file that is not in
 * a supported format. The two-argument constructor leaves Version null, and the parameterless one
 * leaves both values null.
 */
using System;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>指定されたファイルが未サポート形式であることを示す例外です。</summary>
	public class UnsupportedFileException : Exception
	{
		/// <summary>指定されたファイル名。</summary>
		private string m_strFileName;
		/// <summary>指定されたファイルのバージョン。</summary>
		private string m_strVersion;

		/// <summary>コンストラクタ。</summary>
		public UnsupportedFileException(string strMessage, string strFileName, string strVersion)
			: base(strMessage)
		{
			m_strFileName = strFileName;
			m_strVersion = strVersion;
		}
		/// <summary>コンストラクタ。</summary>
		public UnsupportedFileException(string strMessage, string strFileName)
			: base(strMessage)
		{
			m_strFileName = strFileName;
			m_strVersion = null;
		}
		/// <summary>コンストラクタ。</summary>
		public UnsupportedFileException()
			: base()
		{
		}
		/// <summary>指定されたファイル名を取得する。</summary>
		public string FileName
		{
			get { return m_strFileName; }
		}
		/// <summary>指定されたファイルのバージョンを取得する。</summary>
		public string Version
		{
			get { return m_strVersion; }
		}
	}
}

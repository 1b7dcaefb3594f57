/*
 * Carries a D3ViewerApplicationChangedData object to handlers of an application data change event;
 * the value is fixed at construction and can only be read afterwards.
 */
using System;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// アプリケーションデータ変更イベントの引数を提供するクラス
	/// </summary>
	public class D3ViewerApplicationDataChangedEventArgs : EventArgs
	{		
		/// <summary>
		/// Assigned only in the constructor; a null argument is stored as given.
		/// </summary>
		D3ViewerApplicationChangedData m_changedData;
		
		/// <summary>
		/// D3ViewerApplicationDataChangedEventArgsのコンストラクタ
		/// </summary>
		/// <param name="changedData">変更データ</param>
		public D3ViewerApplicationDataChangedEventArgs(			
			D3ViewerApplicationChangedData changedData
			)
		{
			m_changedData = changedData;
		}
		
		/// <summary>
		/// 変更データを取得する
		/// </summary>
		public D3ViewerApplicationChangedData ChangedData
		{
			get
			{
				return m_changedData;
			}			
		}
	}
}

using System;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// TdrFileFormat関連の付加情報を格納するクラスです。
	/// </summary>
	public class TdrFormatDependentData : IFormatDependentData
	{
		#region Enum
		/// <summary>
		/// ３Ｄ計測データの属性を定義します。
		/// </summary>
		public enum D3DataStatus
		{
			/// <summary>
			/// 計測データは単品計測 NG品でした。
			/// </summary>
			HandyMeasureNG = 1,
			/// <summary>
			/// 計測データは単品計測 良品でした。
			/// </summary>
			HandyMeasureOK = 2,
			/// <summary>
			/// 計測データは多数個計測です。
			/// </summary>
			Multi = 0
		}
		#endregion Enum

		#region フィールド
		/// <summary>
		/// 計測データの属性です。
		/// </summary>
		private D3DataStatus m_enmD3Status;
		/// <summary>
		/// 計測データのノイズリダクション情報です。
		/// </summary>
		private bool m_bCanReduceNoise;
		/// <summary>
		/// 生データの高さ情報を画像として格納した「Dib」画像です。
		/// </summary>
		private Dib m_srcHeightData;
		/// <summary>
		/// 生データのＺ較正値です。
		/// </summary>
		private double m_dSrcZCalib;
		/// <summary>
		/// フォーカスパワーのバイト配列です。
		/// </summary>
		private byte[] m_focusPower;
		#endregion フィールド

		#region コンストラクタ
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public TdrFormatDependentData()
		{
			// Multi has the value 0, so a new instance has the same status as
			// default(D3DataStatus).
			m_enmD3Status		= D3DataStatus.Multi;
			m_bCanReduceNoise	= false;
			m_srcHeightData		= null;
			m_dSrcZCalib		= 0.0;
			m_focusPower		= null;
		}
		#endregion コンストラクタ

		#region プロパティ
		/// <summary>
		///計測データの属性
		/// </summary>
		public D3DataStatus DataStatus
		{
			get{ return m_enmD3Status; }
			set{ m_enmD3Status = value; }
		}
		/// <summary>
		///計測データのノイズリダクション情報
		/// </summary>
		public bool CanReduceNoise
		{
			get{ return m_bCanReduceNoise; }
			set{ m_bCanReduceNoise = value; }
		}
		/// <summary>
		///生データの高さ情報
		/// </summary>
		public Dib SourceHeightData
		{
			get{ return m_srcHeightData; }
			set{ m_srcHeightData = value; }
		}
		/// <summary>
		///生データのＺ較正値
		/// </summary>
		public double SourceZCalibration
		{
			get{ return m_dSrcZCalib; }
			set{ m_dSrcZCalib = value; }
		}
		/// <summary>
		///フォーカスパワーのバイト配列
		/// </summary>
		public byte[] FocusPower
		{
			get{ return m_focusPower; }
			set{ m_focusPower = value; }
		}
		#endregion プロパティ
		
		#region 継承されたメソッド
		/// <summary>
		/// オブジェクトのコピーを作成します。
		/// </summary>
		/// <returns>新しいオブジェクトです。</returns>
		public virtual object Clone()
		{
			TdrFormatDependentData nd = new TdrFormatDependentData();
			nd.m_enmD3Status		= m_enmD3Status;
			nd.m_bCanReduceNoise	= m_bCanReduceNoise;
			// The copy gets the result of Dib.Clone, not this reference. A null Dib stays null in
			// the copy.
			if( m_srcHeightData != null )
			{
				nd.m_srcHeightData	= (Dib)m_srcHeightData.Clone();
			}
			nd.m_dSrcZCalib			= m_dSrcZCalib;
			if( m_focusPower != null)
			{
				byte[] ret = new byte[ m_focusPower.Length ];
				nd.m_focusPower = ret;
				// The copy gets its own array of equal length, so writes to one array do not show
				// in the other. An empty array yields an empty copy.
				Array.Copy( m_focusPower, ret, ret.Length );
			}
			return nd;
		}

		/// <summary>
		/// オブジェクトを破棄します。
		/// </summary>
		public virtual void Dispose()
		{
			// Only the height Dib is released. The field keeps its reference, so SourceHeightData
			// must not be used after Dispose.
			if( m_srcHeightData != null )
			{
				m_srcHeightData.Dispose();
			}
		}
		#endregion 継承されたメソッド
	}
}

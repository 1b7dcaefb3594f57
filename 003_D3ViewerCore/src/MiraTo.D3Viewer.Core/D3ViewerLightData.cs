/*
 * Holds whether lighting is used and the light direction, which defaults to straight above. The
 * direction changes only through SetPosition, which raises a single Change for all three values.
 * Clone builds a new instance, so handlers are not copied.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// 3Dビューワのライトデータを格納するクラス
	/// </summary>
	public class D3ViewerLightData : ICloneable
	{
		private bool m_enabled;
		private double m_x;
		private double m_y;
		private double m_z;

		public event EventHandler Change;

		public D3ViewerLightData()
		{
			// 真上から (D3Utility.AngleToPosition の向き: 上は Z が負)
			m_enabled = true;
			m_x = 0.0;
			m_y = 0.0;
			// Render passes these values to GL with w set to 0, so they act as a direction, not a
			// point.
			m_z = -1.0;
		}

		/// <summary>
		/// ライトを使うかどうか
		/// </summary>
		public bool Enabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_enabled; }
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_enabled = value;
				FireChange();
			}
		}

		/// <summary>
		/// ライトの位置(方向)
		/// </summary>
		public double X
		{
			get { return m_x; }
		}

		public double Y
		{
			get { return m_y; }
		}

		public double Z
		{
			get { return m_z; }
		}

		public void SetPosition(double x, double y, double z)
		{
			m_x = x;
			m_y = y;
			m_z = z;
			FireChange();
		}

		public virtual object Clone()
		{
			D3ViewerLightData lightData = new D3ViewerLightData();
			lightData.m_enabled = m_enabled;
			lightData.m_x = m_x;
			lightData.m_y = m_y;
			lightData.m_z = m_z;
			return lightData;
		}

		private void FireChange()
		{
			if (Change != null) Change(this, EventArgs.Empty);
		}
	}
}

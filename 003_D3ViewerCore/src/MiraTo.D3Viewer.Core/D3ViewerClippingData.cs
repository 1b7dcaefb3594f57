/*
 * Holds an XY clipping rectangle, given by two corner values per axis, and a height range, each
 * axis with its own on/off flag. Every setter raises Change even when the value does not change.
 * Min and Max sort the corners, so X1 may exceed X2. The height range starts at 0..65535.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// 3Dビューワのクリッピング(XY範囲と高さ範囲)データを格納するクラス
	/// </summary>
	public class D3ViewerClippingData : ICloneable
	{
		private bool m_clipX;
		private bool m_clipY;
		private bool m_clipZ;
		private int m_x1;
		private int m_x2;
		private int m_y1;
		private int m_y2;
		private int m_minZ;
		private int m_maxZ = 65535;

		public event EventHandler Change;

		public bool ClipX
		{
			// U1 marshals the bool as a single byte.
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_clipX; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_clipX = value; FireChange(); }
		}

		public bool ClipY
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_clipY; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_clipY = value; FireChange(); }
		}

		public bool ClipZ
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_clipZ; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_clipZ = value; FireChange(); }
		}

		public int X1
		{
			get { return m_x1; }
			set { m_x1 = value; FireChange(); }
		}

		public int X2
		{
			get { return m_x2; }
			set { m_x2 = value; FireChange(); }
		}

		public int Y1
		{
			get { return m_y1; }
			set { m_y1 = value; FireChange(); }
		}

		public int Y2
		{
			get { return m_y2; }
			set { m_y2 = value; FireChange(); }
		}

		public int MinX
		{
			// With X1 50 and X2 10, MinX is 10 and MaxX is 50.
			get { return Math.Min(m_x1, m_x2); }
		}

		public int MaxX
		{
			get { return Math.Max(m_x1, m_x2); }
		}

		public int MinY
		{
			get { return Math.Min(m_y1, m_y2); }
		}

		public int MaxY
		{
			get { return Math.Max(m_y1, m_y2); }
		}

		/// <summary>
		/// 高さクリッピングの下限(0..65535)
		/// </summary>
		public int MinZ
		{
			get { return m_minZ; }
			set { m_minZ = value; FireChange(); }
		}

		/// <summary>
		/// 高さクリッピングの上限(0..65535)
		/// </summary>
		public int MaxZ
		{
			get { return m_maxZ; }
			set { m_maxZ = value; FireChange(); }
		}

		public virtual object Clone()
		{
			D3ViewerClippingData clippingData = (D3ViewerClippingData)MemberwiseClone();
			// MemberwiseClone copies the event's delegate too. Clearing it keeps the copy from
			// notifying the original's listeners.
			clippingData.Change = null;
			return clippingData;
		}

		private void FireChange()
		{
			if (Change != null) Change(this, EventArgs.Empty);
		}
	}
}

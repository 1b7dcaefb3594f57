/*
 * Holds one 3D model (image size, texture, brightness and height images, XY and height calibration
 * values) and raises Change with a tag naming the property each time a notifying setter runs.
 * BeginUpdate silences those notifications until EndUpdate, which raises a single Update
 * notification, so a caller can set many properties and listeners refresh once. Derived sizes
 * multiply the per-pixel or per-level values by the image dimensions or the full 16-bit height
 * range, then convert to nanometres from the unit string. Clone returns a copy with its own image
 * buffers and no subscribers, and HeightData owns and disposes its Dib.
 */
using System;
using System.Drawing;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// 3Dビューワのモデルデータ（高さ、テクスチャー、輝度画像と校正値）を格納するクラス
	/// </summary>
	public class D3ViewerModelData : ICloneable
	{
		#region 変更通知

		/// <summary>
		/// Raised by FireChange after each notifying setter and by EndUpdate, but not while
		/// m_updating is set.
		/// </summary>
		public event D3ViewerModelDataChangedEventHandler Change;

		#endregion

		#region フィールド

		private int m_imageWidth;
		private int m_imageHeight;
		private Dib m_dibTexture;
		private Dib m_dibBrightness;
		private HeightData m_heightData;
		private string m_comment = string.Empty;
		private double m_realSizePerPixX = 1.0;
		private double m_realSizePerPixY = 1.0;
		private double m_calibration = 1.0;
		private string m_calibrationUnit = "um";
		private double m_gCalibration = 1.0;
		private string m_gCalibrationUnit = "um";
		private double m_offset;
		/// <summary>
		/// Set between BeginUpdate and EndUpdate; it is a flag, not a count, so the first EndUpdate
		/// ends suppression even after several BeginUpdate calls.
		/// </summary>
		private bool m_updating;

		#endregion

		#region プロパティ

		/// <summary>
		/// ImageWidth and ImageHeight setters raise no Change; XSize and YSize read these fields
		/// directly.
		/// </summary>
		public int ImageWidth
		{
			get { return m_imageWidth; }
			set { m_imageWidth = value; }
		}

		public int ImageHeight
		{
			get { return m_imageHeight; }
			set { m_imageHeight = value; }
		}

		public Size ImageSize
		{
			get { return new Size(m_imageWidth, m_imageHeight); }
		}

		/// <summary>
		/// テクスチャー画像(RGB24)
		/// </summary>
		public Dib DibTexture
		{
			get { return m_dibTexture; }
			set
			{
				// Change is raised on every assignment, with no comparison against the previous
				// value.
				m_dibTexture = value;
				FireChange(D3ViewerModelChangedData.DibTexture);
			}
		}

		/// <summary>
		/// 輝度画像(Rプレーンを輝度として読む)
		/// </summary>
		public Dib DibBrightness
		{
			get { return m_dibBrightness; }
			set
			{
				m_dibBrightness = value;
				FireChange(D3ViewerModelChangedData.DibBrightness);
			}
		}

		/// <summary>
		/// 高さデータ(Gray16, 0..65535)
		/// </summary>
		public HeightData HeightData
		{
			get { return m_heightData; }
			set
			{
				m_heightData = value;
				FireChange(D3ViewerModelChangedData.HeightData);
			}
		}

		public string Comment
		{
			get { return m_comment; }
			set
			{
				m_comment = value;
				FireChange(D3ViewerModelChangedData.Comment);
			}
		}

		/// <summary>
		/// X方向の1画素あたりの実寸（CalibrationUnit単位）
		/// </summary>
		public double RealSizePerPixX
		{
			get { return m_realSizePerPixX; }
			set
			{
				m_realSizePerPixX = value;
				FireChange(D3ViewerModelChangedData.RealSizePerPixX);
			}
		}

		/// <summary>
		/// Y方向の1画素あたりの実寸（CalibrationUnit単位）
		/// </summary>
		public double RealSizePerPixY
		{
			get { return m_realSizePerPixY; }
			set
			{
				m_realSizePerPixY = value;
				FireChange(D3ViewerModelChangedData.RealSizePerPixY);
			}
		}

		/// <summary>
		/// XY方向の校正値（1画素あたり、CalibrationUnit単位）
		/// </summary>
		public double Calibration
		{
			get { return m_calibration; }
			set
			{
				m_calibration = value;
				FireChange(D3ViewerModelChangedData.Calibration);
			}
		}

		public string CalibrationUnit
		{
			get { return m_calibrationUnit; }
			set
			{
				m_calibrationUnit = value;
				FireChange(D3ViewerModelChangedData.CalibrationUnit);
			}
		}

		/// <summary>
		/// 高さ方向の校正値（高さ1段階あたり、GCalibrationUnit単位）
		/// </summary>
		public double GCalibration
		{
			get { return m_gCalibration; }
			set
			{
				m_gCalibration = value;
				FireChange(D3ViewerModelChangedData.GCalibration);
			}
		}

		public string GCalibrationUnit
		{
			get { return m_gCalibrationUnit; }
			set
			{
				m_gCalibrationUnit = value;
				FireChange(D3ViewerModelChangedData.GCalibrationUnit);
			}
		}

		public double Offset
		{
			get { return m_offset; }
			set
			{
				m_offset = value;
				FireChange(D3ViewerModelChangedData.Offset);
			}
		}

		/// <summary>
		/// X方向の実寸（CalibrationUnit単位）
		/// </summary>
		public double XSize
		{
			// Example: width 640 and RealSizePerPixX 0.5 give 320 in CalibrationUnit.
			get { return m_realSizePerPixX * m_imageWidth; }
		}

		/// <summary>
		/// Y方向の実寸（CalibrationUnit単位）
		/// </summary>
		public double YSize
		{
			get { return m_realSizePerPixY * m_imageHeight; }
		}

		/// <summary>
		/// 高さ方向の実寸（GCalibrationUnit単位、高さ 0..65535 の全範囲）
		/// </summary>
		public double ZSize
		{
			// Example: GCalibration 0.01 gives 0.01 × 65535 = 655.35 in GCalibrationUnit.
			get { return m_gCalibration * 65535; }
		}

		public double XSizeNM
		{
			// With CalibrationUnit "um", the 320 above becomes 320 × 1000 = 320000 nm.
			get { return XSize * GetNanometers(m_calibrationUnit); }
		}

		public double YSizeNM
		{
			get { return YSize * GetNanometers(m_calibrationUnit); }
		}

		public double ZSizeNM
		{
			get { return ZSize * GetNanometers(m_gCalibrationUnit); }
		}

		#endregion

		#region メソッド

		public void BeginUpdate()
		{
			m_updating = true;
		}

		public void EndUpdate()
		{
			// Cleared before FireChange, since FireChange returns early while the flag is set;
			// Update is raised even if no property changed in between.
			m_updating = false;
			FireChange(D3ViewerModelChangedData.Update);
		}

		public virtual object Clone()
		{
			// MemberwiseClone copies every field, including the Change delegate, so Change is
			// cleared to keep the copy's changes from reaching the source's listeners.
			D3ViewerModelData modelData = (D3ViewerModelData)MemberwiseClone();
			modelData.Change = null;
			modelData.m_dibTexture = (m_dibTexture != null) ? (Dib)m_dibTexture.Clone() : null;
			modelData.m_dibBrightness = (m_dibBrightness != null) ? (Dib)m_dibBrightness.Clone() : null;
			// The height Dib is cloned and wrapped in a new HeightData, so disposing one model's
			// height data leaves the other's buffer intact.
			modelData.m_heightData = (m_heightData != null) ? new HeightData((Dib)m_heightData.DibHeight.Clone()) : null;
			return modelData;
		}

		/// <summary>
		/// Maps a unit to nanometres per unit: nm 1, um and both micro-sign spellings 1000, mm 1e6,
		/// cm 1e7, m 1e9; any other string, including null, falls through to 1.0.
		/// </summary>
		private static double GetNanometers(string unit)
		{
			switch (unit)
			{
				case "nm":
					return 1.0;
				case "um":
				case "\u00b5m":
				case "\u03bcm":
					return 1.0e3;
				case "mm":
					return 1.0e6;
				case "cm":
					return 1.0e7;
				case "m":
					return 1.0e9;
			}
			return 1.0;
		}

		private void FireChange(D3ViewerModelChangedData changedData)
		{
			if (m_updating) return;
			// Skips raising when nothing is subscribed, since invoking a null delegate would
			// throw.
			if (Change != null)
			{
				Change(this, new D3ViewerModelDataChangedEventArgs(changedData));
			}
		}

		#endregion
	}

	/// <summary>
	/// モデルデータ変更イベントの引数を提供するクラス
	/// </summary>
	public class D3ViewerModelDataChangedEventArgs : EventArgs
	{
		private D3ViewerModelChangedData m_changedData;

		public D3ViewerModelDataChangedEventArgs(D3ViewerModelChangedData changedData)
		{
			m_changedData = changedData;
		}

		/// <summary>
		/// 変更データを取得する
		/// </summary>
		public D3ViewerModelChangedData ChangedData
		{
			get { return m_changedData; }
		}
	}

	/// <summary>
	/// 16ビットの高さデータ（Gray16 の Dib、下の行から並ぶ）
	/// </summary>
	public class HeightData : IDisposable
	{
		/// <summary>
		/// Owned by this HeightData; Dispose releases it and nulls the field, so a second Dispose
		/// does nothing.
		/// </summary>
		private Dib m_dibHeight;

		public HeightData(Dib dibHeight)
		{
			m_dibHeight = dibHeight;
		}

		public Dib DibHeight
		{
			get { return m_dibHeight; }
		}

		/// <summary>
		/// 高さ値(ushort)の先頭へのポインタ
		/// </summary>
		public IntPtr Data
		{
			// Returns the wrapped Dib's DibBits, so after Dispose this getter throws because
			// m_dibHeight is null.
			get { return m_dibHeight.DibBits; }
		}

		public void Dispose()
		{
			if (m_dibHeight != null)
			{
				m_dibHeight.Dispose();
				m_dibHeight = null;
			}
		}
	}

	/// <summary>
	/// ファイル形式に依存するデータ
	/// </summary>
	public interface IFormatDependentData : ICloneable, IDisposable
	{
	}
}

/*
 * Holds the X and Y of the first grid point of a CSV import, both 0 until set. Clone copies both
 * values into a new instance, and Dispose does nothing.
 */
namespace MiraTo.D3Viewer.Core
{
	/// <summary>CSVファイルのヘッダに依存した情報を保持する。</summary>
	public class CsvFormatDependentData : IFormatDependentData
	{
		/// <summary>オフセットX。</summary>
		private double offsetX = 0;

		/// <summary>オフセットY。</summary>
		private double offsetY = 0;


		/// <summary>コンストラクタ。</summary>
		public CsvFormatDependentData()
		{
		}

		/// <summary>オフセットX。</summary>
		public double OffsetX
		{
			get { return offsetX; }
			set { offsetX = value; }
		}

		/// <summary>オフセットY。</summary>
		public double OffsetY
		{
			get { return offsetY; }
			set { offsetY = value; }
		}


		/// <summary>クローン。</summary>
		public virtual object Clone()
		{
			CsvFormatDependentData clone = new CsvFormatDependentData();
			clone.offsetX = offsetX;
			clone.offsetY = offsetY;

			return clone;
		}
		/// <summary>Dispose。(Reference)</summary>
		public virtual void Dispose() { }
	}
}

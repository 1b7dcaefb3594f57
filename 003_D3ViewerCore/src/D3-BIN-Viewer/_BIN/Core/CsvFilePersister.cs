using System;
using System.Drawing;
using MiraTo.D2Model.Roi;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>CSVファイルを入出力するための原始的クラス。</summary>
	class CsvFilePersister : IFilePersisterExtend
	{
		/// <summary>2D撮影画面サイズ。</summary>
		private Size m_d2ImageSize = new Size(0, 0);

		/// <summary>2D撮影画面サイズを取得・設定する。</summary>
		public virtual Size D2ImageSize
		{
			get { return m_d2ImageSize; }
			set { m_d2ImageSize = value; }
		}

		/// <summary>現状ではインポートのみなので、保存はできない。</summary>
		public virtual void Save(string strFileName, D3ViewerData data)
		{
			throw new NotSupportedException();
		}

		/// <summary>x,yの順で整列させるため</summary>
		private static int CompareMatrix(Point3D x, Point3D y)
		{
			if (x.Y < y.Y)
			{
				return -1;
			}
			else if (x.Y > y.Y)
			{
				return 1;
			}
			else
			{
				if (x.X < y.X)
				{
					return -1;
				}
				else if (x.X > y.X)
				{
					return 1;
				}
			}
			return 0;
		}
		/// <summary>xの順で整列させるため</summary>
		private static int CompareRow(Point3D x, Point3D y)
		{
			if (x.X < y.X)
			{
				return -1;
			}
			else if (x.X > y.X)
			{
				return 1;
			}
			return 0;
		}


	}
}

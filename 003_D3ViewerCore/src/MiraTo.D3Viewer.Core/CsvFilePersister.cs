/*
 * Imports a height map from a text file of X, Y, Z points. Lines that parse as three numbers
 * become points; the points are sorted by Y then X, grouped into rows of equal Y, and checked to
 * form a full rectangular grid. Z values are scaled linearly into the 16-bit height buffer of a
 * new D3ViewerData. The grid's first point, its spacing, the Z range and the minimum Z are stored
 * as offsets and calibration. Save always throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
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
		/// <summary>
		/// X, Y, Z の点を並べたテキスト (区切りはカンマ、セミコロン、タブまたは空白) を
		/// 格子に並べて読み込む。数値でない行 (見出しなど) は読み飛ばす。
		/// </summary>
		public virtual D3ViewerData Load(string strFileName)
		{
			List<Point3D> points = new List<Point3D>();
			foreach (string line in File.ReadAllLines(strFileName))
			{
				// Any of the four separators splits a line, and empty entries are dropped, so
				// "1.0, 2.0" and "1.0  2.0" both give clean items. Columns after the third are
				// ignored.
				string[] items = line.Split(new char[] { ',', ';', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
				double x, y, z;
				if (items.Length >= 3 && ParseValue(items[0], out x) && ParseValue(items[1], out y) && ParseValue(items[2], out z))
				{
					points.Add(new Point3D(x, y, z));
				}
			}
			if (points.Count == 0)
			{
				// A file with no numeric line at all is rejected here, with a null message.
				throw new UnsupportedFileException(null, strFileName);
			}
			points.Sort(CompareMatrix);

			List<List<Point3D>> rows = new List<List<Point3D>>();
			foreach (Point3D point in points)
			{
				// A new row starts whenever Y changes. The comparison is exact, so Y values that
				// differ only slightly become separate rows.
				if (rows.Count == 0 || rows[rows.Count - 1][0].Y != point.Y)
				{
					rows.Add(new List<Point3D>());
				}
				rows[rows.Count - 1].Add(point);
			}
			int width = rows[0].Count;
			int height = rows.Count;
			double minZ = double.MaxValue, maxZ = double.MinValue;
			foreach (List<Point3D> row in rows)
			{
				// Every row must have as many points as the first one, otherwise FormatException
				// is thrown. A duplicated X, Y point counts twice toward this total.
				if (row.Count != width)
				{
					throw new FormatException();
				}
				row.Sort(CompareRow);
				foreach (Point3D point in row)
				{
					minZ = Math.Min(minZ, point.Z);
					maxZ = Math.Max(maxZ, point.Z);
				}
			}

			D3ViewerData data = new D3ViewerData(new Size(width, height), null, null, m_d2ImageSize, true);
			// For a flat surface the range is set to 1, which avoids dividing by zero and makes
			// every height 0.
			double range = (maxZ > minZ) ? maxZ - minZ : 1.0;
			unsafe
			{
				ushort* p = (ushort*)data.ModelData.HeightData.Data.ToPointer();
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						// For example, with minZ 2 and maxZ 6, a Z of 3 gives 1 times 65535
						// divided by 4, which is 16383.75 and rounds to 16384.
						p[width * y + x] = (ushort)Math.Round((rows[y][x].Z - minZ) * 65535 / range);
					}
				}
			}
			CsvFormatDependentData fdd = new CsvFormatDependentData();
			fdd.OffsetX = rows[0][0].X;
			fdd.OffsetY = rows[0][0].Y;
			data.FormatDependentData = fdd;
			// Spacing comes from the first and last points of the first row. For example, X from 0
			// to 3 over 4 columns gives 1.0; a single column falls back to 1.0.
			data.ModelData.RealSizePerPixX = (width > 1) ? (rows[0][width - 1].X - rows[0][0].X) / (width - 1) : 1.0;
			data.ModelData.RealSizePerPixY = (height > 1) ? (rows[height - 1][0].Y - rows[0][0].Y) / (height - 1) : 1.0;
			data.ModelData.Calibration = data.ModelData.RealSizePerPixX;
			// A stored height times GCalibration plus Offset gives back Z. For example, 16384
			// times 4/65535 plus 2 is about 3.0.
			data.ModelData.GCalibration = range / 65535;
			data.ModelData.Offset = minZ;
			data.FileName = strFileName;
			data.EndUpdate();
			return data;
		}

		private static bool ParseValue(string text, out double value)
		{
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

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

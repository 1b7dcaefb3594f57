using System;
using System.Drawing;

namespace MiraTo.D2Model.Roi
{
	#region =========================== Documentation ===========================

	/// <summary>
	/// Line region of interest, from a start point to an end point.
	/// </summary>

	#endregion =========================================================================
	public struct LineRoi
	{
		private Point start;
		private Point end;
		/// <summary>
		/// default(LineRoi) has empty == false, so a zero-initialised struct is a line from (0,0)
		/// to (0,0), not Empty. Only the Empty property sets the flag.
		/// </summary>
		private bool empty;

		#region ============================= Constructor ==============================

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x1">X of the start point</param>
		/// <param name="y1">Y of the start point</param>
		/// <param name="x2">X of the end point</param>
		/// <param name="y2">Y of the end point</param>
		public LineRoi(int x1, int y1, int x2, int y2)
			: this(new Point(x1, y1), new Point(x2, y2))
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="start">The start point</param>
		/// <param name="end">The end point</param>
		public LineRoi(Point start, Point end)
		{
			this.start = start;
			this.end = end;
			// Always non-empty, even when start equals end.
			this.empty = false;
		}

		#endregion =========================================================================

		/// <summary>
		/// A line that holds nothing.
		/// </summary>
		public static LineRoi Empty
		{
			get
			{
				// Empty also has both points at (0,0), so test IsEmpty rather than comparing
				// points.
				LineRoi roi = new LineRoi();
				roi.empty = true;
				return roi;
			}
		}

		/// <summary>
		/// The start point.
		/// </summary>
		public Point Start
		{
			get { return start; }
		}

		/// <summary>
		/// The end point.
		/// </summary>
		public Point End
		{
			get { return end; }
		}

		/// <summary>
		/// The horizontal extent (absolute).
		/// </summary>
		public int Width
		{
			// Direction is ignored: (10,5) to (3,5) gives Width 7 and Height 0.
			get { return Math.Abs(end.X - start.X); }
		}

		/// <summary>
		/// The vertical extent (absolute).
		/// </summary>
		public int Height
		{
			get { return Math.Abs(end.Y - start.Y); }
		}

		/// <summary>
		/// True for <see cref="Empty"/>.
		/// </summary>
		public bool IsEmpty
		{
			get { return empty; }
		}
	}

	/// <summary>
	/// Line region of interest with floating point ends.
	/// </summary>
	public struct LineRoiF
	{
		/// <summary>
		/// Unlike LineRoi there is no empty flag; default is the line (0,0)-(0,0).
		/// </summary>
		private PointF start;
		private PointF end;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="start">The start point</param>
		/// <param name="end">The end point</param>
		public LineRoiF(PointF start, PointF end)
		{
			this.start = start;
			this.end = end;
		}

		/// <summary>
		/// The start point.
		/// </summary>
		public PointF Start
		{
			get { return start; }
		}

		/// <summary>
		/// The end point.
		/// </summary>
		public PointF End
		{
			get { return end; }
		}
	}
}

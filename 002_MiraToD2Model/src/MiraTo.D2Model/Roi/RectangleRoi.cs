/*
 * Holds an integer rectangle as a region of interest, built from two corners, a location and size,
 * or raw coordinates; Bounds reads or replaces it.
 */
using System;
using System.Drawing;
using MiraTo.D2Model.Roi;


namespace MiraTo.D2Model.Roi
{
	#region =========================== Documentation ===========================

	/// <summary>
	/// Rectangle region of interest.
	/// </summary>

	#endregion =========================================================================
	public class RectangleRoi : IRoi
	{
		#region ============================= Constructor ==============================

		/// <summary>
		/// Constrcutor.
		/// </summary>
		public RectangleRoi()
		{
		}

		/// <summary>
		/// Constrcutor.
		/// </summary>
		/// <param name="start">One corner of the rectangle</param>
		/// <param name="end">The opposite corner of the rectangle</param>
		public RectangleRoi( Point start, Point end)
		{
			// Corners may come in any order: start (5,8) and end (2,3) give X=2, Y=3, width 3,
			// height 5.
			bounds = new Rectangle( Math.Min( start.X, end.X), Math.Min( start.Y, end.Y), Math.Abs( start.X - end.X), Math.Abs( start.Y - end.Y));
		}

		public RectangleRoi(Point location, Size size)
		{
			bounds = new Rectangle(location, size);
		}

		public RectangleRoi(int _x, int _y, int _width, int _height)
		{
			bounds = new Rectangle(_x, _y, _width, _height);
		}

		#endregion =========================================================================

		public static RectangleRoi Empty {
			get {
				RectangleRoi rectRoi = new RectangleRoi();
				rectRoi.bounds = Rectangle.Empty;
				return rectRoi;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
			}
		}

		/// <summary>
		/// Starts as all zeros, so the parameterless constructor yields an empty region.
		/// </summary>
		private Rectangle bounds = new Rectangle();

		/// <summary>
		/// True only when X, Y, Width and Height are all zero; a zero-width rectangle at (4,4) is
		/// not empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return bounds.IsEmpty;
			}
		}
	}
}

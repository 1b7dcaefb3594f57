using System;

namespace MiraTo.D2Model.Roi
{
	/// <summary>
	/// A point (or vector) in 3D model space.
	/// </summary>
	public struct Point3D
	{
		private double x;
		private double y;
		private double z;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Point3D(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// A point that is not on any grid; (0,0,0) is a real vertex, so Empty is NaN.
		/// </summary>
		public static Point3D Empty
		{
			// NaN never equals itself, so compare with IsEmpty, not by coordinates.
			get { return new Point3D(double.NaN, double.NaN, double.NaN); }
		}

		/// <summary>
		/// True for <see cref="Empty"/>.
		/// </summary>
		public bool IsEmpty
		{
			// All three must be NaN; a point with only one NaN coordinate is not empty.
			get { return double.IsNaN(x) && double.IsNaN(y) && double.IsNaN(z); }
		}

		public double X
		{
			get { return x; }
			set { x = value; }
		}

		public double Y
		{
			get { return y; }
			set { y = value; }
		}

		public double Z
		{
			get { return z; }
			set { z = value; }
		}

		/// <summary>
		/// Euclidean length.
		/// </summary>
		public double Length
		{
			get { return Math.Sqrt(x * x + y * y + z * z); }
		}

		/// <summary>
		/// Scales this vector to length 1, in place.
		/// </summary>
		public void Normalize()
		{
			double length = Length;
			// A zero vector is left as is instead of becoming NaN. (3,0,4) has length 5 and
			// becomes (0.6,0,0.8).
			if (length != 0.0)
			{
				x /= length;
				y /= length;
				z /= length;
			}
		}

		/// <summary>
		/// Adding Empty gives NaN coordinates.
		/// </summary>
		public static Point3D operator +(Point3D p1, Point3D p2)
		{
			return new Point3D(p1.x + p2.x, p1.y + p2.y, p1.z + p2.z);
		}
	}

	/// <summary>
	/// An integer model coordinate (pixel x, pixel y, height).
	/// </summary>
	public struct Point3
	{
		/// <summary>
		/// Read-only; the values are fixed at construction.
		/// </summary>
		private int x;
		private int y;
		private int z;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Point3(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public int X
		{
			get { return x; }
		}

		public int Y
		{
			get { return y; }
		}

		public int Z
		{
			get { return z; }
		}
	}
}

/*
 * Draws one straight segment from a LineRoiF's Start to its End with the pen D2LineBase prepares;
 * Roi must be set before Draw.
 */
using System.Drawing;
using MiraTo.D2Model.Roi;

namespace MiraTo.D2Model.Drawing
{
	public class D2LineF : D2LineBase
	{
		private LineRoiF roi;

		public D2LineF()
			: base()
		{
		}

		#region ID2Model メンバ

		/// <summary>
		/// 線分の形状
		/// </summary>
		public LineRoiF Roi
		{
			get { return roi; }
			set { roi = value; }
		}

		protected override void DrawLines(Graphics g, Pen pen)
		{
			g.DrawLine(pen, this.Roi.Start, this.Roi.End);
		}

		#endregion
	}
}

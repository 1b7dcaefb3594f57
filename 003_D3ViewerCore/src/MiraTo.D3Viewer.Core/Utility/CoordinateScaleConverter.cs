using System;
using System.Drawing;

namespace MiraTo.D3Viewer.Core.Utility {
    /// <summary>
    /// Maps each axis linearly from the source range to the destination range. For example, with x
    /// 0..100 mapped to 0..500, x=20 becomes 100.
    /// </summary>
    public class CoordinateScaleConverter {
        /// <summary>
        /// The minimum value on the x-axis of the source coordinate system
        /// </summary>
        private double m_srcXMin;

        /// <summary>
        /// The maximum value on the x-axis of the source coordinate system
        /// </summary>
        private double m_srcXMax;

        /// <summary>
        /// The minimum value on the y-axis of the source coordinate system
        /// </summary>
        private double m_srcYMin;

        /// <summary>
        /// The maximum value on the y-axis of the source coordinate system
        /// </summary>
        private double m_srcYMax;

        /// <summary>
        /// The minimum value on the x-axis of the destination coordinate system
        /// </summary>
        private double m_destXMin;

        /// <summary>
        /// The maximum value on the x-axis of the destination coordinate system
        /// </summary>
        private double m_destXMax;

        /// <summary>
        /// The minimum value on the y-axis of the destination coordinate system
        /// </summary>
        private double m_destYMin;

        /// <summary>
        /// The maximum value on the y-axis of the destination coordinate system
        /// </summary>
        private double m_destYMax;

        /// <summary>
        /// Constructor of CoordinateScaleConvert class.
        /// </summary>
        /// <param name="srcXMin">The minimum value on the x-axis of the source coordinate system</param>
        /// <param name="srcXMax">The maximum value on the x-axis of the source coordinate system</param>
        /// <param name="srcYMin">The minimum value on the y-axis of the source coordinate system</param>
        /// <param name="srcYMax">The maximum value on the y-axis of the source coordinate system</param>
        /// <param name="destXMin">The minimum value on the x-axis of the destination coordinate system</param>
        /// <param name="destXMax">The maximum value on the x-axis of the destination coordinate system</param>
        /// <param name="destYMin">The minimum value on the y-axis of the destination coordinate system</param>
        /// <param name="destYMax">The maximum value on the y-axis of the destination coordinate system</param>
        public CoordinateScaleConverter(double srcXMin, double srcXMax, double srcYMin, double srcYMax,
                double destXMin, double destXMax, double destYMin, double destYMax)
        {
            this.m_srcXMin  = srcXMin;
            this.m_srcXMax  = srcXMax;
            this.m_srcYMin  = srcYMin;
            this.m_srcYMax  = srcYMax;
            this.m_destXMin = destXMin;
            this.m_destXMax = destXMax;
            this.m_destYMin = destYMin;
            this.m_destYMax = destYMax;
        }

        /// <summary>
        /// Convert a point from one coordinate system to another.
        /// </summary>
        /// <param name="src">The source point.</param>
        /// <returns>Converted Point object</returns>
        public Point Convert(PointF src) {
            PointF result = this.ConvertF(src.X, src.Y);
            // The casts truncate toward zero, so 2.9 becomes 2 and -2.9 becomes -2. There is no
            // rounding.
            return new Point((int)result.X, (int)result.Y);
        }

        /// <summary>
        /// Convert a point from one coordinate system to another.
        /// </summary>
        /// <param name="src">The source point.</param>
        /// <returns>Converted Point object</returns>
        public Point Convert(Point src) {
            PointF result = this.ConvertF(src.X, src.Y);
            return new Point((int)result.X, (int)result.Y);
        }

        /// <summary>
        /// Convert a point from one coordinate system to another.
        /// </summary>
        /// <param name="x">The x coordinate of the source point.</param>
        /// <param name="y">The y coordinate of the source point.</param>
        /// <returns>Converted PointF object</returns>
        private PointF ConvertF(double x, double y) {
            // A destination min above its max flips the axis; with y 0..100 mapped to 500..0, y=20
            // becomes 400. An equal source min and max divides by zero and gives infinity or NaN.
            PointF dest = new PointF(
                (float)(((m_destXMax - m_destXMin) / ( m_srcXMax - m_srcXMin)) * (x - m_srcXMin) + m_destXMin),
                (float)(((m_destYMax - m_destYMin) / ( m_srcYMax - m_srcYMin)) * (y - m_srcYMin) + m_destYMin)
                );
            return dest;
        }

        /// <summary>
        /// Convert a point from one coordinate system to another.
        /// </summary>
        /// <param name="src">The source point.</param>
        /// <returns>Converted PointF object</returns>
        public PointF ConvertF(PointF src) {
            return this.ConvertF(src.X, src.Y);
        }

        /// <summary>
        /// Convert a point from one coordinate system to another.
        /// </summary>
        /// <param name="src">The source point.</param>
        /// <returns>Converted PointF object</returns>
        public PointF ConvertF(Point src) {
            return this.ConvertF(src.X, src.Y);
        }
    }
}

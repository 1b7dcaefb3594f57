/*
 * @file Axes.cs
 * @brief D3Viewer model
 * @date 2004/07/08 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
    using System.Windows.Forms;
    using MiraTo.D2Model.Roi;

    /// <summary>
    /// Axesのモデル
    /// </summary>
    internal class Axes : D3ModelBase
    {
        /// <summary>
        /// 保持するOpenGL
        /// </summary>
        private readonly D3ViewOpenGL m_openGL;
        /// <summary>
        /// 保持するデータ
        /// </summary>
        private readonly D3ViewerData m_data;
        
        private PictureBox pic;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="openGL">Axesを通すOpenGL</param>
        /// <param name="data">Axesを保持するデータ</param>
        public Axes(D3ViewOpenGL openGL, D3ViewerData data)
        {
            m_openGL = openGL;
            m_data = data;
        }

        /// <summary>
        /// 描画: 箱の辺のうち輪郭になる辺を軸に選び、目盛りの数値を付ける
        /// </summary>
        public override void Render()
        {
            // When the axes switch is off, Render returns here and no GL state is touched.
            if(!m_data.ApplicationData.D3DispAxes)
            {
                return;
            }
            double x0 = D3ViewerConstants.ModelXMin, x1 = D3ViewerConstants.ModelXMax;
            double y0 = D3ViewerConstants.ModelYMin, y1 = D3ViewerConstants.ModelYMax;
            // Only the Z bounds are multiplied by DisplayRatioZ, so the box follows the vertically
            // stretched surface while X and Y stay in model units.
            double z0 = D3ViewerConstants.ModelZMin * m_openGL.DisplayRatioZ, z1 = D3ViewerConstants.ModelZMax * m_openGL.DisplayRatioZ;
            // 軸ごとに平行な4辺と、それぞれの辺に接する2面上の点
            Point3D[] xs = { P(x0, y0, z0), P(x0, y1, z0), P(x0, y1, z1), P(x0, y0, z1) };
            // xe[k] is the far end of the edge that starts at xs[k]. xl[k] and xr[k] are the
            // neighbouring corners at the x0 end, one on each face that meets the edge. For k = 0,
            // the edge at (y0, z0) gets (y1, z0) on the z0 face and (y0, z1) on the y0 face.
            Point3D[] xe = { P(x1, y0, z0), P(x1, y1, z0), P(x1, y1, z1), P(x1, y0, z1) };
            Point3D[] xl = { P(x0, y1, z0), P(x0, y1, z1), P(x0, y0, z1), P(x0, y0, z0) };
            Point3D[] xr = { P(x0, y0, z1), P(x0, y0, z0), P(x0, y1, z0), P(x0, y1, z1) };
            // The Y and Z arrays use the same index pairing, with their neighbour points taken at
            // the y0 and z0 ends.
            Point3D[] ys = { P(x0, y0, z0), P(x0, y0, z1), P(x1, y0, z1), P(x1, y0, z0) };
            Point3D[] ye = { P(x0, y1, z0), P(x0, y1, z1), P(x1, y1, z1), P(x1, y1, z0) };
            Point3D[] yl = { P(x0, y0, z1), P(x1, y0, z1), P(x1, y0, z0), P(x0, y0, z0) };
            Point3D[] yr = { P(x1, y0, z0), P(x0, y0, z0), P(x0, y0, z1), P(x1, y0, z1) };
            Point3D[] zs = { P(x0, y0, z0), P(x1, y0, z0), P(x1, y1, z0), P(x0, y1, z0) };
            Point3D[] ze = { P(x0, y0, z1), P(x1, y0, z1), P(x1, y1, z1), P(x0, y1, z1) };
            Point3D[] zl = { P(x1, y0, z0), P(x1, y1, z0), P(x0, y1, z0), P(x0, y0, z0) };
            Point3D[] zr = { P(x0, y1, z0), P(x0, y0, z0), P(x1, y0, z0), P(x1, y1, z0) };

            m_openGL.EnableStrictColorLight(true);
            // 0x0DE1 is GL_TEXTURE_2D; it is disabled so the surface texture does not colour the
            // axis lines.
            Module1.glDisable(0x0DE1u);
            try
            {
                m_openGL.SetMaterialColor(m_data.ApplicationData.ScaleColor);
                // For each axis, ChooseAxis returns an index into its four candidate edges. The
                // same index picks both ends from the start and end arrays.
                int ix = Module1.ChooseAxis(xs, xe, xl, xr, 0, m_openGL);
                int iy = Module1.ChooseAxis(ys, ye, yl, yr, 0, m_openGL);
                int iz = Module1.ChooseAxis(zs, ze, zl, zr, 0, m_openGL);
                // The endpoints go through Unscale because P built them in display coordinates.
                m_openGL.DrawAxisLine(Unscale(xs[ix]), Unscale(xe[ix]), m_data.ModelData.XSize, D3ViewerConstants.GraduationXDivide, Axis.X);
                m_openGL.DrawAxisLine(Unscale(ys[iy]), Unscale(ye[iy]), m_data.ModelData.YSize, D3ViewerConstants.GraduationYDivide, Axis.Y);
                // The Z scale covers only the clipped height range. With ClippedZSizeNM 500,
                // ZSizeNM 1000 and ZSize 20, the axis is labelled up to 10.
                m_openGL.DrawAxisLine(Unscale(zs[iz]), Unscale(ze[iz]),
                    m_data.ClippedZSizeNM / m_data.ModelData.ZSizeNM * m_data.ModelData.ZSize, D3ViewerConstants.GraduationZDivide, Axis.Z);
            }
            finally
            {
                // Turning strict colour lighting off in finally keeps an exception during drawing
                // from leaving it on for the other models.
                m_openGL.EnableStrictColorLight(false);
            }
        }

        // 表示座標(比率を掛けた座標)の点
        private unsafe Point3D P(double x, double y, double z)
        {
            // OptimizeAxisRange rewrites the three coordinates in place through the pointers. The
            // parameters are locals, so the caller's values do not change.
            m_openGL.OptimizeAxisRange(&x, &y, &z);
            return new Point3D(x, y, z);
        }

        // 表示座標から比率を外した点(DrawAxisLine は比率を掛けて描く)
        private unsafe Point3D Unscale(Point3D point)
        {
            // The address of a property cannot be taken, so the coordinates are first copied into
            // locals.
            double x = point.X, y = point.Y, z = point.Z;
            m_openGL.UniformAxisRange(&x, &y, &z);
            return new Point3D(x, y, z);
        }
    }
}

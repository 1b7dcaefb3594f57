/*
 * @file NumberFixedAxes.cs
 * @brief D3Viewer model
 * @date 2004/07/08 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
    using MiraTo.D2Model.Roi;

    /// <summary>
    /// 番号付ごAxesのモデル
    /// </summary>
    internal class NumberFixedAxes : D3ModelBase
    {
        /// <summary>
        /// 保持するOpenGL
        /// </summary>
        private readonly D3ViewOpenGL m_openGL;
        /// <summary>
        /// 保持するデータ
        /// </summary>
        private readonly D3ViewerData m_data;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="openGL">NumberFixedAxesを通すOpenGL</param>
        /// <param name="data">NumberFixedAxesを保持するデータ</param>
        public NumberFixedAxes(D3ViewOpenGL openGL, D3ViewerData data)
        {
            m_openGL = openGL;
            m_data = data;
        }

        /// <summary>
        /// 描画: 原点の角から X, Y, Z 軸を引き、目盛りの数値を付ける
        /// </summary>
        public override void Render()
        {
            // With the axes switch off, nothing is drawn and GL state is left untouched.
            if(!m_data.ApplicationData.D3DispAxes)
            {
                return;
            }
            m_openGL.EnableStrictColorLight(true);
            Module1.glDisable(0x0DE1u);
            try
            {
                m_openGL.SetMaterialColor(m_data.ApplicationData.ScaleColor);
                // Only the Z end is scaled by DisplayRatioZ, which matches the stretched box
                // height.
                double zTop = D3ViewerConstants.ModelZMax * m_openGL.DisplayRatioZ;
                // All three axes start from the minimum corner of the box, whatever the view
                // direction; unlike Axes, no edge is chosen.
                Point3D origin = new Point3D(D3ViewerConstants.ModelXMin, D3ViewerConstants.ModelYMin, D3ViewerConstants.ModelZMin * m_openGL.DisplayRatioZ);
                m_openGL.DrawAxisLine(origin, new Point3D(D3ViewerConstants.ModelXMax, origin.Y, origin.Z),
                    m_data.ModelData.XSize, D3ViewerConstants.GraduationXDivide, Axis.X);
                m_openGL.DrawAxisLine(origin, new Point3D(origin.X, D3ViewerConstants.ModelYMax, origin.Z),
                    m_data.ModelData.YSize, D3ViewerConstants.GraduationYDivide, Axis.Y);
                // The Z labels span the clipped fraction of the full height, that is
                // ClippedZSizeNM / ZSizeNM times ZSize.
                m_openGL.DrawAxisLine(origin, new Point3D(origin.X, origin.Y, zTop),
                    m_data.ClippedZSizeNM / m_data.ModelData.ZSizeNM * m_data.ModelData.ZSize, D3ViewerConstants.GraduationZDivide, Axis.Z);
            }
            finally
            {
                // Resetting in finally keeps strict colour lighting from carrying over into later
                // models.
                m_openGL.EnableStrictColorLight(false);
            }
        }
    }
}

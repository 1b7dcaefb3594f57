/*
 * @file ScaleLines.cs
 * @brief D3Viewer model
 * @date 2004/07/08 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
    /// <summary>
    /// 目盛り線のモデル
    /// </summary>
    internal class ScaleLines : D3ModelBase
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
        /// <param name="openGL">ScaleLinesを通すOpenGL</param>
        /// <param name="data">ScaleLinesを保持するデータ</param>
        public ScaleLines(D3ViewOpenGL openGL, D3ViewerData data)
        {
            m_openGL = openGL;
            m_data = data;
        }

        /// <summary>
        /// 描画: 底面の格子と、奥の2面の高さの目盛り線
        /// </summary>
        public override void Render()
        {
            // Returns before any GL call when scale lines are switched off.
            if(!m_data.ApplicationData.D3DispScaleLine)
            {
                return;
            }
            double x0 = D3ViewerConstants.ModelXMin, x1 = D3ViewerConstants.ModelXMax;
            double y0 = D3ViewerConstants.ModelYMin, y1 = D3ViewerConstants.ModelYMax;
            double z0 = D3ViewerConstants.ModelZMin * m_openGL.DisplayRatioZ, z1 = D3ViewerConstants.ModelZMax * m_openGL.DisplayRatioZ;
            m_openGL.EnableStrictColorLight(true);
            Module1.glDisable(0x0DE1u);
            // 0x0001 is GL_LINES, so every two SetVertex calls form one separate segment. Each
            // loop pass below emits two segments.
            Module1.glBegin(0x0001u);
            try
            {
                m_openGL.SetMaterialColor(m_data.ApplicationData.ScaleColor);
                // The upper bound is inclusive so lines are drawn at both box edges: a divide
                // count of 10 gives 11 positions from x0 to x1.
                for(int i = 0; i <= D3ViewerConstants.GraduationXDivide; i++)
                {
                    double x = x0 + (x1 - x0) * i / D3ViewerConstants.GraduationXDivide;
                    // The first segment crosses the floor at z0, and the second rises up the y1
                    // face from the same point.
                    m_openGL.SetVertex(x, y0, z0);
                    m_openGL.SetVertex(x, y1, z0);
                    m_openGL.SetVertex(x, y1, z0);
                    m_openGL.SetVertex(x, y1, z1);
                }
                for(int i = 0; i <= D3ViewerConstants.GraduationYDivide; i++)
                {
                    double y = y0 + (y1 - y0) * i / D3ViewerConstants.GraduationYDivide;
                    // Y grid lines cross the floor and then rise up the x0 face.
                    m_openGL.SetVertex(x0, y, z0);
                    m_openGL.SetVertex(x1, y, z0);
                    m_openGL.SetVertex(x0, y, z0);
                    m_openGL.SetVertex(x0, y, z1);
                }
                for(int i = 0; i <= D3ViewerConstants.GraduationZDivide; i++)
                {
                    double z = z0 + (z1 - z0) * i / D3ViewerConstants.GraduationZDivide;
                    // Height marks run around the two back faces, along Y on x0 and then along X
                    // on y1, so they meet at the (x0, y1) corner.
                    m_openGL.SetVertex(x0, y0, z);
                    m_openGL.SetVertex(x0, y1, z);
                    m_openGL.SetVertex(x0, y1, z);
                    m_openGL.SetVertex(x1, y1, z);
                }
            }
            finally
            {
                // glEnd in finally keeps the Begin/End pair balanced if anything throws.
                Module1.glEnd();
                m_openGL.EnableStrictColorLight(false);
            }
        }
    }
}

/*
 * @file ShapeMesh.cs
 * @brief D3Viewer model
 * @date 2004/07/08 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
    using MiraTo.D2Model.Roi;
    using System.Drawing;

    /// <summary>
    /// OpenGLに表示するメッシュモデル
    /// </summary>
    internal class ShapeMesh : D3ModelBase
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
        /// <param name="openGL">メッシュを通すOpenGL</param>
        /// <param name="data">メッシュを保持するデータ</param>
        public ShapeMesh(D3ViewOpenGL openGL, D3ViewerData data)
        {
            m_openGL = openGL;
            m_data = data;
        }

        /// <summary>
        /// Vertexの座標をセットする
        /// </summary>
        /// <param name="point">２次元での座標</param>
        /// <param name="meshOffset">Mesh用のオフセット値</param>
        private void SetLineVertex(Point point, double meshOffset)
        {
            // The 3D point is interpolated at the pixel and raised by the offset, which the caller
            // has already divided by the Z scale.
            Point3D result = m_openGL.Vertices.GetInterpolatedVertex(point.X, point.Y);
            result.Z = result.Z + meshOffset;
            m_openGL.SetVertex(result);
        }

        /// <summary>
        /// 描画: 面の上に分割数どおりのメッシュ線を引く
        /// </summary>
        public override void Render()
        {
            // While the mesh is disabled, nothing is drawn and no GL state changes.
            if(!m_data.ApplicationData.MeshEnable)
            {
                return;
            }
            Rectangle bounds = m_openGL.GetClippingBounds();
            // Divide counts below 1 are clamped to 1 so the spacing divisions below never divide
            // by zero.
            int countX = System.Math.Max(1, m_data.ApplicationData.MeshDivideCountX);
            int countY = System.Math.Max(1, m_data.ApplicationData.MeshDivideCountY);
            m_openGL.EnableStrictColorLight(true);
            Module1.glDisable(0x0DE1u);
            // The Z scale is applied inside a pushed matrix and popped in finally, so it never
            // stays on the stack after Render.
            Module1.glPushMatrix();
            Module1.glScaled(1.0, 1.0, m_openGL.DisplayRatioZ);
            try
            {
                m_openGL.SetMaterialColor(m_data.ApplicationData.MeshColor);
                // The offset is divided by the display ratio because glScaled multiplies it back.
                // With ratio 2 and MeshOffset 1, 0.5 is added in model units and drawn 1 unit
                // above the surface. A zero ratio gives no offset instead of dividing by zero.
                double offset = m_openGL.DisplayRatioZ != 0 ? D3ViewerConstants.MeshOffset / m_openGL.DisplayRatioZ : 0;
                for(int i = 0; i <= countX; i++)
                {
                    // Integer spacing puts the first line on the left edge and the last on the
                    // final column: Left 0, Width 101 and countX 4 give x = 0, 25, 50, 75, 100.
                    int x = bounds.Left + (bounds.Width - 1) * i / countX;
                    // 0x0003 is GL_LINE_STRIP; one vertex per pixel row makes the line follow the
                    // surface.
                    Module1.glBegin(0x0003u);
                    for(int y = bounds.Top; y < bounds.Bottom; y++)
                    {
                        SetLineVertex(new Point(x, y), offset);
                    }
                    Module1.glEnd();
                }
                for(int i = 0; i <= countY; i++)
                {
                    // Horizontal lines are spaced the same way across the height of the bounds.
                    int y = bounds.Top + (bounds.Height - 1) * i / countY;
                    Module1.glBegin(0x0003u);
                    for(int x = bounds.Left; x < bounds.Right; x++)
                    {
                        SetLineVertex(new Point(x, y), offset);
                    }
                    Module1.glEnd();
                }
            }
            finally
            {
                Module1.glPopMatrix();
                m_openGL.EnableStrictColorLight(false);
            }
        }
    }
}

/*
 * @file ShapeMesh.cs
 * @brief D3Viewer model
 * @date 2004/07/08 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
    using D2Model.Roi;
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
            Point3D result = m_openGL.Vertices.GetInterpolatedVertex(point.X, point.Y);
            result.Z = result.Z + meshOffset;
            m_openGL.SetVertex(result);
        }
    }
}

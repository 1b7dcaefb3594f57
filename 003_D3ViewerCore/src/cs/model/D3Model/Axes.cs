/*
 * @file Axes.cs
 * @brief D3Viewer model
 * @date 2004/07/08 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
    using System.Windows.Forms;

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
    }
}

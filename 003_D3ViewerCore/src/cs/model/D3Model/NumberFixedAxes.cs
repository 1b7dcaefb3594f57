/*
 * @file NumberFixedAxes.cs
 * @brief D3Viewer model
 * @date 2004/07/08 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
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
    }
}

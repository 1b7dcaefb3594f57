/*
 * @file ColorGuide.cs
 * @brief D3Viewer model
 * @date 2004/07/08 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
    using System.Drawing;

    /// <summary>
    /// Colorガイドのモデル
    /// </summary>
    internal class ColorGuide : D3ModelBase
    {
        /// <summary>
        /// 保持するOpenGL
        /// </summary>
        private readonly D3ViewOpenGL m_openGL;
        /// <summary>
        /// 保持するデータ
        /// </summary>
        private  readonly D3ViewerData m_data;
        /// <summary>
        /// 保持するテクスチャ
        /// </summary>
        private TextureOpenGL m_texture;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="openGL">ColorGuideを通すOpenGL</param>
        /// <param name="data">ColorGuideを保持するデータ</param>
        public ColorGuide(D3ViewOpenGL openGL, D3ViewerData data)
        {
            m_openGL = openGL;
            m_data = data;

            Size size = new Size(512, 512);
            m_texture = new TextureOpenGL(size);
        }

        /// <summary>
        /// 解放
        /// </summary>
        public override void Dispose()
        {
            TextureOpenGL texture = m_texture;
            if(texture != null)
            {
                texture.Dispose();
                m_texture = null;
            }
        }
    }
}

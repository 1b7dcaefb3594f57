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

            // The 512 by 512 texture is created with the object and released only by Dispose.
            Size size = new Size(512, 512);
            m_texture = new TextureOpenGL(size);
        }

        /// <summary>
        /// 解放
        /// </summary>
        public override void Dispose()
        {
            // The field is copied to a local and then set to null, so a second Dispose call does
            // nothing.
            TextureOpenGL texture = m_texture;
            if(texture != null)
            {
                texture.Dispose();
                m_texture = null;
            }
        }

        /// <summary>
        /// 描画: 3D空間に立てた高さの色見本(疑似カラーの面表示のとき)
        /// </summary>
        public override void Render()
        {
            // The guide is drawn only for the 3D guide style combined with the surface display
            // mode. Any other combination returns before any GL state changes.
            if(m_data.ApplicationData.ColorGuideStyle != ColorGuideStyle.D3 ||
                m_data.ApplicationData.D3DispMode != DisplayMethods.Surface)
            {
                return;
            }
            double z0 = D3ViewerConstants.ModelZMin, z1 = D3ViewerConstants.ModelZMax;
            double ratioZ = m_openGL.DisplayRatioZ;
            // The band count is truncated, so each band ends up slightly taller than
            // ColorGuideStep: a range of 10 with a step of 0.3 gives 33 bands of about 0.303. If
            // the range is smaller than one step, the loop draws nothing.
            int steps = (int)((z1 - z0) / D3ViewerConstants.ColorGuideStep);
            m_openGL.EnableStrictColorLight(true);
            Module1.glDisable(0x0DE1u);
            // 0x0007 is GL_QUADS, and each band below supplies exactly four vertices.
            Module1.glBegin(0x0007u);
            try
            {
                for(int i = 0; i < steps; i++)
                {
                    // Band edges are interpolated in model units and then scaled by the Z display
                    // ratio, so the guide matches the stretched surface height.
                    double zBottom = (z0 + (z1 - z0) * i / steps) * ratioZ;
                    double zTop = (z0 + (z1 - z0) * (i + 1) / steps) * ratioZ;
                    // The colour is sampled at the middle of the band. With 4 bands, band 0 uses
                    // 0.125 and band 3 uses 0.875.
                    m_openGL.SetMaterialColor(m_data.GetColor((i + 0.5) / steps));
                    m_openGL.SetVertex(D3ViewerConstants.ColorGuideLeft, D3ViewerConstants.ColorGuideY, zBottom);
                    m_openGL.SetVertex(D3ViewerConstants.ColorGuideRight, D3ViewerConstants.ColorGuideY, zBottom);
                    m_openGL.SetVertex(D3ViewerConstants.ColorGuideRight, D3ViewerConstants.ColorGuideY, zTop);
                    m_openGL.SetVertex(D3ViewerConstants.ColorGuideLeft, D3ViewerConstants.ColorGuideY, zTop);
                }
            }
            finally
            {
                // glEnd runs in finally so Begin and End stay paired even if a colour lookup
                // throws.
                Module1.glEnd();
                m_openGL.EnableStrictColorLight(false);
            }
        }
    }
}

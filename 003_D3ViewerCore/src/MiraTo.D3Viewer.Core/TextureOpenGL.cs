/*
 * Wraps one OpenGL 2D texture with a fixed-size RGB buffer and keeps a CPU-side Dib of what was
 * last uploaded. The constructor allocates the texture storage. SetImage resizes an incoming Dib
 * to the buffer size and uploads it through TransferImage, and SetPoint emits texture coordinates
 * for points given in the constructor's size. An optional ITexturePlugin is told when it is
 * attached, when it is detached and when an image is set. Every GL call acts on the current
 * context, so one must be current on the calling thread.
 */
namespace MiraTo.D3Viewer.Core {
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using MiraTo.D3Viewer.Core.Utility;

    internal class TextureOpenGL : ITexture, IDisposable {
        private const uint GL_TEXTURE_2D = 3553;
        private const uint GL_RGB = 6407;
        private const uint GL_UNSIGNED_BYTE = 5121;

        private uint m_id;
        private Size m_size;
        private Size m_bufferSize;
        private Dib m_dib;
        private ITexturePlugin m_plugin;

        [DllImport("opengl32.dll")]
        private static extern void glBindTexture(uint target, uint texture);

        [DllImport("opengl32.dll")]
        private static extern void glTexSubImage2D(uint target, int level, int xoffset, int yoffset, int width, int height, uint format, uint type, IntPtr pixels);

        [DllImport("opengl32.dll")]
        private static extern void glTexCoord2d(double s, double t);

        [DllImport("opengl32.dll")]
        private static extern void glDeleteTextures(int n, ref uint textures);

        public unsafe TextureOpenGL(Size size) {
            uint id = 0;
            this.m_size = size;
            // GetTextureSize returns 512 for any input, so the buffer is 512×512 whatever size is
            // passed.
            this.m_bufferSize = new Size(GetTextureSize(size.Width), GetTextureSize(size.Height));
            Module1.glGenTextures(1, &id);
            this.m_id = id;
            // Binding must come before the parameter calls, because they apply to whichever
            // texture is bound. glTexImage2D with a null pointer only allocates storage for later
            // glTexSubImage2D uploads.
            glBindTexture(GL_TEXTURE_2D, id);
            Module1.glTexParameteri(GL_TEXTURE_2D, 0x2801u, 0x2601);  // MIN_FILTER = LINEAR
            Module1.glTexParameteri(GL_TEXTURE_2D, 0x2800u, 0x2601);  // MAG_FILTER = LINEAR
            Module1.glPixelStorei(0x0CF5u, 1);                         // UNPACK_ALIGNMENT
            Module1.glTexImage2D(GL_TEXTURE_2D, 0, (int)GL_RGB, this.m_bufferSize.Width, this.m_bufferSize.Height, 0, GL_RGB, GL_UNSIGNED_BYTE, null);
            this.m_dib = new Dib(this.m_bufferSize, ImageTypes.RGB24);
        }

        public virtual void Dispose() {
            // The plugin is detached while the texture still exists, before its id is deleted.
            this.SetPlugin(null);
            glDeleteTextures(1, ref this.m_id);
            if (this.m_dib != null) {
                this.m_dib.Dispose();
                this.m_dib = null;
            }
        }

        public virtual Dib DibTexture {
            get {
                return this.m_dib;
            }
        }

        public void SetImage(Dib dib) {
            // The old Dib is disposed before the resized copy replaces it, and the plugin is
            // notified only after the upload.
            this.Activate();
            if (this.m_dib != null) {
                this.m_dib.Dispose();
            }
            Dib resized = D3Utility.Resize(dib, this.m_bufferSize);
            this.m_dib = resized;
            this.TransferImage(resized);
            if (this.m_plugin != null) {
                this.m_plugin.OnSetImage();
            }
        }

        public virtual void TransferImage(Dib dib) {
            this.Activate();
            // Writes from offset (0, 0) using the Dib's own width and height, so the Dib must fit
            // in the buffer the constructor allocated and must hold RGB24 rows.
            glTexSubImage2D(GL_TEXTURE_2D, 0, 0, 0, dib.Width, dib.Height, GL_RGB, GL_UNSIGNED_BYTE, dib.DibBits);
        }

        public virtual void Activate() {
            glBindTexture(GL_TEXTURE_2D, this.m_id);
        }

        /// <summary>
        /// Normalizes by the constructor size with y flipped. For a 200×100 size, point (100, 0)
        /// gives s = 0.5, t = 1.0, and (0, 100) gives s = 0, t = 0.
        /// </summary>
        public virtual void SetPoint(Point point) {
            this.Activate();
            double x = point.X;
            double s = x / this.m_size.Width;
            double y = this.m_size.Height - point.Y;
            double t = y / this.m_size.Height;
            glTexCoord2d(s, t);
        }

        public virtual void SetPlugin(ITexturePlugin plugin) {
            if (this.m_plugin != null) {
                this.m_plugin.Detached(this);
            }
            this.m_plugin = plugin;
            if (plugin != null) {
                plugin.Attached(this);
            }
        }

        private static int GetTextureSize(int imageSize) {
            return 512;
        }
    }
}

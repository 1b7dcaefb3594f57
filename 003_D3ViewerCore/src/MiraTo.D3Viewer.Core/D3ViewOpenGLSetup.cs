/*
 * Sets up a WGL rendering context on a device context and draws the height model with it. Setup
 * creates the context once, sets the depth, light and texture state, builds the model list and
 * uploads the surface image as a texture. Render clears the frame, places the light, loads the
 * view matrix and draws the back, main and front models in that order. GetD3Position,
 * GetD2Position and DrawDib read the matrices currently held by GL, so they give meaningful
 * results only after Render has loaded a view. Setup has to run before Render.
 */
using System;
using System.Drawing;

using MiraTo.D2Model.Roi;
using MiraTo.Library.OpenGL;
using MiraTo.D3Viewer.Core.D3Model;
using MiraTo.D3Viewer.Core.Utility;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// D3ViewOpenGL: GL の初期化と描画
	/// </summary>
	internal unsafe partial class D3ViewOpenGL
	{
		#region OpenGL の定数

		private const uint GL_LINES = 0x0001;
		private const uint GL_LEQUAL = 0x0203;
		private const uint GL_DEPTH_BUFFER_BIT = 0x0100;
		private const uint GL_COLOR_BUFFER_BIT = 0x4000;
		private const uint GL_DEPTH_TEST = 0x0B71;
		private const uint GL_LIGHTING = 0x0B50;
		private const uint GL_LIGHT0 = 0x4000;
		private const uint GL_POSITION = 0x1203;
		private const uint GL_COLOR_MATERIAL = 0x0B57;
		private const uint GL_FRONT_AND_BACK = 0x0408;
		private const uint GL_AMBIENT_AND_DIFFUSE = 0x1602;
		private const uint GL_NORMALIZE = 0x0BA1;
		private const uint GL_TEXTURE_2D = 0x0DE1;
		private const uint GL_TEXTURE_ENV = 0x2300;
		private const uint GL_TEXTURE_ENV_MODE = 0x2200;
		private const int GL_MODULATE = 0x2100;
		private const uint GL_MODELVIEW = 0x1700;
		private const uint GL_PROJECTION = 0x1701;
		private const uint GL_MODELVIEW_MATRIX = 0x0BA6;
		private const uint GL_PROJECTION_MATRIX = 0x0BA7;
		private const uint GL_VIEWPORT = 0x0BA2;
		private const uint GL_DEPTH_COMPONENT = 0x1902;
		private const uint GL_FLOAT = 0x1406;

		#endregion

		private OpenTK.Graphics.GraphicsContext m_openTKContext;

		/// <summary>
		/// Turns the IntPtr into an HDC__ pointer and forwards it to the other constructor.
		/// </summary>
		public D3ViewOpenGL(D3ViewerData data, IntPtr hDC, uint flags)
			: this(data, (HDC__*)hDC.ToPointer(), flags)
		{
		}

		public void Reset(Size size, IntPtr hDC)
		{
			this.Reset(size, (HDC__*)hDC.ToPointer());
		}

		/// <summary>
		/// コンテキストを作成し、投影・ライト・フォント・モデルを用意する
		/// </summary>
		public virtual void Setup(Size size)
		{
			// The size is stored first because SetupProjection reads m_size.
			this.m_size = size;
			// The pixel format and context are created only on the first call. Later calls reuse
			// the context and only reapply the GL state and models.
			if (this.m_hglRenderingContext == null) {
				tagPIXELFORMATDESCRIPTOR pfd = new tagPIXELFORMATDESCRIPTOR();
				// Win32 requires nSize to hold the struct size. ChoosePixelFormat returns the
				// closest format to the requested 24-bit colour and 24-bit depth.
				pfd.nSize = (ushort)sizeof(tagPIXELFORMATDESCRIPTOR);
				pfd.nVersion = 1;
				pfd.dwFlags = this.m_flags;
				pfd.cColorBits = 24;
				pfd.cDepthBits = 24;
				int format = Module1.ChoosePixelFormat(this.m_hDC, &pfd);
				Module1.SetPixelFormat(this.m_hDC, format, &pfd);
				this.m_hglRenderingContext = Module1.wglCreateContext(this.m_hDC);
				if (this.m_hglRenderingContext == null) {
					throw new InvalidOperationException("wglCreateContext");
				}
				OpenGLAPI.wglMakeCurrent(this.m_hDC, this.m_hglRenderingContext);
				// OpenTK で描くモデル(D3Sphere など)にも同じコンテキストを使わせる
				this.m_openTKContext = new OpenTK.Graphics.GraphicsContext(new OpenTK.ContextHandle(new IntPtr(this.m_hglRenderingContext)),
					OpenGLAPI.wglGetProcAddress, delegate { return new OpenTK.ContextHandle(OpenGLAPI.wglGetCurrentContext()); });
			}
			// GL calls go to the thread's current context, so it is made current on every call,
			// not only at creation.
			OpenGLAPI.wglMakeCurrent(this.m_hDC, this.m_hglRenderingContext);

			Module1.glEnable(GL_DEPTH_TEST);
			// LEQUAL lets something drawn later at exactly the same depth still pass the depth
			// test.
			Module1.glDepthFunc(GL_LEQUAL);
			Module1.glClearDepth(1.0);
			// Keeps normals at unit length for lighting when the view matrix scales the model.
			Module1.glEnable(GL_NORMALIZE);
			Module1.glEnable(GL_LIGHT0);
			Module1.glColorMaterial(GL_FRONT_AND_BACK, GL_AMBIENT_AND_DIFFUSE);
			// MODULATE multiplies the texture colour by the vertex colour, so the white image from
			// MakeHeightColorDib(false) leaves vertex colours unchanged.
			Module1.glTexEnvi(GL_TEXTURE_ENV, GL_TEXTURE_ENV_MODE, GL_MODULATE);
			this.SetupProjection();
			this.SetupFont();

			// The list is cleared so that a repeated Setup does not add duplicate models. The
			// order of Add is the drawing order.
			this.m_models.Clear();
			this.m_vertices = new ShapeVertices(this.m_data, this);
			this.m_models.Add(new Shape(this, this.m_data));
			this.m_models.Add(new ShapeMesh(this, this.m_data));
			this.m_models.Add(new ScaleLines(this, this.m_data));
			if (this.m_data.ApplicationData.AxesNumberAutoMove) {
				this.m_models.Add(new Axes(this, this.m_data));
			} else {
				this.m_models.Add(new NumberFixedAxes(this, this.m_data));
			}
			this.m_models.Add(new ColorGuide(this, this.m_data));
			// A texture is built only when none exists yet, so a later Setup keeps the texture
			// already uploaded.
			if (this.m_texture == null) {
				this.MakeSurfaceDib();
				this.SetupTexture();
			}
		}

		/// <summary>
		/// 視点行列でモデルを描画する
		/// </summary>
		public virtual void Render(ModelView modelView)
		{
			OpenGLAPI.wglMakeCurrent(this.m_hDC, this.m_hglRenderingContext);
			this.m_currentModelView = modelView;
			// The projection is rebuilt on every frame because the orthographic extent depends on
			// the translation of the view being drawn.
			this.SetupProjection();

			Color back = this.m_data.ApplicationData.BackgroundColor;
			Module1.glClearColor(back.R / 255f, back.G / 255f, back.B / 255f, 1f);
			Module1.glClear(GL_COLOR_BUFFER_BIT | GL_DEPTH_BUFFER_BIT);

			Module1.glMatrixMode(GL_MODELVIEW);
			// The light is positioned under an identity matrix, before the view matrix is applied,
			// so its direction is fixed relative to the viewer. A w of 0 makes it a directional
			// light.
			Module1.glLoadIdentity();
			D3ViewerLightData light = this.m_data.ApplicationData.LightData;
			float* position = stackalloc float[4];
			position[0] = (float)light.X;
			position[1] = (float)light.Y;
			position[2] = (float)light.Z;
			position[3] = 0f;
			Module1.glLightfv(GL_LIGHT0, GL_POSITION, position);

			double* matrix = stackalloc double[16];
			AffineMatrix m = (modelView != null) ? modelView.Matrix : new ModelView().Matrix;
			// GL expects column-major order, so element col*4+row takes m[row, col]. For example,
			// the translation m[0,3] goes to matrix[12].
			for (int col = 0; col < 4; col++) {
				for (int row = 0; row < 4; row++) {
					matrix[col * 4 + row] = m[row, col];
				}
			}
			Module1.glMultMatrixd(matrix);

			// Lighting is reset to its default before any model draws, because models may switch
			// it.
			this.EnableStrictColorLight(false);
			this.m_backModels.Render();
			this.m_models.Render();
			this.m_frontModels.Render();
			Module1.glFlush();
		}

		/// <summary>
		/// 画面上の点から、そこに描かれた面の3D座標を求める
		/// </summary>
		public virtual Point3D GetD3Position(Point point)
		{
			OpenGLAPI.wglMakeCurrent(this.m_hDC, this.m_hglRenderingContext);
			double* model = stackalloc double[16];
			double* projection = stackalloc double[16];
			int* viewport = stackalloc int[4];
			this.GetMatrices(model, projection, viewport);
			float depth = 1f;
			// Window y grows downward while GL's viewport y grows upward. With a viewport 200
			// high, point.Y 0 reads GL row 199.
			int y = viewport[3] - point.Y - 1;
			Module1.glReadPixels(point.X, y, 1, 1, GL_DEPTH_COMPONENT, GL_FLOAT, &depth);
			// A depth of 1 is the cleared far value, so nothing was drawn at that pixel and Empty
			// is returned.
			if (depth >= 1f) {
				return Point3D.Empty;
			}
			double x3, y3, z3;
			Module1.gluUnProject(point.X, y, depth, model, projection, viewport, &x3, &y3, &z3);
			return new Point3D(x3, y3, z3);
		}

		/// <summary>
		/// 3D座標が描かれる画面上の点を求める
		/// </summary>
		public virtual Point GetD2Position(Point3D point)
		{
			double* model = stackalloc double[16];
			double* projection = stackalloc double[16];
			int* viewport = stackalloc int[4];
			this.GetMatrices(model, projection, viewport);
			double x, y, z;
			Module1.gluProject(point.X, point.Y, point.Z, model, projection, viewport, &x, &y, &z);
			// The projected y is flipped back to window coordinates and truncated to an int.
			return new Point((int)x, viewport[3] - (int)y - 1);
		}

		/// <summary>
		/// true: 色をそのまま出す(ライトなし)、false: ライトが有効ならライトで陰影を付ける
		/// </summary>
		public virtual void EnableStrictColorLight(bool value)
		{
			// Lighting goes on only when value is false and the light is enabled. Otherwise raw
			// colours are drawn.
			if (!value && this.m_data.ApplicationData.LightData.Enabled) {
				Module1.glEnable(GL_LIGHTING);
				Module1.glEnable(GL_COLOR_MATERIAL);
			} else {
				Module1.glDisable(GL_LIGHTING);
				Module1.glDisable(GL_COLOR_MATERIAL);
			}
		}

		/// <summary>
		/// 軸線を引き、目盛りの数値と矢印を描く
		/// </summary>
		internal void DrawAxisLine(Point3D start, Point3D end, double maxValue, int divide, Axis axis)
		{
			OpenGLAPI.glBegin(GL_LINES);
			this.SetVertex(start.X, start.Y, start.Z);
			this.SetVertex(end.X, end.Y, end.Z);
			OpenGLAPI.glEnd();
			if (!this.m_data.ApplicationData.D3AxesHideText) {
				// This draws divide+1 labels, evenly spaced. With divide 4 and maxValue 100, the
				// labels read 0, 25, 50, 75 and 100 from start to end.
				for (int i = 0; i <= divide; i++) {
					double t = (double)i / divide;
					this.DrawString(start.X + (end.X - start.X) * t, start.Y + (end.Y - start.Y) * t, start.Z + (end.Z - start.Z) * t,
						(maxValue * t).ToString(D3ViewerConstants.ValueFormat));
				}
			}
			if (this.m_data.ApplicationData.D3DispArrow) {
				this.DrawArrow(end.X, end.Y, end.Z, axis);
			}
		}

		/// <summary>
		/// 高さ方向の表示倍率(反転を含む)
		/// </summary>
		internal double DisplayRatioZ
		{
			// InvertZ flips the sign, for example 2.0 becomes -2.0.
			get { return this.m_data.ApplicationData.InvertZ ? -this.m_data.ApplicationData.D3RatioZ : this.m_data.ApplicationData.D3RatioZ; }
		}

		/// <summary>
		/// 文字列を描いた画像 (RGB24)。フォントがなければ既定のフォントで描く
		/// </summary>
		internal static Dib MakeTextDib(string text, Font font, Color foreColor, Color backColor)
		{
			font = font ?? SystemFonts.DefaultFont;
			Size size;
			// The text is measured on a 1x1 scratch bitmap first. Each side is at least 1, so
			// empty text still gives a valid bitmap.
			using (Bitmap measure = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(measure))
			{
				SizeF textSize = g.MeasureString(text ?? string.Empty, font);
				size = new Size(System.Math.Max(1, (int)textSize.Width), System.Math.Max(1, (int)textSize.Height));
			}
			using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				using (Brush brush = new SolidBrush(foreColor))
				{
					g.Clear(backColor);
					g.DrawString(text ?? string.Empty, font, brush, 0, 0);
				}
				// The Dib is made before the bitmap is disposed, and the caller owns it; DrawText
				// disposes it after drawing.
				return Dib.FromImage(bitmap);
			}
		}

		/// <summary>
		/// 画面上の位置 (左上、ピクセル) に文字列を描く
		/// </summary>
		internal void DrawText(Point location, string text, Font font, Color foreColor, Color backColor)
		{
			using (Dib dib = MakeTextDib(text, font, foreColor, backColor))
			{
				this.DrawDib(location, dib);
			}
		}

		/// <summary>
		/// 画面上の位置 (左上、ピクセル) に画像をそのまま描く
		/// </summary>
		internal void DrawDib(Point location, Dib dib)
		{
			double* model = stackalloc double[16];
			double* projection = stackalloc double[16];
			int* viewport = stackalloc int[4];
			this.GetMatrices(model, projection, viewport);
			double x, y, z;
			// glDrawPixels draws upward from the raster position, so this unprojects the image's
			// bottom row. With a viewport 200 high, location.Y 10 and an image 20 high, y is 170
			// and the image covers window rows 10 to 29. The small depth places it near the near
			// plane.
			Module1.gluUnProject(location.X, viewport[3] - location.Y - dib.Height, 0.001, model, projection, viewport, &x, &y, &z);
			Module1.glRasterPos3d(x, y, z);
			this.DrawDib(dib);
		}

		/// <summary>
		/// 現在のラスター位置に画像を描く (深度は見ない)
		/// </summary>
		internal void DrawDib(Dib dib)
		{
			// Depth testing is off so the image is never hidden by the model. Depth testing is
			// turned back on afterwards, but texturing is left off.
			Module1.glDisable(GL_DEPTH_TEST);
			Module1.glDisable(GL_TEXTURE_2D);
			Module1.glPixelStorei(0x0CF5u, 1);
			Module1.glDrawPixels(dib.Width, dib.Height, 0x1907u, 0x1401u, dib.DibBits.ToPointer());
			Module1.glEnable(GL_DEPTH_TEST);
		}

		private void GetMatrices(double* model, double* projection, int* viewport)
		{
			Module1.glGetDoublev(GL_MODELVIEW_MATRIX, model);
			Module1.glGetDoublev(GL_PROJECTION_MATRIX, projection);
			Module1.glGetIntegerv(GL_VIEWPORT, viewport);
		}

		private void SetupProjection()
		{
			// Clamping to 1 keeps the viewport valid and the aspect free of division by zero when
			// the window has no area.
			int width = System.Math.Max(1, this.m_size.Width);
			int height = System.Math.Max(1, this.m_size.Height);
			Module1.glViewport(0, 0, width, height);
			Module1.glMatrixMode(GL_PROJECTION);
			Module1.glLoadIdentity();
			double aspect = (double)width / height;
			double angle = this.m_data.ApplicationData.PerspectiveAngle;
			if (this.m_data.ApplicationData.EnablePerspective) {
				// PerspectiveAngle is in radians and gluPerspective takes degrees.
				Module1.gluPerspective(angle * 180.0 / System.Math.PI, aspect, 0.1, 100.0);
			} else {
				double distance = (this.m_currentModelView != null) ? System.Math.Abs(this.m_currentModelView.TranslateMatrix[2, 3]) : -D3ViewerConstants.DefaultZ;
				// The half height equals what the perspective angle would show at the view
				// distance. With a distance of 10 and an angle of π/3, half is 10·tan(π/6), about
				// 5.77.
				double half = distance * System.Math.Tan(angle / 2.0);
				Module1.glOrtho(-half * aspect, half * aspect, -half, half, -100.0, 100.0);
			}
			// Ends in model-view mode so that later matrix calls act on the view.
			Module1.glMatrixMode(GL_MODELVIEW);
		}

		/// <summary>
		/// 表示方法に応じて面に貼る画像を作る
		/// </summary>
		private void MakeSurfaceDib()
		{
			// The old images are disposed before the display mode picks new ones.
			if (this.m_surfaceDib != null) {
				this.m_surfaceDib.Dispose();
				this.m_surfaceDib = null;
			}
			if (this.m_blendDib != null) {
				this.m_blendDib.Dispose();
				this.m_blendDib = null;
			}
			D3ViewerModelData model = this.m_data.ModelData;
			switch (this.m_data.ApplicationData.D3DispMode) {
				case DisplayMethods.Texture:
					this.m_surfaceDib = D3Utility.Resize(model.DibTexture, model.ImageSize);
					break;
				case DisplayMethods.Brightness:
					this.m_surfaceDib = (Dib)this.m_data.PseudoBrightnessDib.Clone();
					break;
				case DisplayMethods.Surface:
					this.m_surfaceDib = this.MakeHeightColorDib(this.m_data.ApplicationData.SurfaceDrawingMethod == SurfaceDrawingMethods.Texture);
					break;
				case DisplayMethods.TextureSurfaceBlend:
					this.m_surfaceDib = this.MakeHeightColorDib(true);
					// The surface keeps the height colours, and a separate 512x512 image is set
					// aside for MakeBlendDib to fill.
					this.m_blendDib = new Dib(new Size(512, 512), ImageTypes.RGB24);
					break;
				default:
					this.m_surfaceDib = this.MakeHeightColorDib(false);
					break;
			}
		}

		// 高さを疑似カラーにした画像(colored=false なら白: 色は頂点色で付く)
		private Dib MakeHeightColorDib(bool colored)
		{
			D3ViewerModelData model = this.m_data.ModelData;
			Dib dib = new Dib(model.ImageSize, ImageTypes.RGB24);
			byte* p = (byte*)dib.DibBits.ToPointer();
			for (int y = 0; y < model.ImageHeight; y++) {
				for (int x = 0; x < model.ImageWidth; x++) {
					Color color = colored ? this.m_data.GetColor(this.m_data.GetClippedHeight(x, y)) : Color.White;
					// Rows are stored bottom up, so with an image 100 high, y 0 is written to
					// buffer row 99.
					byte* pixel = p + 3 * (model.ImageWidth * (model.ImageHeight - y - 1) + x);
					pixel[0] = color.R;
					pixel[1] = color.G;
					pixel[2] = color.B;
				}
			}
			return dib;
		}

		/// <summary>
		/// 面の画像をテクスチャーに転送する
		/// </summary>
		private void SetupTexture()
		{
			OpenGLAPI.wglMakeCurrent(this.m_hDC, this.m_hglRenderingContext);
			// m_currentTexture is cleared before the old texture is disposed and replaced.
			this.m_currentTexture = null;
			if (this.m_texture != null) {
				this.m_texture.Dispose();
			}
			this.m_texture = new TextureOpenGL(this.m_data.ModelData.ImageSize);
			if (this.m_blendDib != null) {
				// In blend mode the surface is resized to the texture's image size before
				// MakeBlendDib, and the blended image is uploaded instead of the surface.
				Dib surface = D3Utility.Resize(this.m_surfaceDib, this.m_texture.DibTexture.Size);
				this.m_surfaceDib.Dispose();
				this.m_surfaceDib = surface;
				this.MakeBlendDib();
				this.m_texture.SetImage(this.m_blendDib);
			} else {
				this.m_texture.SetImage(this.m_surfaceDib);
			}
			if (this.m_mixShadingTexture != null) {
				this.m_mixShadingTexture.Dispose();
				this.m_mixShadingTexture = null;
			}
			// The mix-shading texture is rebuilt on each call and updated with the current view,
			// which may still be null during the first Setup.
			if (this.m_data.ApplicationData.MixShadingData.Enabled) {
				this.m_mixShadingTexture = new MixShadingTexture(this.m_data);
				this.m_mixShadingTexture.Update(this.m_currentModelView);
			}
		}
	}
}

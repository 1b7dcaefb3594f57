/*
 * Draws the model with OpenGL and converts between image pixel indices, 16-bit Z values and scaled
 * drawing coordinates. SetupRatio sizes each axis against the largest physical size, and
 * CreateLookupTables bakes those ratios into a coordinate for every index. ModelToD3, D3ToModel
 * and the SetVertex and DrawString helpers all use the same ratios to move between pixel space and
 * drawing space. Change events from the viewer data trigger rebuilds, but only while a rendering
 * context is held. Text is drawn from bitmap display lists numbered by character code, and
 * whichever texture is current carries the shared texture plugin.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using MiraTo.D2Model.Roi;
using MiraTo.Library.OpenGL;
using MiraTo.D3Viewer.Core.Utility;

namespace MiraTo.D3Viewer.Core
{
	internal unsafe partial class D3ViewOpenGL : IRenderer
	{
		private D3ViewerData m_data;
		private ITexture m_currentTexture;
		private TextureOpenGL m_texture;
		private Dib m_surfaceDib;
		private Dib m_blendDib;
		private MixShadingTexture m_mixShadingTexture;
		private HDC__* m_hDC;
		private uint m_flags;
		/// <summary>
		/// Null until a context exists; the change handlers and Reset both treat null as "no live
		/// context".
		/// </summary>
		private HGLRC__* m_hglRenderingContext;
		private System.Drawing.Size m_size;
		private int m_textureWidth;
		private int m_textureHeight;
		private D3ModelManager m_models;
		private D3ModelManager m_frontModels;
		private D3ModelManager m_backModels;
		private ShapeVertices m_vertices;
		private int m_maxHeight;
		/// <summary>
		/// Drawing-space X for each image column, with one entry per column; it is reallocated and
		/// refilled whenever the ratios or the image width change.
		/// </summary>
		private double[] m_xTable;
		private double[] m_yTable;
		/// <summary>
		/// Drawing-space Z for every possible 16-bit Z value, so it always holds 65536 entries and
		/// must be allocated before CreateLookupTables fills it.
		/// </summary>
		private double[] m_zTable;
		/// <summary>
		/// Each axis's share of the largest physical axis size, between 0 and 1, set by SetupRatio
		/// and applied to every coordinate this class emits.
		/// </summary>
		private double m_ratioX;
		private double m_ratioY;
		private double m_ratioZ;
		private ModelView m_currentModelView;
		private ITexturePlugin m_texturePlugin;

		/// <summary>
		/// SetupRatio must run before CreateLookupTables because the tables are multiplied by the
		/// ratios. The three change handlers attached here stay attached for the object's lifetime;
		/// Dispose does not remove them.
		/// </summary>
		public D3ViewOpenGL(D3ViewerData data, HDC__* hDC, uint flags)
		{
			this.m_data = data;
			this.m_hDC = hDC;
			this.m_flags = flags;
			this.m_hglRenderingContext = (HGLRC__*)0;
			this.m_models = new D3ModelManager();
			this.m_frontModels = new D3ModelManager();
			this.m_backModels = new D3ModelManager();
			this.SetupRatio();
			this.m_zTable = new double[65536];
			this.CreateLookupTables();
			this.m_data.Change += new System.EventHandler(this.Data_Change);
			this.m_data.ModelData.Change += new MiraTo.D3Viewer.Core.D3ViewerModelDataChangedEventHandler(this.ModelData_Change);
			this.m_data.ApplicationData.Change += new MiraTo.D3Viewer.Core.D3ViewerApplicationDataChangedEventHandler(this.ApplicationData_Change);
		}
		/// <summary>
		/// Makes this context current first, so any disposal below that issues GL calls acts on it,
		/// then unbinds and deletes the context. Clearing the handle afterwards makes the change
		/// handlers skip their work and lets Reset tell whether a context is live.
		/// </summary>
		public virtual void Dispose()
		{
			OpenGLAPI.wglMakeCurrent(this.m_hDC, this.m_hglRenderingContext);
			this.m_models.Clear();
			if (this.m_texture != null) {
				this.m_texture.Dispose(); this.m_texture = null;
			}
			if (this.m_mixShadingTexture != null) {
				this.m_mixShadingTexture.Dispose(); this.m_mixShadingTexture = null;
			}
			if (this.m_surfaceDib != null) {
				this.m_surfaceDib.Dispose(); this.m_surfaceDib = null;
			}
			if (this.m_blendDib != null) {
				this.m_blendDib.Dispose(); this.m_blendDib = null;
			}
			this.m_currentTexture = null;
			OpenGLAPI.wglMakeCurrent(null, (HGLRC__*)0);
			OpenGLAPI.wglDeleteContext(this.m_hglRenderingContext);
			this.m_hglRenderingContext = (HGLRC__*)0;
			if (this.m_openTKContext != null) {
				this.m_openTKContext.Dispose(); this.m_openTKContext = null;
			}
		}
		
		public virtual ModelView CurrentModelView { get { return this.m_currentModelView; } }
		public virtual ID3ModelManager FrontModels { get { return this.m_frontModels; } }
		public virtual ID3ModelManager BackModels { get { return this.m_backModels; } }
		public virtual System.Drawing.Size Size { get { return this.m_size; } }
		public ShapeVertices Vertices { get { return this.m_vertices; } }
		internal IntPtr HandleDC { get { return new IntPtr(this.m_hDC); } }
		internal uint Flags { get { return this.m_flags; } }

		/// <summary>
		/// Tears down any live context, adopts the new device context and flags, rebuilds ratios
		/// and tables from the current data, then passes the size to Setup.
		/// </summary>
		public void Reset(System.Drawing.Size size, HDC__* hDC, uint flags)
		{
			if (this.m_hglRenderingContext != null) {
				this.Dispose();
			}
			this.m_hDC = hDC;
			this.m_flags = flags;
			this.SetupRatio();
			this.m_zTable = new double[65536];
			this.CreateLookupTables();
			this.Setup(size);
		}
		public void Reset(System.Drawing.Size size, HDC__* hDC)
		{
			this.Reset(size, hDC, this.m_flags);
		}
		
		/// <summary>
		/// Only records the size; the change handlers later pass m_size to Setup.
		/// </summary>
		public virtual void SetSize(System.Drawing.Size size)
		{
			this.m_size = size;
		}
		
		public virtual void SwapBuffers()
		{
			OpenGLAPI.SwapBuffers(this.m_hDC);
		}
		
		/// <summary>
		/// Passes the point unscaled, so callers must supply drawing-space coordinates such as
		/// those from ModelToD3; the other overloads apply the axis ratios themselves.
		/// </summary>
		public virtual void SetVertex(Point3D point)
		{
			OpenGLAPI.glVertex3d(point.X, point.Y, point.Z);
		}
		/// <summary>
		/// offsetZ is added after scaling, so it is a fixed drawing-space shift: with m_ratioZ 0.5,
		/// z 1 and offsetZ 0.02 the vertex Z is 0.52.
		/// </summary>
		public void SetVertex(double x, double y, double z, double offsetZ)
		{
			OpenGLAPI.glVertex3d(this.m_ratioX * x, this.m_ratioY * y, this.m_ratioZ * z + offsetZ);
		}
		public void SetVertex(double x, double y, double z)
		{
			OpenGLAPI.glVertex3d(this.m_ratioX * x, this.m_ratioY * y, (this.m_ratioZ * z + 0));
		}
		/// <summary>
		/// Draws an open three-sided pyramid whose tip lies ArrowLength beyond the scaled point
		/// along the chosen axis. Its nine vertices form three triangles that share the tip, with
		/// base corners at ArrowWidth and at the cos/sin offsets mirrored in the other
		/// perpendicular. Only the anchor point is ratio-scaled; length and width are not. An Axis
		/// outside X, Y and Z emits no vertices.
		/// </summary>
		public void DrawArrow(double x, double y, double z, Axis axis)
		{
			x = this.m_ratioX * x;
			y = this.m_ratioY * y;
			z = this.m_ratioZ * z;
			double otherX, sinWidth, minusZ, plusZ, cornerX, cosWidth;
			double arrowWidth = D3ViewerConstants.ArrowWidth;
			cosWidth = System.Math.Cos(2.0943951023931953) * D3ViewerConstants.ArrowWidth;
			sinWidth = System.Math.Sin(2.0943951023931953) * D3ViewerConstants.ArrowWidth;
			// Mode 4 is GL_TRIANGLES. The finally keeps glBegin and glEnd paired even if a vertex
			// call throws.
			OpenGLAPI.glBegin(4u);
			try {
				OpenGLAPI.glColor3d(1, 1, 1);
				switch (axis) {
					case Axis.X:
						OpenGLAPI.glVertex3d(D3ViewerConstants.ArrowLength + x, y, z);
						double cornerY = arrowWidth + y;
						OpenGLAPI.glVertex3d(x, cornerY, z);
						plusZ = sinWidth + z;
						double otherY = cosWidth + y;
						OpenGLAPI.glVertex3d(x, otherY, plusZ);
						OpenGLAPI.glVertex3d(D3ViewerConstants.ArrowLength + x, y, z);
						OpenGLAPI.glVertex3d(x, cornerY, z);
						minusZ = z - sinWidth;
						OpenGLAPI.glVertex3d(x, otherY, minusZ);
						OpenGLAPI.glVertex3d(D3ViewerConstants.ArrowLength + x, y, z);
						OpenGLAPI.glVertex3d(x, otherY, plusZ);
						OpenGLAPI.glVertex3d(x, otherY, minusZ);
						break;
					case Axis.Y:
						OpenGLAPI.glVertex3d(x, D3ViewerConstants.ArrowLength + y, z);
						cornerX = arrowWidth + x;
						OpenGLAPI.glVertex3d(cornerX, y, z);
						plusZ = sinWidth + z;
						otherX = cosWidth + x;
						OpenGLAPI.glVertex3d(otherX, y, plusZ);
						OpenGLAPI.glVertex3d(x, D3ViewerConstants.ArrowLength + y, z);
						OpenGLAPI.glVertex3d(cornerX, y, z);
						minusZ = z - sinWidth;
						OpenGLAPI.glVertex3d(otherX, y, minusZ);
						OpenGLAPI.glVertex3d(x, D3ViewerConstants.ArrowLength + y, z);
						OpenGLAPI.glVertex3d(otherX, y, plusZ);
						OpenGLAPI.glVertex3d(otherX, y, minusZ);
						break;
					case Axis.Z:
						OpenGLAPI.glVertex3d(x, y, D3ViewerConstants.ArrowLength + z);
						cornerX = arrowWidth + x;
						OpenGLAPI.glVertex3d(cornerX, y, z);
						double plusY = sinWidth + y;
						otherX = cosWidth + x;
						OpenGLAPI.glVertex3d(otherX, plusY, z);
						OpenGLAPI.glVertex3d(x, y, D3ViewerConstants.ArrowLength + z);
						OpenGLAPI.glVertex3d(cornerX, y, z);
						double minusY = y - sinWidth;
						OpenGLAPI.glVertex3d(otherX, minusY, z);
						OpenGLAPI.glVertex3d(x, y, D3ViewerConstants.ArrowLength + z);
						OpenGLAPI.glVertex3d(otherX, plusY, z);
						OpenGLAPI.glVertex3d(otherX, minusY, z);
						break;
				}
			} finally {
				OpenGLAPI.glEnd();
			}
		}
		/// <summary>
		/// Each character's code is used directly as a display-list number, the same numbering
		/// SetupFont uses, so glyphs appear for characters whose lists were built there. An empty
		/// string only sets the raster position.
		/// </summary>
		public void DrawString(double x, double y, double z, double offsetZ, string text)
		{
			OpenGLAPI.glRasterPos3d(this.m_ratioX * x, this.m_ratioY * y, this.m_ratioZ * z + offsetZ);
			int i = 0;
			if (i < text.Length) {
				do {
					OpenGLAPI.glCallList(text[i]);
					i++;
				} while (i < text.Length);
			}
		}
		public void DrawString(double x, double y, double z, string text)
		{
			OpenGLAPI.glRasterPos3d(this.m_ratioX * x, this.m_ratioY * y, this.m_ratioZ * z);
			int i = 0;
			if (i < text.Length) {
				do {
					OpenGLAPI.glCallList(text[i]);
					i++;
				} while (i < text.Length);
			}
		}
		
		public virtual void SetMaterialColor(System.Drawing.Color color)
		{
			OpenGLAPI.glColor3ub(color.R, color.G, color.B);
		}
		
		/// <summary>
		/// Any type other than D3 or MixShading keeps the current texture. The current texture is
		/// activated on every call. The plugin moves from the old texture to the new one only when
		/// the selection actually changes, so the previous texture stops holding it.
		/// </summary>
		public virtual void SelectTexture(RenderingTextureType type)
		{
			ITexture iTexture = this.m_currentTexture;
			switch (type) {
				case RenderingTextureType.D3:
					this.m_currentTexture = this.m_texture;
					break;
				case RenderingTextureType.MixShading:
					this.m_currentTexture = this.m_mixShadingTexture;
					break;
			}
			if (this.m_currentTexture != null) {
				this.m_currentTexture.Activate();
			}
			if (this.m_currentTexture != iTexture) {
				if (iTexture != null) {
					iTexture.SetPlugin(null);
				}
				if (this.m_currentTexture != null) {
					this.m_currentTexture.SetPlugin(this.m_texturePlugin);
				}
			}
		}
		
		public virtual void SetTexturePoint(System.Drawing.Point point)
		{
			ITexture currentTexture = this.m_currentTexture;
			if (currentTexture != null) {
				currentTexture.SetPoint(point);
			}
		}
		
		/// <summary>
		/// Clip limits are inclusive indices, so the width is MaxX - MinX + 1. Unclipped, a
		/// 512-column image gives 0..511 and width 512; clipping to 100..199 gives X 100 and width
		/// 100. X and Y clipping apply independently.
		/// </summary>
		public virtual System.Drawing.Rectangle GetClippingBounds()
		{
			int minX = 0;
			int maxX = this.m_data.ModelData.ImageWidth - 1;
			if (this.m_data.ApplicationData.ClippingData.ClipX) {
				minX = this.m_data.ApplicationData.ClippingData.MinX;
				maxX = this.m_data.ApplicationData.ClippingData.MaxX;
			}
			int minY = 0;
			int maxY = this.m_data.ModelData.ImageHeight - 1;
			if (this.m_data.ApplicationData.ClippingData.ClipY) {
				minY = this.m_data.ApplicationData.ClippingData.MinY;
				maxY = this.m_data.ApplicationData.ClippingData.MaxY;
			}
			return new System.Drawing.Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
		}
		
		/// <summary>
		/// Clamps each index into its table before the lookup, so out-of-range pixels snap to the
		/// nearest edge: X 600 on a 512-wide image reads m_xTable[511]. With an image width or
		/// height of 0 the clamp limit is -1 and the lookup throws.
		/// </summary>
		public virtual Point3D ModelToD3(Point3 model)
		{
			int x = model.X;
			x = System.Math.Max(x, 0);
			x = System.Math.Min(x, this.m_data.ModelData.ImageWidth - 1);
			int y = model.Y;
			y = System.Math.Max(y, 0);
			y = System.Math.Min(y, this.m_data.ModelData.ImageHeight - 1);
			int z = model.Z;
			z = System.Math.Max(z, 0);
			z = System.Math.Min(z, 65535);
			return new Point3D(this.m_xTable[x], this.m_yTable[y], this.m_zTable[z]);
		}
		
		/// <summary>
		/// Reverses the lookup tables: removes the axis ratio, then maps -1..1 onto indices, with Y
		/// flipped so that +1 lands on row 0. With width 512 and X ratio 1, X 0 gives (0 + 1) / 2 *
		/// 512 = 256. Results are truncated toward zero and not clamped, so points outside the
		/// model give indices outside the image.
		/// </summary>
		public virtual Point3 D3ToModel(Point3D d3)
		{
			double x = d3.X;
			double y = d3.Y;
			double z = d3.Z;
			x = x / this.m_ratioX;
			y = y / this.m_ratioY;
			z = z / this.m_ratioZ;
			double imageWidth = this.m_data.ModelData.ImageWidth;
			double offsetX = x - D3ViewerConstants.ModelXMin;
			int modelX = (int)(offsetX / (D3ViewerConstants.ModelXMax - D3ViewerConstants.ModelXMin) * imageWidth);
			double imageHeight = this.m_data.ModelData.ImageHeight;
			double offsetY = y - D3ViewerConstants.ModelYMax;
			int modelY = (int)(offsetY / (D3ViewerConstants.ModelYMin - D3ViewerConstants.ModelYMax) * imageHeight);
			double offsetZ = z - D3ViewerConstants.ModelZMin;
			int modelZ = (int)(offsetZ / (D3ViewerConstants.ModelZMax - D3ViewerConstants.ModelZMin) * 65535);
			return new Point3(modelX, modelY, modelZ);
		}
		
		/// <summary>
		/// Scales each non-null value in place by its axis ratio; UniformAxisRange divides by the
		/// same ratios, so the two undo each other.
		/// </summary>
		public void OptimizeAxisRange(double* pX, double* pY, double* pZ)
		{
			if (pX != null) {
				*pX = this.m_ratioX * *pX;
			}
			if (pY != null) {
				*pY = this.m_ratioY * *pY;
			}
			if (pZ != null) {
				*pZ = this.m_ratioZ * *pZ;
			}
		}
		public void UniformAxisRange(double* pX, double* pY, double* pZ)
		{
			if (pX != null) {
				*pX = *pX / this.m_ratioX;
			}
			if (pY != null) {
				*pY = *pY / this.m_ratioY;
			}
			if (pZ != null) {
				*pZ = *pZ / this.m_ratioZ;
			}
		}
		
		/// <summary>
		/// Stores the plugin so later SelectTexture calls hand it to a newly selected texture, and
		/// applies it at once to the current one.
		/// </summary>
		public virtual void SetTexturePlugin(ITexturePlugin plugin)
		{
			this.m_texturePlugin = plugin;
			ITexture currentTexture = this.m_currentTexture;
			if (currentTexture != null) {
				currentTexture.SetPlugin(plugin);
			}
		}
		
		/// <summary>
		/// Z enters with the application's D3RatioZ applied on top of the data ratio, so changing
		/// D3RatioZ alone changes the result.
		/// </summary>
		public virtual double GetShapeLength()
		{
			Point3D point3D = new Point3D(this.m_ratioX, this.m_ratioY, this.m_data.ApplicationData.D3RatioZ * this.m_ratioZ);
			return point3D.Length * 2;
		}
		/// <summary>
		/// Deletes and rebuilds the bitmap lists for the digits, '+', '-', '.', 'x', 'y', 'z' and
		/// every character of both calibration units. Each list's number equals its character code,
		/// which DrawString relies on. Because glyphs are captured with the font current at build
		/// time, font changes appear only after this runs again.
		/// </summary>
		private void SetupFont()
		{
			this.DisposeFont();
			this.SetupFont(48);
			for (sbyte b = 48; b <= 57; b = (sbyte)(b + 1)) {
				this.SetupFont(b);
			}
			this.SetupFont(43);
			this.SetupFont(45);
			this.SetupFont(46);
			this.SetupFont(120);
			this.SetupFont(121);
			this.SetupFont(122);
			string calibrationUnit = this.m_data.ModelData.CalibrationUnit;
			if (calibrationUnit != null) {
				int length = calibrationUnit.Length;
				int i = 0;
				if (i < length) {
					do {
						this.SetupFont(calibrationUnit[i]);
						i++;
					} while (i < length);
				}
			}
			string gCalibrationUnit = this.m_data.ModelData.GCalibrationUnit;
			if (gCalibrationUnit != null) {
				int length2 = gCalibrationUnit.Length;
				int j = 0;
				if (j < length2) {
					do {
						this.SetupFont(gCalibrationUnit[j]);
						j++;
					} while (j < length2);
				}
			}
		}
		private void SetupFont(string str)
		{
			if (str != null) {
				int length = str.Length;
				int i = 0;
				if (0 < length) {
					do {
						this.SetupFont(str[i]);
						i++;
					} while (i < length);
				}
			}
		}
		/// <summary>
		/// Selects the application font into the DC for the duration of the call; when Font is
		/// null, whatever font the DC already holds is used. After building one list from the
		/// wide-character glyph, it reselects the previous font before deleting the handle made by
		/// ToHfont, because a GDI object must not be deleted while selected.
		/// </summary>
		private void SetupFont([MarshalAs(UnmanagedType.U2)] char ch)
		{
			HFONT__* hFont = (HFONT__*)0;
			IntPtr handle = IntPtr.Zero;
			if (this.m_data.ApplicationData.Font != null) {
				handle = this.m_data.ApplicationData.Font.ToHfont();
				hFont = (HFONT__*)handle.ToPointer();
				hFont = (HFONT__*)OpenGLAPI.SelectObject(this.m_hDC, hFont);
			}
			byte[] bytes = Encoding.Unicode.GetBytes(new string(new char[]
			{
				ch
			}));
			// Recombines the little-endian UTF-16 bytes into the character's code unit. For
			// example, 'µ' (U+00B5) gives bytes B5 00 and code 181, the same value as (uint)ch,
			// which becomes the list number.
			uint code = (uint)(bytes[1] * 256 + bytes[0]);
			OpenGLAPI.wglUseFontBitmapsW(this.m_hDC, code, 1u, (uint)ch);
			if (this.m_data.ApplicationData.Font != null) {
				OpenGLAPI.SelectObject(this.m_hDC, hFont);
				Module1.DeleteObject(handle.ToPointer());
			}
		}
		/// <summary>
		/// ANSI counterpart used for the fixed ASCII characters; the list number is the byte value
		/// itself.
		/// </summary>
		private void SetupFont(sbyte ch)
		{
			HFONT__* hFont = (HFONT__*)0;
			IntPtr handle = IntPtr.Zero;
			if (this.m_data.ApplicationData.Font != null) {
				handle = this.m_data.ApplicationData.Font.ToHfont();
				hFont = (HFONT__*)handle.ToPointer();
				hFont = (HFONT__*)OpenGLAPI.SelectObject(this.m_hDC, hFont);
			}
			OpenGLAPI.wglUseFontBitmapsA(this.m_hDC, (uint)ch, 1u, (uint)ch);
			if (this.m_data.ApplicationData.Font != null) {
				OpenGLAPI.SelectObject(this.m_hDC, hFont);
				Module1.DeleteObject(handle.ToPointer());
			}
		}
		private void DisposeFont()
		{
			for (sbyte b = 48; b <= 57; b = (sbyte)(b + 1)) {
				OpenGLAPI.glDeleteLists((uint)b, 1);
			}
			OpenGLAPI.glDeleteLists(43u, 1);
			OpenGLAPI.glDeleteLists(45u, 1);
			OpenGLAPI.glDeleteLists(46u, 1);
			OpenGLAPI.glDeleteLists(120u, 1);
			OpenGLAPI.glDeleteLists(121u, 1);
			OpenGLAPI.glDeleteLists(122u, 1);
			string calibrationUnit = this.m_data.ModelData.CalibrationUnit;
			if (calibrationUnit != null) {
				int length = calibrationUnit.Length;
				int i = 0;
				if (i < length) {
					do {
						this.DisposeFont(calibrationUnit[i]);
						i++;
					} while (i < length);
				}
			}
			string gCalibrationUnit = this.m_data.ModelData.GCalibrationUnit;
			if (gCalibrationUnit != null) {
				int length2 = gCalibrationUnit.Length;
				int j = 0;
				if (j < length2) {
					do {
						this.DisposeFont(gCalibrationUnit[j]);
						j++;
					} while (j < length2);
				}
			}
		}
		private void DisposeFont(string str)
		{
			if (str != null) {
				int length = str.Length;
				int i = 0;
				if (0 < length) {
					do {
						this.DisposeFont(str[i]);
						i++;
					} while (i < length);
				}
			}
		}
		/// <summary>
		/// Uses the same byte recombination as SetupFont, so the deleted list number matches the
		/// one that was created.
		/// </summary>
		private void DisposeFont([MarshalAs(UnmanagedType.U2)] char ch)
		{
			byte[] bytes = Encoding.Unicode.GetBytes(new string(new char[]
			{
				ch
			}));
			OpenGLAPI.glDeleteLists((uint)(bytes[1] * 256 + bytes[0]), 1);
		}
		private void DisposeFont(sbyte ch)
		{
			OpenGLAPI.glDeleteLists((uint)ch, 1);
		}
		/// <summary>
		/// X starts at ModelXMin and steps by 2 / width, so the last column stops one step short of
		/// ModelXMax: a width of 4 gives -1, -0.5, 0, 0.5 before ratio scaling. Y runs the other
		/// way, with row 0 at ModelYMax. Z divides by 65535, so 0 maps exactly to -1 and 65535 to
		/// +1.
		/// </summary>
		private void CreateLookupTables()
		{
			this.m_xTable = new double[this.m_data.ModelData.ImageWidth];
			this.m_yTable = new double[this.m_data.ModelData.ImageHeight];
			for (int i = 0; i < this.m_data.ModelData.ImageWidth; i++) {
				double rateX = (double)i / this.m_data.ModelData.ImageWidth;
				double spanX = (D3ViewerConstants.ModelXMax - D3ViewerConstants.ModelXMin) * rateX;
				double modelX = D3ViewerConstants.ModelXMin + spanX;
				this.m_xTable[i] = this.m_ratioX * modelX;
			}
			for (int j = 0; j < this.m_data.ModelData.ImageHeight; j++) {
				double rateY = (double)j / this.m_data.ModelData.ImageHeight;
				double spanY = (D3ViewerConstants.ModelYMin - D3ViewerConstants.ModelYMax) * rateY;
				double modelY = D3ViewerConstants.ModelYMax + spanY;
				this.m_yTable[j] = this.m_ratioY * modelY;
			}
			for (int k = 0; k <= 65535; k++) {
				double spanZ = (D3ViewerConstants.ModelZMax - D3ViewerConstants.ModelZMin) * ((double)k / 65535);
				double modelZ = D3ViewerConstants.ModelZMin + spanZ;
				this.m_zTable[k] = this.m_ratioZ * modelZ;
			}
		}
		
		/// <summary>
		/// The largest of the X, Y and clipped Z sizes becomes 1 and the others become fractions of
		/// it: sizes of 1000, 500 and 50 nm give 1, 0.5 and 0.05. If all three are 0, the divisions
		/// produce NaN.
		/// </summary>
		private void SetupRatio()
		{
			double maxSizeNM = System.Math.Max(0, this.m_data.ModelData.XSizeNM);
			maxSizeNM = System.Math.Max(maxSizeNM, this.m_data.ModelData.YSizeNM);
			maxSizeNM = System.Math.Max(maxSizeNM, this.m_data.ClippedZSizeNM);
			this.m_ratioX = this.m_data.ModelData.XSizeNM / maxSizeNM;
			this.m_ratioY = this.m_data.ModelData.YSizeNM / maxSizeNM;
			this.m_ratioZ = this.m_data.ClippedZSizeNM / maxSizeNM;
		}
		
		/// <summary>
		/// Like the other handlers, does nothing until a rendering context exists. Otherwise it
		/// rebuilds everything in the order ratio, tables, Setup, surface DIB, texture.
		/// </summary>
		private void Data_Change(object sender, EventArgs e)
		{
			if (this.m_hglRenderingContext != null) {
				this.SetupRatio();
				this.CreateLookupTables();
				this.Setup(this.m_size);
				this.MakeSurfaceDib();
				this.SetupTexture();
			}
		}
		/// <summary>
		/// Mix-shading changes only refresh the texture; every other change, listed or not, goes
		/// through the full rebuild.
		/// </summary>
		private void ModelData_Change(object sender, D3ViewerModelDataChangedEventArgs e)
		{
			if (this.m_hglRenderingContext != null) {
				switch (e.ChangedData) {
					case D3ViewerModelChangedData.TextureChanged:
					case D3ViewerModelChangedData.TextureWidth:
					case D3ViewerModelChangedData.TextureHeight:
					case D3ViewerModelChangedData.TextureWidthHeight:
					case D3ViewerModelChangedData.SurfaceDibChanged:
					case D3ViewerModelChangedData.BlendDibChanged:
						this.SetupRatio();
						this.CreateLookupTables();
						this.Setup(this.m_size);
						this.MakeSurfaceDib();
						this.SetupTexture();
						break;
					case D3ViewerModelChangedData.MixShadingDibChanged:
					case D3ViewerModelChangedData.MixShadingTextureChanged:
						this.SetupTexture();
						break;
					default:
						this.SetupRatio();
						this.CreateLookupTables();
						this.Setup(this.m_size);
						this.MakeSurfaceDib();
						this.SetupTexture();
						break;
				}
			}
		}
		/// <summary>
		/// Changes are grouped by how much must be rebuilt. Display toggles such as axes, arrows
		/// and slice position need nothing here; view settings only rerun Setup. Surface-appearance
		/// settings also remake the surface DIB and texture, and clipping also recomputes ratios
		/// and tables. Values not listed are ignored.
		/// </summary>
		private void ApplicationData_Change(object sender, D3ViewerApplicationDataChangedEventArgs e)
		{
			if (this.m_hglRenderingContext != null) {
				switch (e.ChangedData) {
					case D3ViewerApplicationChangedData.Update:
					case D3ViewerApplicationChangedData.ClippingData:
						this.SetupRatio();
						this.CreateLookupTables();
						this.Setup(this.m_size);
						this.MakeSurfaceDib();
						this.SetupTexture();
						break;
					case D3ViewerApplicationChangedData.SliceZPos:
					case D3ViewerApplicationChangedData.D3DispScaleZ:
					case D3ViewerApplicationChangedData.D3DispZLock:
					case D3ViewerApplicationChangedData.D3DispAxes:
					case D3ViewerApplicationChangedData.D3DispArrow:
					case D3ViewerApplicationChangedData.D3DispScaleLine:
					case D3ViewerApplicationChangedData.D3AxesHideText:
						break;
					case D3ViewerApplicationChangedData.AxesNumberAutoMove:
					case D3ViewerApplicationChangedData.D3RatioZ:
					case D3ViewerApplicationChangedData.DivideCount:
					case D3ViewerApplicationChangedData.InvertZ:
					case D3ViewerApplicationChangedData.EnablePerspective:
					case D3ViewerApplicationChangedData.WireframeData:
					case D3ViewerApplicationChangedData.Font:
						this.Setup(this.m_size);
						break;
					case D3ViewerApplicationChangedData.Smoothing:
					case D3ViewerApplicationChangedData.SmoothingMethod:
					case D3ViewerApplicationChangedData.SmoothingPoint:
					case D3ViewerApplicationChangedData.D3DispMode:
					case D3ViewerApplicationChangedData.PseudoColor:
					case D3ViewerApplicationChangedData.PseudoPalette:
					case D3ViewerApplicationChangedData.SurfaceDrawingMethod:
						this.Setup(this.m_size);
						this.MakeSurfaceDib();
						this.SetupTexture();
						break;
					case D3ViewerApplicationChangedData.LightData:
						// Lighting only affects the texture when mix shading is on; otherwise the
						// change is ignored.
						if (this.m_data.ApplicationData.MixShadingData.Enabled) {
							this.Setup(this.m_size);
							this.SetupTexture();
						}
						break;
					case D3ViewerApplicationChangedData.MixShadingData:
					case D3ViewerApplicationChangedData.TextureSurfaceBlendRatio:
						this.Setup(this.m_size);
						this.SetupTexture();
						break;
					// Recomputes ratios and tables but, unlike the clipping case, keeps the
					// existing surface DIB.
					case D3ViewerApplicationChangedData.BrightnessClippingData:
					case D3ViewerApplicationChangedData.ExpandHeightRange:
						this.SetupRatio();
						this.CreateLookupTables();
						this.Setup(this.m_size);
						this.SetupTexture();
						break;
				}
			}
		}
		/// <summary>
		/// Resizes the model's texture DIB to the size of the GL texture's DIB, then blends it with
		/// m_surfaceDib into m_blendDib using the application's blend ratio. The temporary copy is
		/// freed even if blending throws. m_texture, m_surfaceDib and m_blendDib must already
		/// exist.
		/// </summary>
		private void MakeBlendDib()
		{
			System.Drawing.Size size = this.m_texture.DibTexture.Size;
			Dib dib = D3Utility.Resize(this.m_data.ModelData.DibTexture, size);
			try {
				D3Utility.Blend(this.m_surfaceDib, dib, this.m_blendDib, this.m_data.ApplicationData.TextureSurfaceBlendRatio);
			} finally {
				dib.Dispose();
			}
		}
		public void SuppressFinalization()
		{
			GC.SuppressFinalize(this);
		}
	}
}

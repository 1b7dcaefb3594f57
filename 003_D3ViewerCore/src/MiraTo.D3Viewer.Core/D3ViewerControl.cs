/*
 * Hosts an OpenGL 3D view inside a WinForms user control and keeps it in step with a D3ViewerData
 * object. SetData wires the data, a fresh ModelView and a D3ViewOpenGL renderer together. The
 * Active property creates or tears down the child surface whose device context the renderer draws
 * into. Change events from the data and the view call Render, which draws the 3D scene, swaps
 * buffers and then paints the 2D overlay models through GDI on the same surface; the idle handler
 * repaints that overlay for a short time afterwards. Mouse input goes through a
 * ControlOperationManager, and the image capture methods redirect rendering to another device
 * context and then restore the control's own.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using MiraTo.D2Model.Drawing;
using MiraTo.D3Viewer.Core.D3Model;

namespace MiraTo.D3Viewer.Core
{
    public class D3ViewerControl : UserControl, ID3ViewerControl
    {
        /// <summary>
        /// Bounds of the camera's z translation. AdjustEyeDistance negates them and clamps the eye
        /// distance to 0.001–30, so the z translation it writes always lies between -30 and -0.001.
        /// </summary>
        private static double TranslateMin = -30;
        private static double TranslateMax = -0.001;

        /// <summary>
        /// Child render surface; the Active getter tests this field, so it is non-null exactly
        /// while the control is active.
        /// </summary>
        private Control m_picD3;
        private D3ViewerData m_data;
        /// <summary>
        /// Device context of m_picD3, taken when the control is activated and released when it is
        /// deactivated; GetImage hands it back to the renderer when it finishes.
        /// </summary>
        private IntPtr m_hDC;
        private IRenderer m_renderer;
        private D2ModelManager m_d2ModelManager;
        /// <summary>
        /// Environment.TickCount when Render last finished; application_Idle uses it to keep
        /// redrawing the 2D overlay for D3ViewerConstants.D2ModelDrawingTime milliseconds.
        /// </summary>
        private int m_renderTime;
        private ModelView m_modelView;
        /// <summary>
        /// Set only when SetData completes with non-null data and cleared for null data; the paint
        /// handler and the default mouse operation ignore events until it is true.
        /// </summary>
        private bool m_ready;
        /// <summary>
        /// Set by SuspendRender; while true Render does nothing, and ResumeRender clears it and
        /// renders once.
        /// </summary>
        private bool m_renderSuspending;
        private ControlOperationManager m_operationManager;
        private D3ColorGuide m_d3ColorGuide;
        private System.ComponentModel.IContainer components;

        public event EventHandler FrontEndControlChange;

        /// <summary>
        /// Starts inactive with no data and no device context; the default mouse operation is
        /// installed, but the operation manager gets no control until Active is set.
        /// Application.Idle is a static event, so this subscription keeps the control reachable
        /// until Dispose removes it.
        /// </summary>
        public D3ViewerControl()
        {
            InitializeComponent();
            m_ready = false;
            m_renderSuspending = false;
            m_hDC = IntPtr.Zero;
            m_d2ModelManager = new D2ModelManager();
            m_operationManager = new ControlOperationManager(null);
            m_operationManager.SetOperation(new DefaultD3ViewerControlOperation(this));
            m_renderTime = 0;

            Application.Idle += new EventHandler(application_Idle);
        }

        public virtual D3ViewerData D3ViewerData
        {
            get { return m_data; }
        }

        public virtual ModelView ModelView
        {
            get { return m_modelView; }
        }

        public virtual IRenderer Renderer
        {
            get { return m_renderer; }
        }
        
        public virtual bool Ready
        {
            get { return m_ready; }
        }

        /// <summary>
        /// Setting true creates the surface once, fills the control with it, anchors it to every
        /// edge so it follows resizing, and puts it behind other child controls. The renderer is
        /// then pointed at the surface's device context through Reset, so m_renderer must already
        /// be a D3ViewOpenGL; SetData creates it before activating. Setting false releases the
        /// context, detaches mouse handling, disposes the renderer and removes the surface.
        /// Repeating either value does nothing.
        /// </summary>
        public bool Active
        {
            set
            {
                if (value == true)
                {
                    if (m_picD3 == null)
                    {
                        m_picD3 = new RenderControl();
                        m_picD3.Location = new Point(0, 0);
                        m_picD3.Size = Size;
                        m_picD3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                        Controls.Add(m_picD3);
                        m_picD3.SendToBack();
                        m_picD3.Paint += new PaintEventHandler(picD3_Paint);

                        // Reading Handle creates the window if it does not exist yet, so a device
                        // context can be taken before the control is shown.
                        IntPtr hwnd = m_picD3.Handle;
                        m_hDC = NativeMethods.GetDC(hwnd);
                        m_hDC = NativeMethods.GetDC(hwnd);

                        ((D3ViewOpenGL)m_renderer).Reset(new Size(Width, Height), m_hDC);
                        
                        m_operationManager.SetControl(m_picD3);                        
                        
                        // Listeners hear about the change only when a new surface was actually
                        // created.
                        if (FrontEndControlChange != null) 
                        {
                            FrontEndControlChange(this, EventArgs.Empty);
                        }
                    }
                }
                else
                {
                    if (m_picD3 != null)
                    {
                        // The context is released while the surface handle still exists; the
                        // surface is disposed only afterwards.
                        NativeMethods.ReleaseDC(m_picD3.Handle, m_hDC);
                        m_operationManager.SetControl(null);
                        m_renderer.Dispose();
                        m_picD3.Paint -= new PaintEventHandler(picD3_Paint);
                        Controls.Remove(m_picD3);
                        m_picD3.Dispose();
                        m_picD3 = null;
                    }
                }
            }
            get { return m_picD3 != null; }
        }

        [Obsolete]
        public virtual Control D2ViewerControl
        {
            // Always throws NotSupportedException.
            get { throw new NotSupportedException(); }
        }

        [Obsolete]
        public virtual D2ModelManager D2ModelManager
        {
            get { return m_d2ModelManager; }
        }

        public System.Windows.Forms.Control FrontEndControl
        {
            get { return m_picD3; }
        }

        /// <summary>
        /// Old subscriptions are removed first so the previous data object no longer triggers
        /// renders here. The control is then deactivated and, for non-null data, rebuilt in this
        /// order: new ModelView, new renderer, Active = true, event subscriptions, operation
        /// initialisation, and the color guide, which is added to the renderer's front models
        /// disabled and switched on by Render when needed. Null data leaves the control inactive,
        /// not ready and without view or renderer. Passing the same object again rebuilds
        /// everything.
        /// </summary>
        public virtual void SetData(D3ViewerData data)
        {
            if (m_data != null)
            {
                m_data.Change -= new EventHandler(data_Change);
                m_data.ModelData.Change -= new D3ViewerModelDataChangedEventHandler(modelData_Change);
                m_data.ApplicationData.Change -= new D3ViewerApplicationDataChangedEventHandler(applicationData_Change);
            }
            if (m_modelView != null)
            {
                m_modelView.Change -= new EventHandler(modelView_Change);
            }
            m_data = data;

            D2ModelManager.Clear();
            m_operationManager.Uninitialize();
            Active = false;

            if (m_data != null)
            {
                m_modelView = new ModelView();
                if (m_renderer != null)
                {
                    m_renderer.Dispose();
                    m_renderer = null;
                }
                // The renderer is created with whatever m_hDC holds here (zero on first use); the
                // Active = true on the next line resets it to the new surface's context.
                m_renderer = new D3ViewOpenGL(m_data, m_hDC, 37u);
                Active = true;
                m_data.Change += new EventHandler(data_Change);
                m_data.ModelData.Change += new D3ViewerModelDataChangedEventHandler(modelData_Change);
                m_data.ApplicationData.Change += new D3ViewerApplicationDataChangedEventHandler(applicationData_Change);
                m_modelView.Change += new EventHandler(modelView_Change);
                m_operationManager.Initialize();
                D3ColorGuide d2D = new D3ColorGuide(this.m_data, this.Renderer);
                this.m_d3ColorGuide = d2D;
                this.m_d3ColorGuide.Enabled = false;
                this.Renderer.FrontModels.Add(this.m_d3ColorGuide);
                this.m_ready = true;
                
                // Invalidating the surface raises picD3_Paint, which draws the first frame now
                // that m_ready is true.
                Control temp = m_picD3;
                if (temp != null)
                {
                    temp.Invalidate();
                }
            }
            else
            {
                m_ready = false;
                m_modelView = null;
                if (m_renderer != null)
                {
                    m_renderer.Dispose();
                    m_renderer = null;
                }
                Invalidate();
            }
        }
        
        public virtual void SetOperation(ID3ViewerControlOperation operation)
        {
            m_operationManager.SetOperation(operation);
            Render();
        }

        /// <summary>
        /// Draws only when the control is visible, has data, is active and is not suspended;
        /// otherwise the call is skipped without error.
        /// </summary>
        public virtual void Render()
        {
            if (Visible == true)
            {
                if (m_data != null)
                {
                    if (Active == true && m_renderSuspending == false)
                    {
                        // Keeps the renderer's viewport matched to the control, for example when
                        // the size changed while rendering was suspended.
                        if (m_renderer.Size != Size)
                        {
                            m_renderer.SetSize(Size);
                        }
                        // Keeps the render surface behind any other child controls of this
                        // control.
                        m_picD3.SendToBack();
                        // Color guide settings are copied from ApplicationData on every frame, and
                        // the guide is drawn only for ColorGuideStyle.D2.
                        this.m_d3ColorGuide.Enabled = this.m_data.ApplicationData.ColorGuideStyle == ColorGuideStyle.D2;
                        this.m_d3ColorGuide.Location = this.m_data.ApplicationData.D2ColorGuideLocation;
                        this.m_d3ColorGuide.Size = this.m_data.ApplicationData.D2ColorGuideSize;
                        m_renderer.Render(m_modelView);

                        m_renderer.SwapBuffers();


                        // The 2D overlay is drawn with GDI after the swap, so it sits on top of
                        // the finished 3D frame; the time stamp then opens the idle redraw window.
                        DrawD2Model();
                        m_renderTime = Environment.TickCount;
                    }
                }
            }
        }

        public virtual void SuspendRender()
        {
            m_renderSuspending = true;
        }

        public virtual void ResumeRender()
        {
            m_renderSuspending = false;
            Render();
        }

        /// <summary>
        /// Renders the scene at the requested size into a temporary borderless top-most form, reads
        /// the OpenGL front buffer back and draws the 2D overlay models over it. Throws
        /// InvalidOperationException without data. The finally block always returns the renderer to
        /// the control's own size and device context and closes the form, even when rendering
        /// fails.
        /// </summary>
        public unsafe System.Drawing.Image GetImage(Size size)
        {
            if (m_data == null)
            {
                throw new InvalidOperationException();
            }

            //
            // Make sure control are painted which should be painted.
            //
            Application.DoEvents();

            Bitmap bitmap = null;

            // The bitmap currently selected into the control's device context is shown in the
            // temporary picture box while the form is on screen, and disposed at the end.
            Bitmap oldBitmap = Image.FromHbitmap(NativeMethods.GetCurrentObject(m_hDC, NativeMethods.OBJ_BITMAP));
            Form form = new Form();
            PictureBox pictureBox = new PictureBox();
            pictureBox.Dock = DockStyle.Fill;
            form.Controls.Add(pictureBox);
            form.TopMost = true;
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.Manual;
            form.Size = size;
            pictureBox.Image = oldBitmap;
            form.Show();
            // The picture box's window supplies the device context the renderer draws into, so the
            // form is shown and sized before Reset.
            IntPtr hwnd = pictureBox.Handle;
            IntPtr hdc = NativeMethods.GetDC(hwnd);

            ((D3ViewOpenGL)m_renderer).Reset(pictureBox.Size, hdc);
            try
            {
                m_renderer.Render(m_modelView);
                m_renderer.Render(m_modelView);
                bitmap = new Bitmap(size.Width, size.Height);
                int scanSize = Dib.GetScanSize(bitmap.Width);
                // One buffer of Height × scanSize bytes receives the pixels; scanSize is the row
                // stride from Dib.GetScanSize, and the loop below indexes rows with the same
                // stride.
                byte* pStream = (byte*)NativeMethods.LocalAlloc(0, new UIntPtr((uint)(bitmap.Height * scanSize))).ToPointer();
                NativeMethods.glReadBuffer(NativeMethods.GL_FRONT);
                NativeMethods.glReadPixels(0, 0, bitmap.Width, bitmap.Height, NativeMethods.GL_RGB, NativeMethods.GL_UNSIGNED_BYTE, new IntPtr(pStream));
                for (int i = 0; i < bitmap.Height; i++)
                {
                    for (int j = 0; j < bitmap.Width; j++)
                    {
                        // Each pixel is three bytes in red, green, blue order as requested with
                        // GL_RGB; pixel j of row i starts at i × scanSize + j × 3.
                        int index = i * scanSize + j * 3;
                        byte r = pStream[index];
                        byte g = pStream[index + 1];
                        byte b = pStream[index + 2];
                        Color color = Color.FromArgb(r, g, b);
                        // glReadPixels returns rows from the bottom of the image upward, so buffer
                        // row i goes to bitmap row Height − i − 1; in a 100-pixel-high image
                        // buffer row 0 becomes bitmap row 99.
                        bitmap.SetPixel(j, bitmap.Height - i - 1, color);
                    }
                }
                NativeMethods.LocalFree(new IntPtr(pStream));
                Graphics graphics = Graphics.FromImage(bitmap);
                try
                {
                    Rectangle rectangle = new Rectangle(new Point(0, 0), size);
                    // Overlay models are drawn over the captured pixels in a rectangle of the
                    // requested size.
                    D2ModelManager.Draw(graphics, rectangle);
                    graphics.Flush();
                }
                finally
                {
                    graphics.Dispose();
                }
            }
            finally
            {
                ((D3ViewOpenGL)m_renderer).Reset(new Size(Width, Height), m_hDC);
                NativeMethods.ReleaseDC(hwnd, hdc);
                form.Close();
                form.Dispose();
                oldBitmap.Dispose();
            }
            return bitmap;
        }

        /// <summary>
        /// Captures at the control's current size.
        /// </summary>
        public virtual Image GetImage()
        {
            Size size = Size;
            return this.GetImage(size);
        }

        /// <summary>
        /// Renders off screen. A memory device context with a compatible bitmap of the requested
        /// size is given to a separate D3ViewOpenGL, so the control's own renderer and surface are
        /// not redirected. The scene is rendered twice, copied into an Image and overlaid with the
        /// 2D models. Afterwards the control's renderer is set up again for the control's size, and
        /// the GDI objects are released.
        /// </summary>
        public Image GetImageNoItems(Size size)
        {
            if (m_data == null)
            {
                throw new InvalidOperationException();
            }

            Image image = null;
            IntPtr hwnd = this.Handle;
            IntPtr nativeWindowDC = NativeMethods.GetDC(hwnd);
            IntPtr memoryDC = NativeMethods.CreateCompatibleDC(nativeWindowDC);
            IntPtr newBitmap = NativeMethods.CreateCompatibleBitmap(nativeWindowDC, size.Width, size.Height);
            IntPtr oldBitmap = NativeMethods.SelectObject(memoryDC, newBitmap);
            D3ViewOpenGL d3ViewOpenGl = new D3ViewOpenGL(m_data, memoryDC, 56u);
            try
            {
                d3ViewOpenGl.Setup(size);
                d3ViewOpenGl.Render(m_modelView);
                d3ViewOpenGl.Render(m_modelView);
                image = Image.FromHbitmap(newBitmap);
                Graphics graphics = Graphics.FromImage(image);
                try
                {
                    Rectangle rectangle = new Rectangle(new Point(0, 0), size);
                    D2ModelManager.Draw(graphics, rectangle);
                    graphics.Flush();
                }
                finally
                {
                    graphics.Dispose();
                }
            }
            finally
            {
                d3ViewOpenGl.Dispose();
            }
            m_renderer.Setup(this.Size);
            // The original bitmap is selected back into the memory context before the new one is
            // deleted, because GDI does not delete a bitmap that is still selected into a device
            // context.
            NativeMethods.SelectObject(memoryDC, oldBitmap);
            NativeMethods.DeleteObject(newBitmap);
            NativeMethods.DeleteDC(memoryDC);
            NativeMethods.ReleaseDC(hwnd, nativeWindowDC);
            return image;
        }

        public Image GetImageNoItems()
        {
            Size size = Size;
            return GetImageNoItems(size);
        }

        /// <summary>
        /// Requires data, otherwise throws InvalidOperationException; the work is delegated to
        /// ModelView.Reset.
        /// </summary>
        public virtual void Reset()
        {
            if (m_data == null)
            {
                throw new InvalidOperationException();
            }

            m_modelView.Reset();
        }
        /// <summary>
        /// Computes the on-screen scale of the model's y extent at a height level from the camera's
        /// z translation and the perspective angle, which Math.Tan takes as radians. The uint cast
        /// also rejects negatives, so height must be 0–65535. Sizes are normalised by the largest
        /// nm size; height × 1/32768 − 1 maps the level to −1…≈+1, scaled by D3RatioZ and, with z
        /// clipping on, by the clipped share of 0–65535. Example: sizes 100, 50, 10, height 65535,
        /// ratio 1, no clipping, z translation −2, angle 0.5: ySizeRatio 0.5, zOffset ≈ 0.1,
        /// translateZ ≈ 1.9, result ≈ 0.5/1.9/tan(0.25) ≈ 1.03.
        /// </summary>
        public double GetShapeRatio(int height)
        {
            if ((uint)height <= 65535u)
            {
                D3ViewerClippingData clippingData = m_data.ApplicationData.ClippingData;
                double clipZRatio;
                if (clippingData.ClipZ)
                {
                    clipZRatio = ((clippingData.MaxZ - clippingData.MinZ) / 65535.0);
                }
                else
                {
                    clipZRatio = 1.0;
                }
                double maxSize = Math.Max(0.0, (double)m_data.ModelData.XSizeNM);
                maxSize = Math.Max(maxSize, (double)m_data.ModelData.YSizeNM);
                maxSize = Math.Max(maxSize, (double)m_data.ModelData.ZSizeNM);
                double ySizeRatio = (double)m_data.ModelData.YSizeNM / maxSize;
                double zOffset = ((double)m_data.ModelData.ZSizeNM * ((height * 3.0517578125E-05) - 1.0)) / maxSize;
                zOffset = (m_data.ApplicationData.D3RatioZ * clipZRatio) * zOffset;
                double translateZ = Math.Abs(ModelView.TranslateMatrix[2, 3]) - zOffset;
                // The distance is floored at 0.001, so the division below never uses zero or a
                // negative distance.
                translateZ = Math.Max(translateZ, 0.001);
                return ((ySizeRatio / translateZ) / Math.Tan(m_data.ApplicationData.PerspectiveAngle * 0.5));
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Solves the GetShapeRatio formula for the eye distance that shows the given ratio at the
        /// given height, clamps it to 0.001–30 and writes it as the z translation, keeping x and y.
        /// Without clamping, GetShapeRatio(height) afterwards returns ratio again. With the numbers
        /// above, ratio 1.03 gives 0.5/1.03/0.2553 + 0.1 ≈ 2.0, a translation of −2. ratio must be
        /// positive and height 0–65535, otherwise ArgumentOutOfRangeException is thrown.
        /// </summary>
        public void AdjustEyeDistance(double ratio, int height)
        {
            if (ratio <= 0.0)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if ((height >= 0) && (height <= 65535))
            {
                D3ViewerClippingData clippingData = m_data.ApplicationData.ClippingData;
                double clipZRatio;
                if (clippingData.ClipZ)
                {
                    clipZRatio = ((clippingData.MaxZ - clippingData.MinZ) / 65535.0);
                }
                else
                {
                    clipZRatio = 1.0;
                }
                double maxSize = Math.Max(0.0, m_data.ModelData.XSizeNM);
                maxSize = Math.Max(maxSize, m_data.ModelData.YSizeNM);
                maxSize = Math.Max(maxSize, m_data.ModelData.ZSizeNM);
                double ySizeRatio = m_data.ModelData.YSizeNM / maxSize;
                double zOffset = (m_data.ModelData.ZSizeNM * ((height * 3.0517578125E-05) - 1.0)) / maxSize;
                zOffset = (m_data.ApplicationData.D3RatioZ * clipZRatio) * zOffset;
                double eyeDistance = ySizeRatio / ratio / Math.Tan(m_data.ApplicationData.PerspectiveAngle * 0.5) + zOffset;
                eyeDistance = Math.Min(-TranslateMin, eyeDistance);
                eyeDistance = Math.Max(-TranslateMax, eyeDistance);
                ModelView.TranslateAbsolute(ModelView.TranslateMatrix[0, 3], ModelView.TranslateMatrix[1, 3], -eyeDistance);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        [Obsolete]
        public void AdjustEyeDistance(double ratio)
        {
            // Uses the top height level, 65535.
            AdjustEyeDistance(ratio, 65535);
        }

        /// <summary>
        /// Returns IntPtr.Zero while the control is inactive and has no surface.
        /// </summary>
        private IntPtr GetD3Handle()
        {
            Control temp = m_picD3;
            if (temp != null)
            {
                return temp.Handle;
            }
            else
            {
                return IntPtr.Zero;
            }
        }
        
        /// <summary>
        /// This handler and the next three redraw only while the surface exists; Render applies its
        /// remaining checks itself.
        /// </summary>
        private void data_Change(object sender, EventArgs e)
        {
            if (Active == true)
            {
                Render();
            }
        }

        private void modelData_Change(object sender, D3ViewerModelDataChangedEventArgs e)
        {
            if (Active == true)
            {
                Render();
            }
        }

        private void applicationData_Change(object sender, D3ViewerApplicationDataChangedEventArgs e)
        {
            if (Active == true)
            {
                Render();
            }
        }

        private void modelView_Change(object sender, EventArgs e)
        {
            if (Active == true)
            {
                Render();
            }
        }

        /// <summary>
        /// For D2ModelDrawingTime milliseconds after a render, each idle pass repaints the 2D
        /// overlay on the surface.
        /// </summary>
        private void application_Idle(object sender, EventArgs e)
        {
            if (Environment.TickCount < m_renderTime + D3ViewerConstants.D2ModelDrawingTime)
            {
                DrawD2Model();
            }
        }

        /// <summary>
        /// draws 2d image
        /// </summary>
        private void DrawD2Model()
        {
            // The overlay is drawn onto the render surface window but sized by this control's
            // ClientRectangle.
            if (m_data != null)
            {
                Graphics graphics = Graphics.FromHwnd(GetD3Handle());
                try
                {
                    Rectangle rectangle = ClientRectangle;
                    m_d2ModelManager.Draw(graphics, rectangle);
                    graphics.Flush();
                }
                finally
                {
                    graphics.Dispose();
                }
            }
        }

        /// <summary>
        /// Paint on the surface draws only after SetData has completed, and it renders twice per
        /// paint.
        /// </summary>
        private void picD3_Paint(object sender, PaintEventArgs e)
        {
            if (Active == true && m_ready == true)
            {
                Render();
                Render();
            }
        }

        /// <summary>
        /// Unhooks the static Idle event first so the control can be collected, then deactivates to
        /// release the device context and renderer. Any exception during disposal is written to the
        /// console and not rethrown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                Application.Idle -= new EventHandler(this.application_Idle);

                Active = false;
                m_data = null;

                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        #region コンポーネント デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // D3ViewerControl
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.Name = "D3ViewerControl";
            this.Size = new System.Drawing.Size(416, 472);
            this.Resize += new System.EventHandler(this.D3ViewerControl_Resize);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Keeps the renderer's size matched to the control and redraws; before the first SetData
        /// there is no renderer and nothing happens.
        /// </summary>
        private void D3ViewerControl_Resize(object sender, EventArgs e)
        {
            if (m_renderer!= null)
            {
                m_renderer.SetSize(this.Size);
                this.Render();
            }
        }
    }


    /// <summary>
    /// Empty control only with painter
    /// </summary>
    class RenderControl : UserControl
    {
        private System.ComponentModel.Container components;

        public RenderControl()
        {
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            // 
            // RenderControl
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.Name = "RenderControl";
            this.Size = new System.Drawing.Size(200, 168);

            this.ResumeLayout(false);
        }

        #endregion
    }

    /// <summary>
    /// Win32 and OpenGL imports for device contexts, GDI bitmaps, native memory and front-buffer
    /// readback; the constants hold the standard values for their names.
    /// </summary>
    internal static class NativeMethods
    {
        public const uint OBJ_BITMAP = 7;
        public const uint GL_FRONT = 0x0405;
        public const uint GL_RGB = 0x1907;
        public const uint GL_UNSIGNED_BYTE = 0x1401;

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern IntPtr GetCurrentObject(IntPtr hdc, uint type);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr ho);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("kernel32.dll")]
        public static extern IntPtr LocalAlloc(uint uFlags, UIntPtr uBytes);

        [DllImport("kernel32.dll")]
        public static extern IntPtr LocalFree(IntPtr hMem);

        [DllImport("opengl32.dll")]
        public static extern void glReadBuffer(uint mode);

        [DllImport("opengl32.dll")]
        public static extern void glReadPixels(int x, int y, int width, int height, uint format, uint type, IntPtr pixels);
    }

}

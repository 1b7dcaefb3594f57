/*
 * Shows the current 2D image of a D3ViewerData in a child picture box that stretches it to the
 * control's client size, and draws the overlay models of a D2ModelManager on top in image-pixel
 * coordinates. Mouse input on the picture box is shifted into this control's coordinates and
 * raised again as this control's own events. The ControlOperationManager hooked to this control
 * forwards those events to the current ID3ViewerControlOperation, while a
 * D2ControlOperationManager works with both controls. A change to the data, its model data or its
 * application data rebinds the data and repaints.
 */
namespace MiraTo.D3Viewer.Core
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using MiraTo.D2Model.Drawing;
    using MiraTo.D2Model.Roi;
    using MiraTo.D3Viewer.Core.D3Model;
    using MiraTo.D3Viewer.Core.Utility;

    public class D2ViewerControl : UserControl
    {
        private D3ViewerData m_data;
        private D2ModelManager m_d2ModelManager;
        private ControlOperationManager m_operationManager;
        private D2ControlOperationManager m_2DOperationManager;
        private bool m_bFit;
        /// <summary>
        /// Set only by AdjustFitRate, and 1.0 until then.
        /// </summary>
        private double m_dMagnification;
        private PictureBox2DControl m_pPictureBox;
        private ContentAlignment m_enmImageLocation;
        private Point m_autoScrollPositionBeforeWheel;
        private bool m_bStopPainting;
        private Image m_pOrgImage;
        /// <summary>
        /// The view size of the image, refreshed from the client size by GetDisplayImageSize.
        /// ModelToScreen, ScreenToModel and Draw2DModel scale by it, and it stays (0,0) until a
        /// layout pass with an image has run.
        /// </summary>
        private Size m_imageSize;
        private Container components;

        public D2ViewerControl() {
            this.InitializeComponent();
            this.m_bFit = false;
            this.m_dMagnification = 1.0;
            this.m_enmImageLocation = ContentAlignment.MiddleCenter;
            this.m_d2ModelManager = new D2ModelManager();
            this.m_pPictureBox = new PictureBox2DControl();
            this.m_pPictureBox.Owner = this;
            this.m_pPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            // The picture box covers this control, so its mouse events are sent through
            // PictureBoxToControl into OnMouseDown and the others. This lets the
            // ControlOperationManager below, which is hooked to this control, receive them.
            this.m_pPictureBox.MouseDown += new MouseEventHandler(this.PictureBoxMouseDown);
            this.m_pPictureBox.MouseUp += new MouseEventHandler(this.PictureBoxMouseUp);
            this.m_pPictureBox.MouseMove += new MouseEventHandler(this.PictureBoxMouseMove);
            this.m_pPictureBox.MouseWheel += new MouseEventHandler(this.PictureBoxMouseWheel);
            this.Controls.Add(this.m_pPictureBox);
            this.m_operationManager = new ControlOperationManager(this);
            // Created after the picture box, because this manager takes the picture box as an
            // argument.
            this.m_2DOperationManager = new D2ControlOperationManager(this, this.m_pPictureBox);
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Unhooks this control from the data's change events first, so later data changes
            // don't call into a disposed control.
            this.SetData(null);
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        public D2ModelManager D2ModelManager => 
            this.m_d2ModelManager;

        public bool Fit {
            get {
                return this.m_bFit;
            }
            // FitChanged is raised only on a real change. Turning Fit off redoes the layout but
            // leaves the magnification as it was.
            set {
                if (this.m_bFit != value) {
                    this.m_bFit = value;
                    if (value) {
                        this.AdjustFitRate();
                    }
                    else {
                        this.SetAutoScroll();
                        this.SetSizePictureBox();
                        this.SetAutoScrollMinSize();
                    }
                    if (this.FitChanged != null) {
                        this.raise_FitChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public double Magnification => 
            this.m_dMagnification;

        public ContentAlignment ImageAlignment {
            get {
                return this.m_enmImageLocation;
            }
            set {
                if (this.m_enmImageLocation != value) {
                    this.m_enmImageLocation = value;
                    this.SetAutoScroll();
                    this.SetAutoScrollMinSize();
                    this.SetSizePictureBox();
                }
            }
        }

        public D3ViewerData D3ViewerData => 
            this.m_data;

        public Point AutoScrollPositionBeforeWheel => 
            this.m_autoScrollPositionBeforeWheel;

        public Size ImageViewSize => 
            this.m_imageSize;

        public bool IsStopPainting {
            get {
                return this.m_bStopPainting;
            }
            set {
                if (this.m_bStopPainting != value) {
                    this.m_bStopPainting = value;
                    // Resuming painting invalidates the picture box once, to catch up on paints
                    // skipped while painting was stopped.
                    if (!value) {
                        this.Render();
                    }
                }
            }
        }

        public virtual event EventHandler ChangedData;

        public event EventHandler FitChanged;

        public virtual event EventHandler ChagnedImageSize;

        /// <summary>
        /// Passing the data that is already set rebinds it: the old subscriptions are removed
        /// first, so the handlers are never attached twice, and Current2DImage is read again.
        /// Non-null data must have non-null ModelData and ApplicationData, since both are
        /// dereferenced without a check. Passing null only unsubscribes; the current image stays
        /// and ChangedData is not raised.
        /// </summary>
        public void SetData(D3ViewerData data) {
            if (this.m_data != null) {
                this.m_data.Change -= new EventHandler(this.Data_Change);
                if (this.m_data.ModelData != null) {
                    this.m_data.ModelData.Change -= new D3ViewerModelDataChangedEventHandler(this.ModelData_Change);
                }
                if (this.m_data.ApplicationData != null) {
                    this.m_data.ApplicationData.Change -= new D3ViewerApplicationDataChangedEventHandler(this.ApplicationData_Change);
                }
            }
            this.m_data = data;
            if (data != null) {
                this.m_pOrgImage = data.Current2DImage;
                // The image must be set before the layout calls, because SetAutoScrollMinSize and
                // SetSizePictureBox branch on whether the picture box has an image.
                this.m_pPictureBox.Image = this.m_pOrgImage;
                this.SetAutoScrollMinSize();
                this.SetSizePictureBox();
                this.m_data.Change += new EventHandler(this.Data_Change);
                this.m_data.ModelData.Change += new D3ViewerModelDataChangedEventHandler(this.ModelData_Change);
                this.m_data.ApplicationData.Change += new D3ViewerApplicationDataChangedEventHandler(this.ApplicationData_Change);
                // Every bind re-initializes the current operations of both managers, including the
                // rebinds that come from change events.
                this.m_operationManager.Initialize();
                this.m_2DOperationManager.Initialize();
                this.BackColor = this.m_data.ApplicationData.D2BackgroundColor;
                // Fitting runs after the layout. ChangedData is raised last, once the control is
                // fully updated.
                if (this.Fit) {
                    this.AdjustFitRate();
                }
                this.Invalidate();
                this.raise_ChangedData(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The overload is picked by the operation's interface: 2D operations go to the
        /// D2ControlOperationManager, and ID3ViewerControlOperation ones go to the manager fed by
        /// this control's mouse events.
        /// </summary>
        public void SetOperation(ID2ViewerControlOperation operation) {
            this.m_2DOperationManager.SetOperation(operation);
            this.Invalidate();
        }

        public void SetOperation(ID3ViewerControlOperation operation) {
            this.m_operationManager.SetOperation(operation);
            this.Invalidate();
        }

        protected void Render([MarshalAs(UnmanagedType.U1)] bool bCreateOrg) {
            if (this.Visible && !this.m_bStopPainting) {
                this.m_pPictureBox.Invalidate();
            }
        }

        public void Render() {
            this.Render(false);
        }

        /// <summary>
        /// Throws InvalidOperationException when no data is set. The caller owns the returned
        /// bitmap and must dispose it.
        /// </summary>
        public Image GetImage(Size size) {
            if (this.m_data == null) {
                throw new InvalidOperationException();
            }
            Image image = new Bitmap(size.Width, size.Height);
            Graphics g = Graphics.FromImage(image);
            try {
                g.DrawImage(this.m_data.Current2DImage, 0, 0, size.Width, size.Height);
                // Scales model coordinates (image pixels) to the output size. A 640×480 image
                // rendered at 320×240 gives 0.5 on both axes, so the overlays line up with the
                // stretched image drawn just before.
                float scaleX = ((float) size.Width) / this.m_data.ModelData.ImageWidth;
                float scaleY = ((float) size.Height) / this.m_data.ModelData.ImageHeight;
                g.ScaleTransform(scaleX, scaleY);
                Rectangle clipRect = new Rectangle(new Point(0, 0), size);
                this.D2ModelManager.Draw(g, clipRect);
                g.Flush();
            }
            finally {
                if (g != null) {
                    g.Dispose();
                }
            }
            return image;
        }

        public Image GetImage() {
            return this.GetImage(this.m_pPictureBox.Size);
        }

        public Point ModelToScreen(Point point) => 
            new CoordinateScaleConverter(0.0, this.m_data.ModelData.ImageWidth, 0.0, this.m_data.ModelData.ImageHeight, 0.0, this.m_imageSize.Width, 0.0, this.m_imageSize.Height).Convert(point);

        public LineRoi ScreenToModel(LineRoi roi) {
            Point endPoint = this.ScreenToModel(roi.End);
            Point startPoint = this.ScreenToModel(roi.Start);
            return new LineRoi(startPoint, endPoint);
        }

        /// <summary>
        /// Requires data to be set. It passes the same eight bounds as ModelToScreen with the view
        /// and model ranges swapped, so the two convert in opposite directions.
        /// </summary>
        public Point ScreenToModel(Point point) => 
            new CoordinateScaleConverter(0.0, this.m_imageSize.Width, 0.0, this.m_imageSize.Height, 0.0, this.m_data.ModelData.ImageWidth, 0.0, this.m_data.ModelData.ImageHeight).Convert(point);

        /// <summary>
        /// Picks the limiting side. A 640×480 image (aspect 1.33) in a 400×400 control (aspect 1.0)
        /// is width-bound and gives 400/640 = 0.625; a 480×640 image there is height-bound and also
        /// gives 400/640. A zero height yields an infinite aspect rather than an exception. Any
        /// exception is written to the console and swallowed, and without data nothing changes.
        /// </summary>
        public void AdjustFitRate() {
            try {
                double rate;
                D3ViewerData mData = this.m_data;
                if (mData != null) {
                    Size imageSize = mData.ModelData.ImageSize;
                    Size displaySize = this.Size;
                    double imageAspect = ((double) imageSize.Width) / imageSize.Height;
                    double displayAspect = ((double) displaySize.Width) / displaySize.Height;
                    rate = 1.0;
                    if (imageAspect > displayAspect) {
                        rate = ((double) displaySize.Width) / imageSize.Width;
                    }
                    else {
                        rate = ((double) displaySize.Height) / imageSize.Height;
                    }
                    this.m_dMagnification = rate;
                    this.SetAutoScroll();
                    this.SetSizePictureBox();
                    this.SetAutoScrollMinSize();
                }
            }
            catch (Exception exception) {
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Clips the overlay drawing to the part of the picture box that is visible in the client
        /// area, in picture-box coordinates.
        /// </summary>
        internal void Draw2DModel(PaintEventArgs pe) {
            try {
                int clipWidth;
                int clipHeight;
                Graphics graphics = pe.Graphics;
                float scaleX = ((float) this.m_imageSize.Width) / this.m_data.ModelData.ImageWidth;
                float scaleY = ((float) this.m_imageSize.Height) / this.m_data.ModelData.ImageHeight;
                graphics.ScaleTransform(scaleX, scaleY);
                Rectangle clientRectangle = this.ClientRectangle;
                Rectangle imageBounds = new Rectangle(this.m_pPictureBox.Location, this.m_pPictureBox.Size);
                int clipLeft = 0;
                int clipTop = 0;
                // Example: a picture box at (-50, 0) sized 800×600 in a 400×300 client gives
                // clipLeft 50 and clipTop 0. Its right edge 750 passes the client's 400, so the
                // width is 400, and the height is 300, giving the rectangle (50, 0, 400, 300).
                if (imageBounds.Left < clientRectangle.Left) {
                    clipLeft = -imageBounds.Left;
                }
                if (imageBounds.Top < clientRectangle.Top) {
                    clipTop = -imageBounds.Top;
                }
                if (imageBounds.Right < clientRectangle.Right) {
                    clipWidth = imageBounds.Width;
                }
                else {
                    clipWidth = clientRectangle.Right;
                }
                if (imageBounds.Bottom < clientRectangle.Bottom) {
                    clipHeight = imageBounds.Height;
                }
                else {
                    clipHeight = clientRectangle.Bottom;
                }
                Rectangle clipRect = new Rectangle(clipLeft, clipTop, clipWidth, clipHeight);
                this.m_d2ModelManager.Draw(graphics, clipRect);
            }
            catch (Exception exception) {
                Console.WriteLine(exception);
            }
        }

        protected void DebugStart(string str) {
        }

        protected void DebugEnd() {
        }

        protected void DebugWriteLine(string str) {
        }

        /// <summary>
        /// While painting is stopped, the base call is skipped, and with it the Paint event. Paint
        /// exceptions are logged, not thrown.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe) {
            try {
                if (!this.m_bStopPainting) {
                    base.OnPaint(pe);
                }
            }
            catch (Exception exception) {
                Console.WriteLine(exception);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e) {
            // Recorded before the base call, which may scroll the control when AutoScroll is on,
            // so handlers can see the position the wheel started from.
            this.m_autoScrollPositionBeforeWheel = this.AutoScrollPosition;
            base.OnMouseWheel(e);
        }

        private void Data_Change(object sender, EventArgs e) {
            // Rebinding the same data reloads Current2DImage and redoes the layout; the background
            // color is then applied again and a repaint is requested.
            this.SetData(this.D3ViewerData);
            this.BackColor = this.m_data.ApplicationData.D2BackgroundColor;
            this.Render();
        }

        private void ModelData_Change(object sender, D3ViewerModelDataChangedEventArgs e) {
            this.Data_Change(this.m_data, EventArgs.Empty);
        }

        private void ApplicationData_Change(object sender, D3ViewerApplicationDataChangedEventArgs e) {
            // Only changes that IsNeedsCreateD2Image flags lead to a rebind; the others just
            // update the color and repaint.
            if (this.m_data.IsNeedsCreateD2Image(e.ChangedData)) {
                this.SetData(this.D3ViewerData);
            }
            this.BackColor = this.m_data.ApplicationData.D2BackgroundColor;
            this.Render();
        }

        private void CreateOrgImage() {
        }

        private Size GetDisplayImageSize() {
            Size clientSize = base.ClientSize;
            // Side effect: the stored view size becomes the client size, whatever the image's own
            // size is.
            this.m_imageSize = clientSize;
            return clientSize;
        }

        private void SetAutoScrollMinSize() {
            // Does nothing without AutoScroll. With it, the scrollable area is the client size
            // when there is no image, and the view image size otherwise.
            if (base.AutoScroll) {
                if (this.m_pPictureBox.Image == null) {
                    this.AutoScrollMinSize = base.ClientSize;
                }
                else {
                    this.AutoScrollMinSize = this.m_imageSize;
                }
            }
        }

        /// <summary>
        /// The scroll position resets to the origin first. Without an image, the picture box moves
        /// to the origin and fills the client area; with one, only its size is set, from
        /// GetDisplayImageSize, which also updates m_imageSize. ChagnedImageSize is raised on every
        /// call, even when nothing changed.
        /// </summary>
        private void SetSizePictureBox() {
            if (base.AutoScroll) {
                this.AutoScrollPosition = new Point(0, 0);
            }
            if (this.m_pPictureBox.Image == null) {
                this.m_pPictureBox.Location = new Point(0, 0);
                this.m_pPictureBox.Size = base.ClientSize;
            }
            else {
                this.m_pPictureBox.Size = this.GetDisplayImageSize();
            }
            this.raise_ChagnedImageSize(this, EventArgs.Empty);
        }

        private void LocatePictureBox() {
        }

        private void SetAutoScroll() {
            if (base.AutoScroll) {
                this.AutoScroll = true;
            }
        }

        private void PictureBoxMouseDown(object pSender, MouseEventArgs args) {
            this.OnMouseDown(this.PictureBoxToControl(args));
        }

        private void PictureBoxMouseUp(object pSender, MouseEventArgs args) {
            this.OnMouseUp(this.PictureBoxToControl(args));
        }

        private void PictureBoxMouseMove(object pSender, MouseEventArgs args) {
            this.OnMouseMove(this.PictureBoxToControl(args));
        }

        private void PictureBoxMouseWheel(object pSender, MouseEventArgs args) {
            this.OnMouseWheel(this.PictureBoxToControl(args));
        }

        /// <summary>
        /// Shifts by the picture box's location in this control: a click at (100, 20) in a picture
        /// box placed at (-50, 10) becomes (50, 30). Button, clicks and delta are kept.
        /// </summary>
        private MouseEventArgs PictureBoxToControl(MouseEventArgs args) {
            Point origin = this.m_pPictureBox.Location;
            return new MouseEventArgs(args.Button, args.Clicks, args.X + origin.X, args.Y + origin.Y, args.Delta);
        }

        private void InitializeComponent() {
            base.SuspendLayout();
            base.BackColor = Color.Black;
            base.Name = "D2ViewerControl";
            base.Size = new Size(200, 0xa8);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Each raise method copies the handler to a local first, so an unsubscribe between the
        /// null check and the call cannot leave a null delegate.
        /// </summary>
        protected void raise_FitChanged(object sender, EventArgs e) {
            EventHandler handler = this.FitChanged;
            if (handler != null) {
                handler(sender, e);
            }
        }

        protected virtual void raise_ChangedData(object sender, EventArgs e) {
            EventHandler handler = this.ChangedData;
            if (handler != null) {
                handler(sender, e);
            }
        }

        protected virtual void raise_ChagnedImageSize(object sender, EventArgs e) {
            EventHandler handler = this.ChagnedImageSize;
            if (handler != null) {
                handler(sender, e);
            }
        }
    }
}

/*
 * Keeps a 3D height-map dataset as two linked objects. The model data holds the image size, the
 * texture, the brightness image and 16-bit heights. The application data holds the display modes,
 * palettes and clipping. Both raise Change events, and the handlers here use them to rebuild two
 * derived images: a cached 2D Bitmap and a pseudo-colored brightness Dib. A raw height is read
 * from a bottom-up ushort buffer, clamped to a clipping range, stretched to 0..65535 and then
 * mapped into a 256-entry palette. Callers group edits between BeginUpdate and EndUpdate, and
 * EndUpdate finishes by raising this object's own Change event.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MiraTo.D3Viewer.Core.Utility;

namespace MiraTo.D3Viewer.Core
{
    public partial class D3ViewerData : ICloneable, IDisposable
    {
        /// <summary>
        /// With suspendUpdate true, both the model data and the application data are left in update
        /// mode, and the caller must call EndUpdate to finish the batch. Initialize must run first
        /// because it creates the two objects that BeginUpdate is called on.
        /// </summary>
        public D3ViewerData(Size size, Dib dibTexture, Dib dibBrightness, Size d2ImageSize, [MarshalAs(UnmanagedType.U1)]bool suspendUpdate)
        {
            this.m_d2ImageSize = d2ImageSize;
            this.m_change = null;
            Initialize();
            this.m_modelData.BeginUpdate();
            this.m_applicationData.BeginUpdate();
            try
            {
                this.m_modelData.ImageWidth = size.Width;
                this.m_modelData.ImageHeight = size.Height;
                if (dibTexture != null)
                {
                    this.m_modelData.DibTexture = dibTexture;
                }
                if (dibBrightness != null)
                {
                    this.m_modelData.DibBrightness = dibBrightness;
                }
                // The height buffer is a new Gray16 Dib of the same size as the image. GetHeight
                // and MakeSurfaceDib index it using ImageWidth and ImageHeight, so its dimensions
                // must match those values.
                Dib dib = new Dib(size, ImageTypes.Gray16);
                this.m_modelData.HeightData = new HeightData(dib);
                this.m_applicationData.D3DispMode = DisplayMethods.Surface;
            }
            finally
            {
                // When the update is not suspended, the object-level EndUpdate is used rather than
                // the model data's. It ends both batches and raises Change, although m_change is
                // still null at this point, so no handler runs.
                if (!suspendUpdate)
                {
                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// Only the model data is batched here. The D3DispMode assignment below therefore happens
        /// outside any application-data update, unlike in the first constructor.
        /// </summary>
        public D3ViewerData(Size size, Dib dibTexture, Dib dibBrightness, Size d2ImageSize)
        {
            this.m_d2ImageSize = d2ImageSize;
            this.m_change = null;
            Initialize();
            this.m_modelData.BeginUpdate();
            try
            {
                this.m_modelData.ImageWidth = size.Width;
                this.m_modelData.ImageHeight = size.Height;
                if (dibTexture != null)
                {
                    this.m_modelData.DibTexture = dibTexture;
                }
                if (dibBrightness != null)
                {
                    this.m_modelData.DibBrightness = dibBrightness;
                }
                Dib dib = new Dib(size, ImageTypes.Gray16);
                this.m_modelData.HeightData = new HeightData(dib);
                this.m_applicationData.D3DispMode = DisplayMethods.Surface;
            }
            finally
            {
                // Only the model data batch is closed, so this object's own Change event is not
                // raised during construction.
                this.m_modelData.EndUpdate();
            }
        }

        /// <summary>
        /// m_d2ImageSize is left at its default, whose Width is 0, so the 2D and brightness images
        /// are built at the model image size.
        /// </summary>
        public D3ViewerData(Size size, Dib dibTexture, Dib dibBrightness)
        {
            this.m_change = null;
            Initialize();
            this.m_modelData.BeginUpdate();
            try
            {
                this.m_modelData.ImageWidth = size.Width;
                this.m_modelData.ImageHeight = size.Height;
                if (dibTexture != null)
                {
                    this.m_modelData.DibTexture = dibTexture;
                }
                if (dibBrightness != null)
                {
                    this.m_modelData.DibBrightness = dibBrightness;
                }
                Dib dib = new Dib(size, ImageTypes.Gray16);
                this.m_modelData.HeightData = new HeightData(dib);
                this.m_applicationData.D3DispMode = DisplayMethods.Surface;
            }
            finally
            {
                this.m_modelData.EndUpdate();
            }
        }

        /// <summary>
        /// Creates a dataset with heights only. DibTexture and DibBrightness keep whatever values
        /// the model data starts with, so the brightness handling later runs only if DibBrightness
        /// turns out to be non-null.
        /// </summary>
        public D3ViewerData(Size size)
        {
            this.m_change = null;
            Initialize();
            this.m_modelData.BeginUpdate();
            try
            {
                this.m_modelData.ImageWidth = size.Width;
                this.m_modelData.ImageHeight = size.Height;
                Dib dib = new Dib(size, ImageTypes.Gray16);
                this.m_modelData.HeightData = new HeightData(dib);
                this.m_applicationData.D3DispMode = DisplayMethods.Surface;
            }
            finally
            {
                this.m_modelData.EndUpdate();
            }
        }

        /// <summary>
        /// Releases the Dibs held through the model data, the cached 2D bitmap, the
        /// format-dependent data and the pseudo brightness Dib. The cached 2D bitmap is released
        /// only while m_modelData is still set. Afterwards m_modelData and m_applicationData are
        /// null, so any later member call that reaches them throws NullReferenceException.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.m_modelData != null)
            {
                if (this.m_modelData.DibTexture != null)
                {
                    this.m_modelData.DibTexture.Dispose();
                }
                if (this.m_modelData.DibBrightness != null)
                {
                    this.m_modelData.DibBrightness.Dispose();
                }
                if (this.m_modelData.HeightData != null)
                {
                    this.m_modelData.HeightData.Dispose();
                }
                if (this.m_currentD2Image != null)
                {
                    this.m_currentD2Image.Dispose();
                    this.m_currentD2Image = null;
                }
            }
            if (this.m_fdd != null)
            {
                this.m_fdd.Dispose();
            }
            this.m_modelData = null;
            this.m_applicationData = null;
            if (this.m_pseudoBrightnessDib != null)
            {
                this.m_pseudoBrightnessDib.Dispose();
                this.m_pseudoBrightnessDib = null;
            }
        }

        public string FileName
        {
            get
            {
                return this.m_fileName;
            }
            set
            {
                this.m_fileName = value;
            }
        }

        public D3ViewerModelData ModelData
        {
            get
            {
                return this.m_modelData;
            }
        }

        public D3ViewerApplicationData ApplicationData
        {
            get
            {
                return this.m_applicationData;
            }
        }

        public IFormatDependentData FormatDependentData
        {
            get
            {
                return this.m_fdd;
            }
            set
            {
                this.m_fdd = value;
            }
        }

        /// <summary>
        /// The 2D image is built lazily on first read, and again after FreezeResources. Its form
        /// depends on D2DispMode.
        /// </summary>
        public Bitmap Current2DImage
        {
            get
            {
                if (this.m_currentD2Image == null)
                {
                    CreateD2Image();
                }
                return this.m_currentD2Image;
            }
        }

        /// <summary>
        /// Built lazily with the 3D palette (is2D false). Building it reads DibBrightness, so that
        /// image must be set before this property is read.
        /// </summary>
        public Dib PseudoBrightnessDib
        {
            get
            {
                if (this.m_pseudoBrightnessDib == null)
                {
                    this.m_pseudoBrightnessDib = CreatePseudoBrightnessDib(false);
                }
                return this.m_pseudoBrightnessDib;
            }
        }

        /// <summary>
        /// Deep-copies the model data, the application data and the format-dependent data through
        /// their own Clone methods. The private constructor attaches the handlers and opens an
        /// update batch, and EndUpdate here closes it. The file name and the cached images are not
        /// copied; the clone creates its own images on demand.
        /// </summary>
        public virtual Object Clone()
        {
            D3ViewerModelData d3ViewerModelData = (D3ViewerModelData)this.m_modelData.Clone();
            D3ViewerApplicationData d3ViewerApplicationData = (D3ViewerApplicationData)this.m_applicationData.Clone();
            D3ViewerData d3ViewerData = new D3ViewerData(d3ViewerModelData, d3ViewerApplicationData, this.m_d2ImageSize);
            if (this.m_fdd != null)
            {
                d3ViewerData.m_fdd = (IFormatDependentData)this.m_fdd.Clone();
            }
            d3ViewerData.EndUpdate();
            return d3ViewerData;
        }

        /// <summary>
        /// Heights are stored bottom-up, so y counts from the top. With ImageHeight 100 and y 0 the
        /// read uses row 99, at index ImageWidth*99 + x. x and y must lie inside the image because
        /// the pointer read is unchecked.
        /// </summary>
        public int GetHeight(int x, int y)
        {
            int height;
            unsafe
            {
                ushort* ptr = (ushort*)(void*)this.m_modelData.HeightData.Data;
                int row = this.m_modelData.ImageHeight - y - 1;
                height = ptr[this.m_modelData.ImageWidth * row + x];
            }
            return height;
        }

        public int GetClippedHeight(int x, int y)
        {
            // Returns the raw height stretched through the current clipping range into 0..65535.
            int height = this.GetHeight(x, y);
            return this.RawHeightToClippedHeight(height);
        }

        /// <summary>
        /// height is a fraction from 0 to 1. A user palette is indexed by truncating
        /// (Length-1)*height: with 256 entries, 0.5 gives index 127 and 1.0 gives 255. A value
        /// above 1 would index past the end of the array. Any other palette choice is resolved by
        /// Module1.GetPseudoColor.
        /// </summary>
        public Color GetColor(double height)
        {
            if (this.m_applicationData.PseudoColor == PseudoColors.User)
            {
                int index = (int)((this.m_applicationData.PseudoPalette.Length - 1) * height);
                return this.m_applicationData.PseudoPalette[index];
            }
            return Module1.GetPseudoColor(this.m_applicationData.PseudoColor, height);
        }

        public Color GetColor(int height)
        {
            // Maps a raw 16-bit height to a 0..1 fraction, so 65535 gives 1.0 and 0 gives 0.0.
            return this.GetColor((double)height / 65535);
        }

        /// <summary>
        /// Works the same way as GetColor(double) but uses the 2D view's palette settings, so the
        /// 2D and 3D views can be colored differently.
        /// </summary>
        public Color GetD2Color(double height)
        {
            if (this.m_applicationData.D2PseudoColor == PseudoColors.User)
            {
                int index = (int)((this.m_applicationData.D2PseudoPalette.Length - 1) * height);
                return this.m_applicationData.D2PseudoPalette[index];
            }
            return Module1.GetPseudoColor(this.m_applicationData.D2PseudoColor, height);
        }

        /// <summary>
        /// Decides whether a change to the application data alters the 2D image for the current
        /// D2DispMode. For example, a ClippingData change matters only in Surface mode, and a
        /// BrightnessClippingData change only in Brightness mode. In Texture mode, only Update and
        /// D2DispMode changes force a rebuild.
        /// </summary>
        public bool IsNeedsCreateD2Image(D3ViewerApplicationChangedData changedData)
        {
            switch (changedData)
            {
                case D3ViewerApplicationChangedData.Update:
                    return true;
                case D3ViewerApplicationChangedData.D2DispMode:
                    return true;
                case D3ViewerApplicationChangedData.D2PseudoColor:
                    return this.m_applicationData.D2DispMode == DisplayMethods.Surface || this.m_applicationData.D2DispMode == DisplayMethods.Brightness;
                case D3ViewerApplicationChangedData.D2PseudoPalette:
                    return this.m_applicationData.D2DispMode == DisplayMethods.Surface || this.m_applicationData.D2DispMode == DisplayMethods.Brightness;
                case D3ViewerApplicationChangedData.ClippingData:
                    return this.m_applicationData.D2DispMode == DisplayMethods.Surface;
                case D3ViewerApplicationChangedData.BrightnessClippingData:
                    return this.m_applicationData.D2DispMode == DisplayMethods.Brightness;
                case D3ViewerApplicationChangedData.ExpandHeightRange:
                    return this.m_applicationData.D2DispMode == DisplayMethods.Surface;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the format-dependent data is exactly an OlsFormatDependentData,
        /// not a subclass because the type is compared for equality, and it reports that no height
        /// exists. In that case GetClippingParams also applies the brightness clipping to heights.
        /// </summary>
        public bool IsNotHeightExists()
        {
            if (this.m_fdd == null)
            {
                return false;
            }
            if (!this.m_fdd.GetType().Equals(typeof(OlsFormatDependentData)))
            {
                return false;
            }
            return !((OlsFormatDependentData)this.m_fdd).HeightExists;
        }

        /// <summary>
        /// Drops both cached images to free memory. The getters and RestoreResources rebuild them
        /// later.
        /// </summary>
        public void FreezeResources()
        {
            if (this.m_currentD2Image != null)
            {
                this.m_currentD2Image.Dispose();
                this.m_currentD2Image = null;
            }
            if (this.m_pseudoBrightnessDib != null)
            {
                this.m_pseudoBrightnessDib.Dispose();
                this.m_pseudoBrightnessDib = null;
            }
        }

        /// <summary>
        /// Rebuilds any dropped cache. CreateD2Image throws InvalidOperationException if D2DispMode
        /// is not Texture, Surface or Brightness.
        /// </summary>
        public void RestoreResources()
        {
            if (this.m_currentD2Image == null)
            {
                CreateD2Image();
            }
            if (this.m_pseudoBrightnessDib == null)
            {
                this.m_pseudoBrightnessDib = CreatePseudoBrightnessDib(false);
            }
        }

        public void BeginUpdate()
        {
            // The model data is opened before the application data; EndUpdate closes them in the
            // same order.
            this.m_modelData.BeginUpdate();
            this.m_applicationData.BeginUpdate();
        }

        public void EndUpdate()
        {
            this.m_modelData.EndUpdate();
            // The application data ends its batch without its own event. This object then raises a
            // single Change for the whole batch.
            this.m_applicationData.EndUpdateNoEvent();
            raise_Change(this, EventArgs.Empty);
        }

        /// <summary>
        /// 高さクリッピングを適用した高さ方向の実寸(nm)
        /// </summary>
        public double ClippedZSizeNM
        {
            // The height span is the fraction of the 16-bit range that the clipping leaves. For
            // example, ZSizeNM 1000 with min 0 and max 65535 gives 1000 nm, and with max 32767.5
            // it would give about 500 nm.
            get
            {
                int min, max;
                unsafe
                {
                    GetClippingParams(&min, &max, null);
                }
                return this.m_modelData.ZSizeNM * (max - min) / 65535d;
            }
        }

        /// <summary>
        /// 生の高さ(0..65535)をクリッピング範囲で 0..65535 に引き伸ばします。
        /// </summary>
        public int RawHeightToClippedHeight(int height)
        {
            // Clamps the height to the clipping range, then stretches it by 65535/(max-min). For
            // example, with min 1000 and max 2000, a height of 1500 gives 500*65.535, which
            // truncates to 32767. A height of 2500 clamps to 2000 and gives 65535.
            int min, max;
            double ratio;
            unsafe
            {
                GetClippingParams(&min, &max, &ratio);
            }
            height = Math.Max(min, Math.Min(max, height));
            return (int)((height - min) * ratio);
        }

        /// <summary>
        /// Used only by Clone. The object is left inside an update batch, so the caller must call
        /// EndUpdate.
        /// </summary>
        private D3ViewerData(D3ViewerModelData modelData, D3ViewerApplicationData applicationData, Size d2ImageSize)
        {
            this.m_d2ImageSize = d2ImageSize;
            this.m_modelData = modelData;
            this.m_applicationData = applicationData;
            Attach();
            BeginUpdate();
        }

        /// <summary>
        /// Creates fresh model and application data and wires them together. Each public
        /// constructor calls this before touching m_modelData.
        /// </summary>
        private void Initialize()
        {
            this.m_modelData = new D3ViewerModelData();
            this.m_applicationData = new D3ViewerApplicationData();
            Attach();
        }

        /// <summary>
        /// Gives the application data a reference to the model data and subscribes both handlers.
        /// This must happen before any edits so that the derived images follow every change.
        /// </summary>
        private void Attach()
        {
            this.m_applicationData.ModelData = this.m_modelData;
            this.m_modelData.Change += new D3ViewerModelDataChangedEventHandler(ModelData_Changed);
            this.m_applicationData.Change += new D3ViewerApplicationDataChangedEventHandler(ApplicationData_Changed);
        }

        /// <summary>
        /// Builds a 256-entry palette from fractions i/256, so the last entry uses 255/256 rather
        /// than 1. It then samples the brightness image's R plane by nearest neighbor at the
        /// requested resolution. DibBrightness must be non-null.
        /// </summary>
        private Dib CreatePseudoBrightnessDib(Size resolution, [MarshalAs(UnmanagedType.U1)]bool is2D)
        {
            Color[] palette = new Color[256];
            for (int i = 0; i < palette.Length; ++i)
            {
                if (is2D)
                {
                    palette[i] = this.GetD2Color((double)i / 256);
                }
                else
                {
                    palette[i] = this.GetColor((double)i / 256);
                }
            }
            Dib dib = new Dib(resolution, ImageTypes.RGB24);
            int minBrightness = 0;
            if (this.m_applicationData.BrightnessClippingData.Clip)
            {
                // The brightness clipping limits are on a 16-bit scale. Dividing by 256 converts
                // them to the 8-bit scale of the sampled pixels; for example, 32768 becomes 128.
                minBrightness = this.m_applicationData.BrightnessClippingData.Min / 256;
            }
            int maxBrightness = 255;
            if (this.m_applicationData.BrightnessClippingData.Clip)
            {
                maxBrightness = this.m_applicationData.BrightnessClippingData.Max / 256;
            }
            unsafe
            {
                byte* ptr = (byte*)(void*)dib.DibBits;
                for (int j = 0; j < dib.Height; j = j + 1)
                {
                    for (int k = 0; k < dib.Width; k = k + 1)
                    {
                        int sourceX = this.m_modelData.ImageWidth * k / dib.Width;
                        int sourceY = this.m_modelData.ImageHeight * j / dib.Height;
                        byte brightness = (byte)this.m_modelData.DibBrightness.GetPixel(sourceX, sourceY, Dib.Plane.R);
                        brightness = (byte)Math.Min(brightness, maxBrightness);
                        // Clamps the brightness to the range from min to max and normalizes it.
                        // The Math.Max with 1 keeps the divisor above zero when min equals max.
                        // For example, with min 64 and max 192, a brightness of 128 gives rate 0.5
                        // and palette index 127.
                        double rate = (double)((byte)Math.Max(brightness, minBrightness) - minBrightness) / Math.Max(maxBrightness - minBrightness, 1);
                        Color color = palette[(int)(rate * 255)];
                        // Output row j is written to buffer row Height-j-1 because the Dib is
                        // stored bottom-up. Each pixel takes three bytes, set to R, G and B in
                        // that order.
                        byte* pixel = ptr + 3 * (dib.Width * (dib.Height - j - 1) + k);
                        pixel[0] = color.R;
                        pixel[1] = color.G;
                        pixel[2] = color.B;
                    }
                }
            }
            return dib;
        }

        /// <summary>
        /// A non-zero m_d2ImageSize width selects the configured 2D size; otherwise the model image
        /// size is used.
        /// </summary>
        private Dib CreatePseudoBrightnessDib([MarshalAs(UnmanagedType.U1)]bool is2D)
        {
            Size resolution;
            if (this.m_d2ImageSize.Width == 0)
            {
                resolution = this.m_modelData.ImageSize;
            }
            else
            {
                resolution = this.m_d2ImageSize;
            }
            return this.CreatePseudoBrightnessDib(resolution, is2D);
        }

        /// <summary>
        /// Lets internal callers choose the resolution. The 3D palette is used.
        /// </summary>
        internal Dib CreatePseudoBrightnessDib(Size resolution)
        {
            return this.CreatePseudoBrightnessDib(resolution, false);
        }

        /// <summary>
        /// Builds the 2D image for D2DispMode at the same resolution that CreatePseudoBrightnessDib
        /// and MakeSurfaceDib choose. The Bitmap is taken from the Dib, and the Dib is then
        /// disposed in the finally block. If the mode is unknown or the build throws, the previous
        /// bitmap stays in place.
        /// </summary>
        private void CreateD2Image()
        {
            Size resolution;
            if (this.m_d2ImageSize.Width == 0)
            {
                resolution = this.m_modelData.ImageSize;
            }
            else
            {
                resolution = this.m_d2ImageSize;
            }
            Dib dib = null;
            try
            {
                switch (this.m_applicationData.D2DispMode)
                {
                    case DisplayMethods.Texture:
                        dib = D3Utility.Resize(this.m_modelData.DibTexture, resolution);
                        break;
                    case DisplayMethods.Surface:
                        dib = this.MakeSurfaceDib();
                        break;
                    case DisplayMethods.Brightness:
                        dib = this.CreatePseudoBrightnessDib(true);
                        break;
                    default:
                        throw new InvalidOperationException();
                }
                this.SetCurrentD2Image(dib.Bitmap);
            }
            finally
            {
                if (dib != null)
                {
                    dib.Dispose();
                }
            }
        }

        /// <summary>
        /// Takes ownership of the new bitmap and disposes the one it replaces.
        /// </summary>
        private void SetCurrentD2Image(Bitmap pBitmap)
        {
            if (this.m_currentD2Image != null)
            {
                this.m_currentD2Image.Dispose();
                this.m_currentD2Image = null;
            }
            this.m_currentD2Image = pBitmap;
        }

        private void DisposeCurrentD2Image()
        {
            if (this.m_currentD2Image != null)
            {
                this.m_currentD2Image.Dispose();
                this.m_currentD2Image = null;
            }
        }

        /// <summary>
        /// Colors each output pixel by the clipped height of the nearest source pixel, using the 2D
        /// palette. The clipped height is divided by 256 to get the palette index, so 65535 gives
        /// 255 and 32767 gives 127.
        /// </summary>
        private Dib MakeSurfaceDib()
        {
            Color[] palette = new Color[256];
            for (int i = 0; i < palette.Length; ++i)
            {
                palette[i] = this.GetD2Color((double)i / 256);
            }
            Size resolution;
            if (this.m_d2ImageSize.Width == 0)
            {
                resolution = this.m_modelData.ImageSize;
            }
            else
            {
                resolution = this.m_d2ImageSize;
            }
            Dib dib = new Dib(resolution, ImageTypes.RGB24);
            unsafe
            {
                byte* ptr = (byte*)(void*)dib.DibBits;
                for (int j = 0; j < dib.Height; j = j + 1)
                {
                    for (int k = 0; k < dib.Width; k = k + 1)
                    {
                        int sourceX = this.m_modelData.ImageWidth * k / dib.Width;
                        int sourceY = this.m_modelData.ImageHeight * j / dib.Height;
                        ushort* heights = (ushort*)(void*)this.m_modelData.HeightData.Data;
                        // Uses the same bottom-up row flip as GetHeight. Output row j is likewise
                        // written to buffer row Height-j-1.
                        int row = this.m_modelData.ImageHeight - sourceY - 1;
                        int height = heights[this.m_modelData.ImageWidth * row + sourceX];
                        int clippedHeight = this.RawHeightToClippedHeight(height);
                        Color color = palette[clippedHeight / 256];
                        byte* pixel = ptr + 3 * (dib.Width * (dib.Height - j - 1) + k);
                        pixel[0] = color.R;
                        pixel[1] = color.G;
                        pixel[2] = color.B;
                    }
                }
            }
            return dib;
        }

        /// <summary>
        /// Ignores changes while the image has no area. An Update change refreshes everything: the
        /// maximum height first, so the clipping is current, then the brightness cache, then the 2D
        /// image. For a single-part change, the first switch refreshes the derived data. The second
        /// rebuilds the 2D image only when the changed part is what the current D2DispMode shows.
        /// </summary>
        private void ModelData_Changed(Object sender, D3ViewerModelDataChangedEventArgs e)
        {
            if (this.m_modelData.ImageWidth > 0 && this.m_modelData.ImageHeight > 0)
            {
                if (e.ChangedData == D3ViewerModelChangedData.Update)
                {
                    this.FindMaxHeight();
                    if (this.m_modelData.DibBrightness != null)
                    {
                        if (this.m_pseudoBrightnessDib != null)
                        {
                            this.m_pseudoBrightnessDib.Dispose();
                            this.m_pseudoBrightnessDib = null;
                        }
                        this.m_pseudoBrightnessDib = CreatePseudoBrightnessDib(false);
                    }
                    this.CreateD2Image();
                }
                else
                {
                    switch (e.ChangedData)
                    {
                        case D3ViewerModelChangedData.DibBrightness:
                            {
                                if (this.m_pseudoBrightnessDib != null)
                                {
                                    this.m_pseudoBrightnessDib.Dispose();
                                    this.m_pseudoBrightnessDib = null;
                                }
                                this.m_pseudoBrightnessDib = CreatePseudoBrightnessDib(false);
                                break;
                            }
                        case D3ViewerModelChangedData.HeightData:
                            {
                                this.FindMaxHeight();
                                break;
                            }
                    }
                    switch (e.ChangedData)
                    {
                        case D3ViewerModelChangedData.DibTexture:
                            {
                                if (this.m_applicationData.D2DispMode == DisplayMethods.Texture)
                                {
                                    this.CreateD2Image();
                                }
                                break;
                            }
                        case D3ViewerModelChangedData.DibBrightness:
                            {
                                if (this.m_applicationData.D2DispMode == DisplayMethods.Brightness)
                                {
                                    this.CreateD2Image();
                                }
                                break;
                            }
                        case D3ViewerModelChangedData.HeightData:
                            {
                                if (this.m_applicationData.D2DispMode == DisplayMethods.Surface)
                                {
                                    this.CreateD2Image();
                                }
                                break;
                            }
                    }
                }
            }
        }

        private void ApplicationData_Changed(Object sender, D3ViewerApplicationDataChangedEventArgs e)
        {
            if (e.ChangedData == D3ViewerApplicationChangedData.ClippingData)
            {
                // Every clipping coordinate must lie from 0 to size-1 on its axis. Because the
                // exception is thrown inside the event handler, it reaches whatever code changed
                // the clipping data.
                if (this.m_applicationData.ClippingData.X1 < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (this.m_modelData.ImageWidth <= this.m_applicationData.ClippingData.X1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (this.m_applicationData.ClippingData.X2 < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (this.m_modelData.ImageWidth <= this.m_applicationData.ClippingData.X2)
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (this.m_applicationData.ClippingData.Y1 < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (this.m_modelData.ImageHeight <= this.m_applicationData.ClippingData.Y1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (this.m_applicationData.ClippingData.Y2 < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (this.m_modelData.ImageHeight <= this.m_applicationData.ClippingData.Y2)
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            if (e.ChangedData == D3ViewerApplicationChangedData.ExpandHeightRange)
            {
                // The maximum height must be recomputed before the 2D image is rebuilt below,
                // because GetClippingParams caps max at m_maxHeight when ExpandHeightRange is set.
                this.FindMaxHeight();
                if (this.m_modelData.DibBrightness != null)
                {
                    if (this.m_pseudoBrightnessDib != null)
                    {
                        this.m_pseudoBrightnessDib.Dispose();
                        this.m_pseudoBrightnessDib = null;
                    }
                    this.m_pseudoBrightnessDib = CreatePseudoBrightnessDib(false);
                }
            }
            if (this.IsNeedsCreateD2Image(e.ChangedData))
            {
                this.CreateD2Image();
            }
            // The 3D pseudo brightness Dib is rebuilt for these changes only when the 3D view
            // shows brightness and a brightness image exists.
            if (this.m_modelData.DibBrightness != null)
            {
                switch (e.ChangedData)
                {
                    case D3ViewerApplicationChangedData.Update:
                    case D3ViewerApplicationChangedData.D3DispMode:
                    case D3ViewerApplicationChangedData.PseudoColor:
                    case D3ViewerApplicationChangedData.PseudoPalette:
                    case D3ViewerApplicationChangedData.BrightnessClippingData:
                        if (this.m_applicationData.D3DispMode == DisplayMethods.Brightness)
                        {
                            if (this.m_pseudoBrightnessDib != null)
                            {
                                this.m_pseudoBrightnessDib.Dispose();
                                this.m_pseudoBrightnessDib = null;
                            }
                            this.m_pseudoBrightnessDib = CreatePseudoBrightnessDib(false);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// When ExpandHeightRange is set, this scans every pixel through GetHeight, which takes
        /// ImageWidth*ImageHeight reads, and keeps the largest height. Otherwise it stores 65535,
        /// which leaves the clipping unchanged.
        /// </summary>
        private void FindMaxHeight()
        {
            if (this.m_applicationData.ExpandHeightRange)
            {
                this.m_maxHeight = 0;
                for (int i = 0; i < this.m_modelData.ImageWidth; ++i)
                {
                    for (int j = 0; j < this.m_modelData.ImageHeight; ++j)
                    {
                        this.m_maxHeight = Math.Max(this.m_maxHeight, this.GetHeight(i, j));
                    }
                }
            }
            else
            {
                this.m_maxHeight = 65535;
            }
        }

        /// <summary>
        /// Narrows the range in three steps. Z clipping applies first. Brightness clipping then
        /// replaces min and lowers max, but only when the format has no heights. Finally, the
        /// expand option caps max. For example, MinZ 1000 and MaxZ 70000 give min 1000 and max
        /// 65535; an m_maxHeight of 40000 then gives max 40000 and a ratio of 65535/39000, about
        /// 1.68. Any output pointer may be null to skip that output.
        /// </summary>
        private unsafe void GetClippingParams(int* _min, int* _max, double* _ratio)
        {
            int max = 65535;
            int min = 0;
            if (this.m_applicationData.ClippingData.ClipZ)
            {
                max = Math.Min(65535, this.m_applicationData.ClippingData.MaxZ);
                min = this.m_applicationData.ClippingData.MinZ;
            }
            if (this.IsNotHeightExists() && this.m_applicationData.BrightnessClippingData.Clip)
            {
                max = Math.Min(max, this.m_applicationData.BrightnessClippingData.Max);
                min = this.m_applicationData.BrightnessClippingData.Min;
            }
            if (this.m_applicationData.ExpandHeightRange)
            {
                max = Math.Min(max, this.m_maxHeight);
            }
            double ratio = 65535d / (max - min);
            if (_min != null)
            {
                *_min = min;
            }
            if (_max != null)
            {
                *_max = max;
            }
            if (_ratio != null)
            {
                *_ratio = ratio;
            }
        }

        public event EventHandler Change
        {
            // MethodImplOptions.Synchronized locks on this instance, so concurrent add and remove
            // calls combine delegates one at a time.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_change = (EventHandler)Delegate.Combine(this.m_change, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_change = (EventHandler)Delegate.Remove(this.m_change, value);
            }
        }

        [SpecialName]
        protected void raise_Change(Object sender, EventArgs e)
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot turn it into a null invocation.
            EventHandler eventHandler = this.m_change;
            if (eventHandler != null)
                eventHandler(sender, e);
        }

        private EventHandler m_change;
        private string m_fileName;
        private D3ViewerModelData m_modelData;
        private D3ViewerApplicationData m_applicationData;
        private IFormatDependentData m_fdd;
        /// <summary>
        /// A Width of 0 means the 2D images use the model image size.
        /// </summary>
        private Size m_d2ImageSize;
        private Bitmap m_currentD2Image;
        private Dib m_pseudoBrightnessDib;
        /// <summary>
        /// Valid only after FindMaxHeight. It is 0 until then, and GetClippingParams uses it when
        /// ExpandHeightRange is set.
        /// </summary>
        private int m_maxHeight;
    }
}

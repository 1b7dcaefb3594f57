/*
 * Holds an image as a Windows device-independent bitmap inside a block from DibMemoryManager: a
 * 40-byte BITMAPINFOHEADER, then a colour table, then bottom-up pixel rows. The constructors go
 * through Alloc, which builds the header in AllocDIB, caches the pixel pointer and subscribes to
 * the manager's Reallocated event so the pointer is re-derived from the block's current address;
 * Dispose frees the block and unsubscribes. Clone, ToRGB24 and ToGRAY16 each allocate a new Dib
 * that the caller must dispose, while the Bitmap getter and FromImage copy pixels to and from GDI+
 * bitmaps, flipping row order and exchanging bytes 0 and 2. The pixel loops here step rows by
 * Width times samples per pixel.
 */
namespace MiraTo.D3Viewer.Core
{
    using System;
    using System.Drawing;

    public partial class Dib : IDisposable, ICloneable
    {
        public enum Plane
        {
            B = 2, // Blue
            G = 1, // Green
            R = 0, // Red
            /// <summary>
            /// Glay shares the value 0 with R, so both name the first sample.
            /// </summary>
            Glay = 0 // Glay
        }

        #region メンバ変数   

        // イベント関連変数
        public event EventHandler Change;

        // サイズ
        private Size m_size;

        // 色指定
        private int m_iRGBPlane;

        // 画像型指定
        private ImageTypes m_enmImageType;

        // DIBのビット数指定
        private int m_iBitCount;

        // 画素単位のバイト数
        private int m_iBytes;

        // DIBのメモリブロック
        private MemoryBlock m_memoryBlock = null;

        // DIBビットのポインター
        private IntPtr m_pDibBits;

        #endregion

        #region コンストラクタ・デストラクタ   

        // プライベートコンストラクタ
        private Dib() { }

        // DIBオブジェクトの作成（サイズ指定）
        public Dib(Size szImage, ImageTypes enmType)
        {
            // Alloc sets every field and throws OutOfMemoryException when AllocDIB has no layout
            // for the type or the manager cannot supply a block.
            Alloc(szImage, enmType);
        }

        // DIBオブジェクトの作成（横幅、高さ指定）
        public Dib(int iWidth, int iHeight, ImageTypes enmType)
        {
            Size size = new Size(iWidth, iHeight);
            Alloc(size, enmType);
        }

        // デストラクタ
        public virtual void Dispose()
        {
            // A null block marks an already disposed object, so repeated Dispose calls do nothing.
            if (m_memoryBlock != null)
            {
                DibMemoryManager.Free(m_memoryBlock);
                // Removing the handler stops the static event from calling this object after its
                // block is gone, and drops the event's reference to it.
                DibMemoryManager.Reallocated -= new EventHandler(Momory_Reallocated);
                // DibBits reads IntPtr.Zero from here on, which is how a disposed image can be
                // detected.
                m_pDibBits = IntPtr.Zero;
                m_memoryBlock = null;
            }
        }

        /// <summary>
        /// Only suppresses finalization; it does not free the memory block, so Dispose is still
        /// needed.
        /// </summary>
        public void Release()
        {
            GC.SuppressFinalize(this);
        }

        #endregion

        #region プロパティ   

        public ImageTypes ImageType
        {
            get { return m_enmImageType; }
        }

        public Size Size
        {
            get { return m_size; }
        }

        public int Width
        {
            get { return m_size.Width; }
        }

        public int Height
        {
            get { return m_size.Height; }
        }

        /// <summary>
        /// Samples per pixel: 1 for grey, index and complex types, 3 for RGB types.
        /// </summary>
        public int RBGPlane
        {
            get { return m_iRGBPlane; }
        }

        public int BitCount
        {
            // Bits per pixel as set by GetImageBitInfo: 8, 16, 24 or 48.
            get { return m_iBitCount; }
        }

        public IntPtr DibHandle
        {
            // Start of the whole DIB, header first, not of the pixels. After Dispose the block is
            // null, so reading this throws NullReferenceException.
            get { return m_memoryBlock.Address; }
        }

        public IntPtr DibBits
        {
            // Pixel data start inside the block, cached by Alloc and refreshed by
            // Momory_Reallocated; IntPtr.Zero after Dispose.
            get { return m_pDibBits; }
        }

        public int DibSize
        {
            // Counts samples without row padding, header or colour table: a 10 x 10 RGB24 image
            // gives 10*10*1*3 = 300 bytes, while each stored row takes 32.
            get { return m_size.Width * m_size.Height * m_iBytes * m_iRGBPlane; }
        }

        public Bitmap Bitmap
        {
            // Returns a new 24bpp GDI+ bitmap that the caller owns. The pixels are first converted
            // to RGB24, then copied from the DIB's last stored row upward, exchanging bytes 0 and
            // 2 of each pixel.
            get
            {
                int i;
                unsafe
                {
                    byte* p1;
                    byte* p2;
                    int x;
                    int y;
                    Bitmap b = new Bitmap(m_size.Width, m_size.Height);
                    // Every supported depth is first reduced to 8 bits per channel, so the loop
                    // below only handles 3-byte pixels; other depths throw NotSupportedException
                    // here.
                    Dib d = ToRGB24();
                    Rectangle rt = new Rectangle(0, 0, b.Width, b.Height);
                    System.Drawing.Imaging.BitmapData data = b.LockBits(rt, System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    try
                    {
                        p1 = (byte*)data.Scan0.ToPointer();
                        // DIB rows are stored bottom-up, so the source starts at the last stored
                        // row, which is the image's top row; each row is Width*3 bytes apart.
                        p2 = (byte*)d.m_pDibBits.ToPointer() + b.Width * (b.Height - 1) * 3;
                        // Destination step from GetScanSize; for width 10 this is ((11*3)/4)*4 =
                        // 32 bytes.
                        int size = GetScanSize(b.Width);
                        for (y = 0; y < b.Height; y++)
                        {
                            for (x = 0; x < b.Width; x++)
                            {
                                i = x * 3;
                                *(p1 + i) = *(p2 + i + 2);
                                *(p1 + i + 1) = *(p2 + i + 1);
                                *(p1 + i + 2) = *(p2 + i);
                            }
                            // The source moves up one Width*3 row while the destination advances
                            // one GetScanSize line.
                            p2 = p2 - b.Width * 3;
                            p1 = p1 + size;
                        }
                    }
                    finally
                    {
                        b.UnlockBits(data);
                        // The bitmap is unlocked and the temporary RGB24 copy released even if the
                        // copy loop throws.
                        d.Dispose();
                    }
                    return b;
                }
            }
        }

        #endregion

        #region パブリック関数   

        // DIBオブジェクトのためのメモリ管理
        public static void ReserveDibMemory(uint _size)
        {
            // Passes the pool size to DibMemoryManager.Initialize; the constructors later draw
            // their blocks from DibMemoryManager.Allocate.
            DibMemoryManager.Initialize(_size);
        }

        public unsafe void Momory_Reallocated(object sender, EventArgs e)
        {
            // Alloc subscribes this for each live Dib. It re-derives the pixel pointer from the
            // block's current address after the manager raises Reallocated, so DibBits follows the
            // block.
            m_pDibBits = (IntPtr)Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
        }

        // RGB画像から生成する
        public static unsafe Dib FromImage(Bitmap image)
        {
            // Returns a new RGB24 Dib that the caller owns. The source is locked as 24bpp RGB, and
            // its top row is written into the DIB's last stored row.
            int i;
            Dib d = new Dib(image.Width, image.Height, ImageTypes.RGB24);

            Rectangle rt = new Rectangle(0, 0, image.Width, image.Height);
            System.Drawing.Imaging.BitmapData data = image.LockBits(rt, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            try
            {
                byte* p2 = (byte*)data.Scan0.ToPointer();
                // The destination starts at the last stored row because DIB rows run bottom-up;
                // width 10 and height 4 put it at byte 10*3*3 = 90.
                byte* p1 = (byte*)d.m_pDibBits.ToPointer() + image.Width * (image.Height - 1) * 3;
                int size = GetScanSize(image.Width);
                for (int y = 0; y < image.Height; y++)
                {
                    for (int x = 0; x < image.Width; x++)
                    {
                        // Bytes 0 and 2 are exchanged per pixel, the same swap the Bitmap getter
                        // applies on the way out.
                        i = x * 3;
                        *(p1 + i) = *(p2 + i + 2);
                        *(p1 + i + 1) = *(p2 + i + 1);
                        *(p1 + i + 2) = *(p2 + i);
                    }
                    // The source steps by the GetScanSize line, and the destination moves up
                    // Width*3 bytes.
                    p2 += size;
                    p1 -= image.Width * 3;
                }
            }
            finally
            {
                // The image is unlocked even when the copy throws.
                image.UnlockBits(data);
            }
            return d;
        }

        /// <summary>
        /// Allocates a new Dib of the same size and type, then copies Width*Height*planes samples
        /// from the start of the pixel data. 8- and 24-bit images copy bytes and 16- and 48-bit
        /// images copy ushorts, so each sample keeps its full width.
        /// </summary>
        public unsafe virtual object Clone()
        {
            Dib d = new Dib(m_size, m_enmImageType);
            switch (d.m_iBitCount)
            {
                case 8:
                case 24:
                    sbyte* p3, p4;
                    p3 = Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
                    p4 = Module1.FindDIBBits((sbyte*)d.m_memoryBlock.Address.ToPointer());
                    for (int y = 0; y < d.m_size.Height; y++)
                    {
                        // The row offset counts samples, not bytes: in a 10 x 10 RGB24 image, row
                        // 2 starts at 10*3*2 = 60.
                        int offY = d.m_size.Width * d.m_iRGBPlane * y;
                        for (int x = 0; x < d.m_size.Width; x++)
                        {
                            int plane = d.m_iRGBPlane;
                            int offAll = plane * x + offY;
                            for (int bytes = 0; bytes < plane; bytes++)
                            {
                                *(p4 + offAll + bytes) = *(p3 + offAll + bytes);
                            }
                        }
                    }
                    // Stores the same address Alloc already cached for the copy.
                    d.m_pDibBits = (IntPtr)p4;
                    break;
                case 16:
                case 48:
                    ushort* p1, p2;
                    p1 = (ushort*)Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
                    p2 = (ushort*)Module1.FindDIBBits((sbyte*)d.m_memoryBlock.Address.ToPointer());
                    for (int y = 0; y < d.m_size.Height; y++)
                    {
                        int offY = d.m_size.Width * d.m_iRGBPlane * y;
                        for (int x = 0; x < d.m_size.Width; x++)
                        {
                            int plane = d.m_iRGBPlane;
                            int offAll = plane * x + offY;
                            for (int bytes = 0; bytes < plane; bytes++)
                            {
                                *(p2 + offAll + bytes) = *(p1 + offAll + bytes);
                            }
                        }
                    }
                    d.m_pDibBits = (IntPtr)p2;
                    break;
                // For any other bit count, the new copy is disposed before throwing so its block
                // goes back to the manager.
                default:
                    d.Dispose();
                    throw new NotSupportedException();
            }
            return d;
        }

        /// <summary>
        /// Builds a new 8-bit-per-channel RGB24 Dib that the caller owns. Grey samples are repeated
        /// into all three channels, 24-bit data is copied, and 16-bit samples, whether grey or per
        /// channel, keep only their high byte through a lookup table.
        /// </summary>
        public unsafe Dib ToRGB24()
        {
            Dib d = new Dib(m_size, ImageTypes.RGB24);
            sbyte* p7;
            p7 = Module1.FindDIBBits((sbyte*)d.m_memoryBlock.Address.ToPointer());
            switch (m_iBitCount)
            {
                case 8:
                    sbyte* p2;
                    p2 = Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
                    for (int y = 0; y < m_size.Height; y++)
                    {
                        int offY = m_size.Width * m_iRGBPlane * y;
                        for (int x = 0; x < m_size.Width; x++)
                        {
                            int pY = m_iRGBPlane * x + offY;
                            int plane2 = d.m_iRGBPlane;
                            // Grey sample index pY maps to three output bytes starting at 3*pY;
                            // pixel 5 of the first row writes bytes 15 to 17.
                            int offAll2 = plane2 * pY;
                            sbyte val5 = *(p2 + pY);
                            for (int bytes = 0; bytes < plane2; bytes++)
                            {
                                *(p7 + bytes + offAll2) = val5;
                            }
                        }
                    }
                    break;
                case 16:
                    // Works out to 65536/256 = 256, so dividing by it keeps the upper 8 bits of a
                    // 16-bit sample.
                    double magnification = System.Math.Abs(65536) * (1d / 256d);
                    if (magnification <= 0) magnification = 1;
                    byte[] palette;
                    palette = new byte[65536];
                    int i;
                    // Entry v is v/256: 0x1234 (4660) maps to 18 (0x12), and any value up to 255
                    // maps to 0.
                    for (i = 0; i < 65535; i++)
                        palette[i] = (byte)(((uint)(i / magnification)) & 0xFF);
                    // Set separately because the loop stops at 65534; 65535/256 also gives 255.
                    palette[65535] = 0xFF;
                    ushort* p1;
                    p1 = (ushort*)Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
                    for (int y = 0; y < m_size.Height; y++)
                    {
                        int offY = m_size.Width * m_iRGBPlane * y;
                        for (int x = 0; x < m_size.Width; x++)
                        {
                            int pY = m_iRGBPlane * x + offY;
                            int plane2 = d.m_iRGBPlane;
                            int offAll2 = plane2 * pY;
                            // The ushort sample indexes the 65536-entry table directly, so every
                            // 16-bit value has an entry.
                            int byte2 = palette[*(p1 + pY)];
                            for (int bytes = 0; bytes < plane2; bytes++)
                            {
                                *(p7 + bytes + offAll2) = (sbyte)byte2;
                            }
                        }
                    }
                    break;
                case 24:
                    sbyte* p5;
                    p5 = Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
                    for (int y = 0; y < m_size.Height; y++)
                    {
                        int offY = m_size.Width * m_iRGBPlane * y;
                        for (int x = 0; x < m_size.Width; x++)
                        {
                            int pY = m_iRGBPlane * x + offY;
                            // Samples are copied in stored order, so each pixel keeps its byte
                            // order.
                            for (int bytes = 0; bytes < m_iRGBPlane; bytes++)
                            {
                                *(p7 + bytes + pY) = *(p5 + bytes + pY);
                            }
                        }
                    }
                    break;
                case 48:

                    magnification = System.Math.Abs(65536) * (1d / 256d);
                    if (magnification <= 0) magnification = 1;
                    palette = new byte[65536];
                    // The same high-byte table as in the 16-bit case; it is built here because
                    // only one branch runs.
                    for (i = 0; i < 65535; i++)
                        palette[i] = (byte)(((uint)(i / magnification)) & 0xFF);
                    palette[65535] = 0xFF;
                    p1 = (ushort*)Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
                    for (int y = 0; y < m_size.Height; y++)
                    {
                        int offY = m_size.Width * m_iRGBPlane * y;
                        for (int x = 0; x < m_size.Width; x++)
                        {
                            int pY = m_iRGBPlane * x + offY;
                            int byte2;
                            for (int bytes = 0; bytes < m_iRGBPlane; bytes++)
                            {
                                // Each channel is mapped on its own and written to the same sample
                                // index, since source and target both have three samples per
                                // pixel.
                                byte2 = palette[*(p1 + pY + bytes)];
                                *(p7 + bytes + pY) = (sbyte)byte2;
                            }
                        }
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
            return d;
        }

        /// <summary>
        /// Returns a new Gray16 Dib that the caller owns. An 8-bit intensity goes into the high
        /// byte of a little-endian 16-bit sample with the low byte zero, so 0xAB becomes 0xAB00;
        /// 24-bit pixels are averaged first. Other depths, including 16 and 48 bits, throw after
        /// the new Dib is disposed.
        /// </summary>
        public unsafe Dib ToGRAY16()
        {
            int x;
            int y;
            int i;
            sbyte* p2, p3;
            int pos;
            Dib d = new Dib(m_size, ImageTypes.Gray16);
            p3 = Module1.FindDIBBits((sbyte*)d.m_memoryBlock.Address.ToPointer());
            switch (m_iBitCount)
            {
                case 8:
                    p2 = Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
                    for (y = 0; y < m_size.Height; y++)
                    {
                        int offY = m_size.Width * m_iRGBPlane * y;
                        for (x = 0; x < m_size.Width; x++)
                        {
                            i = m_iRGBPlane * x + offY;
                            // Each output sample is two bytes, so the byte position doubles the
                            // sample index.
                            pos = i * 2;
                            byte value = (byte)*(p2 + i);
                            *(p3 + pos) = 0; //B
                            *(p3 + 1 + pos) = (sbyte)value;
                        }
                    }
                    break;
                case 24:
                    sbyte* p7;
                    byte byte1, byte2, byte3;
                    int siz3;
                    p7 = Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
                    for (y = 0; y < m_size.Height; y++)
                    {
                        int offY = m_size.Width * m_iRGBPlane * y;
                        int offY3 = (m_size.Width * y) * 2;
                        for (x = 0; x < m_size.Width; x++)
                        {
                            i = m_iRGBPlane * x + offY;
                            // The output offset is two bytes per pixel in a row of Width*2 bytes.
                            siz3 = offY3 + x * 2;
                            // The three bytes are averaged with integer division: (30 + 60 + 91) /
                            // 3 = 60, stored as 0x3C00.
                            byte1 = (byte)*(p7 + i + 0);
                            byte2 = (byte)*(p7 + 1 + i);
                            byte3 = (byte)*(p7 + 2 + i);

                            *(p3 + siz3 + 0) = 0;
                            *(p3 + siz3 + 1) = (sbyte)((byte1 + byte2 + byte3) / 3);
                        }
                    }
                    break;
                default:
                    d.Dispose();
                    throw new NotSupportedException();
            }
            return d;
        }

        /// <summary>
        /// Computes ((width+1)*3/4)*4 as a 24bpp line length: width 10 gives 32 and width 4 gives
        /// 12. Bitmap and FromImage use it to step through GDI+ scan lines.
        /// </summary>
        public static int GetScanSize(int width)
        {
            return (((width + 1) * 3) / 4) * 4;
        }

        /// <summary>
        /// Exchanges bytes 0 and 2 of every 3-byte pixel in place, so blue-green-red order becomes
        /// red-green-blue and back. Only 24-bit images are accepted, and rows are walked as blocks
        /// of Width*3 bytes.
        /// </summary>
        public unsafe void SwapEndian()
        {
            if (m_iBitCount != 24)
            {
                throw new NotSupportedException();
            }
            int x;
            int i;
            int y;
            byte* p1;
            p1 = (byte*)Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
            for (y = 0; y < m_size.Height; y++)
            {
                for (x = 0; x < m_size.Width; x++)
                {
                    // Pixel (x, y) in stored order starts at (Width*y + x)*3; x=2, y=1 in a
                    // width-10 image gives 36.
                    i = (m_size.Width * y + x) * 3;
                    byte val = *(p1 + i);
                    *(p1 + i) = *(p1 + i + 2);
                    *(p1 + i + 2) = val;
                }
            }
        }

        #endregion

        #region インスタンスメソッド   

        public void EndUpdate()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            EventHandler handler = this.Change;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        internal SectionData GetSectionData(Point ptStart, Point ptEnd)
        {
            // Unpacks the two points into the coordinate overload.
            return GetSectionData(ptStart.X, ptStart.Y, ptEnd.X, ptEnd.Y);
        }

        #endregion

        #region プライベート関数   

        /// <summary>
        /// Maps an image type to samples per pixel, bits per pixel, bytes per sample and DIB
        /// category, and throws a plain Exception for types without a layout. On the constructor
        /// path, AllocDIB already returns null for each of those types, so Alloc throws
        /// OutOfMemoryException before reaching here.
        /// </summary>
        private static ImageBitInfo GetImageBitInfo(ImageTypes enmImageType)
        {
            ImageBitInfo b = new ImageBitInfo();
            switch (enmImageType)
            {
                // グレイスケール(8bit符号なし)
                case ImageTypes.Gray8:
                    b.iRGBPlane = 1;
                    b.iBitCount = 8;
                    b.iBytes = 1;
                    b.iDIBType = (int)DIBType.Gray;
                    break;

                // インデックス(8bit)
                case ImageTypes.Index8:
                    b.iRGBPlane = 1;
                    b.iBitCount = 8;
                    b.iBytes = 1;
                    b.iDIBType = (int)DIBType.Gray;
                    break;

                // RGB565
                case ImageTypes.RGB16:
                    throw new Exception();

                // RGB888
                case ImageTypes.RGB24:
                    b.iRGBPlane = 3;
                    b.iBitCount = 24;
                    b.iBytes = 1;
                    b.iDIBType = (int)DIBType.Draw;
                    break;

                // グレイスケール(10/12/16bit符号なし)
                case ImageTypes.Gray10:
                case ImageTypes.Gray12:
                case ImageTypes.Gray16:
                    b.iRGBPlane = 1;
                    b.iBitCount = 16;
                    b.iBytes = 2;
                    b.iDIBType = (int)DIBType.GrayDeep;
                    break;

                // RGB10/12/16bit
                case ImageTypes.RGB30:
                case ImageTypes.RGB36:
                case ImageTypes.RGB48:
                    b.iRGBPlane = 3;
                    b.iBitCount = 48;
                    b.iBytes = 2;
                    b.iDIBType = (int)DIBType.RGBDeep;
                    break;

                // インデックス(10/12/16bit)
                case ImageTypes.Index10:
                case ImageTypes.Index12:
                case ImageTypes.Index16:
                    b.iRGBPlane = 1;
                    b.iBitCount = 16;
                    b.iBytes = 2;
                    b.iDIBType = (int)DIBType.GrayDeep;
                    break;

                // 符号付きグレイスケール(16bit)
                case ImageTypes.Sign16:
                    throw new Exception();

                // 符号付きロングイメージ(32bit)
                case ImageTypes.SignLong:
                    throw new Exception();

                // 符号なしロングイメージ(32bit)
                case ImageTypes.UnsignLong:
                    throw new Exception();

                // 浮動小数点型黒白イメージ(64bit)
                case ImageTypes.Floating:
                    throw new Exception();

                // 複素イメージ(8bit)
                case ImageTypes.Complex:
                    b.iRGBPlane = 1;
                    b.iBitCount = 8;
                    b.iBytes = 8;
                    b.iDIBType = (int)DIBType.Gray;
                    break;

                default:
                    throw new Exception();
            }
            return b;
        }

        /// <summary>
        /// Clamps iVal into 0..iMax: -5 becomes 0, iMax+3 becomes iMax, and values in range pass
        /// through.
        /// </summary>
        private static int GetValidExist(int iVal, int iMax)
        {
            int val = iVal;
            if (iVal < 0)
            {
                val = 0;
            }
            if (iVal > iMax)
            {
                val = iMax;
            }
            return val;
        }

        /// <summary>
        /// Returns the sign of x as -1, 0 or 1.
        /// </summary>
        private static int LSing(int x)
        {
            if (x < 0)
            {
                return -1;
            }
            return ((x <= 0) ? 0 : 1);
        }

        // メモリ確保
        private unsafe void Alloc(Size szImage, ImageTypes enmType)
        {
            // AllocDIB returns null both for types it has no layout for and when the manager has
            // no room, and either case ends in OutOfMemoryException.
            MemoryBlock b = AllocDIB(szImage.Width, szImage.Height, enmType);
            m_memoryBlock = b;
            if (b == null)
            {
                throw new OutOfMemoryException();
            }
            sbyte* l = Module1.FindDIBBits((sbyte*)m_memoryBlock.Address.ToPointer());
            m_pDibBits = (IntPtr)l;
            m_size = szImage;
            m_enmImageType = enmType;
            // The bit layout is looked up only after allocation succeeds, and GetImageBitInfo has
            // a case for every type AllocDIB accepts.
            ImageBitInfo i = GetImageBitInfo(enmType);
            m_iRGBPlane = i.iRGBPlane;
            m_iBitCount = i.iBitCount;
            m_iBytes = i.iBytes;
            // Subscribing last means an object whose allocation failed is never subscribed;
            // Dispose removes this handler.
            DibMemoryManager.Reallocated += new EventHandler(Momory_Reallocated);
        }

        /// <summary>
        /// Lays out a DIB in one manager block: a 40-byte BITMAPINFOHEADER, C four-byte
        /// colour-table entries, then Z bytes of rows padded to 4 bytes. Returns null for types
        /// without a layout or when allocation fails.
        /// </summary>
        unsafe private static MemoryBlock AllocDIB(int width, int height, ImageTypes type)
        {
            tagBITMAPINFO* p;
            byte* p3;
            int B, C;
            switch (type)
            {
                case ImageTypes.Gray8:
                case ImageTypes.Index8:
                    B = 8;
                    // C is the number of colour-table entries reserved; 24- and 48-bit images
                    // still reserve one.
                    C = 256;
                    break;
                case ImageTypes.RGB24:
                    B = 24;
                    C = 1;
                    break;
                case ImageTypes.Gray10:
                case ImageTypes.Gray12:
                case ImageTypes.Gray16:
                case ImageTypes.Index10:
                case ImageTypes.Index12:
                case ImageTypes.Index16:
                    B = 16;
                    C = 256;
                    break;
                case ImageTypes.RGB30:
                case ImageTypes.RGB36:
                case ImageTypes.RGB48:
                    B = 48;
                    C = 1;
                    break;
                default:
                    return null;
            }
            // Row bytes round up to a multiple of 4: 24 bits x width 10 = 240 bits, (240+31)>>5 =
            // 8 words, <<2 = 32 bytes, so a 10 x 10 image needs Z = 320.
            int Z = (((B * width + 31) >> 5) << 2) * height;
            // For that 10 x 10 RGB24 case the request is 1*4 + 320 + 40 = 364 bytes.
            MemoryBlock dibMmeory = DibMemoryManager.Allocate((uint)(C * 4 + Z + 40));
            if (dibMmeory == null)
            {
                return null;
            }
            // The header fields go at their fixed offsets; compression 0 means uncompressed rows,
            // and biSizeImage holds the padded size Z.
            p = (tagBITMAPINFO*)dibMmeory.Address.ToPointer();
            *(int*)((byte*)p + 0) = 40;          // biSize
            *(int*)((byte*)p + 4) = width;       // biWidth
            *(int*)((byte*)p + 8) = height;      // biHeight
            *(short*)((byte*)p + 12) = 1;        // biPlanes
            *(short*)((byte*)p + 14) = (short)B; // biBitCount
            *(int*)((byte*)p + 16) = 0;          // biCompression
            *(int*)((byte*)p + 20) = Z;          // biSizeImage
            *(int*)((byte*)p + 24) = 0;          // biXPelsPerMeter
            *(int*)((byte*)p + 28) = 0;          // biYPelsPerMeter
            *(int*)((byte*)p + 32) = 0;          // biClrUsed
            *(int*)((byte*)p + 36) = 0;          // biClrImportant
            // Only Gray8 and Gray16 get a grey ramp; Gray10, Gray12 and the Index types are left
            // without these entries.
            if (type == ImageTypes.Gray8 || type == ImageTypes.Gray16)
            {
                // Starting at offset 41 lets p3-1, p3 and p3+1 hold the blue, green and red of
                // entry x, with p3+2 as the reserved byte; 256 entries fill 1024 bytes.
                p3 = (byte*)p + 41;
                byte A;
                for (int x = 0; x < 256; x++)
                {
                    A = (byte)x;
                    *(p3 - 1) = A;
                    *p3 = A;
                    *(p3 + 1) = A;
                    *(p3 + 2) = 0;
                    p3 += 4;
                }
            }
            return dibMmeory;
        }

        /// <summary>
        /// Reads sample p of pixel (x, y), with y counted from the top and flipped to the bottom-up
        /// stored row. Single-sample types ignore p, 8-bit types return a byte and 16-bit types a
        /// ushort, over rows of Width*planes samples. For a 10 x 10 RGB24 image, x=2, y=0, p=1
        /// reads stored row 9 at byte 276 + 1 = 277.
        /// </summary>
        unsafe private int PeepPixel(sbyte* lpDIBBits, int x, int y, int p)
        {
            int A, B;
            int offY = m_size.Height - y - 1;
            B = m_iRGBPlane;
            int offAll = m_size.Width * offY * B;
            A = B * x + offAll;
            switch (m_enmImageType)
            {
                case ImageTypes.Gray8:
                case ImageTypes.Index8:
                case ImageTypes.Floating:
                case ImageTypes.Complex:
                    p = 0;
                    return *((byte*)lpDIBBits + A + p);
                case ImageTypes.RGB16:
                case ImageTypes.RGB24:
                    return *((byte*)lpDIBBits + A + p);
                case ImageTypes.Gray10:
                case ImageTypes.Gray12:
                case ImageTypes.Gray16:
                case ImageTypes.Index10:
                case ImageTypes.Index12:
                case ImageTypes.Index16:
                    p = 0;
                    // Arithmetic on a ushort pointer scales A by two bytes, so A counts samples,
                    // not bytes.
                    return *((ushort*)lpDIBBits + A + p);
                case ImageTypes.RGB30:
                case ImageTypes.RGB36:
                case ImageTypes.RGB48:
                    return *((ushort*)lpDIBBits + A + p);
            }
            // Types without a case, such as Sign16, SignLong and UnsignLong, return 0.
            return 0;
        }

        #endregion       
    }
}

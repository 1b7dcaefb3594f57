using MiraTo.D2Model.Roi;
using System;
using System.Linq;
using System.Drawing;

namespace MiraTo.D3Viewer.Core
{
    class MixShadingTexture : ITexture
    {
        #region Fields
        private D3ViewerData m_data;
        private TextureOpenGL m_texture;
        private Dib m_dib;
        #endregion Fields

        #region ITexture Members

        public MixShadingTexture(D3ViewerData data)
        {
            m_data = data;
            m_texture = new TextureOpenGL(data.ModelData.ImageSize);
            Size size = m_texture.DibTexture.Size;
            m_dib = new Dib(size, ImageTypes.RGB24);
        }

        public virtual void Dispose()
        {
            if (m_texture != null)
            {
                m_texture.Dispose();
                m_texture = null;
            }
            if (m_dib != null)
            {
                m_dib.Dispose();
                m_dib = null;
            }
        }

        public virtual Dib DibTexture
        {
            get { return m_texture.DibTexture; }
        }

        public virtual void Activate()
        {
            m_texture.Activate();
        }

        public virtual void SetPoint(Point point)
        {
            m_texture.SetPoint(point);
        }

        public void Update(ModelView modelView)
        {
            if (modelView == null)
            {
                modelView = new ModelView();
            }
            this.Activate();
            MakeShadeDib(modelView);
            m_texture.SetImage(m_dib);
        }

        public virtual void TransferImage(Dib dib)
        {
            m_texture.TransferImage(dib);
        }

        public virtual void SetPlugin(ITexturePlugin plugin)
        {
            m_texture.SetPlugin(plugin);
        }
        #endregion ITexture Members

        private unsafe void MakeShadeDib(ModelView modelView)
        {
            uint width4, height4;
            uint row4, col4;
            int width5, height5, width6;
            int x, y, i, index, rowStart, rowsLeft, endOffset;
            int brightRed, ysomo2;
            int diff0, diff1, diff2, prevDiff;
            int topo2, brightMax, brightMin, brightRange;
            uint ratio;
            int scanWidth, lineOffset;
            double height1, height2;
            double rate1, rate2, total, msize, rateX, rateY, slope;
            double normalDot, viewDot, lightDot, reflect, diffuse, specular;
            double[] bright1;
            double[] bright2;
            ushort[] topo1;
            int[] col0, col1, col2;
            byte* dibColor;
            byte* p0, p1, p2;
            Color col;
            IntPtr dibBits;
            Point3D lightVec = new Point3D(0.0, 0.0, 0.0);
            Point3D normal, reference;

            normal = modelView.Matrix.Transform(lightVec);
            normal.Normalize();
            reference = new Point3D(-m_data.ApplicationData.LightData.X, m_data.ApplicationData.LightData.Y, -m_data.ApplicationData.LightData.Z);
            reference.Normalize();

            brightMax = 0;
            brightMin = 0;
            height1 = 0.0;
            width4 = (uint)m_texture.DibTexture.Width;
            height4 = (uint)m_texture.DibTexture.Height;
            topo1 = new ushort[height4 * width4];
            row4 = 0;
            if (0 < height4)
            {
                rowStart = ((int)height4 - 1) * (int)width4;
                do
                {
                    col4 = 0;
                    if (0 < width4)
                    {
                        index = rowStart;
                        do
                        {
                            x = (int)((uint)(m_data.ModelData.ImageWidth * (int)col4) / width4);
                            y = (int)((uint)(m_data.ModelData.ImageHeight * (int)row4) / height4);
                            if (m_data.ApplicationData.D3DispMode != DisplayMethods.Brightness)
                            {
                                topo1[index] = (ushort)(m_data.GetClippedHeight(x, y) / 256);
                            }
                            else if (m_data.IsNotHeightExists())
                            {
                                topo1[index] = (ushort)(m_data.GetClippedHeight(x, y) / 256);
                            }
                            else
                            {
                                byte rr = (byte)m_data.ModelData.DibBrightness.GetPixel(x, y, Dib.Plane.R);
                                topo1[index] = rr;
                            }
                            col4 = col4 + 1;
                            index = index + 1;
                        } while (col4 < width4);
                    }
                    row4 = row4 + 1;
                    rowStart = rowStart - (int)width4;
                }
                while (row4 < height4);
            }
            width5 = m_texture.DibTexture.Width;
            height5 = m_texture.DibTexture.Height;
            width6 = Math.Max(width5, height5);
            bright2 = new double[width6];
            endOffset = height5 * width5;
            bright1 = new double[endOffset];
            col0 = new int[width6];
            col1 = new int[width6];
            col2 = new int[width6];
            i = 0;
            if (0 < width6)
            {
                do
                {
                    col0[i] = 0;
                    col1[i] = 0;
                    col2[i] = 0;
                    i = i + 1;
                }
                while (i < width6);
            }
            normalDot = (reference.Z * normal.Z) + ((reference.Y * normal.Y) + (reference.X * normal.X));
            diff0 = 0;
            diff1 = 0;
            diff2 = 0;
            i = 0;
            if (0 < height5)
            {
                rowsLeft = height5;
                rowStart = (height5 - 1) * width5;
                do
                {
                    x = 0;
                    if (0 < width5)
                    {
                        index = rowStart;
                        do
                        {
                            brightRed = topo1[index];
                            if (x < (width5 - 1))
                            {
                                if (i < (height5 - 1))
                                {
                                    ysomo2 = topo1[(x + rowStart) + 1] - brightRed;
                                    brightRed = topo1[(x + (rowsLeft - 2) * width5) + 1] - brightRed;
                                }
                                else
                                {
                                    ysomo2 = topo1[(x + rowStart) + 1] - brightRed;
                                    brightRed = topo1[x + endOffset + 1] - brightRed;
                                }
                                slope = brightRed - ysomo2;
                                msize = 1.0 / Math.Sqrt((ysomo2 * ysomo2 * 0.5019607843137255 * 0.5019607843137255) + (slope * slope * 0.5019607843137255 * 0.5019607843137255) + 1.0);
                                rateX = ysomo2 * msize * -0.5019607843137255;
                                rateY = msize * slope * -0.5019607843137255;
                                ysomo2 = Math.Abs(brightRed) + Math.Abs(ysomo2);
                                viewDot = (normal.Z * msize) + ((normal.X * rateX) + (normal.Y * rateY));
                                lightDot = (reference.Z * msize) + ((reference.X * rateX) + (reference.Y * rateY));
                                reflect = ((lightDot * 2.0) * viewDot) - normalDot;
                                if (lightDot < 0.0)
                                {
                                    diffuse = 0.0;
                                    specular = 0.0;
                                }
                                else
                                {
                                    diffuse = 0.55;
                                    specular = 0.27;
                                }
                                if (reflect < 0.0)
                                {
                                    specular = 0.0;
                                }
                                bright1[index] = (Math.Pow(reflect, 3.0) * specular) + (diffuse * lightDot) + 0.18;
                                if (((i >= 3) && (x >= 3)) && (ysomo2 == 0))
                                {
                                    if ((diff1 == 0) && (diff0 < 3))
                                    {
                                        bright1[(rowStart - 1) + x] = bright1[index];
                                    }
                                    else if (((diff2 == 0) && (diff0 < 3)) && (diff1 < 3))
                                    {
                                        bright1[(rowStart - 1) + x] = bright1[index];
                                        bright1[(x + rowStart) - 2] = bright1[index];
                                    }
                                    prevDiff = col0[x];
                                    if ((prevDiff == 0) && (col1[x] < 3))
                                    {
                                        bright1[endOffset + x] = bright1[index];
                                    }
                                    else if (((col2[x] == 0) && (col1[x] < 3)) && (prevDiff < 3))
                                    {
                                        bright1[endOffset + x] = bright1[index];
                                        bright1[((rowsLeft + 1) * width5) + x] = bright1[index];
                                    }
                                }
                                diff2 = diff1;
                                diff1 = diff0;
                                diff0 = ysomo2;
                                col2[x] = col0[x];
                                col0[x] = col1[x];
                                col1[x] = ysomo2;
                            }
                            else if (x == (width5 - 1))
                            {
                                bright1[index] = bright1[(rowStart - 1) + x];
                            }
                            x = x + 1;
                            index = index + 1;
                        } while (x < width5);
                    }
                    i = i + 1;
                    endOffset = endOffset - width5;
                    rowStart = rowStart - width5;
                    rowsLeft = rowsLeft - 1;
                }
                while (i < height5);
            }
            ratio = (uint)(m_data.ApplicationData.MixShadingData.Ratio * 100.0);
            rate2 = (100u - ratio) / 100.0;
            rate1 = ratio / 100.0;
            i = 0;
            if (0 < height5)
            {
                do
                {
                    x = 0;
                    if (0 < width5)
                    {
                        rowStart = (height5 - i - 1) * width5;
                        total = rate1 + rate2;
                        do
                        {
                            index = rowStart + x;
                            topo2 = topo1[index];
                            height2 = bright1[index];
                            if (i != 0)
                            {
                                if (x != 0)
                                {
                                    height2 = (bright2[x] + (height2 + height1)) / 3.0;
                                }
                                else
                                {
                                    height2 = (bright2[0] + height2) * 0.5;
                                }
                            }
                            else if (x != 0)
                            {
                                height2 = (height2 + height1) * 0.5;
                            }
                            bright2[x] = height2;
                            height1 = height2;
                            topo2 = (int)(((int)(topo2 * rate2 / total) + (height2 * rate1 * 255.0)) / total);
                            if (topo2 >= 0x100)
                            {
                                topo2 = 0xff;
                            }
                            else if (topo2 < 0)
                            {
                                topo2 = 0;
                            }
                            if ((i == 0) && (x == 0))
                            {
                                brightMax = topo2;
                                brightMin = topo2;
                            }
                            else
                            {
                                if (topo2 > brightMax)
                                {
                                    brightMax = topo2;
                                }
                                if (topo2 < brightMin)
                                {
                                    brightMin = topo2;
                                }
                            }
                            x = x + 1;
                        } while (x < width5);
                    }
                    i = i + 1;
                }
                while (i < height5);
            }
            brightRange = brightMax - brightMin;
            dibBits = m_dib.DibBits;
            dibColor = (byte*)dibBits.ToPointer();
            scanWidth = Dib.GetScanSize(m_dib.Width);
            i = 0;
            if (0 < height5)
            {
                do
                {
                    lineOffset = (m_dib.Height - i - 1) * scanWidth;
                    x = 0;
                    if (0 < width5)
                    {
                        rowStart = (height5 - i - 1) * width5;
                        total = rate1 + rate2;
                        p0 = dibColor + lineOffset;
                        p1 = p0 + 1;
                        p2 = p0 + 2;
                        do
                        {
                            index = rowStart + x;
                            topo2 = topo1[index];
                            height2 = bright1[index];
                            if (i != 0)
                            {
                                if (x != 0)
                                {
                                    height2 = (bright2[x] + (height2 + height1)) / 3.0;
                                }
                                else
                                {
                                    height2 = (bright2[0] + height2) * 0.5;
                                }
                            }
                            else if (x != 0)
                            {
                                height2 = (height2 + height1) * 0.5;
                            }
                            bright2[x] = height2;
                            height1 = height2;
                            topo2 = (int)(((int)(topo2 * rate2 / total) + (height2 * rate1 * 255.0)) / total);
                            if (brightRange != 0)
                            {
                                topo2 = (int)(((topo2 - brightMin) * 255.0) / brightRange);
                            }
                            if (topo2 >= 0x100)
                            {
                                topo2 = 0xff;
                            }
                            else if (topo2 < 0)
                            {
                                topo2 = 0;
                            }
                            if (i == 0)
                            {
                                topo2 = 0;
                            }
                            else if (x == 0)
                            {
                                topo2 = 0;
                            }
                            col = m_data.GetColor(topo2 * 0x100);
                            p0[x * 3] = col.R;
                            p1[x * 3] = col.G;
                            p2[x * 3] = col.B;
                            x = x + 1;
                        } while (x < width5);
                    }
                    i = i + 1;
                }
                while (i < height5);
            }
        }
    }
}

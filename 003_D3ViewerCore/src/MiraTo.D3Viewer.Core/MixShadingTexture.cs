/*
 * Builds an RGB texture that mixes a per-texel level (height or brightness) with simulated
 * lighting of the surface those levels form, then hands it to a wrapped OpenGL texture. Most
 * ITexture calls forward straight to that texture; Update activates it, runs MakeShadeDib into a
 * private RGB24 buffer and passes that buffer to SetImage. MakeShadeDib makes four passes over the
 * texture grid: it samples levels, computes a lit shade per texel, measures the range of the
 * blended values, then smooths, stretches and colours them into the buffer. The level arrays and
 * the output rows are stored bottom-up, so grid row i sits at storage row height - 1 - i.
 */
using MiraTo.D2Model.Roi;
using System;
using System.Linq;
using System.Drawing;

namespace MiraTo.D3Viewer.Core
{
    class MixShadingTexture : ITexture
    {
        #region Fields
        /// <summary>
        /// Supplies the model image, height lookup, display mode, light direction, mix ratio and
        /// colour map used by MakeShadeDib.
        /// </summary>
        private D3ViewerData m_data;
        private TextureOpenGL m_texture;
        /// <summary>
        /// RGB24 buffer that MakeShadeDib fills and Update uploads; owned here and disposed with
        /// the texture.
        /// </summary>
        private Dib m_dib;
        #endregion Fields

        #region ITexture Members

        public MixShadingTexture(D3ViewerData data)
        {
            m_data = data;
            // The buffer takes the wrapped texture's image size rather than the model image size,
            // because MakeShadeDib walks the texture grid and writes one pixel per texel.
            m_texture = new TextureOpenGL(data.ModelData.ImageSize);
            Size size = m_texture.DibTexture.Size;
            m_dib = new Dib(size, ImageTypes.RGB24);
        }

        /// <summary>
        /// Each field is nulled after disposal, so a second call does nothing.
        /// </summary>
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

        /// <summary>
        /// Returns the wrapped texture's image, not the shading buffer this class fills.
        /// </summary>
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

        /// <summary>
        /// A null view falls back to a default ModelView. The buffer is passed on only after
        /// MakeShadeDib has rewritten all of its pixels.
        /// </summary>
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
            uint texWidth, texHeight;
            uint texRow, texCol;
            int width, height, maxSide;
            int x, y, i, index, rowStart, rowsLeft, endOffset;
            int brightRed, diff;
            int diff0, diff1, diff2, prevDiff;
            int level, brightMax, brightMin, brightRange;
            uint ratio;
            int scanWidth, lineOffset;
            double prevShade, shade;
            double rate1, rate2, total, msize, rateX, rateY, slope;
            double normalDot, viewDot, lightDot, reflect, diffuse, specular;
            double[] bright1;
            double[] bright2;
            ushort[] topo;
            int[] col0, col1, col2;
            byte* dibColor;
            byte* p0, p1, p2;
            Color col;
            Point3D lightVec = new Point3D(0.0, 0.0, 0.0);
            Point3D normal, reference;

            // The origin run through the view matrix and normalized serves as the view vector in
            // viewDot and reflect; reference is the light direction, with X and Z negated against
            // the stored light data.
            normal = modelView.Matrix.Transform(lightVec);
            normal.Normalize();
            reference = new Point3D(-m_data.ApplicationData.LightData.X, m_data.ApplicationData.LightData.Y, -m_data.ApplicationData.LightData.Z);
            reference.Normalize();

            brightMax = 0;
            brightMin = 0;
            prevShade = 0.0;
            texWidth = (uint)m_texture.DibTexture.Width;
            texHeight = (uint)m_texture.DibTexture.Height;
            // One level per texel, stored bottom-up: grid row 0 goes to the last storage row, and
            // rowStart steps back one row per pass.
            topo = new ushort[texHeight * texWidth];
            texRow = 0;
            if (0 < texHeight)
            {
                rowStart = ((int)texHeight - 1) * (int)texWidth;
                do
                {
                    texCol = 0;
                    if (0 < texWidth)
                    {
                        index = rowStart;
                        do
                        {
                            // Texel positions scale to model pixels by unsigned integer division,
                            // e.g. ImageWidth 1000 and texWidth 256 give texCol 128 → x 500.
                            x = (int)((uint)(m_data.ModelData.ImageWidth * (int)texCol) / texWidth);
                            y = (int)((uint)(m_data.ModelData.ImageHeight * (int)texRow) / texHeight);
                            // Heights divided by 256 are used, unless the mode is Brightness and
                            // IsNotHeightExists returns false; then the red plane of the
                            // brightness image is read.
                            if (m_data.ApplicationData.D3DispMode != DisplayMethods.Brightness)
                            {
                                topo[index] = (ushort)(m_data.GetClippedHeight(x, y) / 256);
                            }
                            else if (m_data.IsNotHeightExists())
                            {
                                topo[index] = (ushort)(m_data.GetClippedHeight(x, y) / 256);
                            }
                            else
                            {
                                topo[index] = (byte)m_data.ModelData.DibBrightness.GetPixel(x, y, Dib.Plane.R);
                            }
                            texCol = texCol + 1;
                            index = index + 1;
                        } while (texCol < texWidth);
                    }
                    texRow = texRow + 1;
                    rowStart = rowStart - (int)texWidth;
                }
                while (texRow < texHeight);
            }
            width = m_texture.DibTexture.Width;
            height = m_texture.DibTexture.Height;
            maxSide = Math.Max(width, height);
            // bright1 holds the raw shade per texel, bright2 one smoothed shade per column from
            // the row before, and col0 to col2 per-column gradient sums of earlier rows.
            bright2 = new double[maxSide];
            endOffset = height * width;
            bright1 = new double[endOffset];
            col0 = new int[maxSide];
            col1 = new int[maxSide];
            col2 = new int[maxSide];
            i = 0;
            if (0 < maxSide)
            {
                do
                {
                    col0[i] = 0;
                    col1[i] = 0;
                    col2[i] = 0;
                    i = i + 1;
                }
                while (i < maxSide);
            }
            // Dot product of the light and view vectors, the constant term of the reflection value
            // below.
            normalDot = (reference.Z * normal.Z) + ((reference.Y * normal.Y) + (reference.X * normal.X));
            diff0 = 0;
            diff1 = 0;
            diff2 = 0;
            i = 0;
            if (0 < height)
            {
                // With grid row i stored at rowStart = (height - 1 - i) * width, rowsLeft = height
                // - i and endOffset = rowStart + width, so (rowsLeft - 2) * width starts row i +
                // 1, endOffset starts row i - 1 and (rowsLeft + 1) * width starts row i - 2.
                rowsLeft = height;
                rowStart = (height - 1) * width;
                do
                {
                    x = 0;
                    if (0 < width)
                    {
                        index = rowStart;
                        do
                        {
                            brightRed = topo[index];
                            // The last column has no right neighbour; the else branch copies its
                            // shade from the texel to its left.
                            if (x < (width - 1))
                            {
                                // Rows before the last take the diagonal step to grid row i + 1;
                                // the last row uses row i - 1 instead.
                                if (i < (height - 1))
                                {
                                    diff = topo[(x + rowStart) + 1] - brightRed;
                                    brightRed = topo[(x + (rowsLeft - 2) * width) + 1] - brightRed;
                                }
                                else
                                {
                                    diff = topo[(x + rowStart) + 1] - brightRed;
                                    brightRed = topo[x + endOffset + 1] - brightRed;
                                }
                                // diff is the step to the right neighbour and brightRed the step
                                // to the diagonal one, so slope is the vertical step in column x +
                                // 1.
                                slope = brightRed - diff;
                                // (rateX, rateY, msize) is the unit normal of the surface vector
                                // (-k*diff, -k*slope, 1), with k the fixed scale used on these
                                // lines; a flat texel gives (0, 0, 1).
                                msize = 1.0 / Math.Sqrt((diff * diff * 0.5019607843137255 * 0.5019607843137255) + (slope * slope * 0.5019607843137255 * 0.5019607843137255) + 1.0);
                                rateX = diff * msize * -0.5019607843137255;
                                rateY = msize * slope * -0.5019607843137255;
                                // From here diff is the summed absolute gradient, zero only on
                                // flat ground; it drives the flattening below.
                                diff = Math.Abs(brightRed) + Math.Abs(diff);
                                viewDot = (normal.Z * msize) + ((normal.X * rateX) + (normal.Y * rateY));
                                lightDot = (reference.Z * msize) + ((reference.X * rateX) + (reference.Y * rateY));
                                // Phong term R·V with R = 2(N·L)N - L, expanded as 2(N·L)(N·V) -
                                // L·V.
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
                                // Worked case: a flat texel with light and view both (0, 0, 1)
                                // gives lightDot 1 and reflect 1, so shade 0.27 + 0.55 + 0.18 =
                                // 1.0; a texel facing away from the light keeps only the 0.18
                                // term.
                                bright1[index] = (Math.Pow(reflect, 3.0) * specular) + (diffuse * lightDot) + 0.18;
                                // On a flat texel past the third row and column, nearly flat
                                // texels behind it take its shade: diff0, diff1 and diff2 are the
                                // gradient sums one, two and three texels to the left, col1, col0
                                // and col2 those one, two and three rows back in this column. If
                                // the texel two back is flat and the one between is under 3, that
                                // one is overwritten; otherwise, if three back is flat and both
                                // between are under 3, both are.
                                if (((i >= 3) && (x >= 3)) && (diff == 0))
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
                                        bright1[((rowsLeft + 1) * width) + x] = bright1[index];
                                    }
                                }
                                // The histories shift only after the checks, so the checks see
                                // earlier texels alone.
                                diff2 = diff1;
                                diff1 = diff0;
                                diff0 = diff;
                                col2[x] = col0[x];
                                col0[x] = col1[x];
                                col1[x] = diff;
                            }
                            else if (x == (width - 1))
                            {
                                bright1[index] = bright1[(rowStart - 1) + x];
                            }
                            x = x + 1;
                            index = index + 1;
                        } while (x < width);
                    }
                    i = i + 1;
                    endOffset = endOffset - width;
                    rowStart = rowStart - width;
                    rowsLeft = rowsLeft - 1;
                }
                while (i < height);
            }
            // Ratio weights shade against level: Ratio 0.3 gives rate1 0.3 and rate2 0.7, so level
            // 100 with shade 1.0 blends to (int)70 + 76.5, truncated to 146.
            ratio = (uint)(m_data.ApplicationData.MixShadingData.Ratio * 100.0);
            rate2 = (100u - ratio) / 100.0;
            rate1 = ratio / 100.0;
            // This pass only finds the smallest and largest blended level, clamped to 0..255, for
            // the stretch in the next pass.
            i = 0;
            if (0 < height)
            {
                do
                {
                    x = 0;
                    if (0 < width)
                    {
                        rowStart = (height - i - 1) * width;
                        total = rate1 + rate2;
                        do
                        {
                            index = rowStart + x;
                            level = topo[index];
                            shade = bright1[index];
                            if (i != 0)
                            {
                                if (x != 0)
                                {
                                    // Each shade is averaged with the smoothed value above it
                                    // (bright2[x], still holding the previous row) and the
                                    // smoothed value to its left, so smoothing carries down and
                                    // right across the grid.
                                    shade = (bright2[x] + (shade + prevShade)) / 3.0;
                                }
                                else
                                {
                                    shade = (bright2[0] + shade) * 0.5;
                                }
                            }
                            else if (x != 0)
                            {
                                shade = (shade + prevShade) * 0.5;
                            }
                            bright2[x] = shade;
                            prevShade = shade;
                            level = (int)(((int)(level * rate2 / total) + (shade * rate1 * 255.0)) / total);
                            if (level >= 0x100)
                            {
                                level = 0xff;
                            }
                            else if (level < 0)
                            {
                                level = 0;
                            }
                            if ((i == 0) && (x == 0))
                            {
                                brightMax = level;
                                brightMin = level;
                            }
                            else
                            {
                                if (level > brightMax)
                                {
                                    brightMax = level;
                                }
                                if (level < brightMin)
                                {
                                    brightMin = level;
                                }
                            }
                            x = x + 1;
                        } while (x < width);
                    }
                    i = i + 1;
                }
                while (i < height);
            }
            brightRange = brightMax - brightMin;
            dibColor = (byte*)m_dib.DibBits.ToPointer();
            scanWidth = Dib.GetScanSize(m_dib.Width);
            // Repeats the smoothing exactly as in the pass above, so each level equals the one the
            // range was measured on, then stretches it to 0..255.
            i = 0;
            if (0 < height)
            {
                do
                {
                    // Output rows are bottom-up too, GetScanSize bytes apart; p0, p1 and p2
                    // address the first, second and third byte of each 3-byte pixel.
                    lineOffset = (m_dib.Height - i - 1) * scanWidth;
                    x = 0;
                    if (0 < width)
                    {
                        rowStart = (height - i - 1) * width;
                        total = rate1 + rate2;
                        p0 = dibColor + lineOffset;
                        p1 = p0 + 1;
                        p2 = p0 + 2;
                        do
                        {
                            index = rowStart + x;
                            level = topo[index];
                            shade = bright1[index];
                            if (i != 0)
                            {
                                if (x != 0)
                                {
                                    shade = (bright2[x] + (shade + prevShade)) / 3.0;
                                }
                                else
                                {
                                    shade = (bright2[0] + shade) * 0.5;
                                }
                            }
                            else if (x != 0)
                            {
                                shade = (shade + prevShade) * 0.5;
                            }
                            bright2[x] = shade;
                            prevShade = shade;
                            level = (int)(((int)(level * rate2 / total) + (shade * rate1 * 255.0)) / total);
                            if (brightRange != 0)
                            {
                                // Stretch: with min 40 and max 200, level 120 becomes 80 * 255 /
                                // 160 = 127; a zero range leaves levels as blended.
                                level = (int)(((level - brightMin) * 255.0) / brightRange);
                            }
                            if (level >= 0x100)
                            {
                                level = 0xff;
                            }
                            else if (level < 0)
                            {
                                level = 0;
                            }
                            // The first grid row and column are forced to level 0.
                            if (i == 0)
                            {
                                level = 0;
                            }
                            else if (x == 0)
                            {
                                level = 0;
                            }
                            // The colour map is looked up with the level scaled by 256, and its R,
                            // G and B go to bytes 0, 1 and 2 of the pixel.
                            col = m_data.GetColor(level * 0x100);
                            p0[x * 3] = col.R;
                            p1[x * 3] = col.G;
                            p2[x * 3] = col.B;
                            x = x + 1;
                        } while (x < width);
                    }
                    i = i + 1;
                }
                while (i < height);
            }
        }
    }
}

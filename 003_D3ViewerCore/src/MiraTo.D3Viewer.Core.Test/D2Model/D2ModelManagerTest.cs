/*
 * Draws single 2D overlay models through a D2ModelManager onto a white 100 by 100 bitmap and
 * checks chosen pixels. It covers lines, ellipses, balloons and annotations kept inside a clip, a
 * tinted mask image, and one pixel-pointer helper. DrawModel builds a new manager for each model,
 * so no test sees another test's models.
 */
using System.Drawing;
using System.Drawing.Imaging;
using MiraTo.D2Model.Drawing;
using MiraTo.D2Model.Roi;
using NUnit.Framework;

namespace MiraTo.D3Viewer.Core.Test.D2Model
{
    /// <summary>
    /// The 2D overlay models drawn through D2ModelManager.
    /// </summary>
    [TestFixture]
    public class D2ModelManagerTest
    {
        /// <summary>
        /// Returns a 24-bit bitmap that the caller must dispose; the clip is passed straight to the
        /// manager's Draw.
        /// </summary>
        private static Bitmap DrawModel(ID2Model model, Rectangle clip)
        {
            Bitmap bmp = new Bitmap(100, 100, PixelFormat.Format24bppRgb);
            D2ModelManager manager = new D2ModelManager();
            manager.Add(model);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                manager.Draw(g, clip);
            }
            return bmp;
        }

        private static Rectangle Clip
        {
            get { return new Rectangle(0, 0, 100, 100); }
        }

        /// <summary>
        /// Ignores alpha and checks only that the white background survived.
        /// </summary>
        private static bool IsWhite(Color c)
        {
            return c.R == 255 && c.G == 255 && c.B == 255;
        }

        [Test]
        public void LineIsDrawnAlongItsRoi()
        {
            D2Line line = new D2Line();
            line.Color = Color.Red;
            line.Roi = new LineRoi(50, 0, 50, 100);
            using (Bitmap bmp = DrawModel(line, Clip))
            {
                Assert.AreEqual(Color.Red.ToArgb(), bmp.GetPixel(50, 50).ToArgb());
                // Thirty pixels to the left of the line the bitmap stays white.
                Assert.IsTrue(IsWhite(bmp.GetPixel(20, 50)));
            }
        }

        [Test]
        public void DisabledModelIsNotDrawn()
        {
            D2Line line = new D2Line();
            line.Color = Color.Red;
            // The same line as above, built from two points instead of four coordinates.
            line.Roi = new LineRoi(new Point(50, 0), new Point(50, 100));
            line.Enabled = false;
            using (Bitmap bmp = DrawModel(line, Clip))
            {
                Assert.IsTrue(IsWhite(bmp.GetPixel(50, 50)));
            }
        }

        [Test]
        public void EllipseFillsItsRectangle()
        {
            D2Ellipse ellipse = new D2Ellipse();
            // Inside 20..80 the ellipse fills with BackColor. The pixel (21, 21) is inside the
            // rectangle but about 41 pixels from its centre, outside the 30-pixel radius, so it
            // stays white.
            ellipse.Roi = new RectangleRoi(new Point(20, 20), new Point(80, 80));
            ellipse.Color = Color.Blue;
            ellipse.BackColor = Color.Lime;
            using (Bitmap bmp = DrawModel(ellipse, Clip))
            {
                Assert.AreEqual(Color.Lime.ToArgb(), bmp.GetPixel(50, 50).ToArgb());
                Assert.IsTrue(IsWhite(bmp.GetPixel(21, 21)));
            }
        }

        [Test]
        public void BalloonIsMovedIntoAClipThatDoesNotStartAtZero()
        {
            Rectangle clip = new Rectangle(30, 30, 60, 60);
            D2Balloon balloon = new D2Balloon(new Point(40, 40), new Point(-30, -30), "ab", new Font(FontFamily.GenericSansSerif, 8f));
            // With AdjustInMonitor set, the balloon's rectangle must end at the clip's left and
            // top, 30, rather than at 0.
            balloon.AdjustInMonitor = true;
            using (Bitmap bmp = DrawModel(balloon, clip))
            {
                Assert.AreEqual(clip.Left, balloon.BalloonRectangle.Left, 0.01);
                Assert.AreEqual(clip.Top, balloon.BalloonRectangle.Top, 0.01);
            }
        }

        [Test]
        public void AnnotationStaysInsideTheClip()
        {
            Rectangle clip = new Rectangle(30, 30, 60, 60);
            // The point (85, 32) is 5 pixels from the clip's right edge at 90 and 2 pixels below
            // its top at 30.
            D2Annotation annotation = new D2Annotation(new Point(85, 32), "abc", new Font(FontFamily.GenericSansSerif, 8f));
            annotation.FrameColor = Color.Red;
            using (Bitmap bmp = DrawModel(annotation, clip))
            {
                // flipped to the left of the point and clamped at the clip's top
                Assert.AreEqual(Color.Red.ToArgb(), bmp.GetPixel(60, clip.Top).ToArgb());
                // Two rows above the clip, nothing is drawn.
                Assert.IsTrue(IsWhite(bmp.GetPixel(60, clip.Top - 2)));
            }
        }

        [Test]
        public void MaskImageTintsTheMaskedPixelsAndTakesItsOwnBitmapBack()
        {
            using (D2MaskImage mask = new D2MaskImage(new Size(100, 100)))
            {
                using (Bitmap bmp = new Bitmap(100, 100))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        // Left half white, right half black. Black is made the transparency colour
                        // below, so only the left half is masked.
                        g.Clear(Color.Black);
                        g.FillRectangle(Brushes.White, 0, 0, 50, 100);
                    }
                    mask.MaskBitmap = bmp;
                }
                mask.TransparencyColor = Color.Black;
                // Colour and transparency are set between BeginUpdate and EndUpdate, as one
                // change.
                mask.BeginUpdate();
                mask.Color = Color.Red;
                mask.Transparency = 0;
                mask.EndUpdate();
                // the documented use: draw on MaskBitmap, then assign it back
                mask.MaskBitmap = mask.MaskBitmap;
                using (Bitmap result = DrawModel(mask, Clip))
                {
                    Color tinted = result.GetPixel(25, 50);
                    // Masked pixels keep full red and lose some green, showing a red tint;
                    // unmasked pixels stay white.
                    Assert.AreEqual(255, tinted.R);
                    Assert.Less(tinted.G, 255);
                    Assert.IsTrue(IsWhite(result.GetPixel(75, 50)));
                }
            }
        }

        [Test]
        public unsafe void UshortPixelPointerStepsRowsByTheByteStride()
        {
            using (Bitmap bmp = new Bitmap(4, 4, PixelFormat.Format32bppArgb))
            {
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, 4, 4), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                try
                {
                    // In a 4 by 4 32-bit bitmap the stride is 16 bytes, so the pointer must sit 16
                    // * 2 + 4 = 36 bytes past Scan0. That is two rows stepped by the byte stride
                    // plus one pixel of two ushorts.
                    ushort* p = BitmapDataUtil.GetPixelUshortPointer(data, 1, 2, 2);
                    Assert.AreEqual(data.Stride * 2 + 1 * 2 * sizeof(ushort), (long)((byte*)p - (byte*)data.Scan0));
                }
                finally
                {
                    bmp.UnlockBits(data);
                }
            }
        }
    }
}

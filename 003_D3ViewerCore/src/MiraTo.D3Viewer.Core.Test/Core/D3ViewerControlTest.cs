/*
 * Renders viewer data in a shown form and checks the frames that D3ViewerControl.GetImage returns,
 * pixel by pixel. TestData.MakeData builds the data. TestData.ShowControl shows it and hands back
 * the form, and the control through an out parameter. The first test compares a corner pixel with
 * the background and the centre with the corner. The second changes one setting at a time and
 * requires each frame to differ from the last, then compares GetImage with GetImageNoItems.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.D2Model.Roi;
using MiraTo.D3Viewer.Core.D3Model;
using NUnit.Framework;

namespace MiraTo.D3Viewer.Core.Test.Core
{
    /// <summary>
    /// The 3D view drawn by D3ViewerControl through the OpenGL renderer.
    /// </summary>
    [TestFixture]
    public class D3ViewerControlTest
    {
        [Test]
        public void SurfaceIsDrawnOverTheBackground()
        {
            using (D3ViewerData data = TestData.MakeData(40, 30, false))
            {
                D3ViewerControl control;
                // The using blocks unwind inner first, so the image is disposed first, then the
                // form, and the data last.
                using (Form form = TestData.ShowControl(data, out control))
                using (Bitmap image = (Bitmap)control.GetImage())
                {
                    Color background = data.ApplicationData.BackgroundColor;
                    Color corner = image.GetPixel(1, 1);
                    Color centre = image.GetPixel(image.Width / 2, image.Height / 2);
                    // Only red, green and blue are compared, so the alpha channel of the read-back
                    // frame does not matter.
                    Assert.AreEqual(new[] { background.R, background.G, background.B }, new[] { corner.R, corner.G, corner.B });
                    // The centre must differ from the corner, which shows that something was drawn
                    // over the background in the middle of the view.
                    Assert.AreNotEqual(corner.ToArgb(), centre.ToArgb());
                    // Detaches the data while the control and data are both still alive, before
                    // the usings dispose the form and then the data.
                    control.SetData(null);
                }
            }
        }

        [Test]
        public void GetImageFollowsEachViewSetting()
        {
            using (D3ViewerData data = TestData.MakeData(40, 30, true))
            {
                D3ViewerControl control;
                using (Form form = TestData.ShowControl(data, out control))
                {
                    // The view is turned before the first frame is taken, so every frame below is
                    // drawn from the same angle.
                    control.ModelView.Rotate(-0.9, 0.4);
                    D3ViewerApplicationData settings = data.ApplicationData;
                    // Each delegate changes one setting, and the order matters because each frame
                    // is compared with the one just before it. MeshColor and the mesh division
                    // come after MeshEnable turns the mesh on. Surface follows
                    // TextureSurfaceBlend, so the mode really changes.
                    Action[] changes = {
                        delegate { settings.D3DispMode = DisplayMethods.Texture; },
                        delegate { settings.D3DispMode = DisplayMethods.WireFrame; },
                        delegate { settings.D3DispMode = DisplayMethods.Brightness; },
                        delegate { settings.D3DispMode = DisplayMethods.TextureSurfaceBlend; },
                        delegate { settings.D3DispMode = DisplayMethods.Surface; },
                        delegate { settings.D3RatioZ = 3.0; },
                        delegate { settings.MeshEnable = true; },
                        delegate { settings.MeshColor = Color.Red; },
                        delegate { settings.MeshDivideCountX = settings.MeshDivideCountY = 3; },
                        delegate { settings.EnablePerspective = false; },
                        delegate { settings.PseudoColor = PseudoColors.Mono; },
                        delegate { settings.SetPseudoPalette(new[] { Color.Yellow, Color.Purple }); },
                        delegate { settings.LightData.SetPosition(0.7, 0.0, -0.7); },
                        delegate { settings.InvertZ = true; },
                        delegate { settings.BackgroundColor = Color.Navy; },
                        delegate { settings.D3DispAxes = false; },
                        delegate { settings.D3DispScaleLine = false; },
                        delegate { settings.ColorGuideStyle = ColorGuideStyle.D2; },
                    };
                    Bitmap before = (Bitmap)control.GetImage();
                    foreach (Action change in changes)
                    {
                        change();
                        Bitmap after = (Bitmap)control.GetImage();
                        // More than 20 pixels must change for each setting; the delegate's method
                        // name labels a failure.
                        Assert.Greater(TestData.CountDifferentPixels(before, after), 20, change.Method.Name);
                        before.Dispose();
                        // The new frame becomes the baseline for the next change, and each frame
                        // is disposed once the next one has been compared with it.
                        before = after;
                    }
                    before.Dispose();

                    // the memory-DC copy draws the same view in the same colours, without the 2D colour guide
                    // and the front models of the window's renderer
                    settings.ColorGuideStyle = ColorGuideStyle.D3;
                    // A magenta sphere among the renderer's front models marks what GetImage draws
                    // and GetImageNoItems leaves out.
                    D3Sphere marker = new D3Sphere(control.Renderer);
                    marker.Center = new Point3D(-0.6, 0.4, 0.0);
                    marker.Radius = 0.1;
                    marker.Color = Color.Magenta;
                    control.Renderer.FrontModels.Add(marker);
                    before = (Bitmap)control.GetImage();
                    using (Bitmap noItems = (Bitmap)control.GetImageNoItems())
                    using (Bitmap background = new Bitmap(before.Width, before.Height))
                    {
                        using (Graphics g = Graphics.FromImage(background))
                        {
                            // Navy is the background set by the change list above, so pixels that
                            // differ from this bitmap are the ones drawn.
                            g.Clear(Color.Navy);
                        }
                        int drawn = TestData.CountDifferentPixels(before, background);
                        // The drawn areas may differ by a tenth of the count. With 4000 drawn
                        // pixels in GetImage, GetImageNoItems may have anywhere from 3600 to 4400.
                        Assert.AreEqual(drawn, TestData.CountDifferentPixels(noItems, background), drawn / 10);
                        Point centre = new Point(before.Width / 2, before.Height / 2);
                        // The centre pixel must match exactly, showing that both copies use the
                        // same colours.
                        Assert.AreEqual(before.GetPixel(centre.X, centre.Y).ToArgb(), noItems.GetPixel(centre.X, centre.Y).ToArgb());
                        Assert.Greater(CountPixels(before, Color.Magenta), 0);
                        Assert.AreEqual(0, CountPixels(noItems, Color.Magenta));
                    }
                    before.Dispose();
                    control.SetData(null);
                }
            }
        }

        /// <summary>
        /// Counts pixels whose ARGB value equals the colour exactly, so blended edge pixels are not
        /// counted; an image without the colour gives 0.
        /// </summary>
        private static int CountPixels(Bitmap image, Color color)
        {
            int count = 0;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    count += (image.GetPixel(x, y).ToArgb() == color.ToArgb()) ? 1 : 0;
                }
            }
            return count;
        }
    }
}

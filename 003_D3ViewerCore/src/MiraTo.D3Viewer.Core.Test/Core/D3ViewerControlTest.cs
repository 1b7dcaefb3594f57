using System;
using System.Drawing;
using System.Windows.Forms;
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
                using (Form form = TestData.ShowControl(data, out control))
                using (Bitmap image = (Bitmap)control.GetImage())
                {
                    Color background = data.ApplicationData.BackgroundColor;
                    Color corner = image.GetPixel(1, 1);
                    Color centre = image.GetPixel(image.Width / 2, image.Height / 2);
                    Assert.AreEqual(new[] { background.R, background.G, background.B }, new[] { corner.R, corner.G, corner.B });
                    Assert.AreNotEqual(corner.ToArgb(), centre.ToArgb());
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
                    control.ModelView.Rotate(-0.9, 0.4);
                    D3ViewerApplicationData settings = data.ApplicationData;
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
                        Assert.Greater(TestData.CountDifferentPixels(before, after), 20, change.Method.Name);
                        before.Dispose();
                        before = after;
                    }
                    before.Dispose();

                    // the memory-DC copy draws the same view, without the 2D colour guide of the window's renderer
                    settings.ColorGuideStyle = ColorGuideStyle.D3;
                    before = (Bitmap)control.GetImage();
                    using (Bitmap noItems = (Bitmap)control.GetImageNoItems())
                    using (Bitmap background = new Bitmap(before.Width, before.Height))
                    {
                        using (Graphics g = Graphics.FromImage(background))
                        {
                            g.Clear(Color.Navy);
                        }
                        int drawn = TestData.CountDifferentPixels(before, background);
                        Assert.AreEqual(drawn, TestData.CountDifferentPixels(noItems, background), drawn / 10);
                    }
                    before.Dispose();
                    control.SetData(null);
                }
            }
        }
    }
}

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
                    image.Save("/tmp/surface.png");
                    Color background = data.ApplicationData.BackgroundColor;
                    Color corner = image.GetPixel(1, 1);
                    Color centre = image.GetPixel(image.Width / 2, image.Height / 2);
                    Assert.AreEqual(new[] { background.R, background.G, background.B }, new[] { corner.R, corner.G, corner.B });
                    Assert.AreNotEqual(corner.ToArgb(), centre.ToArgb());
                    control.SetData(null);
                }
            }
        }
    }
}

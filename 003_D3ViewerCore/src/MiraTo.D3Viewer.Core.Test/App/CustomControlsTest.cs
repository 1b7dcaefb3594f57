/*
 * NUnit tests for the side-panel custom controls, run on real forms and bitmaps. One shows a title
 * panel, a tab control and a group box, paints an empty tab control, then shrinks them to zero
 * size and checks that no exception reaches Application.ThreadException. One draws a ButtonDrawer
 * with text above or before a red image and checks that every image pixel stays red. One checks
 * that MeasurementMenuButton.IsDisabled toggles Enabled both ways.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec.CustomControls;
using NUnit.Framework;

namespace MiraTo.D3Viewer.Core.Test.App
{
    /// <summary>
    /// The program's own controls: the side panel's tab control, group box, title panel and buttons.
    /// </summary>
    [TestFixture]
    public class CustomControlsTest
    {
        [Test]
        public void PanelsTakeNoSizeAndAnEmptyTabControlPaints()
        {
            using (Form form = new Form())
            {
                MenuTitlePanel title = new MenuTitlePanel();
                title.SetBounds(0, 0, 200, 60);
                MenuTabControl tabs = new MenuTabControl();
                tabs.SetBounds(0, 60, 200, 200);
                TabPage page = new TabPage("page");
                tabs.TabPages.Add(page);
                MenuGroupBox box = new MenuGroupBox();
                box.SetBounds(4, 4, 100, 60);
                MenuTabControl empty = new MenuTabControl();
                empty.SetBounds(4, 70, 100, 60);
                page.Controls.Add(box);
                page.Controls.Add(empty);
                form.Controls.Add(title);
                form.Controls.Add(tabs);
                form.Show();
                // DoEvents lets the shown form create handles and process its first layout and
                // paint messages.
                Application.DoEvents();

                using (Bitmap image = new Bitmap(100, 60))
                {
                    // An empty MenuTabControl has no pages; DrawToBitmap must still paint it
                    // without throwing.
                    empty.DrawToBitmap(image, new Rectangle(0, 0, 100, 60));
                }

                // what a window message handler throws comes to the application's handler
                List<Exception> thrown = new List<Exception>();
                // Collected rather than rethrown, so the assertion below reports them.
                ThreadExceptionEventHandler handler = delegate(object sender, ThreadExceptionEventArgs e) { thrown.Add(e.Exception); };
                Application.ThreadException += handler;
                try
                {
                    // Zero size forces layout and repaint with an empty client area.
                    title.Size = Size.Empty;
                    box.Size = Size.Empty;
                    empty.Size = Size.Empty;
                    Application.DoEvents();
                }
                finally
                {
                    // Removing the static handler in finally keeps it out of other tests.
                    Application.ThreadException -= handler;
                }
                CollectionAssert.IsEmpty(thrown);
            }
        }

        [Test]
        public void ButtonTextStaysBesideItsImage()
        {
            foreach (TextImageRelation relation in new[] { TextImageRelation.TextAboveImage, TextImageRelation.TextBeforeImage })
            {
                using (Button button = new Button())
                using (Bitmap picture = new Bitmap(20, 20))
                using (Bitmap drawn = new Bitmap(100, 60))
                {
                    using (Graphics g = Graphics.FromImage(picture))
                    {
                        g.Clear(Color.Red);
                    }
                    button.Size = new Size(100, 60);
                    button.Text = "WW";
                    button.ImageAlign = ContentAlignment.MiddleCenter;
                    button.TextImageRelation = relation;
                    // The text is pushed toward the image side, bottom or right, so that any
                    // overlap with the image would change its pixels.
                    button.TextAlign = (relation == TextImageRelation.TextAboveImage) ? ContentAlignment.BottomCenter : ContentAlignment.MiddleRight;
                    ButtonDrawer drawer = new ButtonDrawer(button);
                    drawer.Image = picture;
                    drawer.TextColor = Color.Black;
                    drawer.OnResize();
                    using (Graphics g = Graphics.FromImage(drawn))
                    {
                        drawer.Draw(g, new Rectangle(0, 0, 100, 60));
                    }
                    // the image lies at 40..59, 20..39 and no text is drawn over it
                    for (int y = 20; y < 40; y++)
                    {
                        // A 20x20 image centered in 100x60 spans x 40..59 and y 20..39, since
                        // (100-20)/2=40 and (60-20)/2=20.
                        for (int x = 40; x < 60; x++)
                        {
                            Assert.AreEqual(Color.Red.ToArgb(), drawn.GetPixel(x, y).ToArgb(), relation + " at " + x + "," + y);
                        }
                    }
                }
            }
        }

        [Test]
        public void MeasurementButtonIsClickableAgainWhenNoLongerDisabled()
        {
            using (MeasurementMenuButton button = new MeasurementMenuButton())
            {
                button.IsDisabled = true;
                // IsDisabled drives Enabled directly, so a disabled button takes no clicks.
                Assert.IsFalse(button.Enabled);
                button.IsDisabled = false;
                Assert.IsTrue(button.Enabled);
            }
        }
    }
}

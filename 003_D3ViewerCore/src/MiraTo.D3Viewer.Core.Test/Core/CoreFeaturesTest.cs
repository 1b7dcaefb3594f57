/*
 * Core pieces are exercised directly, without MainForm. SetUp shows a 40×30 dome in a
 * D3ViewerControl on its own form. Most tests render with GetImage and count differing pixels
 * between a before and an after image, or read pixel colours at computed points. Others feed
 * synthetic mouse events to an operation and check the ModelView matrices, the ApplicationData or
 * a control's bounds. The 2D viewer, the section profile, the 3D models, the mouse operations,
 * picking, the thread-safe facade and the LUT loader are each covered. TearDown detaches the data
 * from the control before disposing the form and the data.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MiraTo.D2Model.Drawing;
using MiraTo.D2Model.Roi;
using MiraTo.D3Viewer.Core.D3Model;
using NUnit.Framework;

namespace MiraTo.D3Viewer.Core.Test.Core
{
    /// <summary>
    /// The Core's features beside the program's own: 2D viewer, section profile, models, operations, facade, LUT.
    /// </summary>
    [TestFixture]
    public class CoreFeaturesTest
    {
        private D3ViewerData m_data;
        private Form m_form;
        private D3ViewerControl m_control;

        [SetUp]
        public void ShowData()
        {
            // A 40×30 dome; tests below read its top at grid point (20, 15).
            m_data = TestData.MakeData(40, 30, false);
            m_form = TestData.ShowControl(m_data, out m_control);
            // The model is turned slightly so that the surface is seen at an angle rather than
            // from straight above.
            m_control.ModelView.Rotate(-0.8, 0.3);
        }

        [TearDown]
        public void Close()
        {
            // The data is detached first so that the control lets go of it before it is disposed.
            m_control.SetData(null);
            m_form.Dispose();
            m_data.Dispose();
        }

        /// <summary>
        /// Runs the message loop for about the given time, sleeping 10 ms between passes, so that
        /// work posted to the UI thread runs; Pump(300) gives roughly 30 passes.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// A single click with the given button at (x, y); delta is only used for wheel events.
        /// </summary>
        private static MouseEventArgs Mouse(MouseButtons button, int x, int y, int delta = 0)
        {
            return new MouseEventArgs(button, 1, x, y, delta);
        }

        [Test]
        public void D2ViewerShowsTheImageAndItsModels()
        {
            // The viewer is disposed at the end of the using block.
            using (D2ViewerControl viewer = new D2ViewerControl())
            {
                viewer.Dock = DockStyle.Left;
                m_form.Controls.Add(viewer);
                viewer.SetData(m_data);
                Application.DoEvents();
                // Rendered at the data's size, so each pixel is one grid point.
                using (Bitmap image = (Bitmap)viewer.GetImage(new Size(40, 30)))
                {
                    // pseudo-coloured heights: the top of the dome is red, the corner is not
                    Assert.AreEqual(255, image.GetPixel(20, 15).R);
                    // Pure red at the top, with no blue.
                    Assert.AreEqual(0, image.GetPixel(20, 15).B);
                    Assert.AreNotEqual(image.GetPixel(20, 15).ToArgb(), image.GetPixel(0, 0).ToArgb());
                }
                // A white line along row 5 from x 0 to 39; pixel (10, 5) lies on it.
                D2Line line = new D2Line();
                line.Color = Color.White;
                line.Roi = new LineRoi(0, 5, 39, 5);
                viewer.D2ModelManager.Add(line);
                // The palette change shows in the next GetImage without another SetData.
                m_data.ApplicationData.D2PseudoColor = PseudoColors.Mono;
                using (Bitmap image = (Bitmap)viewer.GetImage(new Size(40, 30)))
                {
                    Assert.AreEqual(Color.White.ToArgb(), image.GetPixel(10, 5).ToArgb());
                    Color top = image.GetPixel(20, 15);
                    // With the Mono palette every pixel is grey, so R, G and B are equal.
                    Assert.IsTrue(top.R == top.G && top.G == top.B, "mono palette");
                }
            }
            // the disposed viewer no longer follows the data
            m_data.ApplicationData.D2PseudoColor = PseudoColors.Rainbow;
        }

        [Test]
        public void SectionProfileLineIsMovedByItsGestureAndDrawnOnTheSurface()
        {
            using (D2ViewerControl viewer = new D2ViewerControl())
            {
                // An 80×60 view of 40×30 data is 2 view pixels per grid point, so view x 20 maps
                // to grid x 10.
                viewer.SetBounds(0, 0, 80, 60);
                m_form.Controls.Add(viewer);
                // Keeps the viewer above the 3D control on the same form.
                viewer.BringToFront();
                viewer.SetData(m_data);
                SectionProfileOperation operation = new SectionProfileOperation(viewer);
                viewer.SetOperation(operation);
                // a vertical line through the middle to start with
                LineRoi roi = m_data.ApplicationData.SectionProfileRoi;
                // The line starts vertical at grid x 20, half of 40.
                Assert.AreEqual(20, roi.Start.X);
                Assert.AreEqual(20, roi.End.X);

                // drag it from the middle to x = 20 px of the 80 px wide view
                operation.MouseDown(viewer, Mouse(MouseButtons.Left, 40, 30));
                // The drag goes from view x 40 to 20, a move of −20 px, which is −10 grid points,
                // so the line ends at grid x 10.
                operation.MouseMove(viewer, Mouse(MouseButtons.Left, 20, 30));
                operation.MouseUp(viewer, Mouse(MouseButtons.Left, 20, 30));
                roi = m_data.ApplicationData.SectionProfileRoi;
                Assert.AreEqual(10, roi.Start.X);
                // The array is sized from the line, but the loop also stops at 30, the data's
                // height.
                int[] heights = new int[roi.Height + 1];
                for (int y = 0; y <= roi.Height && y < 30; y++)
                {
                    heights[y] = m_data.GetHeight(roi.Start.X, y);
                }
                // Row 15 of column 10 holds the dome's own height there.
                Assert.AreEqual(TestData.Dome(10, 15, 40, 30), heights[15]);

                // the caller shows the same line on the surface
                Bitmap before = (Bitmap)m_control.GetImage();
                // A 3D line with the same ROI is shown on the surface.
                D3Line line = new D3Line(m_control.Renderer, m_data);
                line.Roi = roi;
                line.Color = Color.Magenta;
                m_control.Renderer.FrontModels.Add(line);
                using (Bitmap after = (Bitmap)m_control.GetImage())
                {
                    // More than 10 pixels must change.
                    Assert.Greater(TestData.CountDifferentPixels(before, after), 10);
                }
                // Disposed by hand because it is still needed for the comparison above.
                before.Dispose();
            }
        }

        [Test]
        public void SectionProfileOperationMadeBeforeTheDataTakesIt()
        {
            using (D2ViewerControl viewer = new D2ViewerControl())
            {
                viewer.SetBounds(0, 0, 80, 60);
                m_form.Controls.Add(viewer);
                // The operation is made before SetData, yet it still acts on the data set
                // afterwards.
                SectionProfileOperation operation = new SectionProfileOperation(viewer);
                viewer.SetData(m_data);
                viewer.SetOperation(operation);
                operation.MouseDown(viewer, Mouse(MouseButtons.Left, 40, 30));
                // Releasing at view x 60 moves the line to grid x 60 / 2 = 30.
                operation.MouseUp(viewer, Mouse(MouseButtons.Left, 60, 30));
                Assert.AreEqual(30, m_data.ApplicationData.SectionProfileRoi.Start.X);
            }
        }

        [Test]
        public void PinOutsideTheClippedSurfaceIsNotDrawn()
        {
            // X2 = 19 with ClipX clips the surface to x ≤ 19, so a pin at x = 30 stands outside
            // it.
            m_data.ApplicationData.ClippingData.X2 = 19;
            m_data.ApplicationData.ClippingData.ClipX = true;
            Bitmap before = (Bitmap)m_control.GetImage();
            D3Machibari pin = new D3Machibari(m_data, m_control.Renderer);
            pin.X = 30;
            pin.Y = 15;
            m_control.Renderer.FrontModels.Add(pin);
            using (Bitmap after = (Bitmap)m_control.GetImage())
            {
                // Not one pixel may change.
                Assert.AreEqual(0, TestData.CountDifferentPixels(before, after));
            }
            before.Dispose();
        }

        [Test]
        public void PinStandsOnTheDrawnSurfaceAndLeavesTheLightOn()
        {
            // Lighting is switched on, so any change in shading would alter many surface pixels.
            m_data.ApplicationData.LightData.Enabled = true;
            Bitmap before = (Bitmap)m_control.GetImage();
            D3Machibari pin = new D3Machibari(m_data, m_control.Renderer);
            pin.X = 20;
            pin.Y = 15;
            pin.HeadColor = Color.Magenta;
            pin.HeadRadius = 0.05;
            // drawn before the surface, it leaves the surface lit
            m_control.Renderer.BackModels.Add(pin);
            using (Bitmap after = (Bitmap)m_control.GetImage())
            {
                // The limit of 400 leaves room for the pin itself but not for a change in shading
                // across the surface.
                Assert.Less(TestData.CountDifferentPixels(before, after), 400);
            }
            before.Dispose();

            // with the heights (now as high as the surface is wide) drawn at a tenth, the head stands on the lowered dome
            m_data.ModelData.GCalibration = 0.6;
            // The 3D height ratio is set to a tenth.
            m_data.ApplicationData.D3RatioZ = 0.1;
            // Renders first so that the renderer's matrices match the settings used by the
            // projection below.
            m_control.Render();
            // Projects the surface top at (20, 15) into 3D, scales its Z by the same 0.1, adds the
            // pin's LineLength to reach the head, and projects that point to the screen.
            Point3D top = m_control.Renderer.ModelToD3(new Point3(20, 15, m_data.GetClippedHeight(20, 15)));
            Point head = m_control.Renderer.GetD2Position(new Point3D(top.X, top.Y, top.Z * 0.1 + pin.LineLength));
            using (Bitmap image = (Bitmap)m_control.GetImage())
            {
                Color c = image.GetPixel(head.X, head.Y);
                // The head pixel must be magenta-ish: R and B above 150, G below 80.
                Assert.IsTrue(c.R > 150 && c.G < 80 && c.B > 150, "head at " + head + " is " + c);
            }
        }

        [Test]
        public void ModelsAddedToTheRendererChangeTheImage()
        {
            // Ten model kinds are each added alone, rendered and compared with the same before
            // image, then removed so the next one is compared alone.
            IRenderer renderer = m_control.Renderer;
            // Gives the D3Comment below a text to draw.
            m_data.ModelData.Comment = "comment";
            D3Sphere sphere = new D3Sphere(renderer);
            // Sphere and cylinder coordinates are in 3D space, not grid points.
            sphere.Center = new Point3D(0, 0, 0.5);
            sphere.Radius = 0.3;
            sphere.Color = Color.Magenta;
            D3Cylinder cylinder = new D3Cylinder(renderer);
            cylinder.Start = new Point3D(-0.8, 0, 0);
            cylinder.End = new Point3D(0.8, 0, 0);
            cylinder.Radius = 0.1;
            cylinder.Color = Color.Magenta;
            D3Machibari pin = new D3Machibari(m_data, renderer);
            // The pin stands at the far corner, (39, 29).
            pin.X = 39;
            pin.Y = 29;
            Polygon polygon = new Polygon(renderer, m_data);
            // The polygon's corners are at height 65535, the largest Gray16 value.
            polygon.Points = new[] { new Point3(0, 0, 65535), new Point3(39, 0, 65535), new Point3(20, 29, 65535) };
            polygon.Color = Color.Magenta;
            D3Text text = new D3Text(m_data, renderer);
            text.Text = "text";
            text.Location = new Point(5, 5);
            D3Comment comment = new D3Comment(m_data, renderer);
            comment.Location = new Point(5, 70);
            D3Annotation annotation = new D3Annotation(m_data, renderer);
            annotation.Text = "annotation";
            annotation.Location = new Point(5, 40);
            D3Flag flag = new D3Flag(m_data, renderer);
            flag.X = 20;
            flag.Y = 15;
            flag.Text = "flag";
            // The slicer spans the whole grid up to Z 40000; the guide spans the whole grid with
            // no Z set.
            Slicer slicer = new Slicer(renderer, m_data);
            slicer.X2 = 39;
            slicer.Y2 = 29;
            slicer.Z2 = 40000;
            SlicerGuide guide = new SlicerGuide(renderer, m_data);
            guide.X2 = 39;
            guide.Y2 = 29;

            D3ModelBase[] models = { sphere, cylinder, pin, polygon, text, comment, annotation, flag, slicer, guide };
            Bitmap before = (Bitmap)m_control.GetImage();
            foreach (D3ModelBase model in models)
            {
                renderer.FrontModels.Add(model);
                using (Bitmap after = (Bitmap)m_control.GetImage())
                {
                    // The model's type name is the failure message, naming the model that drew
                    // nothing.
                    Assert.Greater(TestData.CountDifferentPixels(before, after), 0, model.GetType().Name);
                }
                renderer.FrontModels.Remove(model);
            }
            before.Dispose();
        }

        [Test]
        public unsafe void RendererTakesHeightsOfAnotherSizeAndATextureItHasNot()
        {
            Bitmap before = (Bitmap)m_control.GetImage();
            // A 60×45 Gray16 image, a size different from the 40×30 data, is filled through a raw
            // pointer with 30000 at all 2700 pixels, making a flat surface.
            Dib heights = new Dib(60, 45, ImageTypes.Gray16);
            ushort* p = (ushort*)heights.DibBits.ToPointer();
            for (int i = 0; i < 60 * 45; i++)
            {
                p[i] = 30000;
            }
            // BeginUpdate/EndUpdate wrap the swap so the new heights and the new size are set
            // together; the old height data is disposed before it is replaced.
            m_data.BeginUpdate();
            m_data.ModelData.HeightData.Dispose();
            m_data.ModelData.HeightData = new HeightData(heights);
            m_data.ModelData.ImageWidth = 60;
            m_data.ModelData.ImageHeight = 45;
            m_data.EndUpdate();
            using (Bitmap after = (Bitmap)m_control.GetImage())
            {
                // More than 100 pixels must change.
                Assert.Greater(TestData.CountDifferentPixels(before, after), 100, "the flat surface replaces the dome");
            }
            before.Dispose();

            // no mixed shading texture: selecting it leaves none current
            m_control.Renderer.SelectTexture(RenderingTextureType.D3);
            // The test passes when neither call throws.
            m_control.Renderer.SelectTexture(RenderingTextureType.MixShading);
        }

        [Test]
        public void CylinderAcrossTheSurfaceIsRound()
        {
            // a cylinder along X, seen from above, is as wide as its diameter
            m_control.ModelView.Reset();
            D3Cylinder cylinder = new D3Cylinder(m_control.Renderer);
            cylinder.Start = new Point3D(-0.5, 0, 0.5);
            cylinder.End = new Point3D(0.5, 0, 0.5);
            cylinder.Radius = 0.2;
            cylinder.Color = Color.Magenta;
            m_control.Renderer.FrontModels.Add(cylinder);
            using (Bitmap image = (Bitmap)m_control.GetImage())
            {
                // Counts magenta pixels in the centre column; more than 5 rows means the cylinder
                // shows a width and is not drawn flat.
                int rows = 0;
                for (int y = 0; y < image.Height; y++)
                {
                    Color c = image.GetPixel(image.Width / 2, y);
                    if (c.R > 150 && c.G < 80 && c.B > 150)
                    {
                        rows++;
                    }
                }
                Assert.Greater(rows, 5);
            }
        }

        [Test]
        public void OperationsFollowTheirMouseGestures()
        {
            // Gestures are sent as if from the control's drawing surface.
            Control view = m_control.FrontEndControl;
            ModelView modelView = m_control.ModelView;

            DefaultD3ViewerControlOperation standard = new DefaultD3ViewerControlOperation(m_control);
            m_control.SetOperation(standard);
            // Column 3 of TranslateMatrix holds the translation; [2, 3] is depth and [0, 3] is X.
            double z = modelView.TranslateMatrix[2, 3];
            standard.MouseDown(view, Mouse(MouseButtons.Left, 50, 50));
            standard.MouseMove(view, Mouse(MouseButtons.Left, 50, 80));
            standard.MouseUp(view, Mouse(MouseButtons.Left, 50, 80));
            Assert.AreNotEqual(z, modelView.TranslateMatrix[2, 3], "left drag moves in depth");
            // a right drag across a quarter of the width turns by a quarter of RotateYRatio
            modelView.Reset();
            standard.MouseDown(view, Mouse(MouseButtons.Right, 50, 50));
            standard.MouseMove(view, Mouse(MouseButtons.Right, 50 + view.Width / 4, 50));
            standard.MouseUp(view, Mouse(MouseButtons.Right, 50 + view.Width / 4, 50));
            // Width and height differ, so the check can tell rotation scaled by width from
            // rotation scaled by height.
            Assert.AreNotEqual(view.Width, view.Height);
            // A quarter of 2.4 is 0.6 rad, and cos 0.6 ≈ 0.825, within 0.02.
            Assert.AreEqual(Math.Cos(2.4 / 4), modelView.RotateMatrix[0, 0], 0.02, "right drag rotates");
            double r;

            OmronD3Operation omron = new OmronD3Operation(m_control);
            m_control.SetOperation(omron);
            // For this operation a right drag of 40 px moves the X translation, and a wheel step
            // of 120 changes the depth.
            double x = modelView.TranslateMatrix[0, 3];
            omron.MouseDown(view, Mouse(MouseButtons.Right, 50, 50));
            omron.MouseMove(view, Mouse(MouseButtons.Right, 90, 50));
            omron.MouseUp(view, Mouse(MouseButtons.Right, 90, 50));
            Assert.AreNotEqual(x, modelView.TranslateMatrix[0, 3], "right drag pans");
            z = modelView.TranslateMatrix[2, 3];
            omron.MouseWheel(view, Mouse(MouseButtons.None, 50, 50, 120));
            Assert.AreNotEqual(z, modelView.TranslateMatrix[2, 3], "wheel zooms");

            V2D3ViewerControlOperation v2 = new V2D3ViewerControlOperation(m_control);
            m_control.SetOperation(v2);
            z = modelView.TranslateMatrix[2, 3];
            v2.MouseWheel(view, Mouse(MouseButtons.None, 50, 50, 120));
            Assert.AreNotEqual(z, modelView.TranslateMatrix[2, 3], "wheel zooms by the shape ratio");

            AutoRotateOperation auto = new AutoRotateOperation(m_control);
            // Pump gives the auto-rotation time on the message loop, so the rotation changes with
            // no input.
            auto.SpeedZ = 1.0;
            m_control.SetOperation(auto);
            r = modelView.RotateMatrix[0, 0];
            Pump(300);
            Assert.AreNotEqual(r, modelView.RotateMatrix[0, 0], "turns by itself");

            LightControlOperation light = new LightControlOperation(m_control);
            m_control.SetOperation(light);
            // A left drag of 40 px must change the light's X.
            double lightX = m_data.ApplicationData.LightData.X;
            light.MouseDown(view, Mouse(MouseButtons.Left, 50, 50));
            light.MouseMove(view, Mouse(MouseButtons.Left, 90, 50));
            light.MouseUp(view, Mouse(MouseButtons.Left, 90, 50));
            Assert.AreNotEqual(lightX, m_data.ApplicationData.LightData.X, "drag moves the light");
        }

        [Test]
        public void PickingAndEyeDistanceRoundTrip()
        {
            // Renders first so that picking uses the current matrices.
            m_control.Render();
            Point centre = new Point(m_control.Width / 2, m_control.Height / 2);
            // The centre pixel maps to a point on the surface, and projecting that point back
            // lands within 1 px of the centre.
            Point3D onSurface = m_control.Renderer.GetD3Position(centre);
            Assert.IsFalse(onSurface.IsEmpty);
            Point back = m_control.Renderer.GetD2Position(onSurface);
            Assert.AreEqual(centre.X, back.X, 1);
            Assert.AreEqual(centre.Y, back.Y, 1);
            Assert.IsTrue(m_control.Renderer.GetD3Position(new Point(1, 1)).IsEmpty, "nothing drawn in the corner");

            // After AdjustEyeDistance(0.5, 0), the shape ratio reads back as 0.5.
            m_control.AdjustEyeDistance(0.5, 0);
            Assert.AreEqual(0.5, m_control.GetShapeRatio(0), 1e-9);
        }

        [Test]
        public void ControlMoveResizesFromTheCornerItIsDraggedBy()
        {
            Panel panel = new Panel();
            // Left 50, top 50, right 150, bottom 130.
            panel.SetBounds(50, 50, 100, 80);
            m_form.Controls.Add(panel);
            ControlMoveOperation operation = new ControlMoveOperation(panel);
            operation.Initialize();

            // top-right corner: the top and the right edge follow, the left and bottom stay
            operation.MouseDown(panel, Mouse(MouseButtons.Left, 99, 0));
            operation.MouseMove(panel, Mouse(MouseButtons.Left, 119, -10));
            Assert.AreEqual(50, panel.Left);
            Assert.AreEqual(130, panel.Bottom);
            Assert.AreEqual(40, panel.Top);
            Assert.AreEqual(170, panel.Right);

            // bottom-left corner: the left and the bottom edge follow
            panel.SetBounds(50, 50, 100, 80);
            // (0, 79) is the bottom-left pixel; moving it by (−10, +10) gives left 40 and bottom
            // 140, while top stays 50 and right stays 150.
            operation.MouseDown(panel, Mouse(MouseButtons.Left, 0, 79));
            operation.MouseMove(panel, Mouse(MouseButtons.Left, -10, 89));
            Assert.AreEqual(50, panel.Top);
            Assert.AreEqual(150, panel.Right);
            Assert.AreEqual(40, panel.Left);
            Assert.AreEqual(140, panel.Bottom);
        }

        [Test]
        public void FacadeShowsHeightsSetFromAnotherThread()
        {
            D3ViewerThreadsafeFacade facade = new D3ViewerThreadsafeFacade(m_control);
            // One Gray16 value per grid point, all zero except the first.
            ushort[] heights = new ushort[40 * 30];
            heights[0] = 12345;
            // The array is pinned so its address stays valid while the worker thread passes it on.
            GCHandle handle = GCHandle.Alloc(heights, GCHandleType.Pinned);
            try
            {
                // Set is called on the worker thread; after Join, Pump lets the UI thread run what
                // the facade passed to it.
                Thread worker = new Thread(delegate() { facade.Set(IntPtr.Zero, IntPtr.Zero, handle.AddrOfPinnedObject()); });
                worker.Start();
                worker.Join();
                Pump(300);
            }
            finally
            {
                // Freed only after the heights have been applied.
                handle.Free();
            }
            // Buffer index 0 appears at (0, 29), so the buffer's first row is the data's last row;
            // the dome's centre now reads 0 because the rest of the buffer is zero.
            Assert.AreEqual(12345, m_data.GetHeight(0, 29));
            Assert.AreEqual(0, m_data.GetHeight(20, 15));
        }

        [Test]
        public void LutFileLoadsAsAPalette()
        {
            string fileName = Path.GetTempFileName();
            // 768 bytes: 256 red values, then 256 green, then 256 blue; entry 200 is (200, 255 −
            // 200 = 55, 7).
            byte[] lut = new byte[768];
            for (int i = 0; i < 256; i++)
            {
                lut[i] = (byte)i;
                lut[256 + i] = (byte)(255 - i);
                lut[512 + i] = 7;
            }
            File.WriteAllBytes(fileName, lut);
            try
            {
                Color[] palette = new LutFilePersister().Load(fileName);
                Assert.AreEqual(256, palette.Length);
                Assert.AreEqual(Color.FromArgb(200, 55, 7).ToArgb(), palette[200].ToArgb());
                m_data.ApplicationData.SetPseudoPalette(palette);
                // The highest height, 65535, takes the last palette entry, (255, 0, 7).
                Assert.AreEqual(Color.FromArgb(255, 0, 7).ToArgb(), m_data.GetColor(65535).ToArgb());
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}

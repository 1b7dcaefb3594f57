/*
 * Tests drive the program's main window the way a user would, through ProgramDriver. Each test
 * starts a MainForm, either with a file or empty, then clicks menu items by their text path and
 * answers modal dialogs through a polling timer. It then checks the settings held in the loaded
 * data's ApplicationData, the menu states and the side panel's controls. SetUp writes a fresh
 * temporary CSV of a 16×12 dome for every test, and TearDown closes and disposes the window before
 * deleting that file. A test that needs another file format writes that file next to the CSV and
 * deletes it itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec;
using NUnit.Framework;

namespace MiraTo.D3Viewer.Core.Test.App
{
    /// <summary>
    /// The program's window and its commands, driven through its menus and side panel.
    /// </summary>
    [TestFixture]
    public class MainFormTest
    {
        /// <summary>
        /// Path of this test's CSV; the GUID in "N" form (32 hex digits, no hyphens) makes it
        /// unique, so runs never share a file.
        /// </summary>
        private string m_fileName;
        /// <summary>
        /// Set by each test; TearDown closes it only when set, so a test that fails before Start
        /// still tears down.
        /// </summary>
        private MainForm m_form;

        [SetUp]
        public void WriteData()
        {
            m_fileName = Path.Combine(Path.GetTempPath(), "dome-" + Guid.NewGuid().ToString("N") + ".csv");
            // A header row, then one "x,y,z" row per grid point.
            string text = "X,Y,Z\n";
            // Rows are written y outer and x inner, 192 lines in all; for example, the 17th data
            // line is x=0, y=1.
            for (int y = 0; y < 12; y++)
            {
                for (int x = 0; x < 16; x++)
                {
                    text += x + "," + y + "," + TestData.Dome(x, y, 16, 12) + "\n";
                }
            }
            // The file exists before any test starts, so Start(m_fileName) can load it as a
            // command-line file.
            File.WriteAllText(m_fileName, text);
        }

        [TearDown]
        public void Close()
        {
            if (m_form != null)
            {
                // Close and then Dispose, and clear the field so the null check holds for the next
                // test.
                m_form.Close();
                m_form.Dispose();
                m_form = null;
            }
            // File.Delete does not throw when the file is already gone.
            File.Delete(m_fileName);
        }

        [Test]
        public void StartWithAFileLoadsItAndResetsTheView()
        {
            // Loads the file as Main would with a command-line argument.
            m_form = ProgramDriver.Start(m_fileName);
            D3ViewerData data = m_form.D3ViewerControl.D3ViewerData;
            Assert.IsNotNull(data);
            // The window title begins with the loaded file's name.
            StringAssert.StartsWith(Path.GetFileName(m_fileName), m_form.Text);
            // Reset asks for the raw image; without one the view stays pseudo-coloured
            Assert.AreEqual(DisplayMethods.Surface, data.ApplicationData.D3DispMode);
            // The Z slider's 1 matches the height ratio 1.0 checked next.
            Assert.AreEqual(1, m_form.ZAxisInvoker.Value);
            Assert.AreEqual(1.0, data.ApplicationData.D3RatioZ);
            Assert.IsTrue(m_form.ScaleInvoker.Checked);
            Assert.IsFalse(data.ApplicationData.LightData.Enabled);
            // Close is enabled only once data is loaded.
            Assert.IsTrue(ProgramDriver.FindMenu(m_form, "File", "Close").Enabled);
        }

        [Test]
        public void OpenAndCloseFollowTheData()
        {
            // Started without a file: there is no data, so Copy is disabled.
            m_form = ProgramDriver.Start(null);
            Assert.IsFalse(ProgramDriver.FindMenu(m_form, "Edit", "Copy").Enabled);

            // The answer is armed before the click because the file dialog is modal and blocks
            // Click until closed. ChooseFile types the path and presses Open; Cancel applies only
            // if the dialog is still open after that.
            ProgramDriver.AnswerNextDialog(DialogResult.Cancel, delegate(Form dialog) { ProgramDriver.ChooseFile(dialog, m_fileName); });
            ProgramDriver.Click(m_form, "File", "Open...");
            Assert.IsNotNull(m_form.D3ViewerControl.D3ViewerData);
            Assert.IsTrue(ProgramDriver.FindMenu(m_form, "Edit", "Copy").Enabled);

            // Closing drops the data: the title falls back to AppName and View > Reset is
            // disabled.
            ProgramDriver.Click(m_form, "File", "Close");
            Assert.IsNull(m_form.D3ViewerControl.D3ViewerData);
            Assert.AreEqual(D3ViewerApp.AppName, m_form.Text);
            Assert.IsFalse(ProgramDriver.FindMenu(m_form, "View", "Reset").Enabled);
        }

        [Test]
        public void UnsupportedAndMissingFilesShowTheirMessages()
        {
            m_form = ProgramDriver.Start(null);
            string shown = null;
            // Captures all text of the message box the load shows; OK then closes it.
            ProgramDriver.AnswerNextDialog(DialogResult.OK, delegate(Form dialog) { shown = ProgramDriver.TextOf(dialog); });
            // The .xyz extension is reported as not supported.
            D3ViewerApp.Instance.Load(Path.ChangeExtension(m_fileName, ".xyz"));
            StringAssert.Contains("not supported", shown);

            ProgramDriver.AnswerNextDialog(DialogResult.OK, delegate(Form dialog) { shown = ProgramDriver.TextOf(dialog); });
            // The .tdv file is never written in this test, so the load reports "not found" and no
            // data is set.
            D3ViewerApp.Instance.Load(Path.ChangeExtension(m_fileName, ".tdv"));
            StringAssert.Contains("not found", shown);
            Assert.IsNull(m_form.D3ViewerControl.D3ViewerData);
        }

        [Test]
        public void ViewCommandsChangeTheSettings()
        {
            m_form = ProgramDriver.Start(m_fileName);
            // The same ApplicationData object is checked after every command below.
            D3ViewerApplicationData app = m_form.D3ViewerControl.D3ViewerData.ApplicationData;

            ProgramDriver.Click(m_form, "View", "Display Method", "Wire Frame");
            Assert.AreEqual(DisplayMethods.WireFrame, app.D3DispMode);
            // A CSV carries no raw image, so this command leaves the 3D mode at WireFrame, and the
            // side panel's selector agrees.
            ProgramDriver.Click(m_form, "View", "Display Method", "Raw Image");
            Assert.AreEqual(DisplayMethods.WireFrame, app.D3DispMode, "no raw image in a CSV file");
            Assert.AreEqual(DisplayMethods.WireFrame, m_form.DispMethodInvoker.Selected);
            // For the 2D view, choosing Raw Image without one leaves D2DispMode at Surface.
            ProgramDriver.Click(m_form, "View", "2D Display Method", "Raw Image");
            Assert.AreEqual(DisplayMethods.Surface, app.D2DispMode);

            // the menu item and the side panel's check box share the command, which runs once
            List<D3ViewerApplicationChangedData> changes = new List<D3ViewerApplicationChangedData>();
            // Subscribed only now, so that only the Scale command's changes are recorded.
            app.Change += delegate(object sender, D3ViewerApplicationDataChangedEventArgs e) { changes.Add(e.ChangedData); };
            ProgramDriver.Click(m_form, "View", "Scale");
            Assert.IsFalse(app.D3DispAxes);
            Assert.IsFalse(app.D3DispScaleLine);
            // Exactly these two changes, in this order; if the command ran twice, the list would
            // hold four.
            CollectionAssert.AreEqual(new[] { D3ViewerApplicationChangedData.D3DispAxes, D3ViewerApplicationChangedData.D3DispScaleLine }, changes);
            ProgramDriver.Click(m_form, "View", "Perspective");
            Assert.IsFalse(app.EnablePerspective);
            ProgramDriver.Click(m_form, "View", "Invert Z");
            Assert.IsTrue(app.InvertZ);
            ProgramDriver.Click(m_form, "View", "2D Visible");
            Assert.IsFalse(app.D2Visible);

            // Mesh Color... stays disabled until the mesh is switched on.
            Assert.IsFalse(ProgramDriver.FindMenu(m_form, "View", "Mesh Color...").Enabled);
            ProgramDriver.Click(m_form, "View", "Mesh");
            Assert.IsTrue(app.MeshEnable);
            Assert.IsTrue(ProgramDriver.FindMenu(m_form, "View", "Mesh Color...").Enabled);
            // Accepts the colour dialog as it opens; MeshColor must then differ from white.
            ProgramDriver.AnswerNextDialog(DialogResult.OK, null);
            ProgramDriver.Click(m_form, "View", "Mesh Color...");
            Assert.AreNotEqual(System.Drawing.Color.White.ToArgb(), app.MeshColor.ToArgb());
        }

        [Test]
        public void TwoDViewFollowsItsCommands()
        {
            // A .tdv file next to the CSV, saved from TestData.MakeData(16, 12, true); it carries
            // the texture that the raw-image check below reads.
            string fileName = Path.ChangeExtension(m_fileName, ".tdv");
            using (D3ViewerData data = TestData.MakeData(16, 12, true))
            {
                // The persister is chosen by the file name; the source data is disposed once
                // saved.
                FilePersisterFactory.GetInstance(fileName).Save(fileName, data);
            }
            // The try/finally deletes the .tdv, which TearDown would leave behind.
            try
            {
                m_form = ProgramDriver.Start(fileName);
                // The first D2ViewerControl found anywhere in the window's control tree.
                D2ViewerControl viewer = ProgramDriver.Find<D2ViewerControl>(m_form, delegate(D2ViewerControl c) { return true; });
                Assert.IsTrue(viewer.Visible);
                // Toggling twice returns the viewer to visible.
                ProgramDriver.Click(m_form, "View", "2D Visible");
                Assert.IsFalse(viewer.Visible);
                ProgramDriver.Click(m_form, "View", "2D Visible");
                Assert.IsTrue(viewer.Visible);

                ProgramDriver.Click(m_form, "View", "2D Display Method", "Raw Image");
                // Rendered at the data's own 16×12 size, so pixel (8, 6) is the centre grid point.
                using (Bitmap image = (Bitmap)viewer.GetImage(new Size(16, 12)))
                {
                    Assert.AreEqual(Color.FromArgb(0, 200, 0).ToArgb(), image.GetPixel(8, 6).ToArgb(), "the green texture");
                }
                ProgramDriver.Click(m_form, "View", "2D Display Method", "Pseudo Color");
                using (Bitmap image = (Bitmap)viewer.GetImage(new Size(16, 12)))
                {
                    Assert.AreEqual(255, image.GetPixel(8, 6).R, "the top of the dome is red");
                }
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Test]
        public void SlidersAndZMagnificationSetTheHeightRatio()
        {
            m_form = ProgramDriver.Start(m_fileName);
            D3ViewerApplicationData app = m_form.D3ViewerControl.D3ViewerData.ApplicationData;
            // The sliders are told apart by Maximum: MaxZAxis for the Z ratio and 50 for the mesh
            // divisions.
            TrackBar[] tracks = {
                ProgramDriver.Find<TrackBar>(m_form, delegate(TrackBar t) { return t.Maximum == D3ViewerApp.MaxZAxis; }),
                ProgramDriver.Find<TrackBar>(m_form, delegate(TrackBar t) { return t.Maximum == 50; }) };

            // Setting Value directly raises the slider's change and sets the ratio to 4.0.
            tracks[0].Value = 4;
            Assert.AreEqual(4.0, app.D3RatioZ);
            // Z x1 resets both the ratio and the slider.
            ProgramDriver.Click(m_form, "View", "Z x1");
            Assert.AreEqual(1.0, app.D3RatioZ);
            Assert.AreEqual(1, tracks[0].Value);

            // The mesh is switched on first; the one slider then sets both the X and Y division
            // counts.
            ProgramDriver.Click(m_form, "View", "Mesh");
            tracks[1].Value = 7;
            Assert.AreEqual(7, app.MeshDivideCountX);
            Assert.AreEqual(7, app.MeshDivideCountY);

            // In any-magnification mode the slider is disabled and ZMag sets the ratio directly.
            ProgramDriver.Click(m_form, "View", "Any Z Magnification");
            Assert.IsTrue(m_form.CanInputZAxixMag);
            Assert.IsFalse(tracks[0].Enabled);
            m_form.ZMag = 2.5;
            Assert.AreEqual(2.5, app.D3RatioZ);
            ProgramDriver.Click(m_form, "View", "Z x1");
            Assert.AreEqual(1.0, app.D3RatioZ);
            // ZMag 6 is not kept: leaving the mode restores the slider's value, which is 1 after
            // the previous Z x1.
            m_form.ZMag = 6;
            ProgramDriver.Click(m_form, "View", "Any Z Magnification");
            Assert.IsTrue(tracks[0].Enabled);
            Assert.AreEqual(1.0, app.D3RatioZ, "back to the slider's value");

            // Rotation and a ratio of 3 are both undone by Reset: the ratio returns to 1.0 and
            // RotateMatrix[0, 0] returns to 1.
            m_form.D3ViewerControl.ModelView.Rotate(0.5, 0.5);
            tracks[0].Value = 3;
            ProgramDriver.Click(m_form, "View", "Reset");
            Assert.AreEqual(1.0, app.D3RatioZ);
            Assert.AreEqual(1.0, m_form.D3ViewerControl.ModelView.RotateMatrix[0, 0], 1e-12);
        }

        [Test]
        public void CopyPreviewAndPrintTakeTheRenderedView()
        {
            m_form = ProgramDriver.Start(m_fileName);
            // Copy puts the rendered view on the X clipboard; xclip lists the offered formats
            // (TARGETS), which must include a pixmap.
            ProgramDriver.Click(m_form, "Edit", "Copy");
            // the window now owns the X clipboard and offers the image to other programs
            StringAssert.Contains("PIXMAP", ProgramDriver.Run("xclip", "-selection clipboard -t TARGETS -o"));

            Form shown = null;
            // Captures the preview dialog and cancels it.
            ProgramDriver.AnswerNextDialog(DialogResult.Cancel, delegate(Form dialog) { shown = dialog; });
            ProgramDriver.Click(m_form, "File", "Print Preview...");
            Assert.IsInstanceOf<PrintPreviewDialog>(shown);

            // the default printer is CUPS's PDF printer, which writes to ~/PDF
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // Counts the existing PDFs so that only the one this print adds is counted.
            int before = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").Length : 0;
            // Accepts the print dialog with its default printer.
            ProgramDriver.AnswerNextDialog(DialogResult.OK, null);
            ProgramDriver.Click(m_form, "File", "Print...");
            // The PDF appears some time after the click, so the folder is polled every 200 ms for
            // up to 30 s.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < end && (!Directory.Exists(folder) || Directory.GetFiles(folder, "*.pdf").Length == before))
            {
                System.Threading.Thread.Sleep(200);
            }
            // Exactly one new PDF.
            Assert.AreEqual(before + 1, Directory.GetFiles(folder, "*.pdf").Length);
        }
    }
}

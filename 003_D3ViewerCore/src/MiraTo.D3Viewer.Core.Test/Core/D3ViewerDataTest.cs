/*
 * Checks D3ViewerData and the model and application data inside it. It covers which change each
 * setting reports, how heights are clipped and scaled, and the default and a custom pseudo
 * palette. It also checks that BeginUpdate and EndUpdate merge changes into one, and that a clone
 * keeps its own images and settings. Each test builds its data with TestData.MakeData and disposes
 * it at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NUnit.Framework;

namespace MiraTo.D3Viewer.Core.Test.Core
{
    /// <summary>
    /// D3ViewerData and the model and application data it is made of.
    /// </summary>
    [TestFixture]
    public class D3ViewerDataTest
    {
        [Test]
        public void SettingsRaiseTheirOwnChangeAndGiveDerivedValues()
        {
            using (D3ViewerData data = TestData.MakeData(20, 10, false))
            {
                List<D3ViewerApplicationChangedData> changes = new List<D3ViewerApplicationChangedData>();
                // Records every ChangedData in the order the events arrive.
                data.ApplicationData.Change += delegate(object sender, D3ViewerApplicationDataChangedEventArgs e) { changes.Add(e.ChangedData); };

                data.ApplicationData.D3DispAxes = false;
                data.ApplicationData.ScaleColor = Color.Red;
                // Each of the three clipping properties raises its own ClippingData change, one
                // per assignment.
                data.ApplicationData.ClippingData.MinZ = 0;
                data.ApplicationData.ClippingData.MaxZ = 32767;
                data.ApplicationData.ClippingData.ClipZ = true;
                // The exact sequence is checked, so an extra, missing or merged event fails the
                // test.
                CollectionAssert.AreEqual(new[] {
                    D3ViewerApplicationChangedData.D3DispAxes, D3ViewerApplicationChangedData.ScaleColor,
                    D3ViewerApplicationChangedData.ClippingData, D3ViewerApplicationChangedData.ClippingData,
                    D3ViewerApplicationChangedData.ClippingData }, changes);

                // heights above the range stay at its top, those in it are stretched to 0..65535
                Assert.AreEqual(TestData.Dome(9, 5, 20, 10), data.GetHeight(9, 5));
                Assert.AreEqual(65535, data.GetClippedHeight(9, 5));
                // A height inside 0..32767 is scaled by 65535/32767 and truncated; for example,
                // 16000 gives (int)32000.49, which is 32000.
                Assert.AreEqual((int)(TestData.Dome(0, 0, 20, 10) * (65535d / 32767)), data.GetClippedHeight(0, 0));
                // 20 px of 1 um; half of 65535 steps of 0.001 nm
                Assert.AreEqual(20000.0, data.ModelData.XSizeNM, 1e-9);
                Assert.AreEqual(32.767, data.ClippedZSizeNM, 1e-9);

                // The default palette runs from pure blue at height 0 to pure red at 65535.
                Assert.AreEqual(Color.FromArgb(0, 0, 255).ToArgb(), data.GetColor(0).ToArgb());
                Assert.AreEqual(Color.FromArgb(255, 0, 0).ToArgb(), data.GetColor(65535).ToArgb());
                data.ApplicationData.SetPseudoPalette(new[] { Color.Black, Color.White });
                // With a two-colour palette, the top of the height range takes the last colour.
                Assert.AreEqual(Color.White.ToArgb(), data.GetColor(65535).ToArgb());
            }
        }

        [Test]
        public void EndUpdateRaisesOneChangeForTheWholeData()
        {
            using (D3ViewerData data = TestData.MakeData(8, 8, false))
            {
                int dataChanges = 0;
                List<D3ViewerModelChangedData> modelChanges = new List<D3ViewerModelChangedData>();
                data.Change += delegate { dataChanges++; };
                data.ModelData.Change += delegate(object sender, D3ViewerModelDataChangedEventArgs e) { modelChanges.Add(e.ChangedData); };

                // Between BeginUpdate and EndUpdate the data raises no Change, as the count
                // checked just below shows.
                data.BeginUpdate();
                data.ModelData.GCalibration = 2.0;
                data.ApplicationData.InvertZ = true;
                Assert.AreEqual(0, dataChanges);
                data.EndUpdate();

                Assert.AreEqual(1, dataChanges);
                // The model data reports one Update rather than the change of the property that
                // was set.
                CollectionAssert.AreEqual(new[] { D3ViewerModelChangedData.Update }, modelChanges);
            }
        }

        [Test]
        public void CloneOwnsItsImagesAndSettings()
        {
            using (D3ViewerData data = TestData.MakeData(8, 6, true))
            {
                // These settings are set before Clone so that each one can be checked on the copy.
                data.ApplicationData.MeshEnable = true;
                data.ApplicationData.D2PseudoColor = PseudoColors.Mono;
                data.ApplicationData.D3DispAxes = false;
                data.ApplicationData.GraduationZDivide = 7;
                data.ApplicationData.ScaleColor = Color.Red;
                data.ApplicationData.ColorGuideStyle = ColorGuideStyle.D2;
                data.ApplicationData.D2Visible = false;
                D3ViewerData clone = (D3ViewerData)data.Clone();
                // The clone's texture bits value must differ from the original's, so the two do
                // not share one texture.
                Assert.AreNotEqual(data.ModelData.DibTexture.DibBits, clone.ModelData.DibTexture.DibBits);
                Assert.AreEqual(data.GetHeight(4, 3), clone.GetHeight(4, 3));
                Assert.IsTrue(clone.ApplicationData.MeshEnable);
                Assert.AreEqual(PseudoColors.Mono, clone.ApplicationData.D2PseudoColor);
                Assert.IsFalse(clone.ApplicationData.D3DispAxes);
                Assert.AreEqual(7, clone.ApplicationData.GraduationZDivide);
                Assert.AreEqual(Color.Red, clone.ApplicationData.ScaleColor);
                Assert.AreEqual(ColorGuideStyle.D2, clone.ApplicationData.ColorGuideStyle);
                Assert.IsFalse(clone.ApplicationData.D2Visible);
                // The clone still accepts Texture as a display mode.
                Assert.IsTrue(clone.ApplicationData.IsValidD3DispMode(DisplayMethods.Texture));

                clone.Dispose();
                // After the clone is disposed, the original still reads its own heights and
                // texture, here green 200 at (1, 1).
                Assert.AreEqual(TestData.Dome(4, 3, 8, 6), data.GetHeight(4, 3));
                Assert.AreEqual(200, data.ModelData.DibTexture.GetPixel(1, 1, Dib.Plane.G));
            }
        }
    }
}

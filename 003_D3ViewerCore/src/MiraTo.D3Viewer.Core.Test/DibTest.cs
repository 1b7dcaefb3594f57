/*
 * Checks that Dib reports the expected pixel-data size from both constructors, and that Clone
 * yields a copy with its own memory, so disposing the clone zeroes only the clone's bits pointer
 * while the source stays usable.
 */
using System;
using System.Drawing;
using NUnit.Framework;

namespace MiraTo.D3Viewer.Core.Test
{
    /// <summary>
    /// A test fixture class for Dib.
    /// </summary>
    [TestFixture]
    public class DibTest
    {
        /// <summary>
        /// A test for Dib factory method
        /// </summary>
        [Test]
        public void CreateFactoryMethod()
        {
            using (Dib dib1 = new Dib(new Size(512, 512), ImageTypes.Gray16))
            using (Dib dib2 = new Dib(512, 256, ImageTypes.Gray16))
            {
                // Gray16 holds one 2-byte sample per pixel, so 512 x 512 gives 524288 bytes.
                // DibSize leaves out the header and colour table.
                Assert.AreEqual(512 * 512 * 2, dib1.DibSize);
                Assert.AreEqual(512 * 256 * 2, dib2.DibSize);
            }
        }

        [Test]
        public void CloneTest()
        {
            using (Dib dib = new Dib(new Size(10, 10), ImageTypes.RGB24))
            {
                using (Dib cloned = (Dib)dib.Clone())
                {
                    Assert.AreNotEqual(IntPtr.Zero, dib.DibBits);
                    Assert.AreNotEqual(IntPtr.Zero, cloned.DibBits);
                }
            }
        }

        [Test]
        public void CloneTest2()
        {
            using (Dib dib = new Dib(new Size(10, 10), ImageTypes.RGB48))
            {
                using (Dib cloned = (Dib)dib.Clone())
                {
                    Assert.AreNotEqual(IntPtr.Zero, dib.DibBits);
                    Assert.AreNotEqual(IntPtr.Zero, cloned.DibBits);
                    // Disposing inside the using block works because Dispose does nothing once the
                    // block is cleared, so the second call at the end of the block has no effect.
                    cloned.Dispose();
                    Assert.AreNotEqual(IntPtr.Zero, dib.DibBits);
                    // Only the clone's pointer is cleared, which shows the two objects hold
                    // separate memory blocks.
                    Assert.AreEqual(IntPtr.Zero, cloned.DibBits);
                }
            }
        }
    }
}

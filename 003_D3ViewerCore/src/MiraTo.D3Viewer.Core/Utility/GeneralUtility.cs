using System.Drawing;

namespace MiraTo.D3Viewer.Core.Utility {
    /// <summary>
    /// Utilities 
    /// </summary>
    class GeneralUtility {
        /// <summary>
        /// Calculate the size of a aspected image in a container
        /// </summary>
        /// <param name="itemSize">The size of the image</param>
        /// <param name="containerSize">The size of the container</param>
        /// <returns>The image size scaled to fit the container</returns>
        public static Size GetAspectedSize(Size itemSize, Size containerSize) {
            // Uses the smaller ratio so the result fits both ways. For example, 400x300 in 200x200
            // gives ratios 0.5 and 0.667, so the result is 200x150. A zero item dimension gives an
            // infinite ratio.
            double ratioX = (double)containerSize.Width / itemSize.Width;
            double ratioY = (double)containerSize.Height / itemSize.Height;
            if (ratioX > ratioY) {
                return new Size((int)(itemSize.Width * ratioY), containerSize.Height);
            } else {
                return new Size(containerSize.Width, (int)(itemSize.Height * ratioX));
            }
        }
    }
}

namespace MiraTo.D3Viewer.Core
{
    using System.Drawing;

    /// <summary>
    /// Olympus Lsm 形式で使用する定数群。
    /// </summary>
    internal class OlsConstants
    {
        public static Color BackgroundColor
        {
            // The three-argument FromArgb always sets alpha to 255, so this background is fully
            // opaque.
            get { return Color.FromArgb(0, 0, 128); }
        }

        /// <summary>
        /// olsFile 内部での単位は micrometer。絶対値
        /// </summary>
        public static string CalibrationUnit
        {
            get { return "um"; }
        }
    }
}

/*
 * Pixel formats of an image, with NotImage (-1) for data that is not an image.
 */
namespace MiraTo.D3Viewer.Core
{
    public enum ImageTypes
    {
        Binarized = 128,
        Complex16 = 18,
        Complex = 17,
        Floating = 16,
        UnsignLong = 15,
        SignLong = 14,
        Sign16 = 13,
        Index16 = 12,
        Index12 = 11,
        Index10 = 10,
        /// <summary>
        /// Index8 and RGB8 share the value 1, so they cannot be told apart at run time.
        /// </summary>
        Index8 = 1,
        RGB48 = 9,
        RGB36 = 8,
        RGB30 = 7,
        Gray16 = 6,
        Gray12 = 5,
        Gray10 = 4,
        RGB24 = 3,
        RGB16 = 2,
        RGB8 = 1,
        Gray8 = 0,
        NotImage = -1
    }
}

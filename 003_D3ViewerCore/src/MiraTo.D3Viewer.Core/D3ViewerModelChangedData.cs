/*
 * Identifies which part of the model data changed, from Comment (0) to MixShadingTextureChanged
 * (20); every value is distinct, though members are declared out of numeric order and Update sits
 * at 12.
 */
namespace MiraTo.D3Viewer.Core
{
    public enum D3ViewerModelChangedData
    {
        HeightData = 11,
        DibBrightness = 10,
        DibTexture = 9,
        ExistMax = 8,
        GCalibrationUnit = 6,
        GCalibration = 5,
        CalibrationUnit = 4,
        Calibration = 3,
        RealSizePerPixY = 2,
        RealSizePerPixX = 1,
        Comment = 0,
        Update = 12,
        Offset = 7,
        TextureChanged = 13,
        TextureWidth = 14,
        TextureHeight = 15,
        TextureWidthHeight = 16,
        SurfaceDibChanged = 17,
        BlendDibChanged = 18,
        MixShadingDibChanged = 19,
        MixShadingTextureChanged = 20
    }
}

/*
 * Pseudo-color palettes, from Rainbow (0) to User (10), a user-defined palette.
 */
namespace MiraTo.D3Viewer.Core
{
    public enum PseudoColors
    {
        User = 10,
        Magenta = 9,
        Cyan = 8,
        Yellow = 7,
        Red = 6,
        Green = 5,
        Blue = 4,
        Gold = 3,
        Mono = 2,
        Rainbow2 = 1,
        Rainbow = 0
    }
}

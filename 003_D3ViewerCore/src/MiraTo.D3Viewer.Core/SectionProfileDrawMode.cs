/*
 * How a section profile line is drawn: vertical, horizontal or free.
 */
namespace MiraTo.D3Viewer.Core
{
    internal enum SectionProfileDrawMode
    {
        Free = 2,
        Horizontal = 1,
        Vertical = 0
    }
}

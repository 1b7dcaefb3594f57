/*
 * Names the three coordinate axes, from X as 0 through Z as 2.
 */
namespace MiraTo.D3Viewer.Core
{
    public enum Axis
    {
        Z = 2,
        Y = 1,
        X = 0
    }
}

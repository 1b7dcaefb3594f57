/*
 * Rotation constraint: free rotation (0) or rotation about a single X, Y or Z axis.
 */
namespace MiraTo.D3Viewer.Core
{
    public enum D3RotateAxis
    {
        Z = 3,
        Y = 2,
        X = 1,
        Free = 0
    }
}

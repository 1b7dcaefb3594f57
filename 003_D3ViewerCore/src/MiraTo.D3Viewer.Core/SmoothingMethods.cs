/*
 * Smoothing filters: exponential moving average (0) or weighted moving average (1).
 */
namespace MiraTo.D3Viewer.Core
{
    public enum SmoothingMethods
    {
        WeightedMovingAverage = 1,
        ExponentialMovingAverage = 0
    }
}

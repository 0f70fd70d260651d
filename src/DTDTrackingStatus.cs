/*
 * Three-state tracking setting; CoreConverter turns Unknown into null.
 */
namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal enum DTDTrackingStatus
    {
        Unknown,
        Enable,
        Disable
    }
}

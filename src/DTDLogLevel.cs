/*
 * Log verbosity levels, converted both ways to ELogLevel by CoreConverter.
 */
namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal enum DTDLogLevel
    {
        Unknown,
        No,
        Error,
        Warning,
        Info,
        Debug
    }
}

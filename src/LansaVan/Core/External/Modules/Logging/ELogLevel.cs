namespace LansaVan.Core.External.Modules.Logging
{
    /// <summary>
    /// Ordered from silent to most verbose; Log compares levels by this order.
    /// </summary>
    internal enum ELogLevel
    {
        UNKNOWN,
        NO,
        ERROR,
        WARNING,
        INFO,
        DEBUG
    }
}

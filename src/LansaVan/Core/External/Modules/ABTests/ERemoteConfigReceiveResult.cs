/*
 * Result of the keys step; Empty means the server returned no keys.
 */
namespace LansaVan.Core.External.Modules.ABTests
{
    internal enum ERemoteConfigReceiveResult
    {
        Success,
        Failure,
        Empty
    }
}

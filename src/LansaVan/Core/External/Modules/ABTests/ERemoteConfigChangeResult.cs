/*
 * The result ABTestsModule.Run passes to OnRemoteConfigChange after storing the values or failing
 * to get them.
 */
namespace LansaVan.Core.External.Modules.ABTests
{
    internal enum ERemoteConfigChangeResult
    {
        Success,
        Failure
    }
}

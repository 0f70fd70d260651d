/*
 * Declares no members; LifecycleProvider implements it as an empty class.
 */
namespace LansaVan.Core.External.Dependencies.Providers
{
    internal interface ILifecycleProvider
    {
    }
}

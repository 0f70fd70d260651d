/*
 * Implements the core's lifecycle provider interface, which declares no members.
 */
using LansaVan.Core.External.Dependencies.Providers;

namespace LansaVan.Analytics.Providers
{
    internal class LifecycleProvider : ILifecycleProvider
    {
    }
}

/*
 * Loads the wrapper's two injection modules into the shared kernel once, from a static constructor
 * that the runtime runs before this class is first used.
 */
using LansaVan.Core.External;
using LansaVan.Core.External.Tools.Inject;

namespace LansaVan.Analytics.UnityWrapper.Windows.Dependencies
{
  internal static class DependenciesLoader
  {
    static DependenciesLoader()
    {
      CoreInjectKernel.Kernel.Load(new DependenciesInjectModule());
      CoreInjectKernel.Kernel.Load(new Unity.Shared.UnitySharedInjectModule());
    }

    /// <summary>
    /// Has no body; calling it only forces the static constructor to run first, as DTDUserCard's
    /// static constructor does.
    /// </summary>
    public static void EnsureLoaded()
    {
    }
  }
}

/*
 * Typed wrapper over Get; the result is cast to T, so a mismatch throws.
 */
using LansaVan.Core.External.Tools.Inject;

namespace LansaVan.Core.Internal.Extensions
{
    internal static class InjectKernelExtensions
    {
        public static T Get<T>(this InjectKernel kernel)
        {
            return (T)kernel.Get(typeof(T));
        }
    }
}

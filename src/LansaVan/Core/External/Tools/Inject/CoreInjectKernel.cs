using LansaVan.Core.Internal;

namespace LansaVan.Core.External.Tools.Inject
{
    internal static class CoreInjectKernel
    {
        /// <summary>
        /// The one kernel of the SDK; the core's own bindings are loaded into it first.
        /// </summary>
        public static readonly InjectKernel Kernel = Create();

        private static InjectKernel Create()
        {
            var kernel = new InjectKernel();
            kernel.Load(new CoreInjectModule());
            return kernel;
        }
    }
}

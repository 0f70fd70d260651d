/*
 * Base for sets of bindings: the kernel assigns Kernel before calling Load, and each Bind
 * registers its resolver at once.
 */
using LansaVan.Core.External.Tools.Inject.Syntax;

namespace LansaVan.Core.External.Tools.Inject
{
    internal abstract class InjectModule
    {
        internal InjectKernel Kernel { get; set; }

        public abstract void Load();

        protected BindingSyntax<T> Bind<T>()
        {
            var binding = new BindingSyntax<T>(Kernel);
            Kernel.Add(typeof(T), binding.Resolve);
            return binding;
        }
    }
}

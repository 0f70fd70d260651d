using System;

namespace LansaVan.Core.External.Tools.Inject.Syntax
{
    /// <summary>
    /// A binding makes a new instance on each Get until InSingletonScope makes it share the first.
    /// </summary>
    internal sealed class BindingSyntax<T>
    {
        private readonly InjectKernel kernel;
        private Func<InjectKernel, T> factory;
        private Lazy<T> singleton;

        internal BindingSyntax(InjectKernel kernel)
        {
            Ensure.ArgumentNotNull(kernel, "kernel");

            this.kernel = kernel;
        }

        public BindingSyntax<T> To(Func<InjectKernel, T> factory)
        {
            this.factory = factory;
            return this;
        }

        public void InSingletonScope()
        {
            singleton = new Lazy<T>(() => factory(kernel));
        }

        internal object Resolve()
        {
            return singleton != null ? singleton.Value : factory(kernel);
        }
    }
}

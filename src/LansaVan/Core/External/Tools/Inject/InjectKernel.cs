/*
 * A minimal container: modules register one resolver per type through Add, and Get calls the
 * resolver bound to a type or throws when there is none.
 */
using System;
using System.Collections.Generic;

namespace LansaVan.Core.External.Tools.Inject
{
    internal sealed class InjectKernel
    {
        private readonly Dictionary<Type, Func<object>> bindings = new Dictionary<Type, Func<object>>();

        public void Load(InjectModule module)
        {
            module.Kernel = this;
            module.Load();
        }

        internal void Add(Type type, Func<object> resolve)
        {
            lock (bindings)
            {
                // Binding a type again replaces its earlier resolver.
                bindings[type] = resolve;
            }
        }

        public object Get(Type type)
        {
            Func<object> resolve;
            lock (bindings)
            {
                if (!bindings.TryGetValue(type, out resolve))
                {
                    throw new InvalidOperationException("No binding for " + type.FullName);
                }
            }
            // The resolver is called outside the lock, so other threads' lookups don't wait while
            // a factory builds.
            return resolve();
        }
    }
}

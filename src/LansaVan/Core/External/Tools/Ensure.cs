/*
 * Argument guard: a null argument throws ArgumentNullException carrying the given name.
 */
using System;

namespace LansaVan.Core.External.Tools
{
    internal static class Ensure
    {
        public static void ArgumentNotNull(object argument, string name)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}

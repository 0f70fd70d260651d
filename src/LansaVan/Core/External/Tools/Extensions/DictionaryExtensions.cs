/*
 * Extension that treats a null dictionary like an empty one, so callers need no separate null
 * check.
 */
using System.Collections.Generic;

namespace LansaVan.Core.External.Tools.Extensions
{
    internal static class DictionaryExtensions
    {
        public static bool IsNullOrEmpty<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return dictionary == null || dictionary.Count == 0;
        }
    }
}

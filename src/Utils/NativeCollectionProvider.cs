/*
 * Returns the collection's own data dictionary reference, so changes made through it show up in
 * the collection; a null collection throws NullReferenceException.
 */
using System.Collections.Generic;

namespace LansaVan.Analytics.UnityWrapper.Windows.Utils
{
    internal static class NativeCollectionProvider
    {
        public static IDictionary<string, DTDRemoteConfigValue> GetData(DTDRemoteConfigCollection collection)
        {
            return collection.data;
        }
    }
}

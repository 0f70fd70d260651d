/*
 * Callback signature that receives a single long identifier.
 */
namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal delegate void DTDIdentifiersListener(long lansavanId);
}

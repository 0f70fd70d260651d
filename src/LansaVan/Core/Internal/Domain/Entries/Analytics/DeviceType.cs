/*
 * Kinds of device; Desktop is the only value defined.
 */
namespace LansaVan.Core.Internal.Domain.Entries.Analytics
{
    internal enum DeviceType
    {
        Desktop
    }
}

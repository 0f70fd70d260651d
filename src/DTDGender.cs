/*
 * Gender values with a long backing type, numbered 0 to 2 in declaration order.
 */
namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal enum DTDGender : long
    {
        Unknown,
        Male,
        Female
    }
}

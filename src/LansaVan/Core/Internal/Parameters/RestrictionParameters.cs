/*
 * Named constant: 20 custom event parameters at most.
 */
namespace LansaVan.Core.Internal.Parameters
{
    internal static class RestrictionParameters
    {
        public const int CustomEventParametersMaxCount = 20;
    }
}

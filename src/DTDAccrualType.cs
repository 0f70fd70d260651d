/*
 * Two-valued accrual kind with a long backing type, converted to EAccrualType by CoreConverter.
 */
namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal enum DTDAccrualType : long
    {
        Earned,
        Bought
    }
}

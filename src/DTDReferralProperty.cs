/*
 * Referral attributes used as dictionary keys, converted to EReferralProperty by CoreConverter.
 */
namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal enum DTDReferralProperty : long
    {
        Source,
        Campaign,
        Content,
        Medium,
        Term
    }
}

/*
 * Keys of the referrer dictionary that AnalyticsModule.Referrer records as an event.
 */
namespace LansaVan.Core.External.Modules.Analytics
{
    internal enum EReferralProperty
    {
        SOURCE,
        CAMPAIGN,
        CONTENT,
        MEDIUM,
        TERM
    }
}

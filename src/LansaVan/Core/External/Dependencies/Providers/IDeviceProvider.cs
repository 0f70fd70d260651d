/*
 * Supplies the device's details to the core: AnalyticsModule.SendInit calls every getter once and
 * puts each result in the init request's device object, where the device type is sent by its name.
 */
using LansaVan.Core.Internal.Domain.Entries.Analytics;

namespace LansaVan.Core.External.Dependencies.Providers
{
    internal interface IDeviceProvider
    {
        string GetSystemLanguage();
        string GetOs();
        string GetOsVersion();
        string GetManufacturer();
        string GetModel();
        int GetTimeZoneOffset();
        bool? GetIsLimitAdTrackingEnabledState();
        string GetUserAgent();
        string GetAdvertisingId();
        string GetSerialId();
        string GetEasClientDeviceInformationId();
        string GetEngine();
        DeviceType GetDeviceType();
    }
}

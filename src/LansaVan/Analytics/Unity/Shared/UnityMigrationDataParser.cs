using LansaVan.Core.Internal.Migrations;
using Newtonsoft.Json;

namespace LansaVan.Analytics.Unity.Shared
{
    /// <summary>
    /// Reads {"sdkVersion": "…", "deviceId": "…", "userId": "…", "level": n}; names match in any case.
    /// </summary>
    internal class UnityMigrationDataParser : IUnityMigrationDataParser
    {
        public DeviceMigrationData Parse(string json)
        {
            return JsonConvert.DeserializeObject<DeviceMigrationData>(json);
        }
    }
}

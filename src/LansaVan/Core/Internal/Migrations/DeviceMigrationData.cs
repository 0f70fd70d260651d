namespace LansaVan.Core.Internal.Migrations
{
    /// <summary>
    /// What the start takes over from the older SDK's data.
    /// </summary>
    internal class DeviceMigrationData
    {
        public string SdkVersion { get; set; }
        public string DeviceId { get; set; }
        public string UserId { get; set; }
        public int? Level { get; set; }
    }
}

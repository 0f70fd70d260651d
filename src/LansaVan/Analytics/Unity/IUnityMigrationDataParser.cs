/*
 * Parses migration file JSON into DeviceMigrationData; UnityWindowsMigrationReader.TryRead passes
 * it the whole file text.
 */
using LansaVan.Core.Internal.Migrations;

namespace LansaVan.Analytics.Unity
{
    internal interface IUnityMigrationDataParser
    {
        DeviceMigrationData Parse(string json);
    }
}

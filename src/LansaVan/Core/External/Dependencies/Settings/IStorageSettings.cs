/*
 * Locates each app key's database: the start migrates only when IsDatabaseExist is false, and
 * GetSdkFolderPath returns GetDatabaseFolderPath.
 */
using System.Threading.Tasks;

namespace LansaVan.Core.External.Dependencies.Settings
{
    internal interface IStorageSettings
    {
        Task<bool> IsDatabaseExist(string appKey);
        string GetDatabasePath(string appKey);
        string GetDatabaseFolderPath(string appKey);
        Task<string> PrepareDatabaseConnectionString(string appKey);
    }
}

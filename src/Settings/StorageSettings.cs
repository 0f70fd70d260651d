/*
 * Computes a database folder, file path and connection string per app key under the
 * ApplicationData folder. Only PrepareDatabaseConnectionString creates anything on disk. The
 * Task-returning methods complete synchronously.
 */
using LansaVan.Core.External.Dependencies.Settings;
using System;
using System.IO;
using System.Threading.Tasks;

namespace LansaVan.Analytics.UnityWrapper.Windows.Settings
{
    /// <summary>
    /// One database per app key, stored at %AppData%\lansavan\&lt;appKey&gt;\lansavan.db.
    /// </summary>
    internal class StorageSettings : IStorageSettings
    {
        private const string DatabaseFileName = "lansavan.db";

        private const string UnityWindowsFolderName = "lansavan";

        private const string DatabaseDataSource = "Data Source={0}";

        /// <summary>
        /// Creates neither the folder nor the file; it only reports whether the file is present.
        /// </summary>
        public Task<bool> IsDatabaseExist(string appKey)
        {
            return Task.FromResult(File.Exists(GetDatabasePath(appKey)));
        }

        public string GetDatabasePath(string appKey)
        {
            return Path.Combine(GetDatabaseFolderPath(appKey), DatabaseFileName);
        }

        public string GetDatabaseFolderPath(string appKey)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), UnityWindowsFolderName, appKey);
        }

        /// <summary>
        /// Creates the folder first, because the database file cannot be created in a missing
        /// directory. For app key "abc" the result is "Data Source=" followed by the
        /// ApplicationData path joined with lansavan\abc\lansavan.db.
        /// </summary>
        public Task<string> PrepareDatabaseConnectionString(string appKey)
        {
            String databaseFolderPath = GetDatabaseFolderPath(appKey);
            if (!Directory.Exists(databaseFolderPath))
            {
                Directory.CreateDirectory(databaseFolderPath);
            }
            String databasePath = GetDatabasePath(appKey);
            return Task.FromResult(string.Format(DatabaseDataSource, databasePath));
        }
    }
}

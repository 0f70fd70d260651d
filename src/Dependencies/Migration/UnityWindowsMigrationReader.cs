/*
 * Finds the migration data file under Unity's persistent data path for an app key and passes its
 * text to the injected parser. Both public methods catch exceptions, log them and return false or
 * null, so a missing or malformed file reaches callers as a neutral result. The path is always
 * built on the main thread through the dispatcher.
 */
using LansaVan.Analytics.Unity;
using LansaVan.Core.External.Tools;
using LansaVan.Core.External.Tools.Dispatcher;
using LansaVan.Core.Internal.Logs;
using LansaVan.Core.Internal.Migrations;
using System;
using System.IO;
using System.Threading.Tasks;

namespace LansaVan.Analytics.UnityWrapper.Windows.Dependencies.Migration
{
    /// <summary>
    /// Reads data left by the older SDK from
    /// persistentDataPath/lansavan/&lt;appKey&gt;/migrationData.json.
    /// </summary>
    internal class UnityWindowsMigrationReader : ISdkMigrationReader
    {
        private readonly IUnityMigrationDataParser dataParser;
        private readonly IMainThreadDispatcher mainThreadDispatcher;

        public UnityWindowsMigrationReader(IUnityMigrationDataParser dataParser, IMainThreadDispatcher mainThreadDispatcher)
        {
            Ensure.ArgumentNotNull(dataParser, "dataParser");
            Ensure.ArgumentNotNull(mainThreadDispatcher, "mainThreadDispatcher");

            this.dataParser = dataParser;
            this.mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Checks only that the file exists and does not open or validate it, so TryRead can still
        /// return null after this returns true.
        /// </summary>
        public async Task<bool> IsReadyToRead(string appKey)
        {
            try
            {
                var migrationDataFilePath = await GetMigrationDataFilePath(appKey);
                return File.Exists(migrationDataFilePath);
            }
            catch (Exception exception)
            {
                Log.Error(this, exception);
                return false;
            }
        }

        /// <summary>
        /// Returns null when the file is missing (ReadAllText throws), unreadable, or makes the
        /// parser throw. Otherwise it passes through whatever the parser returns.
        /// </summary>
        public async Task<DeviceMigrationData> TryRead(string appKey)
        {
            try
            {
                var migrationDataFilePath = await GetMigrationDataFilePath(appKey);
                var migrationDataFileText = File.ReadAllText(migrationDataFilePath);
                return dataParser.Parse(migrationDataFileText);
            }
            catch (Exception exception)
            {
                Log.Error(this, exception);
                return null;
            }
        }

        /// <summary>
        /// Application.persistentDataPath is a Unity API, and Unity APIs are generally callable
        /// only from the main thread, so the path is combined inside the dispatcher. A null appKey
        /// makes Path.Combine throw, and the public callers catch that.
        /// </summary>
        private async Task<string> GetMigrationDataFilePath(string appKey)
        {
            return await mainThreadDispatcher.InvokeInMainThread(() => Path.Combine(global::UnityEngine.Application.persistentDataPath, "lansavan", appKey, "migrationData.json"));
        }
    }
}

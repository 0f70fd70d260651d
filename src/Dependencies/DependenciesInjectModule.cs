/*
 * Registers the Windows implementations of core service interfaces with the injection kernel. Each
 * one is a factory lambda in singleton scope. Some factories resolve their own dependencies from
 * the kernel when they run, so those dependencies must be registered by the time the service is
 * first requested.
 */
using System.IO.Compression;
using LansaVan.Analytics.Providers;
using LansaVan.Analytics.Unity;
using LansaVan.Analytics.UnityWrapper.Windows.Dependencies.Migration;
using LansaVan.Analytics.UnityWrapper.Windows.Dependencies.Providers;
using LansaVan.Analytics.UnityWrapper.Windows.Settings;
using LansaVan.Core.Internal.Networks;
using LansaVan.Core.Internal.Networks.TransportClient;
using LansaVan.Core.Internal.Extensions;
using LansaVan.Core.External.Dependencies.Database;
using LansaVan.Core.Internal.Migrations;
using LansaVan.Core.External.Dependencies.Providers;
using LansaVan.Core.External.Dependencies.Settings;
using LansaVan.Core.External.Tools.Inject;
using LansaVan.Core.External.Tools.Inject.Syntax;
using LansaVan.Core.MicrosoftDataSQLite;

namespace LansaVan.Analytics.UnityWrapper.Windows.Dependencies
{
    class DependenciesInjectModule : InjectModule
    {
        public override void Load()
        {
            Bind<IHttpTransportClient>().To(kernel => new DefaultTransportClient()).InSingletonScope();
            // Resolves the migration data parser and the main-thread dispatcher from the kernel,
            // so both must be registered before the migration reader is first requested.
            Bind<ISdkMigrationReader>().To(kernel =>
            {
                var unityMigrationDataParser = kernel.Get<IUnityMigrationDataParser>();
                var mainThreadDispatcher = kernel.Get<Core.External.Tools.Dispatcher.IMainThreadDispatcher>();
                return new UnityWindowsMigrationReader(unityMigrationDataParser, mainThreadDispatcher);
            }).InSingletonScope();
            Bind<ILifecycleProvider>().To(kernel => new LifecycleProvider()).InSingletonScope();
            Bind<IDeviceProvider>().To(kernel => new DeviceProvider(kernel.Get<Core.Internal.Managers.ICoppaManager>())).InSingletonScope();
            Bind<IDisplayProvider>().To(kernel => new DisplayProvider()).InSingletonScope();
            Bind<IStorageSettings>().To(kernel => new StorageSettings()).InSingletonScope();
            // Database gets the IStorageSettings registration above, so its file location comes
            // from StorageSettings.
            Bind<IDatabase>().To(kernel => new Database(kernel.Get<IStorageSettings>())).InSingletonScope();
        }
    }
}

using System.Threading;
using LansaVan.Core.External.Tools.Dispatcher;
using LansaVan.Core.External.Tools.Inject;

namespace LansaVan.Analytics.Unity.Shared
{
    internal class UnitySharedInjectModule : InjectModule
    {
        public override void Load()
        {
            // The module is loaded from the game's first SDK call, so this is the main thread's
            // context, or null where there is none.
            var mainThreadContext = SynchronizationContext.Current;
            Bind<IUnityMigrationDataParser>().To(kernel => new UnityMigrationDataParser()).InSingletonScope();
            Bind<IMainThreadDispatcher>().To(kernel => new MainThreadDispatcher(mainThreadContext)).InSingletonScope();
        }
    }
}

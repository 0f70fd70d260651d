using LansaVan.Core.External.Modules.ABTests;
using LansaVan.Core.External.Modules.Analytics;
using LansaVan.Core.External.Modules.Logging;
using LansaVan.Core.External.Modules.Manage;
using LansaVan.Core.External.Modules.UserCard;
using LansaVan.Core.Internal;

namespace LansaVan.Core.External
{
    /// <summary>
    /// The core's modules, made once and shared by the wrapper's classes.
    /// </summary>
    internal static class CoreModulesMediator
    {
        // Logging comes first: the others log from the moment they exist.
        public static readonly LoggingModule Logging = new LoggingModule();
        public static readonly ManageModule Manage = new ManageModule();
        private static readonly CoreContext Context = new CoreContext(Manage);
        public static readonly ABTestsModule ABTests = new ABTestsModule(Context);
        public static readonly UserCardModule UserCard = new UserCardModule(Context);
        public static readonly AnalyticsModule Analytics = new AnalyticsModule(Context, Manage, ABTests);

        public static void Deinitialize()
        {
            Analytics.Deinitialize();
        }
    }
}

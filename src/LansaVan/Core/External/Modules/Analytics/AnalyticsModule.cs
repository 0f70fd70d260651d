/*
 * Handles the SDK's start and stop, its stored device state and event recording. Initialize saves
 * the app key and queues Start on the context. Start opens the database, applies migrated values
 * and then given ones, reports the device to the server, runs the A/B flow when
 * ABTestsModule.ToInit is set, and finally dispatches the completion callback. Getters go through
 * context.Query, while setters and events go through context.Execute or context.Record. Events
 * stay in the database until SendBufferedEvents posts them and deletes the batch it sent.
 * Deinitialize clears the app key so Initialize is accepted again, then closes the database.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LansaVan.Core.External.Dependencies.Database;
using LansaVan.Core.External.Dependencies.Providers;
using LansaVan.Core.External.Dependencies.Settings;
using LansaVan.Core.External.Modules.ABTests;
using LansaVan.Core.External.Modules.Logging;
using LansaVan.Core.External.Modules.Manage;
using LansaVan.Core.External.Tools;
using LansaVan.Core.External.Tools.Inject;
using LansaVan.Core.Internal;
using LansaVan.Core.Internal.Extensions;
using LansaVan.Core.Internal.Logs;
using LansaVan.Core.Internal.Migrations;
using Newtonsoft.Json.Linq;

namespace LansaVan.Core.External.Modules.Analytics
{
    /// <summary>
    /// The start and stop, the device's stored state and the analytics events.
    /// </summary>
    internal sealed class AnalyticsModule
    {
        private readonly CoreContext context;
        private readonly ManageModule manage;
        private readonly ABTestsModule abTests;
        /// <summary>
        /// Set as soon as Initialize accepts a key, so a second Initialize is refused even while
        /// the first start is still queued.
        /// </summary>
        private volatile string appKey;
        private Action initializationCompleteCallback;
        private Action<long> identifiersListener;
        /// <summary>
        /// Milliseconds since the Unix epoch at the last StartActivity; null when no session is
        /// open.
        /// </summary>
        private long? activityStart;

        public AnalyticsModule(CoreContext context, ManageModule manage, ABTestsModule abTests)
        {
            Ensure.ArgumentNotNull(context, "context");
            Ensure.ArgumentNotNull(manage, "manage");
            Ensure.ArgumentNotNull(abTests, "abTests");

            this.context = context;
            this.manage = manage;
            this.abTests = abTests;
        }

        #region Start and stop

        /// <summary>
        /// Leaves the log level and every stored value as they are.
        /// </summary>
        public void Initialize(string appKey)
        {
            Initialize(appKey, ELogLevel.UNKNOWN, null, null, null, null);
        }

        /// <summary>
        /// Returns at once and queues the start; null arguments and UNKNOWN leave the stored values.
        /// </summary>
        public void Initialize(string appKey, ELogLevel logLevel, int? currentLevel, string userId, string applicationVersion, bool? trackingAvailability)
        {
            // Applied before the key checks, so the level takes effect even when the start is
            // refused; UNKNOWN keeps the current level.
            CoreModulesMediator.Logging.LogLevel = logLevel;
            if (string.IsNullOrEmpty(appKey))
            {
                Log.Error(this, "The app key cannot be null or empty; the SDK is not initialized.");
                return;
            }
            // Any second call is refused, whatever its arguments, until Deinitialize clears the
            // key.
            if (this.appKey != null)
            {
                Log.Warning(this, "The SDK is already initialized.");
                return;
            }
            this.appKey = appKey;
            // The caller returns before Start runs and learns that it has finished only through
            // the completion callback.
            context.Enqueue(async () =>
            {
                await Start(appKey, currentLevel, userId, applicationVersion, trackingAvailability);
                return true;
            });
        }

        public void Deinitialize()
        {
            // Cleared on the caller's thread, so Initialize is accepted again and GetSdkFolderPath
            // reports the error before the database is closed.
            appKey = null;
            context.Execute(() =>
            {
                context.Database.Close();
                context.Database = null;
                // An open session is dropped, so a later StopActivity reports a length of 0.
                activityStart = null;
            });
        }

        private async Task Start(string appKey, int? currentLevel, string userId, string applicationVersion, bool? trackingAvailability)
        {
            var kernel = CoreInjectKernel.Kernel;
            // Done before Open, as ReadMigration reads older data only while IsDatabaseExist
            // reports no database for this key.
            var migration = await ReadMigration(kernel, appKey);
            var database = kernel.Get<IDatabase>();
            await database.Open(appKey);
            context.Database = database;

            // Migrated values are written first, so non-null values passed to Initialize override
            // them below.
            if (migration != null)
            {
                context.SetValue(CoreContext.DeviceIdKey, migration.DeviceId);
                context.SetValue(CoreContext.UserIdKey, migration.UserId);
                context.SetValue(CoreContext.LevelKey, migration.Level);
            }
            // A new GUID is made only when neither the stored data nor the migration supplied a
            // device id.
            if (context.GetValue(CoreContext.DeviceIdKey) == null)
            {
                context.SetValue(CoreContext.DeviceIdKey, Guid.NewGuid());
            }
            // Null arguments keep the stored values, e.g. a null currentLevel keeps the migrated
            // or earlier level.
            SetIfGiven(CoreContext.LevelKey, currentLevel);
            SetIfGiven(CoreContext.UserIdKey, userId);
            SetIfGiven(CoreContext.ApplicationVersionKey, applicationVersion);
            SetIfGiven(CoreContext.TrackingKey, trackingAvailability);
            Log.Info(this, "The SDK is initialized with the device id " + context.GetValue(CoreContext.DeviceIdKey));

            // The init request is awaited before the A/B flow, so remoteconfig is asked only after
            // init has finished or failed.
            await SendInit(kernel.Get<IDeviceProvider>());
            if (abTests.ToInit)
            {
                await abTests.Run();
            }
            // Dispatched only after Run has finished, so the completion callback comes after this
            // start's remote config stages.
            context.Dispatch(initializationCompleteCallback);
        }

        /// <summary>
        /// The older SDK's data, read only when this app key has no database yet.
        /// </summary>
        private async Task<DeviceMigrationData> ReadMigration(InjectKernel kernel, string appKey)
        {
            // An existing database for this key means nothing is migrated.
            if (await kernel.Get<IStorageSettings>().IsDatabaseExist(appKey))
            {
                return null;
            }
            var reader = kernel.Get<ISdkMigrationReader>();
            if (!await reader.IsReadyToRead(appKey))
            {
                return null;
            }
            var migration = await reader.TryRead(appKey);
            // The versions are compared as exact strings; a null ExcludeMigrationVersion matches
            // only a migration whose SdkVersion is also null.
            if (migration != null && migration.SdkVersion == manage.ExcludeMigrationVersion)
            {
                Log.Info(this, "The data of the excluded SDK version " + migration.SdkVersion + " is not migrated.");
                return null;
            }
            return migration;
        }

        private void SetIfGiven(string key, object value)
        {
            if (value != null)
            {
                context.SetValue(key, value);
            }
        }

        /// <summary>
        /// Tells the server about the device and keeps the id it gives; without the server, the id
        /// stored before is reported.
        /// </summary>
        private async Task SendInit(IDeviceProvider device)
        {
            var body = context.Identity();
            body["device"] = new JObject
            {
                { "language", device.GetSystemLanguage() },
                { "os", device.GetOs() },
                { "osVersion", device.GetOsVersion() },
                { "manufacturer", device.GetManufacturer() },
                { "model", device.GetModel() },
                { "timeZoneOffset", device.GetTimeZoneOffset() },
                { "limitAdTracking", device.GetIsLimitAdTrackingEnabledState() },
                { "userAgent", device.GetUserAgent() },
                { "advertisingId", device.GetAdvertisingId() },
                { "serialId", device.GetSerialId() },
                { "easClientDeviceInformationId", device.GetEasClientDeviceInformationId() },
                { "engine", device.GetEngine() },
                { "deviceType", device.GetDeviceType().ToString() }
            };
            body["applicationVersion"] = context.GetValue(CoreContext.ApplicationVersionKey);
            body["sdkVersion"] = manage.SdkVersion;
            try
            {
                var answer = await context.Post("init", body);
                // The id is stored only when the request succeeds; a missing id throws inside the
                // try, and any failure keeps the id from an earlier start.
                context.SetValue(CoreContext.ServerIdKey, (long)answer["id"]);
            }
            catch (Exception exception)
            {
                Log.Error(this, "The server was not reached at the start: " + exception.Message);
            }
            // Read back from storage, so the listener gets the new id or, after a failure, the
            // stored one; with no id stored, the listener is not called.
            var serverId = context.GetValue(CoreContext.ServerIdKey);
            var listener = identifiersListener;
            if (serverId != null && listener != null)
            {
                // Stored values come back as strings, so the id is parsed to a long again.
                context.Dispatch(() => listener(long.Parse(serverId)));
            }
        }

        /// <summary>
        /// Replaces any earlier callback; Start dispatches whichever callback is set when it
        /// finishes.
        /// </summary>
        public void SetInitializationCompleteCallback(Action callback)
        {
            initializationCompleteCallback = callback;
        }

        public void SetIdentifiersListener(Action<long> listener)
        {
            identifiersListener = listener;
        }

        #endregion

        #region State

        public string GetSdkFolderPath()
        {
            // Copied once, so a concurrent Deinitialize cannot null the key between the check and
            // its use.
            var key = appKey;
            if (key == null)
            {
                Log.Error(this, "The SDK is not initialized: call Initialize first.");
                return null;
            }
            return CoreInjectKernel.Kernel.Get<IStorageSettings>().GetDatabaseFolderPath(key);
        }

        public string GetSdkVersion()
        {
            return manage.SdkVersion;
        }

        public Task<string> GetDeviceId()
        {
            return context.Query(() => context.GetValue(CoreContext.DeviceIdKey));
        }

        public Task<string> GetApplicationVersion()
        {
            return context.Query(() => context.GetValue(CoreContext.ApplicationVersionKey));
        }

        public void SetApplicationVersion(string version)
        {
            context.Execute(() => context.SetValue(CoreContext.ApplicationVersionKey, version));
        }

        public Task<bool> GetTrackingAvailability()
        {
            return context.Query(context.GetTrackingAvailability);
        }

        public void SetTrackingAvailability(bool trackingValue)
        {
            context.Execute(() => context.SetValue(CoreContext.TrackingKey, trackingValue));
        }

        public Task<string> GetUserId()
        {
            return context.Query(() => context.GetValue(CoreContext.UserIdKey));
        }

        public void SetUserId(string value)
        {
            context.Execute(() => context.SetValue(CoreContext.UserIdKey, value));
        }

        /// <summary>
        /// Changes the user id only when the current one is fromUserId.
        /// </summary>
        public void ReplaceUserId(string fromUserId, string toUserId)
        {
            context.Execute(() =>
            {
                // Strings are compared by value; a null fromUserId matches only when no user id is
                // stored.
                if (context.GetValue(CoreContext.UserIdKey) == fromUserId)
                {
                    context.SetValue(CoreContext.UserIdKey, toUserId);
                }
            });
        }

        public Task<int> GetCurrentLevel()
        {
            return context.Query(context.GetLevel);
        }

        public void SetCurrentLevel(int level)
        {
            context.Execute(() => context.SetValue(CoreContext.LevelKey, level));
        }

        #endregion

        #region Events

        public void StartActivity()
        {
            context.Execute(() =>
            {
                // Overwrites any earlier start, so two starts in a row measure from the second
                // one.
                activityStart = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                context.WriteEvent("startActivity", null);
            });
        }

        /// <summary>
        /// Records the session's end with its length in milliseconds (0 when no start was recorded).
        /// </summary>
        public void StopActivity()
        {
            context.Execute(() =>
            {
                // Example: a start at 1000 and a stop at 61000 give a length of 60000; with no
                // open session the length is 0.
                var length = activityStart.HasValue ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - activityStart.Value : 0;
                // Cleared, so a second stop without a new start reports a length of 0.
                activityStart = null;
                context.WriteEvent("stopActivity", new { length });
            });
        }

        /// <summary>
        /// Sends the stored events and deletes them once the server has taken them; on failure
        /// they stay for the next send.
        /// </summary>
        public void SendBufferedEvents()
        {
            context.Execute(async () =>
            {
                // Read once; DeleteEvents later removes only up to the last id read here, so
                // events stored after this read wait for the next send.
                var events = context.Database.GetEvents();
                // An empty store sends no request.
                if (events.Count == 0)
                {
                    return;
                }
                var items = new JArray();
                foreach (var item in events)
                {
                    // Each event is stored as JSON text and parsed back, so the batch is sent as
                    // an array of objects.
                    items.Add(JObject.Parse(item.Value));
                }
                var body = context.Identity();
                body["events"] = items;
                try
                {
                    await context.Post("events", body);
                }
                catch (Exception exception)
                {
                    Log.Error(this, "The events were not sent and stay for the next send: " + exception.Message);
                    return;
                }
                // GetEvents lists the oldest first, so the last item has the highest id; e.g. ids
                // 5, 6 and 7 delete everything up to and including 7.
                context.Database.DeleteEvents(events[events.Count - 1].Key);
            });
        }

        public void CustomEvent(string eventName, IReadOnlyDictionary<string, object> parameters)
        {
            context.Record("customEvent", new { eventName, parameters });
        }

        public void StartProgressionEvent(string eventName, int? difficulty, string source)
        {
            context.Record("startProgressionEvent", new { eventName, difficulty, source });
        }

        public void FinishProgressionEvent(string eventName, bool successfulCompletion, int duration, IReadOnlyDictionary<string, long> spent, IReadOnlyDictionary<string, long> earned)
        {
            context.Record("finishProgressionEvent", new { eventName, successfulCompletion, duration, spent, earned });
        }

        public void VirtualCurrencyPayment(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            context.Record("virtualCurrencyPayment", new { purchaseId, purchaseType, purchaseAmount, purchasePrice, purchaseCurrency });
        }

        public void VirtualCurrencyPayment(string purchaseId, string purchaseType, int purchaseAmount, IReadOnlyDictionary<string, int> resources)
        {
            context.Record("virtualCurrencyPayment", new { purchaseId, purchaseType, purchaseAmount, resources });
        }

        public void CurrencyAccrual(EAccrualType accrualType, string source, string currencyName, int currencyAmount)
        {
            // The enum is sent by its name, e.g. EARNED, not by its number.
            context.Record("currencyAccrual", new { accrualType = accrualType.ToString(), source, currencyName, currencyAmount });
        }

        public void Tutorial(int step)
        {
            context.Record("tutorial", new { step });
        }

        /// <summary>
        /// Sets the current level too, so the event carries the new level.
        /// </summary>
        public void LevelUp(int level, IReadOnlyDictionary<string, long> resources)
        {
            context.Execute(() =>
            {
                // Stored before the event is written, inside the same Execute action.
                context.SetValue(CoreContext.LevelKey, level);
                context.WriteEvent("levelUp", new { resources });
            });
        }

        public void CurrentBalance(IReadOnlyDictionary<string, long> balance)
        {
            context.Record("currentBalance", new { balance });
        }

        public void RealCurrencyPayment(string orderId, double price, string productId, string currencyCode)
        {
            context.Record("realCurrencyPayment", new { orderId, price, productId, currencyCode });
        }

        public void SocialNetworkConnect(string socialNetwork)
        {
            context.Record("socialNetworkConnect", new { socialNetwork });
        }

        public void SocialNetworkPost(string socialNetwork, string reason)
        {
            context.Record("socialNetworkPost", new { socialNetwork, reason });
        }

        public void Referrer(IReadOnlyDictionary<EReferralProperty, string> referrer)
        {
            context.Record("referrer", new { referrer });
        }

        public void AdImpression(string network, double revenue, string placement, string unit)
        {
            context.Record("adImpression", new { network, revenue, placement, unit });
        }

        #endregion
    }
}

/*
 * Forwards a static analytics API to the core modules reached through CoreModulesMediator,
 * converting wrapper enums and listener types to core ones on the way in and back on the way out.
 * The static constructor runs the dependency loader before any member is used. Collections and
 * parameter objects from the caller are copied, and null ones are replaced with empty ones, before
 * being handed over, so later changes by the caller do not reach the core. The A/B-test
 * initializers install the remote-config callbacks first and only then start initialization.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using LansaVan.Analytics.UnityWrapper.Windows.Convert;
using LansaVan.Analytics.UnityWrapper.Windows.Dependencies;

using LansaVan.Core.Internal.Logs;
using LansaVan.Core.External;
using LansaVan.Core.External.Modules.ABTests;
using LansaVan.Core.External.Modules.Logging;

namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal static class DTDAnalytics
    {
        /// <summary>
        /// C# runs a static constructor once, before the first access to any static member, so
        /// EnsureLoaded precedes every forwarded call in this class.
        /// </summary>
        static DTDAnalytics()
        {
            DependenciesLoader.EnsureLoaded();
        }

        #region Windows

        /// <summary>
        /// Wraps the handler so each core log message has its level converted to DTDLogLevel before
        /// the caller sees it; passing null stores null instead of a wrapper.
        /// </summary>
        public static void SetLogMessageEventHandler(Action<DTDLogLevel, object, string> handler)
        {
            Log.LogMessageEventHandler = (handler == null)
                ? (LogMessageHandler)null
                : ((level, sender, message) => handler(CoreConverter.Convert(level), sender, message));
        }

        #endregion

        #region Common properties

        public static string SdkFolderPath
        {
            get { return CoreModulesMediator.Analytics.GetSdkFolderPath(); }
        }

        public static void SetSdkVersion(string version)
        {
            CoreModulesMediator.Manage.SdkVersion = version;
        }

        public static void SetExcludeMigrationVersion(string version)
        {
            CoreModulesMediator.Manage.ExcludeMigrationVersion = version;
        }

        public static void SetTestProxyUrl(string url)
        {
            CoreModulesMediator.Manage.SetTestProxyUrl(url);
        }

        /// <summary>
        /// Because the await uses ConfigureAwait(false), onResult may be invoked on a thread other
        /// than the caller's; a null onResult is skipped, although the URL is still fetched.
        /// </summary>
        public static async void GetTestProxyUrl(Action<string> onResult)
        {
            var url = await CoreModulesMediator.Manage.GetTestProxyUrl().ConfigureAwait(false);
            onResult?.Invoke(url);
        }

        public static void SetTestCustomUrl(string url)
        {
            CoreModulesMediator.Manage.SetTestCustomUrl(url);
        }

        /// <summary>
        /// Same pattern as GetTestProxyUrl: the callback may run off the calling context and is
        /// skipped when null.
        /// </summary>
        public static async void GetTestCustomUrl(Action<string> onResult)
        {
            var url = await CoreModulesMediator.Manage.GetTestCustomUrl().ConfigureAwait(false);
            onResult?.Invoke(url);
        }

        public static void TestLogs()
        {
            CoreModulesMediator.Manage.TestLogs();
        }

        public static void SetInitializationCompleteCallback(Action callback)
        {
            CoreModulesMediator.Analytics.SetInitializationCompleteCallback(callback);
        }

        /// <summary>
        /// The core takes an Action&lt;long&gt;, so the wrapper listener's Invoke is bound as a
        /// method group; a null listener is forwarded as null.
        /// </summary>
        public static void SetIdentifiersListener(DTDIdentifiersListener listener)
        {
            Action<long> analyticsListener = null;
            if (listener != null)
                analyticsListener = listener.Invoke;
            
            CoreModulesMediator.Analytics.SetIdentifiersListener(analyticsListener);
        }

        /// <summary>
        /// Both directions go through CoreConverter, so the value read back is the core level
        /// converted to the wrapper enum, not a stored copy of what was set.
        /// </summary>
        public static DTDLogLevel LogLevel
        {
            get { return CoreConverter.Convert(CoreModulesMediator.Logging.LogLevel); }
            set { CoreModulesMediator.Logging.LogLevel = CoreConverter.Convert(value); }
        }

        #endregion

        #region Device properties

        public static string GetSdkVersion()
        {
            return CoreModulesMediator.Analytics.GetSdkVersion();
        }

        /// <summary>
        /// These getters await the core task and return its result; a fault in that task surfaces
        /// to whoever awaits the returned task.
        /// </summary>
        public static async Task<string> GetDeviceId()
        {
            return await CoreModulesMediator.Analytics.GetDeviceId();
        }

        public static async Task<string> GetApplicationVersion()
        {
            return await CoreModulesMediator.Analytics.GetApplicationVersion();
        }

        public static void SetApplicationVersion(string version)
        {
            CoreModulesMediator.Analytics.SetApplicationVersion(version);
        }

        #endregion

        #region Other properties

        public static async Task<bool> GetTrackingAvailability()
        {
            return await CoreModulesMediator.Analytics.GetTrackingAvailability();
        }

        public static void SetTrackingAvailability(bool trackingValue)
        {
            CoreModulesMediator.Analytics.SetTrackingAvailability(trackingValue);
        }

        public static async Task<string> GetUserId()
        {
            return await CoreModulesMediator.Analytics.GetUserId();
        }

        public static void SetUserId(string value)
        {
            CoreModulesMediator.Analytics.SetUserId(value);
        }

        public static void ReplaceUserId(string fromUserId, string toUserId)
        {
            CoreModulesMediator.Analytics.ReplaceUserId(fromUserId, toUserId);
        }

        public static async Task<int> GetCurrentLevel()
        {
            return await CoreModulesMediator.Analytics.GetCurrentLevel();
        }

        public static void SetCurrentLevel(int level)
        {
            CoreModulesMediator.Analytics.SetCurrentLevel(level);
        }

        #endregion

        #region Main API

        public static void Initialize(string appKey)
        {
            CoreModulesMediator.Analytics.Initialize(appKey);
        }

        /// <summary>
        /// Unpacks the configuration into the core's full Initialize overload, converting log level
        /// and tracking status; a null configuration falls back to the key-only overload, so no
        /// settings are applied.
        /// </summary>
        public static void Initialize(string appKey, DTDAnalyticsConfiguration analyticsConfiguration)
        {
            if (analyticsConfiguration != null)
            {
                var logLevel = CoreConverter.Convert(analyticsConfiguration.LogLevel);
                var currentLevel = analyticsConfiguration.CurrentLevel;
                var userId = analyticsConfiguration.UserId;
                var applicationVersion = analyticsConfiguration.ApplicationVersion;
                var trackingAvailability = CoreConverter.Convert(analyticsConfiguration.TrackingAvailability);

                CoreModulesMediator.Analytics.Initialize(appKey, logLevel, currentLevel, userId, applicationVersion, trackingAvailability);
            }
            else CoreModulesMediator.Analytics.Initialize(appKey);
        }

        /// <summary>
        /// The listener hooks are installed before Initialize so the callbacks and the ToInit flag
        /// are already set when initialization runs; with a null listener this behaves like
        /// Initialize(appKey).
        /// </summary>
        public static void InitializeWithAbTest(string appKey, IDTDRemoteConfigListener abConfigListener)
        {
            SetupABConfigListener(abConfigListener);
            CoreModulesMediator.Analytics.Initialize(appKey);
        }

        public static void InitializeWithAbTest(string appKey, DTDAnalyticsConfiguration analyticsConfiguration, IDTDRemoteConfigListener abConfigListener)
        {
            // Same ordering as the two-argument overload: hooks first, then the same configuration
            // branch as Initialize(appKey, configuration).
            SetupABConfigListener(abConfigListener);

            if (analyticsConfiguration != null)
            {
                var logLevel = CoreConverter.Convert(analyticsConfiguration.LogLevel);
                var currentLevel = analyticsConfiguration.CurrentLevel;
                var userId = analyticsConfiguration.UserId;
                var applicationVersion = analyticsConfiguration.ApplicationVersion;
                var trackingAvailability = CoreConverter.Convert(analyticsConfiguration.TrackingAvailability);

                CoreModulesMediator.Analytics.Initialize(appKey, logLevel, currentLevel, userId, applicationVersion, trackingAvailability);
            }
            else CoreModulesMediator.Analytics.Initialize(appKey);
        }

        /// <summary>
        /// Bridges core A/B-test callbacks to the wrapper listener; when the listener is null
        /// nothing is assigned and ToInit is left as it was, so earlier callbacks are not
        /// overwritten.
        /// </summary>
        private static void SetupABConfigListener(IDTDRemoteConfigListener abConfigListener)
        {
            if (abConfigListener != null)
            {
                // Maps the core receive result to the wrapper enum; any value other than Success,
                // Failure and Empty is reported as Failure.
                CoreModulesMediator.ABTests.OnRemoteConfigReceive = (result) =>
                {
                    DTDRemoteConfigReceiveResult deviceResult;
                    switch (result)
                    {
                        case ERemoteConfigReceiveResult.Success:
                            deviceResult = DTDRemoteConfigReceiveResult.Success;
                            break;
                        case ERemoteConfigReceiveResult.Failure:
                            deviceResult = DTDRemoteConfigReceiveResult.Failure;
                            break;
                        case ERemoteConfigReceiveResult.Empty:
                            deviceResult = DTDRemoteConfigReceiveResult.Empty;
                            break;
                        default:
                            deviceResult = DTDRemoteConfigReceiveResult.Failure;
                            break;
                    }
                    abConfigListener.OnReceived(deviceResult);
                };
                CoreModulesMediator.ABTests.OnRemoteConfigPrepare = () => abConfigListener.OnPrepareToChange();
                // Only Success maps to Success and every other change result becomes Failure; the
                // error object is passed as its ToString text, or null when absent.
                CoreModulesMediator.ABTests.OnRemoteConfigChange = (result, error) =>
                {
                    DTDRemoteConfigChangeResult deviceResult;
                    switch (result)
                    {
                        case ERemoteConfigChangeResult.Success:
                            deviceResult = DTDRemoteConfigChangeResult.Success;
                            break;
                        default:
                            deviceResult = DTDRemoteConfigChangeResult.Failure;
                            break;
                    }
                    abConfigListener.OnChanged(deviceResult, error?.ToString());
                };
                // Set only after all three callbacks have been assigned.
                CoreModulesMediator.ABTests.ToInit = true;
            }
        }

        /// <summary>
        /// Goes to the mediator itself rather than to the Analytics module.
        /// </summary>
        public static void Deinitialize()
        {
            CoreModulesMediator.Deinitialize();
        }

        #endregion

        #region Analytics events

        public static void StartActivity()
        {
            CoreModulesMediator.Analytics.StartActivity();
        }

        public static void StopActivity()
        {
            CoreModulesMediator.Analytics.StopActivity();
        }

        public static void SendBufferedEvents()
        {
            CoreModulesMediator.Analytics.SendBufferedEvents();
        }

        public static void CustomEvent(string eventName)
        {
            CoreModulesMediator.Analytics.CustomEvent(eventName, new Dictionary<string, object>());
        }

        /// <summary>
        /// The clone re-validates each key, and its dictionary is what the core receives, so later
        /// Add calls on the caller's object do not change the sent event. Null parameters send an
        /// empty dictionary.
        /// </summary>
        public static void CustomEvent(string eventName, DTDCustomEventParameters parameters)
        {
            if (parameters != null)
            {
                var clonedParameters = parameters.Clone();
                CoreModulesMediator.Analytics.CustomEvent(eventName, clonedParameters.GetParameters());
            }
            else CoreModulesMediator.Analytics.CustomEvent(eventName, new Dictionary<string, object>());
        }

        /// <summary>
        /// A fresh DTDStartProgressionEventParameters supplies whatever Difficulty and Source it
        /// starts with.
        /// </summary>
        public static void StartProgressionEvent(string eventName)
        {
            var parameters = new DTDStartProgressionEventParameters();
            CoreModulesMediator.Analytics.StartProgressionEvent(eventName, parameters.Difficulty, parameters.Source);
        }

        public static void StartProgressionEvent(string eventName, DTDStartProgressionEventParameters parameters)
        {
            // Cloning keeps the caller's object out of the call; null is replaced by default
            // parameters, which makes this equal to the one-argument overload.
            parameters = parameters?.Clone() ?? new DTDStartProgressionEventParameters();
            CoreModulesMediator.Analytics.StartProgressionEvent(eventName, parameters.Difficulty, parameters.Source);
        }

        /// <summary>
        /// Default parameters mean SuccessfulCompletion false, Duration 0 and null Spent and
        /// Earned, which GetSpent and GetEarned turn into empty dictionaries.
        /// </summary>
        public static void FinishProgressionEvent(string eventName)
        {
            var parameters = new DTDFinishProgressionEventParameters();
            CoreModulesMediator.Analytics.FinishProgressionEvent(eventName, parameters.SuccessfulCompletion, parameters.Duration, parameters.GetSpent(), parameters.GetEarned());
        }

        public static void FinishProgressionEvent(string eventName, DTDFinishProgressionEventParameters parameters)
        {
            // Clone already replaces a null Spent or Earned with an empty dictionary, and GetSpent
            // and GetEarned copy the maps once more before the core gets them.
            parameters = parameters?.Clone() ?? new DTDFinishProgressionEventParameters();
            CoreModulesMediator.Analytics.FinishProgressionEvent(eventName, parameters.SuccessfulCompletion, parameters.Duration, parameters.GetSpent(), parameters.GetEarned());
        }

        public static void VirtualCurrencyPayment(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            CoreModulesMediator.Analytics.VirtualCurrencyPayment(purchaseId, purchaseType, purchaseAmount, purchasePrice, purchaseCurrency);
        }

        public static void VirtualCurrencyPayment(string purchaseId, string purchaseType, int purchaseAmount, IDictionary<string, int> resources)
        {
            // The resources are copied into a new Dictionary so the core does not hold the
            // caller's map; null yields an empty one.
            var resourcesDict = (resources != null) ? new Dictionary<string, int>(resources) : new Dictionary<string, int>();
            CoreModulesMediator.Analytics.VirtualCurrencyPayment(purchaseId, purchaseType, purchaseAmount, resourcesDict);
        }

        public static void CurrencyAccrual(string currencyName, int currencyAmount, string source, DTDAccrualType accrualType)
        {
            // The core takes its arguments in a different order: type, source, name, amount.
            var type = CoreConverter.Convert(accrualType);
            CoreModulesMediator.Analytics.CurrencyAccrual(type, source, currencyName, currencyAmount);
        }

        public static void Tutorial(int step)
        {
            CoreModulesMediator.Analytics.Tutorial(step);
        }

        public static void LevelUp(int level)
        {
            // No resources means an empty dictionary rather than null.
            CoreModulesMediator.Analytics.LevelUp(level, new Dictionary<string, long>());
        }

        public static void LevelUp(int level, IDictionary<string, long> resources)
        {
            var resourcesDict = (resources != null) ? new Dictionary<string, long>(resources) : new Dictionary<string, long>();
            CoreModulesMediator.Analytics.LevelUp(level, resourcesDict);
        }

        public static void CurrentBalance(IDictionary<string, long> balance)
        {
            var balanceDict = (balance != null) ? new Dictionary<string, long>(balance) : new Dictionary<string, long>();
            CoreModulesMediator.Analytics.CurrentBalance(balanceDict);
        }

        public static void RealCurrencyPayment(string orderId, double price, string productId, string currencyCode)
        {
            CoreModulesMediator.Analytics.RealCurrencyPayment(orderId, price, productId, currencyCode);
        }

        public static void SocialNetworkConnect(DTDSocialNetwork socialNetwork)
        {
            // A null network sends a null name instead of throwing.
            CoreModulesMediator.Analytics.SocialNetworkConnect(socialNetwork?.Name);
        }

        public static void SocialNetworkPost(DTDSocialNetwork socialNetwork, string reason)
        {
            CoreModulesMediator.Analytics.SocialNetworkPost(socialNetwork?.Name, reason);
        }

        public static void Referrer(IDictionary<DTDReferralProperty, string> referrer)
        {
            // The map is copied first and then converted by CoreConverter to the core's key type;
            // null becomes an empty map.
            var referrerDict = CoreConverter.Convert((referrer != null) ? new Dictionary<DTDReferralProperty, string>(referrer) : new Dictionary<DTDReferralProperty, string>());
            CoreModulesMediator.Analytics.Referrer(referrerDict);
        }

        public static void AdImpression(string network, double revenue, string placement, string unit)
        {
            CoreModulesMediator.Analytics.AdImpression(network, revenue, placement, unit);
        }

        #endregion
    }
}

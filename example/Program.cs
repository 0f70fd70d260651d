/*
 * Runs a console example of the wrapper against the server address given as the first argument, or
 * a local one. It sets the log handler, server address, id listener, completion callback and
 * remote config defaults first, then starts with an A/B listener and waits on a
 * TaskCompletionSource that only the completion callback fills. After that it records a session
 * with a level-up, a custom event, a payment and a user card value, asks for the buffered events
 * to be sent, prints the stored ids, level and one remote config value, and shuts the SDK down.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LansaVan.Analytics.UnityWrapper.Windows;

namespace LansaVan.Analytics.UnityWrapper.Windows.Example
{
    /// <summary>
    /// The game's part: starts the SDK against the server at the address given, records a few
    /// events and a user card value, sends them and prints what the SDK holds.
    /// </summary>
    internal static class Program
    {
        private static async Task Main(string[] args)
        {
            var serverUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:5310/";
            // Main cannot continue past the await below until the completion callback sets this
            // result.
            var started = new TaskCompletionSource<bool>();

            DTDAnalytics.SetLogMessageEventHandler((level, sender, message) => Console.WriteLine("SDK {0}: {1}", level, message));
            DTDAnalytics.SetTestCustomUrl(serverUrl);
            DTDAnalytics.SetIdentifiersListener(id => Console.WriteLine("Server id: " + id));
            // If the SDK never calls this callback, the await of started.Task never returns and
            // the example hangs.
            DTDAnalytics.SetInitializationCompleteCallback(() => started.SetResult(true));
            DTDRemoteConfig.Defaults = new Dictionary<string, object> { { "difficulty", "normal" }, { "coins", 100L } };
            var configuration = new DTDAnalyticsConfiguration { UserId = "player-1", LogLevel = DTDLogLevel.Warning };
            DTDAnalytics.InitializeWithAbTest("example-app-key", configuration, new RemoteConfigListener());
            // Everything below runs only after the SDK reports that its start has finished.
            await started.Task;

            DTDAnalytics.StartActivity();
            DTDAnalytics.LevelUp(2);
            var parameters = new DTDCustomEventParameters();
            parameters.Add("boss", "dragon");
            parameters.Add("seconds", 42L);
            DTDAnalytics.CustomEvent("bossDefeated", parameters);
            DTDAnalytics.RealCurrencyPayment("order-1", 0.99, "gems", "USD");
            DTDUserCard.Set("nickname", "Hero");
            DTDAnalytics.StopActivity();
            DTDAnalytics.SendBufferedEvents();

            Console.WriteLine("Device id: " + await DTDAnalytics.GetDeviceId());
            Console.WriteLine("User id: " + await DTDAnalytics.GetUserId());
            Console.WriteLine("Level: " + await DTDAnalytics.GetCurrentLevel());
            Console.WriteLine("Remote config difficulty: " + DTDRemoteConfig.Config["difficulty"]);
            DTDAnalytics.Deinitialize();
        }

        private sealed class RemoteConfigListener : IDTDRemoteConfigListener
        {
            public void OnReceived(DTDRemoteConfigReceiveResult result)
            {
                Console.WriteLine("Remote config received: " + result);
            }

            public void OnPrepareToChange()
            {
            }

            public void OnChanged(DTDRemoteConfigChangeResult result, string error)
            {
                Console.WriteLine("Remote config changed: " + result + " " + error);
                // A failed change leaves ApplyConfig uncalled, so the values just received are not
                // applied.
                if (result == DTDRemoteConfigChangeResult.Success)
                {
                    DTDRemoteConfig.ApplyConfig();
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LansaVan.Analytics.UnityWrapper.Windows.Dependencies;
using LansaVan.Core.External;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LansaVan.Analytics.UnityWrapper.Windows.Tests
{
    /// <summary>
    /// Each test has an app key of its own, the SDK's messages, and the server stand-in, which all
    /// tests share; it stops the SDK when it ends.
    /// </summary>
    public abstract class SdkTest : IDisposable
    {
        protected static readonly AnalyticsServer Server = new AnalyticsServer(FreePort(), "abtest.json");

        protected readonly string AppKey = "test-" + Guid.NewGuid().ToString("N");
        private protected readonly List<(DTDLogLevel Level, string Message)> Logs = new List<(DTDLogLevel, string)>();

        static SdkTest()
        {
            // Loaded as a console game loads it, on a thread with no synchronization context, so
            // the SDK calls the game in place.
            Task.Run(DependenciesLoader.EnsureLoaded).Wait();
        }

        protected SdkTest()
        {
            DTDAnalytics.SetLogMessageEventHandler((level, sender, message) =>
            {
                lock (Logs) Logs.Add((level, message));
            });
            DTDAnalytics.LogLevel = DTDLogLevel.Error;
            DTDAnalytics.SetTestCustomUrl(Server.Url);
        }

        public void Dispose()
        {
            DTDAnalytics.Deinitialize();
            DTDAnalytics.SetTestProxyUrl(null);
            DTDAnalytics.SetInitializationCompleteCallback(null);
            DTDAnalytics.SetIdentifiersListener(null);
            CoreModulesMediator.ABTests.ToInit = false;
            DTDAnalytics.GetDeviceId().Wait();
        }

        private protected bool Logged(DTDLogLevel level, string text)
        {
            lock (Logs) return Logs.Any(log => log.Level == level && log.Message.Contains(text));
        }

        /// <summary>
        /// Starts the SDK with this test's app key and waits until the start is done.
        /// </summary>
        private protected async Task<string> Start(DTDAnalyticsConfiguration configuration = null)
        {
            DTDAnalytics.Initialize(AppKey, configuration);
            return await DTDAnalytics.GetDeviceId();
        }

        protected async Task Restart()
        {
            DTDAnalytics.Deinitialize();
            await Start();
        }

        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}

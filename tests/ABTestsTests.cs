/*
 * xUnit tests of the remote config flow with an A/B test listener. Each case restarts the SDK
 * through StartWithAbTest with chosen defaults and takes the listener's callbacks as strings, in
 * order. It checks them together with the values and sources in DTDRemoteConfig.Config. The
 * waiting times are static settings, so the case that zeroes them restores them in a finally
 * block.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace LansaVan.Analytics.UnityWrapper.Windows.Tests
{
    public class ABTestsTests : SdkTest
    {
        /// <summary>
        /// The callbacks of a change that succeeds all the way, in their order.
        /// </summary>
        private static readonly string[] Changed = { "received Success", "prepare", "changed Success" };

        private readonly Dictionary<string, object> defaults = new Dictionary<string, object> { { "difficulty", "normal" }, { "coins", 100L }, { "music", true } };

        [Fact]
        public async Task Experiment_is_received_applied_over_the_defaults_and_reset()
        {
            Assert.Equal(Changed, await StartWithAbTest(defaults));
            DTDRemoteConfig.ApplyConfig();
            var config = DTDRemoteConfig.Config;
            // Keys the experiment sets read as Remote; music keeps its default value with Source
            // Defaults.
            Assert.Equal(("hard", DTDRemoteConfigSource.Remote), (config["difficulty"].StringValue, config["difficulty"].Source));
            Assert.Equal((250, DTDRemoteConfigSource.Remote), (config["coins"].Int32Value, config["coins"].Source));
            Assert.Equal((true, DTDRemoteConfigSource.Defaults), (config["music"].BoolValue, config["music"].Source));
            Assert.False(config.HasKey("newFeature"));

            DTDRemoteConfig.ResetConfig();
            Assert.Equal(("normal", DTDRemoteConfigSource.Defaults), (DTDRemoteConfig.Config["difficulty"].StringValue, DTDRemoteConfig.Config["difficulty"].Source));
        }

        [Fact]
        public async Task No_experiment_a_server_down_and_slow_answers_end_the_flow_with_their_results()
        {
            // With defaults the experiment doesn't cover, the flow ends at received Empty.
            Assert.Equal(new[] { "received Empty" }, await StartWithAbTest(new Dictionary<string, object> { { "volume", 5L } }));
            try
            {
                // A zero wait ends the first stage at once: received Failure and nothing after it.
                DTDRemoteConfig.RemoteConfigWaiting = 0;
                Assert.Equal(new[] { "received Failure" }, await StartWithAbTest(defaults));
                DTDRemoteConfig.RemoteConfigWaiting = 10;
                // The first stage now succeeds, but the second gets no time, so the change fails
                // after prepare.
                DTDRemoteConfig.GroupDefinitionWaiting = 0;
                Assert.Equal(new[] { "received Success", "prepare", "changed Failure with an error" }, await StartWithAbTest(defaults));
            }
            finally
            {
                DTDRemoteConfig.RemoteConfigWaiting = 10;
                DTDRemoteConfig.GroupDefinitionWaiting = 10;
            }
            // A port from FreePort, where no server is expected, makes the request fail.
            DTDAnalytics.SetTestCustomUrl("http://127.0.0.1:" + FreePort() + "/");
            Assert.Equal(new[] { "received Failure" }, await StartWithAbTest(defaults));
        }

        [Fact]
        public async Task Cached_experiment_serves_the_next_starts_without_the_server_until_reset()
        {
            await StartWithAbTest(defaults);
            DTDRemoteConfig.CacheTestExperiment();
            DTDAnalytics.SetTestCustomUrl("http://127.0.0.1:" + FreePort() + "/");
            // With the experiment cached, the start still reaches Changed and the remote values
            // even though the server can't be reached.
            Assert.Equal(Changed, await StartWithAbTest(defaults));
            DTDRemoteConfig.ApplyConfig();
            Assert.Equal("hard", DTDRemoteConfig.Config["difficulty"].StringValue);

            DTDRemoteConfig.ResetConfig();
            // After ResetConfig the cache no longer serves, so the unreachable server gives
            // received Failure.
            Assert.Equal(new[] { "received Failure" }, await StartWithAbTest(defaults));
        }

        [Fact]
        public void Null_defaults_keep_the_earlier_ones_and_a_missing_key_reads_empty()
        {
            DTDRemoteConfig.Defaults = new Dictionary<string, object> { { "speed", 1.5 } };
            // Null is ignored, and the 1.5 set just before is kept.
            DTDRemoteConfig.Defaults = null;
            Assert.Equal(1.5, DTDRemoteConfig.Config["speed"].DoubleValue);
            var missing = DTDRemoteConfig.Config["absent"];
            // An absent key doesn't throw; it reads as empty with Source Empty.
            Assert.Equal(("", DTDRemoteConfigSource.Empty), (missing.StringValue, missing.Source));
        }

        /// <summary>
        /// Starts again with these defaults and an A/B test listener; returns what the listener was told.
        /// </summary>
        private async Task<List<string>> StartWithAbTest(IDictionary<string, object> defaults)
        {
            DTDAnalytics.Deinitialize();
            DTDRemoteConfig.Defaults = defaults;
            var listener = new Listener();
            DTDAnalytics.InitializeWithAbTest(AppKey, listener);
            // The test takes the completed GetDeviceId as the point by which the listener's calls
            // have arrived.
            await DTDAnalytics.GetDeviceId();
            return listener.Calls;
        }

        private sealed class Listener : IDTDRemoteConfigListener
        {
            public readonly List<string> Calls = new List<string>();

            public void OnReceived(DTDRemoteConfigReceiveResult result)
            {
                Calls.Add("received " + result);
            }

            public void OnPrepareToChange()
            {
                Calls.Add("prepare");
            }

            public void OnChanged(DTDRemoteConfigChangeResult result, string error)
            {
                // The error text is reduced to a flag, so assertions don't depend on its wording.
                Calls.Add("changed " + result + (error == null ? "" : " with an error"));
            }
        }
    }
}

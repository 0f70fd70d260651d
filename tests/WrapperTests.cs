/*
 * Checks the Windows wrapper's pieces on their own. Each bound interface resolves to a single
 * shared instance. Log messages are filtered by level and sent to the handler, or to the console
 * when no handler is set. Custom event parameters refuse bad and excess keys, and remote config
 * values convert on each read.
 */
using System;
using System.IO;
using System.Linq;
using LansaVan.Analytics.Unity;
using LansaVan.Analytics.UnityWrapper.Windows.Dependencies;
using LansaVan.Core.External.Dependencies.Database;
using LansaVan.Core.External.Dependencies.Providers;
using LansaVan.Core.External.Dependencies.Settings;
using LansaVan.Core.External.Resources;
using LansaVan.Core.External.Tools.Dispatcher;
using LansaVan.Core.External.Tools.Inject;
using LansaVan.Core.Internal.Managers;
using LansaVan.Core.Internal.Migrations;
using LansaVan.Core.Internal.Networks;
using LansaVan.Core.Internal.Parameters;
using Xunit;

namespace LansaVan.Analytics.UnityWrapper.Windows.Tests
{
    public class WrapperTests : SdkTest
    {
        [Fact]
        public void Every_bound_interface_resolves_to_one_shared_instance()
        {
            DependenciesLoader.EnsureLoaded();
            var types = new[]
            {
                typeof(IHttpTransportClient), typeof(ISdkMigrationReader), typeof(ILifecycleProvider), typeof(IDeviceProvider),
                typeof(IDisplayProvider), typeof(IStorageSettings), typeof(IDatabase), typeof(ICoppaManager),
                typeof(IUnityMigrationDataParser), typeof(IMainThreadDispatcher)
            };
            // Each type is resolved twice and must return the same reference.
            Assert.All(types, type => Assert.Same(CoreInjectKernel.Kernel.Get(type), CoreInjectKernel.Kernel.Get(type)));
        }

        [Fact]
        public void Logging_passes_the_messages_within_the_level_to_the_handler_or_the_console()
        {
            // At Debug, TestLogs emits Error, Warning, Info and Debug. At Warning only Error and
            // Warning pass, and at No nothing does, giving the six expected levels.
            DTDAnalytics.LogLevel = DTDLogLevel.Debug;
            DTDAnalytics.TestLogs();
            DTDAnalytics.LogLevel = DTDLogLevel.Warning;
            DTDAnalytics.TestLogs();
            DTDAnalytics.LogLevel = DTDLogLevel.No;
            DTDAnalytics.TestLogs();
            Assert.Equal(DTDLogLevel.No, DTDAnalytics.LogLevel);
            var expected = new[] { DTDLogLevel.Error, DTDLogLevel.Warning, DTDLogLevel.Info, DTDLogLevel.Debug, DTDLogLevel.Error, DTDLogLevel.Warning };
            Assert.Equal(expected, Logs.Select(log => log.Level));

            DTDAnalytics.LogLevel = DTDLogLevel.Error;
            // With the handler removed, messages go to Console.Out, which is redirected to a
            // StringWriter and restored in finally even if TestLogs throws.
            DTDAnalytics.SetLogMessageEventHandler(null);
            var console = new StringWriter();
            var standardOutput = Console.Out;
            Console.SetOut(console);
            try
            {
                DTDAnalytics.TestLogs();
            }
            finally
            {
                Console.SetOut(standardOutput);
            }
            Assert.Contains("ERROR level", console.ToString());
            Assert.DoesNotContain("WARNING level", console.ToString());
        }

        [Fact]
        public void Custom_event_parameters_refuse_bad_keys_and_new_keys_past_the_limit_but_not_updates()
        {
            var parameters = new DTDCustomEventParameters();
            parameters.Add("flag", true);
            parameters.Add("count", 3L);
            parameters.Add("ratio", 0.5);
            parameters.Add("name", "Hero");
            // A null key and an empty key are each refused with their own error.
            parameters.Add(null, 1L);
            parameters.Add("", 1L);
            Assert.True(Logged(DTDLogLevel.Error, ErrorLogs.KeyCannotBeNull()));
            Assert.True(Logged(DTDLogLevel.Error, ErrorLogs.KeyCannotBeEmpty()));

            // Four keys are already stored, so the loop starts at 4 and fills exactly up to the
            // limit.
            for (var i = 4; i < RestrictionParameters.CustomEventParametersMaxCount; i++)
            {
                parameters.Add("key" + i, (long)i);
            }
            parameters.Add("one too many", 1L);
            // At the limit a new key is refused, but an existing key is still updated from 3 to 4,
            // and the limit error is logged only once.
            parameters.Add("count", 4L);

            var stored = parameters.GetAllParameters();
            Assert.Equal(RestrictionParameters.CustomEventParametersMaxCount, stored.Count);
            Assert.False(stored.ContainsKey("one too many"));
            Assert.Equal(new object[] { true, 4L, 0.5, "Hero" }, new[] { "flag", "count", "ratio", "name" }.Select(key => stored[key]));
            Assert.Single(Logs, log => log.Message == ErrorLogs.CustomEventParametersLimitIsReached(RestrictionParameters.CustomEventParametersMaxCount));
        }

        [Fact]
        public void Remote_config_values_convert_on_each_read()
        {
            var fraction = new DTDRemoteConfigValue(2.5, DTDRemoteConfigSource.Remote);
            // The double 2.5 truncates to 2 for integer reads, and any nonzero number reads as
            // true.
            Assert.Equal((short)2, fraction.Int16Value);
            Assert.Equal(2, fraction.Int32Value);
            Assert.Equal(2.5f, fraction.FloatValue);
            Assert.True(fraction.BoolValue);

            var text = new DTDRemoteConfigValue("12", DTDRemoteConfigSource.Remote);
            Assert.Equal(12L, text.Int64Value);
            Assert.Equal(12.0, text.DoubleValue);
            // A numeric string parses for number reads but reads as false for BoolValue.
            Assert.False(text.BoolValue);
            // A string too large for Int16 reads as 0, while the long 40000 below throws
            // OverflowException.
            Assert.Equal((short)0, new DTDRemoteConfigValue("40000", DTDRemoteConfigSource.Remote).Int16Value);

            var flag = new DTDRemoteConfigValue(true, DTDRemoteConfigSource.Defaults);
            Assert.Equal(1L, flag.Int64Value);
            // true reads as 1, and StringValue is bool's own ToString text.
            Assert.Equal(true.ToString(), flag.StringValue);

            var other = new DTDRemoteConfigValue(new object(), DTDRemoteConfigSource.Defaults);
            // A value of an unsupported type gives a null string and 0 for numbers.
            Assert.Null(other.StringValue);
            Assert.Equal(0, other.Int32Value);

            Assert.Throws<OverflowException>(() => new DTDRemoteConfigValue(40000L, DTDRemoteConfigSource.Remote).Int16Value);
        }
    }
}

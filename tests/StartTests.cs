/*
 * Checks how the SDK starts. It covers refusing an empty app key, calling the completion callback
 * once per successful start, keeping configuration, device id and properties across restarts,
 * replacing user ids, default and stored tracking, and taking an older SDK's data on first start.
 * Restarts go through Deinitialize then Start. StartWithMigration writes the older data as
 * migrationData.json into a fresh per-key folder before Initialize.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace LansaVan.Analytics.UnityWrapper.Windows.Tests
{
    public class StartTests : SdkTest
    {
        [Fact]
        public async Task Initialize_starts_once_with_a_key_and_Deinitialize_lets_it_start_again()
        {
            var completed = 0;
            DTDAnalytics.SetInitializationCompleteCallback(() => completed++);
            // An empty key fails to start. The following SetUserId is dropped with a "not
            // initialized" error, and the callback does not run.
            DTDAnalytics.Initialize("");
            DTDAnalytics.SetUserId("dropped");
            Assert.Null(await DTDAnalytics.GetUserId());
            Assert.True(Logged(DTDLogLevel.Error, "app key"));
            Assert.True(Logged(DTDLogLevel.Error, "not initialized"));
            Assert.Equal(0, completed);

            await Start();
            // Each successful start runs the callback once, so the count reaches 1, then 2 after
            // Restart.
            Assert.Equal(1, completed);
            await Restart();
            Assert.Equal(2, completed);
        }

        [Fact]
        public async Task Configuration_values_are_what_the_getters_return_after_the_start()
        {
            await Start(new DTDAnalyticsConfiguration
            {
                UserId = "player",
                CurrentLevel = 4,
                ApplicationVersion = "2.0",
                TrackingAvailability = DTDTrackingStatus.Disable,
                LogLevel = DTDLogLevel.Info
            });
            DTDAnalytics.Deinitialize();
            // This second start sets only UserId. Level 4, version "2.0", disabled tracking and
            // log level Info still come back from the first start.
            await Start(new DTDAnalyticsConfiguration { UserId = "other" });

            Assert.Equal("other", await DTDAnalytics.GetUserId());
            Assert.Equal(4, await DTDAnalytics.GetCurrentLevel());
            Assert.Equal("2.0", await DTDAnalytics.GetApplicationVersion());
            Assert.False(await DTDAnalytics.GetTrackingAvailability());
            Assert.Equal(DTDLogLevel.Info, DTDAnalytics.LogLevel);
        }

        [Fact]
        public async Task Device_id_and_the_sdk_properties_are_kept()
        {
            var deviceId = await Start();
            // The device id is a GUID string.
            Assert.True(Guid.TryParse(deviceId, out _));
            Assert.True(File.Exists(Path.Combine(DTDAnalytics.SdkFolderPath, "lansavan.db")));
            // The latest init request for this device reports deviceType "Desktop".
            var init = Server.Received("init").Last(body => (string)body["deviceId"] == deviceId);
            Assert.Equal("Desktop", (string)init["device"]["deviceType"]);
            DTDAnalytics.SetApplicationVersion("3.1");
            DTDAnalytics.SetSdkVersion("2.0.0");
            // SetSdkVersion changes what GetSdkVersion returns right away.
            Assert.Equal("2.0.0", DTDAnalytics.GetSdkVersion());
            DTDAnalytics.SetSdkVersion("1.0.0");

            await Restart();
            // After Restart the device id and the application version set before it are unchanged.
            Assert.Equal(deviceId, await DTDAnalytics.GetDeviceId());
            Assert.Equal("3.1", await DTDAnalytics.GetApplicationVersion());
        }

        [Fact]
        public async Task User_id_is_replaced_only_from_the_current_one()
        {
            await Start();
            DTDAnalytics.SetUserId("first");
            // The old id does not match the current one, so the replace is ignored.
            DTDAnalytics.ReplaceUserId("someone else", "second");
            Assert.Equal("first", await DTDAnalytics.GetUserId());
            DTDAnalytics.ReplaceUserId("first", "second");
            Assert.Equal("second", await DTDAnalytics.GetUserId());
        }

        [Fact]
        public async Task Current_level_is_set()
        {
            await Start();
            DTDAnalytics.SetCurrentLevel(12);
            Assert.Equal(12, await DTDAnalytics.GetCurrentLevel());
        }

        [Fact]
        public async Task Tracking_is_on_by_default_and_stored()
        {
            await Start();
            Assert.True(await DTDAnalytics.GetTrackingAvailability());
            DTDAnalytics.SetTrackingAvailability(false);
            await Restart();
            // Tracking turned off before Restart stays off afterwards.
            Assert.False(await DTDAnalytics.GetTrackingAvailability());
        }

        [Fact]
        public async Task First_start_takes_the_older_sdks_data_unless_its_version_is_excluded_or_it_does_not_parse()
        {
            const string data = "{\"sdkVersion\": \"0.9\", \"deviceId\": \"old-device\", \"userId\": \"old-user\", \"level\": 7}";
            // An older SDK's device id, user id and level are taken on first start.
            Assert.Equal("old-device", await StartWithMigration("taken", data));
            Assert.Equal("old-user", await DTDAnalytics.GetUserId());
            Assert.Equal(7, await DTDAnalytics.GetCurrentLevel());

            DTDAnalytics.SetExcludeMigrationVersion("0.9");
            // With the data's own sdkVersion "0.9" excluded, a new device id is issued instead.
            Assert.NotEqual("old-device", await StartWithMigration("excluded", data));
            DTDAnalytics.SetExcludeMigrationVersion(null);

            // Unparsable data still lets the start finish with a device id, and a
            // JsonReaderException error is logged.
            Assert.NotNull(await StartWithMigration("broken", "{ not json"));
            Assert.True(Logged(DTDLogLevel.Error, "JsonReaderException"));
        }

        private async Task<string> StartWithMigration(string name, string data)
        {
            DTDAnalytics.Deinitialize();
            // Each call uses a new app key, so every migration start finds its own empty folder
            // under persistentDataPath/lansavan.
            var appKey = AppKey + name;
            var folder = Path.Combine(UnityEngine.Application.persistentDataPath, "lansavan", appKey);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "migrationData.json"), data);
            DTDAnalytics.Initialize(appKey);
            return await DTDAnalytics.GetDeviceId();
        }
    }
}

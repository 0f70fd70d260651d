using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Stubs;
using Xunit;

namespace LansaVan.Analytics.UnityWrapper.Windows.Tests
{
    public class EventsTests : SdkTest
    {
        [Fact]
        public async Task Each_event_call_reaches_the_server_once_with_its_arguments()
        {
            var deviceId = await Start();
            // Tutorial(99) is called while tracking is off, and no step-99 event appears in the
            // expected list, so calls made while tracking is disabled are not recorded. Turning
            // tracking back on adds no event of its own.
            DTDAnalytics.SetTrackingAvailability(false);
            DTDAnalytics.Tutorial(99);
            DTDAnalytics.SetTrackingAvailability(true);
            var parameters = new DTDCustomEventParameters();
            parameters.Add("boss", "dragon");
            // Without parameters, a custom event still carries an empty 'parameters' object.
            DTDAnalytics.CustomEvent("plain");
            DTDAnalytics.CustomEvent("won", parameters);
            // The overload without parameters sends difficulty and source as null, not omitted.
            DTDAnalytics.StartProgressionEvent("cave");
            DTDAnalytics.StartProgressionEvent("cave", new DTDStartProgressionEventParameters { Difficulty = 3, Source = "map" });
            // Defaults are successfulCompletion false, duration 0 and empty spent and earned maps.
            DTDAnalytics.FinishProgressionEvent("cave");
            DTDAnalytics.FinishProgressionEvent("cave", new DTDFinishProgressionEventParameters { SuccessfulCompletion = true, Duration = 30, Spent = new Dictionary<string, long> { { "gold", 5 } } });
            DTDAnalytics.VirtualCurrencyPayment("sword", "weapon", 1, 100, "gold");
            // The resources overload sends a 'resources' map in place of purchasePrice and
            // purchaseCurrency.
            DTDAnalytics.VirtualCurrencyPayment("pack", "bundle", 2, new Dictionary<string, int> { { "gold", 50 } });
            // DTDAccrualType.Bought is written as the upper-case string 'BOUGHT'.
            DTDAnalytics.CurrencyAccrual("gold", 20, "quest", DTDAccrualType.Bought);
            DTDAnalytics.Tutorial(1);
            // Every later event carries the current level: events before this call show level 0,
            // this levelUp event already shows 2, and after LevelUp(3) the rest show 3.
            DTDAnalytics.LevelUp(2);
            DTDAnalytics.LevelUp(3, new Dictionary<string, long> { { "gold", 7 } });
            DTDAnalytics.CurrentBalance(new Dictionary<string, long> { { "gold", 70 } });
            DTDAnalytics.RealCurrencyPayment("order", 1.5, "gems", "USD");
            DTDAnalytics.SocialNetworkConnect(new DTDSocialNetwork("vk"));
            DTDAnalytics.SocialNetworkPost(new DTDSocialNetwork("vk"), "win");
            // The referral property key goes out upper-cased, as 'CAMPAIGN'.
            DTDAnalytics.Referrer(new Dictionary<DTDReferralProperty, string> { { DTDReferralProperty.Campaign, "spring" } });
            DTDAnalytics.AdImpression("network", 0.25, "menu", "banner");
            DTDAnalytics.StartActivity();
            DTDAnalytics.StopActivity();
            // Two sends in a row yield a single batch for this device, as Assert.Single below
            // shows, so a send with an empty buffer posts nothing.
            DTDAnalytics.SendBufferedEvents();
            DTDAnalytics.SendBufferedEvents();
            await DTDAnalytics.GetDeviceId();

            var events = Assert.Single(Sent(Server, deviceId));
            // Timestamps differ on each run, so each one must be present and is stripped before
            // comparing; JsonObject.Remove returns false when the key is missing, which fails the
            // assert.
            Assert.True(events.All(item => item["timestamp"] != null && item.Remove("timestamp")));
            // Only the final event, stopActivity, carries an extra 'length' field, and it is
            // removed so the text comparison can match.
            Assert.True(events[^1].Remove("length"));
            var expected = new[]
            {
                "{'code':'customEvent','level':0,'eventName':'plain','parameters':{}}",
                "{'code':'customEvent','level':0,'eventName':'won','parameters':{'boss':'dragon'}}",
                "{'code':'startProgressionEvent','level':0,'eventName':'cave','difficulty':null,'source':null}",
                "{'code':'startProgressionEvent','level':0,'eventName':'cave','difficulty':3,'source':'map'}",
                "{'code':'finishProgressionEvent','level':0,'eventName':'cave','successfulCompletion':false,'duration':0,'spent':{},'earned':{}}",
                "{'code':'finishProgressionEvent','level':0,'eventName':'cave','successfulCompletion':true,'duration':30,'spent':{'gold':5},'earned':{}}",
                "{'code':'virtualCurrencyPayment','level':0,'purchaseId':'sword','purchaseType':'weapon','purchaseAmount':1,'purchasePrice':100,'purchaseCurrency':'gold'}",
                "{'code':'virtualCurrencyPayment','level':0,'purchaseId':'pack','purchaseType':'bundle','purchaseAmount':2,'resources':{'gold':50}}",
                "{'code':'currencyAccrual','level':0,'accrualType':'BOUGHT','source':'quest','currencyName':'gold','currencyAmount':20}",
                "{'code':'tutorial','level':0,'step':1}",
                "{'code':'levelUp','level':2,'resources':{}}",
                "{'code':'levelUp','level':3,'resources':{'gold':7}}",
                "{'code':'currentBalance','level':3,'balance':{'gold':70}}",
                "{'code':'realCurrencyPayment','level':3,'orderId':'order','price':1.5,'productId':'gems','currencyCode':'USD'}",
                "{'code':'socialNetworkConnect','level':3,'socialNetwork':'vk'}",
                "{'code':'socialNetworkPost','level':3,'socialNetwork':'vk','reason':'win'}",
                "{'code':'referrer','level':3,'referrer':{'CAMPAIGN':'spring'}}",
                "{'code':'adImpression','level':3,'network':'network','revenue':0.25,'placement':'menu','unit':'banner'}",
                "{'code':'startActivity','level':3}",
                "{'code':'stopActivity','level':3}"
            };
            // ToJsonString writes double quotes, so they are swapped for single quotes to match
            // the expected literals. Property order matters because whole strings are compared.
            Assert.Equal(expected, events.Select(item => item.ToJsonString().Replace('"', '\'')));
        }

        [Fact]
        public async Task Events_stay_while_the_server_is_down_and_go_once_it_is_up()
        {
            var deviceId = await Start();
            // FreePort returns a port whose listener is already stopped, so nothing answers there
            // and the send fails.
            DTDAnalytics.SetTestCustomUrl("http://127.0.0.1:" + FreePort() + "/");
            DTDAnalytics.Tutorial(1);
            DTDAnalytics.SendBufferedEvents();
            await DTDAnalytics.GetDeviceId();
            // The error log shows the failed send kept its events.
            Assert.True(Logged(DTDLogLevel.Error, "stay for the next send"));

            DTDAnalytics.SetTestCustomUrl(Server.Url);
            DTDAnalytics.SendBufferedEvents();
            DTDAnalytics.SendBufferedEvents();
            await DTDAnalytics.GetDeviceId();
            // After pointing back at the live server, two sends deliver exactly one batch holding
            // only the kept step-1 event, so it is neither lost nor duplicated.
            var events = Assert.Single(Sent(Server, deviceId));
            Assert.Equal(1, (int)Assert.Single(events)["step"]);
        }

        [Fact]
        public async Task Identifiers_listener_gets_the_id_the_server_gave_each_device()
        {
            var ids = new List<long>();
            // The listener is registered before the first start, so it sees every start's id.
            DTDAnalytics.SetIdentifiersListener(id => ids.Add(id));
            await Start();
            DTDAnalytics.Deinitialize();
            // A different app key starts a separate device, which gets a new id.
            DTDAnalytics.Initialize("other " + AppKey);
            await DTDAnalytics.GetDeviceId();
            await Restart();

            // There are three callbacks: the first key, the other key, then the first key again
            // after Restart, which repeats the first id.
            Assert.Equal(3, ids.Count);
            Assert.NotEqual(ids[0], ids[1]);
            Assert.Equal(ids[0], ids[2]);
        }

        [Fact]
        public async Task Custom_url_decides_where_requests_go_and_the_proxy_url_carries_them()
        {
            string url = null;
            // Passing null restores the default url, which is https.
            DTDAnalytics.SetTestCustomUrl(null);
            DTDAnalytics.GetTestCustomUrl(result => url = result);
            Assert.StartsWith("https://", url);

            using var proxy = new AnalyticsServer(FreePort());
            // The custom url points at a dead port, so init can reach the server only through the
            // proxy.
            DTDAnalytics.SetTestCustomUrl("http://127.0.0.1:" + FreePort() + "/");
            DTDAnalytics.SetTestProxyUrl(proxy.Url);
            var deviceId = await Start();
            // The proxy received the init body for this start's device.
            Assert.Single(proxy.Received("init"), body => (string)body["deviceId"] == deviceId);
        }

        /// <summary>
        /// Returns one list per events request from the given device, each holding that request's
        /// 'events' array as JsonObjects in order.
        /// </summary>
        private static List<List<JsonObject>> Sent(AnalyticsServer server, string deviceId)
        {
            return server.Received("events")
                .Where(body => (string)body["deviceId"] == deviceId)
                .Select(body => body["events"].AsArray().Select(item => item.AsObject()).ToList())
                .ToList();
        }
    }
}

/*
 * Checks that user card values keep their types across a restart, and that Increment, Unset and
 * ClearUser change the local card. Each change also reaches the server as one 'userCard' event, in
 * call order.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace LansaVan.Analytics.UnityWrapper.Windows.Tests
{
    public class UserCardTests : SdkTest
    {
        [Fact]
        public async Task Card_values_are_read_back_after_a_new_start()
        {
            await Start();
            DTDUserCard.Set("flag", true);
            DTDUserCard.Set("count", 5L);
            DTDUserCard.Set("ratio", 0.5);
            DTDUserCard.Set("name", "Hero");
            // The cheater and tester flags read back under the keys "cheater" and "tester".
            DTDUserCard.SetCheater(true);
            DTDUserCard.SetTester(false);
            await Restart();

            var keys = new[] { "flag", "count", "ratio", "name", "cheater", "tester", "absent" };
            // A key never set reads as null.
            var values = await Task.WhenAll(keys.Select(DTDUserCard.Get));
            Assert.Equal(new object[] { true, 5L, 0.5, "Hero", true, false, null }, values);
        }

        [Fact]
        public async Task Increment_unset_and_clear_change_the_card_and_reach_the_server()
        {
            var deviceId = await Start();
            DTDUserCard.Set("count", 5L);
            DTDUserCard.Set("ratio", 0.5);
            DTDUserCard.Increment("count", 2L);
            DTDUserCard.Increment("ratio", 0.25);
            // Increments add to the stored value (5+2=7, 0.5+0.25=0.75), and a key with no value
            // starts from the increment, giving 3.
            DTDUserCard.Increment("new", 3L);
            Assert.Equal(new object[] { 7L, 0.75, 3L }, await Task.WhenAll(DTDUserCard.Get("count"), DTDUserCard.Get("ratio"), DTDUserCard.Get("new")));

            // Unset with no keys leaves the card unchanged and sends no event, which is why the
            // change list below has seven entries for eight calls.
            DTDUserCard.Unset();
            DTDUserCard.Unset("count", "ratio");
            Assert.Equal(new object[] { null, null, 3L }, await Task.WhenAll(DTDUserCard.Get("count"), DTDUserCard.Get("ratio"), DTDUserCard.Get("new")));
            DTDUserCard.ClearUser();
            Assert.Null(await DTDUserCard.Get("new"));

            DTDAnalytics.SendBufferedEvents();
            await DTDAnalytics.GetDeviceId();
            var events = Server.Received("events").Single(body => (string)body["deviceId"] == deviceId)["events"].AsArray();
            Assert.All(events, item => Assert.Equal("userCard", (string)item["code"]));
            var changes = new[] { "set count 5", "set ratio 0.5", "increment count 2", "increment ratio 0.25", "increment new 3", "unset  ", "clear  " };
            // Null key and value fields interpolate as empty text, giving "unset  " and "clear  ".
            Assert.Equal(changes, events.Select(item => $"{item["action"]} {item["key"]} {item["value"]}"));
            // events[5] is Unset("count", "ratio"), and its keys are sent as an array.
            Assert.Equal("[\"count\",\"ratio\"]", events[5]["keys"].ToJsonString());
        }
    }
}

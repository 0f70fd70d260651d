/*
 * Keeps the user card as one JSON object, saved as text under CoreContext.UserCardKey. Every
 * change runs as a single queued item through Change: it loads the card, applies the edit, saves
 * the card, then writes a userCard event built from the caller's anonymous object. Get reads on
 * the same queue, so it sees every change queued before it. Before the start, changes are dropped
 * and Get yields null.
 */
using System;
using System.Threading.Tasks;
using LansaVan.Core.External.Tools;
using LansaVan.Core.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LansaVan.Core.External.Modules.UserCard
{
    /// <summary>
    /// The user's card, kept in the database; each change is also recorded as a userCard event.
    /// </summary>
    internal sealed class UserCardModule
    {
        private readonly CoreContext context;

        public UserCardModule(CoreContext context)
        {
            Ensure.ArgumentNotNull(context, "context");

            this.context = context;
        }

        public void Set(string key, bool value)
        {
            // The anonymous object's fields become the event's fields, for example action set, key
            // tester, value true.
            Change(card => card[key] = value, new { action = "set", key, value });
        }

        public void Set(string key, long value)
        {
            Change(card => card[key] = value, new { action = "set", key, value });
        }

        public void Set(string key, double value)
        {
            Change(card => card[key] = value, new { action = "set", key, value });
        }

        public void Set(string key, string value)
        {
            Change(card => card[key] = value, new { action = "set", key, value });
        }

        /// <summary>
        /// The stored bool, long, double or string; null when the key is absent.
        /// </summary>
        public Task<object> Get(string key)
        {
            return context.Query(() => (LoadCard()[key] as JValue)?.Value);
        }

        public void Unset(string[] keys)
        {
            // An empty list queues nothing, so there is no save and no event.
            if (keys.Length == 0)
            {
                return;
            }
            Change(card =>
            {
                foreach (var key in keys)
                {
                    card.Remove(key);
                }
            }, new { action = "unset", keys });
        }

        /// <summary>
        /// Adds to the stored number, an absent key counting as 0; a stored double stays a double.
        /// </summary>
        public void Increment(string key, long value)
        {
            Change(card =>
            {
                var stored = card[key];
                // Trace: a stored 2.5 plus 3 gives 5.5 as a double, a stored 4 plus 3 gives 7, and
                // an absent key plus 3 gives 3. A stored value that can't be converted throws
                // before the save, so the card and the events stay unchanged.
                card[key] = stored != null && stored.Type == JTokenType.Float ? new JValue((double)stored + value) : new JValue(((long?)stored ?? 0) + value);
            }, new { action = "increment", key, value });
        }

        public void Increment(string key, double value)
        {
            // A stored long becomes a double here: 4 plus 0.5 stores 4.5, and 4 plus 1.0 stores
            // 5.0.
            Change(card => card[key] = ((double?)card[key] ?? 0) + value, new { action = "increment", key, value });
        }

        public void ClearUser()
        {
            // The card is then saved as an empty object rather than removed.
            Change(card => card.RemoveAll(), new { action = "clear" });
        }

        private JObject LoadCard()
        {
            var stored = context.GetValue(CoreContext.UserCardKey);
            return stored == null ? new JObject() : JObject.Parse(stored);
        }

        private void Change(Action<JObject> change, object userCardEvent)
        {
            context.Execute(() =>
            {
                var card = LoadCard();
                change(card);
                context.SetValue(CoreContext.UserCardKey, card.ToString(Formatting.None));
                context.WriteEvent("userCard", userCardEvent);
            });
        }
    }
}

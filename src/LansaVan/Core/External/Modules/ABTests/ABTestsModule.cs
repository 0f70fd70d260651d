/*
 * Runs the remote config's A/B flow during the start and holds the experiment's values. Run first
 * looks for a cached experiment. Without one, it posts the default keys to remoteconfig and, if
 * keys come back, posts them to group to get their values. The values only become pending:
 * ApplyConfig is what turns them into RemoteParams, CacheTestExperiment stores them for later
 * starts, and ResetConfig clears everything. The game hears of each stage through the receive,
 * prepare and change callbacks handed to the context's Dispatch, and sync guards pending and
 * remoteParams across threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LansaVan.Core.External.Tools;
using LansaVan.Core.Internal;
using LansaVan.Core.Internal.Logs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LansaVan.Core.External.Modules.ABTests
{
    /// <summary>
    /// Asks the server for an experiment on the remote config's defaults at the start, and keeps
    /// its values until ApplyConfig makes them the remote parameters.
    /// </summary>
    internal sealed class ABTestsModule
    {
        private readonly CoreContext context;
        private readonly object sync = new object();
        /// <summary>
        /// Values from the last successful Run; null before any Run succeeds and again after
        /// ResetConfig.
        /// </summary>
        private IDictionary<string, object> pending;
        /// <summary>
        /// Starts as an empty dictionary and is only ever replaced by a non-null one, so
        /// RemoteParams never returns null.
        /// </summary>
        private IDictionary<string, object> remoteParams = new Dictionary<string, object>();

        public ABTestsModule(CoreContext context)
        {
            Ensure.ArgumentNotNull(context, "context");

            this.context = context;
        }

        /// <summary>
        /// Set when the game starts with an A/B test listener: the start then runs the A/B flow.
        /// </summary>
        public bool ToInit { get; set; }

        /// <summary>
        /// Only the keys are sent to the server; a null dictionary sends an empty list.
        /// </summary>
        public IDictionary<string, object> DefaultParams { get; set; }

        /// <summary>
        /// The most seconds the start waits for the experiment's keys.
        /// </summary>
        public double RemoteConfigWaiting { get; set; } = 10;

        /// <summary>
        /// The most seconds the start waits for the group's values.
        /// </summary>
        public double GroupDefinitionWaiting { get; set; } = 10;

        public Action<ERemoteConfigReceiveResult> OnRemoteConfigReceive { get; set; }

        public Action OnRemoteConfigPrepare { get; set; }

        public Action<ERemoteConfigChangeResult, string> OnRemoteConfigChange { get; set; }

        public IDictionary<string, object> RemoteParams
        {
            get
            {
                // Returns the stored dictionary itself, not a copy; a later ApplyConfig replaces
                // the reference rather than changing what a caller already holds.
                lock (sync) return remoteParams;
            }
        }

        public void ApplyConfig()
        {
            lock (sync)
            {
                // Before any experiment has arrived, the call leaves the current parameters
                // unchanged.
                if (pending != null)
                {
                    remoteParams = pending;
                }
            }
        }

        public void ResetConfig()
        {
            lock (sync)
            {
                remoteParams = new Dictionary<string, object>();
                pending = null;
            }
            // Sets the cached experiment to null; Run treats a null cache as no cache and asks the
            // server again.
            context.Execute(() => context.SetValue(CoreContext.ExperimentKey, null));
        }

        /// <summary>
        /// Keeps the pending experiment for the next starts, which then use it without the server.
        /// </summary>
        public void CacheTestExperiment()
        {
            context.Execute(() =>
            {
                lock (sync)
                {
                    if (pending != null)
                    {
                        // Stored as JSON text, which Run reads back with JObject.Parse and
                        // ToValues.
                        context.SetValue(CoreContext.ExperimentKey, JsonConvert.SerializeObject(pending));
                    }
                }
            });
        }

        /// <summary>
        /// The A/B flow of the start, run on the core's queue.
        /// </summary>
        internal async Task Run()
        {
            var cached = context.GetValue(CoreContext.ExperimentKey);
            // A cached experiment skips both requests: keys stays null and the flow goes straight
            // to reporting success.
            var values = cached == null ? null : ToValues(JObject.Parse(cached));
            JArray keys = null;
            if (values == null)
            {
                try
                {
                    var request = context.Identity();
                    // Sends the default keys only, e.g. defaults of difficulty and coins send
                    // ["difficulty","coins"].
                    request["defaults"] = new JArray((DefaultParams ?? new Dictionary<string, object>()).Keys.ToArray());
                    keys = (JArray)(await context.Post("remoteconfig", request, TimeSpan.FromSeconds(RemoteConfigWaiting)))["keys"];
                }
                catch (Exception exception)
                {
                    // Any exception from the request ends the flow with a Failure receive result,
                    // with no prepare or change callback.
                    Log.Warning(this, "The remote config was not received: " + exception.Message);
                    Receive(ERemoteConfigReceiveResult.Failure);
                    return;
                }
                // An empty key list means the server has no experiment for these defaults: Empty
                // is reported and pending keeps its earlier value.
                if (keys.Count == 0)
                {
                    Receive(ERemoteConfigReceiveResult.Empty);
                    return;
                }
            }
            Receive(ERemoteConfigReceiveResult.Success);
            // The prepare callback falls between the receive and change results, on both the
            // cached path and the server path.
            context.Dispatch(OnRemoteConfigPrepare);
            if (values == null)
            {
                try
                {
                    var request = context.Identity();
                    request["keys"] = keys;
                    // A value that is not a scalar makes the JValue cast in ToValues throw, and
                    // that is reported as a change Failure.
                    values = ToValues((JObject)(await context.Post("group", request, TimeSpan.FromSeconds(GroupDefinitionWaiting)))["values"]);
                }
                catch (Exception exception)
                {
                    Change(ERemoteConfigChangeResult.Failure, exception.Message);
                    return;
                }
            }
            lock (sync)
            {
                // Stored only as pending; RemoteParams does not change until the game calls
                // ApplyConfig.
                pending = values;
            }
            Change(ERemoteConfigChangeResult.Success, null);
        }

        private void Receive(ERemoteConfigReceiveResult result)
        {
            // The callback is read once, so a later change to the property does not affect this
            // dispatch; with no callback, null is passed to Dispatch.
            var receive = OnRemoteConfigReceive;
            context.Dispatch(receive == null ? (Action)null : () => receive(result));
        }

        private void Change(ERemoteConfigChangeResult result, string error)
        {
            var change = OnRemoteConfigChange;
            context.Dispatch(change == null ? (Action)null : () => change(result, error));
        }

        private static IDictionary<string, object> ToValues(JObject values)
        {
            // Each property's scalar is unwrapped to its .NET value, e.g. "coins": 100 becomes a
            // long of 100 under the key coins.
            return values.Properties().ToDictionary(property => property.Name, property => ((JValue)property.Value).Value);
        }
    }
}

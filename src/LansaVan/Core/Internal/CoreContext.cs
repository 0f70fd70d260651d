using System;
using System.Threading;
using System.Threading.Tasks;
using LansaVan.Core.External.Dependencies.Database;
using LansaVan.Core.External.Modules.Manage;
using LansaVan.Core.External.Tools;
using LansaVan.Core.External.Tools.Dispatcher;
using LansaVan.Core.External.Tools.Inject;
using LansaVan.Core.Internal.Extensions;
using LansaVan.Core.Internal.Logs;
using LansaVan.Core.Internal.Networks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LansaVan.Core.Internal
{
    /// <summary>
    /// The serial queue that every call touching the SDK's state goes through, and that state.
    /// Members other than Enqueue, Query, Execute and Record are called only from the queue.
    /// </summary>
    internal sealed class CoreContext
    {
        public const string DeviceIdKey = "deviceId";
        public const string UserIdKey = "userId";
        public const string LevelKey = "level";
        public const string ApplicationVersionKey = "applicationVersion";
        public const string TrackingKey = "trackingAvailability";
        public const string ServerIdKey = "id";
        public const string UserCardKey = "userCard";
        public const string ExperimentKey = "abExperiment";

        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

        private readonly object sync = new object();
        private readonly ManageModule manage;
        private Task last = Task.FromResult(true);

        public CoreContext(ManageModule manage)
        {
            Ensure.ArgumentNotNull(manage, "manage");

            this.manage = manage;
        }

        /// <summary>
        /// The open database of the started SDK; null before the start.
        /// </summary>
        public IDatabase Database { get; set; }

        /// <summary>
        /// Runs the work after all that was queued before it. A failure is logged and gives the
        /// type's default.
        /// </summary>
        public Task<T> Enqueue<T>(Func<Task<T>> work)
        {
            lock (sync)
            {
                var next = last.ContinueWith(async previous =>
                {
                    try
                    {
                        return await work();
                    }
                    catch (Exception exception)
                    {
                        Log.Error(this, exception);
                        return default(T);
                    }
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).Unwrap();
                last = next;
                return next;
            }
        }

        /// <summary>
        /// Queues work that needs the started SDK; before the start it is logged and dropped, and a
        /// getter gets the type's default.
        /// </summary>
        public Task<T> Query<T>(Func<T> work)
        {
            return Enqueue(() => Task.FromResult(IsStarted() ? work() : default(T)));
        }

        public void Execute(Action work)
        {
            Query(() =>
            {
                work();
                return true;
            });
        }

        public void Execute(Func<Task> work)
        {
            Enqueue(async () =>
            {
                if (IsStarted())
                {
                    await work();
                }
                return true;
            });
        }

        public string GetValue(string key)
        {
            return Database.GetValue(key);
        }

        public void SetValue(string key, object value)
        {
            Database.SetValue(key, value?.ToString());
        }

        public int GetLevel()
        {
            return int.Parse(GetValue(LevelKey) ?? "0");
        }

        public bool GetTrackingAvailability()
        {
            return bool.Parse(GetValue(TrackingKey) ?? "True");
        }

        /// <summary>
        /// Stores one event: its code, the time, the current level and the arguments by name.
        /// Nothing is stored while tracking is off.
        /// </summary>
        public void WriteEvent(string code, object arguments)
        {
            if (!GetTrackingAvailability())
            {
                return;
            }
            var item = new JObject
            {
                { "code", code },
                { "timestamp", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "level", GetLevel() }
            };
            if (arguments != null)
            {
                item.Merge(JObject.FromObject(arguments));
            }
            Database.AddEvent(item.ToString(Formatting.None));
        }

        public void Record(string code, object arguments)
        {
            Execute(() => WriteEvent(code, arguments));
        }

        /// <summary>
        /// The device's identity, with which each request to the server starts.
        /// </summary>
        public JObject Identity()
        {
            var serverId = GetValue(ServerIdKey);
            return new JObject
            {
                { "deviceId", GetValue(DeviceIdKey) },
                { "userId", GetValue(UserIdKey) },
                { "id", serverId == null ? (long?)null : long.Parse(serverId) }
            };
        }

        public async Task<JObject> Post(string path, JObject body, TimeSpan? timeout = null)
        {
            var url = (await manage.GetTestCustomUrl()).TrimEnd('/') + "/" + path;
            var transport = CoreInjectKernel.Kernel.Get<IHttpTransportClient>();
            var answer = await transport.Post(url, body.ToString(Formatting.None), await manage.GetTestProxyUrl(), timeout ?? RequestTimeout);
            return JObject.Parse(answer);
        }

        /// <summary>
        /// Calls the game through the main-thread dispatcher; what the call throws is logged.
        /// </summary>
        public void Dispatch(Action call)
        {
            if (call == null)
            {
                return;
            }
            CoreInjectKernel.Kernel.Get<IMainThreadDispatcher>().InvokeInMainThread(() =>
            {
                try
                {
                    call();
                }
                catch (Exception exception)
                {
                    Log.Error(this, exception);
                }
                return true;
            });
        }

        private bool IsStarted()
        {
            if (Database != null)
            {
                return true;
            }
            Log.Error(this, "The SDK is not initialized: call Initialize first. The call is dropped.");
            return false;
        }
    }
}

// Stand-in for the analytics server, for the example and the tests; it is not the real server.
// On http://127.0.0.1:<port>/ it answers the SDK's JSON POSTs /init, /events, /remoteconfig and
// /group, and prints each request and each event:
//   dotnet run --project stubs/AnalyticsServer -- <port> [<ab-test file>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs
{
    public sealed class AnalyticsServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<(string Path, JsonObject Body)> requests = new List<(string, JsonObject)>();
        /// <summary>
        /// The id given to each device id; requests are answered one at a time.
        /// </summary>
        private readonly Dictionary<string, long> ids = new Dictionary<string, long>();
        /// <summary>
        /// The experiment: a flat object of parameter values.
        /// </summary>
        private readonly JsonObject abTest;

        public AnalyticsServer(int port, string abTestFile = null)
        {
            Url = $"http://127.0.0.1:{port}/";
            abTest = abTestFile == null ? new JsonObject() : JsonNode.Parse(File.ReadAllText(abTestFile)).AsObject();
            listener.Prefixes.Add(Url);
            listener.Start();
            _ = Task.Run(Serve);
        }

        public string Url { get; }

        /// <summary>
        /// The bodies of the requests received at this path, oldest first.
        /// </summary>
        public IList<JsonObject> Received(string path)
        {
            lock (requests)
            {
                return requests.Where(request => request.Path == path).Select(request => request.Body).ToList();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                using var response = context.Response;
                using var reader = new StreamReader(context.Request.InputStream);
                var answer = Answer(context.Request.Url.AbsolutePath.Trim('/'), JsonNode.Parse(await reader.ReadToEndAsync()).AsObject());
                response.StatusCode = answer == null ? 404 : 200;
                var bytes = Encoding.UTF8.GetBytes((answer ?? new JsonObject()).ToJsonString());
                response.ContentType = "application/json";
                await response.OutputStream.WriteAsync(bytes);
            }
        }

        private JsonObject Answer(string path, JsonObject body)
        {
            lock (requests)
            {
                requests.Add((path, body));
            }
            var deviceId = (string)body["deviceId"];
            Console.WriteLine($"POST /{path} from device {deviceId}");
            switch (path)
            {
                case "init":
                    if (!ids.TryGetValue(deviceId, out var id))
                    {
                        ids[deviceId] = id = ids.Count + 1;
                    }
                    return new JsonObject { ["id"] = id };
                case "events":
                    foreach (var item in body["events"].AsArray())
                    {
                        Console.WriteLine("  event " + item.ToJsonString());
                    }
                    return new JsonObject();
                case "remoteconfig":
                    var defaults = body["defaults"].AsArray().Select(key => (string)key).ToHashSet();
                    var keys = abTest.Select(pair => pair.Key).Where(defaults.Contains).Select(key => (JsonNode)key);
                    return new JsonObject { ["keys"] = new JsonArray(keys.ToArray()) };
                case "group":
                    var values = new JsonObject();
                    foreach (var key in body["keys"].AsArray().Select(key => (string)key))
                    {
                        if (abTest.TryGetPropertyValue(key, out var value))
                        {
                            values[key] = value?.DeepClone();
                        }
                    }
                    return new JsonObject { ["values"] = values };
                default:
                    return null;
            }
        }

        public static void Main(string[] args)
        {
            using var server = new AnalyticsServer(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
            Console.WriteLine("Analytics server stand-in on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

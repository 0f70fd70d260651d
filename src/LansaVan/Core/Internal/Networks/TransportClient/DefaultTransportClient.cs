/*
 * Posts JSON over HttpClient and keeps one client per proxy address, so each client is reused
 * across calls. The timeout applies per call through a cancellation token, and a non-2xx answer
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LansaVan.Core.Internal.Networks.TransportClient
{
    internal class DefaultTransportClient : IHttpTransportClient
    {
        /// <summary>
        /// One client for each proxy, "" standing for none.
        /// </summary>
        private readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();

        public async Task<string> Post(string url, string json, string proxyUrl, TimeSpan timeout)
        {
            // When the timeout passes, the token cancels PostAsync, which then throws a
            // TaskCanceledException.
            using (var cancellation = new CancellationTokenSource(timeout))
            using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
            using (var response = await GetClient(proxyUrl ?? "").PostAsync(url, content, cancellation.Token).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                // With its default completion option, PostAsync has already read the body under
                // the token, so this read doesn't wait on the network.
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        private HttpClient GetClient(string proxyUrl)
        {
            lock (clients)
            {
                HttpClient client;
                if (!clients.TryGetValue(proxyUrl, out client))
                {
                    var handler = new HttpClientHandler();
                    if (proxyUrl.Length > 0)
                    {
                        // A malformed address throws here before the client is stored, so each
                        // later call tries it again.
                        handler.Proxy = new WebProxy(proxyUrl);
                        handler.UseProxy = true;
                    }
                    // The client's own timeout is off, which leaves the token as the only limit.
                    client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
                    clients[proxyUrl] = client;
                }
                return client;
            }
        }
    }
}

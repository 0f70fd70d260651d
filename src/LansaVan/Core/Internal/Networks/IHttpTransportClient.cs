using System;
using System.Threading.Tasks;

namespace LansaVan.Core.Internal.Networks
{
    internal interface IHttpTransportClient
    {
        /// <summary>
        /// POSTs the JSON and returns the answer's body; throws on failure, on an answer that is not
        /// 2xx and when the timeout passes.
        /// </summary>
        Task<string> Post(string url, string json, string proxyUrl, TimeSpan timeout);
    }
}

using System.Threading.Tasks;
using LansaVan.Core.Internal.Logs;

namespace LansaVan.Core.External.Modules.Manage
{
    internal sealed class ManageModule
    {
        private const string DefaultServerUrl = "https://api.lansavan.com/";

        private volatile string customUrl;
        private volatile string proxyUrl;

        public string SdkVersion { get; set; } = "1.0.0";

        /// <summary>
        /// The older SDK's data of this version is not migrated.
        /// </summary>
        public string ExcludeMigrationVersion { get; set; }

        public void SetTestProxyUrl(string url)
        {
            proxyUrl = url;
        }

        public Task<string> GetTestProxyUrl()
        {
            return Task.FromResult(proxyUrl);
        }

        public void SetTestCustomUrl(string url)
        {
            customUrl = url;
        }

        /// <summary>
        /// The server's address: the custom one when it is set, else the default.
        /// </summary>
        public Task<string> GetTestCustomUrl()
        {
            return Task.FromResult(string.IsNullOrEmpty(customUrl) ? DefaultServerUrl : customUrl);
        }

        public void TestLogs()
        {
            Log.Error(this, "Test message with the ERROR level");
            Log.Warning(this, "Test message with the WARNING level");
            Log.Info(this, "Test message with the INFO level");
            Log.Debug(this, "Test message with the DEBUG level");
        }
    }
}

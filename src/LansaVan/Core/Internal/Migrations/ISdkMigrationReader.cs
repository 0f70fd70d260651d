/*
 * Asynchronous contract: a readiness check and a read of DeviceMigrationData, both for an app key.
 */
using System.Threading.Tasks;

namespace LansaVan.Core.Internal.Migrations
{
    internal interface ISdkMigrationReader
    {
        Task<bool> IsReadyToRead(string appKey);

        Task<DeviceMigrationData> TryRead(string appKey);
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;

namespace LansaVan.Core.External.Dependencies.Database
{
    /// <summary>
    /// The SDK's store of one app key: named values and the events not sent yet.
    /// </summary>
    internal interface IDatabase
    {
        Task Open(string appKey);
        void Close();
        string GetValue(string key);
        /// <summary>
        /// A null value deletes the key.
        /// </summary>
        void SetValue(string key, string value);
        void AddEvent(string json);
        /// <summary>
        /// The stored events by id, oldest first.
        /// </summary>
        IList<KeyValuePair<long, string>> GetEvents();
        /// <summary>
        /// Deletes the events up to and including this id.
        /// </summary>
        void DeleteEvents(long lastId);
    }
}

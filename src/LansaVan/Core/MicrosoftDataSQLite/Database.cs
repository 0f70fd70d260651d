/*
 * Keeps string values by key and a queue of JSON events in SQLite. Open builds the connection from
 * the storage settings and creates both tables if they are missing, and it must come before any
 * other call. GetEvents reads events oldest first, and DeleteEvents removes them up to a given id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LansaVan.Core.External.Dependencies.Database;
using LansaVan.Core.External.Dependencies.Settings;
using LansaVan.Core.External.Tools;
using Microsoft.Data.Sqlite;

namespace LansaVan.Core.MicrosoftDataSQLite
{
    internal class Database : IDatabase
    {
        private readonly IStorageSettings storageSettings;
        private SqliteConnection connection;

        public Database(IStorageSettings storageSettings)
        {
            Ensure.ArgumentNotNull(storageSettings, "storageSettings");

            this.storageSettings = storageSettings;
        }

        public async Task Open(string appKey)
        {
            connection = new SqliteConnection(await storageSettings.PrepareDatabaseConnectionString(appKey));
            connection.Open();
            // The key is the primary key, so INSERT OR REPLACE overwrites it; value is NOT NULL,
            // which is why SetValue turns null into a delete.
            Execute("CREATE TABLE IF NOT EXISTS state_values (key TEXT PRIMARY KEY, value TEXT NOT NULL)");
            // AUTOINCREMENT never reuses an id, so ids keep rising after deletes.
            Execute("CREATE TABLE IF NOT EXISTS events (id INTEGER PRIMARY KEY AUTOINCREMENT, json TEXT NOT NULL)");
        }

        public void Close()
        {
            connection?.Dispose();
            connection = null;
        }

        public string GetValue(string key)
        {
            using (var command = Command("SELECT value FROM state_values WHERE key = $0", key))
            {
                // When no row matches, ExecuteScalar gives null, the same answer as for a value
                // never set.
                return (string)command.ExecuteScalar();
            }
        }

        public void SetValue(string key, string value)
        {
            if (value == null)
            {
                Execute("DELETE FROM state_values WHERE key = $0", key);
            }
            else
            {
                Execute("INSERT OR REPLACE INTO state_values (key, value) VALUES ($0, $1)", key, value);
            }
        }

        public void AddEvent(string json)
        {
            Execute("INSERT INTO events (json) VALUES ($0)", json);
        }

        public IList<KeyValuePair<long, string>> GetEvents()
        {
            var events = new List<KeyValuePair<long, string>>();
            using (var command = Command("SELECT id, json FROM events ORDER BY id"))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    events.Add(new KeyValuePair<long, string>(reader.GetInt64(0), reader.GetString(1)));
                }
            }
            return events;
        }

        public void DeleteEvents(long lastId)
        {
            // Trace: GetEvents returned ids 3 to 5 and event 6 was added meanwhile;
            // DeleteEvents(5) removes 3 to 5 and keeps 6.
            Execute("DELETE FROM events WHERE id <= $0", lastId);
        }

        private void Execute(string sql, params object[] values)
        {
            using (var command = Command(sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        private SqliteCommand Command(string sql, params object[] values)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (var i = 0; i < values.Length; i++)
            {
                // Each value is bound as $0, $1 and so on in argument order, matching the
                // placeholders in the SQL instead of being written into its text.
                command.Parameters.AddWithValue("$" + i, values[i]);
            }
            return command;
        }
    }
}

/*
 * Stores device-check records in one SQLite table through one shared instance. Each public method
 * opens a connection through Open, runs one statement and disposes the connection, all inside one
 * lock. Open creates the table on the first successful open, so no setup call is needed before the
 * first read or write. Rows come back as DeviceStateModel, with null for each empty text column.
 */
using ReiBoot.Models;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace ReiBoot.Helper
{
    /// <summary>
    /// The device-state history of the device-state dialogs, one row per check, in the SQLite file
    /// DeviceState.db in the program's folder. The list comes newest first; the "last" row is the
    /// oldest one. Every call opens its own connection, so the dialogs may call from any thread.
    /// </summary>
    public class SQLiteHelper
    {
        private const string DatabaseName = "DeviceState.db";

        /// <summary>
        /// The only instance, built at type load; the private constructor keeps every caller on the
        /// same lock and table flag.
        /// </summary>
        private static readonly SQLiteHelper _instance = new SQLiteHelper();

        /// <summary>
        /// Serializes every statement made in this process and also guards _isTableCreated.
        /// </summary>
        private readonly object _lock = new object();

        private readonly string _connectionString;

        /// <summary>
        /// Per process only; CREATE TABLE IF NOT EXISTS makes a rerun after a restart harmless.
        /// </summary>
        private bool _isTableCreated;

        public static SQLiteHelper Instance
        {
            get { return _instance; }
        }

        private SQLiteHelper()
        {
            // The path is built from the program's base folder, not the working directory, so it
            // stays the same however the program is started.
            _connectionString = new SQLiteConnectionStringBuilder { DataSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DatabaseName) }.ConnectionString;
        }

        public List<DeviceStateModel> GetDeviceInfoList()
        {
            List<DeviceStateModel> list = new List<DeviceStateModel>();
            lock (_lock)
            {
                // The reader is read to the end before the connection is disposed, because it
                // needs the connection to stay open.
                using (SQLiteConnection connection = Open())
                using (SQLiteCommand command = new SQLiteCommand("SELECT id, ECID, DetectionTime, DeviceName, DeviceType, DeviceState FROM DeviceStateInfo ORDER BY id DESC", connection))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Ordinals follow the SELECT list: 0 id, 1 ECID, 2 DetectionTime, 3
                        // DeviceName, 4 DeviceType, 5 DeviceState. Any text column may be NULL
                        // when it was stored from a null property.
                        list.Add(new DeviceStateModel
                        {
                            id = reader.GetInt64(0),
                            ECID = reader.IsDBNull(1) ? null : reader.GetString(1),
                            DetectionTime = reader.IsDBNull(2) ? null : reader.GetString(2),
                            DeviceName = reader.IsDBNull(3) ? null : reader.GetString(3),
                            DeviceType = reader.IsDBNull(4) ? null : reader.GetString(4),
                            DeviceState = reader.IsDBNull(5) ? null : reader.GetString(5)
                        });
                    }
                }
            }
            return list;
        }

        public void AddDeviceInfo(DeviceStateModel model)
        {
            // A null model is ignored, so no empty row is inserted.
            if (model == null)
            {
                return;
            }
            lock (_lock)
            {
                using (SQLiteConnection connection = Open())
                using (SQLiteCommand command = new SQLiteCommand("INSERT INTO DeviceStateInfo (ECID, DetectionTime, DeviceName, DeviceType, DeviceState) VALUES (@ecid, @detectionTime, @deviceName, @deviceType, @deviceState)", connection))
                {
                    // A null property is stored as SQL NULL, and GetDeviceInfoList reads it back
                    // as null.
                    command.Parameters.AddWithValue("@ecid", (object)model.ECID ?? DBNull.Value);
                    command.Parameters.AddWithValue("@detectionTime", (object)model.DetectionTime ?? DBNull.Value);
                    command.Parameters.AddWithValue("@deviceName", (object)model.DeviceName ?? DBNull.Value);
                    command.Parameters.AddWithValue("@deviceType", (object)model.DeviceType ?? DBNull.Value);
                    command.Parameters.AddWithValue("@deviceState", (object)model.DeviceState ?? DBNull.Value);
                    command.ExecuteNonQuery();
                }
            }
        }

        public int CountDeviceInfo()
        {
            lock (_lock)
            {
                using (SQLiteConnection connection = Open())
                using (SQLiteCommand command = new SQLiteCommand("SELECT COUNT(*) FROM DeviceStateInfo", connection))
                {
                    // SQLite returns COUNT(*) as a 64-bit integer; Convert.ToInt32 narrows it.
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
        }

        /// <summary>
        /// Removes the oldest row; nothing happens when there is none.
        /// </summary>
        public void DeleteLastDeviceInfo()
        {
            lock (_lock)
            {
                // With AUTOINCREMENT the smallest id is the oldest insert: for ids 3, 4 and 7, row
                // 3 goes. On an empty table MIN gives NULL, and id = NULL matches no row.
                using (SQLiteConnection connection = Open())
                using (SQLiteCommand command = new SQLiteCommand("DELETE FROM DeviceStateInfo WHERE id = (SELECT MIN(id) FROM DeviceStateInfo)", connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public void DeleteAllDeviceInfo()
        {
            lock (_lock)
            {
                using (SQLiteConnection connection = Open())
                using (SQLiteCommand command = new SQLiteCommand("DELETE FROM DeviceStateInfo", connection))
                {
                    // The table stays; AUTOINCREMENT keeps counting from the highest id ever used,
                    // so new rows never reuse a deleted id.
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Opens the database, creating the file and its table the first time. Called under _lock.
        /// </summary>
        private SQLiteConnection Open()
        {
            SQLiteConnection connection = new SQLiteConnection(_connectionString);
            try
            {
                // Opening creates DeviceState.db when the file does not exist yet.
                connection.Open();
                if (!_isTableCreated)
                {
                    using (SQLiteCommand command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS DeviceStateInfo (id INTEGER PRIMARY KEY AUTOINCREMENT, ECID TEXT, DetectionTime TEXT, DeviceName TEXT, DeviceType TEXT, DeviceState TEXT)", connection))
                    {
                        command.ExecuteNonQuery();
                    }
                    // Set only after the statement succeeds, so a failed attempt leaves it false
                    // and the next Open tries again.
                    _isTableCreated = true;
                }
            }
            catch
            {
                // The caller never receives the connection on failure, so it is disposed here
                // before the exception goes on.
                connection.Dispose();
                throw;
            }
            return connection;
        }
    }
}

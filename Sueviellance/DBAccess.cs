using System;
using System.Configuration;
using Npgsql;

namespace Sueviellance
{
    /// <summary>
    /// Reads the camera catalogue and the versions from the PostgreSQL database that the
    /// "Sueviellance" connection string in App.config names.
    /// </summary>
    class DBAccess
    {
        private string connectionString;

        public DBAccess()
        {
            // A missing "Sueviellance" entry makes the indexer return null, so construction throws
            // NullReferenceException.
            connectionString = ConfigurationManager.ConnectionStrings["Sueviellance"].ConnectionString;
        }

        private object readValue(string query, string key)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("key", key);
                    return command.ExecuteScalar();
                }
            }
        }

        public int getCameraCatagory(string manufacturer)
        {
            // No matching row converts to 0, while a NULL column throws InvalidCastException. The
            // same holds for the other getters.
            return Convert.ToInt32(readValue("SELECT category FROM cameras WHERE maker = @key", manufacturer));
        }

        public string getCameraString(string manufacturer)
        {
            return Convert.ToString(readValue("SELECT urlpattern FROM cameras WHERE maker = @key", manufacturer));
        }

        public bool checkPanAvailability(string manufacturer)
        {
            return Convert.ToBoolean(readValue("SELECT pansupport FROM cameras WHERE maker = @key", manufacturer));
        }

        public string getCameraPanSettings(string manufacturer)
        {
            return Convert.ToString(readValue("SELECT panpattern FROM cameras WHERE maker = @key", manufacturer));
        }

        public int getCurrentVersion(string id)
        {
            return Convert.ToInt32(readValue("SELECT version FROM versions WHERE id = @key", id));
        }
    }
}

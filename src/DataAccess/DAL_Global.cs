using System;
using System.Collections.Generic;
using System.Linq;

using Npgsql;

namespace PelvoZa.DataAccess
{
    /// <summary>
    /// What every data access class shares: the census database's connection string, read from the
    /// setting CensusDataConnectionString, and the running of a query.
    /// </summary>
    public static class DAL_Global
    {
        public static string ConnectionString
        {
            get { return Environment.GetEnvironmentVariable("CensusDataConnectionString"); }
        }

        /// <summary>Runs the SQL with the values as its parameters $1, $2, ... and reads each row.</summary>
        internal static List<T> Query<T>(string sql, Func<NpgsqlDataReader, T> readRow, params object[] parameters)
        {
            List<T> rows = new List<T>();
            using (NpgsqlConnection connection = new NpgsqlConnection(ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                foreach (object parameter in parameters)
                {
                    command.Parameters.Add(new NpgsqlParameter { Value = parameter });
                }
                connection.Open();
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(readRow(reader));
                    }
                }
            }
            return rows;
        }

        /// <summary>The dictionary entry whose values name the layer's regions; -1 where the layer has none.</summary>
        public static int GetDisplayDictionaryIDFromLayerID(int layerID)
        {
            return Query("SELECT coalesce(display_dictionary_id, -1) FROM layer WHERE layer_id = $1", row => row.GetInt32(0), layerID)
                .DefaultIfEmpty(-1).First();
        }
    }
}

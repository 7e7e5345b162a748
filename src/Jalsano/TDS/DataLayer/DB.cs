/*
 * Static helpers over Npgsql. Each Execute method opens its own connection, builds a command whose
 * values bind to @p0, @p1… in argument order, runs it and disposes everything before returning.
 * BulkInsert writes a whole DataTable inside one transaction, as batched multi-row INSERT
 * statements. It matches data columns to table columns by position, using a column list read once
 * from information_schema and cached per table name. ToText decides the text that each value is
 * sent as.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace Jalsano.TDS.DataLayer.DataObjects
{
    /// <summary>
    /// The application's PostgreSQL database. Statements take their values as @p0, @p1...
    /// </summary>
    public static class DB
    {
        /// <summary>
        /// The cache lasts for the life of the process and is keyed by the exact string passed, so
        /// "Employee" and "employee" are looked up and cached separately.
        /// </summary>
        private static readonly Dictionary<string, string[]> tableColumns = new Dictionary<string, string[]>();

        public static NpgsqlConnection OpenConnection()
        {
            // Reads the connection string registered under the name "System.Data.SqlClient" and
            // opens it; the caller owns the returned connection and must dispose it.
            NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["System.Data.SqlClient"].ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// DataTable.Load copies every row before the reader and connection are disposed, so the
        /// table stays usable afterwards.
        /// </summary>
        public static DataTable ExecuteDataTable(string sql, params object[] values)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = CreateCommand(connection, sql, values))
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// Returns the first column of the first row. By ADO.NET rules this is null when there are
        /// no rows and DBNull.Value when that value is NULL.
        /// </summary>
        public static object ExecuteScalar(string sql, params object[] values)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = CreateCommand(connection, sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        public static int ExecuteNonQuery(string sql, params object[] values)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = CreateCommand(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        public static NpgsqlCommand CreateCommand(NpgsqlConnection connection, string sql, params object[] values)
        {
            NpgsqlCommand command = new NpgsqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// Inserts the rows of the table as SqlBulkCopy does: the i-th column of the data goes into the i-th column
        /// of the database table, and values given for an identity column are ignored.
        /// </summary>
        public static bool BulkInsert(DataTable data, string tableName)
        {
            // An empty table counts as success without opening a connection.
            if (data.Rows.Count == 0)
            {
                return true;
            }
            try
            {
                using (NpgsqlConnection connection = OpenConnection())
                using (NpgsqlTransaction transaction = connection.BeginTransaction())
                {
                    // Table columns are taken in database order, and the DataTable's own column
                    // names are ignored. If the DataTable has more columns than the table, there
                    // are fewer names than values, so the INSERT fails and the method returns
                    // false.
                    string[] columns = GetColumns(connection, tableName).Take(data.Columns.Count).ToArray();
                    // OVERRIDING USER VALUE makes PostgreSQL replace supplied values for identity
                    // columns with generated ones.
                    string insert = "INSERT INTO " + tableName + " (" + string.Join(", ", columns) + ") OVERRIDING USER VALUE VALUES ";
                    // Keeps each statement near 30000 parameters, below PostgreSQL's limit of
                    // 65535 per statement. With 162 columns this gives 185 rows (29970
                    // parameters), so 1000 rows go as five statements of 185 and one of 75.
                    int rowsPerStatement = Math.Max(1, 30000 / data.Columns.Count);
                    for (int first = 0; first < data.Rows.Count; first += rowsPerStatement)
                    {
                        using (NpgsqlCommand command = new NpgsqlCommand { Connection = connection, Transaction = transaction })
                        {
                            StringBuilder sql = new StringBuilder(insert);
                            int last = Math.Min(data.Rows.Count, first + rowsPerStatement);
                            for (int row = first; row < last; row++)
                            {
                                sql.Append(row == first ? "(" : ", (");
                                for (int column = 0; column < data.Columns.Count; column++)
                                {
                                    // Parameter names restart at v0 in each statement; for 3
                                    // columns, the second row of a batch at column 2 is v5.
                                    string name = "v" + ((row - first) * data.Columns.Count + column);
                                    sql.Append(column == 0 ? "@" : ", @").Append(name);
                                    // NpgsqlDbType.Unknown sends the text untyped, so the server
                                    // converts it to the target column's type; "1" can therefore
                                    // fill both integer and boolean columns.
                                    command.Parameters.Add(new NpgsqlParameter(name, NpgsqlDbType.Unknown) { Value = ToText(data.Rows[row][column]) });
                                }
                                sql.Append(")");
                            }
                            command.CommandText = sql.ToString();
                            command.ExecuteNonQuery();
                        }
                    }
                    // Commit happens only after every batch succeeds. If any batch throws, the
                    // transaction is disposed uncommitted and no rows from this call remain.
                    transaction.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                // The failure goes only to standard error; callers see just the false result, not
                // the exception.
                Console.Error.WriteLine("BulkInsert into " + tableName + " failed: " + ex.Message);
                return false;
            }
        }

        private static string[] GetColumns(NpgsqlConnection connection, string tableName)
        {
            // The lock serialises all callers, and on a cache miss the schema query runs while the
            // lock is held.
            lock (tableColumns)
            {
                string[] columns;
                if (!tableColumns.TryGetValue(tableName, out columns))
                {
                    List<string> names = new List<string>();
                    // The name is lower-cased and searched only in the current schema. A table
                    // that is not found yields an empty list, which later makes the INSERT fail.
                    using (NpgsqlCommand command = CreateCommand(connection, "SELECT column_name FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = lower(@p0) ORDER BY ordinal_position", tableName))
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            names.Add(reader.GetString(0));
                        }
                    }
                    columns = names.ToArray();
                    // An empty result is cached as well, so the table's columns are not queried
                    // again until the process restarts.
                    tableColumns[tableName] = columns;
                }
                return columns;
            }
        }

        /// <summary>
        /// The text that BulkInsert writes for a value.
        /// </summary>
        public static object ToText(object value)
        {
            // Null and DBNull both become SQL NULL.
            if (value == null || value == DBNull.Value)
            {
                return DBNull.Value;
            }
            if (value is DateTime)
            {
                // Microsecond precision with no offset; DateTime.Kind is ignored.
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            if (value is Enum)
            {
                // Enums are stored as their numeric value, not their name.
                return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
            }
            // The invariant culture keeps decimal points as ".", so 1234.5 is written "1234.5"
            // whatever the server's culture.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace Tests
{
    /// <summary>Makes and reads the SQLite files that stand in for the SQL Server databases.</summary>
    static class Sqlite
    {
        public static void Execute(string file, params string[] statements)
        {
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                // Statements run in order, each committed on its own; a failing one throws and
                // leaves earlier ones applied.
                foreach (string sql in statements)
                    using (var command = new SqliteCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>Each row as its values joined with '|'.</summary>
        public static List<string> Rows(string file, string sql)
        {
            var rows = new List<string>();
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (var command = new SqliteCommand(sql, connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var values = new string[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = reader[i].ToString();
                        // Two columns 1 and 'a' become "1|a".
                        rows.Add(string.Join("|", values));
                    }
                }
            }
            // Empty when the query returns no rows.
            return rows;
        }
    }
}

// Stand-in for SQL Server (see README.md): a SQL Server connection string names a SQLite file, and the
// T-SQL this program sends is run on SQLite, rewritten only in the forms the program uses.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class StandInDatabase
    {
        private const RegexOptions I = RegexOptions.IgnoreCase;

        private static readonly Regex IfExistsBlock = new(@"\bIF\s+(?<not>NOT\s+)?EXISTS\s*\((?<condition>.*?)\)\s*BEGIN\b(?<body>.*?)\bEND\b", I | RegexOptions.Singleline);
        private static readonly Regex StringLiteral = new("('(?:[^']|'')*')");

        // Rewritten over the whole statement, string literals included.
        private static readonly (Regex Form, string Sqlite)[] StatementForms =
        {
            (new(@"dbo\.sysobjects\s+where\s+id\s*=\s*object_id\s*\(\s*N'(?:\[?dbo\]?\.)?\[?(\w+)\]?'\s*\)\s+and\s+OBJECTPROPERTY\s*\(\s*id\s*,\s*N'IsUserTable'\s*\)\s*=\s*1", I), "sqlite_master where type = 'table' and name = '$1'"),
            (new(@"\bsys\.objects\b", I), "sqlite_master"),
            (new(@"\btype_desc\s*=\s*'USER_TABLE'", I), "type = 'table'"),
            (new(@"^(\s*SELECT\s+)TOP\s+(\d+)\s+(.*?)[\s;]*$", I | RegexOptions.Singleline), "$1$3 LIMIT $2"),
        };

        // Rewritten outside string literals only.
        private static readonly (Regex Form, string Sqlite)[] WordForms =
        {
            (new(@"\s*\bON\s+\[PRIMARY\]", I), ""),
            (new(@"\s+CLUSTERED\b", I), ""),
            (new(@"\[(\w+)\]"), "$1"),
            (new(@"\bdbo\.", I), ""),
            (new(@"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", I), "INTEGER"),
            (new(@"\bGETDATE\s*\(\s*\)", I), "CURRENT_TIMESTAMP"),
            (new(@"\bDELETE\s+(\w+)\s+WHERE\b", I), "DELETE FROM $1 WHERE"),
        };

        /// <summary>
        /// The SQLite connection string for a SQL Server one: the file named by Database or Initial
        /// Catalog plus ".db", in the working directory. A new file is first filled from sample.sql.
        /// </summary>
        public static string ConnectionString(string sqlServerConnectionString)
        {
            var sqlServer = new DbConnectionStringBuilder { ConnectionString = sqlServerConnectionString };
            object database = sqlServer.TryGetValue("Database", out var name) ? name : sqlServer["Initial Catalog"];
            string path = Path.GetFullPath(database + ".db");
            string connectionString = new SqliteConnectionStringBuilder { DataSource = path }.ToString();

            if (!File.Exists(path))
            {
                using var sample = new StreamReader(typeof(StandInDatabase).Assembly.GetManifestResourceStream("sample.sql")!);
                using var connection = new SqliteConnection(connectionString);
                connection.Open();
                using var command = new SqliteCommand(sample.ReadToEnd(), connection);
                command.ExecuteNonQuery();
            }
            return connectionString;
        }

        /// <summary>
        /// Runs a batch: each IF [NOT] EXISTS (...) BEGIN ... END is decided here, and the statements
        /// around and inside it go to SQLite.
        /// </summary>
        public static int Execute(SqliteConnection connection, string batch, IDictionary<string, object> parameters)
        {
            int affected = 0, done = 0;
            foreach (Match block in IfExistsBlock.Matches(batch))
            {
                affected += Run(batch[done..block.Index]);
                using var test = Command(connection, "SELECT EXISTS (" + block.Groups["condition"].Value + ")", parameters);
                if (((long)test.ExecuteScalar()! == 1) != block.Groups["not"].Success)
                {
                    affected += Run(block.Groups["body"].Value);
                }
                done = block.Index + block.Length;
            }
            return affected + Run(batch[done..]);

            int Run(string sql)
            {
                if (string.IsNullOrWhiteSpace(sql))
                {
                    return 0;
                }
                using var command = Command(connection, sql, parameters);
                return command.ExecuteNonQuery();
            }
        }

        public static SqliteCommand Command(SqliteConnection connection, string sql, IDictionary<string, object> parameters)
        {
            var command = new SqliteCommand(Rewrite(sql), connection);
            foreach (var parameter in parameters)
            {
                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        public static string Rewrite(string sql)
        {
            foreach (var (form, sqlite) in StatementForms)
            {
                sql = form.Replace(sql, sqlite);
            }

            // text, literal, text, literal, ..., text
            string[] parts = StringLiteral.Split(sql);
            for (int i = 0; i < parts.Length; i += 2)
            {
                foreach (var (form, sqlite) in WordForms)
                {
                    parts[i] = form.Replace(parts[i], sqlite);
                }
                if (i + 1 < parts.Length)
                {
                    // N'...' and + before a literal
                    parts[i] = Regex.Replace(parts[i], @"(?<![\w@])N$|\+(?=\s*$)", m => m.Value == "N" ? "" : "||");
                }
                if (i > 0)
                {
                    // + after a literal
                    parts[i] = Regex.Replace(parts[i], @"^\s*\+", m => m.Value.Replace("+", "||"));
                }
            }
            return string.Concat(parts);
        }
    }
}

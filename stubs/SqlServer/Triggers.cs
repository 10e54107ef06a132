// Stand-in for SQL Server (stubs/SqlServer): T-SQL AFTER triggers as SQLite triggers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// SUSER_NAME() inside a trigger: the login of the session whose statement fired it (each
    /// session runs on its own thread).
    /// </summary>
    [SqliteFunction(Name = "__login", Arguments = 0, FuncType = FunctionType.Scalar)]
    class TriggerLoginFunction : SqliteFunction
    {
        [ThreadStatic]
        public static string Login;

        public override object Invoke(object[] args)
        {
            return Login;
        }
    }

    partial class Session
    {
        static readonly Regex RowSets = new Regex(@"\b(FROM|JOIN)\s+(inserted|deleted)\b", RegexOptions.IgnoreCase);

        static Session()
        {
            SqliteFunction.RegisterFunction(typeof(TriggerLoginFunction));
        }

        /// <summary>
        /// CREATE TRIGGER name ON table {AFTER|FOR} events AS body, DROP TRIGGER name, and
        /// ENABLE/DISABLE TRIGGER name ON table; false for any other statement. A trigger is kept
        /// in [__triggers] as T-SQL-rewritten text; while enabled it stands in SQLite as one row
        /// trigger per event, in which inserted and deleted are the row's NEW and OLD values.
        /// </summary>
        bool TriggerStatement(List<Token> t, TokenWriter reply, byte done)
        {
            if (t.Count < 3 || !t[1].Is("TRIGGER") || !(t[0].Is("CREATE") || t[0].Is("DROP") || t[0].Is("ENABLE") || t[0].Is("DISABLE")))
                return false;
            int on = t.FindIndex(x => x.Is("ON"));
            int nameEnd = on < 0 ? t.Count : on;
            string name = ProcedureKey(DottedName(t.Skip(2).Take(nameEnd - 2)));
            DropSqliteTriggers(name);
            // Dropping a name that has no trigger still ends in a done token here, whereas SQL
            // Server raises an error that the trigger does not exist.
            if (t[0].Is("DROP"))
                Exec(Connection, "DELETE FROM [__triggers] WHERE name = " + Rewriter.Quote(name));
            else if (t[0].Is("CREATE"))
            {
                int events = t.FindIndex(on, x => x.Is("AFTER") || x.Is("FOR"));
                int asIndex = t.FindIndex(events, x => x.Is("AS"));
                for (int i = asIndex + 1; i < t.Count; i++)
                    if (t[i].Is("SUSER_NAME") || t[i].Is("SUSER_SNAME"))
                        t[i] = new Token { Kind = TokenKind.Word, Text = "__login" };
                // INSERT OR REPLACE lets CREATE overwrite a trigger of the same name without
                // complaint, whereas SQL Server refuses a name that is already taken.
                using (SqliteCommand cmd = new SqliteCommand("INSERT OR REPLACE INTO [__triggers] VALUES (@name, @table, @events, @body, 1)", Connection))
                {
                    cmd.Parameters.AddWithValue("@name", name);
                    cmd.Parameters.AddWithValue("@table", rewriter.Rewrite(t, on + 1, events));
                    cmd.Parameters.AddWithValue("@events", string.Join(",", t.Skip(events + 1).Take(asIndex - events - 1).Where(x => !x.IsSymbol(",")).Select(x => x.Text.ToUpperInvariant())));
                    cmd.Parameters.AddWithValue("@body", rewriter.Rewrite(t, asIndex + 1, t.Count));
                    cmd.ExecuteNonQuery();
                }
            }
            else
                Exec(Connection, "UPDATE [__triggers] SET enabled = " + (t[0].Is("ENABLE") ? 1 : 0) + " WHERE name = " + Rewriter.Quote(name));
            CreateSqliteTriggers(name);
            reply.Done(done, 1, 0, 0);
            return true;
        }

        string SqliteTriggerName(string name, string trigEvent)
        {
            return "[__trigger " + name.Replace("]", "]]") + " " + trigEvent + "]";
        }

        void DropSqliteTriggers(string name)
        {
            foreach (string trigEvent in new[] { "INSERT", "UPDATE", "DELETE" })
                Exec(Connection, "DROP TRIGGER IF EXISTS " + SqliteTriggerName(name, trigEvent));
        }

        void CreateSqliteTriggers(string name)
        {
            string table = null, events = null, body = null;
            using (SqliteCommand cmd = new SqliteCommand("SELECT tbl, events, body FROM [__triggers] WHERE enabled = 1 AND name = " + Rewriter.Quote(name), Connection))
            using (SqliteDataReader reader = cmd.ExecuteReader())
                if (reader.Read())
                {
                    table = reader.GetString(0);
                    events = reader.GetString(1);
                    body = reader.GetString(2);
                }
            if (table == null)
                return;
            List<string> columns = new List<string>();
            using (SqliteCommand cmd = new SqliteCommand("PRAGMA table_info(" + table + ")", Connection))
            using (SqliteDataReader reader = cmd.ExecuteReader())
                while (reader.Read())
                    columns.Add("[" + reader.GetString(1).Replace("]", "]]") + "]");
            foreach (string trigEvent in events.Split(','))
            {
                string rowBody = RowSets.Replace(body, m =>
                {
                    string row = m.Groups[2].Value.Equals("inserted", StringComparison.OrdinalIgnoreCase) ? "NEW" : "OLD";
                    return m.Groups[1].Value + " (SELECT " + string.Join(", ", columns.Select(c => row + "." + c + " AS " + c)) + ") AS " + m.Groups[2].Value;
                });
                // As a row trigger, the body runs once for each affected row and not at all when
                // no row is affected, whereas SQL Server fires an AFTER trigger once per
                // statement.
                Exec(Connection, "CREATE TRIGGER " + SqliteTriggerName(name, trigEvent) + " AFTER " + trigEvent + " ON " + table + " BEGIN " + rowBody + "; END");
            }
        }
    }
}

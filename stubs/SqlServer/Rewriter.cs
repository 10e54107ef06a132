// Stand-in for SQL Server (stubs/SqlServer): rewrites the T-SQL that SQLite does not take.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Turns T-SQL tokens into SQLite text: schema-qualified names become single table names
    /// (dbo is dropped), TOP becomes LIMIT, N'' literals, CONVERT and the T-SQL functions the
    /// programs call become their SQLite forms, and T-SQL column types are made SQLite-readable.
    /// </summary>
    class Rewriter
    {
        public const string NewGuid = "(lower(hex(randomblob(4))) || '-' || lower(hex(randomblob(2))) || '-4' || substr(lower(hex(randomblob(2))),2) || '-' || substr('89ab', abs(random()) % 4 + 1, 1) || substr(lower(hex(randomblob(2))),2) || '-' || lower(hex(randomblob(6))))";

        readonly Session session;

        public Rewriter(Session session)
        {
            this.session = session;
        }

        public string Rewrite(List<Token> tokens)
        {
            return Rewrite(tokens, 0, tokens.Count);
        }

        public string Rewrite(List<Token> tokens, int from, int to)
        {
            List<string> output = new List<string>();
            Dictionary<int, List<string>> inserts = new Dictionary<int, List<string>>();
            bool selectList = false;
            for (int i = from; i < to; i++)
            {
                if (inserts.ContainsKey(i)) { output.AddRange(inserts[i]); inserts.Remove(i); }
                Token t = tokens[i];
                Token next = i + 1 < to ? tokens[i + 1] : null;
                string word = t.Kind == TokenKind.Word && !t.Text.StartsWith("[") ? t.Text.ToUpperInvariant() : null;

                if (word == "SELECT") selectList = true;
                else if (word == "FROM" || word == "WHERE" || word == "INTO") selectList = false;
                if (selectList && t.Kind == TokenKind.Word && next != null && next.IsSymbol("=") && (tokens[i - 1].Is("SELECT") || tokens[i - 1].Is("DISTINCT") || tokens[i - 1].IsSymbol(",")))
                {
                    // SELECT alias = expression: the alias goes after the expression.
                    int end = i + 2, depth = 0;
                    for (; end < to; end++)
                    {
                        Token e = tokens[end];
                        if (e.IsSymbol("(")) depth++;
                        else if (e.IsSymbol(")")) depth--;
                        if (depth < 0 || depth == 0 && (e.IsSymbol(",") || e.Is("FROM") || e.Is("WHERE") || e.Is("ORDER") || e.Is("GROUP") || e.Is("UNION") || e.Is("INTO"))) break;
                    }
                    if (!inserts.ContainsKey(end)) inserts[end] = new List<string>();
                    inserts[end].Add("AS [" + t.Name + "]");
                    i++;
                    continue;
                }
                if (t.Kind == TokenKind.String) { output.Add("'" + t.StringValue.Replace("'", "''") + "'"); continue; }
                if (t.Kind == TokenKind.Variable)
                {
                    output.Add(VariableText(t.Text));
                    continue;
                }
                if (word == "TOP" && i > from && (tokens[i - 1].Is("SELECT") || tokens[i - 1].Is("DISTINCT")))
                {
                    // TOP (n) or TOP n: the limit goes at the end of this SELECT.
                    int after = i + 1;
                    string limit;
                    if (tokens[after].IsSymbol("("))
                    {
                        int close = Close(tokens, after, to);
                        limit = Rewrite(tokens, after + 1, close);
                        after = close + 1;
                    }
                    else
                    {
                        limit = Rewrite(tokens, after, after + 1);
                        after++;
                    }
                    int end = EndOfScope(tokens, i, to);
                    if (!inserts.ContainsKey(end)) inserts[end] = new List<string>();
                    inserts[end].Add("LIMIT " + limit);
                    i = after - 1;
                    continue;
                }
                if (t.Kind == TokenKind.Word && next != null && next.IsSymbol(".") && i + 2 < to && tokens[i + 2].Kind == TokenKind.Word)
                {
                    // a.b or a.b.c: a known schema (or database.schema) makes a table name.
                    int parts = i + 4 < to && tokens[i + 3].IsSymbol(".") && tokens[i + 4].Kind == TokenKind.Word ? 3 : 2;
                    string first = t.Name, second = tokens[i + 2].Name;
                    string schema = parts == 3 ? second : first;
                    string name = parts == 3 ? tokens[i + 4].Name : second;
                    if (session.IsSchema(schema) && !(parts == 3 && !session.IsSchema(second) && !session.DatabaseExists(first)))
                    {
                        output.Add(TableName(schema, name));
                        i += parts == 3 ? 4 : 2;
                        continue;
                    }
                }
                if (word != null && next != null && next.IsSymbol("("))
                {
                    int close = Close(tokens, i + 1, to);
                    string replaced = Function(word, tokens, i + 2, close);
                    if (replaced != null)
                    {
                        output.Add(replaced);
                        i = close;
                        continue;
                    }
                }
                if (word == "IDENTITY" && next != null && next.IsSymbol("("))
                {
                    // The seed and increment inside IDENTITY(...) are skipped, so they have no
                    // effect here, whereas SQL Server starts and steps the identity values by
                    // them.
                    i = Close(tokens, i + 1, to);
                    continue;
                }
                if (word == "INT" && next != null && next.Is("IDENTITY"))
                {
                    output.Add("INTEGER");
                    continue;
                }
                // CLUSTERED and NONCLUSTERED are dropped here, while SQL Server uses them to
                // choose the index kind.
                if (word == "CLUSTERED" || word == "NONCLUSTERED") continue;
                // Any collation name becomes NOCASE, so case-sensitive or other named collations
                // are not kept, unlike SQL Server, which applies the collation named.
                if (word == "COLLATE" && next != null) { output.Add("COLLATE NOCASE"); i++; continue; }
                if (word == "MAX" && i > from && tokens[i - 1].IsSymbol("(")) { output.Add("1073741823"); continue; }
                if (word == "ISNULL") { output.Add("IFNULL"); continue; }
                if (word == "LEN") { output.Add("LENGTH"); continue; }
                if (word == "SYSTEM_USER" || word == "CURRENT_USER") { output.Add(Quote(session.Login)); continue; }
                output.Add(t.Text);
            }
            foreach (List<string> rest in inserts.Values) output.AddRange(rest);
            return string.Join(" ", output);
        }

        string VariableText(string variable)
        {
            string upper = variable.ToUpperInvariant();
            switch (upper)
            {
                case "@@IDENTITY": return "last_insert_rowid()";
                case "@@SPID": return session.Spid.ToString(CultureInfo.InvariantCulture);
                case "@@TRANCOUNT": return session.TranCount.ToString(CultureInfo.InvariantCulture);
                case "@@ROWCOUNT": return session.LastRowCount.ToString(CultureInfo.InvariantCulture);
                case "@@ERROR": return "0";
                case "@@VERSION": return "'Microsoft SQL Server stand-in 13.0'";
            }
            if (session.TableVariables.Contains(variable.ToLowerInvariant()))
                return "[" + variable.ToLowerInvariant() + "]";
            return variable.ToLowerInvariant();
        }

        public static string TableName(string schema, string name)
        {
            if (schema.Equals("dbo", StringComparison.OrdinalIgnoreCase))
                return "[" + name + "]";
            return "[" + schema + "." + name + "]";
        }

        internal static string Quote(string s)
        {
            return "'" + (s ?? "").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Index of the parenthesis closing the one at open.
        /// </summary>
        public static int Close(List<Token> tokens, int open, int to)
        {
            int depth = 0;
            for (int i = open; i < to; i++)
            {
                if (tokens[i].IsSymbol("(")) depth++;
                else if (tokens[i].IsSymbol(")") && --depth == 0) return i;
            }
            return to - 1;
        }

        /// <summary>
        /// Where the SELECT holding the token at i ends: its enclosing parenthesis or the end.
        /// </summary>
        static int EndOfScope(List<Token> tokens, int i, int to)
        {
            int depth = 0;
            for (int j = i; j < to; j++)
            {
                if (tokens[j].IsSymbol("(")) depth++;
                else if (tokens[j].IsSymbol(")") && --depth < 0) return j;
            }
            return to;
        }

        string Arg(List<Token> arg)
        {
            if (arg.Count == 1 && arg[0].Is("default")) return "NULL";
            return Rewrite(arg);
        }

        static string SqliteType(List<Token> type)
        {
            string name = type.Count > 0 ? type[0].Name.ToUpperInvariant() : "";
            switch (name)
            {
                case "INT": case "BIGINT": case "SMALLINT": case "TINYINT": case "BIT": return "INTEGER";
                case "FLOAT": case "REAL": return "REAL";
                case "DECIMAL": case "NUMERIC": case "MONEY": return "NUMERIC";
                case "VARBINARY": case "BINARY": case "IMAGE": return "BLOB";
                default: return "TEXT";
            }
        }

        /// <summary>
        /// The SQLite form of a T-SQL function call with arguments between from and to; null
        /// for a function SQLite takes as it is.
        /// </summary>
        string Function(string name, List<Token> tokens, int from, int to)
        {
            List<List<Token>> args = Session.SplitTopLevel(tokens, from, to);
            switch (name)
            {
                case "GETDATE": case "SYSDATETIME": return "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
                case "GETUTCDATE": return "strftime('%Y-%m-%d %H:%M:%f','now')";
                case "NEWID": return NewGuid;
                case "SCOPE_IDENTITY": return "last_insert_rowid()";
                case "SUSER_NAME": case "SUSER_SNAME": return Quote(session.Login);
                // USER_NAME is always 'dbo' and ignores its argument, unlike SQL Server, which
                // returns the current user's name or the name of the user id given.
                case "USER_NAME": return "'dbo'";
                // HOST_NAME is always 'localhost' here, unlike SQL Server, which reports the
                // workstation name the client sent at login.
                case "HOST_NAME": return "'localhost'";
                case "APP_NAME": return Quote(session.AppName);
                case "DB_NAME": return Quote(session.Database);
                case "ROLE_ID": return "16384";
                case "MEMBER_ID": return "1";
                // IS_MEMBER and IS_SRVROLEMEMBER always give 1 here, unlike SQL Server, which
                // gives 0 when the login is not a member.
                case "IS_MEMBER": case "IS_SRVROLEMEMBER": return "1";
                case "CONVERT":
                    // The optional style argument of CONVERT is ignored, and a length such as
                    // varchar(10) is dropped by SqliteType, unlike SQL Server, which formats dates
                    // and truncates by them.
                    return "CAST(" + Arg(args[1]) + " AS " + SqliteType(args[0]) + ")";
                case "CAST":
                    {
                        int asIndex = args[0].FindLastIndex(t => t.Is("AS"));
                        return "CAST(" + Rewrite(args[0], 0, asIndex) + " AS " + SqliteType(args[0].GetRange(asIndex + 1, args[0].Count - asIndex - 1)) + ")";
                    }
                case "DB_ID":
                    {
                        string db = args.Count == 0 ? session.Database : args[0][0].StringValue;
                        // Every existing database gets id 1 here, unlike SQL Server, which gives
                        // each database its own id.
                        return session.DatabaseExists(db) ? "1" : "NULL";
                    }
                case "OBJECT_ID":
                    return ObjectId(args);
                case "FN_LISTEXTENDEDPROPERTY":
                    {
                        // The property's object is its level types and names joined by dots.
                        string property = Arg(args[0]);
                        string level = "substr(" + string.Join(" || ", Enumerable.Range(1, 4).Select(k => "ifnull('.' || " + (k % 2 == 1 ? "upper(" + Arg(args[k]) + ")" : Arg(args[k])) + ", '')")) + ", 2)";
                        return "(SELECT 'DATABASE' AS objtype, objname, name, value FROM [__extended_properties] WHERE (" + property + " IS NULL OR name = " + property + ") AND objname = " + level + ")";
                    }
                case "CONCAT":
                    return "(" + string.Join(" || ", args.Select(a => "ifnull(" + Arg(a) + ", '')")) + ")";
                case "QUOTENAME":
                    return "('[' || replace(" + Arg(args[0]) + ", ']', ']]') || ']')";
                case "OBJECT_DEFINITION":
                    return "(SELECT m.definition FROM [__modules] m JOIN sqlite_master s ON s.name = m.name WHERE s.rowid = " + Arg(args[0]) + ")";
                case "HAS_PERMS_BY_NAME":
                    {
                        // NULL for a missing object; else held unless denied to the login or public.
                        string securableClass = "upper(" + Arg(args[1]) + ")";
                        string securable = "CASE WHEN " + securableClass + " = 'OBJECT' THEN " + Canonical(Arg(args[0])) + " ELSE '' END";
                        return "(SELECT CASE WHEN " + securableClass + " = 'OBJECT' AND " + ObjectId(args.Take(1).ToList()) + " IS NULL THEN NULL WHEN EXISTS (SELECT 1 FROM [__permissions] WHERE state = 'D' AND permission = " + Arg(args[2])
                            + " AND object = " + securable + " AND principal IN (" + Quote(session.Login) + ", 'public')) THEN 0 ELSE 1 END)";
                    }
            }
            return null;
        }

        /// <summary>
        /// schema.name of a name expression with or without brackets and schema (dbo).
        /// </summary>
        static string Canonical(string expression)
        {
            string bare = "replace(replace(" + expression + ", '[', ''), ']', '')";
            return "(CASE WHEN instr(" + bare + ", '.') = 0 THEN 'dbo.' ELSE '' END || " + bare + ")";
        }

        /// <summary>
        /// The object's id: the SQLite rowid of a table or view, the negated one of a procedure, below -1000000 for a trigger.
        /// </summary>
        string ObjectId(List<List<Token>> args)
        {
            string type = args.Count > 1 && args[1].Count == 1 && args[1][0].Kind == TokenKind.String ? args[1][0].StringValue.Trim().ToUpperInvariant() : null;
            string name = Canonical(Arg(args[0]));
            string table = "CASE WHEN lower(substr(" + name + ", 1, 4)) = 'dbo.' THEN substr(" + name + ", 5) ELSE " + name + " END";
            List<string> queries = new List<string>();
            if (type == null || type == "U") queries.Add("SELECT rowid FROM sqlite_master WHERE type = 'table' AND name = " + table + " COLLATE NOCASE");
            if (type == null || type == "V") queries.Add("SELECT rowid FROM sqlite_master WHERE type = 'view' AND name = " + table + " COLLATE NOCASE");
            if (type == null || type == "P") queries.Add("SELECT -rowid FROM [__procedures] WHERE name = lower(" + name + ")");
            if (type == null || type == "TR") queries.Add("SELECT -1000000 - rowid FROM [__triggers] WHERE name = lower(" + name + ")");
            if (queries.Count == 0) return "NULL";
            return "(" + string.Join(" UNION ALL ", queries) + ")";
        }
    }
}

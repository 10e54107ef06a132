// Stand-in for SQL Server (stubs/SqlServer): runs T-SQL statements, handing each to SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// The variables of a batch or procedure call, with their declared types.
    /// </summary>
    class Scope
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public readonly Dictionary<string, string> Types = new Dictionary<string, string>();
        public int ReturnStatus;

        public void Declare(string name, string type, object value)
        {
            name = name.ToLowerInvariant();
            Types[name] = type;
            Values[name] = Coerce(value, type);
        }

        public void Set(string name, object value)
        {
            name = name.ToLowerInvariant();
            if (!Values.ContainsKey(name))
                throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
            Values[name] = Coerce(value, Types[name]);
        }

        /// <summary>
        /// The value as the declared type holds it.
        /// </summary>
        public static object Coerce(object value, string type)
        {
            if (value == null || value is DBNull || type == null) return value is DBNull ? null : value;
            ColumnType t = ColumnType.FromDeclared(type);
            if (t == null) return value;
            try
            {
                switch (t.Kind)
                {
                    case Kind.TinyInt: return Convert.ToByte(value, CultureInfo.InvariantCulture);
                    case Kind.SmallInt: return Convert.ToInt16(value, CultureInfo.InvariantCulture);
                    case Kind.Int: return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    case Kind.BigInt: return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    case Kind.Bit: return value is bool ? value : Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
                    case Kind.Float: case Kind.Real: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    case Kind.Decimal: return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    case Kind.Guid: return ColumnType.ToGuid(value);
                    case Kind.DateTime: return ColumnType.ToDateTime(value);
                    case Kind.NVarChar: case Kind.NVarCharMax: return value is string ? value : Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException)
            {
                throw new SqlError(245, "Conversion failed when converting the value '" + value + "' to data type " + type + ".");
            }
            return value;
        }
    }

    partial class Session
    {
        static readonly Regex VariableReference = new Regex(@"(?<![@\w])@[A-Za-z_][\w#$]*");

        /// <summary>
        /// Runs every statement of a batch; a RETURN ends it.
        /// </summary>
        void ExecuteBatch(string sql, Scope scope, TokenWriter reply, byte done)
        {
            foreach (Statement statement in new StatementParser(sql).ParseAll())
                if (Execute(statement, scope, reply, done))
                    return;
        }

        /// <summary>
        /// Runs one statement; true when it was a RETURN.
        /// </summary>
        bool Execute(Statement statement, Scope scope, TokenWriter reply, byte done)
        {
            IfStatement branch = statement as IfStatement;
            if (branch != null)
            {
                Statement chosen = Condition(branch.Condition, scope) ? branch.Then : branch.Else;
                return chosen != null && Execute(chosen, scope, reply, done);
            }
            BlockStatement block = statement as BlockStatement;
            if (block != null)
            {
                foreach (Statement s in block.Body)
                    if (Execute(s, scope, reply, done))
                        return true;
                return false;
            }
            CreateProcedureStatement proc = statement as CreateProcedureStatement;
            if (proc != null)
            {
                using (SqliteCommand cmd = new SqliteCommand("INSERT OR REPLACE INTO [__procedures] VALUES (@name, @parameters, @body)", Connection))
                {
                    cmd.Parameters.AddWithValue("@name", ProcedureKey(proc.Name));
                    cmd.Parameters.AddWithValue("@parameters", Lexer.Join(proc.Parameters, 0, proc.Parameters.Count));
                    cmd.Parameters.AddWithValue("@body", proc.Body);
                    cmd.ExecuteNonQuery();
                }
                reply.Done(done, 1, 0, 0);
                return false;
            }
            return ExecuteSimple(((SimpleStatement)statement).Tokens, scope, reply, done, ((SimpleStatement)statement).Text);
        }

        static string ProcedureKey(string name)
        {
            string[] parts = name.Split('.').Select(p => p.Trim().Trim('[', ']')).ToArray();
            string schema = parts.Length > 1 ? parts[parts.Length - 2] : "dbo";
            return (schema + "." + parts[parts.Length - 1]).ToLowerInvariant();
        }

        /// <summary>
        /// The type of a declaration "@name [AS] type [= default] [OUTPUT|OUT|READONLY]", and where
        /// its "=" stands (-1 without one).
        /// </summary>
        static string DeclaredType(List<Token> d, out int equals)
        {
            equals = d.FindIndex(x => x.IsSymbol("="));
            int typeEnd = equals >= 0 ? equals : d.Count;
            while (typeEnd > 1 && (d[typeEnd - 1].Is("OUTPUT") || d[typeEnd - 1].Is("OUT") || d[typeEnd - 1].Is("READONLY"))) typeEnd--;
            return string.Join("", d.Skip(1).Take(typeEnd - 1).Where(x => !x.Is("AS")).Select(x => x.Text));
        }

        /// <summary>
        /// A dotted object name as written in tokens, each part without its brackets.
        /// </summary>
        static string DottedName(IEnumerable<Token> tokens)
        {
            return string.Join("", tokens.Select(x => x.IsSymbol(".") ? "." : x.Name));
        }

        bool ExecuteSimple(List<Token> t, Scope scope, TokenWriter reply, byte done, string text = null)
        {
            Token first = t[0];
            string second = t.Count > 1 ? t[1].Text.ToUpperInvariant() : "";
            if (TriggerStatement(t, reply, done))
                return false;
            if (first.Is("USE"))
            {
                Use(t[1].Name, reply);
                return false;
            }
            if (first.Is("CREATE") && second == "DATABASE")
            {
                CreateDatabase(t[2].Name);
                reply.Done(done, 1, 0, 0);
                return false;
            }
            if (first.Is("CREATE") && second == "SCHEMA")
            {
                using (SqliteCommand cmd = new SqliteCommand("INSERT OR IGNORE INTO [__schemas] VALUES (@name)", Connection))
                {
                    cmd.Parameters.AddWithValue("@name", t[2].Name);
                    cmd.ExecuteNonQuery();
                }
                reply.Done(done, 1, 0, 0);
                return false;
            }
            if (Administer(t, scope, reply, done, text))
                return false;
            if (first.Is("DROP") && (second == "PROCEDURE" || second == "PROC"))
            {
                using (SqliteCommand cmd = new SqliteCommand("DELETE FROM [__procedures] WHERE name = @name", Connection))
                {
                    cmd.Parameters.AddWithValue("@name", ProcedureKey(DottedName(t.Skip(2))));
                    cmd.ExecuteNonQuery();
                }
                reply.Done(done, 1, 0, 0);
                return false;
            }
            if (first.Is("DECLARE"))
            {
                Declare(t, scope);
                return false;
            }
            if (first.Is("SET"))
            {
                if (t.Count > 2 && t[1].Kind == TokenKind.Variable && t[2].IsSymbol("="))
                    scope.Set(t[1].Text, Evaluate(t.GetRange(3, t.Count - 3), scope));
                // Any other SET option, such as NOCOUNT, XACT_ABORT or ANSI_NULLS, reaches the
                // return below and has no effect in this stub, while SQL Server applies it.
                if (t.Count > 2 && t[1].Is("FMTONLY"))
                {
                    // A statement after ON stays joined to the SET (as after a join's ON).
                    formatOnly = t[2].Is("ON");
                    if (t.Count > 3)
                        return ExecuteSimple(t.GetRange(3, t.Count - 3), scope, reply, done);
                }
                return false;
            }
            if (first.Is("SELECT") && t.Count > 2 && t[1].Kind == TokenKind.Variable && t[2].IsSymbol("="))
            {
                AssignSelect(t, scope);
                return false;
            }
            if (first.Is("EXEC") || first.Is("EXECUTE"))
            {
                Exec(t, scope, reply);
                return false;
            }
            if (first.Is("RAISERROR"))
            {
                RaisError(t, scope, reply);
                return false;
            }
            // All three arguments are required. The argument-less THROW that SQL Server uses to
            // rethrow inside CATCH leaves args empty here, so args[0] throws
            // ArgumentOutOfRangeException.
            if (first.Is("THROW"))
            {
                List<List<Token>> args = SplitTopLevel(t, 1, t.Count);
                throw new SqlError(Convert.ToInt32(Evaluate(args[0], scope)), Convert.ToString(Evaluate(args[1], scope)), 16, Convert.ToByte(Evaluate(args[2], scope)));
            }
            if (first.Is("PRINT"))
            {
                reply.Message(false, 0, 1, 0, Convert.ToString(Evaluate(t.GetRange(1, t.Count - 1), scope), CultureInfo.InvariantCulture), null, 1);
                return false;
            }
            if (first.Is("RETURN"))
            {
                if (t.Count > 1)
                    scope.ReturnStatus = Convert.ToInt32(Evaluate(t.GetRange(1, t.Count - 1), scope));
                return true;
            }
            if (first.Is("BEGIN") && (second == "TRAN" || second == "TRANSACTION")) { Transaction("BEGIN"); return false; }
            if (first.Is("COMMIT")) { Transaction("COMMIT"); return false; }
            if (first.Is("ROLLBACK")) { Transaction("ROLLBACK"); return false; }
            if (first.Is("SAVE")) { Run("SAVEPOINT [" + t[t.Count - 1].Name + "]", scope); return false; }
            if (first.Is("WHILE"))
                throw new SqlError(50000, "WHILE is not supported by this stand-in.");
            // TRUNCATE TABLE runs as a DELETE of every row, so SQLite delete triggers fire, while
            // SQL Server's TRUNCATE fires no DELETE triggers and also reseeds an identity column.
            if (first.Is("TRUNCATE"))
            {
                LastRowCount = Run("DELETE FROM " + rewriter.Rewrite(t, 2, t.Count), scope, reply, done);
                return false;
            }
            LastRowCount = Run(rewriter.Rewrite(t), scope, reply, done);
            return false;
        }

        void Declare(List<Token> t, Scope scope)
        {
            foreach (List<Token> d in SplitTopLevel(t, 1, t.Count))
            {
                string name = d[0].Text;
                int i = 1;
                if (d.Count > i && d[i].Is("AS")) i++;
                if (d.Count > i && d[i].Is("TABLE"))
                {
                    string table = name.ToLowerInvariant();
                    Run("DROP TABLE IF EXISTS temp.[" + table + "]", scope);
                    Run("CREATE TEMP TABLE [" + table + "] " + rewriter.Rewrite(d, i + 1, d.Count), scope);
                    TableVariables.Add(table);
                    continue;
                }
                int equals;
                string type = DeclaredType(d, out equals);
                object value = equals < 0 ? null : Evaluate(d.GetRange(equals + 1, d.Count - equals - 1), scope);
                scope.Declare(name, type, value);
            }
        }

        void AssignSelect(List<Token> t, Scope scope)
        {
            // SELECT @a = x, @b = y FROM ...: the values of the last row go to the variables.
            int fromIndex = IndexOfTopLevel(t, "FROM");
            int listEnd = fromIndex < 0 ? t.Count : fromIndex;
            List<List<Token>> items = SplitTopLevel(t, 1, listEnd);
            List<string> names = new List<string>();
            List<string> expressions = new List<string>();
            foreach (List<Token> item in items)
            {
                names.Add(item[0].Text);
                expressions.Add(rewriter.Rewrite(item, 2, item.Count));
            }
            string sql = "SELECT " + string.Join(", ", expressions) + (fromIndex < 0 ? "" : " " + rewriter.Rewrite(t, fromIndex, t.Count));
            List<object[]> rows = Query(sql, scope);
            if (rows.Count == 0) return;
            object[] last = rows[rows.Count - 1];
            for (int i = 0; i < names.Count; i++)
                scope.Set(names[i], last[i]);
        }

        void Exec(List<Token> t, Scope scope, TokenWriter reply)
        {
            int i = 1;
            string returnVariable = null;
            if (t.Count > 3 && t[1].Kind == TokenKind.Variable && t[2].IsSymbol("="))
            {
                returnVariable = t[1].Text;
                i = 3;
            }
            if (t[i].IsSymbol("("))
            {
                // EXEC ('dynamic sql')
                int close = Rewriter.Close(t, i, t.Count);
                ExecuteBatch(Convert.ToString(Evaluate(t.GetRange(i + 1, close - i - 1), scope)), scope, reply, 0xFF);
                return;
            }
            int nameStart = i;
            i++;
            while (i + 1 < t.Count && t[i].IsSymbol(".")) i += 2;
            string name = DottedName(t.GetRange(nameStart, i - nameStart));
            List<Parameter> parameters = new List<Parameter>();
            List<string> outputTargets = new List<string>();
            foreach (List<Token> arg in SplitTopLevel(t, i, t.Count))
            {
                Parameter p = new Parameter();
                int at = 0;
                if (arg.Count > 2 && arg[0].Kind == TokenKind.Variable && arg[1].IsSymbol("="))
                {
                    p.Name = arg[0].Text;
                    at = 2;
                }
                int end = arg.Count;
                if (end > at + 1 && (arg[end - 1].Is("OUTPUT") || arg[end - 1].Is("OUT")))
                {
                    p.Output = true;
                    end--;
                }
                List<Token> valueTokens = arg.GetRange(at, end - at);
                p.Value = valueTokens.Count == 1 && valueTokens[0].Is("DEFAULT") ? null : Evaluate(valueTokens, scope);
                outputTargets.Add(p.Output && valueTokens.Count == 1 && valueTokens[0].Kind == TokenKind.Variable ? valueTokens[0].Text : null);
                parameters.Add(p);
            }
            int status = CallProcedure(name, parameters, reply);
            for (int k = 0; k < parameters.Count; k++)
                if (outputTargets[k] != null)
                    scope.Set(outputTargets[k], parameters[k].Value);
            if (returnVariable != null)
                scope.Set(returnVariable, status);
        }

        void RaisError(List<Token> t, Scope scope, TokenWriter reply)
        {
            int open = t.FindIndex(x => x.IsSymbol("("));
            int close = Rewriter.Close(t, open, t.Count);
            List<List<Token>> args = SplitTopLevel(t, open + 1, close);
            string text = Convert.ToString(Evaluate(args[0], scope), CultureInfo.InvariantCulture);
            byte severity = Convert.ToByte(Evaluate(args[1], scope));
            byte state = Convert.ToByte(Evaluate(args[2], scope));
            int next = 3;
            // Only %s, %d and %i are replaced, each by the next argument in turn. For example,
            // RAISERROR('%s failed: %d', 16, 1, 'load', 7) throws SqlError 50000 with "load
            // failed: 7". Width and precision specifiers, %%, other types, a message number in
            // place of text, and WITH options, all of which SQL Server's RAISERROR accepts, are
            // not handled.
            text = Regex.Replace(text, "%[sdi]", m => next < args.Count ? Convert.ToString(Evaluate(args[next++], scope), CultureInfo.InvariantCulture) : m.Value);
            if (severity >= 11)
                throw new SqlError(50000, text, severity, state);
            reply.Message(false, 50000, state, severity, text, null, 1);
        }

        /// <summary>
        /// Calls a procedure with its arguments, named or in order; output arguments get their
        /// final values. Returns the procedure's return status.
        /// </summary>
        int CallProcedure(string name, List<Parameter> parameters, TokenWriter reply)
        {
            string bare = name.Trim().Trim('[', ']');
            if (bare.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
                return ExecuteSql(parameters, reply);
            if (bare.EndsWith("sp_addextendedproperty", StringComparison.OrdinalIgnoreCase) || bare.EndsWith("sp_updateextendedproperty", StringComparison.OrdinalIgnoreCase))
            {
                // Adding and updating both become INSERT OR REPLACE. SQL Server's
                // sp_addextendedproperty fails when the property already exists, and
                // sp_updateextendedproperty fails when it does not; neither check happens here.
                Func<string, int, object> arg = (n, index) => (parameters.FirstOrDefault(p => string.Equals(p.Name, n, StringComparison.OrdinalIgnoreCase)) ?? (index < parameters.Count && parameters[index].Name == null ? parameters[index] : null))?.Value;
                using (SqliteCommand cmd = new SqliteCommand("INSERT OR REPLACE INTO [__extended_properties] VALUES (@name, @objname, @value)", Connection))
                {
                    cmd.Parameters.AddWithValue("@name", Convert.ToString(arg("@name", 0)));
                    cmd.Parameters.AddWithValue("@objname", string.Join(".", Enumerable.Range(0, 4).Select(k => arg("@level" + k / 2 + (k % 2 == 0 ? "type" : "name"), k + 2)).Where(v => v != null).Select((v, k) => k % 2 == 0 ? Convert.ToString(v).ToUpperInvariant() : Convert.ToString(v))));
                    cmd.Parameters.AddWithValue("@value", Convert.ToString(arg("@value", 1), CultureInfo.InvariantCulture));
                    cmd.ExecuteNonQuery();
                }
                return 0;
            }
            if (bare.EndsWith("sp_tablecollations_100", StringComparison.OrdinalIgnoreCase))
            {
                // The columns of a table, for a bulk copy; the stand-in has no collations.
                int at = 0;
                Run("SELECT cid + 1 AS colid, name, NULL AS tds_collation_100, NULL AS collation_name FROM pragma_table_info(@table)",
                    Bind(new Scope(), "@table", SqliteName(ObjectName(Lexer.Tokenize(Convert.ToString(parameters[0].Value)), ref at))), reply, 0xFF);
                return 0;
            }
            string key = ProcedureKey(bare);
            string definition = null, body = null;
            using (SqliteCommand cmd = new SqliteCommand("SELECT parameters, body FROM [__procedures] WHERE name = @name", Connection))
            {
                cmd.Parameters.AddWithValue("@name", key);
                using (SqliteDataReader r = cmd.ExecuteReader())
                    if (r.Read())
                    {
                        definition = r.GetString(0);
                        body = r.GetString(1);
                    }
            }
            if (body == null)
                throw new SqlError(2812, "Could not find stored procedure '" + bare + "'.");
            Scope scope = new Scope();
            List<Token> formal = Lexer.Tokenize(definition);
            int from = formal.Count > 0 && formal[0].IsSymbol("(") ? 1 : 0;
            int to = from == 1 ? Rewriter.Close(formal, 0, formal.Count) : formal.Count;
            List<string> names = new List<string>();
            int position = 0;
            foreach (List<Token> f in SplitTopLevel(formal, from, to))
            {
                string pname = f[0].Text;
                int equals;
                string type = DeclaredType(f, out equals);
                Parameter given = parameters.FirstOrDefault(p => string.Equals(p.Name, pname, StringComparison.OrdinalIgnoreCase))
                    ?? (position < parameters.Count && string.IsNullOrEmpty(parameters[position].Name) ? parameters[position] : null);
                position++;
                object value;
                if (given != null)
                    value = given.Value;
                else if (equals >= 0)
                {
                    int defaultEnd = f.Count;
                    while (defaultEnd > equals + 1 && (f[defaultEnd - 1].Is("OUTPUT") || f[defaultEnd - 1].Is("OUT"))) defaultEnd--;
                    value = Evaluate(f.GetRange(equals + 1, defaultEnd - equals - 1), scope);
                }
                else
                    throw new SqlError(201, "Procedure or function '" + bare + "' expects parameter '" + pname + "', which was not supplied.");
                scope.Declare(pname, type, value);
                names.Add(pname);
            }
            ExecuteBatch(body, scope, reply, 0xFF);
            foreach (Parameter p in parameters.Where(x => x.Output))
            {
                string formalName = p.Name ?? (parameters.IndexOf(p) < names.Count ? names[parameters.IndexOf(p)] : null);
                if (formalName != null && scope.Values.ContainsKey(formalName.ToLowerInvariant()))
                    p.Value = scope.Values[formalName.ToLowerInvariant()];
            }
            return scope.ReturnStatus;
        }

        /// <summary>
        /// sp_executesql: the statement, the parameter declarations, then the values by name.
        /// </summary>
        int ExecuteSql(List<Parameter> parameters, TokenWriter reply)
        {
            Scope scope = new Scope();
            string sql = Convert.ToString(parameters[0].Value);
            if (parameters.Count > 1)
            {
                List<Token> declarations = Lexer.Tokenize(Convert.ToString(parameters[1].Value) ?? "");
                foreach (List<Token> d in SplitTopLevel(declarations, 0, declarations.Count))
                {
                    string pname = d[0].Text;
                    string type = DeclaredType(d, out _);
                    Parameter given = parameters.Skip(2).FirstOrDefault(p => string.Equals(p.Name, pname, StringComparison.OrdinalIgnoreCase));
                    scope.Declare(pname, type, given?.Value);
                }
            }
            ExecuteBatch(sql, scope, reply, 0xFF);
            foreach (Parameter p in parameters.Skip(2).Where(x => x.Output && x.Name != null))
                if (scope.Values.ContainsKey(p.Name.ToLowerInvariant()))
                    p.Value = scope.Values[p.Name.ToLowerInvariant()];
            return 0;
        }

        internal static List<List<Token>> SplitTopLevel(List<Token> t, int from, int to)
        {
            List<List<Token>> parts = new List<List<Token>>();
            int depth = 0, start = from;
            for (int i = from; i < to; i++)
            {
                if (t[i].IsSymbol("(")) depth++;
                else if (t[i].IsSymbol(")")) depth--;
                else if (depth == 0 && t[i].IsSymbol(","))
                {
                    parts.Add(t.GetRange(start, i - start));
                    start = i + 1;
                }
            }
            if (to > start) parts.Add(t.GetRange(start, to - start));
            return parts;
        }

        static int IndexOfTopLevel(List<Token> t, string word)
        {
            int depth = 0;
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].IsSymbol("(")) depth++;
                else if (t[i].IsSymbol(")")) depth--;
                else if (depth == 0 && t[i].Is(word)) return i;
            }
            return -1;
        }

        bool Condition(List<Token> condition, Scope scope)
        {
            object value = Evaluate("CASE WHEN " + rewriter.Rewrite(condition) + " THEN 1 ELSE 0 END", scope);
            return Convert.ToInt64(value) != 0;
        }

        object Evaluate(List<Token> expression, Scope scope)
        {
            if (expression.Count == 1 && expression[0].Kind == TokenKind.String)
                return expression[0].StringValue;
            if (expression.Count == 1 && expression[0].Kind == TokenKind.Variable && scope.Values.ContainsKey(expression[0].Text.ToLowerInvariant()))
                return scope.Values[expression[0].Text.ToLowerInvariant()];
            return Evaluate(rewriter.Rewrite(expression), scope);
        }

        object Evaluate(string sqliteExpression, Scope scope)
        {
            List<object[]> rows = Query("SELECT " + sqliteExpression, scope);
            return rows.Count == 0 ? null : rows[0][0];
        }

        List<object[]> Query(string sql, Scope scope)
        {
            List<object[]> rows = new List<object[]>();
            PrepareCatalog(sql);
            using (SqliteCommand cmd = Command(sql, scope))
            using (SqliteDataReader r = cmd.ExecuteReader())
                while (r.Read())
                {
                    object[] row = new object[r.FieldCount];
                    for (int i = 0; i < row.Length; i++) row[i] = Value(r, i);
                    rows.Add(row);
                }
            return rows;
        }

        SqliteCommand Command(string sql, Scope scope)
        {
            SqliteCommand cmd = new SqliteCommand(sql, Connection);
            foreach (string name in VariableReference.Matches(sql).Cast<Match>().Select(m => m.Value).Distinct())
            {
                if (TableVariables.Contains(name)) continue;
                if (!scope.Values.ContainsKey(name))
                    throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
                object value = scope.Values[name];
                if (value is Guid) value = value.ToString();
                // Datetimes are bound as text to the millisecond, so datetime2 values lose the
                // digits below a millisecond that SQL Server keeps.
                if (value is DateTime) value = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                if (value is bool) value = (bool)value ? 1 : 0;
                // Decimals reach SQLite as double, so values with more than about 15 significant
                // digits lose precision, unlike SQL Server's exact decimal arithmetic.
                if (value is decimal) value = (double)(decimal)value;
                cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }
            return cmd;
        }

        void Run(string sql, Scope scope)
        {
            using (SqliteCommand cmd = Command(sql, scope))
                cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs a statement on SQLite: rows become a result set, otherwise the rows changed are
        /// counted. Returns that count.
        /// </summary>
        long Run(string sql, Scope scope, TokenWriter reply, byte done)
        {
            PrepareCatalog(sql);
            using (SqliteCommand cmd = Command(sql, scope))
            using (SqliteDataReader r = cmd.ExecuteReader())
            {
                if (r.FieldCount == 0)
                {
                    long changed = Math.Max(0, r.RecordsAffected);
                    reply.Done(done, 0x11, 0xC3, changed);
                    return changed;
                }
                int count = r.FieldCount;
                ColumnType[] types = new ColumnType[count];
                string[] names = new string[count];
                for (int i = 0; i < count; i++)
                {
                    names[i] = r.GetName(i);
                    if (names[i].Length > 128) names[i] = "";  // an unnamed expression, named by its text
                    types[i] = ColumnType.FromDeclared(Declared(r, i));
                }
                bool[] inferred = types.Select(x => x == null).ToArray();
                List<object[]> rows = new List<object[]>();
                while (!formatOnly && r.Read())
                {
                    object[] row = new object[count];
                    for (int i = 0; i < count; i++)
                    {
                        row[i] = Value(r, i);
                        if (inferred[i])
                            types[i] = types[i] == null ? ColumnType.FromValue(row[i]) : types[i].Merge(ColumnType.FromValue(row[i]));
                    }
                    rows.Add(row);
                }
                reply.Byte(0x81);
                reply.UShort(count);
                for (int i = 0; i < count; i++)
                {
                    if (types[i] == null) types[i] = new ColumnType(Kind.NVarChar);
                    reply.Int(0);
                    reply.UShort(0x0001);
                    types[i].WriteTypeInfo(reply);
                    reply.BVarChar(names[i]);
                }
                foreach (object[] row in rows)
                {
                    reply.Byte(0xD1);
                    for (int i = 0; i < count; i++) types[i].WriteValue(reply, row[i]);
                }
                reply.Done(done, 0x11, 0xC1, rows.Count);
                return rows.Count;
            }
        }

        static string Declared(SqliteDataReader r, int i)
        {
            try
            {
                return r.GetDataTypeName(i);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static object Value(SqliteDataReader r, int i)
        {
            if (r.IsDBNull(i)) return null;
            try
            {
                return r.GetValue(i);
            }
            catch (Exception)
            {
                try { return r.GetString(i); } catch (Exception) { return null; }
            }
        }
    }
}

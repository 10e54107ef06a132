// Stand-in for SQL Server (stubs/SqlServer): views with their text and catalog, permissions, bulk
// loads, and the whole-database statements BACKUP, RESTORE, DROP and ALTER DATABASE ... SINGLE_USER.
// A backup is a copy of the database's SQLite file; RESTORE puts the copy in the data folder
// (MOVE clauses are taken and ignored: each database's file lives there). Every login owns the
// database, so a permission is held unless it is denied to the login or to public.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    partial class Session
    {
        string bulkTable;
        bool formatOnly;
        /// <summary>
        /// Runs the statements this part serves; false for any other statement.
        /// </summary>
        bool Administer(List<Token> t, Scope scope, TokenWriter reply, byte done, string text)
        {
            string second = t.Count > 1 ? t[1].Text.ToUpperInvariant() : "";
            if ((t[0].Is("CREATE") || t[0].Is("ALTER") || t[0].Is("DROP")) && second == "VIEW")
            {
                int i = 2;
                string name = SqliteName(ObjectName(t, ref i));
                if (!t[0].Is("CREATE"))
                {
                    Run("DELETE FROM [__modules] WHERE name = @name", Bind(new Scope(), "@name", name));
                    Run("DROP VIEW [" + name + "]", new Scope());
                }
                if (!t[0].Is("DROP"))
                {
                    Run("CREATE " + rewriter.Rewrite(t, 1, t.Count), scope);
                    Run("INSERT INTO [__modules] VALUES (@name, @definition)", Bind(Bind(new Scope(), "@name", name), "@definition", "CREATE" + text.Substring(t[0].Text.Length)));
                }
            }
            else if ((t[0].Is("DROP") || t[0].Is("ALTER")) && second == "DATABASE")
            {
                string database = NameOrValue(t[2], scope);
                if (!DatabaseExists(database))
                    throw new SqlError(3701, "Cannot drop the database '" + database + "', because it does not exist or you do not have permission.");
                List<Session> users = server.SessionsUsing(database).Where(s => s != this).ToList();
                // Any ALTER DATABASE without SINGLE_USER, such as SET MULTI_USER, succeeds here
                // and changes nothing, while SQL Server applies the option it names.
                if (t[0].Is("ALTER"))
                {
                    // SET SINGLE_USER WITH ROLLBACK IMMEDIATE ends the other connections.
                    if (t.Any(x => x.Is("SINGLE_USER")))
                        users.ForEach(s => s.Disconnect());
                }
                else if (users.Count > 0 || Database.Equals(database, StringComparison.OrdinalIgnoreCase))
                    throw new SqlError(3702, "Cannot drop database \"" + database + "\" because it is currently in use.");
                else
                    File.Delete(server.DatabaseFile(database));
            }
            else if ((t[0].Is("BACKUP") || t[0].Is("RESTORE")) && second == "DATABASE")
            {
                string database = NameOrValue(t[2], scope);
                int disk = t.FindIndex(x => x.Is("DISK"));
                string file = NameOrValue(t[disk + 2], scope);
                if (t[0].Is("BACKUP"))
                {
                    if (!DatabaseExists(database))
                        throw new SqlError(911, "Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
                    File.Delete(file);
                    using (SqliteConnection c = Open(database))
                    using (SqliteCommand cmd = new SqliteCommand("VACUUM INTO @file", c))
                    {
                        cmd.Parameters.AddWithValue("@file", file);
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    if (!File.Exists(file))
                        throw new SqlError(3201, "Cannot open backup device '" + file + "'. Operating system error 2(The system cannot find the file specified.).");
                    if (DatabaseExists(database) && !t.Any(x => x.Is("REPLACE")))
                        throw new SqlError(3154, "The backup set holds a backup of a database other than the existing '" + database + "' database.");
                    if (server.SessionsUsing(database).Any())
                        throw new SqlError(3101, "Exclusive access could not be obtained because the database is in use.");
                    File.Copy(file, server.DatabaseFile(database), true);
                }
            }
            else if (t[0].Is("INSERT") && second == "BULK")
            {
                // The rows follow in a bulk load message.
                int i = 2;
                bulkTable = SqliteName(ObjectName(t, ref i));
            }
            else if (t[0].Is("GRANT") || t[0].Is("DENY") || t[0].Is("REVOKE"))
                Permission(t, scope);
            else
                return false;
            reply.Done(done, 1, 0, 0);
            return true;
        }

        /// <summary>
        /// GRANT, DENY or REVOKE permissions [ON [class::]securable] TO|FROM principals.
        /// </summary>
        void Permission(List<Token> t, Scope scope)
        {
            int i = 1;
            List<string> permissions = new List<string> { "" };
            for (; i < t.Count && !t[i].Is("ON") && !t[i].Is("TO") && !t[i].Is("FROM"); i++)
                if (t[i].IsSymbol(",")) permissions.Add("");
                else permissions[permissions.Count - 1] = (permissions[permissions.Count - 1] + " " + t[i].Name.ToUpperInvariant()).Trim();
            string securable = "";
            if (t[i].Is("ON"))
            {
                i++;
                string kind = "";
                if (i + 2 < t.Count && t[i + 1].IsSymbol(":") && t[i + 2].IsSymbol(":"))
                {
                    kind = t[i].Name.ToUpperInvariant();
                    i += 3;
                }
                string[] name = ObjectName(t, ref i);
                securable = kind == "" || kind == "OBJECT" ? name[0] + "." + name[1] : kind + "::" + name[1];
            }
            // The principal list stops at WITH, CASCADE or AS. WITH GRANT OPTION, CASCADE and AS
            // grantor therefore have no effect in this stub, while SQL Server honours them.
            for (i++; i < t.Count && !t[i].Is("WITH") && !t[i].Is("CASCADE") && !t[i].Is("AS"); i++)
            {
                if (t[i].IsSymbol(",")) continue;
                foreach (string permission in permissions)
                {
                    Scope values = Bind(Bind(Bind(Bind(new Scope(), "@state", t[0].Is("DENY") ? "D" : "G"), "@permission", permission), "@object", securable), "@principal", t[i].Name);
                    Run(t[0].Is("REVOKE") ? "DELETE FROM [__permissions] WHERE permission = @permission AND object = @object AND principal = @principal"
                        : "INSERT OR REPLACE INTO [__permissions] VALUES (@state, @permission, @object, @principal)", values);
                }
            }
        }

        static Scope Bind(Scope scope, string name, object value)
        {
            scope.Values[name] = value;
            return scope;
        }

        string NameOrValue(Token token, Scope scope)
        {
            return token.Kind == TokenKind.Word ? token.Name : Convert.ToString(Evaluate(new List<Token> { token }, scope), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The schema and name of [schema.]name at i; i moves past it.
        /// </summary>
        static string[] ObjectName(List<Token> t, ref int i)
        {
            string first = t[i++].Name;
            if (i + 1 < t.Count && t[i].IsSymbol("."))
            {
                i += 2;
                return new[] { first, t[i - 1].Name };
            }
            return new[] { "dbo", first };
        }

        static string SqliteName(string[] name)
        {
            return Rewriter.TableName(name[0], name[1]).Trim('[', ']');
        }

        /// <summary>
        /// The schema and name of a SQLite table or view name.
        /// </summary>
        string[] SchemaAndName(string sqliteName)
        {
            int dot = sqliteName.IndexOf('.');
            return dot > 0 && IsSchema(sqliteName.Substring(0, dot)) ? new[] { sqliteName.Substring(0, dot), sqliteName.Substring(dot + 1) } : new[] { "dbo", sqliteName };
        }

        /// <summary>
        /// Fills temporary tables for the catalog views a statement names.
        /// </summary>
        void PrepareCatalog(string sql)
        {
            Func<string, string, bool> wanted = (view, columns) =>
            {
                if (sql.IndexOf("[" + view + "]", StringComparison.OrdinalIgnoreCase) < 0) return false;
                Exec(Connection, "CREATE TEMP TABLE IF NOT EXISTS [" + view + "] (" + string.Join(", ", columns.Split(',').Select(c => c + " COLLATE NOCASE")) + ")");
                Exec(Connection, "DELETE FROM temp.[" + view + "]");
                return true;
            };
            Action<string, object[]> insert = (view, values) =>
            {
                using (SqliteCommand cmd = new SqliteCommand("INSERT INTO temp.[" + view + "] VALUES (" + string.Join(", ", values.Select((v, k) => "@v" + k)) + ")", Connection))
                {
                    for (int k = 0; k < values.Length; k++) cmd.Parameters.AddWithValue("@v" + k, values[k]);
                    cmd.ExecuteNonQuery();
                }
            };
            // Only name and database_id are filled. The ids count from 1 in the order Databases()
            // returns, so they need not match SQL Server, where master is always 1 and the view
            // has many more columns.
            if (wanted("sys.databases", "name TEXT,database_id INTEGER"))
            {
                int id = 1;
                foreach (string db in server.Databases())
                    insert("sys.databases", new object[] { db, id++ });
            }
            if (wanted("INFORMATION_SCHEMA.SCHEMATA", "CATALOG_NAME TEXT,SCHEMA_NAME TEXT,SCHEMA_OWNER TEXT"))
            {
                // SQL Server lists the current database's schemas; from master the programs
                // look up other databases by CATALOG_NAME, so master lists every database's.
                foreach (string db in server.Databases().Where(d => string.Equals(Database, "master", StringComparison.OrdinalIgnoreCase) || string.Equals(d, Database, StringComparison.OrdinalIgnoreCase)))
                    foreach (string schema in BuiltInSchemas.Concat(Schemas(db)))
                        insert("INFORMATION_SCHEMA.SCHEMATA", new object[] { db, schema, "dbo" });
            }
            // Each database gets one row, with file_id 1 and type 0, for its SQLite file. SQL
            // Server also lists each database's log file, with type 1, which never appears here.
            if (wanted("sys.master_files", "database_id,file_id,name,physical_name,type"))
            {
                int id = 1;
                foreach (string db in server.Databases())
                    insert("sys.master_files", new object[] { id++, 1, db, server.DatabaseFile(db), 0 });
            }
            if (wanted("INFORMATION_SCHEMA.ROUTINES", "ROUTINE_SCHEMA,ROUTINE_NAME,ROUTINE_TYPE"))
                foreach (object[] row in Query("SELECT name FROM [__procedures]", new Scope()))
                {
                    string key = (string)row[0];
                    insert("INFORMATION_SCHEMA.ROUTINES", new object[] { key.Substring(0, key.IndexOf('.')), key.Substring(key.IndexOf('.') + 1), "PROCEDURE" });
                }
            if (wanted("INFORMATION_SCHEMA.TABLE_PRIVILEGES", "GRANTOR,GRANTEE,TABLE_SCHEMA,TABLE_NAME,PRIVILEGE_TYPE"))
                foreach (object[] row in Query("SELECT principal, object, permission FROM [__permissions] WHERE state = 'G' AND object LIKE '%.%' AND object NOT LIKE '%::%'", new Scope()))
                {
                    string securable = (string)row[1];
                    insert("INFORMATION_SCHEMA.TABLE_PRIVILEGES", new object[] { "dbo", row[0], securable.Substring(0, securable.IndexOf('.')), securable.Substring(securable.IndexOf('.') + 1), row[2] });
                }
            bool tables = wanted("INFORMATION_SCHEMA.TABLES", "TABLE_SCHEMA,TABLE_NAME,TABLE_TYPE");
            bool views = wanted("INFORMATION_SCHEMA.VIEWS", "TABLE_SCHEMA,TABLE_NAME,VIEW_DEFINITION");
            bool columns = wanted("INFORMATION_SCHEMA.COLUMNS", "TABLE_SCHEMA,TABLE_NAME,COLUMN_NAME,ORDINAL_POSITION,DATA_TYPE");
            bool tableUsage = wanted("INFORMATION_SCHEMA.VIEW_TABLE_USAGE", "VIEW_SCHEMA,VIEW_NAME,TABLE_SCHEMA,TABLE_NAME");
            bool columnUsage = wanted("INFORMATION_SCHEMA.VIEW_COLUMN_USAGE", "VIEW_SCHEMA,VIEW_NAME,TABLE_SCHEMA,TABLE_NAME,COLUMN_NAME");
            if (!(tables || views || columns || tableUsage || columnUsage)) return;
            List<object[]> objects = Query("SELECT s.name, s.type, s.sql, m.definition FROM sqlite_master s LEFT JOIN [__modules] m ON m.name = s.name WHERE s.type IN ('table', 'view') AND s.name NOT LIKE '\\_\\_%' ESCAPE '\\' AND s.name NOT LIKE 'sqlite\\_%' ESCAPE '\\' ORDER BY s.name", new Scope());
            Dictionary<string, List<string>> columnsOf = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (object[] o in objects)
            {
                string name = (string)o[0];
                string[] full = SchemaAndName(name);
                List<object[]> info;
                try { info = Query("PRAGMA table_info([" + name + "])", new Scope()); }
                catch (SqliteException) { info = new List<object[]>(); }
                columnsOf[name] = info.Select(c => (string)c[1]).ToList();
                if (tables) insert("INFORMATION_SCHEMA.TABLES", new object[] { full[0], full[1], (string)o[1] == "view" ? "VIEW" : "BASE TABLE" });
                if (views && (string)o[1] == "view") insert("INFORMATION_SCHEMA.VIEWS", new object[] { full[0], full[1], o[3] ?? o[2] });
                // DATA_TYPE is the SQLite declared type, lowercased and cut before its first
                // parenthesis, so NVARCHAR(50) becomes nvarchar. The length, precision and
                // nullability columns that SQL Server's view also has are absent.
                if (columns)
                    foreach (object[] c in info)
                        insert("INFORMATION_SCHEMA.COLUMNS", new object[] { full[0], full[1], c[1], Convert.ToInt32(c[0]) + 1, Convert.ToString(c[2]).Split('(')[0].ToLowerInvariant() });
            }
            if (!(tableUsage || columnUsage)) return;
            // A view uses each object its SQLite text names, and the columns of those objects that
            // it names (all of them with *).
            foreach (object[] v in objects.Where(o => (string)o[1] == "view"))
            {
                string[] view = SchemaAndName((string)v[0]);
                List<Token> tokens = Lexer.Tokenize((string)v[2]);
                HashSet<string> words = new HashSet<string>(tokens.Where(x => x.Kind == TokenKind.Word).Select(x => x.Name), StringComparer.OrdinalIgnoreCase);
                bool star = tokens.Any(x => x.IsSymbol("*"));
                foreach (string used in columnsOf.Keys.Where(k => words.Contains(k) && !k.Equals((string)v[0], StringComparison.OrdinalIgnoreCase)))
                {
                    string[] table = SchemaAndName(used);
                    if (tableUsage) insert("INFORMATION_SCHEMA.VIEW_TABLE_USAGE", new object[] { view[0], view[1], table[0], table[1] });
                    if (columnUsage)
                        foreach (string column in columnsOf[used].Where(c => star || words.Contains(c)))
                            insert("INFORMATION_SCHEMA.VIEW_COLUMN_USAGE", new object[] { view[0], view[1], table[0], table[1], column });
                }
            }
        }

        /// <summary>
        /// A bulk load message: the column metadata, then rows, inserted into the table of the
        /// last INSERT BULK.
        /// </summary>
        void BulkLoad(byte[] message, TokenWriter reply)
        {
            int rows = 0;
            if (Request(reply, false, () =>
            {
                PayloadReader r = new PayloadReader(message);
                if (r.Byte() != 0x81 || bulkTable == null)
                    throw new SqlError(4819, "Cannot bulk load. The bulk data stream was incorrectly specified.");
                List<byte[]> types = new List<byte[]>();
                List<string> names = new List<string>();
                for (int count = r.UShort(); types.Count < count; )
                {
                    r.Skip(6);
                    types.Add(r.Bytes(TypeInfoLength(message[r.Position])));
                    names.Add(r.Unicode(r.Byte()));
                }
                string insert = "INSERT INTO [" + bulkTable + "] (" + string.Join(", ", names.Select(n => "[" + n + "]")) + ") VALUES (" + string.Join(", ", names.Select((n, k) => "@c" + k)) + ")";
                for (; !r.AtEnd && message[r.Position] == 0xD1; rows++)
                {
                    r.Skip(1);
                    Scope values = new Scope();
                    for (int k = 0; k < types.Count; k++)
                    {
                        // A value is read as a parameter: its column's type info, then its bytes.
                        byte[] typed = new byte[types[k].Length + message.Length - r.Position];
                        Buffer.BlockCopy(types[k], 0, typed, 0, types[k].Length);
                        Buffer.BlockCopy(message, r.Position, typed, types[k].Length, message.Length - r.Position);
                        PayloadReader value = new PayloadReader(typed);
                        string declared;
                        Bind(values, "@c" + k, ParameterReader.Read(value, out declared));
                        r.Skip(value.Position - types[k].Length);
                    }
                    Run(insert, values);
                }
            }))
                reply.Done(0xFD, 0x10, 0, rows);
        }

        /// <summary>
        /// The bytes of a TYPE_INFO with this type byte: the type and its length, precision and
        /// scale, maximum length and collation, as the type has them.
        /// </summary>
        static int TypeInfoLength(byte type)
        {
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: case 0x6E: case 0x29: case 0x2A: case 0x2B: return 2;
                case 0xA5: case 0xAD: return 3;
                case 0x6A: case 0x6C: return 4;
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: return 8;
                default: return 1;
            }
        }

        /// <summary>
        /// Ends this connection, as another's ROLLBACK IMMEDIATE does.
        /// </summary>
        void Disconnect()
        {
            server.Add(this, false);
            try { client.Client.Shutdown(System.Net.Sockets.SocketShutdown.Both); } catch (Exception) { }
        }
    }
}

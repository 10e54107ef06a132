// Stand-in for SQL Server (stubs/SqlServer): one client connection: login, requests, replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    class SqlError : Exception
    {
        public int Number;
        public byte Severity;
        public byte State;

        public SqlError(int number, string message, byte severity = 16, byte state = 1)
            : base(message)
        {
            Number = number;
            Severity = severity;
            State = state;
        }
    }

    class Parameter
    {
        public string Name;
        public object Value;
        public string Declared;
        public bool Output;
    }

    partial class Session
    {
        static readonly HashSet<string> BuiltInSchemas = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dbo", "sys", "INFORMATION_SCHEMA", "guest" };
        static int nextSpid = 51;

        readonly Server server;
        readonly TdsStream tds;
        public readonly int Spid = System.Threading.Interlocked.Increment(ref nextSpid);
        public string Login = "sa", AppName = "", Database = "master";
        string loginDatabase = "master";
        public int TranCount;
        public long LastRowCount;
        public readonly HashSet<string> TableVariables = new HashSet<string>();
        SqliteConnection connection;
        readonly Rewriter rewriter;
        readonly TcpClient client;

        public Session(Server server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            server.Add(this, true);
            tds = new TdsStream(client.GetStream());
            rewriter = new Rewriter(this);
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = tds.ReadMessage(out type)) != null)
                {
                    TokenWriter reply = new TokenWriter();
                    // A pooled connection handed out again starts in its login database.
                    if ((tds.Status & 0x18) != 0 && type != 0x10 && !Database.Equals(loginDatabase, StringComparison.OrdinalIgnoreCase) && TranCount == 0)
                        Use(loginDatabase, reply);
                    switch (type)
                    {
                        case 0x12: tds.WriteMessage(0x04, PreLogin()); continue;
                        case 0x10: Login7(message, reply); break;
                        case 0x01: Batch(message, reply); break;
                        case 0x03: Rpc(message, reply); break;
                        case 0x0E: TransactionManager(message, reply); break;
                        case 0x07: BulkLoad(message, reply); break;
                        case 0x06: reply.Done(0xFD, 0x20, 0, 0); break;
                        default: reply.Message(true, 50000, 1, 16, "Unsupported request " + type, null, 1); reply.Done(0xFD, 2, 0, 0); break;
                    }
                    tds.WriteMessage(0x04, reply.ToArray());
                }
            }
            catch (IOException) { }
            finally
            {
                server.Add(this, false);
                connection?.Dispose();
            }
        }

        static byte[] PreLogin()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off).
            byte[][] values = { new byte[] { 13, 0, 0x13, 0x88, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int header = values.Length * 5 + 1;
            MemoryStream m = new MemoryStream();
            int offset = header;
            for (int i = 0; i < values.Length; i++)
            {
                m.WriteByte((byte)i);
                m.WriteByte((byte)(offset >> 8)); m.WriteByte((byte)offset);
                m.WriteByte((byte)(values[i].Length >> 8)); m.WriteByte((byte)values[i].Length);
                offset += values[i].Length;
            }
            m.WriteByte(0xFF);
            foreach (byte[] v in values) m.Write(v, 0, v.Length);
            return m.ToArray();
        }

        void Login7(byte[] message, TokenWriter reply)
        {
            PayloadReader r = new PayloadReader(message);
            r.Skip(4);
            r.Skip(4);
            int packetSize = r.Int();
            r.Skip(4 + 4 + 4 + 4 + 4 + 4);
            Func<string> field = () =>
            {
                int offset = r.UShort(), length = r.UShort();
                return Encoding.Unicode.GetString(message, offset, length * 2);
            };
            field();
            Login = field();
            field();
            AppName = field();
            field();
            field();
            field();
            field();
            string database = field();
            // The password field is never read or checked, so any login name is accepted, unlike
            // SQL Server, which rejects a wrong password; an empty name becomes sa.
            if (!string.IsNullOrEmpty(Login) == false) Login = "sa";
            TriggerLoginFunction.Login = Login;
            try
            {
                if (!string.IsNullOrEmpty(database))
                    Use(database, null);
                loginDatabase = Database;
            }
            catch (SqlError e)
            {
                reply.Message(true, 4060, 1, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.", null, 1);
                reply.Done(0xFD, 2, 0, 0);
                return;
            }
            if (packetSize >= 512 && packetSize <= 32767)
                tds.PacketSize = packetSize;
            reply.EnvChange(1, TokenWriter.BVarCharBytes(Database), TokenWriter.BVarCharBytes("master"));
            reply.EnvChange(7, TokenWriter.BVarByte(TokenWriter.Collation), new byte[] { 0 });
            reply.EnvChange(4, TokenWriter.BVarCharBytes(tds.PacketSize.ToString(CultureInfo.InvariantCulture)), TokenWriter.BVarCharBytes("4096"));
            TokenWriter ack = new TokenWriter();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.BVarChar("Microsoft SQL Server");
            ack.Bytes(new byte[] { 13, 0, 0x13, 0x88 });
            byte[] body = ack.ToArray();
            reply.Byte(0xAD);
            reply.UShort(body.Length);
            reply.Bytes(body);
            reply.Done(0xFD, 0, 0, 0);
        }

        static int SkipAllHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        void Batch(byte[] message, TokenWriter reply)
        {
            int start = SkipAllHeaders(message);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            Request(reply, false, () => ExecuteBatch(sql, new Scope(), reply, 0xFD));
            reply.Done(0xFD, 0, 0, 0);
        }

        void Rpc(byte[] message, TokenWriter reply)
        {
            PayloadReader r = new PayloadReader(message, SkipAllHeaders(message));
            ushort nameLength = r.UShort();
            string name;
            if (nameLength == 0xFFFF)
            {
                ushort id = r.UShort();
                name = id == 10 ? "sp_executesql" : "proc" + id;
            }
            else
                name = r.Unicode(nameLength);
            r.UShort();
            List<Parameter> parameters = new List<Parameter>();
            while (!r.AtEnd)
            {
                byte nameLen = r.Byte();
                string pname = r.Unicode(nameLen);
                byte status = r.Byte();
                string declared;
                object value = ParameterReader.Read(r, out declared);
                parameters.Add(new Parameter { Name = pname, Value = value, Declared = declared, Output = (status & 1) != 0 });
            }
            int returnStatus = 0;
            bool ok = Request(reply, true, () => returnStatus = CallProcedure(name, parameters, reply));
            if (ok)
            {
                reply.ReturnStatus(returnStatus);
                for (int i = 0; i < parameters.Count; i++)
                {
                    Parameter p = parameters[i];
                    if (!p.Output || string.IsNullOrEmpty(p.Name)) continue;
                    reply.Byte(0xAC);
                    reply.UShort(i);
                    reply.BVarChar(p.Name);
                    reply.Byte(1);
                    reply.Int(0);
                    reply.UShort(1);
                    ColumnType type = ColumnType.FromDeclared(p.Declared) ?? ColumnType.FromValue(p.Value) ?? new ColumnType(Kind.NVarChar);
                    type.WriteTypeInfo(reply);
                    type.WriteValue(reply, p.Value);
                }
            }
            reply.Done(0xFE, ok ? 0 : 2, 0, 0);
        }

        /// <summary>
        /// Runs a request, turning its failure into an ERROR token; true when it succeeded.
        /// </summary>
        bool Request(TokenWriter reply, bool inProc, Action work)
        {
            try
            {
                work();
                return true;
            }
            catch (Exception e)
            {
                SqlError error = e as SqlError ?? (e is SqliteException ? Map((SqliteException)e) : new SqlError(50000, e.Message));
                reply.Message(true, error.Number, error.State, error.Severity, error.Message, null, 1);
                reply.Done((byte)(inProc ? 0xFF : 0xFD), 2 | 1, 0, 0);
            }
            return false;
        }

        static SqlError Map(SqliteException e)
        {
            string m = e.Message;
            int at;
            if ((at = m.IndexOf("no such table:", StringComparison.Ordinal)) >= 0)
                return new SqlError(208, "Invalid object name '" + m.Substring(at + 14).Trim() + "'.");
            if ((at = m.IndexOf("no such column:", StringComparison.Ordinal)) >= 0)
                return new SqlError(207, "Invalid column name '" + m.Substring(at + 15).Trim() + "'.");
            if (m.Contains("UNIQUE constraint failed"))
                return new SqlError(2627, "Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key. " + m);
            if (m.Contains("NOT NULL constraint failed"))
                return new SqlError(515, "Cannot insert the value NULL into column. " + m);
            if (m.Contains("FOREIGN KEY constraint failed"))
                return new SqlError(547, "The statement conflicted with a FOREIGN KEY constraint. " + m);
            if (m.Contains("already exists"))
                return new SqlError(2714, "There is already an object with that name in the database. " + m);
            if (m.Contains("syntax error"))
                return new SqlError(102, "Incorrect syntax. " + m);
            return new SqlError(50000, m);
        }

        void TransactionManager(byte[] message, TokenWriter reply)
        {
            PayloadReader r = new PayloadReader(message, SkipAllHeaders(message));
            ushort request = r.UShort();
            byte[] descriptor = BitConverter.GetBytes((long)Spid);
            Request(reply, false, () =>
            {
                switch (request)
                {
                    case 5:
                        Transaction("BEGIN");
                        reply.EnvChange(8, TokenWriter.BVarByte(descriptor), new byte[] { 0 });
                        break;
                    case 7:
                        Transaction("COMMIT");
                        reply.EnvChange(9, new byte[] { 0 }, TokenWriter.BVarByte(descriptor));
                        break;
                    case 8:
                        {
                            string savepoint = TransactionName(r);
                            byte flags = r.Byte();
                            if (savepoint.Length > 0)
                                Run("ROLLBACK TO [" + savepoint + "]", new Scope());
                            else
                            {
                                Transaction("ROLLBACK");
                                reply.EnvChange(10, new byte[] { 0 }, TokenWriter.BVarByte(descriptor));
                            }
                            if ((flags & 1) != 0)
                            {
                                Transaction("BEGIN");
                                reply.EnvChange(8, TokenWriter.BVarByte(descriptor), new byte[] { 0 });
                            }
                            break;
                        }
                    case 9:
                        Run("SAVEPOINT [" + TransactionName(r) + "]", new Scope());
                        break;
                }
            });
            reply.Done(0xFD, 0, 0, 0);
        }

        static string TransactionName(PayloadReader r)
        {
            // The length is a byte count, not a character count.
            byte bytes = r.Byte();
            return r.Unicode(bytes / 2);
        }

        /// <summary>
        /// BEGIN, COMMIT or ROLLBACK of the session's transaction (nested BEGINs only count).
        /// </summary>
        public void Transaction(string what)
        {
            SqliteConnection c = Connection;
            if (what == "BEGIN")
            {
                if (TranCount++ == 0) Exec(c, "BEGIN");
            }
            else if (what == "COMMIT")
            {
                if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                if (--TranCount == 0) Exec(c, "COMMIT");
            }
            else
            {
                if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                TranCount = 0;
                Exec(c, "ROLLBACK");
            }
        }

        static void Exec(SqliteConnection c, string sql)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, c))
                cmd.ExecuteNonQuery();
        }

        #region databases

        public bool DatabaseExists(string name)
        {
            // master always counts as existing, even without a file; every other database exists
            // only when the server's file for it is present.
            return name.Equals("master", StringComparison.OrdinalIgnoreCase) || File.Exists(server.DatabaseFile(name));
        }

        public bool IsSchema(string name)
        {
            if (BuiltInSchemas.Contains(name)) return true;
            return Schemas(Database).Contains(name, StringComparer.OrdinalIgnoreCase);
        }

        List<string> Schemas(string database)
        {
            List<string> result = new List<string>();
            string file = server.DatabaseFile(database);
            if (!File.Exists(file)) return result;
            SqliteConnection c = database.Equals(Database, StringComparison.OrdinalIgnoreCase) && connection != null ? connection : Open(database);
            try
            {
                using (SqliteCommand cmd = new SqliteCommand("SELECT name FROM [__schemas]", c))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                    while (reader.Read()) result.Add(reader.GetString(0));
            }
            finally
            {
                if (c != connection) c.Dispose();
            }
            return result;
        }

        SqliteConnection Open(string database)
        {
            SqliteConnection c = new SqliteConnection("Data Source=" + server.DatabaseFile(database) + ";Version=3;BinaryGUID=False;Default Timeout=30;");
            c.Open();
            Exec(c, "PRAGMA busy_timeout = 30000");
            Exec(c, "CREATE TABLE IF NOT EXISTS [__schemas] (name TEXT PRIMARY KEY COLLATE NOCASE)");
            Exec(c, "CREATE TABLE IF NOT EXISTS [__procedures] (name TEXT PRIMARY KEY COLLATE NOCASE, parameters TEXT, body TEXT)");
            Exec(c, "CREATE TABLE IF NOT EXISTS [__extended_properties] (name TEXT COLLATE NOCASE, objname TEXT COLLATE NOCASE, value TEXT, PRIMARY KEY (name, objname))");
            Exec(c, "CREATE TABLE IF NOT EXISTS [__triggers] (name TEXT PRIMARY KEY COLLATE NOCASE, tbl TEXT, events TEXT, body TEXT, enabled INTEGER)");
            Exec(c, "CREATE TABLE IF NOT EXISTS [__modules] (name TEXT PRIMARY KEY COLLATE NOCASE, definition TEXT)");
            Exec(c, "CREATE TABLE IF NOT EXISTS [__permissions] (state TEXT, permission TEXT COLLATE NOCASE, object TEXT COLLATE NOCASE, principal TEXT COLLATE NOCASE, PRIMARY KEY (permission, object, principal))");
            return c;
        }

        public SqliteConnection Connection
        {
            get
            {
                if (connection == null) connection = Open(Database);
                return connection;
            }
        }

        /// <summary>
        /// Makes the database current; reply gets the change of database.
        /// </summary>
        void Use(string name, TokenWriter reply)
        {
            if (!DatabaseExists(name))
                throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            if (TranCount > 0)
                throw new SqlError(50000, "USE is not supported inside a transaction by this stand-in.");
            string old = Database;
            connection?.Dispose();
            connection = null;
            Database = name.Equals("master", StringComparison.OrdinalIgnoreCase) ? "master" : name;
            connection = Open(Database);
            reply?.EnvChange(1, TokenWriter.BVarCharBytes(Database), TokenWriter.BVarCharBytes(old));
        }

        void CreateDatabase(string name)
        {
            if (DatabaseExists(name))
                throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
            Open(name).Dispose();
        }

        #endregion
    }
}

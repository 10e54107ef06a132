// Stand-in for SQL Server (stubs/SqlServer): a small working replacement for the SQL Server that
// the library's code talks to. It listens on 127.0.0.1, speaks the part of TDS that Mono's
// SqlClient uses, and runs every statement on SQLite: one file per database in its data folder.
// Usage: mono SqlServer.exe PORT [DATA-FOLDER]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    class Server
    {
        readonly string folder;
        readonly List<Session> sessions = new List<Session>();

        public Server(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public string DatabaseFile(string name)
        {
            return Path.Combine(folder, name.ToLowerInvariant() + ".sqlite");
        }

        /// <summary>
        /// The databases: master and one a file.
        /// </summary>
        public IEnumerable<string> Databases()
        {
            return new[] { "master" }.Concat(Directory.GetFiles(folder, "*.sqlite").Select(Path.GetFileNameWithoutExtension).Where(n => n != "master"));
        }

        public void Add(Session session, bool connected)
        {
            lock (sessions)
                if (connected) sessions.Add(session); else sessions.Remove(session);
        }

        /// <summary>
        /// The connections whose current database this is.
        /// </summary>
        public List<Session> SessionsUsing(string database)
        {
            lock (sessions)
                return sessions.Where(s => s.Database.Equals(database, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SqlServer.exe PORT [DATA-FOLDER]");
                return 2;
            }
            int port = int.Parse(args[0]);
            Server server = new Server(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                Thread thread = new Thread(() => new Session(server, client).Run()) { IsBackground = true };
                thread.Start();
            }
        }
    }
}

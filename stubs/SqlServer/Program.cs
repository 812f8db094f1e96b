// Stand-in for SQL Server, which cannot be had here: a small TDS server for the site's System.Data.SqlClient that
// hands every statement on to PostgreSQL. Usage: dotnet SqlServer.dll <port> "<Npgsql connection string>";
// TDS_TRACE=1 in the environment prints each statement as received and as handed on.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServer <port> \"Host=127.0.0.1;Port=5432;Database=...;Username=...;Password=...\"");
                return 2;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0] + ", handing statements on to PostgreSQL");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                Session session = new Session(client, args[1]);
                Thread t = new Thread(session.Run);
                t.IsBackground = true;
                t.Start();
            }
        }
    }
}

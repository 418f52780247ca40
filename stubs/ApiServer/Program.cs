// Stand-in for the product's REST API server (with its upload and push hosts) as a program:
//   mono ApiServer.exe [--port N] [--tls-port N] [--push-port N] [--user email:password[:plan[:team]]]... [--sso domain]...
//        [--message text]...
// Ports default to free ones; each --message is a server message for every --user; it prints its addresses and
// serves until stopped (Ctrl+C).
using System;
using System.Threading;

namespace ApiServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0, tlsPort = 0, pushPort = 0;
            string cert = null;
            var users = new System.Collections.Generic.List<string>();
            var sso = new System.Collections.Generic.List<string>();
            var messages = new System.Collections.Generic.List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--tls-port": tlsPort = int.Parse(args[i + 1]); break;
                    case "--push-port": pushPort = int.Parse(args[i + 1]); break;
                    case "--cert": cert = args[i + 1]; break;
                    case "--user": users.Add(args[i + 1]); break;
                    case "--sso": sso.Add(args[i + 1]); break;
                    case "--message": messages.Add(args[i + 1]); break;
                    default:
                        Console.Error.WriteLine("usage: ApiServer.exe [--port N] [--tls-port N] [--push-port N] [--cert file.pfx] [--user email:password[:plan[:team]]]... [--sso domain]... [--message text]...");
                        return 2;
                }
            }
            var server = new ApiServerHost(port, tlsPort, pushPort, cert);
            server.Start();
            foreach (var u in users)
            {
                var p = u.Split(':');
                server.AddUser(p[0], p[1], p.Length > 2 ? p[2] : "free", p.Length > 3 ? p[3] : null);
                foreach (var m in messages)
                    server.AddMessage(p[0], null, m);
            }
            foreach (var d in sso)
                server.AddSsoDomain(d);
            Console.WriteLine("API:    " + server.BaseUrl);
            Console.WriteLine("TLS:    " + server.TlsBaseUrl + "   (set BrariVoHost to this)");
            Console.WriteLine("Push:   " + server.PushHost + "   (set BrariVoPushHost to this, BrariVoPushKey to " + ApiServerHost.PushKey + ")");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}

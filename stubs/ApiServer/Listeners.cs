// Stand-in for the REST API server's front ends: the API over plain HTTP on 127.0.0.1 (HttpListener) and the
// same API plus the upload endpoint over TLS (TcpListener + SslStream with the shipped certificate, which works
// under Mono without binding certificates to ports).
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace ApiServer
{
    internal class PlainFrontEnd
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<ApiRequest, ApiResponse> _handle;

        public PlainFrontEnd(int port, Func<ApiRequest, ApiResponse> handle)
        {
            _handle = handle;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "api-http" }.Start();
        }

        public void Stop()
        {
            try { _listener.Close(); } catch { }
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            try
            {
                var req = new ApiRequest { Method = ctx.Request.HttpMethod.ToUpperInvariant(), Headers = ctx.Request.Headers };
                req.SetTarget(ctx.Request.RawUrl);
                using (var ms = new MemoryStream())
                {
                    if (ctx.Request.HasEntityBody)
                        ctx.Request.InputStream.CopyTo(ms);
                    req.Body = ms.ToArray();
                }
                var resp = _handle(req);
                ctx.Response.StatusCode = resp.Status;
                ctx.Response.ContentType = resp.ContentType;
                foreach (string key in resp.Headers)
                {
                    if (key == "Location")
                        ctx.Response.RedirectLocation = resp.Headers[key];
                    else
                        ctx.Response.AddHeader(key, resp.Headers[key]);
                }
                ctx.Response.ContentLength64 = resp.Body.Length;
                if (req.Method != "HEAD")
                    ctx.Response.OutputStream.Write(resp.Body, 0, resp.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { ctx.Response.Abort(); } catch { }
            }
        }
    }

    internal class TlsFrontEnd
    {
        private readonly TcpListener _listener;
        private readonly X509Certificate2 _cert;
        private readonly Func<ApiRequest, ApiResponse> _handle;

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public TlsFrontEnd(int port, X509Certificate2 cert, Func<ApiRequest, ApiResponse> handle)
        {
            _cert = cert;
            _handle = handle;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "api-https" }.Start();
        }

        public void Stop()
        {
            try { _listener.Stop(); } catch { }
        }

        private void Loop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    using (var ssl = new SslStream(client.GetStream(), false))
                    {
                        ssl.AuthenticateAsServer(_cert, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                        var req = RawHttp.Read(ssl);
                        if (req == null)
                            return;
                        req.Secure = true;
                        RawHttp.Write(ssl, _handle(req), req.Method == "HEAD");
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("tls: " + ex.Message);
                }
            }
        }
    }
}

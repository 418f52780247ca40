using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BrariVo.Data.Core;
using CommonServiceLocator;

namespace BrariVo.Tests.Data
{
    /// <summary>
    /// API host on 127.0.0.1 answering every request with Status and Body, and the settings the
    /// BrariVo.Data services take from the service locator (no proxy, a user agent, this host, a token).
    /// </summary>
    sealed class LocalApi : ServiceLocatorImplBase, IBrariVoContextLocator, IProxyHelper, IUserAgentSource, IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public string Url { get; }
        public int Status = 200;
        public string Body = "";
        public string LastRequest;
        public string LastAuthorization;

        public LocalApi()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
            ServiceLocator.SetLocatorProvider(() => this);
        }

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch { return; }
                LastRequest = ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery;
                LastAuthorization = ctx.Request.Headers["Authorization"];
                byte[] bytes = Encoding.UTF8.GetBytes(Body);
                ctx.Response.StatusCode = Status;
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        protected override object DoGetInstance(Type serviceType, string key) => this;
        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[] { this };

        public string GetHostname() => Url;
        public string GetJwtExchangeHost() => Url + "graphql";
        public BrariVoContext Get() => new BrariVoContext("token-1");
        public Task<BrariVoContext> GetAsync() => Task.FromResult(Get());
        public Task SetAsync(BrariVoContext context) => Task.FromResult(true);
        public Task ClearAsync() => Task.FromResult(true);
        public WebProxy CreateProxy(IProxyConfig config) => null;
        public IWebProxy Reload() => null;
        public string GetUserAgent() => "BrariVoTests";

        public void Dispose() => _listener.Close();
    }
}

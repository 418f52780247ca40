/*
 * Builds the web proxy for outgoing requests from the saved proxy settings. When no custom proxy
 * is enabled, it falls back to the system proxy.
 */
using BrariVo.Common.Configuration;
using BrariVo.Data.Core;
using System;
using System.Net;

namespace BrariVo.Common.Communication
{
    public class ProxyHelper : IProxyHelper
    {
        private ISettingsProvider _settings;

        public ProxyHelper(ISettingsProvider settings)
        {
            _settings = settings;
        }

        public IWebProxy Reload()
        {
            IWebProxy proxy = CreateProxy(_settings.Proxy);
            if (proxy == null)
                proxy = WebRequest.GetSystemWebProxy();
            return proxy;
        }

        public WebProxy CreateProxy(IProxyConfig config)
        {
            if (!config.IsCustomEnabled)
                return null;

            var port = config.Port ?? 80;
            var uri = string.Empty;
            if (config.Uri.StartsWith("http"))
            {
                uri = $"{config.Uri}:{port}";
            }
            else
            {
                var scheme = "http://";
                if (port == 443)
                    scheme = "https://";
                uri = $"{scheme}{config.Uri}:{port}";
            }
            var proxy = new WebProxy(new Uri(uri));

            if (config.IsAuthenticationRequired)
                proxy.Credentials = new NetworkCredential(config.Username, config.Password);

            return proxy;
        }
    }
}

/*
 * Checks whether a proxy configuration works by sending one request through it to the configured
 * service host. The result is reported as a boolean instead of as an exception.
 */
using BrariVo.Common.Environment;
using BrariVo.Data.Core;
using System;
using System.Net;
using System.Threading.Tasks;

namespace BrariVo.Common.Communication
{
    public class ProxyTester : IProxyTester
    {
        private ILogger _logger;
        private IProxyHelper _helper;
        private IBrariVoContextLocator _contextLocator;

        public ProxyTester(ILogger logger, IProxyHelper helper, IBrariVoContextLocator contextLocator)
        {
            _logger = logger;
            _helper = helper;
            _contextLocator = contextLocator;
        }

        public async Task<bool> Test(IProxyConfig config)
        {
            // Only a null config throws. A failure while building the proxy or sending the request
            // returns false.
            if (config == null)
                throw new ArgumentNullException("config");
            try
            {
                // When the custom proxy is disabled, CreateProxy returns null and the request goes
                // out with no proxy at all, so the test checks the direct connection.
                var proxy = _helper.CreateProxy(config);
                return await InvokeTest(proxy);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private async Task<bool> InvokeTest(WebProxy proxy)
        {
            try
            {
                var webClient = new WebClient();
                var request = (HttpWebRequest)WebRequest.Create(_contextLocator.GetHostname());
                request.Proxy = proxy;
                request.Timeout = 5000;
                // A response without an error status returns true. A WebException from an error
                // status, a timeout or a connection failure is logged and gives false.
                await request.GetResponseAsync();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, false);
                return false;
            }
        }
    }
}

using System.Net;
using BrariVo.Common.Communication;
using BrariVo.Common.Model;
using Xunit;

namespace BrariVo.Tests.Common
{
    public class ProxyHelperTests
    {
        static WebProxy Create(string uri, int? port, bool enabled = true)
        {
            var config = new ProxyConfig { IsCustomEnabled = enabled, Uri = uri, Port = port };
            return new ProxyHelper(null).CreateProxy(config);
        }

        [Fact]
        public void ProxyAddressFromConfig()
        {
            // A bare host gets https only on the HTTPS port, and a missing port is 80.
            Assert.Equal(443, Create("proxy.local", 443).Address.Port);
            Assert.Equal("https", Create("proxy.local", 443).Address.Scheme);
            Assert.Equal("http", Create("proxy.local", 433).Address.Scheme);
            Assert.Equal(80, Create("proxy.local", null).Address.Port);
            Assert.Equal("http://proxy.local:8080/", Create("http://proxy.local", 8080).Address.ToString());
            Assert.Null(Create("proxy.local", 8080, enabled: false));
        }

        [Fact]
        public void ProxyCarriesCredentialsWhenAuthenticationIsRequired()
        {
            var config = new ProxyConfig { IsCustomEnabled = true, Uri = "proxy.local", Port = 3128, IsAuthenticationRequired = true, Username = "ann", Password = "secret" };

            var credentials = (NetworkCredential)new ProxyHelper(null).CreateProxy(config).Credentials;

            Assert.Equal("ann", credentials.UserName);
            Assert.Equal("secret", credentials.Password);
        }
    }
}

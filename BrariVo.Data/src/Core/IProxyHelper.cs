using System.Net;

namespace BrariVo.Data.Core
{
    /// <summary>
    /// Supplies the proxy that ServiceBase applies to its client before each request.
    /// </summary>
    public interface IProxyHelper
    {
        WebProxy CreateProxy(IProxyConfig config);

        /// <summary>
        /// Gets and sets the current proxy
        /// </summary>
        IWebProxy Reload();
    }
}

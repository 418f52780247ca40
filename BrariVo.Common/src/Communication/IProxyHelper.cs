/*
 * Builds a WebProxy from an IProxyConfig.
 */
using System.Net;
using BrariVo.Common.Model;

namespace BrariVo.Common.Communication
{
    public interface IProxyHelper
    {
        WebProxy CreateProxy(IProxyConfig config);
    }
}

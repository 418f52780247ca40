/*
 * Describes proxy settings: address, optional port, optional credentials, and flags for custom use
 * and authentication, plus a Copy method and an asynchronous validity check.
 */
using System.Threading.Tasks;

namespace BrariVo.Data.Core
{
    public interface IProxyConfig
    {
        #region Properties

        bool IsAuthenticationRequired { get; set; }
        bool IsCustomEnabled { get; set; }
        string Password { get; set; }
        int? Port { get; set; }
        string Uri { get; set; }
        string Username { get; set; }

        #endregion

        #region Methods

        IProxyConfig Copy();

        Task<bool> Validate();

        #endregion
    }
}

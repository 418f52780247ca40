using BrariVo.Data.Core;
using System.Threading.Tasks;
using BrariVo.Data.Model;

namespace BrariVo.Data.Services
{
    /// <summary>
    /// Support request; the contact/support endpoint may answer with an empty body, which is
    /// accepted.
    /// </summary>
    public interface ISupportService
    {
        /// <summary>
        /// Creates a support case for a given email address and message
        /// </summary>
        /// <param name="email">Email for support</param>
        /// <param name="message">Message</param>
        Task GetSupport(string email, string message);
    }
}

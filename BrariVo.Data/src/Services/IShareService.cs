using BrariVo.Data.Core;
using System.Threading.Tasks;
using BrariVo.Data.Services;
using BrariVo.Data.Exceptions;
using ZalbeVo;

namespace BrariVo.Data.Services
{
    /// <summary>
    /// Sends a share notification for one item.
    /// </summary>
    public interface IShareService
    {
        /// <summary>
        /// Shares a given item with specified addresses
        /// </summary>
        /// <param name="brariVoItem">Item to be shared</param>
        /// <param name="addresses">List of emails to be sharing on</param>
        /// <param name="message">Optional message to be sent with the share</param>
        Task Share(BrariVoItem brariVoItem, string[] addresses, string message);
    }
}

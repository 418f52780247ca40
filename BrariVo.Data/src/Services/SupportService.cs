/*
 * Sends a support request by POSTing the email and message, nested under a message key, to
 * contact/support.
 */
using System.Threading.Tasks;
using BrariVo.Data.Core;
using RestSharp;

namespace BrariVo.Data.Services
{
    public class SupportService : AuthorizedServiceBase, ISupportService
    {
        public SupportService(IBrariVoContextLocator contextLocator)
            : base(contextLocator)
        {
        }

        public Task GetSupport(string email, string message)
        {
            var content = new {message = new {email, message}};
            return ExecuteAsync<object>("contact/support", Method.POST, content);
        }
    }
}

/*
 * Sends account requests that need no signed-in context: password reset, registration and
 * resending a confirmation email. Each is a POST through ServiceBase.
 */
using System.Threading.Tasks;
using BrariVo.Data.Core;
using RestSharp;

namespace BrariVo.Data.Services
{
    public class AccountService : ServiceBase, IAccountService
    {
        public AccountService(IBrariVoContextLocator contextLocator)
            : base(contextLocator)
        {
        }

        public Task ForgotPasswordAsync(string email)
        {
            // The address is nested under a user key, giving a body of the form {user: {email}}.
            var content = new { user = new { email } };
            return ExecuteAsync<object>("reset", Method.POST, content);
        }

        public Task CreateAccountAsync(string email, string passoword)
        {
            var data = new { user = new { email, password = passoword, operating_system = "1" } };
            return ExecuteAsync<object>("register", Method.POST, data);
        }

        public Task ResentConfirmationEmail(string email, string host)
        {
            // Builds a client for the given host instead of the default one, so this request goes
            // to that server.
            var client = CreateClient(host);
            return ExecuteAsync<object>(client, "account/resend_confirmation", RestSharp.Method.POST, new { email = email });
        }
    }
}

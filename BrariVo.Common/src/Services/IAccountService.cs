/*
 * Account actions that do not need a session: password reset, registration, limit messages and
 * confirmation email resend.
 */
using System.Threading.Tasks;
using ZalbeVo;

namespace BrariVo.Common.Services
{
    public interface IAccountService
    {
        Task<bool> ForgotPassword(string username);
        Task<bool> RegisterAccount(string email, string password);

        Task<BrariVoMessageContainer> GetRandomLimitMessage();

        Task ResentConfirmationEmail(string UserName);
    }
}

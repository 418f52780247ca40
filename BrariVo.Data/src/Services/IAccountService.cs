using System.Threading.Tasks;

namespace BrariVo.Data.Services
{
    /// <summary>
    /// Account actions that need no logged-in session.
    /// </summary>
    public interface IAccountService
    {
        /// <summary>
        /// Triggers a PUT call that causes Cloud Server to send an email with a new password to the user's email address.
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        Task ForgotPasswordAsync(string username);

        /// <summary>
        /// Triggers a POST call that creates an account on Cloud Server with the given username and password. Usernames must be an email address.
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        Task CreateAccountAsync(string email, string password);

        /// <summary>
        /// Triggers a POST call that causes Cloud Server to send an email with a confirmation email to the user's email address.
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="host"></param>
        /// <returns></returns>
        Task ResentConfirmationEmail(string UserName, string host);

    }
}

/*
 * Navigation between authorization screens and a loading view; every optional name or error
 * argument defaults to null.
 */
namespace BrariVo.Common.UserInterface
{
    public interface IAuthorizationNavigator
    {
        void SignIn(string defaultName = null, string error = null);

        void RegisterAccount(string defaultName = null);

        void ForgotPassword(string defaultName = null);

        void ConfirmEmail(string defaultName = null);

        void SSO(string defaultName = null);

        void Loading();
    }
}

/*
 * Exposes sign-in and sign-out as tasks over the shared IBrariVoWrapper. Each sign-in awaits the
 * wrapper call, then returns the wrapper's AccountDetails, so the caller gets whatever user the
 * wrapper holds once that call finishes.
 */
using System.Threading.Tasks;
using ZalbeVo;

namespace BrariVo.Common.Communication
{
    public class AuthorizationService : WrapperServiceBase
    {
        public AuthorizationService(IBrariVoWrapper wrapper) : base(wrapper)
        {
        }

        public async Task<BrariVoUser> AuthorizeAsync(string email, string password)
        {
           await _wrapper.SignIn(email, password, false);
           return _wrapper.AccountDetails;
        }

        public async Task<BrariVoUser> SignInWithTokenAsync(string email, string token)
        {
            await _wrapper.SignInWithToken(email, token);
            return _wrapper.AccountDetails;
        }

        public async Task<BrariVoUser> SignInDigestAsync(string userName, string passwordHash)
        {
            // Passing true tells the wrapper that passwordHash is already hashed, unlike
            // AuthorizeAsync, which passes false with a plain password.
            await _wrapper.SignIn(userName, passwordHash, true);
            return _wrapper.AccountDetails;
        }

        public async Task<bool> SignOut()
        {
            await _wrapper.SignOut();
            // Returns true once the wrapper's sign-out has completed; if that call throws, the
            // exception reaches the caller instead.
            return true;
        }
    }
}

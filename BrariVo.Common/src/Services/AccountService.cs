/*
 * Handles account actions. Sign-out asks for confirmation while uploads are running and cancels
 * those uploads before it signs out. Sign-in calls go through the shared wrapper. ForgotPassword,
 * RegisterAccount and ResentConfirmationEmail each build a fresh BrariVoClient from GetClient
 * instead of the wrapper's client.
 */
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Common.Data;
using BrariVo.Common.UserInterface;
using ZalbeVo;

namespace BrariVo.Common.Services
{
    public class AccountService : ServiceBase, IAccountService
    {
        private readonly IVersionInfo _versionInfo;
        private readonly IDataSource _dataSource;

        public AccountService(IBrariVoWrapper wrapper, IDataSource dataSource, IVersionInfo versionInfo) : base(wrapper)
        {
            _versionInfo = versionInfo;
            _dataSource = dataSource;
        }

        /// <summary>
        /// Returns whether sign-out actually happened. With no uploads in progress it signs out at
        /// once. Otherwise a Yes/No dialog decides, and No leaves both the uploads and the session
        /// untouched.
        /// </summary>
        public async Task<bool> SignOut()
        {
            var signOut = true;
            var uploadsInProgress = _dataSource.GetItemsInProgress();
            if (uploadsInProgress.Count > 0)
            {
                // MessageBox.Show blocks until the user answers; only Yes counts as consent.
                signOut = System.Windows.MessageBox.Show("File upload in progress, are you sure you want to sign out? ", "Cancel uploading?", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes;
                if (signOut)
                {
                    foreach (var item in uploadsInProgress)
                    {
                        // Every in-progress upload is cancelled before the wrapper sign-out is
                        // awaited below.
                        item.CancelCommand.Execute(null);
                    }
                }
            }

            if (signOut)
            {
                await _brariVoWrapper.SignOut();
            }
            return signOut;
        }

        public BrariVoUser Account { get; set; }

        public Task<bool> SignIn(string username, string password)
        {
            return _brariVoWrapper.SignIn(username, password, false);
        }

        public Task<bool> SignInWithToken(string userName, string token)
        {
            return _brariVoWrapper.SignInWithToken(userName, token);
        }

        public Task<bool> SignInDigest(string username, string hashPassword)
        {
            return _brariVoWrapper.SignIn(username, hashPassword, true);
        }

        /// <summary>
        /// ForgotPassword is a synchronous client call, so it runs on Task.Run. The result is true
        /// whenever that call returns without throwing.
        /// </summary>
        public Task<bool> ForgotPassword(string username)
        {
            return Task.Run(() =>
                {
                    var ca = GetClient();
                    ca.ForgotPassword(username);
                    return true;
                });
        }

        public async Task<bool> RegisterAccount(string email, string password)
        {
            var ca = GetClient();
            // Exceptions from Register propagate to the caller; true is returned only after it
            // completes.
            await ca.Register(email, password);
            return true;
        }

        /// <summary>
        /// Builds a new client each call, with its UserAgent taken from IVersionInfo.
        /// </summary>
        private BrariVoClient GetClient()
        {
            return new BrariVoClient { UserAgent = _versionInfo.GetUserAgent() };
        }

        public Task ResentConfirmationEmail(string userName)
        {
            return Task.Run(() =>
            {
                var ca = GetClient();
                ca.ResentConfirmationEmail(userName);
            });
        }

        public Task<BrariVoMessageContainer> GetRandomLimitMessage()
        {
            return _brariVoWrapper.GetRandomLimitMessage();
        }
    }
}

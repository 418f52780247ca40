/*
 * Keeps the app's current session and the stored sign-in data that goes with it. Each way of
 * signing in (user name and password, a stored auth token, or an e-mail with a token) authorizes
 * through the authorization service and then goes through CreateSession, whose assignment to
 * Session raises SessionStarted. CloseSession signs out, clears the account while keeping the
 * Session object, and raises UserSignedOut then SessionClosed. The settings provider is shared
 * state: CreateSession and CloseSession both rewrite its Username.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Data.Exceptions;
using BrariVo.Data.Services;
using ZalbeVo;
using CommonServiceLocator;
using System;
using System.Collections.Concurrent;
using System.Security.Authentication;
using System.Security.Principal;
using System.Threading.Tasks;

namespace BrariVo.Common.UserInterface
{
    public class SessionManager : ISessionManager
    {
        #region Constructors

        public SessionManager(ILogger logger, AuthorizationService authorization, ISettingsProvider settings)
        {
            _logger = logger;
            _authorization = authorization;
            _settings = settings;
        }

   
        /// <summary>
        /// Resolved from the global service locator on the first Value read, not at construction,
        /// so the window manager need not be registered when this object is built.
        /// </summary>
        private Lazy<IWindowManager> _windowManager =
            new Lazy<IWindowManager>(() => ServiceLocator.Current.GetInstance<IWindowManager>());

        #endregion Constructors

        #region Fields

        private ISettingsProvider _settings;
        private AuthorizationService _authorization;
        private ILogger _logger;

        #endregion Fields

        #region Properties

        public BrariVoSession Session
        {
            get { return _Session; }
            // Every assignment raises an event, even when the same instance is set again: null
            // raises SessionClosed, anything else raises SessionStarted.
            private set
            {
                _Session = value;
                if(_Session == null)
                {
                    OnSessionClosed();
                }
                else
                {
                    OnSessionStarted();
                }
            }
        }

        private BrariVoSession _Session;

        public bool IsSignedIn
        {
            get { return Session != null && Session.IsSignedIn; }
        }

        #endregion Properties

        #region ISessionManager members

        public event EventHandler<EventArgs> SessionStarted;
        public event EventHandler<EventArgs> SessionClosed;
        public event EventHandler<EventArgs> UserSignedOut;

        /// <summary>
        /// Errors from AuthorizeAsync reach the caller unchanged; on success the new session is
        /// also stored in Session, raising SessionStarted.
        /// </summary>
        public async Task<BrariVoSession> BeginSession(string userName, string password)
        {
            BrariVoUser user = await _authorization.AuthorizeAsync(userName, password);

            var session = CreateSession(user);
            session.DiscountMessages = user.LimitMessages;
            return session;
        }

        /// <summary>
        /// Signs in again with the stored auth token. Connection, outdated-version, access-denied
        /// and socket errors are rethrown. Invalid-data, not-found and any other error is logged,
        /// and the method returns a session without an account, so SessionStarted still fires.
        /// </summary>
        public async Task<BrariVoSession> RestoreSession()
        {
            try
            {
                BrariVoUser user = await SignInAsync();
                var session = CreateSession(user);

                if(user != null)
                {
                    user.JWTToken = _settings.JWTToken;
                }

                return session;
            }
            catch(BrariVoConnectionException)
            {
                throw;
            }
            catch(BrariVoOutdatedAppVersionException)
            {
                throw;
            }
            catch(BrariVoInvalidDataException ex)
            {
                _logger.Error(ex, false);
            }
            catch(BrariVoAccessDeniedException)
            {
                throw;
            }
            catch (BrariVoNotFoundException ex)
            {
                _logger.Error(ex, false);
            }
            catch (System.Net.Sockets.SocketException)
            {               
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, false);
            }

            return CreateSession(null);
        }

        /// <summary>
        /// Returns null without calling the service when no auth token is stored, and
        /// RestoreSession turns that into a session without an account.
        /// </summary>
        private async Task<BrariVoUser> SignInAsync()
        {
            var username = _settings.Username;
            var authToken = _settings.AuthToken;
            var jwtToken = _settings.JWTToken;

            BrariVoUser result = null;
            if (!String.IsNullOrEmpty(authToken))
            {
                result = await _authorization.AuthorizeWithTokenAsync(username, authToken, jwtToken);
            }

            return result;
        }
        /// <summary>
        /// Hides the flyout before authorizing and shows it again only when the new account's ID is
        /// in the onboarding-done list from settings. Any failure returns null instead of a
        /// session; only invalid-data errors are logged, and in every failure case the flyout stays
        /// hidden.
        /// </summary>
        public async Task<BrariVoSession> BeginGoogleSession(string email, string token)
        {
            try
            {
                _windowManager.Value.HideFlyout();

                var user = await _authorization.AuthorizeWithTokenAsync(email, token,_settings.JWTToken);

                var session = CreateSession(user);

                if(_settings.OnboardingDoneList.Contains(Session.Account.ID))
                {
                    _windowManager.Value.ShowFlyout();
                }

                return session;
            }
            catch(BrariVoInvalidDataException ex)
            {
                _logger.Error(ex, false);
                return null;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces the current account with the one fetched for the stored auth token and copies
        /// its message limit. Access denied closes the session; any other error is only logged, and
        /// if the fetch itself threw, the account is left as it was.
        /// </summary>
        public async Task UpdateUserPlan()
        {

            try
            {
                var user = await _authorization.GetPlanModification(_settings.AuthToken);
                Session.Account = user;
                // A null result is still stored as the account, but the message limit is then left
                // unchanged.
                if(Session.Account == null)
                    return;
                Session.DiscountMessages = user.LimitMessages;
            }
            catch(BrariVoAccessDeniedException)
            {
                await CloseSession();
            }
            catch(Exception ex)
            {
                _logger.Error("Error while retrieving Updated Plan -> " + ex);
            }
        }

        /// <summary>
        /// Always replaces Session, so SessionStarted fires even for a null account.
        /// DiscountMessages is copied only when there is an account. The account's e-mail is
        /// kept as the user name, which is empty without an account.
        /// </summary>
        private BrariVoSession CreateSession(BrariVoUser account)
        {
            _settings.Username = account?.Email ?? string.Empty;
            var session = new BrariVoSession();
            session.Account = account;
            Session = session;
            if (account == null)
                return session;
            session.DiscountMessages = account.LimitMessages;
            return session;
        }

        /// <summary>
        /// Signs out with the service first; if that throws, nothing below runs. The Session object
        /// is kept with its account cleared rather than set to null, so SessionClosed is raised
        /// here directly, after UserSignedOut.
        /// </summary>
        public async Task CloseSession()
        {
            await _authorization.SignOut();
            if(Session != null)
            {
                Session.Account = null;
            }
            _settings.Username = string.Empty;
            OnUserSignedOut();
            OnSessionClosed();
        }

        #endregion ISessionManager members

        #region Private members

        private void OnSessionStarted()
        {
            SessionStarted?.Invoke(this, EventArgs.Empty);
        }

        private void OnSessionClosed()
        {
            SessionClosed?.Invoke(this, EventArgs.Empty);
        }

        private void OnUserSignedOut()
        {
            UserSignedOut?.Invoke(this, EventArgs.Empty);
        }

        #endregion Private members
    }
}

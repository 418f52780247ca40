using BrariVo.Common.Communication;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVo.Common.UserInterface
{
    /// <summary>
    /// Provides a interface for managing user sessions. Includes helper methods to check for various session conditions.
    /// </summary>
    public interface ISessionManager
    {
        /// <summary>
        /// Gets the last established session. Null if no session has been established. Is not a copy.
        /// </summary>
        BrariVoSession Session { get; }

        /// <summary>
        /// Attempt to restore the past session, based on the stored keys from before.
        /// </summary>
        /// <returns>Task to wait upon.</returns>
        Task<BrariVoSession> RestoreSession();

        /// <summary>
        /// Attempt to login into the server using the given credentials, and establish a session.
        /// </summary>
        /// <param name="userName">Username to login with. Can be a email or a plain username</param>
        /// <param name="password">The password for authenticating.</param>
        Task<BrariVoSession> BeginSession(string userName, string password);

        /// <summary>
        /// Attempt to login into the server using the given token, and establish a session.
        /// </summary>
        /// <param name="email">The email associated with the account.</param>
        /// <param name="token">The token for the session.</param>
        Task<BrariVoSession> BeginGoogleSession(string email, string token);

        /// <summary>
        /// Refreshes the plan of the signed-in user.
        /// </summary>
        Task UpdateUserPlan();

        /// <summary>
        /// Ends the current session.
        /// </summary>
        Task CloseSession();

        /// <summary>
        /// True while a session exists.
        /// </summary>
        bool IsSignedIn { get; }

        /// <summary>
        /// SessionClosed and UserSignedOut are separate events, so a closed session need not mean
        /// an explicit sign-out.
        /// </summary>
        event EventHandler<EventArgs> SessionStarted;
        event EventHandler<EventArgs> SessionClosed;
        event EventHandler<EventArgs> UserSignedOut;
    }
}

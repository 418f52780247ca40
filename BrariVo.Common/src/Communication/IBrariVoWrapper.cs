/*
 * Declares the wrapper contract that the services depend on. It covers session state (IsSignedIn,
 * AccountDetails, sign-in events and observables), item operations, plans, security and raw
 * Post/Delete calls. GetBrariVo returns the underlying client, which some services call directly.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface.Tracking;
using ZalbeVo;


namespace BrariVo.Common.Communication
{
    /// <summary>
    /// High-level abstraction on top of the BrariVoClient.
    /// </summary>
    public interface IBrariVoWrapper
    {
        BrariVoClient GetBrariVo();
        bool IsSignedIn { get; set; }
        event EventHandler<EventArgs> UserSignedIn;
        event EventHandler<EventArgs> UserSignedOut;
        Task<BrariVoDropSecurity> GetSecurity(DropItem drop);
        Task UpdateSecurity(BrariVoItem data, BrariVoRestriction restriction);
        IObservable<BrariVoItem> ItemAdded { get; }
        /// <summary>
        /// Typed as ISubject rather than IObservable, so consumers can both push values into it and
        /// subscribe to it.
        /// </summary>
        ISubject<int> ItemAddedCanceled { get; }
        IObservable<bool> SignedInChanged { get;  }
        IObservable<bool> SignedIn { get; }
        IObservable<bool> FirstSignIn { get; }

        BrariVoUser AccountDetails { get;  set; }

        /// <summary>
        /// When isHash is true, password is taken as an already hashed value; the digest sign-in
        /// methods in the services pass true.
        /// </summary>
        Task<bool> SignIn(string username, string password, bool isHash);
        Task<bool> SignInWithToken(string email, string token);
        Task SignOut();

        Task AddBookmark(string url, string name = null);
        /// <summary>
        /// Returns a Subject&lt;int&gt; that callers subscribe to; the CancellationTokenSource is
        /// handed in so the caller can cancel the upload.
        /// </summary>
        Subject<int> UploadFile(string path, string customFileName, UploadSource uploadSource, CancellationTokenSource cts);
        bool RefreshProxy(string testUrl = "http://my.service.example");

        Task<List<BrariVoPlan>> GetPlans();
        Task<BrariVoPlan> GetPlan();
        Task<BrariVoMessageContainer> GetRandomLimitMessage();

        Task<BrariVoUserAbilities> GetUserAbilities();
        Task GetSupport(string email, string message);
        /// <summary>
        /// CommentService uses this to post a BrariVoCommentItem to a comments URL and gets back
        /// the created BrariVoComment.
        /// </summary>
        Task<TResult> Post<TResult, TData>(string url, TData data);
        Task Delete(string url);
        Task<BrariVoItem> SetPrivacy(BrariVoItem item, bool isPrivate);
        Task<BrariVoItem> GetItem(string uri);

        Task DeleteItem(BrariVoItem item);

        Task<BrariVoItem> RenameItem(BrariVoItem item, string newName);
        Task<BrariVoItem> SetExpiresAt(BrariVoItem data, DateTime? date, int? viewsCount);
        Task<BrariVoInvitationResponse> InviteMember(BrariVoTeam team, string email);
        Task SetFavorite(BrariVoItem item, bool v);
    }
}

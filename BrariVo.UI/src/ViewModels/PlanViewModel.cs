/*
 * Presents the signed-in account's plan, team and avatar, and offers one action button whose text
 * and target depend on team membership. The constructor builds both relay commands and then fills
 * every bound property synchronously through Initialize, so the values are ready as soon as
 * construction returns. Properties use MvvmLight's Set, which raises PropertyChanged when a value
 * changes. Both navigation commands raise Completed after calling the navigator, so the owner can
 * react to the action.
 */
using System;
using System.Windows.Input;
using ZalbeVo;
using GalaSoft.MvvmLight;
using BrariVo.Common.Communication;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Services;
using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.UI.ViewModels
{
	public class PlanViewModel
		: ViewModelBase
	{
		private readonly ISessionManager      _session;
		private readonly IAvatarService       _avatarService;
		private readonly IPlanService         _planService;
		private readonly IBrariVoNavigator   _navigator;
		private readonly ILogger              _logger;
		private readonly IVersionInfo         _versionInfo;

		/// <summary>
		/// Raised by both navigation commands after they navigate; nothing in this class subscribes
		/// to it.
		/// </summary>
		public event EventHandler Completed;

		public PlanViewModel
		(
			ILogger logger,
			ISessionManager session,
			IAvatarService avatarService,
			IPlanService planService,
			IBrariVoNavigator nav,
			IVersionInfo versionInfo
		)
		{
			_logger         = logger;
			
			_session        = session;
			_avatarService  = avatarService;
			_planService    = planService;
			_navigator      = nav;
			_versionInfo    = versionInfo;
			
			CreateCommands();
			Initialize();
		}

		#region User

		public BrariVoUser User
		{
			get => _User;
			set => Set( ref _User, value, User_Property );
		}

		private const string User_Property = "User";

		private BrariVoUser _User;

		#endregion

		#region UserTeam

		public BrariVoTeam UserTeam
		{
			get => _UserTeam;
			set => Set( ref _UserTeam, value, UserTeam_Property );
		}

		private const string UserTeam_Property = "UserTeam";

		private BrariVoTeam _UserTeam;

		#endregion

		#region UserName

		public string UserName
		{
			get => _UserName;
			set => Set( ref _UserName, value, UserName_Property );
		}

		private const string UserName_Property = "UserName";

		private string _UserName;

		#endregion

		#region GravatarUrl

		public string GravatarUrl
		{
			get => _GravatarUrl;
			set => Set( ref _GravatarUrl, value, GravatarUrl_Property );
		}

		private const string GravatarUrl_Property = "GravatarUrl";

		private string _GravatarUrl;

		#endregion

		#region IsBusy

		public bool IsBusy
		{
			get => _IsBusy;
			set => Set( ref _IsBusy, value, IsBusy_Property );
		}

		private const string IsBusy_Property = "IsBusy";

		private bool _IsBusy;

		#endregion

		#region CreateTeamCommand

		public ICommand CreateTeamCommand
		{
			get => _CreateTeamCommand;
			set => Set( ref _CreateTeamCommand, value, CreateTeamCommand_Property );
		}

		private const string CreateTeamCommand_Property = "CreateTeamCommand";

		private ICommand _CreateTeamCommand;

		#endregion

		#region ActionCommand

		public ICommand ActionCommand
		{
			get => _ActionCommand;
			set => Set( ref _ActionCommand, value, ActionCommand_Property );
		}

		private const string ActionCommand_Property = "ActionCommand";

		private ICommand _ActionCommand;

		#endregion

		#region ActionCaption

		public string ActionCaption
		{
			get => _ActionCaption;
			set => Set( ref _ActionCaption, value, ActionCaption_Property );
		}

		private const string ActionCaption_Property = "ActionCaption";

		private string _ActionCaption;

		#endregion

		#region ActionHeader

		public string ActionHeader
		{
			get => _ActionHeader;
			set => Set( ref _ActionHeader, value, ActionHeader_Property );
		}

		private const string ActionHeader_Property = "ActionHeader";

		private string _ActionHeader;

		#endregion

		#region IsAppSourceAndTeamVisible

		public bool IsAppSourceAndTeamVisible
		{
			get => _IsAppSourceAndTeamVisible;
			set => Set( ref _IsAppSourceAndTeamVisible, value, IsAppSourceAndTeamVisible_Property );
		}

		private const string IsAppSourceAndTeamVisible_Property = "IsAppSourceAndTeamVisible";

		private bool _IsAppSourceAndTeamVisible;

		#endregion

		#region WinStoreApp

		public bool WinStoreApp
		{
			get => _WinStoreApp;
			set => Set( ref _WinStoreApp, value, WinStoreApp_Property );
		}

		private const string WinStoreApp_Property = "WinStoreApp";

		private bool _WinStoreApp;

		#endregion
		#region UserPlan
		public BrariVoPlan UserPlan
		{
			get => _UserPlan;
			set => Set( ref _UserPlan, value, UserPlan_Property );
		}

		private const string UserPlan_Property = "UserPlan";

		private BrariVoPlan _UserPlan;

		#endregion
	 
		private void CreateCommands()
		{
			ActionCommand     = new RelayCommand( DoActionCommand );
			CreateTeamCommand = new RelayCommand( DoCreateTeamCommand );
		}

		private void DoCreateTeamCommand()
		{
			_navigator.CreateTeam("preferences_account_link");

			OnComplete();
		}

		private void DoActionCommand()
		{
			#region Currently Don't have teams
			// A user without a team, including one who is not signed in, since UserTeam is then
			// never set, is sent to the plans page; the return keeps the team branch from running
			// with a null team.
			if (UserTeam == null)
			{
				_navigator.OpenPlans("preferences_account_button");

				OnComplete();
				
				return;
			}
			#endregion

			// A team member is sent to that team's page, identified by its Slug.
			_navigator.Teams(UserTeam.Slug, "preferences_account_button");

			OnComplete();
		}

		private void OnComplete()
		{
			Completed?.Invoke( this, EventArgs.Empty );
		}
		
		private void Initialize()
		{
			try
			{
				IsBusy = true;

				// This whole block is skipped when the session is signed out or has no account,
				// leaving User, UserPlan, UserTeam, UserName, GravatarUrl and the action texts at
				// their defaults.
				if( _session.Session.IsSignedIn && _session.Session.Account != null )
				{
					User       = _session.Session.Account;
					UserPlan   = User.Plan;
					UserTeam   = User.Team;

					string email = _session.Session.Account.Email;
					
					UserName = email;
					
					// An avatar URL is requested only for a non-blank email, but UserName still
					// receives the email as it is, even when empty.
					if( ! string.IsNullOrWhiteSpace( email ) )
					{
						GravatarUrl = _avatarService.GetAvatarUrl( email );
					}

					// The caption and the header take the same branch: no team gives the plans
					// pitch, and a team gives the invite pitch.
					ActionCaption = UserTeam == null
						? "View plans page"
						: "Invite Teammates";

					ActionHeader = UserTeam == null
						? "Do you want to increase your limits?"
						: "Invite teammates to BrariVo";

				}

				// Windows Store version flag.
				if(_versionInfo.InstallationSource.Equals("WinStore"))
				{
					// string.Equals here is an ordinal, case-sensitive match against "WinStore";
					// for that source the section is hidden whatever the team.
					WinStoreApp = true;
					IsAppSourceAndTeamVisible = false;
				}
				// Website version flag.
				else
				{
					// For any other source the section shows only when there is no team, e.g. a
					// signed-out user or one whose UserTeam is null sees it, and a team member
					// does not.
					if (UserTeam == null)
					{
						IsAppSourceAndTeamVisible = true;
					}
					else
					{
						IsAppSourceAndTeamVisible = false;
					}
				}
				
				IsBusy = false;
			}
			catch( Exception ex )
			{
				// Any exception from the session, avatar or version lookups is logged here and not
				// rethrown, so construction still succeeds.
				_logger.Error( "Unable to get users plan", ex, true );
			}
		}
	}
}

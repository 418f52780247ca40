using System;
using System.Linq;
using System.Windows;
using BrariVo.Common.Communication;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using GalaSoft.MvvmLight;
using CommonServiceLocator;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Action bar view model for the signed-in account, showing team, user, avatar, call to action
	/// and update notice. Dispose must be called to detach from the update service event.
	/// </summary>
	public class MainViewTeamViewModel : ViewModelBase, IDisposable
	{
		#region Constructor and Init

		public MainViewTeamViewModel(
			ISessionManager sessionManager,
			ITrackingService tracking,
			IVersionInfo versionInfo,
			IUpdateService updateService,
			IStringTools stringTools,
			ILogger logger)
		{
			_sessionManager = sessionManager;
			_tracking = tracking;
			_versionInfo = versionInfo;
			_updateService = updateService;
			_logger = logger;

			// Assumes a session and account already exist; ActionBar reads Session.Account without
			// a null check.
			this.TeamName = ActionBar.TeamName;
			this.UserName = stringTools.ExtractUserName(Account.Email);
			this.AvatarUrl = ActionBar.ImageUrl;
			this.ActionCaption = ActionBar.CtaText;

			// A team member sees the action bar image; anyone else sees the bundled web app icon.
			if (IsMemberOfTeam)
			{
				this.Avatar = ActionBar.Image;
			}
			else
			{
				this.Avatar = "/BrariVo.UI;component/Resources/Web-App.png";
			}

			// Store installs never show the update notice or the action button, even when an
			// update is reported.
			this.IsUpdateAvailable = _updateService.IsUpdateAvailable && !_versionInfo.InstallationSource.Equals("WinStore");

			this.IsActionButtonVisible = !_versionInfo.InstallationSource.Equals("WinStore");

			// Logged once per construction, on the assumption that the action bar is visible from
			// the start.
			_tracking.CtaShown(ActionBar.TrackingParams);

			// The update service keeps a reference to this instance through this handler until
			// Dispose detaches it.
			_updateService.UpdateAvailable += _updateService_UpdateAvailable;

			CreateCommands();
		}

		private void CreateCommands()
		{
			CreateTeamCommand = new RelayCommand(DoCreateTeamCommand);
			InviteMemberCommand = new RelayCommand(DoInviteMemberCommand);
			OpenAccountCommand = new RelayCommand(DoOpenAccountCommand);
			OpenTeamCommand = new RelayCommand(DoOpenTeamCommand);
			FixYourAccountCommand = new RelayCommand(DoFixYourAccountCommand);
			UserNameClickedCommand = new RelayCommand(DoUserNameClickedCommand);
			TeamNameClickedCommand = new RelayCommand(DoTeamNameClickedCommand);
			ActionCommand = new RelayCommand(DoActionCommand);
			AvatarClickedCommand = new RelayCommand(DoAvatarClickedCommand);
			UpdateClickedCommand = new RelayCommand(DoUpdateClickedCommand);
		}
		#endregion

		#region Dependency Injection
		ISessionManager _sessionManager;
		ITrackingService _tracking;
		IVersionInfo _versionInfo;
		IUpdateService _updateService;
		ILogger _logger;
		/// <summary>
		/// Resolved lazily from the service locator on first use, not at construction.
		/// </summary>
		Lazy<IWindowManager> _windowManager = new Lazy<IWindowManager>(() => ServiceLocator.Current.GetInstance<IWindowManager>());
		Lazy<IBrariVoNavigator> _navigator = new Lazy<IBrariVoNavigator>(() => ServiceLocator.Current.GetInstance<IBrariVoNavigator>());
		Lazy<IClientBrowser> _clientBrowser = new Lazy<IClientBrowser>(() => ServiceLocator.Current.GetInstance<IClientBrowser>());
		#endregion

		#region Properties Values

		/// <summary>
		/// Read on every access, so it always reflects the current session rather than a copy taken
		/// at construction.
		/// </summary>
		ZalbeVo.BrariVoUser Account { get { return this._sessionManager.Session.Account; } }

		/// <summary>
		/// First team of the account, or null when there is no account or no team list.
		/// </summary>
		public ZalbeVo.BrariVoTeam Team
		{
			get
			{
				if (this.Account != null)
				{
					if (this.Account.Teams != null)
					{
						return this.Account.Teams.FirstOrDefault();
					}
					return null;
				}
				return null;
			}
		}
		ZalbeVo.BrariVoActionBar ActionBar { get { return this.Account.ActionBar; } }

		Boolean IsMemberOfTeam { get { return this.Team != null; } }

		#endregion

		#region Properites Actions
		/// <summary>
		/// The <see cref="ActionCommand" /> property's name.
		/// </summary>
		private const string ActionCommand_Property = "ActionCommand";

		private ICommand _ActionCommand = null;

		/// <summary>
		/// Sets and gets the ActionCommand property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public ICommand ActionCommand
		{
			get
			{
				return _ActionCommand;
			}

			set
			{
				Set(ActionCommand_Property, ref _ActionCommand, value);
			}
		}
		/// <summary>
		/// The <see cref="UserNameClickedCommand" /> property's name.
		/// </summary>
		private const string UserNameClickedCommand_Property = "UserNameClickedCommand";

		private ICommand _UserNameClickedCommand = null;

		/// <summary>
		/// Sets and gets the UserNameClickedCommand property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public ICommand UserNameClickedCommand
		{
			get
			{
				return _UserNameClickedCommand;
			}

			set
			{
				Set(UserNameClickedCommand_Property, ref _UserNameClickedCommand, value);
			}
		}

		/// <summary>
		/// The <see cref="TeamNameClickedCommand" /> property's name.
		/// </summary>
		private const string TeamNameClickedCommand_Property = "TeamNameClickedCommand";

		private ICommand _TeamNameClickedCommand = null;

		/// <summary>
		/// Sets and gets the TeamNameClickedCommand property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public ICommand TeamNameClickedCommand
		{
			get
			{
				return _TeamNameClickedCommand;
			}

			set
			{
				Set(TeamNameClickedCommand_Property, ref _TeamNameClickedCommand, value);
			}
		}
		/// <summary>
		/// The <see cref="AvatarClickedCommand" /> property's name.
		/// </summary>
		private const string AvatarClickedCommand_Property = "AvatarClickedCommand";

		private ICommand _AvatarClickedCommand;

		/// <summary>
		/// Sets and gets the AvatarClickedCommand property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public ICommand AvatarClickedCommand
		{
			get
			{
				return _AvatarClickedCommand;
			}

			set
			{
				Set(AvatarClickedCommand_Property, ref _AvatarClickedCommand, value);
			}
		}
		private const string UpdateClickedCommand_Property = "UpdateClickedCommand";

		private ICommand _UpdateClickedCommand = null;

		/// <summary>
		/// Sets and gets the UpdateClickedCommand property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public ICommand UpdateClickedCommand
		{
			get
			{
				return _UpdateClickedCommand;
			}

			set
			{
				Set(UpdateClickedCommand_Property, ref _UpdateClickedCommand, value);
			}
		}

		/// <summary>
		/// The <see cref="OpenAccountCommand" /> property's name.
		/// </summary>
		private const string OpenAccountCommand_Property = "OpenAccountCommand";

		private ICommand _OpenAccountCommand = null;

		/// <summary>
		/// Sets and gets the OpenAccountCommand property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public ICommand OpenAccountCommand
		{
			get
			{
				return _OpenAccountCommand;
			}

			set
			{
				Set(OpenAccountCommand_Property, ref _OpenAccountCommand, value);
			}
		}

		/// <summary>
		/// The <see cref="OpenTeamCommand" /> property's name.
		/// </summary>
		private const string OpenTeamCommand_Property = "OpenTeamCommand";

		private ICommand _OpenTeamCommand = null;

		/// <summary>
		/// Sets and gets the OpenTeamCommand property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public ICommand OpenTeamCommand
		{
			get
			{
				return _OpenTeamCommand;
			}

			set
			{
				Set(OpenTeamCommand_Property, ref _OpenTeamCommand, value);
			}
		}
		/// <summary>
		/// The <see cref="CreateTeamCommand" /> property's name.
		/// </summary>
		private const string CreateTeamCommand_Property = "CreateTeamCommand";

		private ICommand _CreateTeamCommand = null;

		/// <summary>
		/// Sets and gets the CreateTeamCommand property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public ICommand CreateTeamCommand
		{
			get
			{
				return _CreateTeamCommand;
			}

			set
			{
				Set(CreateTeamCommand_Property, ref _CreateTeamCommand, value);
			}
		}
		/// <summary>
		/// The <see cref="InviteMemberCommand" /> property's name.
		/// </summary>
		private const string InviteMemberCommand_Property = "InviteMemberCommand";

		private ICommand _InviteMemberCommand = null;

		/// <summary>
		/// Sets and gets the InviteMemberCommand property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public ICommand InviteMemberCommand
		{
			get
			{
				return _InviteMemberCommand;
			}

			set
			{
				Set(InviteMemberCommand_Property, ref _InviteMemberCommand, value);
			}
		}
		/// <summary>
		/// The <see cref="FixYourAccountCommand" /> property's name.
		/// </summary>
		private const string FixYourAccountCommand_Property = "FixYourAccountCommand";

		private ICommand _FixYourAccountCommand = null;

		/// <summary>
		/// Sets and gets the FixYourAccountCommand property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public ICommand FixYourAccountCommand
		{
			get
			{
				return _FixYourAccountCommand;
			}

			set
			{
				Set(FixYourAccountCommand_Property, ref _FixYourAccountCommand, value);
			}
		}
		/// <summary>
		/// The <see cref="AvatarUrl" /> property's name.
		/// </summary>
		private const string AvatarUrl_Property = "AvatarUrl";

		private string _AvatarUrl = null;

		/// <summary>
		/// Sets and gets the AvatarUrl property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public string AvatarUrl
		{
			get
			{
				return _AvatarUrl;
			}

			set
			{
				Set(AvatarUrl_Property, ref _AvatarUrl, value);
			}
		}
		/// <summary>
		/// The <see cref="Avatar" /> property's name.
		/// </summary>
		private const string Avatar_Property = "Avatar";

		private string _Avatar = null;

		/// <summary>
		/// Sets and gets the Avatar property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public string Avatar
		{
			get
			{
				return _Avatar;
			}

			set
			{
				Set(Avatar_Property, ref _Avatar, value);
			}
		}
		/// <summary>
		/// The <see cref="TeamName" /> property's name.
		/// </summary>
		private const string TeamName_Property = "TeamName";

		private string _TeamName = null;

		/// <summary>
		/// Sets and gets the TeamName property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public string TeamName
		{
			get
			{
				return _TeamName;
			}

			set
			{
				Set(TeamName_Property, ref _TeamName, value);
			}
		}
		/// <summary>
		/// The <see cref="UserName" /> property's name.
		/// </summary>
		private const string UserName_Property = "UserName";

		private string _UserName = null;

		/// <summary>
		/// Sets and gets the UserName property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public string UserName
		{
			get
			{
				return _UserName;
			}

			set
			{
				Set(UserName_Property, ref _UserName, value);
			}
		}

		/// <summary>
		/// The <see cref="IsTeamActionVisible" /> property's name.
		/// </summary>
		private const string IsTeamActionVisible_Property = "IsTeamActionVisible";

		private bool _IsTeamActionVisible = false;

		/// <summary>
		/// Sets and gets the IsTeamActionVisible property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public bool IsTeamActionVisible
		{
			get
			{
				return _IsTeamActionVisible;
			}

			set
			{
				Set(IsTeamActionVisible_Property, ref _IsTeamActionVisible, value);
			}
		}

		private const string IsUpdateAvailable_Property = "IsUpdateAvailable";

		private bool _IsUpdateAvailable = false;

		/// <summary>
		/// Sets and gets the IsUpdateAvailable property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public bool IsUpdateAvailable
		{
			get
			{
				return _IsUpdateAvailable;
			}

			set
			{
				Set(IsUpdateAvailable_Property, ref _IsUpdateAvailable, value);
			}
		}
		/// <summary>
		/// The <see cref="ActionCaption" /> property's name.
		/// </summary>
		private const string ActionCaption_Property = "ActionCaption";

		private String _ActionCaption = null;

		/// <summary>
		/// Sets and gets the ActionCaption property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public String ActionCaption
		{
			get
			{
				return _ActionCaption;
			}

			set
			{
				Set(ActionCaption_Property, ref _ActionCaption, value);
			}
		}

		/// <summary>
		/// The <see cref="IsActionButtonVisible" /> property's name.
		/// </summary>
		private const string IsActionButtonVisible_Property = "IsActionButtonVisible";

		private bool _IsActionButtonVisible = false;

		/// <summary>
		/// Sets and gets the IsActionButtonVisible property.
		/// Changes to that property's value raise the PropertyChanged event. 
		/// </summary>
		public bool IsActionButtonVisible
		{
			get
			{
				return _IsActionButtonVisible;
			}

			set
			{
				Set(IsActionButtonVisible_Property, ref _IsActionButtonVisible, value);
			}
		}
		#endregion

		#region Commands
		private void DoInviteMemberCommand()
		{
			// Team may be null for a user who has no team.
			_windowManager.Value.InviteMember(Team);
		}

		private void DoCreateTeamCommand()
		{
			_navigator.Value.CreateTeam(null);
		}

		private void DoOpenAccountCommand()
		{
			_navigator.Value.Account();
		}

		private void DoOpenTeamCommand()
		{
			_navigator.Value.Teams();
		}

		private void DoFixYourAccountCommand()
		{
			_navigator.Value.FixPendingTeam();
		}

		private void DoAvatarClickedCommand()
		{
			_clientBrowser.Value.Open(ActionBar.ImageUrl);
		}

		private void DoUpdateClickedCommand()
		{
			_updateService.CheckForUpdates();
		}

		/// <summary>
		/// Async void; the catch logs failures so they do not go unhandled. Tracking is awaited
		/// before the action runs, so a tracking failure skips the action.
		/// </summary>
		private async void DoActionCommand()
		{
			try
			{
				await _tracking.CtaClicked(ActionBar.TrackingParams);

				switch (this.ActionBar.Action)
				{
					// Only "invitation" is handled in the app; every other action value opens
					// CtaUrl in the browser.
					case "invitation":
						DoInviteMemberCommand();
						break;
					default:
						_clientBrowser.Value.Open(this.ActionBar.CtaUrl);
						break;

				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex, true);
			}
		}
		private void DoTeamNameClickedCommand()
		{
			_clientBrowser.Value.Open(this.ActionBar.TeamNameUrl);
		}
		private void DoUserNameClickedCommand()
		{
			_clientBrowser.Value.Open(Account.ActionBar.UserNameUrl);
		}

		#endregion

		#region Event Handlers
		/// <summary>
		/// Shows the notice on any update event unless installed from the store; the event's string
		/// payload is not used.
		/// </summary>
		private void _updateService_UpdateAvailable(object sender, EventArgs<string> e)
		{
			this.IsUpdateAvailable = !_versionInfo.InstallationSource.Equals("WinStore");
		}
		#endregion

		#region IDisposable

		bool disposed = false;

		/// <summary>
		/// Standard dispose pattern. Handlers are detached only on an explicit Dispose; on the
		/// finalizer path only the disposed flag is set.
		/// </summary>
		void Dispose(bool dispose)
		{
			if (!disposed)
			{
				if (dispose)
				{
					_updateService.UpdateAvailable -= _updateService_UpdateAvailable;
				}

				disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		~MainViewTeamViewModel()
		{
			Dispose(false);
		}
		#endregion
	}
}

/*
 * Shared base for the account screens: it keeps the account, session, navigation, settings,
 * notification and window services for subclasses, and offers Header, UserName and ErrorMessage
 * for binding. The navigator that switches between screens is not a constructor argument; it
 * arrives afterwards through RegisterNavigator.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.ViewModel;
using BrariVo.Data.Services;

namespace BrariVo.UI.ViewModels
{
	public abstract class AccountViewModelBase : WindowViewModelBase
	{
		protected IAccountService _accountService;
		protected IBrariVoNavigator _navigator;
		protected ISettingsProvider _settings;
		protected INotificationService _notification;
		protected ISessionManager _sessionManager;
		protected IWindowManager _windowManager;
		protected IAuthorizationNavigator _authNavigator;
		public AccountViewModelBase(
			ILogger logger,
			IAccountService accountService,
			ISessionManager sessionManager,
			IBrariVoNavigator navigator,
			ISettingsProvider settings,
			INotificationService notification,
			IWindowManager windowManager) : base(logger)
		{
			_accountService = accountService;
			_sessionManager = sessionManager;
			_navigator = navigator;
			_settings = settings;
			_notification = notification;
			_windowManager = windowManager;
			// CreateCommands is virtual and called from the base constructor, so an override runs
			// before the subclass constructor body and can rely only on the fields assigned above.
			CreateCommands();
		}
		private const string Header_Property = "Header";
		private string _Header;
		public string Header
		{
			get
			{
				return _Header;
			}
			set
			{
				Set<string>(()=>Header, ref _Header, value, broadcast: false);
			}
		}
		protected const string UserName_Property = "UserName";
		private string _UserName;
		public string UserName
		{
			get
			{
				return _UserName;
			}
			set
			{
				SetValue<string>(UserName_Property, ref _UserName, value, true, true);
			}
		}
		private const string ErrorMessage_Property = "ErrorMessage";
		private string _ErrorMessage;
		public string ErrorMessage
		{
			get
			{
				return _ErrorMessage;
			}
			set
			{
				// when we change the error message, we're not interested in notifying other view models and services of this change, we just want the error message to show in the ui.
				Set<string>(() => ErrorMessage, ref _ErrorMessage, value, broadcast: false);
			}
		}

		/// <summary>
		/// Empty here; subclasses override it to build their commands.
		/// </summary>
		public virtual void CreateCommands()
		{
		}

		public void RegisterNavigator(IAuthorizationNavigator navigator)
		{
			// _authNavigator stays null until this is called, so anything that navigates needs it
			// registered first.
			_authNavigator = navigator;
		}
	}

}

/*
 * Runs the Single Sign-On screen, where the login command reads the API host through the service
 * locator when clicked, asks the authorization service for an SSO URL for the typed UserName, and
 * passes that URL to the window manager to open. The other two commands return to the regular
 * sign-in or open a business web page. The three command properties stay null until CreateCommands
 * runs.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Services;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Screen where the user types an email to sign in through SSO; the email is used to look up
	/// the provider URL.
	/// </summary>
	public class SSOViewModel : AccountViewModelBase
	{
		#region Properties

		private AuthorizationService _authService;
		private IClientBrowser _browser;
		private IConstants _constants;

		public ICommand SwitchToLoginCommand
		{
			get { return _SwitchToLoginCommand; }
			set { Set(SwitchToLoginCommand_Property, ref _SwitchToLoginCommand, value); }
		}
		private const string SwitchToLoginCommand_Property = "SwitchToLoginCommand";
		private ICommand _SwitchToLoginCommand;

		public ICommand LoginCommand
		{
			get { return _LoginCommand; }
			set { Set(LoginCommand_Property, ref _LoginCommand, value); }
		}
		private const string LoginCommand_Property = "LoginCommand";
		private ICommand _LoginCommand;

		public ICommand BusinessOfferingCommand
		{
			get { return _BusinessOfferingCommand; }
			set { Set(BusinessOfferingCommand_Property, ref _BusinessOfferingCommand, value); }
		}
		private const string BusinessOfferingCommand_Property = "BusinessOfferingCommand";
		private ICommand _BusinessOfferingCommand;

		#endregion Properties

		#region Constructors

		/// <summary>
		/// The last three dependencies are kept for this screen's commands, and the rest go to the
		/// base class.
		/// </summary>
		public SSOViewModel(ILogger logger, IAccountService accountService, ISessionManager sessionManager, IBrariVoNavigator navigator, ISettingsProvider settings, INotificationService notification, IWindowManager windowManager, AuthorizationService authService, IClientBrowser browser, IConstants constants)
			: base(logger, accountService, sessionManager, navigator, settings, notification, windowManager)
		{
			_authService = authService;
			_browser = browser;
			_constants = constants;

			Header = "Single Sign-On";
		}

		#endregion Constructors

		#region static Methods

		#endregion static Methods

		#region Methods

		public override void CreateCommands()
		{
			// Runs the base setup before this screen adds its own three commands.
			base.CreateCommands();
			SwitchToLoginCommand = new RelayCommand(DoSwitchToLoginCommand);
			LoginCommand = new RelayCommand(DoLoginCommand);
			BusinessOfferingCommand = new RelayCommand(DoBusinessOfferingCommand);
		}

		private void DoBusinessOfferingCommand()
		{
			_browser.Open("https://www.vendor-site.example/business");
		}

		/// <summary>
		/// This handler is async void because it is a command action, so the catch is the only
		/// point where a failure in the host lookup, the URL request or the window call is handled.
		/// </summary>
		private async void DoLoginCommand()
		{
			try
			{
				// The API's absolute URL as every service reaches it (staging/production switch, or the
				// BrariVoHost setting), read at click time here.
				var host = CommonServiceLocator.ServiceLocator.Current.GetInstance<BrariVo.Data.Core.IBrariVoContextLocator>().GetHostname();
				// UserName is sent exactly as typed, and an empty value is not checked here.
				var authUrl = await _authService.GetSSOUrl(UserName, host);
				_windowManager.SignInWithSSO(authUrl);
			}
			catch (Exception)
			{
				// Every failure shows this same message, and the exception itself is discarded.
				ErrorMessage = "First time here? Connect with BrariVo from your SSO dashboard in the browser first.";
			}

		}

		private void DoSwitchToLoginCommand()
		{
			// Returns to the regular sign-in with the typed user name filled in.
			_authNavigator.SignIn(UserName, null);
		}

		#endregion Methods
	}
}

using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Core;
using BrariVo.Data.Services;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows.Input;
using ZalbeVo;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Shown after sign-up: the account stays inactive until the link in the confirmation email is
	/// clicked. The email can be sent again, and the user goes on to sign in.
	/// </summary>
	public class ConfirmEmailViewModel : AccountViewModelBase
	{
		private IBrariVoContextLocator _contextLocator;

		#region Bindings Variables

		private const string ResendConfirmationEmailCommand_Property = "ResendConfirmationEmailCommand";
		private ICommand _ResendConfirmationEmailCommand = null;

		private const string SignInCommand_Property = "SignInCommand";
		private ICommand _SignInCommand = null;

		#endregion

		#region Constructors

		public ConfirmEmailViewModel(
			ILogger logger,
			IAccountService accountService,
			ISessionManager sessionManager,
			IBrariVoNavigator navigator,
			ISettingsProvider settings,
			INotificationService notification,
			IWindowManager windowManager,
			IBrariVoContextLocator contextLocator) : base(logger, accountService, sessionManager, navigator, settings, notification, windowManager)
		{
			_contextLocator = contextLocator;
			Header = "Confirm your email";
		}

		#endregion

		#region Bindings

		public ICommand ResendConfirmationEmailCommand
		{
			get { return this._ResendConfirmationEmailCommand; }
			set { this.Set(ResendConfirmationEmailCommand_Property, ref _ResendConfirmationEmailCommand, value); }
		}

		public ICommand SignInCommand
		{
			get { return this._SignInCommand; }
			set { this.Set(SignInCommand_Property, ref _SignInCommand, value); }
		}

		#endregion

		#region Commands

		public override void CreateCommands()
		{
			base.CreateCommands();
			ResendConfirmationEmailCommand = new RelayCommand(DoResendConfirmationEmailCommand);
			SignInCommand = new RelayCommand(DoSignInCommand);
		}

		private void DoSignInCommand()
		{
			_authNavigator.SignIn(UserName);
		}

		private async void DoResendConfirmationEmailCommand()
		{
			try
			{
				IsBusy = true;
				await _accountService.ResentConfirmationEmail(UserName, _contextLocator.GetHostname());
				_notification.ShowMessage("Confirmation email", "We have sent the confirmation email again");
			}
			catch (Exception ex)
			{
				_notification.ShowError((dynamic)ex);
				_logger.Error(new BrariVoAccountException("Unable to resend confirmation email", ex), true);
			}
			finally
			{
				IsBusy = false;
			}
		}

		#endregion
	}
}

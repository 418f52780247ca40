using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Services;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalbeVo;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Creates an account with the entered email and password, then moves on to the confirm-email
	/// page.
	/// </summary>
	public class RegisterViewModel : AccountViewModelBase
	{
		#region Bindings Variables

		private const string CreateAccountCommand_Property = "CreateAccountCommand";
		private ICommand _CreateAccountCommand = null;

		private const string MoveBackCommand_Property = "MoveBackCommand";
		private ICommand _MoveBackCommand = null;

		private const string TypePasswordCommand_Property = "TypePasswordCommand";
		private ICommand _TypePasswordCommand = null;

		private const string Password_Property = "Password";
		private string _Password = null;

		#endregion

		#region Constructors

		public RegisterViewModel(
			ILogger logger,
			IAccountService accountService,
			ISessionManager sessionManager,
			IBrariVoNavigator navigator,
			ISettingsProvider settings,
			INotificationService notification,
			IWindowManager windowManager) : base(logger, accountService, sessionManager, navigator, settings, notification, windowManager)
		{
			Header = "Create your account";
		}

		#endregion

		#region Bindings

		public ICommand CreateAccountCommand
		{
			get { return this._CreateAccountCommand; }
			set { this.Set(CreateAccountCommand_Property, ref _CreateAccountCommand, value); }
		}

		public ICommand MoveBackCommand
		{
			get { return this._MoveBackCommand; }
			set { this.Set(MoveBackCommand_Property, ref _MoveBackCommand, value); }
		}

		public ICommand TypePasswordCommand
		{
			get { return this._TypePasswordCommand; }
			set { this.Set(TypePasswordCommand_Property, ref _TypePasswordCommand, value); }
		}

		public string Password
		{
			get { return this._Password; }
			set { this.SetValue(Password_Property, ref _Password, value, validate: true); }
		}

		#endregion

		#region AccountViewModelBase

		public override void CreateCommands()
		{
			base.CreateCommands();
			CreateAccountCommand = new RelayCommand(DoCreateAccountCommand);
			MoveBackCommand = new RelayCommand(DoMoveBackCommand);
			TypePasswordCommand = new RelayCommand<string>(DoTypePasswordCommand);
		}

		public override async Task<bool> Validate()
		{
			bool isValid = await base.Validate();

			ValidateValue(UserName_Property, (errors) =>
			{
				if (string.IsNullOrWhiteSpace(UserName)) errors.Add("Email cannot be empty");
				if (UserName != null && !UserName.Contains("@")) errors.Add("Invalid email format");
			});

			ValidateValue(Password_Property, (errors) =>
			{
				if (string.IsNullOrEmpty(Password)) errors.Add("Password cannot be empty");
			});

			return isValid && !HasErrors;
		}

		#endregion

		#region Commands

		private void DoTypePasswordCommand(string password)
		{
			Password = password;
		}

		private void DoMoveBackCommand()
		{
			_authNavigator.SignIn(UserName);
		}

		private async void DoCreateAccountCommand()
		{
			try
			{
				if (!await Validate())
					return;

				IsBusy = true;
				ErrorMessage = string.Empty;
				await _accountService.CreateAccountAsync(UserName, Password);
				// The new account is inactive until its email is confirmed.
				_authNavigator.ConfirmEmail(UserName);
			}
			catch (Exception ex)
			{
				ErrorMessage = "Unable to create the account. Please try again";
				_notification.ShowError((dynamic)ex);
				_logger.Error(new BrariVoAccountException("Unable to create account", ex), true);
			}
			finally
			{
				IsBusy = false;
			}
		}

		#endregion
	}
}

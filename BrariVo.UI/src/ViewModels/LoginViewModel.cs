/*
 * Drives the sign-in form. It validates the email and password fields, starts a session through
 * the session manager, and sends each outcome to the auth navigator, window manager, tracking
 * service and notification service. The other commands hand the work to the window manager or
 * navigator for Google, SSO, registration and password reset. The view sends the typed password in
 * through TypePasswordCommand. DoLoginCommand relies on Validate and on the error state it shares
 * with AccountViewModelBase: ErrorMessage, ErrorsText and HasErrors.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using GalaSoft.MvvmLight.CommandWpf;
using System.Net.Sockets;
using ZalbeVo;

using BrariVo.Common.Communication;
using BrariVo.Common.UserInterface;

using BrariVo.Data.Services;
using BrariVo.Data.Exceptions;

using BrariVo.Common.Environment;
using BrariVo.Common.Configuration;
using BrariVo.Common;
using BrariVo.Common.UserInterface.Tracking;
using System.Windows;
using BrariVo.UI.Views;

namespace BrariVo.UI.ViewModels
{
	public class LoginViewModel : AccountViewModelBase
	{
		/// <summary>
		/// Records the outcome of each email sign-in attempt, whether it succeeded or failed.
		/// </summary>
		private ITrackingService _trackingService;

		#region Bindings Variables

		#region LoginCommand
		private const string LoginCommand_Property = "LoginCommand";
		private ICommand _LoginCommand = null;
		#endregion

		#region LoginGoogleCommand
		private const string LoginGoogleCommand_Property = "LoginGoogleCommand";
		private ICommand _LoginGoogleCommand = null;
		#endregion

		#region LoginSSOCommand
		private const string LoginSSOCommand_Property = "LoginSSOCommand";
		private ICommand _LoginSSOCommand = null;
		#endregion

		#region RegisterCommand
		private const string RegisterCommand_Property = "RegisterCommand";
		private ICommand _RegisterCommand = null;
		#endregion

		#region ForgotPasswordCommand
		private const string ForgotPasswordCommand_Property = "ForgotPasswordCommand";
		private ICommand _ForgotPasswordCommand = null;
		#endregion
		
		#region TypePasswordCommand
		private const string TypePasswordCommand_Property = "TypePasswordCommand";
		private ICommand _TypePasswordCommand = null;
		#endregion

		#region Password
		private const string Password_Property = "Password";
		private string _Password = null;
		#endregion

		#region IsSignupProcess
		private const string IsSignupProcess_Property = "IsSignupProcess";
		private bool _IsSignupProcess;
		#endregion

		#region ButtonCaption
		private const string ButtonCaption_Property = "ButtonCaption";
		private string _ButtonCaption = null;
		#endregion

		#endregion

		#region Constructors

		public LoginViewModel(
			ILogger logger,
			IAccountService accountService,
			ISessionManager sessionManager,
			IBrariVoNavigator navigator,
			ISettingsProvider settings,
			INotificationService notification,
			IWindowManager windowManager,
			ITrackingService trackingService) : base(logger, accountService, sessionManager, navigator, settings, notification, windowManager)
		{
			_trackingService = trackingService;
			this.Header = "Login to BrariVo";

			// The field already defaults to false, so this Set reports no change and does not run
			// ResetCaptions. That is why ResetCaptions is called explicitly next, which sets
			// ButtonCaption to "Log in".
			this.IsSignupProcess = false;

			this.ResetCaptions();
		}

		#endregion

		#region Bindings

		public ICommand LoginCommand
		{
			get { return this._LoginCommand; }
			set { this.Set(LoginCommand_Property, ref _LoginCommand, value); }
		}
		public ICommand LoginGoogleCommand
		{
			get { return this._LoginGoogleCommand; }
			set { this.Set(LoginGoogleCommand_Property, ref _LoginGoogleCommand, value); }
		}
		public ICommand LoginSSOCommand
		{
			get { return this._LoginSSOCommand; }
			set { this.Set(LoginSSOCommand_Property, ref _LoginSSOCommand, value); }
		}
		public ICommand RegisterCommand
		{
			get { return this._RegisterCommand; }
			set { this.Set(RegisterCommand_Property, ref _RegisterCommand, value); }
		}
		public ICommand ForgotPasswordCommand
		{
			get { return this._ForgotPasswordCommand; }
			set { this.Set(ForgotPasswordCommand_Property, ref _ForgotPasswordCommand, value); }
		}
		public ICommand TypePasswordCommand
		{
			get { return this._TypePasswordCommand; }
			set { this.Set(TypePasswordCommand_Property, ref _TypePasswordCommand, value); }
		}

		public string Password
		{
			get { return this._Password; }
			// Unlike the other properties, this one goes through SetValue with validate set to
			// true instead of the plain Set.
			set { this.SetValue(Password_Property, ref _Password, value, validate:true); }
		}

		public bool IsSignupProcess
		{
			get { return this._IsSignupProcess; }
			// Set returns true only on a real change, so the captions are recomputed only when the
			// flag flips.
			set { if (this.Set(IsSignupProcess_Property, ref _IsSignupProcess, value)) { ResetCaptions(); } }
		}

		public string ButtonCaption
		{
			get { return this._ButtonCaption; }
			set { this.Set(ButtonCaption_Property, ref _ButtonCaption, value); }
		}

		#endregion

		#region AccountViewModelBase

		/// <summary>
		/// False when the base or the email and password checks below record an error.
		/// </summary>
		public async override Task<Boolean> Validate()
		{
			// The base checks run first. The two ValidateValue calls then add their own messages,
			// and the method returns true only if the base result is true and no errors were
			// recorded.
			Boolean isValid = await base.Validate();

			this.ValidateValue(UserName_Property, (errors) =>
			{
				if (String.IsNullOrWhiteSpace(this.UserName)) errors.Add("Email cannot be empty");
				// The null guard keeps a null name to the single "empty" message. A whitespace
				// name such as "  " is not null and has no "@", so it gets both messages. "bob"
				// gets only "Invalid email format".
				if (this.UserName != null && !this.UserName.Contains("@")) errors.Add("Invalid email format");
			});

			this.ValidateValue(Password_Property, (errors) =>
			{
				if (String.IsNullOrEmpty(this.Password)) errors.Add("Password cannot be empty");
			});

			return isValid && !HasErrors;
		}

		#endregion

		#region Commands

		public override void CreateCommands()
		{
			base.CreateCommands();
			LoginCommand = new RelayCommand(DoLoginCommand);
			LoginGoogleCommand = new RelayCommand(DoLoginGoogleCommand);
			LoginSSOCommand = new RelayCommand(DoLoginSSOCommand);
			RegisterCommand = new RelayCommand(DoRegisterCommand);
			ForgotPasswordCommand = new RelayCommand(DoForgotPasswordCommand);
			// Uses the generic form because the view passes the typed password as the command
			// parameter.
			TypePasswordCommand = new RelayCommand<string>(DoTypePasswordCommand);
		}

		private void DoTypePasswordCommand(string obj)
		{
			this.Password = obj;
		}

		private async void DoLoginCommand()
		{
			// A failed field check shows its messages in the error line and sends nothing.
			bool isValid = await Validate();
			ErrorMessage = ErrorsText();
			// Returning here skips the try block entirely, so the finally block does not run:
			// OnComplete is not called and IsBusy is left as it was.
			if (!isValid)
				return;

			try
			{
				BrariVoApplication.InvokeOnDispatcher(() =>
				{
					// Loading() is called before the session request begins. Every navigator and
					// window-manager call in this method goes through the dispatcher.
					_authNavigator.Loading();
				});

				// Cleared here so that the finally block treats the attempt as failed only when a
				// catch block sets a new message. A BrariVoConnectionException from BeginSession
				// leaves the message empty, so that case is neither tracked as a failure nor
				// notified.
				ErrorMessage = String.Empty;

				IsBusy = true;

				BrariVoSession session = await _sessionManager.BeginSession(UserName, Password);

				// Success is tracked as whether BeginSession returned a session. A null session is
				// tracked as false but sets no error message, so the finally block adds no second
				// failure record.
				await _trackingService.AppSignedIn(session != null, null, AuthMethod.email);

			}
			catch (BrariVoConnectionException)
			{
				BrariVoApplication.InvokeOnDispatcher(() => { _windowManager.ConnectionLost(); });
			}
			catch (BrariVoAccessDeniedException)
			{
				// Here, and in the invalid-data, not-found and catch-all cases, the UserName is
				// passed back to SignIn. The forbidden, outdated-version and socket cases pass
				// null instead.
				this.ErrorMessage = "Invalid credentials.";
				BrariVoApplication.InvokeOnDispatcher(() =>
				{
					_authNavigator.SignIn(this.UserName, this.ErrorMessage);
				});


			}
			catch (BrariVo.Data.Exceptions.BrariVoForbiddenException)
			{
				this.ErrorMessage = "Your account is inactive. Please, click the activation link in the email we've sent you after signup.";

				BrariVoApplication.InvokeOnDispatcher(() =>
				{
					_authNavigator.SignIn(null, this.ErrorMessage);
				});

			}
			catch (BrariVoInvalidDataException cde)
			{
				this.ErrorMessage = "Unable sign in. Please try again";
				BrariVoApplication.InvokeOnDispatcher(() =>
				{
					_authNavigator.SignIn(this.UserName, this.ErrorMessage);
				});

				// Apart from the catch-all, this is the only failure that is logged.
				_logger.Error(cde, false);


			}
			catch (BrariVoOutdatedAppVersionException coe)
			{
				// The exception's own message is shown as is, unlike the fixed texts in the other
				// cases.
				this.ErrorMessage = coe.Message;
				BrariVoApplication.InvokeOnDispatcher(() =>
				{
					_authNavigator.SignIn(null, this.ErrorMessage);
				});


			}
			catch (BrariVoNotFoundException)
			{
				this.ErrorMessage = "Unable sign in. Please try again";
				BrariVoApplication.InvokeOnDispatcher(() =>
				{
					_authNavigator.SignIn(this.UserName, this.ErrorMessage);
				});


			}
			catch (SocketException)
			{
				this.ErrorMessage = "It wasn't possible to reach my.service.example. Check your connection status and your network configuration.";
				BrariVoApplication.InvokeOnDispatcher(() =>
				{
					_authNavigator.SignIn(null, this.ErrorMessage);
				});
			}
			catch (Exception ae)
			{
				this.ErrorMessage = "Connection lost";
				BrariVoApplication.InvokeOnDispatcher(() =>
				{
					_authNavigator.SignIn(this.UserName, this.ErrorMessage);
				});
				// The cause is wrapped in a BrariVoAccountException for the log, while the user
				// sees only the fixed text.
				_logger.Error(new BrariVoAccountException("Unable to sign in", ae), false);
			}
			finally
			{
				// When any catch block has set a message, a failed email sign-in is recorded with
				// that text and an error notification is raised.
				if (!String.IsNullOrEmpty(this.ErrorMessage))
				{
					await _trackingService.AppSignedIn(false, this.ErrorMessage, AuthMethod.email);
					_notification.Error();
				}

				// This must be called from this context. If it is called when a window is closed, AutoView isn't able to unregister per instance commands
				OnComplete();

				// Reset last, after OnComplete, on every path that entered the try block.
				this.IsBusy = false;
			}
		}

		public override void OnCancel()
		{
			base.OnCancel();

		}

		protected override void OnComplete()
		{
			base.OnComplete();
		}

		private void DoLoginGoogleCommand()
		{
			try
			{
				IsBusy = true;

				// IsBusy stays true only for this synchronous call. An exception is shown through
				// the notification service, and IsBusy is reset afterwards in either case.
				_windowManager.SignInWithGoogle();
			}
			catch (Exception ex)
			{
				_notification.ShowError(ex);
			}

			IsBusy = false;
		}

		protected virtual void DoRegisterCommand()
		{
			// Passes the entered UserName to the navigator. It is virtual so that a subclass can
			// replace it, as is DoForgotPasswordCommand.
			_authNavigator.RegisterAccount(this.UserName);
		}

		protected virtual void DoForgotPasswordCommand()
		{
			_authNavigator.ForgotPassword(this.UserName);
		}

		private void DoLoginSSOCommand()
		{
			_authNavigator.SSO(this.UserName);
		}

		private void ResetCaptions() 
		{
			// Called from the constructor and from the IsSignupProcess setter when the value
			// changes.
			if (IsSignupProcess)
			{
				ButtonCaption = "Create an account";
			}
			else
			{
				ButtonCaption = "Log in";
			}
		}
		#endregion
	}
}

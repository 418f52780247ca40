/*
 * Backs a login screen by exposing bound commands, holding the typed user name and password, and
 * passing them to the session manager on login. The constructor sets the header and sign-up flag,
 * builds the commands, then sets the button caption, which is recomputed whenever IsSignupProcess
 * changes. Login raises IsBusy around the session call and routes failures to the notification
 * service or the logger. Registration and password recovery go through the window manager with the
 * current user name.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.Services;
using BrariVo.Common.UserInterface;
using ZalbeVo;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
    public class LoginViewModel2 : AccountViewModelBase
    {
        public LoginViewModel2(ILogger logger, IAccountService accountService, ISessionManager sessionManager, IBrariVoNavigator navigator, ISettingsProvider settings, IUITracker uiTracker, INotificationService notification, IWindowManager windowManager)
            : base(logger, accountService, sessionManager, navigator, settings, uiTracker, notification, windowManager)
        {
            this.Header = "Login to BrariVo";
            // _IsSignupProcess already defaults to false, so this assignment makes Set return
            // false and the setter skips ResetCaptions. That is why the caption is set explicitly
            // after the commands are built.
            this.IsSignupProcess = false;
            CreateCommands();

            ResetCaptions();
        }



        const string LoginCommand_Property = "LoginCommand";
        private ICommand _LoginCommand;
        public ICommand LoginCommand
        {
            get { return _LoginCommand; }
            set { Set<ICommand>(LoginCommand_Property, ref _LoginCommand, value); }
        }

        const string GoogleLoginCommand_Property = "GoogleLoginCommand";
        private ICommand _GoogleLoginCommand;
        public ICommand GoogleLoginCommand
        {
            get { return _GoogleLoginCommand; }
            set { Set<ICommand>(GoogleLoginCommand_Property, ref _GoogleLoginCommand, value); }
        }

        /// <summary>
        /// This property and GoogleLoginCommand are separate commands with separate handlers; only
        /// GoogleLoginCommand's handler calls BeginGoogleSession.
        /// </summary>
        const string LoginGoogleCommand_Property = "LoginGoogleCommand";
        private ICommand _LoginGoogleCommand;
        public ICommand LoginGoogleCommand
        {
            get { return _LoginGoogleCommand; }
            set { Set<ICommand>(LoginGoogleCommand_Property, ref _LoginGoogleCommand, value); }
        }


        const string RegisterCommand_Property = "RegisterCommand";
        private ICommand _RegisterCommand;
        public ICommand RegisterCommand
        {
            get { return _RegisterCommand; }
            set { Set<ICommand>(RegisterCommand_Property, ref _RegisterCommand, value); }
        }

        const string ForgotPasswordCommand_Property = "ForgotPasswordCommand";
        private ICommand _ForgotPasswordCommand;
        public ICommand ForgotPasswordCommand
        {
            get { return _ForgotPasswordCommand; }
            set { Set<ICommand>(ForgotPasswordCommand_Property, ref _ForgotPasswordCommand, value); }
        }

        const string TypePasswordCommand_Property = "TypePasswordCommand";
        private ICommand _TypePasswordCommand;
        public ICommand TypePasswordCommand
        {
            get { return _TypePasswordCommand; }
            set { Set<ICommand>(TypePasswordCommand_Property, ref _TypePasswordCommand, value); }
        }


        private string _UserName;
        const string UserName_Property = "UserName";
        public string UserName
        {
            get { return _UserName; }
            set { Set<string>(UserName_Property, ref _UserName, value); }
        }

        private string _Password;
        const string Password_Property = "Password";
        public string Password
        {
            get { return _Password; }
            set { Set<string>(Password_Property, ref _Password, value); }
        }

        private bool _IsSignupProcess;
        const string IsSignupProcess_Property = "IsSignupProcess";
        public bool IsSignupProcess
        {
            get { return _IsSignupProcess; }
            set
            {
                // Set returns true only when the stored value actually changes, so assigning the
                // same value again leaves the caption untouched.
                if (Set<bool>(IsSignupProcess_Property, ref _IsSignupProcess, value))
                {
                    ResetCaptions();
                }
            }
        }

        private string _ButtonCaption;
        const string ButtonCaption_Property = "ButtonCaption";
        public string ButtonCaption
        {
            get { return _ButtonCaption; }
            set { Set<string>(ButtonCaption_Property, ref _ButtonCaption, value); }

        }



        /// <summary>
        /// The base class's commands are created first. Each command property here is then assigned
        /// a relay to its handler through its setter, which raises a change notification so
        /// bindings pick up the new instance.
        /// </summary>
        public override void CreateCommands()
        {
            base.CreateCommands();
            this.LoginCommand = new RelayCommand(DoLoginCommand);
            this.LoginGoogleCommand = new RelayCommand(DoLoginGoogleCommand);
            this.RegisterCommand = new RelayCommand(DoRegisterCommand);
            this.ForgotPasswordCommand = new RelayCommand(DoForgotPasswordCommand);
            this.TypePasswordCommand = new RelayCommand<string>(DoTypePasswordCommand);
            this.GoogleLoginCommand = new RelayCommand(DoGoogleLoginCommand);
        }

        private async void DoGoogleLoginCommand()
        {
            // The awaited session object is shown in a message box through its ToString text.
            var session = await _sessionManager.BeginGoogleSession();

            MessageBox.Show(session.ToString());

        }

        /// <summary>
        /// The view supplies the typed text as the command parameter, and each call replaces
        /// Password with it.
        /// </summary>
        private void DoTypePasswordCommand(string obj)
        {
            this.Password = obj;
        }

        private async void DoLoginCommand()  
        {
            try
            {
                // IsBusy is raised before the await and cleared in finally, so it returns to false
                // whether the session starts, the credentials are rejected or any other exception
                // occurs.
                IsBusy = true;
                await _sessionManager.BeginSession(this.UserName, this.Password);
            }
            catch (BrariVoInvalidCredentialsException invalidCredentials)
            {
                // Rejected credentials and forbidden access are reported through the notification
                // service. These specific catches must come before the general Exception catch.
                _notification.ShowError(invalidCredentials);
            }
            catch (BrariVoForbiddenException forbdenException)
            {
                _notification.ShowError(forbdenException);
            }
            catch (Exception loginError)
            {
                // Any other exception is written to the logger with "Unable to sign in" rather
                // than shown through the notification service.
                _logger.Error("Unable to sign in", loginError);
            }
            finally
            {
                IsBusy = false;
            }
        }


        private void DoLoginGoogleCommand()
        {
            

        }



        private void DoRegisterCommand()
        {
                 // Passes UserName as currently typed, which is null if nothing was ever entered.
                 _windowManager.RegisterAccount(UserName);
        }

        private void DoForgotPasswordCommand()
        {
             _windowManager.ForgotPassword(UserName);

        }


        /// <summary>
        /// Picks the button text from IsSignupProcess: true gives "Create an account" and false
        /// gives "Log in". Called from the constructor and from the IsSignupProcess setter.
        /// </summary>
        private void ResetCaptions()
        {
            if (IsSignupProcess)
            {
                this.ButtonCaption = "Create an account";
            }
            else
            {
                this.ButtonCaption = "Log in";
            }
        }
    }
}

/*
 * Runs the forgot-password screen. It checks that the user name looks like an email, asks the
 * account service to send reset instructions, confirms, and returns to sign-in. CreateCommands
 * extends the base commands with Reset and Back. Back hands the typed name to sign-in, while a
 * successful reset calls sign-in without it.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Services;
using ZalbeVo;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
    public class ForgotPasswordViewModel : AccountViewModelBase
    {
        private const string ResetPasswordCommand_Property = "ResetPasswordCommand";
        private ICommand _ResetPasswordCommand = null;

        private const string MoveBackCommand_Property = "MoveBackCommand";
        private ICommand _MoveBackCommand = null;

        public ForgotPasswordViewModel(ILogger logger,
            IAccountService accountService,
            ISessionManager sessionManager,
            IBrariVoNavigator navigator,
            ISettingsProvider settings,
            INotificationService notification,
            IWindowManager windowManager) :
            base(logger, accountService, sessionManager, navigator, settings, notification, windowManager)
        {
            Header = "Forgot your password?";
        }

        #region Properties

        public ICommand ResetPasswordCommand
        {
            get { return _ResetPasswordCommand; }
            set { Set(ResetPasswordCommand_Property, ref _ResetPasswordCommand, value); }
        }

        public ICommand MoveBackCommand
        {
            get { return _MoveBackCommand; }
            set { Set(MoveBackCommand_Property, ref _MoveBackCommand, value); }
        }

        #endregion Properties

        public override void CreateCommands()
        {
            base.CreateCommands();
            // The base commands are created first, then the two commands of this screen are added.
            ResetPasswordCommand = new RelayCommand(DoResetPasswordCommand);
            MoveBackCommand = new RelayCommand(DoMoveBackCommand);
        }

        #region Move back

        private void DoMoveBackCommand()
        {
            // The typed name is passed along so sign-in receives what the user entered.
            _authNavigator.SignIn(UserName);
        }

        #endregion Move back

        #region Reset password

        private async void DoResetPasswordCommand()
        {
            // A failed email check shows its messages in the error line and sends nothing.
            bool isValid = await Validate();
            // Assigned whether validation passed or not, so the error line always shows the result
            // of this latest check.
            ErrorMessage = ErrorsText();
            if (!isValid)
                return;

            try
            {
                IsBusy = true;
                // IsBusy is raised only after validation, so an invalid form never shows the busy
                // state.
                await _accountService.ForgotPasswordAsync(UserName);
                _notification.ShowMessage("Password reset", "Please check your email inbox for further instructions");
                _authNavigator.SignIn();
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // The dynamic cast makes the ShowError overload be chosen at run time from the
                // exception's actual type.
                _notification.ShowError((dynamic)ex);
                // The original exception is wrapped as the inner exception of an account exception
                // before logging.
                _logger.Error(new BrariVoAccountException("Unable to reset password", ex), true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion Reset password

        /// <summary>
        /// False when the base or the email checks record an error.
        /// </summary>
        public override async Task<bool> Validate()
        {
            bool isValid = await base.Validate();

            // A null name gets only "Email cannot be empty". An empty or blank name gets both
            // messages, since it is not null and has no "@". "ann" gets only "Invalid email
            // format".
            ValidateValue(UserName_Property, (errors) =>
            {
                if (string.IsNullOrWhiteSpace(UserName))
                {
                    errors.Add("Email cannot be empty");
                }
                if (UserName != null && !UserName.Contains("@"))
                {
                    errors.Add("Invalid email format");
                }
            });

            // False if either the base check failed or any error is recorded, so a base failure is
            // never masked by valid email input.
            return isValid && !HasErrors;
        }
    }
}

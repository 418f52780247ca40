/*
 * Drives a dialog for inviting a member to a BrariVoTeam by email. The email is checked as it
 * changes and again in Validate. OnComplete sends the invite through the team service and turns
 * the result state into a success or error text. That text goes into two message properties, and
 * the show helpers keep only one of them filled at a time. A separate command opens the
 * memberships page of the current session's account in the client browser.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.ViewModel;
using BrariVo.Data.Exceptions;
using BrariVo.Data.Services;
using ZalbeVo;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace BrariVo.UI.ViewModels
{
    public partial class InviteMemberViewModel : ModelWindowViewModelBase<BrariVoTeam>
    {
        /// <summary>
        /// Services supplied by the constructor and used by the command handlers and OnComplete.
        /// </summary>
        private ITeamService _teamService;
        private INotificationService _notify;
        private IBrariVoNavigator _navigator;
        private IClientBrowser _clientBrowser;
        private ISessionManager _session;

        public InviteMemberViewModel(ILogger logger,
            ITeamService teamService,
            INotificationService notify,
            IBrariVoNavigator navigator,
            ISessionManager session,
            IClientBrowser clientBrowser)
            : base(logger)
        {
            _teamService = teamService;
            _notify = notify;
            _navigator = navigator;
            _clientBrowser = clientBrowser;
            _session = session;
            // Runs after all services are stored, so anything it builds can already use them.
            CreateCommands();
        }

        #region ManageMembersCommand

        private const string ManageMembersCommand_Property = "ManageMembersCommand";
        private WindowCommand _ManageMembersCommand;

        public WindowCommand ManageMembersCommand
        {
            get { return _ManageMembersCommand; }
            set
            {
                Set(ManageMembersCommand_Property, ref _ManageMembersCommand, value);
            }
        }

        private void DoManageMembersCommand()
        {
            // Requires a current session with an account and action bar; a null anywhere in this
            // chain throws NullReferenceException.
            var actionBar = _session.Session.Account.ActionBar;
            _clientBrowser.Open(actionBar.MembershipsUrl);
        }

        #endregion ManageMembersCommand

        /// <summary>
        /// Base setup runs first, then the dialog title is set; returns true whatever
        /// base.Initialize returned.
        /// </summary>
        public override bool Initialize(BrariVoTeam model)
        {
            base.Initialize(model);
            Title = "Invite team member";
            return true;
        }

        #region InviteCommand

        private const string InviteCommand_Property = "InviteCommand";
        private WindowCommand _InviteCommand;

        public WindowCommand InviteCommand
        {
            get { return _InviteCommand; }
            set
            {
                Set(InviteCommand_Property, ref _InviteCommand, value);
            }
        }

        #endregion InviteCommand

        #region CancelCommand

        private const string CancelCommand_Property = "CancelCommand";
        private WindowCommand _CancelCommand;

        public WindowCommand CancelCommand
        {
            get { return _CancelCommand; }
            set
            {
                Set(CancelCommand_Property, ref _CancelCommand, value);
            }
        }

        #endregion CancelCommand

        #region MemberEmail

        private const string MemberEmail_Property = "MemberEmail";
        private string _MemberEmail;

        public string MemberEmail
        {
            get { return _MemberEmail; }
            set
            {
                // Uses SetValue with validate: true rather than Set, so each change re-runs the
                // email checks below.
                SetValue(MemberEmail_Property, ref _MemberEmail, value, validate: true);
            }
        }

        #endregion MemberEmail

        /// <summary>
        /// Adds email checks on top of the base result; false when either records an error.
        /// </summary>
        public async override Task<bool> Validate()
        {
            var result = await base.Validate();
            // The email rule is recorded under the MemberEmail property name, after the base
            // checks have finished.
            ValidateValue(MemberEmail_Property, err =>
            {
                if (String.IsNullOrEmpty(_MemberEmail))
                {
                    err.Add("Empty email");
                    return;
                }
                _MemberEmail.Trim();
                // Leading spaces are ignored only for the start check. For example, "  @host" and
                // "bob" both get "Incorrect format", while "bob@host" passes.
                if (_MemberEmail.Trim().StartsWith("@")
                    || !_MemberEmail.Contains("@"))
                {
                    err.Add("Incorrect format");
                }
            });
            // Passes only when the base result is true and no error is recorded for any property,
            // including errors from the base checks.
            return result && !HasErrors;
        }

        /// <summary>
        /// async void, so callers cannot await it or see its failures; every exception is caught
        /// below instead.
        /// </summary>
        protected async override void OnComplete()
        {
            try
            {
                var res = await _teamService.InviteMember(Model, MemberEmail);
                if (res.Success)
                {
                    var message = "Invite has been sent.";
                    // Known states replace the default text: "pending" gives the queue notice,
                    // "member" gives the joined text, and "sent" gives the invited text. Any other
                    // state keeps "Invite has been sent."
                    if (res.State == "pending")
                    {
                        message = "Your invites are in the queue. They’ll be sent once your team admin approves them.";
                    }
                    else if (res.State == "member")
                    {
                        message = string.Format("{0} has joined the team", this.MemberEmail);
                    }
                    else if (res.State == "sent")
                    {
                        message = string.Format("{0} has been invited", this.MemberEmail);
                    }

                    ShowSuccess(message);

                    // Empties the email for the next invite. The errors are cleared afterwards so
                    // that anything the validating setter recorded for the empty value is removed,
                    // and the errors-changed event is raised so bound views refresh.
                    MemberEmail = string.Empty;
                    ClearErrors();
                    OnErrorsChanged(MemberEmail_Property);
                }
                else
                {
                    // Every server error message is shown, one per line.
                    var errorMessage = String.Join(Environment.NewLine, res.ErrorMessages);
                    ShowError(errorMessage);
                }
            }
            catch (BrariVoInvalidDataException ex)
            {
                // Data, access and not-found errors are only logged, with the flag false;
                // ErrorMessage is left unchanged.
                _logger.Error(ex, false);
            }
            catch (BrariVoAccessDeniedException ex)
            {
                _logger.Error(ex, false);
            }
            catch (BrariVoNotFoundException ex)
            {
                _logger.Error(ex, false);
            }
            catch (BrariVoConnectionException)
            {
            }
            catch (SocketException se)
            {
                // Socket failures go to the notification service rather than the log. Connection
                // exceptions above are dropped with no log and no message.
                _notify.ShowError(se);
            }
            catch (Exception ex)
            {
                // Any other exception is logged with the default logging call.
                _logger.Error(ex);
            }
        }

        #region SuccessMessage

        private const string SuccessMessage_Property = "SuccessMessage";
        private string _SuccessMessage;

        public string SuccessMessage
        {
            get { return _SuccessMessage; }
            set
            {
                Set(SuccessMessage_Property, ref _SuccessMessage, value);
            }
        }

        #endregion SuccessMessage

        #region ErrorMessage

        private const string ErrorMessage_Property = "ErrorMessage";
        private string _ErrorMessage;

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set
            {
                Set(ErrorMessage_Property, ref _ErrorMessage, value);
            }
        }

        #endregion ErrorMessage

        /// <summary>
        /// Clears the success text first, so only the error is visible.
        /// </summary>
        private void ShowError(string message)
        {
            SuccessMessage = string.Empty;
            ErrorMessage = message;
        }

        /// <summary>
        /// Clears the error text first, so only the success is visible.
        /// </summary>
        private void ShowSuccess(string message)
        {
            ErrorMessage = string.Empty;
            SuccessMessage = message;
        }

        /// <summary>
        /// Commands may run only while the view model is not busy.
        /// </summary>
        private bool CanExecuteCommand()
        {
            return !IsBusy;
        }
    }
}

/*
 * Backs the Contact Us dialog. The constructor fills From with the signed-in account's email, if
 * there is one, then creates commands and sets the title. Validate records errors for Body and
 * From. DoSendCommand sends only when no errors are recorded. It adds OS and app version lines
 * below the user's text, calls the support service, and completes the dialog on success or shows
 * an error on failure.
 */
using BrariVo.Common;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.ViewModel;
using BrariVo.Data.Services;
using ZalbeVo;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVo.UI.ViewModels
{
    public partial class GetSupportViewModel : ModelWindowViewModelBase<object>
    {
        private ISessionManager _session;
        private ISupportService _supportService;
        private BrariVo.Common.Environment.INotificationService _notify;
        private IVersionInfo _version;

        #region Construction

        public GetSupportViewModel(ILogger logger, ISessionManager session, ISupportService supportService, 
            BrariVo.Common.Environment.INotificationService notify,
            IVersionInfo version) : base(logger)
        {
            _session = session;
            _supportService = supportService;
            _notify = notify;
            _version = version;
            // Initialize runs before CreateCommands, so From already holds the account email when
            // the commands exist.
            Initialize();
            CreateCommands();
            Title = "Contact Us";
        }

        private void Initialize()
        {
            BrariVoUser account = _session.Session.Account;
            if (account != null)
            {
                // Written to the field, not through the From setter, so this prefill goes through
                // no SetValue logic.
                _From = account.Email;
            }
        }

        #endregion Construction

        #region Commands

        private const string SendCommand_Property = "SendCommand";
        private WindowCommand _SendCommand = null;

        private const string CancelCommand_Property = "CancelCommand";
        private WindowCommand _CancelCommand = null;

        private void DoCancelCommand()
        {
            OnCancel();
        }

        public WindowCommand SendCommand
        {
            get { return _SendCommand; }
            set { Set(SendCommand_Property, ref _SendCommand, value); }
        }

        public WindowCommand CancelCommand
        {
            get { return _CancelCommand; }
            set { Set(CancelCommand_Property, ref _CancelCommand, value); }
        }

        #endregion Commands

        #region Properties

        private const string From_Property = "From";
        private string _From = null;

        private const string Body_Property = "Body";
        private string _Body = null;

        public string From
        {
            get { return _From; }
            set { SetValue(From_Property, ref _From, value, true, true); }
        }

        public string Body
        {
            get { return _Body; }
            set { SetValue(Body_Property, ref _Body, value, true, true); }
        }

        #endregion Properties

        #region Validation

        /// <summary>
        /// Returns the base result only. The Body and From checks reach callers through HasErrors,
        /// which DoSendCommand tests.
        /// </summary>
        public override async Task<bool> Validate()
        {
            bool isValid = await base.Validate();
            ValidateValue(Body_Property, ValidateBody);
            ValidateValue(From_Property, ValidateEmail);
            return isValid;
        }

        private void ValidateEmail(List<string> err)
        {
            if (String.IsNullOrEmpty(_From))
            {
                err.Add("Empty email");
            }
            else
            {
                _From.Trim();
                if (_From.Trim().StartsWith("@") || !_From.Contains("@"))
                {
                    err.Add("Incorrect format");
                }
            }
        }

        private void ValidateBody(List<string> err)
        {
            // Whitespace-only text counts as an empty message.
            if (String.IsNullOrWhiteSpace(_Body))
            {
                err.Add("Empty message");
            }
        }

        #endregion Validation

        #region Send

        private async void DoSendCommand()
        {
            // With any recorded error the click does nothing: it shows no message and sends
            // nothing.
            if (HasErrors == false)
            {
                try
                {
                    IsBusy = true;

                    var sb = new System.Text.StringBuilder();
                    sb.Append(Body);
                    // The first AppendLine ends the body's last line and the next two add blank
                    // lines. So "Hi" becomes "Hi", two empty lines, then the OSVersion and
                    // AppVersion lines.
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.AppendLine($"OSVersion: {Environment.OSVersion.VersionString}");
                    sb.AppendLine($"AppVersion: {_version.GetFullName()}");

                    // The composed text, not Body alone, is what goes to the support service.
                    await _supportService.GetSupport(From, sb.ToString());
                    OnComplete();
                }
                catch (Exception ex)
                {
                    // The original exception is wrapped as the inner exception before logging, and
                    // the user sees a generic message instead of its details.
                    _logger.Error(new BrariVoAnnotationException("Unable to execute send command.", ex), true);
                    _notify.ShowError("Error occurred", "Unable to send email");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        #endregion Send

        protected override void OnComplete()
        {
            base.OnComplete();
        }
    }
}

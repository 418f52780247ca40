/*
 * Emails a drop's link, with an optional message, to a list of recipients from a dialog. The
 * constructor builds the Share and Cancel buttons, and Initialize sets the dialog title. Share is
 * enabled only while the dialog is idle and holds one to ten addresses. DoShareCommand sets
 * IsBusy, which also disables Cancel. It records a tracking event, calls the share service, and
 * then either completes the dialog or turns each failure into a notification. The finally block
 * clears IsBusy again.
 */
using BrariVo.Common;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Common.ViewModel;
using BrariVo.Data.Exceptions;
using BrariVo.Data.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;

namespace BrariVo.UI.ViewModels
{
    public class DropShareViaEmailViewModel : DropWindowViewModelBase
    {
        private bool IsEmailListValid = false;
        private INotificationService _notify;
        private IShareService _shareService;
        private BrariVo.Common.UserInterface.ITrackingService _tracking;

        private const string ShareCommand_Property = "ShareCommand";
        private WindowCommand _ShareCommand = null;

        private const string CancelCommand_Property = "CancelCommand";
        private WindowCommand _CancelCommand = null;

        private const string EmailList_Property = "EmailList";
        private ObservableCollection<EmailItem> _EmailList = new ObservableCollection<EmailItem>();

        private const string TypedEmail_Property = "TypedEmail";
        private string _TypedEmail = null;

        private const string Message_Property = "Message";
        private string _Message = null;

        /// <summary>
        /// CreateCommands runs here, so ButtonList holds Share first and Cancel second from
        /// construction on.
        /// </summary>
        public DropShareViaEmailViewModel(ILogger logger, INotificationService notify, IShareService shareService, BrariVo.Common.UserInterface.ITrackingService tracking) : base(logger)
        {
            _notify = notify;
            _shareService = shareService;
            _tracking = tracking;
            CreateCommands();
        }

        /// <summary>
        /// Returns true whatever base.Initialize reports. The title is set after the base call, so
        /// it replaces any title the base may have set.
        /// </summary>
        public override bool Initialize(DropItem item)
        {
            base.Initialize(item);
            Title = "Email this link to anyone";
            return true;
        }

        private void CreateCommands()
        {
            ShareCommand = new WindowCommand(DoShareCommand, CanExecuteShareCommand) { Title = "Share", Type = ButtonType.Primary };
            // Cancel stays disabled while a send is in flight, so the dialog cannot be dismissed
            // halfway through DoShareCommand.
            CancelCommand = new WindowCommand(DoCancelCommand, () => { return !IsBusy; }) { Title = "Cancel" };
            ButtonList.Add(ShareCommand);
            ButtonList.Add(CancelCommand);
        }

        #region Share Command

        /// <summary>
        /// Enabled for 1 to 10 addresses: 0 gives false, 10 gives true, 11 gives false. It is false
        /// in every case while IsBusy is set.
        /// </summary>
        private bool CanExecuteShareCommand()
        {
            if (IsBusy)
            {
                return false;
            }
            if (EmailList.Count > 0 && EmailList.Count < 11)
            {
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs as async void, so every exception has to be handled inside. IsBusy is raised before
        /// the first await, which keeps a second click from starting a parallel send.
        /// </summary>
        private async void DoShareCommand()
        {
            IsBusy = true;
            // The addresses are copied into an array before any await, so edits to EmailList
            // during the send do not change this request.
            string[] addresses = EmailList.Select(x => x.Email).ToArray();

            try
            {
                // Tracking is awaited before sharing. If it throws, the share is never attempted
                // and the generic catch reports the failure.
                await _tracking.FileShared(CampaignMedium.email);

                await _shareService.Share(Model.Data, addresses, Message);
                _notify.ShowMessage("Share drop", "Email has been sent to recipients");
                // Reached only when Share returns without throwing, so the dialog closes only on
                // success.
                OnComplete();
            }
            catch (BrariVoInvalidDataException ex)
            {
                _notify.ShowError("Error occurred", "Unable to send email");
                _logger.Error(ex);
            }
            catch (BrariVoOutdatedAppVersionException ex)
            {
                // The exception's own message is shown to the user, and nothing is logged for this
                // case.
                _notify.ShowError("Error", ex.Message);
            }
            catch (BrariVoAccessDeniedException ex)
            {
                _notify.ShowError("Error occurred", "Unable to send email");
                _logger.Error(ex);
            }
            catch (BrariVoNotFoundException ex)
            {
                _notify.ShowError("Error occurred", "Unable to send email");
                _logger.Error(ex);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // The socket exception goes straight to the notifier and is not logged.
                _notify.ShowError(ex);
            }
            catch (Exception ex)
            {
                _notify.ShowError("Error occurred", "Unable to send email");
                // This is the only branch that logs with a text and the extra flag. The other
                // logged branches pass just the exception.
                _logger.Error("Unable to share drop", ex, true);
            }
            finally
            {
                // Runs after success and after every handled failure, so both buttons can become
                // available again.
                IsBusy = false;
            }
        }

        #endregion Share Command

        #region Cancel Command

        private void DoCancelCommand()
        {
            OnCancel();
        }

        #endregion Cancel Command

        #region Properties

        public WindowCommand ShareCommand
        {
            get { return _ShareCommand; }
            set { Set(ShareCommand_Property, ref _ShareCommand, value); }
        }

        public WindowCommand CancelCommand
        {
            get { return _CancelCommand; }
            set { Set(CancelCommand_Property, ref _CancelCommand, value); }
        }

        public ObservableCollection<EmailItem> EmailList
        {
            get { return _EmailList; }
            set { Set(EmailList_Property, ref _EmailList, value); }
        }

        public string TypedEmail
        {
            get { return _TypedEmail; }
            set { Set(TypedEmail_Property, ref _TypedEmail, value); }
        }

        public string Message
        {
            get { return _Message; }
            set { Set(Message_Property, ref _Message, value); }
        }

        #endregion Properties
    }
}

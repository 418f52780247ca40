using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BrariVo.Common.App;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface;
using ZalbeVo;
using CommonServiceLocator;
using BrariVo.Data.Uploading;

namespace BrariVo.Common.Environment
{
    public class NotificationService : INotificationService
    {
        ISettingsProvider _settings;
        IJSONConverter _json;
        IAppStateNotifier _notifier;

        public NotificationService(ISettingsProvider settings, IJSONConverter json, IAppStateNotifier notifier)
        {
            _settings = settings;
            _json = json;
            _notifier = notifier;
        }

        /// <summary>
        /// ShowMessage checks the same setting again, so this outer check only skips the branching
        /// in LinkCopied.
        /// </summary>
        public void DropPrivacyChanged(BrariVoItem item)
        {
            if (_settings.IsShowNotificationsEnabled)
            {
                LinkCopied(item, true);
            }
        }

        public void ShowMessage(string header, string message, object data = null, bool overrideShowNotifications = false)
        {
            if (_settings.IsShowNotificationsEnabled || overrideShowNotifications)
            {
                UserMessage.Send(header, message, ToolTipIcon.Info, data);
            }
        }

        /// <summary>
        /// The state becomes Error even when notifications are turned off.
        /// </summary>
        public void ShowError(string header, string message)
        {
            if (_settings.IsShowNotificationsEnabled)
            {
                // The cast picks the overload that sets Code and leaves Data null.
                UserMessage.Send(header, message, ToolTipIcon.Error, (string)null);
            }

            Error();
        }

        /// <summary>
        /// The state changes whatever the notification setting is; only the message depends on it.
        /// </summary>
        public void DropAdded(BrariVoItem item, bool linkReady)
        {
            _notifier.ChangeState(AppState.DropCreated);
            LinkCopied(item, linkReady);
        }

        /// <summary>
        /// The link-ready messages need both the copy option checked and linkReady. With
        /// CopyContent, annotable and GIF items get the paste hint without data. Other items are
        /// pointed to the Copy link button.
        /// </summary>
        public void LinkCopied(BrariVoItem item, bool linkReady)
        {
            if (_settings.CopyLinkToClipboardType.IsChecked && linkReady)
            {
                if (_settings.CopyLinkToClipboardType.Data == DropReadyAction.CopyContent)
                {
                    if (item.IsAnnotable || item.IsGif)
                    {
                        ShowMessage("Your drop was saved", "(click Ctrl + V to paste)");
                        return;
                    }

                    ShowMessage("Your drop was saved", "Click on \"Copy link\" next to drop to get your link.", item);
                    return;
                }

                ShowMessage("A link to your file is ready to share!", "(click Ctrl + V to paste)", item);
                return;
            }

            ShowMessage("Your drop was saved", "Click on \"Copy link\" next to drop to get your link.", item);
        }

        public void ShowConnectionError()
        {
            // Network and socket failures all share this single message.
            ShowError(string.Empty, "A connection could not be made to the BrariVo service. Check your internet connection. If https://app.example/ does not load for you, there may be an outage.");
        }

        public void ShowError(WebException ex)
        {
            ShowConnectionError();
        }

        public void ShowError(SocketException ex)
        {
            ShowConnectionError();
        }

        public void ShowError(BrariVoInvalidCredentialsException ex)
        {
            ShowError(string.Empty, "Check your credentials and try again.");
        }

        public void ShowError(BrariVoForbiddenException ex)
        {
            var message = ex.Message;
            // Without a response body the message stays the exception's own text.
            if (ex.InnerException is WebException && (ex.InnerException as WebException).Response != null)
            {
                message = (ex.InnerException as WebException).Message;
                var streamReader = new System.IO.StreamReader((ex.InnerException as WebException).Response.GetResponseStream());
                var str = streamReader.ReadToEnd();

                var error = _json.To<BrariVoError>(str);

                // If the JSON has no error list, the message stays the WebException text.
                if (error.Errors != null)
                {
                    message = string.Join(". ", error.Errors);

                    // Tags go first, then newlines with no space left in their place, then runs of
                    // spaces collapse. Example: "Too  <b>big</b>\nfile" becomes "Too bigfile".
                    message = Regex.Replace(message, "<.*?>", string.Empty);
                    message = Regex.Replace(message, "\n", string.Empty);
                    message = Regex.Replace(message, "[ ]{2,}", " ");
                }
            }

            ShowError(string.Empty, message);
        }

        /// <summary>
        /// Overloads are chosen by the static type at the call site. An exception typed as
        /// Exception takes this path even if it is a WebException. The modal box blocks the caller
        /// until dismissed.
        /// </summary>
        public void ShowError(Exception ex)
        {
            ShowError(string.Empty, ex.Message);
            StringBuilder stackTraceBuilder = new StringBuilder();
            var currentException = ex;
            while(currentException != null)
            {
                stackTraceBuilder.AppendLine(currentException.Message);
                stackTraceBuilder.AppendLine(currentException.StackTrace);
                currentException = currentException.InnerException;
            }
            System.Windows.Forms.MessageBox.Show(stackTraceBuilder.ToString());
        }

        /// <summary>
        /// No balloon is shown here; the upgrade window replaces it.
        /// </summary>
        public void ShowError(UploadLimitException ex)
        {
            _notifier.ChangeState(AppState.Error);
            ServiceLocator.Current.GetInstance<IWindowManager>().ShowUpgradeToPro(ex);
        }

        public void Uploading()
        {
            _notifier.ChangeState(AppState.Uploading);
        }

        public void NothingToDo()
        {
            _notifier.ChangeState(AppState.Default);
        }

        public void Error()
        {
            _notifier.ChangeState(AppState.Error);
        }

        public void UpdateAvailable()
        {
            _notifier.ChangeState(AppState.UpdateAvailable);
        }
    }
}

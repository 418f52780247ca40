/*
 * Contract for user-facing notices about drops, uploads, updates and connection problems, and for
 * showing messages and errors to the user.
 */
using System;
using System.Net;
using System.Net.Sockets;
using BrariVo.Data.Uploading;
using ZalbeVo;

namespace BrariVo.Common.Environment
{
    public interface INotificationService
    {
        void DropPrivacyChanged(BrariVoItem item);
        void ShowMessage(string header, string message, object data = null, bool overrideShowSetting = false);
        void ShowError(string header, string message);
        /// <summary>
        /// The exception overloads are picked at compile time by the argument's static type, so a
        /// WebException held in a variable typed Exception reaches this general overload, not the
        /// WebException one.
        /// </summary>
        void ShowError(Exception ex);
        void ShowError(WebException ex);
        void ShowError(SocketException ex);
        void ShowError(BrariVoInvalidCredentialsException ex);
        void ShowError(BrariVoForbiddenException ex);
        void ShowError(UploadLimitException ex);
        /// <summary>
        /// The linkReady flag is passed alongside the item when a drop is added or its link is
        /// copied.
        /// </summary>
        void DropAdded(BrariVoItem item, bool linkReady);
        void LinkCopied(BrariVoItem item, bool linkReady);

        void Uploading();
        void NothingToDo();
        void Error();
        void UpdateAvailable();
        void ShowConnectionError();
    }
}

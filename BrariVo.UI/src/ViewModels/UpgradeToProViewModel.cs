/*
 * Backs the dialog shown when an upload hits a plan limit. Initialize stores the
 * UploadLimitException and looks up a matching limit message from the current session's discount
 * messages. When none is found it shows a plain error notification and returns false; otherwise it
 * sets the window title and the Upgrade button caption from that message. Upgrade opens the
 * message's action link through the navigator when one is given and then completes the window,
 * while Cancel cancels it. Initialize must run before Upgrade executes, since that command reads
 * Message.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.ViewModel;
using BrariVo.Data.Uploading;
using ZalbeVo;
using System;
using System.Windows.Media.Imaging;

namespace BrariVo.UI.ViewModels
{
    public class UpgradeToProViewModel : WindowViewModelBase
    {
        #region Properties
        private IBrariVoNavigator _navigator;
        private ISessionManager _sessionManager;
        private INotificationService _notification;
        
        public double ImageWidth
        {
            get { return _ImageWidth; }
            set { Set(ImageWidth_Property, ref _ImageWidth, value); }
        }

        private const string ImageWidth_Property = "ImageWidth";
        private double _ImageWidth;

        public double ImageHeight
        {
            get { return _ImageHeight; }
            set { Set(ImageHeight_Property, ref _ImageHeight, value); }
        }

        private const string ImageHeight_Property = "ImageHeight";
        private double _ImageHeight;

        public BitmapSource ImageSource
        {
            get { return _ImageSource; }
            set { Set(ImageSource_Property, ref _ImageSource, value); }
        }

        private const string ImageSource_Property = "ImageSource";
        private BitmapSource _ImageSource;

        public UploadLimitException Exception
        {
            get { return _Exception; }
            set { Set(Exception_Property, ref _Exception, value); }
        }

        private const string Exception_Property = "Exception";
        private UploadLimitException _Exception;

        public BrariVoLimitMessage Message
        {
            get { return _Message; }
            set { Set(Message_Property, ref _Message, value); }
        }

        private const string Message_Property = "Message";
        private BrariVoLimitMessage _Message;

        public WindowCommand UpgradeToProCommand
        {
            get { return _UpgradeToProCommand; }
            set { Set(UpgradeToProCommand_Property, ref _UpgradeToProCommand, value); }
        }

        private const string UpgradeToProCommand_Property = "UpgradeToProCommand";
        private WindowCommand _UpgradeToProCommand;

        public WindowCommand CancelCommand
        {
            get { return _CancelCommand; }
            set { Set(CancelCommand_Property, ref _CancelCommand, value); }
        }

        private const string CancelCommand_Property = "CancelCommand";
        private WindowCommand _CancelCommand;

        #endregion Properties

        #region Constructors

        public UpgradeToProViewModel(ILogger logger, IBrariVoNavigator navigator, ISessionManager session, INotificationService notify) : base(logger)
        {
            _navigator = navigator;
            _sessionManager = session;
            _notification = notify;

            CreateCommands();
        }
        #endregion Constructors

        #region static Methods

        #endregion static Methods

        #region Methods
        /// <summary>
        /// The Upgrade button is added to ButtonList before Cancel and marked highlighted, and
        /// Initialize later replaces its title.
        /// </summary>
        private void CreateCommands()
        {
            UpgradeToProCommand = new WindowCommand(DoUpgradeToProCommand) { Title = "Upgrade", Type = ButtonType.Highlighted };
            ButtonList.Add(UpgradeToProCommand);
            CancelCommand = new WindowCommand(DoCancelCommand) { Title = "Cancel" };
            ButtonList.Add(CancelCommand);
        }

        private void DoCancelCommand()
        {
            OnCancel();
        }

        /// <summary>
        /// The window completes whether or not a link was opened.
        /// </summary>
        private void DoUpgradeToProCommand()
        {
            // Message is null until Initialize succeeds; an empty or null link only skips
            // navigation.
            if(!string.IsNullOrEmpty(Message.LimitActionLink))
            {
                _navigator.OpenWithToken(Message.LimitActionLink);
            }
            OnComplete();
        }

        /// <summary>
        /// Returns false when no limit message applies, after showing the error notification with
        /// the exception's display message, and callers can use that to skip showing this window.
        /// Exception is set even in that case.
        /// </summary>
        public bool Initialize(UploadLimitException ex)
        {
            Exception = ex;
            Message = GetMessage(ex, _sessionManager.Session.DiscountMessages);

            if (Message == null)
            {
                _notification.ShowError("Plan limit reached", ex.DisplayMesssage);
                return false;
            }

            Title = Message.LimitErrorTitle;
            UpgradeToProCommand.Title = Message.LimitActionTitle;
            return true;
        }

        /// <summary>
        /// Chooses the message by the exception's runtime type, checked in this order, so the first
        /// matching type wins. Returns null when the container is null or the type is none of the
        /// four.
        /// </summary>
        private BrariVoLimitMessage GetMessage(UploadLimitException ex, BrariVoMessageContainer messages)
        {
            if (messages == null)
            {
                return null;
            }

            if (ex is UploadCountLimitExceededException)
                return messages.TooManyFiles;
            if (ex is UploadFileSizeLimitExceededException)
                return messages.FileToLarge;
            if (ex is UploadFileTypeNotAllowedException)
                return messages.BlockedFileType;
            if (ex is UnconfirmedUserException)
                return messages.UnconfirmedUser;

            return null;
        }

        #endregion Methods
    }
}

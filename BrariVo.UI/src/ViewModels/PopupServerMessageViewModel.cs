/*
 * Shows one server message as a popup window and passes its buttons on to a shared
 * ServerMessagesViewModel. Initialize copies the message and its body, subtitle, image URL and
 * button texts into bindable properties. The action button runs the parent's invoke command with
 * that message and then completes the window. Dismissing, like any other call to OnCancel, runs
 * the parent's discard command before the base cancel. Initialize must run before either command,
 * or the parent receives a null message.
 */
using System.Windows.Input;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.UI.ViewModels
{
    public class PopupServerMessageViewModel
        : WindowViewModelBase
    {
        #region Props

        /// <summary>
        /// Supplied by the constructor and never created here; the commands below only call its
        /// InvokeMessageActionCommand and DiscardMessageCommand.
        /// </summary>
        private ServerMessagesViewModel  _viewModel;
        /// <summary>
        /// Each string matches the property of the same name below and is passed to that property's
        /// Set call.
        /// </summary>
        private readonly string Message_Property      = "Message";
        private readonly string MessageBody_Property  = "MessageBody";
        private readonly string Subtitle_Property    = "Subtitle";
        private readonly string ImageUrl_Property    = "ImageUrl";
        private readonly string ActionText_Property   = "ActionText";
        private readonly string DismissText_Property  = "DismissText";
        private readonly string ActionCommand_Property  = "ActionCommand";
        private readonly string DismissCommand_Property = "DismissCommand";
        #endregion

        #region Ctor'

        public PopupServerMessageViewModel(ILogger logger, ServerMessagesViewModel viewModel)
            : base(logger)
        {
            _viewModel = viewModel;
            
            CreateCommands();
        }

        #endregion

        #region Prop impl.

        #region Message

        private ServerMessageItem _Message;

        public ServerMessageItem Message
        {
            get => _Message;
            set => Set(ref _Message, value, Message_Property);
        }

        #endregion

        #region MessageBody

        private string _MessageBody;

        public string MessageBody
        {
            get => _MessageBody;
            set => Set(ref _MessageBody, value, MessageBody_Property);
        }

        #endregion

        #region Subtitle

        private string _Subtitle;

        public string Subtitle
        {
            get => _Subtitle;
            set => Set(ref _Subtitle, value, Subtitle_Property);
        }

        #endregion

        #region ImageUrl

        private string _ImageUrl;

        public string ImageUrl
        {
            get => _ImageUrl;
            set =>Set(ref _ImageUrl, value, ImageUrl_Property);
        }

        #endregion

        #region ActionText

        private string _ActionText;

        public string ActionText
        {
            get => _ActionText;
            set => Set(ref _ActionText, value, ActionText_Property);
        }

        #endregion

        #region DismissText

        private string _DismissText;

        public string DismissText
        {
            get => _DismissText;
            set => Set(ref _DismissText, value, DismissText_Property);
        }

        #endregion

        #region ActionCommand

        private ICommand _ActionCommand;

        public ICommand ActionCommand
        {
            get => _ActionCommand;
            set => Set(ref _ActionCommand, value, ActionCommand_Property);
        }
        #endregion

        #region DismissCommand

        private ICommand _DismissCommand;

        public ICommand DismissCommand
        {
            get => _DismissCommand;
            set => Set(ref _DismissCommand, value, DismissCommand_Property);
        }
        #endregion
        #endregion

        #region API

        public bool Initialize(ServerMessageItem item)
        {
            // Keeps the whole item so the commands can hand it back to the parent; item and
            // item.Data must both be non-null, since both are dereferenced here.
            Message     = item;
            MessageBody = item.Data.Body;
            Subtitle    = item.Data.Subtitle;
            
            ImageUrl    = item.Data.ImageUrl;
            ActionText  = item.Data.ActionText;
            DismissText = item.Data.DismissText;
            return true;
        }

        #endregion

        #region Commands

        private void CreateCommands()
        {
            ActionCommand = new RelayCommand(DoActionCommand);
            DismissCommand = new RelayCommand(DoDismissCommand);
        }

        private void DoActionCommand()
        {
           // The parent command runs first with the stored message, then the window is completed;
           // this method itself does not call DiscardMessageCommand.
           _viewModel.InvokeMessageActionCommand.Execute(Message);
            OnComplete();
        }

        private void DoDismissCommand()
        {
            // Goes through the overridden OnCancel below rather than discarding the message here.
            OnCancel();
        }

        /// <summary>
        /// Overridden so that every cancel path, DismissCommand included, discards the message in
        /// the parent before the base cancellation runs.
        /// </summary>
        public override void OnCancel()
        {
            _viewModel.DiscardMessageCommand.Execute(Message);
            
            base.OnCancel();
        }

        #endregion
    }
}

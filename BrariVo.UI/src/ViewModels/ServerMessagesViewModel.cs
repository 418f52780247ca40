/*
 * Keeps a queue of server messages and exposes the first visible one through Message. On
 * construction it fetches messages, reports each one as received, queues them, may append an
 * upgrade prompt, and selects a message to show. Messages of type Limit go to a popup instead of
 * the queue. The data source can push further messages through its ShowMessage event. The click
 * and discard commands report to the message service and hide the item.
 */
namespace BrariVo.UI.ViewModels
{
    using Data.Core;
    using Data.Exceptions;
    using Data.Services;

    using BrariVo.Common;
    using BrariVo.Common.Communication;
    using BrariVo.Common.Data;
    using BrariVo.Common.Environment;
    using BrariVo.Common.Model;
    using BrariVo.Common.UserInterface;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using CommonServiceLocator;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Threading;

    using ZalbeVo;

    public class ServerMessagesViewModel : ViewModelBase
    {
        #region Fields
        
        private IDataSource _dataSource;

        private IServerMessageService _messageService;

        private ISessionManager _session;

        private ILogger _logger;

        private IBrariVoContextLocator _contextLocator;

        /// <summary>
        /// Holds every non-Limit message that has been added. Items are hidden through IsVisible
        /// rather than removed, and ShowMessage picks the first visible one in insertion order.
        /// </summary>
        private List<ServerMessageItem> _MessageQueue = new List<ServerMessageItem>();

        /// <summary>
        /// Resolved lazily on first use rather than in the constructor.
        /// </summary>
        private Lazy<IBrariVoNavigator> _browser = new Lazy<IBrariVoNavigator>(() => ServiceLocator.Current.GetInstance<IBrariVoNavigator>());

        private Lazy<IWindowManager> _windowManager = new Lazy<IWindowManager>(() => ServiceLocator.Current.GetInstance<IWindowManager>());

        /// <summary>
        /// Captured in the constructor; RemoveMessage sends its work here.
        /// </summary>
        SynchronizationContext _uiContext;

        #endregion Fields

        #region Construction

        public ServerMessagesViewModel( ILogger logger,IDataSource dataSource, IServerMessageService messageService, ISessionManager session, IBrariVoContextLocator contextLocator)
        {
            _logger = logger;

            _dataSource = dataSource;

            _messageService = messageService;

            _session = session;

            _contextLocator = contextLocator;

            _uiContext = SynchronizationContext.Current;

            // The ShowMessage handler is attached before loading starts. Initialize is async void,
            // so the constructor returns before the messages arrive.
            AttachHandlers(_dataSource);

            CreateCommands();

            Initialize();

        }

        #endregion Construction

        #region Binding Properties

        private const string Message_Property = "Message";
        private ServerMessageItem _Message = null;
        /// <summary>
        /// Sets and gets the Message property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ServerMessageItem Message
        {
            get
            {
                return _Message;
            }

            set
            {
                Set(Message_Property, ref this._Message, value);
            }
        }

        private const string InvokeMessageActionCommand_Property = "InvokeMessageActionCommand";
        private ICommand _InvokeMessageActionCommand = null;
        /// <summary>
        /// Sets and gets the InvokeMessageActionCommand property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ICommand InvokeMessageActionCommand
        {
            get
            {
                return _InvokeMessageActionCommand;
            }

            set
            {
                Set(InvokeMessageActionCommand_Property, ref this._InvokeMessageActionCommand, value);
            }
        }

        private const string DiscardMessageCommand_Property = "DiscardMessageCommand";
        private ICommand _DiscardMessageCommand = null;
        /// <summary>
        /// Sets and gets the DiscardMessageCommand property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ICommand DiscardMessageCommand
        {
            get
            {
                return _DiscardMessageCommand;
            }

            set
            {
                Set(DiscardMessageCommand_Property, ref this._DiscardMessageCommand, value);
            }
        }



        #endregion Binding Properties

        #region Private Functions

        private void CreateCommands()
        {
            InvokeMessageActionCommand = new RelayCommand<ServerMessageItem>(DoInvokeMessageAction);

            DiscardMessageCommand = new RelayCommand<ServerMessageItem>(DoDiscardMessageCommand);

        }

        private async void Initialize()
        {
            try
            {
                await GetMessages();
            }
            catch (Exception ex)
            {
                _logger.Error(ex,true);
            }
        }

        /// <summary>
        /// Receipts are sent one at a time before anything is queued. MarkMessageAsReceived logs
        /// its own errors, so one failed receipt does not stop loading. A null list skips queueing,
        /// the upgrade prompt and display. An empty list still adds the upgrade prompt and
        /// refreshes Message. Connection failures are ignored silently; the other known errors are
        /// logged with false and unknown ones with true.
        /// </summary>
        private async Task GetMessages()
        {
            try
            {
                var messages = await _messageService.GetMessagesAsync();

                if (messages != null)
                {
                    foreach (var item in messages)
                    {
                        await MarkMessageAsReceived(item);
                    }

                    AddMessages(messages.Select(x => new ServerMessageItem(x)));

                    CreateDefaultMessage();

                    ShowMessage();
                }
                
            }
            catch (BrariVoInvalidDataException mde)
            {
                _logger.Error(mde, false);

            }
            catch (BrariVoAccessDeniedException ae)
            {
                _logger.Error(ae, false);

            }
            catch(BrariVoNotFoundException anfe)
            {
                _logger.Error(anfe, false);
            }
            catch (BrariVoConnectionException)
            {
                // Connection was not available..
            }
            catch (Exception ex)
            {
                _logger.Error("Error occurred in Server Messages initialization",ex,true);
            }
        }
                
        private void AddMessages(IEnumerable<ServerMessageItem> items)
        {
            foreach (var item in items)
            {
                AddMessage(item);
            }
        }

        /// <summary>
        /// Returns when there is no account. The prompt is added only for a plan that is not Pro
        /// and an installation source other than "WinStore". Each call appends a new prompt item;
        /// it is called after loading and whenever a discard leaves nothing visible.
        /// </summary>
        private void CreateDefaultMessage()
        {
            if (_session.Session.Account == null) return;

            var version = ServiceLocator.Current.GetInstance<IVersionInfo>();

            if (!_session.Session.Account.Plan.IsPro && !version.InstallationSource.Equals("WinStore"))
            {
                AddMessage(CreateUpgradeMessage());
            }
        }
        
        /// <summary>
        /// The action link is the context hostname with "plans" appended.
        /// </summary>
        private ServerMessageItem CreateUpgradeMessage()
        {
            return new ServerMessageItem(
                    new BrariVoMessage
                    {
                        ActionLink = _contextLocator.GetHostname() + "plans",

                        ActionText = "Upgrade",

                        Body = $"Enjoying BrariVo?{Environment.NewLine}Ready to go Pro with our new features?",

                        MessageType = MessageType.UpgradeToPro
                    });

        }

        /// <summary>
        /// A null message is ignored. Errors are logged here rather than thrown, so callers go on
        /// to the next step.
        /// </summary>
        private async Task MarkMessageAsReceived(BrariVoMessage message)
        {
            try
            {
                if (message == null)
                    return;

                await _messageService.MessageReceiveAsync(message);
            }
            catch (BrariVoInvalidDataException mde)
            {
                _logger.Error(mde, false);

            }
            catch (BrariVoAccessDeniedException ae)
            {
                _logger.Error(ae, false);

            }
            catch (BrariVoNotFoundException anfe)
            {
                _logger.Error(anfe, false);
            }
            catch (BrariVoConnectionException)
            {
                // Connection was not available..
            }
            catch (Exception ex)
            {
                _logger.Error(ex, true);
            }
        }

        /// <summary>
        /// The service is only told about items with a positive Id. The action link opens even if
        /// that report failed. UpgradeToPro and Payment items stay visible after a click, while any
        /// other type is hidden. Message is not reselected here.
        /// </summary>
        private async void DoInvokeMessageAction(ServerMessageItem obj)
        {
            try
            {
                if (obj.Data.Id > 0)
                {
                    await _messageService.MessageClickedAsync(obj.Data);
                }

            }
            catch (BrariVoInvalidDataException mde)
            {
                _logger.Error(mde, false);

            }
            catch (BrariVoAccessDeniedException ae)
            {
                _logger.Error(ae, false);

            }
            catch (BrariVoNotFoundException anfe)
            {
                _logger.Error(anfe, false);
            }
            catch (BrariVoConnectionException)
            {
                // Connection was not available..
            }
            catch (Exception ex)
            {
                _logger.Error("Message clicked call error occurred", ex, true);
            }

            if (!string.IsNullOrWhiteSpace(obj.Data.ActionLink))
            {
                _browser.Value.OpenWithToken(obj.Data.ActionLink);
            }

            if (!(obj.Data.MessageType == MessageType.UpgradeToPro || obj.Data.MessageType == MessageType.Payment)) obj.IsVisible = false;
        }

        /// <summary>
        /// The finally block hides the item even when the dismiss call failed. For example, when
        /// the last visible item is discarded, the visible count is 0 and an upgrade prompt is
        /// added for a free account. Message is not reselected here.
        /// </summary>
        private async void DoDiscardMessageCommand(ServerMessageItem obj)
        {
            try
            {
                if (obj.Data.Id > 0)
                {
                    await _messageService.MessageDismissAsync(obj.Data);
                }

            }
            catch (BrariVoInvalidDataException mde)
            {
                _logger.Error(mde, false);

            }
            catch (BrariVoAccessDeniedException ae)
            {
                _logger.Error(ae, false);

            }
            catch (BrariVoNotFoundException anfe)
            {
                _logger.Error(anfe, false);
            }
            catch (BrariVoConnectionException)
            {
                // Connection was not available..
            }
            catch (Exception ex)
            {
                _logger.Error("Message dismiss call error occurred", ex, true);
            }
            finally
            {
                obj.IsVisible = false;

                if (_MessageQueue.Where(x => x.IsVisible == true).Count() == 0) CreateDefaultMessage();
            }
        }

        /// <summary>
        /// The pushed item is made visible, reported as received, and queued. A displayed upgrade
        /// prompt is hidden first, so a new message can take its place.
        /// </summary>
        private async void DataSource_ShowMessage(object sender, EventArgs<ServerMessageItem> e)
        {
            try
            {
                var message = e.Data;

                if (message != null)
                {
                    message.IsVisible = true;

                    await MarkMessageAsReceived(message.Data);

                    if (Message != null && Message.Data.MessageType == MessageType.UpgradeToPro)
                    {
                        Message.IsVisible = false;
                    }


                    AddMessage(message);

                    // ShowMessage picks the first visible item in queue order, so an older visible
                    // message still wins over the one just pushed.
                    ShowMessage();

                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, true);
            }
        }

        /// <summary>
        /// Limit messages never enter the queue, so they never become Message.
        /// </summary>
        private void AddMessage(ServerMessageItem item)
        {
            if (item.Data.MessageType == MessageType.Limit)
            {
                _windowManager.Value.ShowPopupServerMessage(this, item);
            }
            else
            {
                _MessageQueue.Add(item);
            }

        }
        
        private void ShowMessage()
        {
            Message = _MessageQueue.FirstOrDefault(x => x.IsVisible == true);
        }

        /// <summary>
        /// The item is not removed from the queue. Send reruns ShowMessage on the captured context,
        /// moving Message to the first item that is still visible.
        /// </summary>
        public void RemoveMessage(ServerMessageItem item)
        {
            _uiContext.Send(x => 
            {
                ShowMessage();

            }, null);
        }

        private void RunOnUIThread(Action action)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// A null data source is tolerated; no push messages will arrive then.
        /// </summary>
        private void AttachHandlers(IDataSource dataSource)
        {
            if (dataSource != null)
            {
                dataSource.ShowMessage += DataSource_ShowMessage;
            }
        }

        private void DetachHandlers(IDataSource dataSource)
        {
            if (dataSource != null)
            {
                dataSource.ShowMessage -= DataSource_ShowMessage;
            }
        }


        #endregion
    }
}

/*
 * Lists downloads in a window and closes the window once they all finish. Enqueue adds and starts
 * each item, then awaits a polling task that wakes every second until no item is Unknown or
 * InProgress. It then calls OnCancel to close the window. Cancelling by hand while any item is
 * InProgress asks the user first. Yes cancels every item and closes; No leaves the window open.
 */
using BrariVo.Common;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Common.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace BrariVo.UI.ViewModels
{
    public class FileDownloadViewModel : WindowViewModelBase
    {
        private const string CancelCommand_Property = "CancelCommand";
        private WindowCommand _CancelCommand = null;

        private const string Items_Property = "Items";
        private ObservableCollection<DownloadItem> _Items = null;

        public FileDownloadViewModel(ILogger logger) : base(logger)
        {
            Title = "Files downloading";
            Items = new ObservableCollection<DownloadItem>();
            CreateCommands();
        }

        #region Properties

        public WindowCommand CancelCommand
        {
            get { return _CancelCommand; }
            set { Set(CancelCommand_Property, ref _CancelCommand, value); }
        }

        public ObservableCollection<DownloadItem> Items
        {
            get { return _Items; }
            set { Set(Items_Property, ref _Items, value); }
        }

        #endregion Properties

        #region Commands

        private void CreateCommands()
        {
            // The button runs OnCancel directly, so the button and the automatic close share the
            // same prompt logic.
            CancelCommand = new WindowCommand("Cancel", new Action(OnCancel)) { Type = ButtonType.Primary };
            ButtonList.Add(CancelCommand);
        }

        #region Cancel

        public override void OnCancel()
        {
            // Only InProgress triggers the prompt; items still Unknown close without asking.
            if (AnyIsDownloading())
            {
                var result = MessageBox.Show("A download is currently in progress. Do you want to cancel download?", "Download in progress", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    // Every item gets Cancel on Yes, including ones already finished.
                    foreach (var item in Items)
                    {
                        item.Cancel();
                    }
                    base.OnCancel();
                }
                else
                {
                    // prevent to close
                    return;
                }
            }
            else
            {
                base.OnCancel();
            }
        }

        #endregion Cancel

        #endregion Commands

        #region Methods

        private bool AnyIsDownloading()
        {
            return Items.Any(x => x.State == DownloadState.InProgress);
        }

        /// <summary>
        /// Guards CheckCompleted. While it is set, further calls return false at once instead of
        /// starting another polling loop.
        /// </summary>
        private bool _isChecking = false;

        protected Task<bool> CheckCompleted()
        {
            if (_isChecking)
            {
                return Task.FromResult(false);
            }

            _isChecking = true;
            return Task.Run<bool>(async () =>
            {
                // Unknown counts as unfinished here, so an item that has not reported a state yet
                // keeps the loop alive. The loop runs on a thread-pool thread via Task.Run.
                while (Items.Any(x => x.State == DownloadState.Unknown || x.State == DownloadState.InProgress))
                {
                    await Task.Delay(1000);
                    _logger.Info("Downloading...");
                }

                return true;
            });
        }

        private void DoCancelCommand(DownloadItem obj)
        {
            obj.Cancel();
        }

        #endregion Methods

        public async Task Enqueue(DownloadItem item)
        {
            Items.Add(item);
            item.Start();

            // True only when this call started the polling loop and that loop ended.
            if (await CheckCompleted())
            {
                // The loop ends only when nothing is InProgress, so this normally closes without
                // the prompt unless a state changed in between.
                OnCancel();
            }
        }
    }
}

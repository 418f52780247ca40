/*
 * Downloads one DropItem's file through a WebClient into a temporary file beside OutputPath, then
 * renames it to OutputPath once the transfer ends without error. OutputPath and Item with its Data
 * must be set before Start, because setting OutputPath is what picks the temp path. Progress
 * events move State to Downloading and update Progress. The completion handler then settles State
 * to Canceled, Failed or Downloaded. Cancel and Dispose both stop a busy client, and Dispose also
 * detaches the handlers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using GalaSoft.MvvmLight;

using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Input;
using BrariVo.Common.Communication;
using BrariVo.Data.Core;
using System.Net;

namespace BrariVo.Common.Model
{
    public class DownloadItem : ObservableObject, IDisposable
    {
        /// <summary>
        /// Created only in Start, so it is null before Start runs and again after Dispose.
        /// </summary>
        WebClient _client;
        IProxyHelper _proxy;
        IBrariVoNavigator _navigator;

        public DownloadItem(IProxyHelper proxy, IBrariVoNavigator navigator)
        {
            this._proxy = proxy;
            this._navigator = navigator;
            // The commands are built in the constructor so they exist before any binding reads
            // them.
            this.CreateCommands();
        }

        #region Item property

        private const string Item_Property = "Item";
        private DropItem _Item;

        #endregion

        #region OutputPath property

        private const string OutputPath_Property = "OutputPath";
        private string _OutputPath;

        #endregion

        #region OutputDirectory property

        private const string OutputDirectory_Property = "OutputDirectory";

        #endregion

        #region State property

        private const string State_Property = "State";
        private DownloadState _State;

        #endregion

        #region Progress property

        private const string Progress_Property = "Progress";
        private int _Progress;

        #endregion

        #region OpenDirectoryCommand property

        private const string OpenDirectoryCommand_Property = "OpenDirectoryCommand";
        private ICommand _OpenDirectoryCommand;

        #endregion

        #region CancelCommand property

        private const string CancelCommand_Property = "CancelCommand";
        private ICommand _CancelCommand;

        #endregion

        #region Properties
        public DropItem Item
        {
            get { return _Item; }
            set { Set(Item_Property, ref _Item, value); }
        }

        /// <summary>
        /// Stays null until OutputPath is first set to a new value.
        /// </summary>
        string _tempPath = null;

        public string OutputPath
        {
            get { return _OutputPath; }
            set
            {
                if (Set(OutputPath_Property, ref _OutputPath, value))
                {
                    // Each new OutputPath gets a fresh GUID-named ".BrariVo" file in the same
                    // directory, so downloads do not share a temp file and the final move is a
                    // rename in one folder. A null OutputPath throws here because Path.Combine
                    // rejects a null directory.
                    _tempPath = Path.Combine(Path.GetDirectoryName(OutputPath), Guid.NewGuid().ToString() + ".BrariVo");
                    // OutputDirectory is computed from OutputPath and has no setter, so its change
                    // has to be raised here.
                    RaisePropertyChanged(OutputDirectory_Property);
                }
            }
        }

        public string OutputDirectory
        {
            get { return Path.GetDirectoryName(OutputPath); }
        }

        public string TempPath
        {
            get { return _tempPath; }
        }

        public DownloadState State
        {
            get { return _State; }
            set { Set(State_Property, ref _State, value); }
        }

        public int Progress
        {
            get { return _Progress; }
            set { Set(Progress_Property, ref _Progress, value); }
        }

        public ICommand OpenDirectoryCommand
        {
            get { return _OpenDirectoryCommand; }
            set { Set(OpenDirectoryCommand_Property, ref _OpenDirectoryCommand, value); }
        }

        public ICommand CancelCommand
        {
            get { return _CancelCommand; }
            set { Set(CancelCommand_Property, ref _CancelCommand, value); }
        }
        #endregion

        #region Methods
        private void CreateCommands()
        {
            this.CancelCommand = new RelayCommand(DoCancelCommand);
            this.OpenDirectoryCommand = new RelayCommand(DoOpenDirectoryCommand);
        }

        void DoCancelCommand()
        { this.Cancel(); }
 
        #endregion


        public void Start()
        {
            //Start the download
            _client = new WebClient();
            // The proxy is fetched again through Reload on each Start rather than kept from
            // construction.
            _client.Proxy = _proxy.Reload();
            _client.DownloadProgressChanged += this.DownloadProgressChanged;
            this._client.DownloadFileCompleted += this.DownloadFileCompleted;

            // DownloadUrl is preferred, and RemoteUrl is used only when DownloadUrl is null or
            // empty. In both cases the navigator adds its token to the URL.
            var url = string.IsNullOrEmpty(Item.Data.DownloadUrl) ? _navigator.AddTokenToUrl(Item.Data.RemoteUrl) : _navigator.AddTokenToUrl(Item.Data.DownloadUrl);

            // The file is written to TempPath, so a partial download stays under the temporary
            // name until the completion handler moves it. The item itself is passed as the user
            // state.
            this._client.DownloadFileAsync(new Uri(url), TempPath, this);
        }
        public void Cancel()
        {
            // Requires Start to have run first, since _client is null before that.
            if (this._client.IsBusy)
            {
                this._client.CancelAsync();
            }

            // State is set to Canceled at once without waiting for completion. The completion
            // handler may set it again when the cancel reports back.
            State = DownloadState.Canceled;
        }

        private void DoOpenDirectoryCommand()
        {
            // Hands the directory path to the shell through Process.Start.
            Process.Start(OutputDirectory);
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            State = DownloadState.Downloading;
            // Every progress event assigns Downloading, but Set raises a change only on the first
            // one.
            Progress = e.ProgressPercentage;
        }

        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            //Check if the task was cancelled
            if (e.Error is WebException && ((WebException)e.Error).Status == WebExceptionStatus.RequestCanceled)
            {
                State = DownloadState.Canceled;
            }
            else
            {
                //Check for other errors
                Exception error = e.Error;

                //No error has been made
                if (error == null)
                {
                    try
                    {
                        string filename = Path.GetFileName(OutputPath);

                        // Any existing file at OutputPath is deleted first, because File.Move
                        // throws when the destination already exists.
                        if (File.Exists(OutputPath))
                        { File.Delete(OutputPath); }

                        //Mark the cached file with the proper name and extension
                        File.Move(TempPath, OutputPath);
                        // Copies the item's creation time onto the file. CreatedAt.Value throws
                        // when CreatedAt is null; the catch then turns that into Failed, even
                        // though the file has already been moved.
                        File.SetCreationTime(OutputPath, Item.Data.CreatedAt.Value);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }

                // A download error, or a failure while deleting, moving or timestamping, gives
                // Failed; otherwise the result is Downloaded.
                State = (error != null) ? DownloadState.Failed : DownloadState.Downloaded;
            }
        }

        #region Dispose Pattern
        bool disposedValue = false;
        /// <summary>
        /// Internal dispose method
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue guard makes a second Dispose call do nothing.
            if (!disposedValue)
            {
                // The client is touched only when disposing is true. The finalizer path skips it
                // because other managed objects may already be finalized.
                if (disposing)
                {
                    if (_client != null)
                    {
                        // The handlers are detached before CancelAsync so that a late completion
                        // cannot change State on a disposed item.
                        this._client.DownloadProgressChanged -= this.DownloadProgressChanged;
                        this._client.DownloadFileCompleted -= this.DownloadFileCompleted;
                        if (this._client.IsBusy)
                        { this._client.CancelAsync(); }

                        this._client.Dispose();
                        this._client = null;
                    }
                }
            }
            disposedValue = true;
        }

        ~DownloadItem()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }
        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Suppressing the finalizer is safe here, since it would only call Dispose(false),
            // which does no further work.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

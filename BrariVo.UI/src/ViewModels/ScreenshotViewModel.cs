/*
 * Drives a single screen-capture session. The constructor captures the current synchronization
 * context, hooks an Escape-key handler and opens an area selector whose AreaSelected event leads
 * to TakeScreenshot. The selected rectangle is copied from the screen and put on the clipboard.
 * The image is then either handed to the window manager for annotation, or uploaded, after which
 * the resulting drop gets a cache path and may be shared. Completion and cancellation both
 * re-enable the overlay, close the selector and dispose the view model, so an instance serves one
 * capture. The instance should be created on a thread with a current synchronization context,
 * because the Escape handler and TakeScreenshot call Send on it.
 */
namespace BrariVo.UI.ViewModels
{
    using BrariVo.Common;
    using BrariVo.Common.Communication;
    using BrariVo.Common.Data;
    using BrariVo.Common.Environment;
    using BrariVo.Common.Model;
    using BrariVo.Common.UserInterface;
    using BrariVo.Common.ViewModel;
    using GalaSoft.MvvmLight.CommandWpf;
    using BrariVo.Data.Model;
    using ZalbeVo;
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;

    public class ScreenshotViewModel : WindowViewModelBase
    {
        #region Fields

        /// <summary>
        /// Source of the pixels; TakeScreenshot reads the selected rectangle through
        /// CopyFromScreenAsync.
        /// </summary>
        protected IScreenReader _screen;

        /// <summary>
        /// Turns a captured image into an uploaded drop; a null result ends the capture flow
        /// without caching or sharing.
        /// </summary>
        protected IDropCreator _creator;

        /// <summary>
        /// Used to re-enable the overlay on completion or cancel, and to open annotation or sharing
        /// for the captured image.
        /// </summary>
        protected IWindowManager _window;

        /// <summary>
        /// Global keyboard source; only Escape is acted on, and the handler is removed after the
        /// first Escape or on Dispose.
        /// </summary>
        protected IGlobalKeyboardListener _keyboard;

        /// <summary>
        /// Created in InitializeSelector and set to null by CloseSelector, so a null value means
        /// the selector is already torn down.
        /// </summary>
        protected AreaSelectorSwitcher _selector;

        protected IStorageManager _storage;

        /// <summary>
        /// Builds the local cache path stored on an uploaded drop.
        /// </summary>
        protected IDropCacheStorageManager _cacheStorage;

        /// <summary>
        /// Settings handed to the selector: two resource keys and the static message.
        /// </summary>
        protected CWorkingContext _context;

        #endregion Fields

        #region Construction

        public ScreenshotViewModel(ILogger logger, IScreenReader screen, IDropCreator creator, IWindowManager window, IGlobalKeyboardListener keyboard, IStorageManager storage, IDropCacheStorageManager cacheStorage)
            : base(logger)
        {
            // Captured first so the Escape handler and TakeScreenshot can marshal their work back
            // to the thread that built this instance.
            this.SynchronizationContext = SynchronizationContext.Current;

            _screen = screen;

            _creator = creator;

            _window = window;

            _keyboard = keyboard;

            _storage = storage;

            _cacheStorage = cacheStorage;

            // Commands exist before Initialize shows the selector, so bindings find them as soon
            // as the selector is visible.
            CreateCommands();

            Initialize();
        }

        #endregion

        #region Properties

        public SynchronizationContext SynchronizationContext { get; set; }

        #endregion

        #region Initialization

        private void Initialize()
        {

            _keyboard.KeyDown += _keyboard_KeyDown;

            InitializeSelector();
        }

        private void InitializeSelector()
        {
            // StaticMessage is read once here during construction, so later changes to the
            // StaticMessage property do not reach this context.
            _context = new CWorkingContext
            {
                EmptyState_Key = "ScreenShot_EmptyState",

                StaticContent_Key = "ScreenShot_StaticContent",

                StaticMessage = StaticMessage
            };

            _selector = CommonServiceLocator.ServiceLocator.Current.GetInstance<AreaSelectorSwitcher>();

            _selector.Initialize(_context);

            // The handler is attached before Show, so a selection made immediately after the
            // selector appears is still delivered.
            _selector.AreaSelected += _selector_AreaSelected;

            _selector.Show();
        }

        /// <summary>
        /// Reached from OnComplete, OnCancel and Dispose, often more than once per session. The
        /// null check together with the final null assignment turns every call after the first into
        /// a no-op. The steps run in this order: stop listening, close the selector window, detach
        /// the event, then dispose the selector.
        /// </summary>
        private void CloseSelector()
        {
            if (_selector != null)
            {
                _selector.StopListening();

                _selector.Selector.Close();

                _selector.AreaSelected -= _selector_AreaSelected;

                _selector.Dispose();

                _selector = null;
            }
        }

        /// <summary>
        /// Routes the selection through the virtual DoAreaSelectedCommand, so derived classes
        /// control what happens with the rectangle.
        /// </summary>
        private void _selector_AreaSelected(object sender, Rect e)
        {
            var sndr = sender as AreaSelectorSwitcher;

            DoAreaSelectedCommand(e);
        }

        /// <summary>
        /// Only Escape cancels. OnCancel runs synchronously on the captured context because it
        /// closes WPF windows. The handler then detaches itself, so a second Escape press does
        /// nothing.
        /// </summary>
        private void _keyboard_KeyDown(object sender, EventArgs<Key> e)
        {
            if (e.Data == Key.Escape)
            {
                SynchronizationContext.Send(s =>
                {
                    OnCancel();
                }, null);

                _keyboard.KeyDown -= _keyboard_KeyDown;
            }
        }

        #endregion

        #region Binding Properties

        private const string AreaSelectedCommand_Property = "AreaSelectedCommand";
        private ICommand _AreaSelectedCommand = null;
        /// <summary>
        /// Sets and gets the AreaSelectedCommand property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ICommand AreaSelectedCommand
        {
            get
            {
                return _AreaSelectedCommand;
            }

            set
            {
                Set(AreaSelectedCommand_Property, ref this._AreaSelectedCommand, value);
            }
        }

        private const string CancelScreenshot_Property = "CancelScreenshot";
        private ICommand _CancelScreenshot = null;
        /// <summary>
        /// Sets and gets the CancelScreenshot property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ICommand CancelScreenshot
        {
            get
            {
                return _CancelScreenshot;
            }

            set
            {
                Set(CancelScreenshot_Property, ref this._CancelScreenshot, value);
            }
        }

        private const string StaticMessage_Property = "StaticMessage";
        private string _StaticMessage = null;
        /// <summary>
        /// Sets and gets the StaticMessage property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string StaticMessage
        {
            get
            {
                return _StaticMessage;
            }

            set
            {
                Set(StaticMessage_Property, ref this._StaticMessage, value);
            }
        }

        private const string ShareAfterUpload_Property = "ShareAfterUpload";
        private bool _ShareAfterUpload = false;
        /// <summary>
        /// Sets and gets the ShareAfterUpload property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool ShareAfterUpload
        {
            get
            {
                return _ShareAfterUpload;
            }

            set
            {
                Set(ShareAfterUpload_Property, ref this._ShareAfterUpload, value);
            }
        }

        private const string AnnotateAfterUpload_Property = "AnnotateAfterUpload";
        private bool _AnnotateAfterUpload = false;
        /// <summary>
        /// Sets and gets the AnnotateAfterUpload property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool AnnotateAfterUpload
        {
            get
            {
                return _AnnotateAfterUpload;
            }

            set
            {
                Set(AnnotateAfterUpload_Property, ref this._AnnotateAfterUpload, value);
            }
        }
        #endregion

        #region Public Procedures

        /// <summary>
        /// Only valid while the selector is open; after OnComplete or OnCancel the _selector field
        /// is null.
        /// </summary>
        public void ChangeToWindowSelector()
        {
            _selector.SwitchToWindowSelector();
        }
        #endregion

        #region Private Functions

        private void CreateCommands()
        {
            // The command parameter is taken as the selection rectangle and goes the same way as
            // the selector's AreaSelected event.
            AreaSelectedCommand = new RelayCommand<Rect>(DoAreaSelectedCommand);

            CancelScreenshot = new RelayCommand(DoCancelScreenshot);
        }

        /// <summary>
        /// Derived classes can override this; the base version captures without the cursor.
        /// </summary>
        protected virtual void DoAreaSelectedCommand(Rect obj)
        {
            TakeScreenshot(obj, includeCursor: false);
        }

        /// <summary>
        /// The delegate is an async lambda, so Send only blocks until its first pending await. The
        /// copy, upload and share steps then continue asynchronously, and TakeScreenshot returns
        /// before they finish. Failures after that point are handled by the try block inside the
        /// lambda.
        /// </summary>
        protected void TakeScreenshot(Rect obj, bool includeCursor = false)
        {
            SynchronizationContext.Send(async s =>
            {
                // Check if the selected area size is larger than 0.
                if (obj.Height <= 0 || obj.Width <= 0) return;

                try
                {
                    // The selector is closed and the view model disposed before the screen is
                    // read. The later steps still work because Dispose only tears down the
                    // selector and the keyboard hook, leaving _screen, _creator and the other
                    // fields set.
                    OnComplete();

                    var image = await this._screen.CopyFromScreenAsync(obj.X, obj.Y, obj.Width, obj.Height, includeCursor);

                    var clipboard = CommonServiceLocator.ServiceLocator.Current.GetInstance<IClipboard>();

                    // The clipboard receives the image on every path, whether it is annotated or
                    // uploaded.
                    clipboard.SetClipboardFromImage(image);

                    // Annotation takes precedence: an image sent to annotation is never uploaded
                    // here.
                    if (AnnotateAfterUpload)
                    {
                        _window.Annotate(image);

                        return;
                    }

                    var drop = await _creator.UploadImage(image, UploadSource.ScreenShot, null, null);

                    // A null drop means there was no upload result, so no cache path is set and
                    // nothing is shared.
                    if (drop==null) return;

                    drop.CachePath = _cacheStorage.CreateDropCachePath(drop.Data);

                    // Sharing is optional; without ShareAfterUpload the flow ends once the cache
                    // path is set.
                    if (ShareAfterUpload)
                    {
                        _window.ShareDrop(drop);

                        return;
                    }

                }
                catch (Exception ex)
                {
                    // If the failure happens after OnComplete already ran, CloseSelector does
                    // nothing on this second pass because _selector is already null.
                    OnCancel();

                    // The original exception is kept as the inner exception of the logged
                    // BrariVoScreenshotException.
                    _logger.Error(new BrariVoScreenshotException("Unable to take screenshot.", ex), true);
                }
            }, null);
        }

        private void DoCancelScreenshot()
        {
            OnCancel();
        }

        /// <summary>
        /// Teardown order: re-enable the overlay, close the selector, let the base class run its
        /// completion logic, then dispose so the keyboard handler is detached last.
        /// </summary>
        protected override void OnComplete()
        {
            this._window.EnableOverlay();

            CloseSelector();

            base.OnComplete();

            this.Dispose();
        }

        /// <summary>
        /// Same teardown as OnComplete, except that the base cancel logic runs instead of
        /// completion.
        /// </summary>
        public override void OnCancel()
        {
            this._window.EnableOverlay();

            CloseSelector();

            base.OnCancel();

            this.Dispose();
        }

        #endregion

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// disposedValue makes repeated calls no-ops. Selector and keyboard cleanup run only for an
        /// explicit Dispose and are skipped on the finalizer path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    CloseSelector();

                    if (_keyboard != null)
                    {
                        _keyboard.KeyDown -= _keyboard_KeyDown;
                    }
                }

                disposedValue = true;
            }
        }

        ~ScreenshotViewModel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);

            // Explicit disposal already did the cleanup, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}

/*
 * Backs the viewer window that shows one drop as an annotatable image, a playable video or a plain
 * file, and exposes the bindable state and commands for renaming, saving annotations as a new
 * upload, copying links or content, editing collections, building embed code and sharing to Slack
 * and Trello. Unity calls Initialize after construction to resolve the annotation board view model
 * and scale service, and CreateCommands wires every command and loads stored integration tokens
 * and account abilities. Setting Content turns on one panel flag and records a launch event, and
 * setting DropItem refreshes the privacy buttons and the security label. Image content then
 * arrives through InitializeImage, which sizes the window and subscribes to annotation history. A
 * save renders the board to a bitmap, uploads it, polls the window manager until the new drop
 * appears and swaps it in; WindowKeyUp routes keyboard shortcuts to the same handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Uploadinator;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.Services;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.UI.Viewer.Models;
using BrariVo.Common.ViewModel;
using BrariVo.Common.Win32;
using BrariVo.Data.Exceptions;
using BrariVo.Data.Integrations;
using BrariVo.Data.Model;
using UploadSource = BrariVo.Data.Model.UploadSource;
using BrariVo.Data.Services;
using BrariVo.UI.AppLogic.Restrictions;
using BrariVo.UI.Viewer.Services;
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Styles;
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;
using BrariVo.UI.Viewer.Views;
using GalaSoft.MvvmLight.CommandWpf;
using ZalbeVo;
using Unity;

namespace BrariVo.UI.Viewer.ViewModels
{
    /// <summary>
    /// The service fields set from CommonServiceLocator are filled by field initializers when the
    /// instance is constructed, while DrawingBoardVM and _scaleService stay null until Unity runs
    /// the Initialize injection method.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved in Initialize. InitializeWindowSize and AutoFit write its Maximum and Current
        /// directly, while the zoom commands and RenderImage go through DrawingBoardVM.Scale.
        /// </summary>
        private BrariVo.UI.Viewer.Services.IScaleService _scaleService;

        /// <summary>
        /// Armed when the annotations coachmark is displayed and disarmed the first time
        /// History_AnnotationsChanged finds an arrow on the board, so completion is reported once
        /// per display.
        /// </summary>
        private bool coachmarkActive;

        /// <summary>
        /// Clone of the last image rendered by DoSilentSaveCommand. DoCopyContentCommand puts it on
        /// the clipboard for drops that are not GIFs, and it stays null until a silent save has
        /// rendered at least once in this window.
        /// </summary>
        private Image clipboardImage;

        #region Properties

        /// <summary>
        /// Window manager behind every side action this view model starts: Slack and Trello
        /// authorization, comments, security, saving and downloading, and looking up a freshly
        /// uploaded drop by id. It is a plain settable property, so it must be assigned before any
        /// of those commands or a save run.
        /// </summary>
        public BrariVo.Common.UserInterface.IWindowManager Manager { get; set; }

        /// <summary>
        /// Raised by DoSaveCommand after a successful upload, and by the copy commands for image
        /// content, to ask the hosting view to close; the null-conditional invoke skips it when
        /// nothing is subscribed.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// Unity runs this after construction, so DrawingBoardVM and _scaleService only exist from
        /// here on; InitializeImage, InitializeWindowSize, AutoFit and the zoom commands all depend
        /// on it having run.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            this.DrawingBoardVM = this.DIContainer.Resolve<AnnotateBoardViewModel>();
            _scaleService = this.DIContainer.Resolve<BrariVo.UI.Viewer.Services.IScaleService>();
        }

        private const string Content_Property = "Content";
        private ContentType _Content;

        /// <summary>
        /// Selects which of the three content panels is shown and drives the viewer-launched
        /// tracking.
        /// </summary>
        public ContentType Content
        {
            get { return _Content; }

            set
            {
                Set<ContentType>(Content_Property, ref _Content, value);

                // Only the flag that matches the new value is set to true; the other two keep
                // whatever value they had before, and an unknown value changes none of them.
                switch (value)
                {
                    case ContentType.Image:
                        this.AnnotationsVisible = true;
                        break;
                    case ContentType.Video:
                        this.MediaPlaybackVisible = true;
                        break;
                    case ContentType.File:
                        this.OtherContentVisible = true;
                        break;
                    default:
                        break;
                }

                // Each assignment records a viewer-launched event, even one that repeats the
                // current value. For Video the tracking reads DropItem.Data to tell a GIF from a
                // video, so DropItem must be set before Content in that case.
                this.DoViewerLaunchedTrackingCommand();
            }
        }

        private const string AnnotationsVisible_Property = "AnnotationsVisible";
        private bool _AnnotationsVisible = false;

        public bool AnnotationsVisible
        {
            get { return _AnnotationsVisible; }

            set
            {
                Set<bool>(AnnotationsVisible_Property, ref _AnnotationsVisible, value);
            }
        }

        private const string MediaPlaybackVisible_Property = "MediaPlaybackVisible";
        private bool _MediaPlaybackVisible = false;

        public bool MediaPlaybackVisible
        {
            get { return _MediaPlaybackVisible; }

            set
            {
                Set<bool>(MediaPlaybackVisible_Property, ref _MediaPlaybackVisible, value);
            }
        }

        private const string OtherContentVisible_Property = "OtherContentVisible";
        private bool _OtherContentVisible = false;

        public bool OtherContentVisible
        {
            get { return _OtherContentVisible; }

            set
            {
                Set<bool>(OtherContentVisible_Property, ref _OtherContentVisible, value);
            }
        }

        private const string DrawingBoardVM_Property = "DrawingBoardVM";
        private AnnotateBoardViewModel _DrawingBoardVM = null;

        public AnnotateBoardViewModel DrawingBoardVM
        {
            get { return _DrawingBoardVM; }

            set
            {
                Set<AnnotateBoardViewModel>(DrawingBoardVM_Property, ref _DrawingBoardVM, value);
            }
        }

        private const string Board_Property = "Board";
        private AnnotateBoardView _Board = null;

        public AnnotateBoardView Board
        {
            get { return _Board; }

            set
            {
                Set<AnnotateBoardView>(Board_Property, ref _Board, value);
            }
        }

        private const string DropItem_Property = "DropItem";
        private DropItem _DropItem = null;

        /// <summary>
        /// The drop shown in the window; ReplaceDropItem assigns a new one after each successful
        /// upload.
        /// </summary>
        public DropItem DropItem
        {
            get { return _DropItem; }

            set
            {
                Set<DropItem>(DropItem_Property, ref _DropItem, value);

                // A non-null drop marks the viewer as working with an existing drop; assigning
                // null leaves IsDropCreated as it was.
                if (value != null)
                {
                    IsDropCreated = true;
                }

                // Both refreshes run on every assignment, including null, and both read
                // IsDropCreated, which is why the flag is updated first. UpdateSecurityOption is
                // async void, so it returns at its first await and sets the label later.
                SetPrivacyVisibilityButtons();
                UpdateSecurityOption();
            }
        }

        private const string IsAnnotationsCoachmarkShowing_Property = "IsAnnotationsCoachmarkShowing";
        private bool _IsAnnotationsCoachmarkShowing = false;

        /// <summary>
        /// True while the coachmark is pending: CreateCommands sets it for accounts not yet in the
        /// done list, and DoTrackAnnotationsCoachmarkDisplayedCommand clears it.
        /// </summary>
        public bool IsAnnotationsCoachmarkShowing
        {
            get { return _IsAnnotationsCoachmarkShowing; }

            set
            {
                Set<bool>(IsAnnotationsCoachmarkShowing_Property, ref _IsAnnotationsCoachmarkShowing, value);
            }
        }

        private const string IsAnnotationsCoachmarkDisplayed_Property = "IsAnnotationsCoachmarkDisplayed";
        private bool _IsAnnotationsCoachmarkDisplayed = false;

        /// <summary>
        /// True once the coachmark has actually been displayed; pressing Escape in WindowKeyUp
        /// clears it.
        /// </summary>
        public bool IsAnnotationsCoachmarkDisplayed
        {
            get { return _IsAnnotationsCoachmarkDisplayed; }

            set
            {
                Set<bool>(IsAnnotationsCoachmarkDisplayed_Property, ref _IsAnnotationsCoachmarkDisplayed, value);
            }
        }

        private const string IsDropCreated_Property = "IsDropCreated";
        private bool _IsDropCreated = false;

        /// <summary>
        /// Separates an existing drop from an image not yet uploaded. It decides whether
        /// DoSaveCommand sends a file name or turns into a copy action, whether the copy commands
        /// save first, whether CanExecuteSaveCommand looks at board edits or at DropName, and
        /// whether the security mode is fetched.
        /// </summary>
        public bool IsDropCreated
        {
            get { return _IsDropCreated; }

            set
            {
                Set<bool>(IsDropCreated_Property, ref _IsDropCreated, value);
            }
        }

        private const string DropIdentifier_Property = "DropIdentifier";
        private string _DropIdentifier = null;

        /// <summary>
        /// Id of the drop shown, kept as a string; UpdateWindowReference replaces it with the new
        /// drop's id after each save.
        /// </summary>
        public string DropIdentifier
        {
            get { return _DropIdentifier; }

            set
            {
                Set<string>(DropIdentifier_Property, ref _DropIdentifier, value);
            }
        }

        private const string OriginalName_Property = "OriginalName";
        private string _OriginalName = null;

        /// <summary>
        /// Name last accepted by the server. CanExecuteRenameCommand compares DropName against it,
        /// and a failed rename copies it back into DropName.
        /// </summary>
        public string OriginalName
        {
            get { return _OriginalName; }

            set
            {
                Set<string>(OriginalName_Property, ref _OriginalName, value);
            }
        }

        private const string DropName_Property = "DropName";
        private string _DropName = null;

        /// <summary>
        /// Editable name without an extension. A rename appends the current file's extension to it,
        /// and saves and disk exports append .png.
        /// </summary>
        public string DropName
        {
            get { return _DropName; }

            set
            {
                Set<string>(DropName_Property, ref _DropName, value);
            }
        }

        private const string CurrentDropSecurityMode_Property = "CurrentDropSecurityMode";
        private string _CurrentDropSecurityMode = null;

        /// <summary>
        /// Label of the drop's access mode. UpdateSecurityOption fills it from the server for Pro
        /// users with a created drop and otherwise sets a fixed default label.
        /// </summary>
        public string CurrentDropSecurityMode
        {
            get { return _CurrentDropSecurityMode; }

            set
            {
                Set<string>(CurrentDropSecurityMode_Property, ref _CurrentDropSecurityMode, value);
            }
        }

        private const string CanAddComment_Property = "CanAddComment";
        private bool _CanAddComment = false;

        /// <summary>
        /// CanAddComment and CanRestrict are copied once from the session account's abilities in
        /// CreateCommands and are not refreshed afterwards.
        /// </summary>
        public bool CanAddComment
        {
            get { return _CanAddComment; }

            set
            {
                Set<bool>(CanAddComment_Property, ref _CanAddComment, value);
            }
        }

        private const string CanRestrict_Property = "CanRestrict";
        private bool _CanRestrict = false;

        public bool CanRestrict
        {
            get { return _CanRestrict; }

            set
            {
                Set<bool>(CanRestrict_Property, ref _CanRestrict, value);
            }
        }

        private const string IsBusy_Property = "IsBusy";
        private bool _IsBusy = false;

        /// <summary>
        /// Busy state shown together with IsBusyMessage. While it is true, WindowKeyUp ignores
        /// every key, so a shortcut cannot start a second save during an upload.
        /// </summary>
        public bool IsBusy
        {
            get { return _IsBusy; }

            set
            {
                Set<bool>(IsBusy_Property, ref _IsBusy, value);
            }
        }

        private const string IsBusyMessage_Property = "IsBusyMessage";
        private string _IsBusyMessage = null;

        public string IsBusyMessage
        {
            get { return _IsBusyMessage; }

            set
            {
                Set<string>(IsBusyMessage_Property, ref _IsBusyMessage, value);
            }
        }

        private const string IsEditingDropName_Property = "IsEditingDropName";
        private bool _IsEditingDropName = false;

        public bool IsEditingDropName
        {
            get { return _IsEditingDropName; }

            set
            {
                Set<bool>(IsEditingDropName_Property, ref _IsEditingDropName, value);
            }
        }

        private const string IgnoreKeyboardEvents_Property = "IgnoreKeyboardEvents";
        private bool _IgnoreKeyboardEvents = false;

        /// <summary>
        /// Set while a collection name is being edited, so keys typed into it are not forwarded to
        /// the drawing board by WindowKeyUp; accepting or cancelling the edit clears it.
        /// </summary>
        public bool IgnoreKeyboardEvents
        {
            get { return _IgnoreKeyboardEvents; }

            set
            {
                Set<bool>(IgnoreKeyboardEvents_Property, ref _IgnoreKeyboardEvents, value);
            }
        }

        private const string IsShortenLinkVisible_Property = "IsShortenLinkVisible";
        private bool _IsShortenLinkVisible = false;

        /// <summary>
        /// Set by SetPrivacyVisibilityButtons from the drop's Private flag: IsShortenLinkVisible
        /// when the drop is private, IsLenghtenLinkVisible when it is not, and both false before
        /// the drop exists.
        /// </summary>
        public bool IsShortenLinkVisible
        {
            get { return _IsShortenLinkVisible; }

            set
            {
                Set<bool>(IsShortenLinkVisible_Property, ref _IsShortenLinkVisible, value);
            }
        }

        private const string IsLenghtenLinkVisible_Property = "IsLenghtenLinkVisible";
        private bool _IsLenghtenLinkVisible = false;

        public bool IsLenghtenLinkVisible
        {
            get { return _IsLenghtenLinkVisible; }

            set
            {
                Set<bool>(IsLenghtenLinkVisible_Property, ref _IsLenghtenLinkVisible, value);
            }
        }

        private const string IsProUser_Property = "IsProUser";
        private bool _IsProUser = false;

        /// <summary>
        /// Read from the account plan in CreateCommands; UpdateSecurityOption queries the security
        /// service only when this is true.
        /// </summary>
        public bool IsProUser
        {
            get { return _IsProUser; }

            set
            {
                Set<bool>(IsProUser_Property, ref _IsProUser, value);
            }
        }

        private const string IsActionsPanelOpen_Property = "IsActionsPanelOpen";
        private bool _IsActionsPanelOpen = false;

        public bool IsActionsPanelOpen
        {
            get { return _IsActionsPanelOpen; }

            set
            {
                Set<bool>(IsActionsPanelOpen_Property, ref _IsActionsPanelOpen, value);
            }
        }

        private const string TrackAnnotationsCoachmarkShowedCommand_Property = "TrackAnnotationsCoachmarkShowedCommand";
        private ICommand _TrackAnnotationsCoachmarkShowedCommand = null;

        public ICommand TrackAnnotationsCoachmarkShowedCommand
        {
            get { return _TrackAnnotationsCoachmarkShowedCommand; }

            set
            {
                Set<ICommand>(TrackAnnotationsCoachmarkShowedCommand_Property, ref _TrackAnnotationsCoachmarkShowedCommand, value);
            }
        }

        private const string TrackAnnotationsCoachmarkDisplayedCommand_Property = "TrackAnnotationsCoachmarkDisplayedCommand";
        private ICommand _TrackAnnotationsCoachmarkDisplayedCommand = null;

        public ICommand TrackAnnotationsCoachmarkDisplayedCommand
        {
            get { return _TrackAnnotationsCoachmarkDisplayedCommand; }

            set
            {
                Set<ICommand>(TrackAnnotationsCoachmarkDisplayedCommand_Property, ref _TrackAnnotationsCoachmarkDisplayedCommand, value);
            }
        }

        private const string DismissAnnotationsCoachmarkCommand_Property = "DismissAnnotationsCoachmarkCommand";
        private ICommand _DismissAnnotationsCoachmarkCommand = null;

        public ICommand DismissAnnotationsCoachmarkCommand
        {
            get { return _DismissAnnotationsCoachmarkCommand; }

            set
            {
                Set<ICommand>(DismissAnnotationsCoachmarkCommand_Property, ref _DismissAnnotationsCoachmarkCommand, value);
            }
        }

        private const string CompleteAnnotationsCoachmarkCommand_Property = "CompleteAnnotationsCoachmarkCommand";
        private ICommand _CompleteAnnotationsCoachmarkCommand = null;

        public ICommand CompleteAnnotationsCoachmarkCommand
        {
            get { return _CompleteAnnotationsCoachmarkCommand; }

            set
            {
                Set<ICommand>(CompleteAnnotationsCoachmarkCommand_Property, ref _CompleteAnnotationsCoachmarkCommand, value);
            }
        }

        private const string ZoomInCommand_Property = "ZoomInCommand";
        private ICommand _ZoomInCommand = null;

        public ICommand ZoomInCommand
        {
            get { return _ZoomInCommand; }

            set
            {
                Set<ICommand>(ZoomInCommand_Property, ref _ZoomInCommand, value);
            }
        }

        private const string ZoomOutCommand_Property = "ZoomOutCommand";
        private ICommand _ZoomOutCommand = null;

        public ICommand ZoomOutCommand
        {
            get { return _ZoomOutCommand; }

            set
            {
                Set<ICommand>(ZoomOutCommand_Property, ref _ZoomOutCommand, value);
            }
        }

        private const string RenameCommand_Property = "RenameCommand";
        private ICommand _RenameCommand = null;

        public ICommand RenameCommand
        {
            get { return _RenameCommand; }

            set
            {
                Set<ICommand>(RenameCommand_Property, ref _RenameCommand, value);
            }
        }

        private const string SaveCommand_Property = "SaveCommand";
        private ICommand _SaveCommand = null;

        public ICommand SaveCommand
        {
            get { return _SaveCommand; }

            set
            {
                Set<ICommand>(SaveCommand_Property, ref _SaveCommand, value);
            }
        }

        private const string SaveBeforeContinueCommand_Property = "SaveBeforeContinueCommand";
        private ICommand _SaveBeforeContinueCommand = null;

        public ICommand SaveBeforeContinueCommand
        {
            get { return _SaveBeforeContinueCommand; }

            set
            {
                Set<ICommand>(SaveBeforeContinueCommand_Property, ref _SaveBeforeContinueCommand, value);
            }
        }

        private const string CopyLinkCommand_Property = "CopyLinkCommand";
        private ICommand _CopyLinkCommand = null;

        public ICommand CopyLinkCommand
        {
            get { return _CopyLinkCommand; }

            set
            {
                Set<ICommand>(CopyLinkCommand_Property, ref _CopyLinkCommand, value);
            }
        }

        private const string CopyDirectLinkCommand_Property = "CopyDirectLinkCommand";
        private ICommand _CopyDirectLinkCommand = null;

        public ICommand CopyDirectLinkCommand
        {
            get { return _CopyDirectLinkCommand; }

            set
            {
                Set<ICommand>(CopyDirectLinkCommand_Property, ref _CopyDirectLinkCommand, value);
            }
        }

        private const string CopyDownloadLinkCommand_Property = "CopyDownloadLinkCommand";
        private ICommand _CopyDownloadLinkCommand = null;

        public ICommand CopyDownloadLinkCommand
        {
            get { return _CopyDownloadLinkCommand; }

            set
            {
                Set<ICommand>(CopyDownloadLinkCommand_Property, ref _CopyDownloadLinkCommand, value);
            }
        }

        private const string CopyContentCommand_Property = "CopyContentCommand";
        private ICommand _CopyContentCommand = null;

        public ICommand CopyContentCommand
        {
            get { return _CopyContentCommand; }

            set
            {
                Set<ICommand>(CopyContentCommand_Property, ref _CopyContentCommand, value);
            }
        }

        private const string SaveToDiskCommand_Property = "SaveToDiskCommand";
        private ICommand _SaveToDiskCommand = null;

        public ICommand SaveToDiskCommand
        {
            get { return _SaveToDiskCommand; }

            set
            {
                Set<ICommand>(SaveToDiskCommand_Property, ref _SaveToDiskCommand, value);
            }
        }

        private const string SaveFileToDiskCommand_Property = "SaveFileToDiskCommand";
        private ICommand _SaveFileToDiskCommand = null;

        public ICommand SaveFileToDiskCommand
        {
            get { return _SaveFileToDiskCommand; }

            set
            {
                Set<ICommand>(SaveFileToDiskCommand_Property, ref _SaveFileToDiskCommand, value);
            }
        }

        private const string ViewCommentsCommand_Property = "ViewCommentsCommand";
        private ICommand _ViewCommentsCommand = null;

        public ICommand ViewCommentsCommand
        {
            get { return _ViewCommentsCommand; }

            set
            {
                Set<ICommand>(ViewCommentsCommand_Property, ref _ViewCommentsCommand, value);
            }
        }

        private const string OpenInBrowserCommand_Property = "OpenInBrowserCommand";
        private ICommand _OpenInBrowserCommand = null;

        public ICommand OpenInBrowserCommand
        {
            get { return _OpenInBrowserCommand; }

            set
            {
                Set<ICommand>(OpenInBrowserCommand_Property, ref _OpenInBrowserCommand, value);
            }
        }

        private const string SecureDropCommand_Property = "SecureDropCommand";
        private ICommand _SecureDropCommand = null;

        public ICommand SecureDropCommand
        {
            get { return _SecureDropCommand; }

            set
            {
                Set<ICommand>(SecureDropCommand_Property, ref _SecureDropCommand, value);
            }
        }

        private const string VideoPlayTrackingCommand_Property = "VideoPlayTrackingCommand";
        private ICommand _VideoPlayTrackingCommand = null;

        public ICommand VideoPlayTrackingCommand
        {
            get { return _VideoPlayTrackingCommand; }

            set
            {
                Set<ICommand>(VideoPlayTrackingCommand_Property, ref _VideoPlayTrackingCommand, value);
            }
        }

        private const string CancelCommand_Property = "CancelCommand";
        private ICommand _CancelCommand = null;

        public ICommand CancelCommand
        {
            get { return _CancelCommand; }

            set
            {
                Set<ICommand>(CancelCommand_Property, ref _CancelCommand, value);
            }
        }

        private const string WindowHeight_Property = "WindowHeight";
        /// <summary>
        /// Defaults of 600 by 800 stay in place until InitializeWindowSize replaces both with
        /// clamped values derived from the image.
        /// </summary>
        private double _WindowHeight = 600.0;

        public double WindowHeight
        {
            get
            {
                return _WindowHeight;
            }

            set
            {
                Set<double>(WindowHeight_Property, ref _WindowHeight, value);
            }
        }

        private const string WindowWidth_Property = "WindowWidth";
        private double _WindowWidth = 800.0;

        public double WindowWidth
        {
            get
            {
                return _WindowWidth;
            }
            set
            {
                Set<double>(WindowWidth_Property, ref _WindowWidth, value);
            }
        }
        #endregion

        #region SlackShare

        private const string IsSlackPanelOpen_Property = "IsSlackPanelOpen";
        private bool _IsSlackPanelOpen = false;

        public bool IsSlackPanelOpen
        {
            get { return _IsSlackPanelOpen; }

            set
            {
                Set<bool>(IsSlackPanelOpen_Property, ref _IsSlackPanelOpen, value);
            }
        }

        private const string IsSlackAuthorized_Property = "IsSlackAuthorized";
        private bool _IsSlackAuthorized = false;

        public bool IsSlackAuthorized
        {
            get { return _IsSlackAuthorized; }

            set
            {
                Set<bool>(IsSlackAuthorized_Property, ref _IsSlackAuthorized, value);
            }
        }

        private const string SlackToken_Property = "SlackToken";
        private string _SlackToken = null;

        public string SlackToken
        {
            get { return _SlackToken; }

            set
            {
                Set<string>(SlackToken_Property, ref _SlackToken, value);
                // Pushing the value into the Slack service keeps its user token in step with this
                // property. A non-empty token marks Slack as authorized, while a null or empty one
                // leaves IsSlackAuthorized unchanged.
                _slackManager.UserToken = value;

                if (!String.IsNullOrEmpty(value))
                {
                    IsSlackAuthorized = true;
                }
            }
        }

        private const string SlackChannels_Property = "SlackChannels";
        private ObservableCollection<SlackChannel> _SlackChannels = null;

        public ObservableCollection<SlackChannel> SlackChannels
        {
            get { return _SlackChannels; }

            set
            {
                Set<ObservableCollection<SlackChannel>>(SlackChannels_Property, ref _SlackChannels, value);
            }
        }

        private const string SlackShareMessage_Property = "SlackShareMessage";
        private string _SlackShareMessage = null;

        public string SlackShareMessage
        {
            get { return _SlackShareMessage; }

            set
            {
                Set<string>(SlackShareMessage_Property, ref _SlackShareMessage, value);
            }
        }

        private const string AuthorizeSlack_Property = "AuthorizeSlack";
        private ICommand _AuthorizeSlack = null;

        public ICommand AuthorizeSlack
        {
            get { return _AuthorizeSlack; }

            set
            {
                Set<ICommand>(AuthorizeSlack_Property, ref _AuthorizeSlack, value);
            }
        }

        private const string PopulateSlackChannels_Property = "PopulateSlackChannels";
        private ICommand _PopulateSlackChannels = null;

        public ICommand PopulateSlackChannels
        {
            get { return _PopulateSlackChannels; }

            set
            {
                Set<ICommand>(PopulateSlackChannels_Property, ref _PopulateSlackChannels, value);
            }
        }

        private const string ShareToSlack_Property = "ShareToSlack";
        private ICommand _ShareToSlack = null;

        public ICommand ShareToSlack
        {
            get { return _ShareToSlack; }

            set
            {
                Set<ICommand>(ShareToSlack_Property, ref _ShareToSlack, value);
            }
        }

        #endregion

        #region TrelloShare

        private const string IsTrelloPanelOpen_Property = "IsTrelloPanelOpen";
        private bool _IsTrelloPanelOpen = false;

        public bool IsTrelloPanelOpen
        {
            get { return _IsTrelloPanelOpen; }

            set
            {
                Set<bool>(IsTrelloPanelOpen_Property, ref _IsTrelloPanelOpen, value);
            }
        }

        private const string IsTrelloAuthorized_Property = "IsTrelloAuthorized";
        private bool _IsTrelloAuthorized = false;

        public bool IsTrelloAuthorized
        {
            get { return _IsTrelloAuthorized; }

            set
            {
                Set<bool>(IsTrelloAuthorized_Property, ref _IsTrelloAuthorized, value);
            }
        }

        private const string TrelloToken_Property = "TrelloToken";
        private string _TrelloToken = null;

        public string TrelloToken
        {
            get { return _TrelloToken; }

            set
            {
                Set<string>(TrelloToken_Property, ref _TrelloToken, value);
                // The token is mirrored into the Trello service. This setter does not touch
                // IsTrelloAuthorized; callers set that flag once both the token and the user id
                // are present.
                _trelloManager.TrelloUserToken = value;
            }
        }

        private const string TrelloUserId_Property = "TrelloUserId";
        private string _TrelloUserId = null;

        public string TrelloUserId
        {
            get { return _TrelloUserId; }

            set
            {
                Set<string>(TrelloUserId_Property, ref _TrelloUserId, value);
                // Mirrored into the Trello service in the same way as the token.
                _trelloManager.TrelloUserId = value;
            }
        }

        private const string TrelloBoards_Property = "TrelloBoards";
        private ObservableCollection<TrelloBoard> _TrelloBoards = null;

        public ObservableCollection<TrelloBoard> TrelloBoards
        {
            get { return _TrelloBoards; }

            set
            {
                Set<ObservableCollection<TrelloBoard>>(TrelloBoards_Property, ref _TrelloBoards, value);
            }
        }

        private const string TrelloLists_Property = "TrelloLists";
        private ObservableCollection<TrelloList> _TrelloLists = null;

        public ObservableCollection<TrelloList> TrelloLists
        {
            get { return _TrelloLists; }

            set
            {
                Set<ObservableCollection<TrelloList>>(TrelloLists_Property, ref _TrelloLists, value);
            }
        }

        private const string TrelloCardTitle_Property = "TrelloCardTitle";
        private string _TrelloCardTitle = null;

        public string TrelloCardTitle
        {
            get { return _TrelloCardTitle; }

            set
            {
                Set<string>(TrelloCardTitle_Property, ref _TrelloCardTitle, value);
            }
        }

        private const string TrelloCardDescription_Property = "TrelloCardDescription";
        private string _TrelloCardDescription = null;

        public string TrelloCardDescription
        {
            get { return _TrelloCardDescription; }

            set
            {
                Set<string>(TrelloCardDescription_Property, ref _TrelloCardDescription, value);
            }
        }

        private const string AuthorizeTrello_Property = "AuthorizeTrello";
        private ICommand _AuthorizeTrello = null;

        public ICommand AuthorizeTrello
        {
            get { return _AuthorizeTrello; }

            set
            {
                Set<ICommand>(AuthorizeTrello_Property, ref _AuthorizeTrello, value);
            }
        }

        private const string PopulateTrelloBoards_Property = "PopulateTrelloBoards";
        private ICommand _PopulateTrelloBoards = null;

        public ICommand PopulateTrelloBoards
        {
            get { return _PopulateTrelloBoards; }

            set
            {
                Set<ICommand>(PopulateTrelloBoards_Property, ref _PopulateTrelloBoards, value);
            }
        }

        private const string PopulateTrelloLists_Property = "PopulateTrelloLists";
        private ICommand _PopulateTrelloLists = null;

        public ICommand PopulateTrelloLists
        {
            get { return _PopulateTrelloLists; }

            set
            {
                Set<ICommand>(PopulateTrelloLists_Property, ref _PopulateTrelloLists, value);
            }
        }

        private const string ShareToTrello_Property = "ShareToTrello";
        private ICommand _ShareToTrello = null;

        public ICommand ShareToTrello
        {
            get { return _ShareToTrello; }

            set
            {
                Set<ICommand>(ShareToTrello_Property, ref _ShareToTrello, value);
            }
        }

        #endregion

        #region EmbedCode

        private const string IsEmbedCodePanelOpen_Property = "IsEmbedCodePanelOpen";
        private bool _IsEmbedCodePanelOpen = false;

        public bool IsEmbedCodePanelOpen
        {
            get { return _IsEmbedCodePanelOpen; }

            set
            {
                Set<bool>(IsEmbedCodePanelOpen_Property, ref _IsEmbedCodePanelOpen, value);
            }
        }

        private const string EmbedWebPage_Property = "EmbedWebPage";
        private bool _EmbedWebPage = false;

        public bool EmbedWebPage
        {
            get
            {
                return this._EmbedWebPage;
            }

            set
            {
                Set<bool>(EmbedWebPage_Property, ref _EmbedWebPage, value);
                // Each of the five embed options regenerates EmbedCode at once, so the copied text
                // always matches the current flag combination.
                GenerateEmbedCode();
            }
        }

        private const string EmbedIframe_Property = "EmbedIframe";
        private bool _EmbedIframe = false;

        public bool EmbedIframe
        {
            get
            {
                return this._EmbedIframe;
            }

            set
            {
                Set<bool>(EmbedIframe_Property, ref _EmbedIframe, value);
                // GenerateEmbedCode checks the three format flags in the order web page, iframe,
                // HTML, so when more than one is true the earlier one wins.
                GenerateEmbedCode();
            }
        }

        private const string EmbedHTML_Property = "EmbedHTML";
        private bool _EmbedHTML = false;

        public bool EmbedHTML
        {
            get
            {
                return this._EmbedHTML;
            }

            set
            {
                Set<bool>(EmbedHTML_Property, ref _EmbedHTML, value);
                GenerateEmbedCode();
            }
        }

        private const string EmbedHideTitle_Property = "EmbedHideTitle";
        private bool _EmbedHideTitle = false;

        public bool EmbedHideTitle
        {
            get
            {
                return this._EmbedHideTitle;
            }

            set
            {
                Set<bool>(EmbedHideTitle_Property, ref _EmbedHideTitle, value);
                // The title and branding flags only affect the web page and iframe formats; the
                // HTML format ignores them.
                GenerateEmbedCode();
            }
        }

        private const string EmbedHideBranding_Property = "EmbedHideBranding";
        private bool _EmbedHideBranding = false;

        public bool EmbedHideBranding
        {
            get
            {
                return this._EmbedHideBranding;
            }

            set
            {
                Set<bool>(EmbedHideBranding_Property, ref _EmbedHideBranding, value);
                GenerateEmbedCode();
            }
        }

        private const string EmbedCode_Property = "EmbedCode";
        private string _EmbedCode = null;

        /// <summary>
        /// Written only by GenerateEmbedCode. It keeps its previous value when a drop exists but
        /// none of the three format flags is set.
        /// </summary>
        public string EmbedCode
        {
            get { return _EmbedCode; }

            set
            {
                Set<string>(EmbedCode_Property, ref _EmbedCode, value);
            }
        }

        private const string CopyEmbedCodeCommand_Property = "CopyEmbedCodeCommand";
        private ICommand _CopyEmbedCodeCommand = null;

        public ICommand CopyEmbedCodeCommand
        {
            get { return _CopyEmbedCodeCommand; }

            set
            {
                Set<ICommand>(CopyEmbedCodeCommand_Property, ref _CopyEmbedCodeCommand, value);
            }
        }

        #endregion

        #region Collections

        private const string IsCollectionsPanelOpen_Property = "IsCollectionsPanelOpen";
        private bool _IsCollectionsPanelOpen = false;

        public bool IsCollectionsPanelOpen
        {
            get { return _IsCollectionsPanelOpen; }

            set
            {
                Set<bool>(IsCollectionsPanelOpen_Property, ref _IsCollectionsPanelOpen, value);
            }
        }

        private const string IsProccesingCollections_Property = "IsProccesingCollections";
        private bool _IsProccesingCollections = false;

        /// <summary>
        /// True while RetrieveCollections or DoSaveCollections runs. Only the finally block of
        /// RetrieveCollections clears it, and a save relies on the reload at its end to do so.
        /// </summary>
        public bool IsProccesingCollections
        {
            get { return _IsProccesingCollections; }

            set
            {
                Set<bool>(IsProccesingCollections_Property, ref _IsProccesingCollections, value);
            }
        }

        private const string ErrorOnCollections_Property = "ErrorOnCollections";
        private bool _ErrorOnCollections = false;

        /// <summary>
        /// Set when loading collections throws and cleared after a successful load. It is left
        /// unchanged when the drop has no slug.
        /// </summary>
        public bool ErrorOnCollections
        {
            get { return _ErrorOnCollections; }

            set
            {
                Set<bool>(ErrorOnCollections_Property, ref _ErrorOnCollections, value);
            }
        }

        private const string ItemCollections_Property = "ItemCollections";
        private ObservableCollection<EditBrariVoCollection> _ItemCollections = null;

        /// <summary>
        /// Editable rows for the collections panel. A row with Id -1 stands for a collection added
        /// locally and not yet created on the server.
        /// </summary>
        public ObservableCollection<EditBrariVoCollection> ItemCollections
        {
            get { return _ItemCollections; }

            set
            {
                Set<ObservableCollection<EditBrariVoCollection>>(ItemCollections_Property, ref _ItemCollections, value);
            }
        }

        private const string PreviousCollectionName_Property = "PreviousCollectionName";
        private string _PreviousCollectionName = null;

        /// <summary>
        /// Name to restore when an edit is cancelled or abandoned. Starting a new edit first closes
        /// any open one, so one saved name is enough.
        /// </summary>
        public string PreviousCollectionName
        {
            get { return _PreviousCollectionName; }

            set
            {
                Set<string>(PreviousCollectionName_Property, ref _PreviousCollectionName, value);
            }
        }

        private const string AddCollection_Property = "AddCollection";
        private ICommand _AddCollection = null;

        public ICommand AddCollection
        {
            get { return _AddCollection; }

            set
            {
                Set<ICommand>(AddCollection_Property, ref _AddCollection, value);
            }
        }

        private const string EditCollection_Property = "EditCollection";
        private ICommand _EditCollection = null;

        public ICommand EditCollection
        {
            get { return _EditCollection; }

            set
            {
                Set<ICommand>(EditCollection_Property, ref _EditCollection, value);
            }
        }

        private const string AcceptCollectionChange_Property = "AcceptCollectionChange";
        private ICommand _AcceptCollectionChange = null;

        public ICommand AcceptCollectionChange
        {
            get { return _AcceptCollectionChange; }

            set
            {
                Set<ICommand>(AcceptCollectionChange_Property, ref _AcceptCollectionChange, value);
            }
        }

        private const string CancelCollectionChange_Property = "CancelCollectionChange";
        private ICommand _CancelCollectionChange = null;

        public ICommand CancelCollectionChange
        {
            get { return _CancelCollectionChange; }

            set
            {
                Set<ICommand>(CancelCollectionChange_Property, ref _CancelCollectionChange, value);
            }
        }

        private const string SaveCollections_Property = "SaveCollections";
        private ICommand _SaveCollections = null;

        public ICommand SaveCollections
        {
            get { return _SaveCollections; }

            set
            {
                Set<ICommand>(SaveCollections_Property, ref _SaveCollections, value);
            }
        }

        private const string CollectionsOpenedTrackingCommand_Property = "CollectionsOpenedTrackingCommand";
        private ICommand _CollectionsOpenedTrackingCommand = null;

        public ICommand CollectionsOpenedTrackingCommand
        {
            get { return _CollectionsOpenedTrackingCommand; }

            set
            {
                Set<ICommand>(CollectionsOpenedTrackingCommand_Property, ref _CollectionsOpenedTrackingCommand, value);
            }
        }

        private const string CollectionSelectedTrackingCommand_Property = "CollectionSelectedTrackingCommand";
        private ICommand _CollectionSelectedTrackingCommand = null;

        public ICommand CollectionSelectedTrackingCommand
        {
            get { return _CollectionSelectedTrackingCommand; }

            set
            {
                Set<ICommand>(CollectionSelectedTrackingCommand_Property, ref _CollectionSelectedTrackingCommand, value);
            }
        }

        private const string ReloadCollectionsCommand_Property = "ReloadCollectionsCommand";
        private ICommand _ReloadCollectionsCommand = null;

        public ICommand ReloadCollectionsCommand
        {
            get { return _ReloadCollectionsCommand; }

            set
            {
                Set<ICommand>(ReloadCollectionsCommand_Property, ref _ReloadCollectionsCommand, value);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// These services come from the global service locator in field initializers, which run
        /// during construction, so they are available before Initialize and CreateCommands, unlike
        /// the members resolved from DIContainer.
        /// </summary>
        private ISecurityServiceWrapper _securityService = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<BrariVo.Common.Services.ISecurityServiceWrapper>();

        private ITrackingService _tracking = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<BrariVo.Common.UserInterface.ITrackingService>();

        private INotificationService _notify = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<BrariVo.Common.Environment.INotificationService>();

        private IClipboard _clipboard = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<BrariVo.Common.Environment.IClipboard>();
        
        private ILogger _logger = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<ILogger>();

        private IBrariVoNavigator _clientBrowser = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<IBrariVoNavigator>();

        private ISessionManager _sessionManager = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<ISessionManager>();

        private IDropCreator _dropCreator = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<IDropCreator>();

        private ISettingsProvider _settings = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<ISettingsProvider>();

        private IConstants _constants = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<IConstants>();

        private ItemService _itemService = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<BrariVo.Data.Services.ItemService>();

        private CollectionsService _collectionsService = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<BrariVo.Data.Services.CollectionsService>();

        private SlackService _slackManager = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<BrariVo.Data.Integrations.SlackService>();

        private TrelloService _trelloManager = CommonServiceLocator.ServiceLocator.Current.
            GetInstance<BrariVo.Data.Integrations.TrelloService>();

        /// <summary>
        /// Builds every command and loads the integration and account state the bindings need, and
        /// decides whether the annotations coachmark is shown.
        /// </summary>
        protected override void CreateCommands()
        {
            base.CreateCommands();

            // Zoom, rename and save have CanExecute predicates; WPF queries them again on
            // CommandManager requery, which the rename and save handlers trigger after they change
            // state.
            this.ZoomInCommand = new RelayCommand(DoExecuteZoomInCommand, CanExecuteZoomInCommand);
            this.ZoomOutCommand = new RelayCommand(DoExecuteZoomOutCommand, CanExecuteZoomOutCommand);
            this.RenameCommand = new RelayCommand(DoRenameCommand, CanExecuteRenameCommand);
            this.SaveCommand = new RelayCommand(DoSaveCommand, CanExecuteSaveCommand);
            this.SaveBeforeContinueCommand = new RelayCommand(DoSaveBeforeContinueCommand);
            this.CopyLinkCommand = new RelayCommand(DoCopyLinkCommand);
            this.CopyDirectLinkCommand = new RelayCommand(DoCopyDirectLinkCommand);
            this.CopyDownloadLinkCommand = new RelayCommand(DoCopyDownloadLinkCommand);
            this.CopyContentCommand = new RelayCommand(DoCopyContentCommand);
            this.SaveToDiskCommand = new RelayCommand(DoSaveToDiskCommand);
            this.SaveFileToDiskCommand = new RelayCommand(DoSaveFileToDiskCommand);
            // ViewCommentsCommand and OpenInBrowserCommand take a bool parameter that says whether
            // to upload the annotations first.
            this.ViewCommentsCommand = new RelayCommand<bool>(DoViewCommentsCommandAsync);
            this.OpenInBrowserCommand = new RelayCommand<bool>(DoOpenInBrowserCommand);
            this.SecureDropCommand = new RelayCommand(DoSecureDropCommand);
            this.CancelCommand = new RelayCommand(DoCancelCommand);
            this.VideoPlayTrackingCommand = new RelayCommand(DoVideoPlayTrackingCommand);

            this.CollectionsOpenedTrackingCommand = new RelayCommand(DoCollectionsOpenedTrackingCommand);
            this.CollectionSelectedTrackingCommand = new RelayCommand<bool>(DoCollectionSelectedTrackingCommand);
            this.ReloadCollectionsCommand = new RelayCommand(DoReloadCollectionsCommand);
            this.AddCollection = new RelayCommand(DoAddCollection);
            this.EditCollection = new RelayCommand<EditBrariVoCollection>(DoEditCollection);
            this.AcceptCollectionChange = new RelayCommand<EditBrariVoCollection>(DoAcceptCollectionChange);
            this.CancelCollectionChange = new RelayCommand<EditBrariVoCollection>(DoCancelCollectionChange);
            this.SaveCollections = new RelayCommand(DoSaveCollections);

            // Assigning through the property runs its setter, so the stored token reaches the
            // Slack service and marks Slack as authorized when it is not empty.
            this.SlackToken = this._settings.SlIntegrationToken;

            // The API key is given to the Trello service before the token and user id, whose
            // setters forward those values to the same service.
            this._trelloManager.TrelloApiKey = this._constants.TrelloApiKey;
            this.TrelloToken = this._settings.TlIntegrationToken;
            this.TrelloUserId = this._settings.TlUid;

            // Trello counts as authorized only when both the token and the user id were stored.
            if (!String.IsNullOrEmpty(this.TrelloToken) && !String.IsNullOrEmpty(this.TrelloUserId))
            {
                this.IsTrelloAuthorized = true;
            }

            this.AuthorizeSlack = new RelayCommand(DoAuthorizeSlack);
            this.PopulateSlackChannels = new RelayCommand(DoPopulateSlackChannels);
            // ShareToSlack and ShareToTrello take the target channel or list id as the command
            // parameter and are enabled only while the needed credentials are present.
            this.ShareToSlack = new RelayCommand<string>(DoShareToSlack, CanExecuteShareToSlack);

            this.AuthorizeTrello = new RelayCommand(DoAuthorizeTrello);
            this.PopulateTrelloBoards = new RelayCommand(DoPopulateTrelloBoards);
            this.PopulateTrelloLists = new RelayCommand<string>(DoPopulateTrelloLists);
            this.ShareToTrello = new RelayCommand<string>(DoPostCardToTrello, CanExecutePostCardToTrello);

            this.CopyEmbedCodeCommand = new RelayCommand(DoCopyEmbedCodeCommand);

            var ab = this._sessionManager.Session.Account.Abilities;
            this.CanAddComment = ab.Comment;
            this.CanRestrict = ab.Restrict;

            // If DropItem is still null at this point, EmbedCode becomes an empty string until an
            // embed option is toggled after a drop is set.
            this.GenerateEmbedCode();
            this.ItemCollections = new ObservableCollection<EditBrariVoCollection>();

            this.IsProUser = this._sessionManager.Session.Account.Plan.IsPro;
            // Placeholder label shown until UpdateSecurityOption sets one.
            this.CurrentDropSecurityMode = "Anyone with link";

            this.TrackAnnotationsCoachmarkShowedCommand = new RelayCommand(DoTrackAnnotationsCoachmarkShowedCommand);
            this.TrackAnnotationsCoachmarkDisplayedCommand = new RelayCommand(DoTrackAnnotationsCoachmarkDisplayedCommand);
            this.DismissAnnotationsCoachmarkCommand = new RelayCommand(DoDismissAnnotationsCoachmarkCommand);
            this.CompleteAnnotationsCoachmarkCommand = new RelayCommand(DoCompleteAnnotationsCoachmarkCommand);

            // The coachmark is offered only to accounts whose ID is not yet in the settings' done
            // list; RegisterAnnotationsCoachmarkDone adds the ID once the user dismisses or
            // completes it.
            if (!this._settings.CoachmarkAnnotationsDoneList.Contains(this._sessionManager.Session.Account.ID))
            {
                this.DoTrackAnnotationsCoachmarkShowedCommand();
                this.IsAnnotationsCoachmarkShowing = true;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Accepts either a DropItem, whose cached file is loaded from disk, or an in-memory
        /// Bitmap; any other object leaves the board unchanged.
        /// </summary>
        public async Task InitializeImage(object obj)
        {
            if (obj is DropItem)
            {
                var path = ((DropItem)obj).CachePath;
                IsBusy = true;
                IsBusyMessage = "Loading image";

                // Retries every 2 seconds until LoadImage succeeds, since the cache file may not
                // exist yet or may not decode. There is no retry count, so the wait lasts as long
                // as the file stays missing or unreadable, with IsBusy left on.
                while (!this.LoadImage(path))
                    await Task.Delay(2000);
            }
            else if (obj is Bitmap)
            {
                // The Bitmap is converted to a WPF BitmapSource and shown directly; no file is
                // involved, so no retry is needed.
                BitmapSource bitmap = ToBitmapSource((Bitmap)obj);
                DrawingBoardVM.MainImage = bitmap;
                DrawingBoardVM.ChangeMainImage(bitmap);
                this.InitializeWindowSize((int)bitmap.Width, (int)bitmap.Height);
                IsBusy = false;
            }

            // Ties annotation changes to coachmark completion once an image is present; each call
            // that reaches this point adds the handler again.
            if (DrawingBoardVM.MainImage != null)
            {
                DrawingBoardVM.History.AnnotationsChanged += History_AnnotationsChanged;
            }
        }

        /// <summary>
        /// Returns false both when the file is missing and when decoding throws, which lets
        /// InitializeImage keep polling.
        /// </summary>
        private bool LoadImage(string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // IgnoreImageCache, BypassCache and OnLoad make WPF read the file fresh and
                    // fully into memory at EndInit, so a file rewritten under the same path is not
                    // served from a cache and the file is not kept open afterwards.
                    bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriCachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);
                    bitmap.UriSource = new Uri(path);
                    bitmap.EndInit();
                    DrawingBoardVM.MainImage = bitmap;
                    DrawingBoardVM.ChangeMainImage(bitmap);
                    this.InitializeWindowSize((int)bitmap.Width, (int)bitmap.Height);
                    IsBusy = false;

                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// The window is the image plus 260 pixels across and 160 down, clamped between 880 by 590
        /// and the primary screen less 20 and 40 pixels. On a 1920 by 1080 screen, a 400 by 300
        /// image gives 660 and 460, raised to 880 and 590, while an 1800 by 1000 image gives 2060
        /// and 1160, lowered to 1900 and 1040.
        /// </summary>
        private void InitializeWindowSize(int imageWidth, int imageHeight)
        {
            var maxWidth = (int)SystemParameters.PrimaryScreenWidth - 20;
            var maxHeigth = (int)SystemParameters.PrimaryScreenHeight - 40;
            var minWidth = 880;
            var minHeight = 590;

            var windowHeight = imageHeight + 160;
            var windowWidth = imageWidth + 260;

            if (windowWidth < minWidth)
                windowWidth = minWidth;
            else if (windowWidth > maxWidth)
                windowWidth = maxWidth;

            if (windowHeight < minHeight)
                windowHeight = minHeight;
            else if (windowHeight > maxHeigth)
                windowHeight = maxHeigth;

            this.WindowWidth = windowWidth;
            this.WindowHeight = windowHeight;

            // The width is clamped to 880 whenever the image is at most 620 pixels wide; the scale
            // ceiling then drops to 0.9, as in the 400 by 300 example.
            if (windowWidth == minWidth)
                _scaleService.Maximum = 0.9;

            // An image smaller than the screen bounds starts at the maximum scale; a larger one
            // keeps the Current value the scale service already had.
            if (imageWidth < maxWidth && imageHeight < maxHeigth)
                _scaleService.Current = _scaleService.Maximum;

            // The default stroke grows with image height: up to 300 pixels gives 3, up to 500
            // gives 5, up to 800 gives 8, up to 1200 gives 12, up to 1500 gives 15, up to 1800
            // gives 18 and anything taller gives 21. A 700-pixel-tall image therefore starts at 8.
            var strokeSize = 3.0;

            if (imageHeight > 300 && imageHeight <= 500)
                strokeSize = 5.0;
            else if (imageHeight > 500 && imageHeight <= 800)
                strokeSize = 8.0;
            else if (imageHeight > 800 && imageHeight <= 1200)
                strokeSize = 12.0;
            else if (imageHeight > 1200 && imageHeight <= 1500)
                strokeSize = 15.0;
            else if (imageHeight > 1500 && imageHeight <= 1800)
                strokeSize = 18.0;
            else if (imageHeight > 1800)
                strokeSize = 21.0;

            // The thickness property is found by its label text, so the stroke default only
            // applies while that label reads exactly Stroke thickness.
            foreach (ShapeStyleEditable shapeStyle in this.DrawingBoardVM.ToolbarVM.ToolsVM.PropsVM.AvailableItems)
            {
                if (shapeStyle.Label.Equals("Stroke thickness"))
                {
                    shapeStyle.Value = strokeSize;
                }
            }
        }

        public void DoInitializeVideoWindow()
        {
            var maxWidth = (int)SystemParameters.PrimaryScreenWidth;
            var maxHeigth = (int)SystemParameters.PrimaryScreenHeight;
        }

        public void DoInitializeOtherContentWindow()
        {
            var maxWidth = (int)SystemParameters.PrimaryScreenWidth;
            var maxHeigth = (int)SystemParameters.PrimaryScreenHeight;
        }

        /// <summary>
        /// Records that the coachmark was queued; CreateCommands also calls it directly when it
        /// decides to show the coachmark.
        /// </summary>
        private void DoTrackAnnotationsCoachmarkShowedCommand()
        {
            _tracking.AnnotationsCoachmarkShowed();
        }

        /// <summary>
        /// Runs when the coachmark becomes visible. It moves the state from showing to displayed
        /// and arms coachmarkActive, so the first arrow drawn afterwards completes it.
        /// </summary>
        private void DoTrackAnnotationsCoachmarkDisplayedCommand()
        {
            this.IsAnnotationsCoachmarkShowing = false;
            _tracking.AnnotationsCoachmarkDisplayed();
            this.IsAnnotationsCoachmarkDisplayed = true;

            this.coachmarkActive = true;
        }

        /// <summary>
        /// Dismissal and completion report different tracking events, but both record the account
        /// in the done list so the coachmark is not offered again.
        /// </summary>
        private void DoDismissAnnotationsCoachmarkCommand()
        {
            _tracking.AnnotationsCoachmarkDismissed();
            this.RegisterAnnotationsCoachmarkDone();
        }

        private void DoCompleteAnnotationsCoachmarkCommand()
        {
            _tracking.AnnotationsCoachmarkExecuted(CampaignMedium.Window);
            this.RegisterAnnotationsCoachmarkDone();
        }

        /// <summary>
        /// Adds the account ID at most once and saves the settings. SaveAsync is not awaited, so
        /// the write finishes in the background and its result is not observed here.
        /// </summary>
        private void RegisterAnnotationsCoachmarkDone()
        {
            if (!this._settings.CoachmarkAnnotationsDoneList.Contains(this._sessionManager.Session.Account.ID))
            {
                this._settings.CoachmarkAnnotationsDoneList.Add(this._sessionManager.Session.Account.ID);
                this._settings.SaveAsync();
            }
        }

        /// <summary>
        /// Zoom moves in steps of 0.25, and zooming out is enabled only if one more step stays at
        /// or above Minimum. With a Minimum of 0.25, Current 0.5 allows the step to 0.25, but at
        /// 0.25 the step to 0 is refused.
        /// </summary>
        private bool CanExecuteZoomOutCommand()
        {
            var nextOption = this.DrawingBoardVM.Scale.Current - 0.25;

            if (nextOption < this.DrawingBoardVM.Scale.Minimum)
                return false;

            return true;
        }

        /// <summary>
        /// Steps down only while Current is above Minimum, so at the bound the command does
        /// nothing.
        /// </summary>
        private void DoExecuteZoomOutCommand()
        {
            if (this.DrawingBoardVM.Scale.Current > this.DrawingBoardVM.Scale.Minimum)
            {
                this.DrawingBoardVM.Scale.Current -= 0.25;
            }
        }

        /// <summary>
        /// Mirror of the zoom-out check: with a Maximum of 2, Current 1.75 allows the step to 2.0,
        /// but at 2.0 the step to 2.25 is refused.
        /// </summary>
        private bool CanExecuteZoomInCommand()
        {
            var nextOption = this.DrawingBoardVM.Scale.Current + 0.25;

            if (nextOption > this.DrawingBoardVM.Scale.Maximum)
                return false;

            return true;
        }

        private void DoExecuteZoomInCommand()
        {
            if (this.DrawingBoardVM.Scale.Current < this.DrawingBoardVM.Scale.Maximum)
            {
                this.DrawingBoardVM.Scale.Current += 0.25;
            }
        }

        /// <summary>
        /// Reloads the collections panel. It ensures the collections service has a JWT, lists the
        /// user's collections and rebuilds ItemCollections with each row's membership and edit
        /// permission. Any exception is logged and sets ErrorOnCollections, and the finally block
        /// always clears the busy flag.
        /// </summary>
        public async Task RetrieveCollections()
        {
            try
            {
                this.IsProccesingCollections = true;
                await this.EnsureToken();

                // When the drop has no slug, no list is requested and the existing rows and the
                // error flag are left as they were.
                if (!String.IsNullOrEmpty(DropItem.Data.GetSlug()))
                {
                    var collections = await _collectionsService.ListCollections();
                    // Rows are cleared only after the list call returns, so a failed request
                    // leaves the previous rows in place.
                    this.ItemCollections.Clear();

                    if (collections != null)
                    {
                        foreach (var col in collections)
                        {
                            // Membership is decided by comparing the collection's item ids with
                            // DropItem.Data.Id; editing is allowed only when the permission string
                            // equals edit exactly.
                            var itemIncluded = col.items.Any(x => x.id == this.DropItem.Data.Id);
                            var canEdit = col.current_user_permission.Equals("edit");

                            var collection = new EditBrariVoCollection(col.id, col.name, itemIncluded, canEdit) { IsPublic = col.is_public == true };
                            this.ItemCollections.Add(collection);
                        }
                    }

                    this.ErrorOnCollections = false;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                this.ErrorOnCollections = true;
            }
            finally
            {
                this.IsProccesingCollections = false;
            }
        }

        /// <summary>
        /// Uses the session's JWT when one is cached; otherwise the collections service is asked to
        /// obtain one from the account's Token.
        /// </summary>
        private async Task EnsureToken()
        {
            if (String.IsNullOrEmpty(this._sessionManager.Session.Account.JWTToken))
            {
                await this._collectionsService.GetToken(_sessionManager.Session.Account.Token);
            }
            else
            {
                this._collectionsService.JWTToken = _sessionManager.Session.Account.JWTToken;
            }
        }

        /// <summary>
        /// Abandons any row being edited by restoring its saved name, then appends a placeholder
        /// row with Id -1 that already includes the drop and is editable. An abandoned unsaved row
        /// keeps its restored name and is still created by the next DoSaveCollections.
        /// </summary>
        private void DoAddCollection()
        {
            foreach (EditBrariVoCollection col in this.ItemCollections)
            {
                if (col.IsEditing)
                {
                    col.CollectionName = this.PreviousCollectionName;
                    col.IsEditing = false;
                    col.JustAdded = false;
                }
            }

            // The placeholder name is also the restore value, so cancelling the new row leaves it
            // listed as New Collection rather than removing it.
            this.PreviousCollectionName = "New Collection";

            var collection = new EditBrariVoCollection(-1, "New Collection", true, true);
            collection.IsEditing = true;
            collection.JustAdded = true;
            this.ItemCollections.Add(collection);

            // The created event is tracked when the row is added locally, not when the server
            // creates the collection.
            this._tracking.CollectionCreated(CampaignMedium.Window);

            // Suspends drawing-board shortcuts while the name box takes input.
            this.IgnoreKeyboardEvents = true;
        }

        /// <summary>
        /// Closes any open edit with the same restore step as DoAddCollection, then remembers the
        /// chosen row's current name so that cancelling can restore it.
        /// </summary>
        private void DoEditCollection(EditBrariVoCollection collection)
        {
            foreach (EditBrariVoCollection col in this.ItemCollections)
            {
                if (col.IsEditing)
                {
                    col.CollectionName = this.PreviousCollectionName;
                    col.IsEditing = false;
                }
            }

            this.PreviousCollectionName = string.Copy(collection.CollectionName);
            collection.IsEditing = true;

            IgnoreKeyboardEvents = true;
        }

        /// <summary>
        /// An empty name keeps the row in edit mode and shortcuts suspended. Renames of existing
        /// rows are tracked here, while the first accept of a new row only clears JustAdded;
        /// nothing reaches the server until DoSaveCollections.
        /// </summary>
        private void DoAcceptCollectionChange(EditBrariVoCollection collection)
        {
            if (String.IsNullOrEmpty(collection.CollectionName))
                return;

            if (collection.JustAdded)
                collection.JustAdded = false;
            else
                _tracking.CollectionRenamed(CampaignMedium.CollectionsPanel);

            collection.IsEditing = false;

            IgnoreKeyboardEvents = false;
        }

        /// <summary>
        /// Restores PreviousCollectionName even for a new row, so that row stays in the list under
        /// its placeholder name.
        /// </summary>
        private void DoCancelCollectionChange(EditBrariVoCollection collection)
        {
            collection.CollectionName = this.PreviousCollectionName;
            collection.IsEditing = false;

            IgnoreKeyboardEvents = false;
        }

        /// <summary>
        /// Applies local edits in two passes: renames and membership changes on existing editable
        /// rows first, then creation of rows with Id -1 and, where they include the drop, adding it
        /// to the new collection. Each server call appends true or false to results, so one failure
        /// does not stop the rest, and the final reload replaces every row with server state.
        /// </summary>
        private async void DoSaveCollections()
        {
            this.IsProccesingCollections = true;
            Collection<bool> results = new Collection<bool>();
            var slug = this.DropItem.Data.GetSlug();
            await this.EnsureToken();

            foreach (EditBrariVoCollection item in this.ItemCollections)
            {
                // Id above -1 excludes unsaved rows, which the second loop handles; rows the user
                // cannot edit are skipped without adding a result.
                if (item.Id > -1 && item.HasNameChanged && item.CanEdit)
                {
                    try
                    {
                        await this._collectionsService.UpdateCollection(item.Id, item.CollectionName, item.IsPublic);
                        results.Add(true);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                        results.Add(false);
                    }
                }

                // Membership is sent only when the checkbox changed, so an untouched row costs no
                // request; the slug identifies the drop in both the add and the remove call.
                if (item.Id > -1 && item.HasInclusionChanged && item.CanEdit)
                {
                    try
                    {
                        if (item.ItemIncluded)
                        {
                            await this._collectionsService.AddItemToCollection(item.Id, slug);
                        }
                        else
                        {
                            await this._collectionsService.RemoveItemFromCollection(item.Id, slug);
                        }

                        results.Add(true);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                        results.Add(false);
                    }
                }
            }

            // New collections are created after all updates. With two unsaved rows, each gets its
            // own create call, and the drop is added to each new collection whose row has
            // ItemIncluded set.
            foreach (EditBrariVoCollection item in this.ItemCollections)
            {
                if (item.Id == -1)
                {
                    bool success = false;
                    Collection newCollection = null;

                    try
                    {
                        newCollection = await this._collectionsService.CreateCollection(item.CollectionName, item.IsPublic);
                        results.Add(true);
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                        results.Add(false);
                    }

                    // Adding the drop depends on a successful create, so a failed create records
                    // one false and skips the add.
                    if (success && item.ItemIncluded)
                    {
                        try
                        {
                            await this._collectionsService.AddItemToCollection(newCollection.id, slug);
                            results.Add(true);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex);
                            results.Add(false);
                        }
                    }
                    if (newCollection != null)
                        newCollection = null;
                }
            }

            // One false anywhere, for example one of three updates failing, produces a single
            // combined error message rather than one per request.
            if (results.Contains(false))
            {
                this._notify.ShowError(String.Empty, "Errors occurred while saving the changes in your collections :(");
            }

            // The reload discards local rows, including unsaved rows whose creation failed, and
            // its finally block clears IsProccesingCollections.
            await this.RetrieveCollections();
        }

        private async void DoReloadCollectionsCommand()
        {
            await this.RetrieveCollections();
        }

        /// <summary>
        /// Settings are read right after Manager.AuthorizeSlack returns, so a token stored during
        /// that call is applied through SlackToken before the channel list is requested.
        /// </summary>
        private void DoAuthorizeSlack()
        {
            this.Manager.AuthorizeSlack();

            if (!string.IsNullOrEmpty(this._settings.SlIntegrationToken))
            {
                this.SlackToken = this._settings.SlIntegrationToken;
            }

            this.DoPopulateSlackChannels();
        }

        /// <summary>
        /// A fresh empty collection replaces the old one before the request, so stale channels
        /// disappear while loading. Only channels the user has joined and that are not archived are
        /// listed, each name prefixed with #, and a null or failed response leaves the list empty.
        /// </summary>
        private async void DoPopulateSlackChannels()
        {
            if (String.IsNullOrEmpty(this.SlackToken))
                return;

            this.SlackChannels = new ObservableCollection<SlackChannel>();

            var response = await this._slackManager.GetChannelList();

            if (response != null && response.ok)
            {
                foreach (Channel slackchannel in response.channels)
                {
                    if (slackchannel.is_member && !slackchannel.is_archived)
                    {
                        SlackChannel channel = new SlackChannel();
                        channel.Name = "#" + slackchannel.name;
                        channel.Id = slackchannel.id;
                        this.SlackChannels.Add(channel);
                    }
                }
            }
        }

        /// <summary>
        /// The channel parameter is not used; sharing is enabled whenever a Slack token is present.
        /// </summary>
        public bool CanExecuteShareToSlack(string param)
        {
            return !String.IsNullOrEmpty(this.SlackToken);
        }

        /// <summary>
        /// Tracking is awaited before posting. The boolean from PostMessage decides between the
        /// success and the error notice, and the post carries the drop's Url together with
        /// SlackShareMessage.
        /// </summary>
        public async void DoShareToSlack(string idChannel)
        {
            await _tracking.ShareInSlack(CampaignMedium.Window);

            if (await this._slackManager.PostMessage(idChannel, this.SlackShareMessage, this.DropItem.Data.Url))
            {
                this._notify.ShowMessage(String.Empty, "Drop shared succesfully!", null, false);
            }
            else
            {
                this._notify.ShowError("Error", "An error occurred while trying to share the drop :(");
            }
        }

        /// <summary>
        /// Like the Slack flow, but the view model adopts the stored credentials and marks Trello
        /// as authorized only when both the token and the user id are in settings. Boards are
        /// requested either way, and DoPopulateTrelloBoards returns early if the credentials are
        /// missing.
        /// </summary>
        private void DoAuthorizeTrello()
        {
            this.Manager.AuthorizeTrello();
            if (!string.IsNullOrEmpty(this._settings.TlIntegrationToken) && !String.IsNullOrEmpty(this._settings.TlUid))
            {
                this.TrelloToken = this._settings.TlIntegrationToken;
                this.TrelloUserId = this._settings.TlUid;
                this.IsTrelloAuthorized = true;
            }

            this.DoPopulateTrelloBoards();
        }

        /// <summary>
        /// The empty collection clears the bound list during loading and is then replaced by
        /// whatever GetBoards returns, so a null result leaves TrelloBoards null.
        /// </summary>
        private async void DoPopulateTrelloBoards()
        {
            if (String.IsNullOrEmpty(this.TrelloToken) || String.IsNullOrEmpty(this.TrelloUserId))
                return;

            this.TrelloBoards = new ObservableCollection<TrelloBoard>();
            this.TrelloBoards = await this._trelloManager.GetBoards();
        }

        /// <summary>
        /// Lists are fetched for the board id given as the command parameter, with the same
        /// clear-then-replace step as the boards.
        /// </summary>
        private async void DoPopulateTrelloLists(string idBoard)
        {
            if (String.IsNullOrEmpty(this.TrelloToken) || String.IsNullOrEmpty(this.TrelloUserId))
                return;

            this.TrelloLists = new ObservableCollection<TrelloList>();
            this.TrelloLists = await this._trelloManager.GetLists(idBoard);
        }

        private bool CanExecutePostCardToTrello(string param)
        {
            return !String.IsNullOrEmpty(this.TrelloToken) && !String.IsNullOrEmpty(this.TrelloUserId);
        }

        /// <summary>
        /// Same flow as DoShareToSlack, using the card title and description fields and the list id
        /// given as the command parameter.
        /// </summary>
        private async void DoPostCardToTrello(string idList)
        {
            await _tracking.ShareInTrello(CampaignMedium.Window);

            if (await this._trelloManager.PostCard(idList, this.TrelloCardTitle, this.TrelloCardDescription, this.DropItem.Data.Url))
            {
                this._notify.ShowMessage(String.Empty, "Drop shared succesfully!", null, false);
            }
            else
            {
                this._notify.ShowError("Error", "An error occurred while trying to share the drop :(");
            }
        }

        /// <summary>
        /// Builds one snippet from the first format flag that is true: a div with a loader script
        /// for the web page format, an iframe with optional query flags, or plain HTML chosen by
        /// content kind. With a drop but no format flag set, EmbedCode keeps its previous value;
        /// with no drop it becomes empty.
        /// </summary>
        private void GenerateEmbedCode()
        {
            if (DropItem != null)
            {
                if (EmbedWebPage)
                {
                    // The optional notitle and nobranding attributes come before class, each
                    // followed by a space, so with both flags the tag opens as div notitle
                    // nobranding class.
                    EmbedCode = "<div " + (EmbedHideTitle ? "notitle " : String.Empty) + (EmbedHideBranding ? "nobranding " : String.Empty) +
                        "class=\"brarivo-embed\" data-slug=\"" + DropItem.Data.GetSlug() + "\"><a href=\"" + DropItem.Data.Url + "\">" + DropItem.Data.Name +
                        "</a><script async src=\"https://embed.cl.ly/embedded.gz.js\" charset=\"utf-8\"></script></div>";
                }
                else if (EmbedIframe)
                {
                    var queryString = String.Empty;

                    // The query string reflects the two flags. Both give
                    // "?nobranding=1&notitle=1", one gives that flag alone, and neither gives no
                    // query string.
                    if (EmbedHideTitle && EmbedHideBranding)
                    {
                        queryString = "?nobranding=1&notitle=1";
                    }
                    else if (EmbedHideTitle)
                    {
                        queryString = "?notitle=1";
                    }
                    else if (EmbedHideBranding)
                    {
                        queryString = "?nobranding=1";
                    }

                    // The iframe source is derived from the drop's Url by a text Replace that
                    // inserts the embed host, with the query string appended and a fixed size of
                    // 575 by 400.
                    EmbedCode = "<iframe src=\"" + DropItem.Data.Url.Replace("cl.ly", "embed.cl.ly") + queryString + "\" width=\"575\" height=\"400\" style=\"border:none\" frameborder=\"0\" allowtransparency=\"true\" allowfullscreen=\"true\"></iframe>";
                }
                else if (EmbedHTML)
                {
                    // Playable drops get a video tag and images an img linked to the drop page,
                    // both sized to the container width; anything else becomes a plain link
                    // labelled with the drop name.
                    if (DropItem.Data.IsPlayable)
                    {
                        EmbedCode = "<video src=\"" + DropItem.Data.ContentUrl + "\" controls style=\"display: block;height: auto;width: 100%;\">" + DropItem.Data.Name + "</video>";
                    }
                    else if (DropItem.Data.IsImage)
                    {
                        EmbedCode = "<a href=\"" + DropItem.Data.Url + "\" target=\"_blank\"><img src=\"" + DropItem.Data.ContentUrl + "\" style=\"display: block;height: auto;width: 100%;\"/></a>";
                    }
                    else
                    {
                        EmbedCode = "<a href=\"" + DropItem.Data.Url + "\" target=\"_blank\">" + DropItem.Data.Name + "</a>";
                    }
                }
            }
            else
            {
                EmbedCode = String.Empty;
            }
        }

        /// <summary>
        /// Copies whatever EmbedCode currently holds. The tracked option follows the same
        /// precedence as GenerateEmbedCode and falls back to html whenever neither of the first two
        /// flags is set.
        /// </summary>
        private void DoCopyEmbedCodeCommand()
        {
            _clipboard.SetClipboard(EmbedCode, true);

            var embedOption = String.Empty;

            if (EmbedWebPage)
                embedOption = "webpage";
            else if (EmbedIframe)
                embedOption = "iframe";
            else embedOption = "html";

            _tracking.EmbedCodeCopied(BrariVo.Common.UserInterface.Tracking.CampaignMedium.Window, EmbedHideTitle, EmbedHideBranding, embedOption);
            _notify.ShowMessage("Embed Code ", "The HTML code to embed the drop in your website is ready! :)", null, false);
        }

        /// <summary>
        /// Enabled only for a non-empty name that differs from OriginalName, so after a successful
        /// rename the command stays disabled until the text changes again.
        /// </summary>
        private bool CanExecuteRenameCommand()
        {
            if (!String.IsNullOrEmpty(DropName) && DropName != OriginalName)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends DropName plus the extension of the current file name, so renaming a.png to b gives
        /// b.png. On success OriginalName catches up and InvalidateRequerySuggested makes WPF query
        /// CanExecute again, which disables the command.
        /// </summary>
        private async void DoRenameCommand()
        {
            try
            {
                this.IsBusy = true;
                this.IsBusyMessage = "Renaming drop";
                await this._itemService.RenameAsync(this.DropItem.Data, this.DropName + Path.GetExtension(this.DropItem.Data.Name));
                this.OriginalName = this.DropName;
                CommandManager.InvalidateRequerySuggested();
                this._notify.ShowMessage(String.Empty, "Drop name changed", null, false);
                await _tracking.DropRenamed(CampaignMedium.Decoration);
            }
            catch (BrariVoInvalidDataException cia)
            {
                // Every known failure except SocketException puts OriginalName back into DropName;
                // the outdated-version and connection cases are shown to the user without being
                // logged.
                _logger.Error(cia, false);
                this._notify.ShowError(String.Empty, "Unable to rename drop");
                this.DropName = this.OriginalName;
            }
            catch (BrariVoOutdatedAppVersionException coa)
            {
                this._notify.ShowError("Error", coa.Message);
                this.DropName = this.OriginalName;
            }
            catch (BrariVoAccessDeniedException aa)
            {
                _logger.Error(aa, false);
                this._notify.ShowError(String.Empty, "Unable to rename drop");
                this.DropName = this.OriginalName;
            }
            catch (BrariVoNotFoundException na)
            {
                _logger.Error(na, false);
                this._notify.ShowError(String.Empty, "Unable to rename drop");
                this.DropName = this.OriginalName;
            }
            catch (BrariVoConnectionException)
            {
                this._notify.ShowError(String.Empty, "Unable to rename drop");
                this.DropName = this.OriginalName;
            }
            catch (SocketException se)
            {
                // A socket failure is shown through the notifier and DropName keeps the text the
                // user typed.
                _notify.ShowError(se);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Unable to execute rename command.", ex));
                this._notify.ShowError(String.Empty, "Unable to rename drop");
                this.DropName = this.OriginalName;
            }
            finally
            {
                // Clears the busy state on every path, including the SocketException branch.
                IsBusy = false;
            }
        }

        /// <summary>
        /// For an existing drop, save is enabled only when the board shows a change: at least one
        /// ShapeBox, a crop or a pixelation. For a new image any non-empty DropName enables it.
        /// While Board or its context is missing, the command stays disabled for an existing drop.
        /// </summary>
        private bool CanExecuteSaveCommand()
        {
            bool IsChanged = false;

            if (IsDropCreated)
            {
                if ((Board != null) && (Board.DrawingBoard.Context != null) && ((Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0) || Board.DrawingBoard.Context.IsMainImageCropped || Board.DrawingBoard.Context.IsMainImagePixelated))
                    IsChanged = true;
            }
            else if (!String.IsNullOrEmpty(DropName))
                IsChanged = true;

            return IsChanged;
        }

        private async void DoSaveCommand()
        {
            // When the drop already exists and the copy-link-on-save setting is checked, save
            // becomes the configured copy action and returns without uploading here; the copy
            // handlers run their own silent save when needed, and an unknown action does nothing.
            if (IsDropCreated && _settings.CopyLinkToClipboardType.IsChecked)
            {
                switch (this._settings.CopyLinkToClipboardType.Data)
                {
                    case DropReadyAction.DirectLink:
                        this.DoCopyDirectLinkCommand();
                        return;
                    case DropReadyAction.DownloadLink:
                        this.DoCopyDownloadLinkCommand();
                        return;
                    case DropReadyAction.Content:
                        this.DoCopyContentCommand();
                        return;
                    case DropReadyAction.WebPage:
                        this.DoCopyLinkCommand();
                        return;
                    default:
                        return;
                }
            }

            // Notifications here come from DIContainer, while the other handlers use the
            // service-locator _notify field.
            var _notification = this.DIContainer.Resolve<INotificationService>();

            try
            {
                this.IsBusy = true;
                this.IsBusyMessage = "Saving image";

                Image image = this.RenderImage();

                // A new image is uploaded as DropName plus .png; for an existing drop the name
                // argument is null.
                var result = await this._dropCreator.UploadImage(image, UploadSource.Content, this.DropItem, this.IsDropCreated ? null : this.DropName + ".png");

                // A null result ends the save silently, and finally still resets IsBusy.
                if (result == null)
                    return;

                // The clipboard write is awaited before the drop-added notice so that the notice
                // can report whether copying the link succeeded.
                bool IsClipboardSuccess = await this._clipboard.SetDropLink(result);
                _notification.DropAdded(result.Data, IsClipboardSuccess);

                // ReplaceDropItem waits for the window manager to know the new drop, then swaps
                // DropItem and reloads collections; UpdateWindowReference then updates this
                // window's identifier, and only after that is closing requested.
                await this.ReplaceDropItem(result);

                this.UpdateWindowReference(result);

                this.CloseRequested?.Invoke(this, new EventArgs());

                // The tracked flag repeats the edit test from CanExecuteSaveCommand and is
                // computed after CloseRequested has been raised.
                await _tracking.AnnotateSave(CampaignMedium.Decoration, Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0 || Board.DrawingBoard.Context.IsMainImageCropped || Board.DrawingBoard.Context.IsMainImagePixelated);

                CommandManager.InvalidateRequerySuggested();

                // Set last, so later saves in this window take the existing-drop path.
                this.IsDropCreated = true;
            }
            catch (Exception ex)
            {
                // Any failure is logged wrapped in an annotation exception and reported both as a
                // message and through Error().
                this.DIContainer.Resolve<ILogger>().Error(new BrariVoAnnotationException("Unable to execute save command.", ex));
                _notification.ShowError("Error", "Unable to save the changes :(");
                _notification.Error();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void DoSaveBeforeContinueCommand()
        {
            await this.DoSilentSaveCommand();
        }

        /// <summary>
        /// Save used by the shortcuts, the copy commands and save-before-continue. It always sends
        /// DropName plus .png, keeps a clone of the render for content copying, skips the clipboard
        /// link and drop-added notice, and does not raise CloseRequested. It catches every
        /// exception, so callers continue after a failed save.
        /// </summary>
        public async Task DoSilentSaveCommand()
        {
            try
            {
                this.IsBusy = true;
                this.IsBusyMessage = "Saving image";

                Image image = this.RenderImage();

                // The clone is taken before the upload, so clipboardImage is updated even when the
                // upload later returns null or throws.
                this.clipboardImage = (Image)image.Clone();

                var result = await this._dropCreator.UploadImage(image, UploadSource.Content, this.DropItem, this.DropName + ".png");

                // There is no finally block here, so each exit path clears IsBusy itself.
                if (result == null)
                {
                    this.IsBusy = false;
                    return;
                }

                await this.ReplaceDropItem(result);

                this.UpdateWindowReference(result);

                // Tracked with the keyboard-shortcut medium, which separates it from the window
                // save in DoSaveCommand.
                await _tracking.AnnotateSave(CampaignMedium.KeyboardShortcut, Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0 || Board.DrawingBoard.Context.IsMainImageCropped || Board.DrawingBoard.Context.IsMainImagePixelated);

                CommandManager.InvalidateRequerySuggested();

                this.IsDropCreated = true;
                this.IsBusy = false;
            }
            catch (Exception ex)
            {
                var notification = this.DIContainer.Resolve<INotificationService>();
                this.DIContainer.Resolve<ILogger>().Error(new BrariVoAnnotationException("Unable to execute silent save command.", ex));
                notification.ShowError("Error", "Unable to save the changes :(");
                notification.Error();
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Produces the bitmap that gets uploaded or saved to disk, with the annotations drawn over
        /// the image.
        /// </summary>
        public Image RenderImage()
        {
            // Zooms out by 0.1 until the scroll box shows no horizontal or vertical offset, so the
            // whole image is in view before rendering. From Current 1.0 this applies 0.9, 0.8 and
            // so on, and ApplyScale pushes each new value to the view before the offsets are read
            // again.
            while (this.Board.ScrollBox.ContentHorizontalOffset > 0 || this.Board.ScrollBox.ContentVerticalOffset > 0)
            {
                this.DrawingBoardVM.Scale.Current -= 0.1;
                this.Board.ApplyScale(this.DrawingBoardVM.Scale.Current);
            }

            // The board's parts are packed into an AnnotatingContext for BoardSaver. The cast
            // requires the board's scale to be the concrete ScaleService type; any other
            // implementation throws InvalidCastException.
            var context = new AnnotatingContext(
                this.Board.ViewModel.DIContainer,
                this.Board.ShapeContainer,
                this.Board.DrawingBoard,
                this.Board.MainImage,
                (ScaleService)this.Board.ViewModel.Scale,
                this.DrawingBoardVM.StyleService);

            var bs = new BoardSaver();
            return bs.GetBitmap(context);
        }

        /// <summary>
        /// Runs on every annotation change but completes the coachmark only while it is armed and
        /// at least one ArrowShape is on the board; disarming first keeps completion from being
        /// tracked twice.
        /// </summary>
        private void History_AnnotationsChanged(object sender, EventArgs e)
        {
            if (this.coachmarkActive && this.Board.ShapeContainer.Children.OfType<ArrowShape>().Count() > 0)
            {
                this.coachmarkActive = false;
                this.DoCompleteAnnotationsCoachmarkCommand();
            }
        }

        /// <summary>
        /// Polls the window manager every 500 ms, up to 20 times, about 10 seconds, for the drop
        /// with the uploaded id. If it appears it becomes DropItem, which reruns the privacy and
        /// security refresh, and collections are reloaded; if not, the old DropItem stays.
        /// </summary>
        private async Task ReplaceDropItem(DropItem result)
        {
            var attemps = 0;
            DropItem link = null;

            while (attemps < 20 && link == null)
            {
                await this.PutTaskDelay(500);
                link = this.Manager.GetDropItemById(result.Data.Id);
                attemps++;
            }

            if (link != null)
            {
                this.DropItem = link;
                await this.RetrieveCollections();
            }
        }

        /// <summary>
        /// rc captures the identifier before it is overwritten with the new id, and that earlier
        /// value is what Manager.UpdateWindowReference receives.
        /// </summary>
        private void UpdateWindowReference(DropItem result)
        {
            var rc = this.DropIdentifier.ToString();
            this.DropIdentifier = result.Data.Id.ToString();
            this.Manager.UpdateWindowReference(rc);
        }

        private async Task PutTaskDelay(int waitTime)
        {
            await Task.Delay(waitTime);
        }

        /// <summary>
        /// For image content the notification setting is switched off around the silent save and
        /// restored afterwards, so the save adds no notices of its own, and the window is asked to
        /// close before the copy. A new drop or one with visible edits is uploaded first; otherwise
        /// the existing drop's address is copied as is.
        /// </summary>
        private async void DoCopyLinkCommand()
        {
            try
            {
                if (this.Content == ContentType.Image)
                {
                    var _configNotify = this._settings.IsShowNotificationsEnabled;
                    this._settings.IsShowNotificationsEnabled = false;

                    // Saving is needed when the drop does not exist yet or the board shows shapes,
                    // a crop or a pixelation, the same change test CanExecuteSaveCommand applies
                    // to existing drops.
                    if (!IsDropCreated || ((Board != null) && (Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0 || Board.DrawingBoard.Context.IsMainImageCropped || Board.DrawingBoard.Context.IsMainImagePixelated)))
                        await this.DoSilentSaveCommand();

                    this.CloseRequested?.Invoke(this, new EventArgs());

                    this._settings.IsShowNotificationsEnabled = _configNotify;
                }

                await _tracking.ItemCopied(CampaignMedium.Hotkey, ContentCopyType.WebPage);
                // The selector picks which address of the drop is copied: Url here, ContentUrl and
                // DownloadUrl in the two sibling commands.
                this.CopyToClipboard(this.DropItem, (d) => d.Url);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoClipboardException("Unable to copy link.", ex));
                this._notify.ShowError(String.Empty, "Unable to copy link");
                return;
            }
        }

        /// <summary>
        /// Same flow as DoCopyLinkCommand, differing only in the tracked copy type, the address
        /// copied and the error text.
        /// </summary>
        private async void DoCopyDirectLinkCommand()
        {
            try
            {
                if (this.Content == ContentType.Image)
                {
                    var _configNotify = this._settings.IsShowNotificationsEnabled;
                    this._settings.IsShowNotificationsEnabled = false;

                    if (!IsDropCreated || ((Board != null) && (Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0 || Board.DrawingBoard.Context.IsMainImageCropped || Board.DrawingBoard.Context.IsMainImagePixelated)))
                        await this.DoSilentSaveCommand();

                    this.CloseRequested?.Invoke(this, new EventArgs());

                    this._settings.IsShowNotificationsEnabled = _configNotify;
                }
                
                await _tracking.ItemCopied(CampaignMedium.Hotkey, ContentCopyType.Content);
                this.CopyToClipboard(this.DropItem, (d) => d.ContentUrl);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoClipboardException("Unable to copy link.", ex));
                this._notify.ShowError(String.Empty, "Unable to copy direct link");
                return;
            }
        }

        /// <summary>
        /// Same flow as DoCopyLinkCommand, copying the download address.
        /// </summary>
        private async void DoCopyDownloadLinkCommand()
        {
            try
            {
                if (this.Content == ContentType.Image)
                {
                    var _configNotify = this._settings.IsShowNotificationsEnabled;
                    this._settings.IsShowNotificationsEnabled = false;

                    if (!IsDropCreated || ((Board != null) && (Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0 || Board.DrawingBoard.Context.IsMainImageCropped || Board.DrawingBoard.Context.IsMainImagePixelated)))
                        await this.DoSilentSaveCommand();

                    this.CloseRequested?.Invoke(this, new EventArgs());

                    this._settings.IsShowNotificationsEnabled = _configNotify;
                }

                await _tracking.ItemCopied(CampaignMedium.Hotkey, ContentCopyType.Download);
                this.CopyToClipboard(this.DropItem, (d) => d.DownloadUrl);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoClipboardException("Unable to copy link.", ex));
                this._notify.ShowError(String.Empty, "Unable to copy download link");
                return;
            }
        }

        /// <summary>
        /// Unlike the link commands, its save test does not look at Content. GIF drops are copied
        /// from the drop itself; other drops are copied from clipboardImage, so there is only
        /// something to copy after a silent save has rendered an image in this window.
        /// </summary>
        private async void DoCopyContentCommand()
        {
            if (!IsDropCreated || ((Board != null) && (Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0 || Board.DrawingBoard.Context.IsMainImageCropped || Board.DrawingBoard.Context.IsMainImagePixelated)))
            {
                var _configNotify = this._settings.IsShowNotificationsEnabled;
                this._settings.IsShowNotificationsEnabled = false;

                await this.DoSilentSaveCommand();

                this.CloseRequested?.Invoke(this, new EventArgs());

                this._settings.IsShowNotificationsEnabled = _configNotify;
            }

            await _tracking.ItemCopied(CampaignMedium.Hotkey, ContentCopyType.Image);

            if (this.DropItem.Data.IsGif)
            {
                this._clipboard.SetClipboardFromGif(this.DropItem);
                this._notify.ShowMessage(String.Empty, "Gif content is ready", null, false);
            }
            else if (this.clipboardImage != null)
            {
                this._clipboard.SetClipboardFromImage(this.clipboardImage);
                this._notify.ShowMessage(String.Empty, "Image content is ready", null, false);
            }
        }

        /// <summary>
        /// The file name is DropName plus .png, else the drop's own name, else a name built by
        /// PluginResult.AppendTimeToName from Image plus .png. The image is a fresh render of the
        /// board, so annotations are included.
        /// </summary>
        private async void DoSaveToDiskCommand()
        {
            await _tracking.FileDownloaded(CampaignMedium.Decoration);

            var filename = string.Empty;

            if (String.IsNullOrEmpty(DropName))
            {
                if (DropItem == null)
                    filename = PluginResult.AppendTimeToName("Image") + ".png";
                else
                    filename = DropItem.Data.Name;
            }
            else
                filename = DropName + ".png";

            this.Manager.SaveImageToDisk(filename, RenderImage());
        }

        /// <summary>
        /// Files and videos are downloaded from the drop by the window manager rather than
        /// rendered.
        /// </summary>
        private async void DoSaveFileToDiskCommand()
        {
            await _tracking.FileDownloaded(CampaignMedium.Decoration);
            this.Manager.DownloadFile(this.DropItem);
        }

        /// <summary>
        /// With saveFirst true the annotations are uploaded before comments open, so the comments
        /// view gets the replaced DropItem. A failed save is caught inside DoSilentSaveCommand and
        /// does not stop comments from opening.
        /// </summary>
        private async void DoViewCommentsCommandAsync(bool saveFirst)
        {
            try
            {
                if (saveFirst)
                    await this.DoSilentSaveCommand();

                await this._tracking.ModalCommentsOpened(CampaignMedium.ContextMenu);
                this.Manager.Comments(this.DropItem);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Unable to execute view comments command.", ex));
                this._notify.ShowError(String.Empty, "Unable to view comments");
            }
        }

        /// <summary>
        /// Opens the drop page with the session token, and only when the drop has a non-empty Url.
        /// </summary>
        private async void DoOpenInBrowserCommand(bool saveFirst)
        {
            if (saveFirst)
                await this.DoSilentSaveCommand();

            if (this.DropItem != null && this.DropItem.Data != null && !string.IsNullOrEmpty(this.DropItem.Data.Url))
            {
                await _tracking.FileOpenedInBrowser(CampaignMedium.ContextMenu);
                this._clientBrowser.OpenWithToken(this.DropItem.Data.Url);
            }
        }

        /// <summary>
        /// Manager.SecureDrop is called synchronously, and the security label is refreshed after it
        /// returns, picking up changes made during that call.
        /// </summary>
        private async void DoSecureDropCommand()
        {
            await _tracking.DropSecurityAndPrivacyOpened(CampaignMedium.Window);
            this.Manager.SecureDrop(this.DropItem);
            this.UpdateSecurityOption();
        }

        private async void DoCancelCommand()
        {
            await _tracking.AnnotateCancel(CampaignMedium.Window);
        }

        /// <summary>
        /// Keyboard dispatch for the whole window, ignored while busy. For images, Escape closes
        /// every side panel and the coachmark, Ctrl+C copies the download link, Ctrl+S saves if
        /// needed and copies the page link, Alt+C, Alt+O and Alt+D copy the direct link, open the
        /// browser and save to disk, and Shift+C copies content. Files and videos get only Ctrl+C
        /// and the Alt shortcuts.
        /// </summary>
        internal async void WindowKeyUp(object sender, KeyEventArgs e)
        {
            if (this.IsBusy)
                return;

            if (this.Content == ContentType.Image)
            {
                if (e.Key == Key.Escape)
                {
                    this.IsSlackPanelOpen = false;
                    this.IsTrelloPanelOpen = false;
                    this.IsEmbedCodePanelOpen = false;
                    this.IsCollectionsPanelOpen = false;

                    if (this.IsAnnotationsCoachmarkDisplayed)
                        this.IsAnnotationsCoachmarkDisplayed = false;
                }

                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    if (e.Key == Key.C)
                        this.DoCopyDownloadLinkCommand();

                    if (e.Key == Key.S)
                    {
                        // This test checks only for shapes; DoCopyLinkCommand then applies its own
                        // test, which also counts crops and pixelation.
                        if (!IsDropCreated || (Board != null && Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0))
                            await this.DoSilentSaveCommand();

                        this.DoCopyLinkCommand();
                    }
                }

                // Alt combinations are read from SystemKey because WPF reports Alt-modified keys
                // as Key.System. This chain is separate from the Ctrl check above, so a Ctrl
                // shortcut held without Alt or Shift also reaches the last branch and the drawing
                // board.
                if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                {
                    if (e.SystemKey == Key.C)
                        this.DoCopyDirectLinkCommand();

                    if (e.SystemKey == Key.O)
                        this.DoOpenInBrowserCommand(!this.IsDropCreated || (Board != null && Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0) ? true : false);

                    if (e.SystemKey == Key.D)
                    {
                        if (!IsDropCreated || (Board != null && Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0))
                            await this.DoSilentSaveCommand();

                        this.DoSaveToDiskCommand();
                    }
                }
                else if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    // While the text tool is selected, Shift+C does not trigger a copy, so a
                    // capital C can be typed into a text annotation.
                    if (e.Key == Key.C && this.DrawingBoardVM.ToolbarVM.ToolsVM.SelectedTool.Key != ToolKey.Text)
                        this.DoCopyContentCommand();
                }
                else if (!this.IgnoreKeyboardEvents && !this.IsEditingDropName)
                {
                    // Remaining keys go to the drawing board unless a collection or the drop name
                    // is being edited.
                    DrawingBoardVM.HandleKeyUp(e);
                }
            }
            else
            {
                if (this.Content == ContentType.File || this.Content == ContentType.Video)
                {
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        if (e.Key == Key.C)
                            this.DoCopyDownloadLinkCommand();
                    }
                    else if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                    {
                        if (e.SystemKey == Key.C)
                            this.DoCopyDirectLinkCommand();

                        // For files and videos, opening in the browser never saves first.
                        if (e.SystemKey == Key.O)
                            this.DoOpenInBrowserCommand(false);

                        if (e.SystemKey == Key.D)
                            this.DoSaveFileToDiskCommand();
                    }
                }
            }
        }

        /// <summary>
        /// The three overloads funnel into one calculation; a null image source stops the chain
        /// before any division.
        /// </summary>
        public void AutoFit(System.Windows.Size windowSize)
        {
            AutoFit(windowSize, DrawingBoardVM.MainImage);
        }

        public void AutoFit(System.Windows.Size windowSize, System.Windows.Media.ImageSource bitmap)
        {
            if (bitmap == null) return;
            AutoFit(windowSize, bitmap.Width, bitmap.Height);
        }

        /// <summary>
        /// Allows 60 pixels across and 160 down for the window chrome, takes the smaller ratio so
        /// the whole image fits, and caps it at the scale maximum. For an 880 by 590 window and a
        /// 400 by 300 image, 820/400 gives 2.05 and 430/300 about 1.43, so the fit is 1.43, then
        /// capped at 0.9 if InitializeWindowSize lowered Maximum.
        /// </summary>
        public void AutoFit(System.Windows.Size windowSize, double imageWidth, double imageHeight)
        {
            var scaleX = (windowSize.Width - 60) / imageWidth;
            var scaleY = (windowSize.Height - 160) / imageHeight;

            var scale = Math.Min(scaleX, scaleY);

            if (scale > _scaleService.Maximum)
            {
                scale = _scaleService.Maximum;
            }

            _scaleService.Current = scale;
        }

        /// <summary>
        /// Converts a GDI+ Bitmap through an HBITMAP. GetHbitmap allocates a GDI object that the
        /// caller must release, so the finally block frees it with DeleteObject on every path; a
        /// Win32Exception during conversion returns null.
        /// </summary>
        public static BitmapSource ToBitmapSource(Bitmap source)
        {
            BitmapSource bitSrc = null;
            var hBitmap = source.GetHbitmap();
            try
            {
                bitSrc = Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap,
                        IntPtr.Zero,
                        Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Win32Exception)
            {
                bitSrc = null;
            }
            finally
            {
                NativeMethods.DeleteObject(hBitmap);
            }

            return bitSrc;
        }

        /// <summary>
        /// Reads DropItem.Data whenever IsDropCreated is true, so it relies on the drop being set
        /// whenever that flag is on.
        /// </summary>
        private void SetPrivacyVisibilityButtons()
        {
            if (this.IsDropCreated)
            {
                this.IsShortenLinkVisible = this.DropItem.Data.Private;
                this.IsLenghtenLinkVisible = !this.DropItem.Data.Private;
            }
            else
            {
                this.IsLenghtenLinkVisible = false;
                this.IsShortenLinkVisible = false;
            }
        }

        /// <summary>
        /// Copies the address chosen by the selector. A null item or an empty address does nothing,
        /// and the notice reports whether the clipboard write succeeded.
        /// </summary>
        private async Task CopyToClipboard(DropItem item, Func<ZalbeVo.BrariVoItem, string> action)
        {
            if (item == null)
                return;

            var link = action(item.Data);

            if (!String.IsNullOrEmpty(link))
            {
                bool copyResult = await this._clipboard.SetClipboard(link, true);
                this._notify.LinkCopied(item.Data, copyResult);
            }
        }

        /// <summary>
        /// Image launches record both an annotate-start and a viewer-launch event, Video reads
        /// DropItem to tell a GIF from a video, and any other value records nothing.
        /// </summary>
        private void DoViewerLaunchedTrackingCommand()
        {
            switch (this.Content)
            {
                case ContentType.Image:
                    this._tracking.AnnotateStarted(CampaignMedium.KeyboardShortcut);
                    this._tracking.ViewerLaunched(CampaignMedium.Viewer, "image");
                    break;
                case ContentType.Video:
                    this._tracking.ViewerLaunched(CampaignMedium.Viewer, this.DropItem.Data.IsGif ? "gif" : "video");
                    break;
                case ContentType.File:
                    this._tracking.ViewerLaunched(CampaignMedium.Viewer, "file");
                    break;
            }
        }

        private void DoVideoPlayTrackingCommand()
        {
            this._tracking.VideoPlayed(CampaignMedium.Viewer);
        }

        private void DoCollectionsOpenedTrackingCommand()
        {
            _tracking.CollectionsOpened(CampaignMedium.Window);
        }

        private void DoCollectionSelectedTrackingCommand(bool selected)
        {
            _tracking.CollectionSelected(CampaignMedium.CollectionsPanel, selected);
        }
        #endregion

        #region UpdateSecurity

        /// <summary>
        /// Only Pro users with an existing drop query the server; everyone else gets the default
        /// label. The factory turns each server option into a DropRestriction, and the title of the
        /// one whose Id equals CurrentOption becomes the label. Known service errors and any other
        /// exception fall back to the default label, while a socket error is shown to the user and
        /// leaves the previous label in place.
        /// </summary>
        private async void UpdateSecurityOption()
        {
            if (this.IsProUser && this.IsDropCreated)
            {
                try
                {
                    var security = await this._securityService.GetSecurity(this.DropItem);
                    var restrictionFactory = new DropRestrictionFactory();
                    var availableOptions = new ObservableCollection<DropRestriction>();

                    foreach (var option in security.Options)
                    {
                        var restriction = restrictionFactory.Get(option, security);
                        // IsDirty is cleared so each freshly built option starts out unmodified.
                        restriction.IsDirty = false;
                        availableOptions.Add(restriction);
                    }

                    var optionId = security.CurrentOption;
                    var currentOption = availableOptions.FirstOrDefault(x => { return x.Id == optionId; });

                    // If no option matches CurrentOption, reading Title throws, and the general
                    // catch below logs it and sets the default label.
                    CurrentDropSecurityMode = currentOption.Title;
                }
                catch (BrariVoInvalidDataException cia)
                {
                    _logger.Error(cia, false);
                    CurrentDropSecurityMode = "Anyone with the link";
                }
                catch (BrariVoAccessDeniedException aa)
                {
                    _logger.Error(aa, false);
                    CurrentDropSecurityMode = "Anyone with the link";
                }
                catch (BrariVoNotFoundException na)
                {
                    _logger.Error(na, false);
                    CurrentDropSecurityMode = "Anyone with the link";
                }
                catch (BrariVoConnectionException)
                {
                    CurrentDropSecurityMode = "Anyone with the link";
                }
                catch (SocketException se)
                {
                    _notify.ShowError(se);
                }
                catch (Exception ex)
                {
                    this._logger.Error(new BrariVoSecurityException("Error updating drop security", ex));
                    CurrentDropSecurityMode = "Anyone with the link";
                }
            }
            else
            {
                CurrentDropSecurityMode = "Anyone with the link";
            }
        }

        #endregion
    }
}

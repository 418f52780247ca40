/*
 * Drives the window that shows one drop: an image on an annotation board, a video or another file,
 * together with the actions around it. Services are pulled from the service locator while the
 * object is being built. CreateCommands wires every bindable command and loads the stored Slack
 * and Trello credentials, and Initialize resolves the drawing board view model and scale service
 * that the image paths need. Image content arrives through InitializeImage, which loads the
 * picture, sizes and centres the window and picks a stroke thickness. Saving renders the board,
 * uploads it, waits for the manager to report the new drop, and then swaps DropItem and the window
 * key; copy, privacy, comment and browser commands can run this silent save first.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Net.Cache;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using BrariVo.Annotate.Services;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Styles;
using BrariVo.Annotate.Utilities;
using BrariVo.Annotate.Views;
using BrariVo.Common;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Data.Integrations;
using BrariVo.Common.Win32;
using BrariVo.Data.Services;

using ZalbeVo;

using GalaSoft.MvvmLight.CommandWpf;

using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;

using Uploadinator;

namespace BrariVo.Annotate.ViewModels
{
    /// <summary>
    /// View model behind the drop window; the view binds to the properties and commands below, and
    /// the hosting code assigns Manager, Board, DropIdentifier and the content before the user acts
    /// on them.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        #region Services

        /// <summary>
        /// Each service is fetched from ServiceLocator.Current in a field initializer, so the
        /// locator must be configured before this view model is constructed, and a missing
        /// registration fails construction rather than the first command that uses it.
        /// </summary>
        ITrackingService _tracking = ServiceLocator.Current.GetInstance<ITrackingService>();
        ICommonServices _commonServices = ServiceLocator.Current.GetInstance<ICommonServices>();
        INotificationService _notify = ServiceLocator.Current.GetInstance<INotificationService>();
        IClipboard _clipboard = ServiceLocator.Current.GetInstance<IClipboard>();
        ILogger _logger = ServiceLocator.Current.GetInstance<ILogger>();
        IBrariVoNavigator _clientBrowser = ServiceLocator.Current.GetInstance<IBrariVoNavigator>();
        ISessionManager _sessionManager = ServiceLocator.Current.GetInstance<ISessionManager>();
        IDropCreator _dropCreator = ServiceLocator.Current.GetInstance<IDropCreator>();
        ISettingsProvider _settings = ServiceLocator.Current.GetInstance<ISettingsProvider>();
        IConstants _constants = ServiceLocator.Current.GetInstance<IConstants>();
        /// <summary>
        /// These four are resolved by concrete type; the Slack and Trello services also carry the
        /// user tokens that the SlackToken, TrelloToken and TrelloUserId setters push into them.
        /// </summary>
        ItemService _itemService = ServiceLocator.Current.GetInstance<ItemService>();
        CollectionService _collectionManager = ServiceLocator.Current.GetInstance<CollectionService>();
        SlackService _slackManager = ServiceLocator.Current.GetInstance<SlackService>();
        TrelloService _trelloManager = ServiceLocator.Current.GetInstance<TrelloService>();
        #endregion

        #region Properties

        /// <summary>
        /// Window manager assigned by the host; ReplaceDropItem, UpdateWindowReference and both
        /// authorize commands call it, so it must be set before any save or authorize command runs.
        /// </summary>
        public IWindowManager Manager { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Null until Initialize runs; InitializeWindowSize and AutoFit write its Current scale.
        /// </summary>
        IScaleService _scaleService;

        #endregion

        #region Content


        /// <summary>
        /// Raised by DoDeleteCommand from its finally block, so the listener closes the window
        /// after every delete attempt, whether it succeeded, failed or found no drop item.
        /// </summary>
        public event EventHandler CloseRequested;

        #endregion

        #region Content

        private const string Content_Property = "Content";
        private ContentType _Content;
        /// <summary>
        /// The content kind picks which panel the view shows and which kind of viewer launch is
        /// reported.
        /// </summary>
        public ContentType Content
        {
            get
            {
                return _Content;
            }
            set
            {
                this.Set<ContentType>(Content_Property, ref _Content, value);

                // Only the flag for the new kind is set to true; the other two are not cleared
                // here, so on a second assignment the earlier panel flag stays on.
                switch (value)
                {
                    case ContentType.Image:
                        AnnotationsVisible = true;

                        break;
                    case ContentType.Video:
                        MediaPlaybackVisible = true;
                        break;
                    case ContentType.File:
                        OtherContentVisible = true;
                        break;
                }

                // For video content this reads DropItem.Data.IsGif, so DropItem must be assigned
                // before Content is set to Video.
                DoViewerLaunchedTrackingCommand();
            }
        }
        #endregion

        #region AnnotationsVisible

        private const string AnnotationsVisible_Property = "AnnotationsVisible";
        private bool _AnnotationsVisible;
        /// <summary>
        /// Visibility of the annotation board, turned on by the Content setter for images.
        /// </summary>
        public bool AnnotationsVisible
        {
            get
            {
                return _AnnotationsVisible;
            }
            set
            {
                this.Set<bool>(AnnotationsVisible_Property, ref _AnnotationsVisible, value);
            }
        }
        #endregion

        #region MediaPlaybackVisible

        private const string MediaPlaybackVisible_Property = "MediaPlaybackVisible";
        private bool _MediaPlaybackVisible;
        public bool MediaPlaybackVisible
        {
            get
            {
                return _MediaPlaybackVisible;
            }
            set
            {
                this.Set<bool>(MediaPlaybackVisible_Property, ref _MediaPlaybackVisible, value);
            }
        }
        #endregion

        #region OtherContentVisible

        private const string OtherContentVisible_Property = "OtherContentVisible";
        private bool _OtherContentVisible;
        public bool OtherContentVisible
        {
            get
            {
                return _OtherContentVisible;
            }
            set
            {
                this.Set<bool>(OtherContentVisible_Property, ref _OtherContentVisible, value);
            }
        }
        #endregion

        #region DrawingBoardVM

        private const string DrawingBoardVM_Property = "DrawingBoardVM";
        private AnnotateBoardViewModel _DrawingBoardVM;
        /// <summary>
        /// Resolved in Initialize; it holds the main image, scale, style service and toolbar that
        /// image loading, rendering and key handling use.
        /// </summary>
        public AnnotateBoardViewModel DrawingBoardVM
        {
            get
            {
                return _DrawingBoardVM;
            }
            set
            {
                this.Set<AnnotateBoardViewModel>(DrawingBoardVM_Property, ref _DrawingBoardVM, value);
            }
        }
        #endregion

        #region Board
        private const string Board_Property = "Board";
        private AnnotateBoardView _Board;
        /// <summary>
        /// The board view whose scroll box, shapes and image RenderImage captures;
        /// CanExecuteSaveCommand also counts its ShapeBox children, and it returns false for an
        /// existing drop while this is null.
        /// </summary>
        public AnnotateBoardView Board
        {
            get
            {
                return _Board;
            }
            set
            {
                this.Set<AnnotateBoardView>(Board_Property, ref _Board, value);
            }
        }
        #endregion

        #region DropItem

        private const string DropItem_Property = "DropItem";
        private DropItem _DropItem;
        /// <summary>
        /// The drop shown and edited in this window; saves replace it, and privacy changes modify
        /// its Data in place.
        /// </summary>
        public DropItem DropItem
        {
            get
            {
                return _DropItem;
            }
            set
            {
                this.Set<DropItem>(DropItem_Property, ref _DropItem, value);

                // Assigning a drop marks it as already uploaded; assigning null leaves
                // IsDropCreated as it was, so this setter only moves the flag from false to true.
                if (value != null)
                {
                    IsDropCreated = true;
                }

                // When IsDropCreated is true this reads DropItem.Data.Private, so a drop assigned
                // at that point needs its Data filled in.
                SetPrivacyVisibilityButtons();
            }
        }

        #endregion

        #region IsDropCreated

        private const string IsDropCreated_Property = "IsDropCreated";
        bool _IsDropCreated;
        /// <summary>
        /// Separates a drop that exists on the server from a fresh capture; it decides whether
        /// saving renames and overwrites or uploads under a new name, and whether the privacy
        /// buttons appear.
        /// </summary>
        public bool IsDropCreated
        {
            get
            {
                return _IsDropCreated;
            }
            set
            {
                this.Set<bool>(IsDropCreated_Property, ref _IsDropCreated, value);
            }
        }

        #endregion

        #region DropIdentifier

        private const string DropIdentifier_Property = "DropIdentifier";
        string _DropIdentifier;
        /// <summary>
        /// Key under which the manager knows this window; UpdateWindowReference calls ToString on
        /// it, so it must be non-null before any save, and each save replaces it with the new drop
        /// id.
        /// </summary>
        public string DropIdentifier
        {
            get
            {
                return _DropIdentifier;
            }
            set
            {
                this.Set<string>(DropIdentifier_Property, ref _DropIdentifier, value);
            }
        }
        #endregion

        #region OriginalName

        private const string OriginalName_Property = "OriginalName";
        string _OriginalName;
        /// <summary>
        /// Last name known to be on the server; it is compared with DropName to enable rename and
        /// save and to decide whether save-as-new adds a copy suffix.
        /// </summary>
        public string OriginalName
        {
            get
            {
                return _OriginalName;
            }
            set
            {
                this.Set<string>(OriginalName_Property, ref _OriginalName, value);
            }
        }

        #endregion

        #region DropName

        private const string DropName_Property = "DropName";
        string _DropName;
        /// <summary>
        /// Editable name bound to the view; the rename and save paths append an extension to it.
        /// </summary>
        public string DropName
        {
            get
            {
                return _DropName;
            }
            set
            {
                this.Set<string>(DropName_Property, ref _DropName, value);
            }
        }

        #endregion

        #region CanAddComment

        private const string CanAddComment_Property = "CanAddComment";
        bool _CanAddComment;
        /// <summary>
        /// Taken from the account abilities in CreateCommands.
        /// </summary>
        public bool CanAddComment
        {
            get
            {
                return _CanAddComment;
            }
            set
            {
                this.Set<bool>(CanAddComment_Property, ref _CanAddComment, value);
            }
        }

        #endregion

        #region CanRestrict

        private const string CanRestrict_Property = "CanRestrict";
        bool _CanRestrict;
        public bool CanRestrict
        {
            get
            {
                return _CanRestrict;
            }
            set
            {
                this.Set<bool>(CanRestrict_Property, ref _CanRestrict, value);
            }
        }

        #endregion

        #region IsBusy

        private const string IsBusy_Property = "IsBusy";
        bool _IsBusy;
        /// <summary>
        /// Drives the busy overlay; each long command sets it with a matching IsBusyMessage and
        /// clears it on success and on failure, and LoadImage clears it after a successful load.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _IsBusy;
            }
            set
            {
                this.Set<bool>(IsBusy_Property, ref _IsBusy, value);
            }
        }
        #endregion

        #region IsBusyMessage

        private const string IsBusyMessage_Property = "IsBusyMessage";
        string _IsBusyMessage;
        public string IsBusyMessage
        {
            get
            {
                return _IsBusyMessage;
            }
            set
            {
                this.Set<string>(IsBusyMessage_Property, ref _IsBusyMessage, value);
            }
        }
        #endregion

        #region IgnoreKeyboardEvents

        private const string IgnoreKeyboardEvents_Property = "IgnoreKeyboardEvents";
        bool _IgnoreKeyboardEvents;
        /// <summary>
        /// While true, WindowKeyUp stops forwarding keys to the drawing board, so typing a
        /// collection name does not fire board shortcuts; the add and edit collection commands set
        /// it, and accept and cancel clear it.
        /// </summary>
        public bool IgnoreKeyboardEvents
        {
            get
            {
                return _IgnoreKeyboardEvents;
            }
            set
            {
                this.Set<bool>(IgnoreKeyboardEvents_Property, ref _IgnoreKeyboardEvents, value);
            }
        }

        #endregion


        #region IsShortenLinkVisible

        private const string IsShortenLinkVisible_Property = "IsShortenLinkVisible";
        bool _IsShortenLinkVisible;
        /// <summary>
        /// Set by SetPrivacyVisibilityButtons: true when the created drop is private;
        /// IsLenghtenLinkVisible is its opposite for created drops, and both are false before a
        /// drop exists.
        /// </summary>
        public bool IsShortenLinkVisible
        {
            get
            {
                return _IsShortenLinkVisible;
            }
            set
            {
                this.Set<bool>(IsShortenLinkVisible_Property, ref _IsShortenLinkVisible, value);
            }
        }
        #endregion

        #region IsLenghtenLinkVisible

        private const string IsLenghtenLinkVisible_Property = "IsLenghtenLinkVisible";
        bool _IsLenghtenLinkVisible;
        public bool IsLenghtenLinkVisible
        {
            get
            {
                return _IsLenghtenLinkVisible;
            }
            set
            {
                this.Set<bool>(IsLenghtenLinkVisible_Property, ref _IsLenghtenLinkVisible, value);
            }
        }
        #endregion

        #region Commands


        #region InitializeImage

        private const string InitializeImage_Property = "InitializeImage";
        ICommand _InitializeImage;
        /// <summary>
        /// Command properties are assigned once in CreateCommands; the setters still raise change
        /// notifications so that bindings pick up the new instances.
        /// </summary>
        public ICommand InitializeImage
        {
            get
            {
                return _InitializeImage;
            }
            set
            {
                this.Set<ICommand>(InitializeImage_Property, ref _InitializeImage, value);
            }
        }

        #endregion

        #region SetFavoriteCommand

        private const string SetFavoriteCommand_Property = "SetFavoriteCommand";
        ICommand _SetFavoriteCommand;
        public ICommand SetFavoriteCommand
        {
            get
            {
                return _SetFavoriteCommand;
            }
            set
            {
                this.Set<ICommand>(SetFavoriteCommand_Property, ref _SetFavoriteCommand, value);
            }
        }

        #endregion

        #region CopyEmbedCodeCommand

        private const string CopyEmbedCodeCommand_Property = "CopyEmbedCodeCommand";
        ICommand _CopyEmbedCodeCommand;
        public ICommand CopyEmbedCodeCommand
        {
            get
            {
                return _CopyEmbedCodeCommand;
            }
            set
            {
                this.Set<ICommand>(CopyEmbedCodeCommand_Property, ref _CopyEmbedCodeCommand, value);
            }
        }

        #endregion


        #region SaveCommand

        private const string SaveCommand_Property = "SaveCommand";
        ICommand _SaveCommand;
        public ICommand SaveCommand
        {
            get
            {
                return _SaveCommand;
            }
            set
            {
                this.Set<ICommand>(SaveCommand_Property, ref _SaveCommand, value);
            }
        }

        #endregion

        #region SaveBeforeContinueCommand

        private const string SaveBeforeContinueCommand_Property = "SaveBeforeContinueCommand";
        ICommand _SaveBeforeContinueCommand;
        public ICommand SaveBeforeContinueCommand
        {
            get
            {
                return _SaveBeforeContinueCommand;
            }
            set
            {
                this.Set<ICommand>(SaveBeforeContinueCommand_Property, ref _SaveBeforeContinueCommand, value);
            }
        }

        #endregion

        #region SaveAsNewDropCommand

        private const string SaveAsNewDropCommand_Property = "SaveAsNewDropCommand";
        ICommand _SaveAsNewDropCommand;
        public ICommand SaveAsNewDropCommand
        {
            get
            {
                return _SaveAsNewDropCommand;
            }
            set
            {
                this.Set<ICommand>(SaveAsNewDropCommand_Property, ref _SaveAsNewDropCommand, value);
            }
        }

        #endregion

        #region SaveToDiskCommand

        private const string SaveToDiskCommand_Property = "SaveToDiskCommand";
        ICommand _SaveToDiskCommand;
        public ICommand SaveToDiskCommand
        {
            get
            {
                return _SaveToDiskCommand;
            }
            set
            {
                this.Set<ICommand>(SaveToDiskCommand_Property, ref _SaveToDiskCommand, value);
            }
        }

        #endregion

        #region RenameCommand

        private const string RenameCommand_Property = "RenameCommand";
        ICommand _RenameCommand;
        public ICommand RenameCommand
        {
            get
            {
                return _RenameCommand;
            }
            set
            {
                this.Set<ICommand>(RenameCommand_Property, ref _RenameCommand, value);
            }
        }

        #endregion

        #region CopyLinkCommand

        private const string CopyLinkCommand_Property = "CopyLinkCommand";
        ICommand _CopyLinkCommand;
        public ICommand CopyLinkCommand
        {
            get
            {
                return _CopyLinkCommand;
            }
            set
            {
                this.Set<ICommand>(CopyLinkCommand_Property, ref _CopyLinkCommand, value);
            }
        }

        #endregion

        #region CopyDirectLinkCommand

        private const string CopyDirectLinkCommand_Property = "CopyDirectLinkCommand";
        ICommand _CopyDirectLinkCommand;
        public ICommand CopyDirectLinkCommand
        {
            get
            {
                return _CopyDirectLinkCommand;
            }
            set
            {
                this.Set<ICommand>(CopyDirectLinkCommand_Property, ref _CopyDirectLinkCommand, value);
            }
        }

        #endregion

        #region CopyDownloadLinkCommand

        private const string CopyDownloadLinkCommand_Property = "CopyDownloadLinkCommand";
        ICommand _CopyDownloadLinkCommand;
        public ICommand CopyDownloadLinkCommand
        {
            get
            {
                return _CopyDownloadLinkCommand;
            }
            set
            {
                this.Set<ICommand>(CopyDownloadLinkCommand_Property, ref _CopyDownloadLinkCommand, value);
            }
        }

        #endregion

        #region CopyContentCommand

        private const string CopyContentCommand_Property = "CopyContentCommand";
        ICommand _CopyContentCommand;
        public ICommand CopyContentCommand
        {
            get
            {
                return _CopyContentCommand;
            }
            set
            {
                this.Set<ICommand>(CopyContentCommand_Property, ref _CopyContentCommand, value);
            }
        }

        #endregion

        #region ViewCommentsCommand

        private const string ViewCommentsCommand_Property = "ViewCommentsCommand";
        ICommand _ViewCommentsCommand;
        public ICommand ViewCommentsCommand
        {
            get
            {
                return _ViewCommentsCommand;
            }
            set
            {
                this.Set<ICommand>(ViewCommentsCommand_Property, ref _ViewCommentsCommand, value);
            }
        }

        #endregion

        #region MakePrivateCommand

        private const string MakePrivateCommand_Property = "MakePrivateCommand";
        ICommand _MakePrivateCommand;
        public ICommand MakePrivateCommand
        {
            get
            {
                return _MakePrivateCommand;
            }
            set
            {
                this.Set<ICommand>(MakePrivateCommand_Property, ref _MakePrivateCommand, value);
            }
        }

        #endregion

        #region MakePublicCommand

        private const string MakePublicCommand_Property = "MakePublicCommand";
        ICommand _MakePublicCommand;
        public ICommand MakePublicCommand
        {
            get
            {
                return _MakePublicCommand;
            }
            set
            {
                this.Set<ICommand>(MakePublicCommand_Property, ref _MakePublicCommand, value);
            }
        }

        #endregion

        #region OpenInBrowserCommand

        private const string OpenInBrowserCommand_Property = "OpenInBrowserCommand";
        ICommand _OpenInBrowserCommand;
        public ICommand OpenInBrowserCommand
        {
            get
            {
                return _OpenInBrowserCommand;
            }
            set
            {
                this.Set<ICommand>(OpenInBrowserCommand_Property, ref _OpenInBrowserCommand, value);
            }
        }

        #endregion

        #region DeleteCommand

        private const string DeleteCommand_Property = "DeleteCommand";
        ICommand _DeleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                return _DeleteCommand;
            }
            set
            {
                this.Set<ICommand>(DeleteCommand_Property, ref _DeleteCommand, value);
            }
        }

        #endregion

        #region CancelCommand

        private const string CancelCommand_Property = "CancelCommand";
        ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return _CancelCommand;
            }
            set
            {
                this.Set<ICommand>(CancelCommand_Property, ref _CancelCommand, value);
            }
        }

        #endregion

        #region AddCollection

        private const string AddCollection_Property = "AddCollection";
        ICommand _AddCollection;
        public ICommand AddCollection
        {
            get
            {
                return _AddCollection;
            }
            set
            {
                this.Set<ICommand>(AddCollection_Property, ref _AddCollection, value);
            }
        }

        #endregion

        #region EditCollection

        private const string EditCollection_Property = "EditCollection";
        ICommand _EditCollection;
        public ICommand EditCollection
        {
            get
            {
                return _EditCollection;
            }
            set
            {
                this.Set<ICommand>(EditCollection_Property, ref _EditCollection, value);
            }
        }

        #endregion

        #region AcceptCollectionChange

        private const string AcceptCollectionChange_Property = "AcceptCollectionChange";
        ICommand _AcceptCollectionChange;
        public ICommand AcceptCollectionChange
        {
            get
            {
                return _AcceptCollectionChange;
            }
            set
            {
                this.Set<ICommand>(AcceptCollectionChange_Property, ref _AcceptCollectionChange, value);
            }
        }

        #endregion

        #region CancelCollectionChange

        private const string CancelCollectionChange_Property = "CancelCollectionChange";
        ICommand _CancelCollectionChange;
        public ICommand CancelCollectionChange
        {
            get
            {
                return _CancelCollectionChange;
            }
            set
            {
                this.Set<ICommand>(CancelCollectionChange_Property, ref _CancelCollectionChange, value);
            }
        }

        #endregion

        #region SaveCollections

        private const string SaveCollections_Property = "SaveCollections";
        ICommand _SaveCollections;
        public ICommand SaveCollections
        {
            get
            {
                return _SaveCollections;
            }
            set
            {
                this.Set<ICommand>(SaveCollections_Property, ref _SaveCollections, value);
            }
        }

        #endregion

        #region VideoPlayTrackingCommand

        private const string VideoPlayTrackingCommand_Property = "VideoPlayTrackingCommand";
        ICommand _VideoPlayTrackingCommand;
        public ICommand VideoPlayTrackingCommand
        {
            get
            {
                return _VideoPlayTrackingCommand;
            }
            set
            {
                this.Set<ICommand>(VideoPlayTrackingCommand_Property, ref _VideoPlayTrackingCommand, value);
            }
        }
        #endregion

        #region CollectionsOpenedTrackingCommand

        private const string CollectionsOpenedTrackingCommand_Property = "CollectionsOpenedTrackingCommand";
        ICommand _CollectionsOpenedTrackingCommand;
        public ICommand CollectionsOpenedTrackingCommand
        {
            get
            {
                return _CollectionsOpenedTrackingCommand;
            }
            set
            {
                this.Set<ICommand>(CollectionsOpenedTrackingCommand_Property, ref _CollectionsOpenedTrackingCommand, value);
            }
        }
        #endregion

        #region CollectionSelectedTrackingCommand

        private const string CollectionSelectedTrackingCommand_Property = "CollectionSelectedTrackingCommand";
        ICommand _CollectionSelectedTrackingCommand;
        public ICommand CollectionSelectedTrackingCommand
        {
            get
            {
                return _CollectionSelectedTrackingCommand;
            }
            set
            {
                this.Set<ICommand>(CollectionSelectedTrackingCommand_Property, ref _CollectionSelectedTrackingCommand, value);
            }
        }
        #endregion


        #region SharetoModalTrackingCommand

        private const string SharetoModalTrackingCommand_Property = "SharetoModalTrackingCommand";
        ICommand _SharetoModalTrackingCommand;
        public ICommand SharetoModalTrackingCommand
        {
            get
            {
                return _SharetoModalTrackingCommand;
            }
            set
            {
                this.Set<ICommand>(SharetoModalTrackingCommand_Property, ref _SharetoModalTrackingCommand, value);
            }
        }
        #endregion

        #region ViewerMoreMenuTrackingCommand

        private const string ViewerMoreMenuTrackingCommand_Property = "ViewerMoreMenuTrackingCommand";
        ICommand _ViewerMoreMenuTrackingCommand;
        public ICommand ViewerMoreMenuTrackingCommand
        {
            get
            {
                return _ViewerMoreMenuTrackingCommand;
            }
            set
            {
                this.Set<ICommand>(ViewerMoreMenuTrackingCommand_Property, ref _ViewerMoreMenuTrackingCommand, value);
            }
        }
        #endregion

        #region WindowHeight

        private const string WindowHeight_Property = "WindowHeight";
        private double _WindowHeight = 590;
        /// <summary>
        /// The default 880 by 590 size matches the minimum that InitializeWindowSize applies, so a
        /// window that has no image yet has the same floor.
        /// </summary>
        public double WindowHeight
        {
            get
            {
                return _WindowHeight;
            }
            set
            {
                this.Set<double>(WindowHeight_Property, ref _WindowHeight, value);
            }
        }
        #endregion

        #region WindowWidth

        private const string WindowWidth_Property = "WindowWidth";
        private double _WindowWidth = 880;
        public double WindowWidth
        {
            get
            {
                return _WindowWidth;
            }
            set
            {
                this.Set<double>(WindowWidth_Property, ref _WindowWidth, value);
            }
        }
        #endregion

        #region WindowTop

        private const string WindowTop_Property = "WindowTop";
        private double _WindowTop = 1;
        /// <summary>
        /// Top and left stay at 1 until one of the initialize methods centres the window.
        /// </summary>
        public double WindowTop
        {
            get
            {
                return _WindowTop;
            }
            set
            {
                this.Set<double>(WindowTop_Property, ref _WindowTop, value);
            }
        }
        #endregion

        #region WindowLeft

        private const string WindowLeft_Property = "WindowLeft";
        private double _WindowLeft = 1;
        public double WindowLeft
        {
            get
            {
                return _WindowLeft;
            }
            set
            {
                this.Set<double>(WindowLeft_Property, ref _WindowLeft, value);
            }
        }
        #endregion

        #region EnableIntegrationToSlack

        private const string EnableIntegrationToSlack_Property = "EnableIntegrationToSlack";
        bool _EnableIntegrationToSlack;
        /// <summary>
        /// This setter and the other integration and embed setters below call GenerateEmbedCode, so
        /// the snippet is rebuilt whenever one of those values changes.
        /// </summary>
        public bool EnableIntegrationToSlack
        {
            get
            {
                return _EnableIntegrationToSlack;
            }
            set
            {
                this.Set<bool>(EnableIntegrationToSlack_Property, ref _EnableIntegrationToSlack, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region IsSlackAuthorized

        private const string IsSlackAuthorized_Property = "IsSlackAuthorized";
        bool _IsSlackAuthorized;
        /// <summary>
        /// Set true by the SlackToken setter when a non-empty token arrives; nothing here sets it
        /// back to false.
        /// </summary>
        public bool IsSlackAuthorized
        {
            get
            {
                return _IsSlackAuthorized;
            }
            set
            {
                this.Set<bool>(IsSlackAuthorized_Property, ref _IsSlackAuthorized, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region SlackToken

        private const string SlackToken_Property = "SlackToken";
        string _SlackToken;
        public string SlackToken
        {
            get
            {
                return _SlackToken;
            }
            set
            {
                this.Set<string>(SlackToken_Property, ref _SlackToken, value);
                // The token reaches the Slack service on every set, including null or empty, so
                // the service holds whatever this property holds.
                _slackManager.UserToken = value;

                // A non-empty token marks Slack as authorized; an empty one does not clear
                // IsSlackAuthorized.
                if (!string.IsNullOrEmpty(value))
                {
                    IsSlackAuthorized = true;
                }
            }
        }

        #endregion

        #region SlackChannels

        private const string SlackChannels_Property = "SlackChannels";
        ObservableCollection<SlackChannel> _SlackChannels;
        /// <summary>
        /// DoPopulateSlackChannels replaces this with a fresh collection before each fetch and then
        /// fills it in place, so GenerateEmbedCode runs once per fetch, before the channels arrive.
        /// </summary>
        public ObservableCollection<SlackChannel> SlackChannels
        {
            get
            {
                return _SlackChannels;
            }
            set
            {
                this.Set<ObservableCollection<SlackChannel>>(SlackChannels_Property, ref _SlackChannels, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region SlackShareMessage

        private const string SlackShareMessage_Property = "SlackShareMessage";
        string _SlackShareMessage;
        /// <summary>
        /// Message text that DoShareToSlack posts along with the drop URL.
        /// </summary>
        public string SlackShareMessage
        {
            get
            {
                return _SlackShareMessage;
            }
            set
            {
                this.Set<string>(SlackShareMessage_Property, ref _SlackShareMessage, value);
            }
        }

        #endregion

        #region AuthorizeSlack

        private const string AuthorizeSlack_Property = "AuthorizeSlack";
        ICommand _AuthorizeSlack;
        public ICommand AuthorizeSlack
        {
            get
            {
                return _AuthorizeSlack;
            }
            set
            {
                this.Set<ICommand>(AuthorizeSlack_Property, ref _AuthorizeSlack, value);
            }
        }

        #endregion

        #region PopulateSlackChannels

        private const string PopulateSlackChannels_Property = "PopulateSlackChannels";
        ICommand _PopulateSlackChannels;
        public ICommand PopulateSlackChannels
        {
            get
            {
                return _PopulateSlackChannels;
            }
            set
            {
                this.Set<ICommand>(PopulateSlackChannels_Property, ref _PopulateSlackChannels, value);
            }
        }

        #endregion

        #region ShareToSlack

        private const string ShareToSlack_Property = "ShareToSlack";
        ICommand _ShareToSlack;
        public ICommand ShareToSlack
        {
            get
            {
                return _ShareToSlack;
            }
            set
            {
                this.Set<ICommand>(ShareToSlack_Property, ref _ShareToSlack, value);
            }
        }

        #endregion

        #region EnableIntegrationToTrello

        private const string EnableIntegrationToTrello_Property = "EnableIntegrationToTrello";
        bool _EnableIntegrationToTrello;
        public bool EnableIntegrationToTrello
        {
            get
            {
                return _EnableIntegrationToTrello;
            }
            set
            {
                this.Set<bool>(EnableIntegrationToTrello_Property, ref _EnableIntegrationToTrello, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region IsTrelloAuthorized

        private const string IsTrelloAuthorized_Property = "IsTrelloAuthorized";
        bool _IsTrelloAuthorized;
        /// <summary>
        /// Set true once both Trello credentials are known, in CreateCommands or in
        /// DoAuthorizeTrello.
        /// </summary>
        public bool IsTrelloAuthorized
        {
            get
            {
                return _IsTrelloAuthorized;
            }
            set
            {
                this.Set<bool>(IsTrelloAuthorized_Property, ref _IsTrelloAuthorized, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region TrelloToken

        private const string TrelloToken_Property = "TrelloToken";
        string _TrelloToken;
        public string TrelloToken
        {
            get
            {
                return _TrelloToken;
            }
            set
            {
                this.Set<string>(TrelloToken_Property, ref _TrelloToken, value);
                // Pushed into the Trello service on each set; unlike SlackToken, this setter does
                // not touch the authorized flag, which callers set once both token and user id are
                // present.
                _trelloManager.TrelloUserToken = value;
            }
        }

        #endregion

        #region TrelloUserId

        private const string TrelloUserId_Property = "TrelloUserId";
        string _TrelloUserId;
        public string TrelloUserId
        {
            get
            {
                return _TrelloUserId;
            }
            set
            {
                this.Set<string>(TrelloUserId_Property, ref _TrelloUserId, value);
                _trelloManager.TrelloUserId = value;
            }
        }

        #endregion

        #region TrelloBoards

        private const string TrelloBoards_Property = "TrelloBoards";
        ObservableCollection<TrelloBoard> _TrelloBoards;
        /// <summary>
        /// Assigned twice per fetch: first an empty collection that clears the list, then the
        /// collection returned by the service.
        /// </summary>
        public ObservableCollection<TrelloBoard> TrelloBoards
        {
            get
            {
                return _TrelloBoards;
            }
            set
            {
                this.Set<ObservableCollection<TrelloBoard>>(TrelloBoards_Property, ref _TrelloBoards, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region TrelloLists

        private const string TrelloLists_Property = "TrelloLists";
        ObservableCollection<TrelloList> _TrelloLists;
        public ObservableCollection<TrelloList> TrelloLists
        {
            get
            {
                return _TrelloLists;
            }
            set
            {
                this.Set<ObservableCollection<TrelloList>>(TrelloLists_Property, ref _TrelloLists, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region TrelloCardTitle

        private const string TrelloCardTitle_Property = "TrelloCardTitle";
        string _TrelloCardTitle;
        /// <summary>
        /// Card title that DoPostCardToTrello sends with the description and the drop URL.
        /// </summary>
        public string TrelloCardTitle
        {
            get
            {
                return _TrelloCardTitle;
            }
            set
            {
                this.Set<string>(TrelloCardTitle_Property, ref _TrelloCardTitle, value);
            }
        }

        #endregion

        #region TrelloCardDescription

        private const string TrelloCardDescription_Property = "TrelloCardDescription";
        string _TrelloCardDescription;
        public string TrelloCardDescription
        {
            get
            {
                return _TrelloCardDescription;
            }
            set
            {
                this.Set<string>(TrelloCardDescription_Property, ref _TrelloCardDescription, value);
            }
        }

        #endregion

        #region AuthorizeTrello

        private const string AuthorizeTrello_Property = "AuthorizeTrello";
        ICommand _AuthorizeTrello;
        public ICommand AuthorizeTrello
        {
            get
            {
                return _AuthorizeTrello;
            }
            set
            {
                this.Set<ICommand>(AuthorizeTrello_Property, ref _AuthorizeTrello, value);
            }
        }

        #endregion

        #region PopulateTrelloBoards

        private const string PopulateTrelloBoards_Property = "PopulateTrelloBoards";
        ICommand _PopulateTrelloBoards;
        public ICommand PopulateTrelloBoards
        {
            get
            {
                return _PopulateTrelloBoards;
            }
            set
            {
                this.Set<ICommand>(PopulateTrelloBoards_Property, ref _PopulateTrelloBoards, value);
            }
        }

        #endregion

        #region PopulateTrelloLists

        private const string PopulateTrelloLists_Property = "PopulateTrelloLists";
        ICommand _PopulateTrelloLists;
        public ICommand PopulateTrelloLists
        {
            get
            {
                return _PopulateTrelloLists;
            }
            set
            {
                this.Set<ICommand>(PopulateTrelloLists_Property, ref _PopulateTrelloLists, value);
            }
        }

        #endregion

        #region ShareToTrello

        private const string ShareToTrello_Property = "ShareToTrello";
        ICommand _ShareToTrello;
        public ICommand ShareToTrello
        {
            get
            {
                return _ShareToTrello;
            }
            set
            {
                this.Set<ICommand>(ShareToTrello_Property, ref _ShareToTrello, value);
            }
        }

        #endregion
        #region EmbedWebPage

        private const string EmbedWebPage_Property = "EmbedWebPage";
        bool _EmbedWebPage;
        /// <summary>
        /// Setting any of the style or hide flags rebuilds EmbedCode at once.
        /// </summary>
        public bool EmbedWebPage
        {
            get
            {
                return _EmbedWebPage;
            }
            set
            {
                this.Set<bool>(EmbedWebPage_Property, ref _EmbedWebPage, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region EmbedIframe

        private const string EmbedIframe_Property = "EmbedIframe";
        bool _EmbedIframe;
        public bool EmbedIframe
        {
            get
            {
                return _EmbedIframe;
            }
            set
            {
                this.Set<bool>(EmbedIframe_Property, ref _EmbedIframe, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region EmbedHTML

        private const string EmbedHTML_Property = "EmbedHTML";
        bool _EmbedHTML;
        public bool EmbedHTML
        {
            get
            {
                return _EmbedHTML;
            }
            set
            {
                this.Set<bool>(EmbedHTML_Property, ref _EmbedHTML, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region EmbedHideTitle

        private const string EmbedHideTitle_Property = "EmbedHideTitle";
        bool _EmbedHideTitle;
        /// <summary>
        /// The hide flags change the web page and iframe styles; the HTML style does not read them.
        /// </summary>
        public bool EmbedHideTitle
        {
            get
            {
                return _EmbedHideTitle;
            }
            set
            {
                this.Set<bool>(EmbedHideTitle_Property, ref _EmbedHideTitle, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region EmbedHideBranding

        private const string EmbedHideBranding_Property = "EmbedHideBranding";
        bool _EmbedHideBranding;
        public bool EmbedHideBranding
        {
            get
            {
                return _EmbedHideBranding;
            }
            set
            {
                this.Set<bool>(EmbedHideBranding_Property, ref _EmbedHideBranding, value);

                GenerateEmbedCode();
            }
        }

        #endregion

        #region EmbedCode

        private const string EmbedCode_Property = "EmbedCode";
        string _EmbedCode;
        /// <summary>
        /// Holds the snippet built by GenerateEmbedCode and copied by DoCopyEmbedCodeCommand.
        /// </summary>
        public string EmbedCode
        {
            get
            {
                return _EmbedCode;
            }
            set
            {
                this.Set<string>(EmbedCode_Property, ref _EmbedCode, value);
            }
        }

        #endregion

        #region IsProccesingCollections

        private const string IsProccesingCollections_Property = "IsProccesingCollections";
        bool _IsProccesingCollections;
        /// <summary>
        /// Busy flag for the collections panel, set by RetrieveCollections and DoSaveCollections.
        /// </summary>
        public bool IsProccesingCollections
        {
            get
            {
                return _IsProccesingCollections;
            }
            set
            {
                this.Set<bool>(IsProccesingCollections_Property, ref _IsProccesingCollections, value);
            }
        }

        #endregion

        #region ItemCollections

        private const string ItemCollections_Property = "ItemCollections";
        ObservableCollection<EditBrariVoCollection> _ItemCollections;
        /// <summary>
        /// Editable list of collections with this drop's inclusion state; entries with Id -1 were
        /// added locally by DoAddCollection and have no stored id.
        /// </summary>
        public ObservableCollection<EditBrariVoCollection> ItemCollections
        {
            get
            {
                return _ItemCollections;
            }
            set
            {
                this.Set<ObservableCollection<EditBrariVoCollection>>(ItemCollections_Property, ref _ItemCollections, value);
            }
        }


        #endregion

        #region PreviousCollectionName

        private const string PreviousCollectionName_Property = "PreviousCollectionName";
        string _PreviousCollectionName;
        /// <summary>
        /// A single slot holding the name to restore when an edit is cancelled or replaced by
        /// another one, so only one collection can be under edit at a time.
        /// </summary>
        public string PreviousCollectionName
        {
            get
            {
                return _PreviousCollectionName;
            }
            set
            {
                this.Set<string>(PreviousCollectionName_Property, ref _PreviousCollectionName, value);
            }
        }

        #endregion

        /// <summary>
        /// Builds every command and loads the integration state; it also reads
        /// _sessionManager.Session.Account, so a signed-in session must exist when it runs.
        /// </summary>
        protected override void CreateCommands()
        {
            base.CreateCommands();

            InitializeImage = new RelayCommand<object>(DoInitializeImage);
            SaveCommand = new RelayCommand(DoSaveCommand, CanExecuteSaveCommand);
            SetFavoriteCommand = new RelayCommand<bool>(DoSetFavoriteCommand, CanExecuteSetFavoriteCommand);
            SaveBeforeContinueCommand = new RelayCommand(DoSaveBeforeContinueCommand);
            SaveAsNewDropCommand = new RelayCommand(DoSaveAsNewDropCommand, CanExecuteSaveAsNewDropCommand);
            SaveToDiskCommand = new RelayCommand(DoSaveToDiskCommand);
            RenameCommand = new RelayCommand(DoRenameCommand, CanExecuteRenameCommand);
            CopyLinkCommand = new RelayCommand<bool>(DoCopyLinkCommand);
            CopyDirectLinkCommand = new RelayCommand<bool>(DoCopyDirectLinkCommand);
            CopyDownloadLinkCommand = new RelayCommand<bool>(DoCopyDownloadLinkCommand);
            CopyContentCommand = new RelayCommand(DoCopyContentCommand);
            ViewCommentsCommand = new RelayCommand<bool>(DoViewCommentsCommandAsync);
            MakePrivateCommand = new RelayCommand<bool>(DoMakePrivateCommand);
            MakePublicCommand = new RelayCommand<bool>(DoMakePublicCommand);
            OpenInBrowserCommand = new RelayCommand<bool>(DoOpenInBrowserCommand);
            DeleteCommand = new RelayCommand(DoDeleteCommand);
            CancelCommand = new RelayCommand(DoCancelCommand);
            VideoPlayTrackingCommand = new RelayCommand(DoVideoPlayTrackingCommand);
            CollectionsOpenedTrackingCommand = new RelayCommand(DoCollectionsOpenedTrackingCommand);
            CollectionSelectedTrackingCommand = new RelayCommand<bool>(DoCollectionSelectedTrackingCommand);
            SharetoModalTrackingCommand = new RelayCommand(DoSharetoModalTrackingCommand);
            ViewerMoreMenuTrackingCommand = new RelayCommand(DoViewerMoreMenuTrackingCommand);
            AddCollection = new RelayCommand(DoAddCollection);
            EditCollection = new RelayCommand<EditBrariVoCollection>(DoEditCollection);
            AcceptCollectionChange = new RelayCommand<EditBrariVoCollection>(DoAcceptCollectionChange);
            CancelCollectionChange = new RelayCommand<EditBrariVoCollection>(DoCancelCollectionChange);
            SaveCollections = new RelayCommand(DoSaveCollections);

            // Goes through the SlackToken setter, which hands the stored token to the Slack
            // service and marks Slack authorized when it is non-empty.
            SlackToken = _settings.SlIntegrationToken;
            // The Trello API key is given to the service before the user token and user id are
            // applied.
            _trelloManager.TrelloApiKey = _constants.TrelloApiKey;
            TrelloToken = _settings.TlIntegrationToken;
            TrelloUserId = _settings.TlUid;

            // Trello counts as authorized only when both stored values are present; a token
            // without a user id leaves the flag false.
            if (!string.IsNullOrEmpty(TrelloToken) && !string.IsNullOrEmpty(TrelloUserId))
            {
                IsTrelloAuthorized = true;
            }

            AuthorizeSlack = new RelayCommand(DoAuthorizeSlack);
            PopulateSlackChannels = new RelayCommand(DoPopulateSlackChannels);
            ShareToSlack = new RelayCommand<string>(DoShareToSlack, CanExecuteShareToSlack);

            AuthorizeTrello = new RelayCommand(DoAuthorizeTrello);
            PopulateTrelloBoards = new RelayCommand(DoPopulateTrelloBoards);
            PopulateTrelloLists = new RelayCommand<string>(DoPopulateTrelloLists);
            ShareToTrello = new RelayCommand<string>(DoPostCardToTrello, CanExecutePostCardToTrello);

            CopyEmbedCodeCommand = new RelayCommand(DoCopyEmbedCodeCommand);

            // The account abilities decide whether the comment and restrict controls are enabled.
            var abilities = _sessionManager.Session.Account.Abilities;

            CanAddComment = abilities.Comment;

            CanRestrict = abilities.Restrict;

            // With no drop item assigned yet, this sets EmbedCode to an empty string.
            GenerateEmbedCode();

            // Created here so the collection commands have a list to add to and walk through.
            ItemCollections = new ObservableCollection<EditBrariVoCollection>();
        }

        #region Initialization

        /// <summary>
        /// Unity calls this after construction because of InjectionMethod; DrawingBoardVM and
        /// _scaleService are null until then, and the image loading and AutoFit paths need both.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            DrawingBoardVM = DIContainer.Resolve<AnnotateBoardViewModel>();
            _scaleService = DIContainer.Resolve<IScaleService>();
        }

        /// <summary>
        /// Accepts either a DropItem, whose cached file is loaded from disk, or a
        /// System.Drawing.Bitmap, which is converted in memory; any other argument does nothing.
        /// </summary>
        async void DoInitializeImage(object obj)
        {
            if (obj is DropItem)
            {
                var dropItem = (DropItem)obj;
                var path = dropItem.CachePath;

                IsBusy = true;
                IsBusyMessage = "Loading image";

                // Tries again every two seconds until LoadImage returns true, which covers a cache
                // file that does not exist yet or cannot be decoded yet; LoadImage clears IsBusy
                // on success.
                while (!LoadImage(path))
                {
                    await Task.Delay(2000);
                }
            }

            if (obj is Bitmap)
            {
                // ToBitmapSource copies the GDI bitmap into a WPF BitmapSource and frees the
                // native handle.
                var bitmap = ToBitmapSource((Bitmap)obj);

                DrawingBoardVM.ChangeMainImage(bitmap);
                // Width and Height are in device-independent units and are truncated to int for
                // window sizing.
                InitializeWindowSize((int)bitmap.Width, (int)bitmap.Height);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Centres the current window size on the primary screen without resizing it; on a 1920 by
        /// 1080 screen with the default 880 by 590 window, Left becomes 520 and Top becomes 245.
        /// </summary>
        public void DoInitializeVideoWindow()
        {
            var maxScreenWidth = (int)SystemParameters.PrimaryScreenWidth;
            var maxScreenHeight = (int)SystemParameters.PrimaryScreenHeight;

            WindowLeft = (maxScreenWidth - WindowWidth) / 2;
            WindowTop = (maxScreenHeight - WindowHeight) / 2;
        }

        /// <summary>
        /// Same centring as DoInitializeVideoWindow, used for file content.
        /// </summary>
        public void DoInitializeOtherContentWindow()
        {
            var maxScreenWidth = (int)SystemParameters.PrimaryScreenWidth;
            var maxScreenHeight = (int)SystemParameters.PrimaryScreenHeight;

            WindowLeft = (maxScreenWidth - WindowWidth) / 2;
            WindowTop = (maxScreenHeight - WindowHeight) / 2;
        }

        #endregion

        #region Collections

        /// <summary>
        /// Marks the collections panel busy and makes sure the collection service has a GraphQL
        /// token.
        /// </summary>
        public async void RetrieveCollections()
        {
            IsProccesingCollections = true;

            EnsureToken();

            IsProccesingCollections = false;
        }

        /// <summary>
        /// Reuses the account's stored GraphQL token when there is one; otherwise asks the
        /// collection service to obtain one from the account's regular token.
        /// </summary>
        async void EnsureToken()
        {
            if (string.IsNullOrEmpty(_sessionManager.Session.Account.GraphQLToken))
            {
                await _collectionManager.GetToken(_sessionManager.Session.Account.Token);
            }
            else
            {
                _collectionManager.GraphQLToken = _sessionManager.Session.Account.GraphQLToken;
            }
        }

        /// <summary>
        /// Adds a placeholder collection in edit mode; any collection still being edited first gets
        /// its name rolled back to PreviousCollectionName and leaves edit mode.
        /// </summary>
        void DoAddCollection()
        {
            foreach (var oldColl in ItemCollections)
            {
                if (oldColl.IsEditing)
                {
                    oldColl.CollectionName = PreviousCollectionName;
                    oldColl.IsEditing = false;
                    oldColl.JustAdded = false;
                }
            }

            PreviousCollectionName = "New Collection";
            // Id -1 marks the collection as local only, and DoSaveCollections treats such entries
            // in their own pass; JustAdded lets DoAcceptCollectionChange skip the rename event for
            // it.
            EditBrariVoCollection col = new EditBrariVoCollection(-1, "New Collection", true) { IsEditing = true, JustAdded = true };
            ItemCollections.Add(col);

            _tracking.CollectionCreated(CampaignMedium.Annotate);

            // Keys now go to the name box instead of the drawing board.
            IgnoreKeyboardEvents = true;
        }

        /// <summary>
        /// Starts renaming a collection after rolling back any other edit in progress.
        /// </summary>
        void DoEditCollection(EditBrariVoCollection collection)
        {
            foreach (var oldColl in ItemCollections)
            {
                if (oldColl.IsEditing)
                {
                    oldColl.CollectionName = PreviousCollectionName;
                    oldColl.IsEditing = false;
                }
            }

            // A separate copy of the current name is kept, so cancel can restore it after the
            // bound name changes.
            PreviousCollectionName = String.Copy(collection.CollectionName);
            collection.IsEditing = true;

            IgnoreKeyboardEvents = true;
        }

        /// <summary>
        /// Commits an edit locally; nothing is sent to the server until DoSaveCollections runs.
        /// </summary>
        void DoAcceptCollectionChange(EditBrariVoCollection collection)
        {
            // An empty name is refused: the collection stays in edit mode and keyboard forwarding
            // stays off.
            if (String.IsNullOrEmpty(collection.CollectionName))
            {
                return;
            }

            // The first accept of a newly added collection only clears JustAdded; later accepts
            // are reported as renames.
            if (collection.JustAdded)
            {
                collection.JustAdded = false;
            }
            else
            {
                _tracking.CollectionRenamed(CampaignMedium.AnnotateModal);
            }

            collection.IsEditing = false;

            IgnoreKeyboardEvents = false;
        }
        /// <summary>
        /// Restores the saved name and hands the keyboard back to the board.
        /// </summary>
        void DoCancelCollectionChange(EditBrariVoCollection collection)
        {
            collection.CollectionName = PreviousCollectionName;
            collection.IsEditing = false;
            IgnoreKeyboardEvents = false;
        }

        /// <summary>
        /// Sends the pending collection changes for the current drop, then refreshes the collection
        /// state.
        /// </summary>
        async void DoSaveCollections()
        {
            IsProccesingCollections = true;

            // The slug identifies the drop in every collection call, so DropItem and its Data must
            // be set.
            var slug = DropItem.Data.GetSlug();

            // Same token choice as EnsureToken, but awaited, so the token is in place before the
            // first request.
            if (string.IsNullOrEmpty(_sessionManager.Session.Account.GraphQLToken))
            {
                await _collectionManager.GetToken(_sessionManager.Session.Account.Token);
            }
            else
            {
                _collectionManager.GraphQLToken = _sessionManager.Session.Account.GraphQLToken;
            }

            // First pass: stored collections, with Id above -1, get a rename when the name
            // changed, then an insert or a remove depending on the new inclusion state; unchanged
            // entries send nothing.
            foreach (var item in ItemCollections)
            {
                if (item.Id > -1)
                {
                    if (item.HasNameChanged)
                    {
                        await _collectionManager.RenameCollectionAsync(item.Id, item.CollectionName);
                    }

                    if (item.HasInclusionChanged)
                    {
                        if (item.ItemIncluded)
                        {
                            await _collectionManager.InsertDropIntoCollectionAsync(item.Id, slug);
                        }
                        else
                        {
                            await _collectionManager.RemoveDropFromCollectionAsync(item.Id, slug);
                        }
                    }
                }
            }

            // Second pass: local collections with Id -1 that the user marked as included are sent
            // with that id and the drop slug.
            foreach (var item in ItemCollections)
            {
                if (item.Id == -1 && item.ItemIncluded)
                {
                    await _collectionManager.InsertDropIntoCollectionAsync(item.Id, slug);
                }
            }

            RetrieveCollections();
        }

        #endregion

        #endregion

        #region Integrations

        #region Slack
        /// <summary>
        /// Runs the manager's Slack authorization, then reads the resulting token back from
        /// settings.
        /// </summary>
        void DoAuthorizeSlack()
        {
            Manager.AuthorizeSlack();

            // If settings still hold no token, SlackToken keeps its previous value, and the
            // populate call below returns early when that is empty too.
            if (!string.IsNullOrEmpty(_settings.SlIntegrationToken))
            {
                SlackToken = _settings.SlIntegrationToken;
            }

            DoPopulateSlackChannels();
        }

        /// <summary>
        /// Fetches the Slack channel list, but only when a token is present.
        /// </summary>
        async void DoPopulateSlackChannels()
        {
            if (string.IsNullOrEmpty(SlackToken))
            {
                return;
            }

            // An empty collection replaces the old one before the request, so the view shows no
            // channels while waiting and an empty list if the request fails.
            SlackChannels = new ObservableCollection<SlackChannel>();
            var channelList = await _slackManager.GetChannelList();

            // A null response, or one with ok set to false, leaves the list empty.
            if (channelList != null && channelList.ok)
            {
                foreach (var channel in channelList.channels)
                {
                    // Only channels the user is a member of and that are not archived are offered,
                    // and their names gain a leading hash, so a channel named general is listed as
                    // #general.
                    if (channel.is_member && !channel.is_archived)
                    {
                        SlackChannels.Add(new SlackChannel() { Name = "#" + channel.name, Id = channel.id });
                    }
                }
            }
        }

        /// <summary>
        /// Sharing is enabled as soon as a token exists; the parameter is not read.
        /// </summary>
        public bool CanExecuteShareToSlack(string param)
        {
            return !string.IsNullOrEmpty(SlackToken);
        }

        /// <summary>
        /// Posts SlackShareMessage with the drop URL to the given channel and reports the outcome;
        /// the share event is recorded before the post, so it is counted even when the post fails.
        /// </summary>
        public async void DoShareToSlack(string idChannel)
        {
            await _tracking.ShareInSlack(CampaignMedium.Annotate);

            if (await _slackManager.PostMessage(idChannel, SlackShareMessage, DropItem.Data.Url))
            {
                _commonServices.Notification.ShowMessage(string.Empty, "Drop shared succesfully!");
            }
            else
            {
                _commonServices.Notification.ShowError("Error", "An error occurred while trying to share the drop :(");
            }
        }
        #endregion

        #region Trello

        /// <summary>
        /// Like DoAuthorizeSlack, but Trello needs both the token and the user id from settings
        /// before either is applied and the service is marked authorized; if either is missing,
        /// none of the three values changes.
        /// </summary>
        void DoAuthorizeTrello()
        {
            Manager.AuthorizeTrello();
            if (!string.IsNullOrEmpty(_settings.TlIntegrationToken) && !string.IsNullOrEmpty(_settings.TlUid))
            {
                TrelloToken = _settings.TlIntegrationToken;
                TrelloUserId = _settings.TlUid;

                IsTrelloAuthorized = true;
            }
            DoPopulateTrelloBoards();
        }

        /// <summary>
        /// Returns without a request unless both Trello credentials are present.
        /// </summary>
        async void DoPopulateTrelloBoards()
        {
            if (string.IsNullOrEmpty(TrelloToken) || string.IsNullOrEmpty(TrelloUserId))
            {
                return;
            }

            TrelloBoards = new ObservableCollection<TrelloBoard>();

            // The service result replaces the empty list, and GenerateEmbedCode runs after both
            // assignments.
            TrelloBoards = await _trelloManager.GetBoards();
        }

        /// <summary>
        /// Loads the lists of the chosen board, clearing the previous board's lists first.
        /// </summary>
        async void DoPopulateTrelloLists(string idBoard)
        {
            if (string.IsNullOrEmpty(TrelloToken) || string.IsNullOrEmpty(TrelloUserId))
            {
                return;
            }

            TrelloLists = new ObservableCollection<TrelloList>();

            TrelloLists = await _trelloManager.GetLists(idBoard);
        }

        /// <summary>
        /// Posting needs both Trello credentials; the list id argument is not read.
        /// </summary>
        bool CanExecutePostCardToTrello(string param)
        {
            return !string.IsNullOrEmpty(TrelloToken) && !string.IsNullOrEmpty(TrelloUserId);
        }

        /// <summary>
        /// Creates a card in the given list with the title, the description and the drop URL, after
        /// recording the share event, and reports success or failure.
        /// </summary>
        async void DoPostCardToTrello(string idList)
        {
            await _tracking.ShareInTrello(CampaignMedium.Annotate);

            if (await _trelloManager.PostCard(idList, TrelloCardTitle, TrelloCardDescription, DropItem.Data.Url))
            {
                _commonServices.Notification.ShowMessage(string.Empty, "Drop shared succesfully!");
            }
            else
            {
                _commonServices.Notification.ShowError("Error", "An error occurred while trying to share the drop :(");
            }
        }
        #endregion

        #region Embed

        /// <summary>
        /// Builds the snippet for the chosen embed style from DropItem.Data. Web page wins over
        /// iframe, which wins over HTML; if none is set while a drop exists, EmbedCode keeps its
        /// previous text. A newly assigned DropItem appears in the snippet only after the next
        /// setter that calls this method.
        /// </summary>
        void GenerateEmbedCode()
        {
            if (DropItem != null)
            {
                if (EmbedWebPage)
                {
                    // The web page style is a div carrying the drop slug, a fallback link with the
                    // drop name and an async loader script; the hide title and hide branding flags
                    // add bare attributes to the div.
                    EmbedCode = "<div " + (EmbedHideTitle ? "notitle " : string.Empty) + (EmbedHideBranding ? "nobranding " : string.Empty) + "class=\"brarivo-embed\" data-slug=\"" + DropItem.Data.GetSlug() + "\"><a href=\"" + DropItem.Data.Url + "\">" + DropItem.Data.Name + "</a><script async src=\"https://embed.shots.example/embedded.gz.js\" charset=\"utf-8\"></script></div>";
                }
                else if (EmbedIframe)
                {
                    var queryParams = string.Empty;

                    // Both flags together produce "?nobranding=1&notitle=1". A single flag
                    // produces only its own parameter. With neither, the query is empty.
                    if (EmbedHideTitle && EmbedHideBranding)
                    {
                        queryParams = "?nobranding=1&notitle=1";
                    }
                    else if (EmbedHideTitle)
                    {
                        queryParams = "?notitle=1";
                    }
                    else if (EmbedHideBranding)
                    {
                        queryParams = "?nobranding=1";
                    }

                    // The iframe points at the embed-host form of the drop URL, made by a plain
                    // string replace on the host, followed by the optional query and a fixed 575
                    // by 400 size.
                    EmbedCode = "<iframe src=\"" + DropItem.Data.Url.Replace("shots.example", "embed.shots.example") + queryParams + "\" width=\"575\" height=\"400\" style=\"border:none\" frameborder=\"0\" allowtransparency=\"true\" allowfullscreen=\"true\"></iframe>";
                }
                else if (EmbedHTML)
                {
                    // The HTML style depends on the content: playable drops get a video tag,
                    // images get an img wrapped in a link to the drop page, and anything else gets
                    // a text link with the drop name. Names and URLs are concatenated without
                    // escaping.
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
                // Without a drop there is nothing to embed.
                EmbedCode = string.Empty;
            }
        }

        /// <summary>
        /// Copies the current snippet, then reports which style was copied and which hide flags
        /// were on.
        /// </summary>
        void DoCopyEmbedCodeCommand()
        {
            _clipboard.SetClipboard(EmbedCode, false);

            string embedType = string.Empty;

            // The reported type falls back to html whenever neither web page nor iframe is set,
            // even when the HTML flag is off too.
            if (EmbedWebPage)
            {
                embedType = "webpage";
            }
            else if (EmbedIframe)
            {
                embedType = "iframe";
            }
            else
            {
                embedType = "html";
            }

            _tracking.EmbedCodeCopied(CampaignMedium.Annotate, EmbedHideTitle, EmbedHideBranding, embedType);

            _notify.ShowMessage("Embed Code ", "The HTML code to embed the drop in your website is ready! :)");
        }

        #endregion

        #endregion

        #region Command Methods

        /// <summary>
        /// Enabled only while a drop item exists; the requested value does not affect it.
        /// </summary>
        bool CanExecuteSetFavoriteCommand(bool setfavorite)
        {
            return DropItem != null;
        }

        /// <summary>
        /// Records the requested favorite state, then asks the item service to change the favorite
        /// on the drop data; setfavorite itself goes only to tracking. Errors are logged and not
        /// shown to the user.
        /// </summary>
        async void DoSetFavoriteCommand(bool setfavorite)
        {
            try
            {
                await _tracking.SetFavoriteChanged(CampaignMedium.AnnotateUnchanged, setfavorite);
                await _itemService.SetFavorite(DropItem.Data);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Unable to execute set favorite command.", ex));
            }
        }

        /// <summary>
        /// Save is allowed in two cases. For an existing drop the board view must be set, the name
        /// must be non-empty, and the board must hold a ShapeBox or the name must differ from
        /// OriginalName; a drop renamed from shot to plan with no shapes qualifies, an untouched
        /// one does not. For a new capture a non-empty name is enough.
        /// </summary>
        bool CanExecuteSaveCommand()
        {
            bool isActive = false;

            if (IsDropCreated)
            {
                if (Board != null)
                {
                    if ((Board.ShapeContainer.Children.OfType<ShapeBox>().Count() > 0 ||
                        DropName != OriginalName) && !string.IsNullOrEmpty(DropName))
                    {
                        isActive = true;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(DropName))
            {
                isActive = true;
            }

            return isActive;
        }

        /// <summary>
        /// Saves the board as the drop: renames it first when needed, uploads the rendered image,
        /// copies the new link, notifies, and then points this window at the uploaded drop.
        /// </summary>
        async void DoSaveCommand()
        {
            var _notification = DIContainer.Resolve<INotificationService>();

            try
            {
                IsBusy = true;
                IsBusyMessage = "Saving image";

                // The rename keeps the stored extension: DropName plan with a stored name of
                // shot.jpg is sent as plan.jpg.
                if (IsDropCreated && OriginalName != DropName)
                {

                    await _itemService.RenameAsync(DropItem.Data, DropName + Path.GetExtension(DropItem.Data.Name));
                    OriginalName = DropName;
                }

                var bitmap = RenderImage();

                // For an existing drop the upload receives the current DropItem and a null name;
                // for a new capture it receives DropName plus .png, for example plan.png.
                var result = await _dropCreator.UploadImage(bitmap, UploadSource.Open, DropItem, IsDropCreated ? null : DropName + ".png");
                var isCopied = await _clipboard.SetDropLink(result);
                _notification.DropAdded(result.Data, isCopied);


                // Waits for the manager to expose the uploaded drop before switching DropItem,
                // then moves the window key to the new id.
                await ReplaceDropItem(result);

                UpdateWindowReference(result);

                await _tracking.AnnotateSave(CampaignMedium.AnnotateNotification, true);

                // Makes WPF query CanExecute again, since the save and rename conditions depend on
                // the names and IsDropCreated that just changed.
                CommandManager.InvalidateRequerySuggested();

                IsDropCreated = true;

                IsBusy = false;
            }
            catch (Exception ex)
            {
                // A failure is logged, shown to the user and signalled through the notification
                // service, and the busy overlay is cleared; steps that finished before the failure
                // are not undone.
                var logger = DIContainer.Resolve<ILogger>();

                logger.Error(new BrariVoAnnotationException("Unable to execute save command.", ex));
                _notification.ShowError("Error", "Unable to save the changes :(");
                _notification.Error();

                IsBusy = false;
            }
        }

        /// <summary>
        /// Saving as a new drop only needs a non-empty name.
        /// </summary>
        bool CanExecuteSaveAsNewDropCommand()
        {
            if (!string.IsNullOrEmpty(DropName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uploads the rendered board as a separate drop and never passes the current DropItem, so
        /// the upload does not overwrite the drop it came from.
        /// </summary>
        async void DoSaveAsNewDropCommand()
        {
            var _notification = DIContainer.Resolve<INotificationService>();

            try
            {
                IsBusy = true;
                IsBusyMessage = "Saving image";

                var bitmap = RenderImage();

                // An unchanged name gets a -Copy suffix to keep the two drops apart: DropName shot
                // with OriginalName shot gives shot-Copy.png, while DropName plan gives plan.png.
                var name = DropName + (DropName == OriginalName ? "-Copy" : string.Empty) + ".png";
                var result = await _dropCreator.UploadImage(bitmap, UploadSource.Open, null, name);
                var isCopied = await _clipboard.SetDropLink(result);

                _notification.DropAdded(result.Data, isCopied);

                await ReplaceDropItem(result);

                UpdateWindowReference(result);

                // Both names now hold the full file name, including .png.
                DropName = name;
                OriginalName = name;

                await _tracking.AnnotateSave(CampaignMedium.AnnotateNotification, true);
                CommandManager.InvalidateRequerySuggested();

                IsDropCreated = true;
                IsBusy = false;


            }
            catch (Exception ex)
            {
                IsBusy = false;

                var logger = DIContainer.Resolve<ILogger>();

                logger.Error(new BrariVoAnnotationException("Unable to execute save command.", ex));
                _notification.ShowError("Error", "Unable to save the changes :(");
                _notification.Error();
            }
        }

        /// <summary>
        /// Command wrapper so that the view can start the silent save directly.
        /// </summary>
        async void DoSaveBeforeContinueCommand()
        {
            await DoSilentSaveCommand();
        }

        /// <summary>
        /// Uploads the board without a clipboard copy or a success toast, before share-style
        /// actions. Unlike DoSaveCommand, it always passes DropName plus .png and never renames
        /// first. Errors are handled here, so callers that await it carry on with the DropItem they
        /// had when it fails.
        /// </summary>
        async Task DoSilentSaveCommand()
        {
            try
            {
                IsBusy = true;
                IsBusyMessage = "Saving image";

                var bitmap = RenderImage();

                var result = await _dropCreator.UploadImage(bitmap, UploadSource.Open, DropItem, DropName + ".png");

                await ReplaceDropItem(result);

                UpdateWindowReference(result);


                await _tracking.AnnotateSave(CampaignMedium.AnnotateShare, true);

                CommandManager.InvalidateRequerySuggested();

                IsDropCreated = true;
                IsBusy = false;
            }
            catch (Exception ex)
            {
                var _notification = DIContainer.Resolve<INotificationService>();
                var logger = DIContainer.Resolve<ILogger>();

                logger.Error(new BrariVoAnnotationException("Unable to execute silent save command.", ex));
                _notification.ShowError("Error", "Unable to save the changes :(");
                _notification.Error();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Produces a bitmap of the whole board, shapes included.
        /// </summary>
        Image RenderImage()
        {
            // Zooms out in steps of 0.1 until the scroll viewer has no horizontal or vertical
            // offset, so the capture starts at the board origin; from 1.5 with the content
            // scrolled it tries 1.4, then 1.3, and so on. The reduced scale remains after
            // rendering.
            while (Board.ScrollBox.ContentHorizontalOffset > 0 || Board.ScrollBox.ContentVerticalOffset > 0)
            {
                DrawingBoardVM.Scale.Current -= 0.1;

                Board.ApplyScale(DrawingBoardVM.Scale.Current);
            }

            // The context gathers the board parts, the scale and the style service that BoardSaver
            // draws from; Board.ViewModel.Scale is cast to ScaleService, so it must be of that
            // concrete type.
            var context = new AnnotatingContext(Board.ViewModel.DIContainer, Board.ShapeContainer, Board.DrawingBoard, Board.MainImage, (ScaleService)Board.ViewModel.Scale, DrawingBoardVM.StyleService);
            var saver = new BoardSaver();

            var bitmap = saver.GetBitmap(context);
            return bitmap;
        }

        /// <summary>
        /// Polls the manager for the uploaded drop by id, at most 20 times with 500 ms between
        /// tries, about ten seconds in all.
        /// </summary>
        async Task ReplaceDropItem(DropItem result)
        {
            var attemps = 0;
            DropItem dpi = null;

            while (attemps < 20 && dpi == null)
            {
                await PutTaskDelay(500);
                dpi = Manager.GetDropItemById(result.Data.Id);
                attemps++;
            }


            // Only a found item replaces DropItem and refreshes collections; if it never appears,
            // the old DropItem remains, while UpdateWindowReference still moves the window key to
            // the new id.
            if (dpi != null)
            {
                DropItem = dpi;
                RetrieveCollections();
            }
        }

        /// <summary>
        /// The previous key is captured before DropIdentifier changes, so the manager receives the
        /// key the window was registered under before the upload, while DropIdentifier ends up
        /// holding the new drop id.
        /// </summary>
        void UpdateWindowReference(DropItem result)
        {
            var windowKey = DropIdentifier.ToString();
            DropIdentifier = result.Data.Id.ToString();

            Manager.UpdateWindowReference(windowKey);
        }

        /// <summary>
        /// Awaitable pause used between polling attempts.
        /// </summary>
        async Task PutTaskDelay(int waitTime)
        {
            await Task.Delay(waitTime);
        }

        /// <summary>
        /// Records the download, then saves the rendered board to a local file through the window
        /// service.
        /// </summary>
        async void DoSaveToDiskCommand()
        {

            await _tracking.FileDownloaded(CampaignMedium.AnnotateNotification);

            var name = String.Empty;

            // The suggested name is DropName plus .png when a name is set; otherwise it is the
            // drop's stored name, or a time-stamped Image name with .png when there is no drop.
            if (string.IsNullOrEmpty(DropName))
            {
                name = DropItem == null ? PluginResult.AppendTimeToName("Image") + ".png" : DropItem.Data.Name;
            }
            else
            {
                name = DropName + ".png";
            }

            var image = RenderImage();

            _commonServices.Window.SaveImageToDisk(name, image);
        }

        /// <summary>
        /// Rename is offered when the name is non-empty and differs from OriginalName.
        /// </summary>
        bool CanExecuteRenameCommand()
        {
            if (!string.IsNullOrEmpty(DropName) && DropName != OriginalName)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Renames on the server with the stored extension kept, then makes the new name the
        /// baseline; on failure the edited name goes back to OriginalName, so the box matches the
        /// server again.
        /// </summary>
        async void DoRenameCommand()
        {
            try
            {
                IsBusy = true;
                IsBusyMessage = "Renaming drop";

                await _itemService.RenameAsync(DropItem.Data, DropName + Path.GetExtension(DropItem.Data.Name));

                OriginalName = DropName;

                CommandManager.InvalidateRequerySuggested();

                _commonServices.Notification.ShowMessage(string.Empty, "Drop name changed");

                await _tracking.DropRenamed(CampaignMedium.AnnotateNotification);

                IsBusy = false;
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Unable to execute rename command.", ex));
                _commonServices.Notification.ShowError(string.Empty, "Unable to rename drop");
                DropName = OriginalName;
                IsBusy = false;
            }
        }

        /// <summary>
        /// The copy-link commands share one flow: an optional silent save, a tracking event, then
        /// CopyToClipboard with a selector for the wanted URL. This one copies the drop page URL.
        /// </summary>
        async void DoCopyLinkCommand(bool saveFirst)
        {
            try
            {
                if (saveFirst)
                {
                    await DoSilentSaveCommand();
                }

                await _tracking.ItemCopied(CampaignMedium.AnnotateCopy, ContentCopyType.Link);

                CopyToClipboard(DropItem, d => d.Url);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoClipboardException("Unable to copy link.", ex));
                _commonServices.Notification.ShowError(string.Empty, "Unable to copy link");
            }
        }

        /// <summary>
        /// Same flow, copying ContentUrl, the direct link to the file.
        /// </summary>
        async void DoCopyDirectLinkCommand(bool saveFirst)
        {
            try
            {
                if (saveFirst)
                {
                    await DoSilentSaveCommand();
                }

                await _tracking.ItemCopied(CampaignMedium.AnnotateCopy, ContentCopyType.DirectLink);

                CopyToClipboard(DropItem, d => d.ContentUrl);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoClipboardException("Unable to copy link.", ex));
                _commonServices.Notification.ShowError(string.Empty, "Unable to copy link");
            }
        }

        /// <summary>
        /// Same flow, copying DownloadUrl.
        /// </summary>
        async void DoCopyDownloadLinkCommand(bool saveFirst)
        {
            try
            {
                if (saveFirst)
                {
                    await DoSilentSaveCommand();
                }

                await _tracking.ItemCopied(CampaignMedium.AnnotateCopy, ContentCopyType.DownloadLink);

                CopyToClipboard(DropItem, d => d.DownloadUrl);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoClipboardException("Unable to copy link.", ex));
                _commonServices.Notification.ShowError(string.Empty, "Unable to copy link");
            }

        }

        /// <summary>
        /// Copies the rendered board image itself rather than a link, so no save is needed first.
        /// </summary>
        async void DoCopyContentCommand()
        {
            await _tracking.ItemCopied(CampaignMedium.AnnotateCopy, ContentCopyType.Image);

            _clipboard.SetClipboardFromImage(RenderImage());
            _notify.ShowMessage(string.Empty, "Image content is ready");
        }

        /// <summary>
        /// Optionally saves, then opens the comments window for the current DropItem, which after a
        /// successful save is the uploaded drop.
        /// </summary>
        async void DoViewCommentsCommandAsync(bool saveFirst)
        {
            try
            {
                if (saveFirst)
                {
                    await DoSilentSaveCommand();
                }

                await _tracking.ModalCommentsOpened(CampaignMedium.Gallery);

                _commonServices.Window.Comments(DropItem);

            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Unable to execute view comments command.", ex));
                _commonServices.Notification.ShowError(string.Empty, "Unable to view comments");
            }
        }

        /// <summary>
        /// Makes the drop private on the server and applies the result; when asked, the drop is
        /// saved first, so the change applies to the latest upload.
        /// </summary>
        async void DoMakePrivateCommand(bool saveFirst)
        {
            try
            {
                if (saveFirst)
                {
                    await DoSilentSaveCommand();
                }

                var result = await _itemService.SetPrivacyAsync(DropItem.Data, true);

                AfterPrivacyChanged(result);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Unable to execute make private command.", ex));
                _commonServices.Notification.ShowError(string.Empty, "Unable to make drop private");
            }
        }

        /// <summary>
        /// Mirror of DoMakePrivateCommand with privacy set to false.
        /// </summary>
        async void DoMakePublicCommand(bool saveFirst)
        {
            try
            {
                if (saveFirst)
                {
                    await DoSilentSaveCommand();
                }

                var result = await _itemService.SetPrivacyAsync(DropItem.Data, false);

                AfterPrivacyChanged(result);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Unable to execute make public command.", ex));
                _commonServices.Notification.ShowError(string.Empty, "Unable to make drop public");
            }
        }

        /// <summary>
        /// Copies the privacy flag and the URL from the server result into the local drop data,
        /// since the link changes with privacy, then copies the new URL, announces the change and
        /// updates the shorten and lengthen buttons.
        /// </summary>
        async void AfterPrivacyChanged(BrariVoItem obj)
        {
            DropItem.Data.Private = obj.Private;
            DropItem.Data.Url = obj.Url;

            await _tracking.ItemLinkLengthChanged(CampaignMedium.Gallery);

            await _commonServices.Clipboard.SetClipboard(obj.Url, true);
            _commonServices.Notification.DropPrivacyChanged(obj);

            SetPrivacyVisibilityButtons();
        }

        /// <summary>
        /// Opens the drop page through the navigator with the user's token, after an optional save.
        /// </summary>
        async void DoOpenInBrowserCommand(bool saveFirst)
        {
            if (saveFirst)
            {
                await DoSilentSaveCommand();
            }

            // Checked after the save, because the save may have replaced DropItem.
            if (DropItem == null || DropItem.Data == null || string.IsNullOrEmpty(DropItem.Data.Url))
            {
                return;
            }

            await _tracking.FileOpenedInBrowser(CampaignMedium.Gallery);

            _clientBrowser.OpenWithToken(DropItem.Data.Url);
        }

        /// <summary>
        /// Deletes the drop on the server, then asks the host to close the window.
        /// </summary>
        async void DoDeleteCommand()
        {
            try
            {
                // This return still passes through finally, so CloseRequested fires even when
                // there is no drop.
                if (DropItem == null)
                {
                    return;
                }

                IsBusy = true;
                IsBusyMessage = "Deleting drop";

                await _tracking.DropDeleted(CampaignMedium.Gallery);

                await _itemService.DeleteAsync(DropItem.Data);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Unable to execute delete command.", ex));
                _commonServices.Notification.ShowError(string.Empty, "Unable to delete drop item");
            }
            finally
            {
                // The window closes after a success and after a logged failure alike.
                IsBusy = false;
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only records the cancel event; it changes no state.
        /// </summary>
        async void DoCancelCommand()
        {
            await _tracking.AnnotateCancel(CampaignMedium.Annotate);
        }

        #endregion

        #region Image Methods
        /// <summary>
        /// Tries once to load the image at path into the board; returns false when the file does
        /// not exist or cannot be decoded, and DoInitializeImage then tries again.
        /// </summary>
        bool LoadImage(string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    // IgnoreImageCache and BypassCache make WPF read the file fresh even if the
                    // same path was loaded before, and OnLoad decodes the whole image during
                    // EndInit, so the file is not kept open afterwards.
                    bmp.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.UriCachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
                    bmp.UriSource = new Uri(path);
                    bmp.EndInit();

                    DrawingBoardVM.ChangeMainImage(bmp);

                    InitializeWindowSize((int)bmp.Width, (int)bmp.Height);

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
        /// Sizes and centres the window around an image, resets the scale for small images and
        /// picks a stroke thickness from the image height.
        /// </summary>
        void InitializeWindowSize(int imageWidth, int imageHeight)
        {
            // The screen limits keep 20 units of width and 40 of height spare.
            var maxScreenWidth = (int)SystemParameters.PrimaryScreenWidth - 20;
            var maxScreenHeight = (int)SystemParameters.PrimaryScreenHeight - 40;
            var defaultWidth = 880;
            var defaultHeight = 590;

            // The window leaves 160 units around the image, clamped between the 880 by 590 default
            // and the screen limits. On a 1920 by 1080 screen a 1000 by 700 image gives limits of
            // 1900 by 1040, a 1160 by 860 window, Left 370 and Top 90.
            var width = imageWidth + 160;
            var height = imageHeight + 160;

            // A 400 by 200 image gives 560 by 360, and both values are raised to the 880 by 590
            // minimum.
            if (width < defaultWidth)
            {
                width = defaultWidth;
            }
            else if (width > maxScreenWidth)
            {
                width = maxScreenWidth;
            }

            if (height < defaultHeight)
            {
                height = defaultHeight;
            }
            else if (height > maxScreenHeight)
            {
                height = maxScreenHeight;
            }

            WindowWidth = width;
            WindowHeight = height;

            WindowLeft = (maxScreenWidth - WindowWidth) / 2;
            WindowTop = (maxScreenHeight - WindowHeight) / 2;

            // The scale is reset to 1.0 only when the image is smaller than the limits in both
            // directions; otherwise the current scale stays.
            if (imageWidth < maxScreenWidth && imageHeight < maxScreenHeight)
            {
                _scaleService.Current = 1.0;
            }

            // The stroke thickness grows with image height so that marks stay visible: 3 up to
            // 300, 5 up to 500, 8 up to 800, 12 up to 1200, 15 up to 1500, 18 up to 1800 and 21
            // above that. The 700-high example gets 8.
            var thickness = 3.0;

            if (imageHeight > 300 && imageHeight <= 500)
            {
                thickness = 5.0;
            }
            else if (imageHeight > 500 && imageHeight <= 800)
            {
                thickness = 8.0;
            }
            else if (imageHeight > 800 && imageHeight <= 1200)
            {
                thickness = 12.0;
            }
            else if (imageHeight > 1200 && imageHeight <= 1500)
            {
                thickness = 15.0;
            }
            else if (imageHeight > 1500 && imageHeight <= 1800)
            {
                thickness = 18.0;
            }
            else if (imageHeight > 1800)
            {
                thickness = 21.0;
            }

            // The thickness is applied to the style whose label is exactly Stroke thickness; if no
            // label matches, no thickness changes.
            foreach (ShapeStyleEditable thicknessStyle in DrawingBoardVM.ToolbarVM.ToolsVM.PropsVM.AvailableItems)
            {
                if (thicknessStyle.Label.Equals("Stroke thickness"))
                {
                    thicknessStyle.Value = thickness;
                }
            }
        }

        /// <summary>
        /// Fits the current main image into the given window size.
        /// </summary>
        public void AutoFit(System.Windows.Size windowSize)
        {
            AutoFit(windowSize, DrawingBoardVM.MainImage);
        }

        /// <summary>
        /// Does nothing until an image is loaded.
        /// </summary>
        public void AutoFit(System.Windows.Size windowSize, ImageSource bitmap)
        {
            if (bitmap == null)
            {
                return;
            }

            AutoFit(windowSize, bitmap.Width, bitmap.Height);
        }

        /// <summary>
        /// Picks the largest scale that fits the image into the window minus 60 units of width and
        /// 160 of height, capped at 2. A 1000 by 800 window and a 1880 by 1280 image give 940/1880
        /// and 640/1280, both 0.5; a 100 by 100 image gives 9.4 and 6.4, capped to 2.
        /// </summary>
        public void AutoFit(System.Windows.Size windowSize, double imageWidth, double imageHeight)
        {
            double scaleX1 = (windowSize.Width - 60) / imageWidth;
            double scaleY2 = (windowSize.Height - 160) / imageHeight;

            var scale = Math.Min(scaleX1, scaleY2);

            const double MAX_SCALE = 2.0;

            if (scale > MAX_SCALE)
            {
                scale = MAX_SCALE;
            }

            _scaleService.Current = scale;
        }

        /// <summary>
        /// Converts a GDI+ bitmap into a WPF BitmapSource through a native HBITMAP.
        /// </summary>
        public static BitmapSource ToBitmapSource(Bitmap source)
        {
            BitmapSource bitSrc = null;

            // GetHbitmap creates a GDI object that the garbage collector does not free, so the
            // finally block releases it with DeleteObject whether or not the conversion succeeded.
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
                // On a Win32 failure the method returns null instead of throwing.
                bitSrc = null;
            }
            finally
            {
                NativeMethods.DeleteObject(hBitmap);
            }

            return bitSrc;
        }

        #endregion

        #region Region Handeling
        /// <summary>
        /// Forwards key releases to the drawing board unless a collection name is being typed.
        /// </summary>
        internal void WindowKeyUp(object sender, KeyEventArgs e)
        {
            if (!IgnoreKeyboardEvents)
            {
                DrawingBoardVM.HandleKeyUp(e);
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// A private drop shows the shorten option and a public one the lengthen option; before the
        /// drop exists neither is shown.
        /// </summary>
        void SetPrivacyVisibilityButtons()
        {
            if (IsDropCreated)
            {
                IsShortenLinkVisible = DropItem.Data.Private;
                IsLenghtenLinkVisible = !DropItem.Data.Private;
            }
            else
            {
                IsLenghtenLinkVisible = false;
                IsShortenLinkVisible = false;
            }
        }

        /// <summary>
        /// Copies the string that action selects from the drop data and shows a link-copied notice
        /// saying whether the copy worked; a null item or an empty string copies nothing and shows
        /// nothing.
        /// </summary>
        async Task CopyToClipboard(DropItem item, Func<BrariVoItem, string> action)
        {
            if (item == null)
            {
                return;
            }

            var source = action.Invoke(item.Data);

            if (!string.IsNullOrEmpty(source))
            {
                var isCopied = await _commonServices.Clipboard.SetClipboard(source, true);
                _notify.LinkCopied(item.Data, isCopied);
            }
        }
        #endregion

        #region Tracking Commands
        /// <summary>
        /// Reports which viewer opened; video content is reported as gif when the drop data marks
        /// it as a GIF, and Content values outside the three cases send nothing.
        /// </summary>
        void DoViewerLaunchedTrackingCommand()
        {
            switch (Content)
            {
                case ContentType.Image:
                    _tracking.ViewerLaunched(CampaignMedium.Viewer, "image");
                    break;
                case ContentType.Video:
                    _tracking.ViewerLaunched(CampaignMedium.Viewer, (DropItem.Data.IsGif ? "gif" : "video"));
                    break;
                case ContentType.File:
                    _tracking.ViewerLaunched(CampaignMedium.Viewer, "file");
                    break;
            }
        }

        /// <summary>
        /// This and the tracking commands after it only forward an event to the tracking service
        /// with a fixed medium; they change no state.
        /// </summary>
        void DoVideoPlayTrackingCommand()
        {
            _tracking.VideoPlayed(CampaignMedium.Viewer);
        }

        void DoCollectionsOpenedTrackingCommand()
        {
            _tracking.CollectionsOpened(CampaignMedium.Annotate);
        }
        void DoCollectionSelectedTrackingCommand(bool selected)
        {
            _tracking.CollectionSelected(CampaignMedium.AnnotateModal, selected);
        }

        void DoSharetoModalTrackingCommand()
        {
            _tracking.ShareToModalOpened(CampaignMedium.Annotate);
        }

        void DoViewerMoreMenuTrackingCommand()
        {
            _tracking.ViewerMoreMenuOpened(CampaignMedium.Annotate);
        }
        #endregion
    }
}

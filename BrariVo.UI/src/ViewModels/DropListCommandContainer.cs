/*
 * Backs the per-item actions of a drop list in a WPF view with bindable commands, each taking the
 * clicked DropItem as its parameter. The constructor stores the injected logger, item service,
 * session manager, owning DropListViewModel and reporting medium, resolves the window, tracking,
 * notification and clipboard services from the service locator, then builds every command and
 * reads the account's abilities. Handlers are async void and catch their own exceptions, so
 * failures end up in the log or a notification rather than on the dispatcher. Most handlers first
 * await a tracking event and then open a window, fill the clipboard or call the item service.
 * Privacy, rename, cancel-rename and trash results flow back into the parent list through
 * ReplaceItem, DataSource_Removed and GetMoreItems.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Data.Exceptions;
using BrariVo.Data.Services;
using ZalbeVo;
using CommonServiceLocator;
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
	public class DropListCommandContainer : GalaSoft.MvvmLight.ObservableObject
	{
		/// <summary>
		/// Medium reported with the copy, download, share, comment and open-in-browser tracking
		/// events; secure-drop, rename, delete and privacy-change tracking use the fixed
		/// Desktop_AppActionBar value instead.
		/// </summary>
		private readonly CampaignMedium _uiSource;
		/// <summary>
		/// Owning list: cancel-rename swaps a refreshed item into it, and delete removes from it
		/// and may ask it to load more.
		/// </summary>
		private readonly DropListViewModel _parent;

		private readonly ILogger _logger;
		private readonly ISessionManager _sessionManager;
		private readonly ITrackingService _tracking;
		private readonly INotificationService _notify;
		private readonly IClipboard _clipboard;
		private readonly IWindowManager _windowManager;

		private readonly ItemService _itemService;

		public DropListCommandContainer(ILogger logger, ItemService itemService, ISessionManager sessionManager, DropListViewModel parent, CampaignMedium uiSource)
		{
			this._logger = logger;
			this._itemService = itemService;
			this._parent = parent;
			this._uiSource = uiSource;
			this._sessionManager = sessionManager;

			// These four are taken from the global service locator rather than the constructor, so
			// the locator must already be configured when a container is created.
			this._windowManager = ServiceLocator.Current.GetInstance<IWindowManager>();
			this._tracking = ServiceLocator.Current.GetInstance<ITrackingService>();
			this._notify = ServiceLocator.Current.GetInstance<INotificationService>();
			this._clipboard = ServiceLocator.Current.GetInstance<IClipboard>();
			// Runs last because it reads _sessionManager, which must be assigned by then.
			this.CreateCommands();
		}

		/// <summary>
		/// Each command and flag below follows one pattern: a backing field plus a name constant
		/// passed to Set, so ObservableObject raises PropertyChanged with that name only when the
		/// stored value actually changes.
		/// </summary>
		private const string DropDownOpeningCommand_Property = "DropDownOpeningCommand";
		private ICommand _DropDownOpeningCommand;
		public ICommand DropDownOpeningCommand
		{
			get { return this._DropDownOpeningCommand; }
			set { this.Set(DropDownOpeningCommand_Property, ref this._DropDownOpeningCommand, value); }
		}

		private const string HandleReturnCommand_Property = "HandleReturnCommand";
		private ICommand _HandleReturnCommand;
		public ICommand HandleReturnCommand
		{
			get { return this._HandleReturnCommand; }
			set { this.Set(HandleReturnCommand_Property, ref this._HandleReturnCommand, value); }
		}

		private const string OpenAnnotationCommand_Property = "OpenAnnotationCommand";
		private ICommand _OpenAnnotationCommand;
		public ICommand OpenAnnotationCommand
		{
			get { return this._OpenAnnotationCommand; }
			set { this.Set(OpenAnnotationCommand_Property, ref this._OpenAnnotationCommand, value); }
		}

		private const string CopyLinkCommand_Property = "CopyLinkCommand";
		private ICommand _CopyLinkCommand;
		public ICommand CopyLinkCommand
		{
			get { return this._CopyLinkCommand; }
			set { this.Set(CopyLinkCommand_Property, ref this._CopyLinkCommand, value); }
		}

		private const string CopyDirectLinkCommand_Property = "CopyDirectLinkCommand";
		private ICommand _CopyDirectLinkCommand;
		public ICommand CopyDirectLinkCommand
		{
			get { return this._CopyDirectLinkCommand; }
			set { this.Set(CopyDirectLinkCommand_Property, ref this._CopyDirectLinkCommand, value); }
		}

		private const string CopyDownloadLinkCommand_Property = "CopyDownloadLinkCommand";
		private ICommand _CopyDownloadLinkCommand;
		public ICommand CopyDownloadLinkCommand
		{
			get { return this._CopyDownloadLinkCommand; }
			set { this.Set(CopyDownloadLinkCommand_Property, ref this._CopyDownloadLinkCommand, value); }
		}

		private const string CopyContent_Property = "CopyContent";
		private ICommand _CopyContent;
		public ICommand CopyContent
		{
			get { return this._CopyContent; }
			set { this.Set(CopyContent_Property, ref this._CopyContent, value); }
		}

		private const string DownloadFileCommand_Property = "DownloadFileCommand";
		private ICommand _DownloadFileCommand;
		public ICommand DownloadFileCommand
		{
			get { return this._DownloadFileCommand; }
			set { this.Set(DownloadFileCommand_Property, ref this._DownloadFileCommand, value); }
		}

		private const string ShareCommand_Property = "ShareCommand";
		private ICommand _ShareCommand;
		public ICommand ShareCommand
		{
			get { return this._ShareCommand; }
			set { this.Set(ShareCommand_Property, ref this._ShareCommand, value); }
		}

		private const string AddCommentCommand_Property = "AddCommentCommand";
		private ICommand _AddCommentCommand;
		public ICommand AddCommentCommand
		{
			get { return this._AddCommentCommand; }
			set { this.Set(AddCommentCommand_Property, ref this._AddCommentCommand, value); }
		}

		private const string OpenInBrowserCommand_Property = "OpenInBrowserCommand";
		private ICommand _OpenInBrowserCommand;
		public ICommand OpenInBrowserCommand
		{
			get { return this._OpenInBrowserCommand; }
			set { this.Set(OpenInBrowserCommand_Property, ref this._OpenInBrowserCommand, value); }
		}

		private const string MakePrivateCommand_Property = "MakePrivateCommand";
		private ICommand _MakePrivateCommand;
		public ICommand MakePrivateCommand
		{
			get { return this._MakePrivateCommand; }
			set { this.Set(MakePrivateCommand_Property, ref this._MakePrivateCommand, value); }
		}

		private const string MakePublicCommand_Property = "MakePublicCommand";
		private ICommand _MakePublicCommand;
		public ICommand MakePublicCommand
		{
			get { return this._MakePublicCommand; }
			set { this.Set(MakePublicCommand_Property, ref this._MakePublicCommand, value); }
		}

		private const string SecureDropCommand_Property = "SecureDropCommand";
		private ICommand _SecureDropCommand;
		public ICommand SecureDropCommand
		{
			get { return this._SecureDropCommand; }
			set { this.Set(SecureDropCommand_Property, ref this._SecureDropCommand, value); }
		}

		private const string RenameCommand_Property = "RenameCommand";
		private ICommand _RenameCommand;
		public ICommand RenameCommand
		{
			get { return this._RenameCommand; }
			set { this.Set(RenameCommand_Property, ref this._RenameCommand, value); }
		}

		private const string RenameAcceptCommand_Property = "RenameAcceptCommand";
		private ICommand _RenameAcceptCommand;
		public ICommand RenameAcceptCommand
		{
			get { return this._RenameAcceptCommand; }
			set { this.Set(RenameAcceptCommand_Property, ref this._RenameAcceptCommand, value); }
		}

		private const string RenameCancelCommand_Property = "RenameCancelCommand";
		private ICommand _RenameCancelCommand;
		public ICommand RenameCancelCommand
		{
			get { return this._RenameCancelCommand; }
			set { this.Set(RenameCancelCommand_Property, ref this._RenameCancelCommand, value); }
		}

		private const string MoveToTrashCommand_Property = "MoveToTrashCommand";
		private ICommand _MoveToTrashCommand;
		public ICommand MoveToTrashCommand
		{
			get { return this._MoveToTrashCommand; }
			set { this.Set(MoveToTrashCommand_Property, ref this._MoveToTrashCommand, value); }
		}

		/// <summary>
		/// Set once in CreateCommands from the account's abilities and not re-read afterwards, so a
		/// later change in abilities is not reflected here.
		/// </summary>
		private const string CanAnnotate_Property = "CanAnnotate";
		private bool _CanAnnotate;
		public bool CanAnnotate
		{
			get { return this._CanAnnotate; }
			set { this.Set(CanAnnotate_Property, ref this._CanAnnotate, value); }
		}

		private const string CanAddComment_Property = "CanAddComment";
		private bool _CanAddComment;
		public bool CanAddComment
		{
			get { return this._CanAddComment; }
			set { this.Set(CanAddComment_Property, ref this._CanAddComment, value); }
		}

		private const string CanChangeShareSettings_Property = "CanChangeShareSettings";
		private bool _CanChangeShareSettings;
		public bool CanChangeShareSettings
		{
			get { return this._CanChangeShareSettings; }
			set { this.Set(CanChangeShareSettings_Property, ref this._CanChangeShareSettings, value); }
		}

		private void CreateCommands()
		{
			// Commands built without a second delegate can always execute; only CopyContent,
			// MakePrivateCommand and MakePublicCommand get a predicate, which the WPF RelayCommand
			// re-evaluates with the bound DropItem whenever the command manager requeries.
			this.DropDownOpeningCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoDropDownOpeningCommand);
			this.HandleReturnCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoHandleReturnCommand);
			this.OpenAnnotationCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoOpenAnnotationCommand);
			this.CopyLinkCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoCopyLinkCommand);
			this.CopyDirectLinkCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoCopyDirectLinkCommand);
			this.CopyDownloadLinkCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoCopyDownloadLinkCommand);
			this.CopyContent = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoCopyContent, this.CanCopyContent);
			this.DownloadFileCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoDownloadFileCommand);
			this.ShareCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoShareCommand);
			this.AddCommentCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoAddCommentCommand);
			this.OpenInBrowserCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoOpenInBrowserCommand);
			this.MakePrivateCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoMakePrivateCommand, this.CanMakePrivateCommand);
			this.MakePublicCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoMakePublicCommand, this.CanMakePublicCommand);
			this.SecureDropCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoSecureDropCommand);
			this.RenameCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoRenameCommand);
			this.RenameAcceptCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoRenameAcceptCommand);
			this.RenameCancelCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoRenameCancelCommand);
			this.MoveToTrashCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DropItem>(this.DoMoveToTrashCommand);

			// Session and Account must be non-null here, or construction fails before the ability
			// flags are set.
			var abilities = this._sessionManager.Session.Account.Abilities;
			this.CanAddComment = abilities.Comment;
			this.CanAnnotate = abilities.Annotate;
		}

		/// <summary>
		/// Only records that the item's menu opened; the item parameter is not used.
		/// </summary>
		private async void DoDropDownOpeningCommand(DropItem obj)
		{
			try
			{
				await this._tracking.ItemMoreMenuOpened();
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		/// <summary>
		/// Return on an item opens the annotation window only outside rename mode, so pressing
		/// Return to finish typing a name does not also open the annotator.
		/// </summary>
		private void DoHandleReturnCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			if (!obj.IsEditing)
			{
				this.DoOpenAnnotationCommand(obj);
			}
		}

		/// <summary>
		/// A failure to open the window is logged only; the user sees no notification.
		/// </summary>
		private void DoOpenAnnotationCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				this._windowManager.Annotate(obj);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		/// <summary>
		/// The three copy-link handlers differ only in the tracking type and the selector handed to
		/// CopyToClipboard: Url, ContentUrl or DownloadUrl. Tracking is awaited first, so if it
		/// throws nothing is copied.
		/// </summary>
		private async void DoCopyLinkCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				await this._tracking.ItemCopied(this._uiSource, ContentCopyType.PrivateUrl);
				await this.CopyToClipboard(obj, drop => drop.Url);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		private async void DoCopyDirectLinkCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				await this._tracking.ItemCopied(this._uiSource, ContentCopyType.DirectLink);
				await this.CopyToClipboard(obj, drop => drop.ContentUrl);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		private async void DoCopyDownloadLinkCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				await this._tracking.ItemCopied(this._uiSource, ContentCopyType.DownloadLink);
				await this.CopyToClipboard(obj, drop => drop.DownloadUrl);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		/// <summary>
		/// Enabled only when the cached file is on disk and the data is an image or GIF. For
		/// example, a cached PDF gives false, and an image whose cache file is not yet written also
		/// gives false; File.Exists returns false for a null or empty path.
		/// </summary>
		private bool CanCopyContent(DropItem arg)
		{
			if (arg == null)
			{
				return false;
			}

			return File.Exists(arg.CachePath) && (arg.Data.IsImage || arg.Data.IsGif);
		}

		private async void DoCopyContent(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				await this._tracking.ItemCopied(this._uiSource, ContentCopyType.Content);
				// The GIF case is tested first and hands the whole item to the clipboard, while
				// still images go by cache path; the early return stops the image message from
				// showing after the GIF one.
				if (obj.Data.IsGif)
				{
					this._clipboard.SetClipboardFromGif(obj);
					this._notify.ShowMessage(string.Empty, "Gif content is ready", null, false);
					return;
				}
				this._clipboard.SetClipboardFromImagePath(obj.CachePath);
				this._notify.ShowMessage(string.Empty, "Image content is ready", null, false);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		private async void DoDownloadFileCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				await this._tracking.FileDownloaded(this._uiSource);
				this._windowManager.DownloadFile(obj);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		private async void DoShareCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				await this._tracking.ModalShareOpened(this._uiSource);
				this._windowManager.ShareDrop(obj);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		private async void DoAddCommentCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				await this._tracking.ModalCommentsOpened(this._uiSource);
				this._windowManager.Comments(obj);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		private async void DoOpenInBrowserCommand(DropItem obj)
		{
			// Data and its Url are checked as well as the item, because Url is passed straight to
			// the navigator and a null or empty value skips the tracking event too.
			if (obj == null || obj.Data == null || String.IsNullOrEmpty(obj.Data.Url))
			{
				return;
			}

			try
			{
				await this._tracking.FileOpenedInBrowser(this._uiSource);
				// The navigator is resolved on each call rather than held in a field.
				ServiceLocator.Current.GetInstance<IBrariVoNavigator>().OpenWithToken(obj.Data.Url);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		/// <summary>
		/// CanMakePrivateCommand and CanMakePublicCommand test opposite values of Data.Private, so
		/// for any non-null item exactly one of the two commands is enabled.
		/// </summary>
		private bool CanMakePrivateCommand(DropItem arg)
		{
			return arg != null && !arg.Data.Private;
		}

		private async void DoMakePrivateCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				// The updated item from SetPrivacyAsync goes to AfterPrivacyChanged, which is
				// async void and is not awaited; its own failures are caught inside it, not by the
				// handlers below.
				this.AfterPrivacyChanged(await this._itemService.SetPrivacyAsync(obj.Data, true));
			}
			catch (BrariVoInvalidDataException exception)
			{
				this._logger.Error(exception, false);
				this._notify.ShowError(string.Empty, "Unable to make drop private");
			}
			catch (BrariVoOutdatedAppVersionException e)
			{
				this._notify.ShowError("Error", e.Message);
				await this._sessionManager.CloseSession();
			}
			catch (BrariVoAccessDeniedException exception)
			{
				this._logger.Error(exception, false);
				this._notify.ShowError(string.Empty, "Unable to make drop private");
			}
			catch (BrariVoNotFoundException exception)
			{
				this._logger.Error(exception, false);
				this._notify.ShowError(string.Empty, "Unable to make drop private");
			}
			catch (BrariVoConnectionException)
			{
				this._notify.ShowError(string.Empty, "Unable to make drop private");
			}
			catch (SocketException ex)
			{
				this._notify.ShowError(ex);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
				this._notify.ShowError(string.Empty, "Unable to make drop private");
			}
		}

		private bool CanMakePublicCommand(DropItem arg)
		{
			return arg != null && arg.Data.Private;
		}

		/// <summary>
		/// Mirror of DoMakePrivateCommand with false passed to SetPrivacyAsync and "public" in the
		/// messages; the catch order and its effects are the same.
		/// </summary>
		private async void DoMakePublicCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				this.AfterPrivacyChanged(await this._itemService.SetPrivacyAsync(obj.Data, false));
			}
			catch (BrariVoInvalidDataException exception)
			{
				this._logger.Error(exception, false);
				this._notify.ShowError(string.Empty, "Unable to make drop public");
			}
			catch (BrariVoOutdatedAppVersionException e)
			{
				this._notify.ShowError("Error", e.Message);
				await this._sessionManager.CloseSession();
			}
			catch (BrariVoAccessDeniedException exception)
			{
				this._logger.Error(exception, false);
				this._notify.ShowError(string.Empty, "Unable to make drop public");
			}
			catch (BrariVoNotFoundException exception)
			{
				this._logger.Error(exception, false);
				this._notify.ShowError(string.Empty, "Unable to make drop public");
			}
			catch (BrariVoConnectionException)
			{
				this._notify.ShowError(string.Empty, "Unable to make drop public");
			}
			catch (SocketException ex)
			{
				this._notify.ShowError(ex);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
				this._notify.ShowError(string.Empty, "Unable to make drop public");
			}
		}

		/// <summary>
		/// Tracked with the fixed action-bar medium, not _uiSource, before the secure-drop window
		/// opens.
		/// </summary>
		private async void DoSecureDropCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				await this._tracking.DropSecurityAndPrivacyOpened(CampaignMedium.Desktop_AppActionBar);
				this._windowManager.SecureDrop(obj);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}

		/// <summary>
		/// Enters rename mode: IsolateName runs before IsEditing is set, and both are skipped when
		/// the item is already editing, so a second rename request does not call IsolateName again.
		/// </summary>
		private void DoRenameCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			if (!obj.IsEditing)
			{
				obj.IsolateName();
				obj.IsEditing = true;
			}
		}

		private async void DoRenameAcceptCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			if (obj.IsEditing)
			{
				try
				{
					// AppendExtensionToName runs before Data.Name is read for RenameAsync, so the
					// service receives the name as it stands after that call.
					obj.AppendExtensionToName();
					await this._tracking.DropRenamed(CampaignMedium.Desktop_AppActionBar);
					await this._itemService.RenameAsync(obj.Data, obj.Data.Name);
					// Reached only when the rename succeeds; any exception below leaves the item
					// in rename mode so the user can retry or cancel.
					obj.IsEditing = false;
				}
				catch (BrariVoInvalidDataException exception)
				{
					this._logger.Error(exception, false);
					this._notify.ShowError(string.Empty, "Unable to rename drop");
				}
				catch (BrariVoOutdatedAppVersionException e)
				{
					this._notify.ShowError("Error", e.Message);
					await this._sessionManager.CloseSession();
				}
				catch (BrariVoAccessDeniedException exception)
				{
					this._logger.Error(exception, false);
					this._notify.ShowError(string.Empty, "Unable to rename drop");
				}
				catch (BrariVoNotFoundException exception)
				{
					this._logger.Error(exception, false);
					this._notify.ShowError(string.Empty, "Unable to rename drop");
				}
				catch (BrariVoConnectionException)
				{
					this._notify.ShowError(string.Empty, "Unable to rename drop");
				}
				catch (SocketException ex)
				{
					this._notify.ShowError(ex);
				}
				catch (Exception e)
				{
					this._logger.Error(e, true);
					this._notify.ShowError(string.Empty, "Unable to rename drop");
				}
			}
		}

		/// <summary>
		/// Cancel discards the typed name by fetching the item again by its Href and replacing the
		/// list entry with a fresh DropItem; errors are mostly only logged, with no message shown.
		/// </summary>
		private async void DoRenameCancelCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			if (obj.IsEditing)
			{
				try
				{
					obj.AppendExtensionToName();
					var item = await this._itemService.GetItemAsync(obj.Data.Href);

					// A null result leaves the list as it is, but editing still ends on the next
					// line.
					if (item != null)
					{
						this._parent.ReplaceItem(new DropItem(item));
					}
					// Clears the flag on the instance passed in, which after ReplaceItem may no
					// longer be the one shown in the list; on any exception this line is skipped
					// and the item stays in rename mode.
					obj.IsEditing = false;
				}
				catch (BrariVoInvalidDataException exception)
				{
					this._logger.Error(exception, false);
				}
				catch (BrariVoOutdatedAppVersionException e)
				{
					this._notify.ShowError("Error", e.Message);
					await this._sessionManager.CloseSession();
				}
				catch (BrariVoAccessDeniedException exception)
				{
					this._logger.Error(exception, false);
				}
				catch (BrariVoNotFoundException exception)
				{
					this._logger.Error(exception, false);
				}
				catch (BrariVoConnectionException)
				{
				}
				catch (SocketException ex)
				{
					this._notify.ShowError(ex);
				}
				catch (Exception e)
				{
					this._logger.Error(e, true);
				}
			}
		}

		/// <summary>
		/// Tracks the deletion, then asks the service to delete the item; the item leaves the
		/// parent list only when the service returns an item whose DeletedAt is set.
		/// </summary>
		private async void DoMoveToTrashCommand(DropItem obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				await this._tracking.DropDeleted(CampaignMedium.Desktop_AppActionBar);
				var item = await this._itemService.DeleteAsync(obj.Data);
				if (item != null)
				{
					if (item.DeletedAt != null)
					{
						// This container is passed as the sender, along with a new DropItem
						// wrapping the returned data, not the original instance.
						this._parent.DataSource_Removed(this, new EventArgs<DropItem>(new DropItem(item)));
					}
				}

				// Runs whether or not anything was removed: with five drops and one removed, the
				// count drops to four and more items are requested. The two arguments are passed
				// as given.
				if (this._parent.Drops.Count < 5)
				{
					await this._parent.GetMoreItems(false, true);
				}
			}
			catch (BrariVoInvalidDataException exception)
			{
				this._logger.Error(exception, false);
				this._notify.ShowError(string.Empty, "Unable to delete drop item");
			}
			catch (BrariVoOutdatedAppVersionException e)
			{
				this._notify.ShowError("Error", e.Message);
				await this._sessionManager.CloseSession();
			}
			catch (BrariVoAccessDeniedException exception)
			{
				this._logger.Error(exception, false);
				this._notify.ShowError(string.Empty, "Unable to delete drop item");
			}
			catch (BrariVoNotFoundException exception)
			{
				this._logger.Error(exception, false);
				this._notify.ShowError(string.Empty, "Unable to delete drop item");
			}
			catch (BrariVoConnectionException)
			{
				// Only the connection-failure case tells the user to check the connection; other
				// failures share the generic text.
				this._notify.ShowError(string.Empty, "Unable to delete drop item. Check your internet connection.");
			}
			catch (SocketException ex)
			{
				this._notify.ShowError(ex);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
				this._notify.ShowError(string.Empty, "Unable to delete drop item");
			}
		}

		/// <summary>
		/// Reads the plan flag of the current session's account at call time.
		/// </summary>
		private bool IsPro()
		{
			return this._sessionManager.Session.Account.Plan.IsPro;
		}

		/// <summary>
		/// Applies the selector to the item's data; a null or empty result copies nothing and shows
		/// no notification. The value SetClipboard returns is passed to LinkCopied, so the
		/// notification learns whether the copy succeeded.
		/// </summary>
		private async Task CopyToClipboard(DropItem item, Func<BrariVoItem, string> action)
		{
			if (item == null)
			{
				return;
			}

			var result = action(item.Data);
			if (!string.IsNullOrEmpty(result))
			{
				var isSet = await this._clipboard.SetClipboard(result, true);
				this._notify.LinkCopied(item.Data, isSet);
			}
		}

		/// <summary>
		/// Tracks the link change, copies the item's new Url to the clipboard and then announces
		/// the privacy change; unlike CopyToClipboard, the result of SetClipboard is ignored here.
		/// </summary>
		private async void AfterPrivacyChanged(BrariVoItem obj)
		{
			try
			{
				await this._tracking.ItemLinkLengthChanged(CampaignMedium.Desktop_AppActionBar);
				await this._clipboard.SetClipboard(obj.Url, true);
				this._notify.DropPrivacyChanged(obj);
			}
			catch (Exception e)
			{
				this._logger.Error(e, true);
			}
		}
	}
}

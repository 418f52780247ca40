using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.Services;
using BrariVo.Common.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// The comments of one drop: the first page loads when the view is ready, further pages when
	/// the list is scrolled to its end, a new comment is posted with the Comment button, and a
	/// comment the user may delete is removed with its Delete button.
	/// </summary>
	public class CommentListViewModel : WindowViewModelBase
	{
		private ICommentServiceWrapper _commentService;
		private INotificationService _notify;
		private DropItem _drop;
		private int? _nextPage;
		private bool _loaded;

		#region Bindings Variables

		private const string Comments_Property = "Comments";
		private ObservableCollection<CommentItem> _Comments = new ObservableCollection<CommentItem>();

		private const string NewCommentBody_Property = "NewCommentBody";
		private string _NewCommentBody = null;

		private const string ViewIsReady_Property = "ViewIsReady";
		private ICommand _ViewIsReady = null;

		private const string LoadMoreComments_Property = "LoadMoreComments";
		private ICommand _LoadMoreComments = null;

		private const string AddCommentCommand_Property = "AddCommentCommand";
		private WindowCommand _AddCommentCommand = null;

		private const string CancelCommand_Property = "CancelCommand";
		private WindowCommand _CancelCommand = null;

		private const string DeleteCommentCommand_Property = "DeleteCommentCommand";
		private ICommand _DeleteCommentCommand = null;

		#endregion

		public CommentListViewModel(ILogger logger, ICommentServiceWrapper commentService, INotificationService notify) : base(logger)
		{
			_commentService = commentService;
			_notify = notify;
			CreateCommands();
		}

		public bool Initialize(DropItem drop)
		{
			_drop = drop;
			Title = "Comments";
			return true;
		}

		private void CreateCommands()
		{
			ViewIsReady = new RelayCommand(DoLoadComments);
			LoadMoreComments = new RelayCommand(DoLoadComments);
			AddCommentCommand = new WindowCommand(DoAddCommentCommand, () => !IsBusy && !string.IsNullOrWhiteSpace(NewCommentBody)) { Title = "Comment", Type = ButtonType.Primary };
			CancelCommand = new WindowCommand(OnCancel) { Title = "Close" };
			DeleteCommentCommand = new RelayCommand<CommentItem>(DoDeleteCommentCommand, c => c != null && !IsBusy);
			ButtonList.Add(AddCommentCommand);
			ButtonList.Add(CancelCommand);
		}

		#region Bindings

		public ObservableCollection<CommentItem> Comments
		{
			get { return _Comments; }
			set { Set(Comments_Property, ref _Comments, value); }
		}

		public string NewCommentBody
		{
			get { return _NewCommentBody; }
			set { Set(NewCommentBody_Property, ref _NewCommentBody, value); }
		}

		public ICommand ViewIsReady
		{
			get { return _ViewIsReady; }
			set { Set(ViewIsReady_Property, ref _ViewIsReady, value); }
		}

		public ICommand LoadMoreComments
		{
			get { return _LoadMoreComments; }
			set { Set(LoadMoreComments_Property, ref _LoadMoreComments, value); }
		}

		public WindowCommand AddCommentCommand
		{
			get { return _AddCommentCommand; }
			set { Set(AddCommentCommand_Property, ref _AddCommentCommand, value); }
		}

		public WindowCommand CancelCommand
		{
			get { return _CancelCommand; }
			set { Set(CancelCommand_Property, ref _CancelCommand, value); }
		}

		public ICommand DeleteCommentCommand
		{
			get { return _DeleteCommentCommand; }
			set { Set(DeleteCommentCommand_Property, ref _DeleteCommentCommand, value); }
		}

		#endregion

		#region Commands

		/// <summary>
		/// Loads the first page, then the next one on each call until the last page was read.
		/// </summary>
		private async void DoLoadComments()
		{
			if (IsBusy || _drop == null || (_loaded && _nextPage == null))
				return;

			try
			{
				IsBusy = true;
				var page = _loaded
					? await _commentService.GetCommentsAsync(_drop, _nextPage.Value)
					: await _commentService.GetCommentsAsync(_drop);
				_loaded = true;
				_nextPage = page.NextPage;
				if (page.Comments != null)
				{
					foreach (var comment in page.Comments)
						Comments.Add(comment);
				}
			}
			catch (Exception ex)
			{
				_notify.ShowError("Error occurred", "Unable to load comments");
				_logger.Error("Unable to load comments", ex, true);
			}
			finally
			{
				IsBusy = false;
			}
		}

		private async void DoAddCommentCommand()
		{
			try
			{
				IsBusy = true;
				var comment = await _commentService.CreateCommentAsync(_drop, NewCommentBody);
				Comments.Insert(0, comment);
				NewCommentBody = string.Empty;
			}
			catch (Exception ex)
			{
				_notify.ShowError("Error occurred", "Unable to add the comment");
				_logger.Error("Unable to add comment", ex, true);
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// Deletes the comment on the server, then takes it out of the list.
		/// </summary>
		private async void DoDeleteCommentCommand(CommentItem comment)
		{
			try
			{
				IsBusy = true;
				await _commentService.DeleteCommentAsync(_drop, comment);
				Comments.Remove(comment);
			}
			catch (Exception ex)
			{
				_notify.ShowError("Error occurred", "Unable to delete the comment");
				_logger.Error("Unable to delete comment", ex, true);
			}
			finally
			{
				IsBusy = false;
			}
		}

		#endregion
	}
}

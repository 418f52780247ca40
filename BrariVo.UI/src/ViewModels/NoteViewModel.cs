/*
 * Collects a note body and an optional title in a drop window and uploads them as text through
 * IDropCreator. Save and Cancel are built as WindowCommands and added to ButtonList in that order.
 * The can-execute predicates of both commands return false while IsBusy is set. Save completes the
 * window only after a successful upload.
 */
using System;
using System.Windows.Controls;
using BrariVo.Common.Communication;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.ViewModel;
using CommonServiceLocator;

namespace BrariVo.UI.ViewModels
{
	public class NoteViewModel : DropWindowViewModelBase
	{
		private readonly IDropCreator _creator;

		public NoteViewModel
		(
			ILogger      logger,
			IDropCreator creator
		)
			: base( logger )
		{
			_creator = creator;
			
			CreateCommands();

			Title = "Create a note";
		}
		
		#region SaveCommand
		
		private const string SaveCommand_Property = "SaveCommand";

		private WindowCommand _SaveCommand;

		public WindowCommand SaveCommand
		{
			get => _SaveCommand;
			set => this.Set( ref _SaveCommand, value, SaveCommand_Property );
		}

		#endregion

		#region CancelCommand

		private const string CancelCommand_Property = "CancelCommand";

		private WindowCommand _CancelCommand;

		public WindowCommand CancelCommand
		{
			get => _CancelCommand;
			set => this.Set( ref _CancelCommand, value, CancelCommand_Property );
		}

		#endregion
		
		#region NoteBody

		private const string NoteBody_Property = "NoteBody";

		private string _NoteBody;

		public string NoteBody
		{
			get => _NoteBody;
			set => this.Set( ref _NoteBody, value, NoteBody_Property );
		}

		#endregion

		#region NoteTitle

		private const string NoteTitle_Property = "NoteTitle";

		private string _NoteTitle;

		public string NoteTitle
		{
			get => _NoteTitle;
			set => this.Set( ref _NoteTitle, value, NoteTitle_Property );
		}

		#endregion
		
		private void CreateCommands()
		{
			SaveCommand = new WindowCommand( DoSaveCommand, () => !IsBusy )
			{
				Title = "Save", Type = ButtonType.Primary
			};

			CancelCommand = new WindowCommand( DoCancelCommand, () => !IsBusy )
			{
				Title = "Cancel"
			};

			ButtonList.Add( SaveCommand );
			ButtonList.Add( CancelCommand );
		}

		private void DoCancelCommand()
		{
			OnCancel();
		}

		private async void DoSaveCommand()
		{
			IsBusy = true;

			string body  = NoteBody;
			string title = NoteTitle;

			// A null, empty or whitespace-only body clears IsBusy and returns without uploading or
			// completing, so the window stays open.
			if( string.IsNullOrWhiteSpace( body ) )
			{
				IsBusy = false;
				return;
			}
			
			if( !string.IsNullOrWhiteSpace( title ) )
			{
				// Leading and trailing spaces are removed before the extension is added, so "
				// Groceries " becomes "Groceries.txt"; a null or blank title reaches UploadText
				// unchanged.
				title = title.Trim() + ".txt";
			}

			try
			{
				await _creator.UploadText( body, title );
			}
			catch (Exception ex)
			{
				// On failure the user sees an error and the exception is logged. The return skips
				// OnComplete, but the finally block still clears IsBusy, so Save can be tried
				// again.
				ServiceLocator.Current.GetInstance<INotificationService>().ShowError
					( "Error occurred", "Unable to add a note" );
				
				_logger.Error( "Unable to add a note", ex, true );
				return;
			}
			finally
			{
				IsBusy = false;
			}

			OnComplete();
		}
	}
}

/*
 * Backs a message window with one button. The view binds Message, and the single primary "Got it"
 * command ends the window's flow by calling OnComplete.
 */
using System;
using BrariVo.Common.Environment;
using BrariVo.Common.ViewModel;

namespace BrariVo.UI.ViewModels
{
	public class MessageBoxViewModel : WindowViewModelBase
	{
		#region Bindings

		#region Message
		private const String Message_Property = "Message";
		private String _Message = null;
		#endregion

		#region OkCommand
		private const String OkCommand_Property = "OkCommand";
		private WindowCommand _OkCommand = null;
		#endregion

		#endregion

		#region Constructors and Init

		public MessageBoxViewModel(ILogger logger)
			: base(logger)
		{
			CreateCommands();
		}

		private void CreateCommands()
		{
			this.OkCommand = new WindowCommand(DoOkCommand)
			{
				Title = "Got it",
				Type = BrariVo.Common.ViewModel.ButtonType.PrimaryAction
			};

			// The command is exposed as OkCommand and also appended to the inherited ButtonList.
			// Only the constructor calls this method, so the list holds the command once per
			// instance.
			this.ButtonList.Add(OkCommand);
		}

		#endregion

		#region Bindings

		public String Message
		{
			get { return this._Message; }
			set { this.Set(Message_Property, ref _Message, value); }
		}

		public WindowCommand OkCommand
		{
			get { return this._OkCommand; }
			set { this.Set(OkCommand_Property, ref _OkCommand, value); }
		}

		#endregion

		#region Commands
		private void DoOkCommand()
		{
			this.OnComplete();
		}
		#endregion
	}
}

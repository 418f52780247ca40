/*
 * Backs the connecting screen. It shows a status caption and offers one command that opens the
 * connectivity-problems help link through the navigator. The help command exists only after
 * CreateCommands has run, so the binding is null until then.
 */
using BrariVo.Common.Environment;
using BrariVo.Common.Communication;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Services;
using BrariVo.Common.Configuration;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using BrariVo.UI;
using ZalbeVo;

namespace BrariVo.UI.ViewModels
{
	public class LoadingViewModel : AccountViewModelBase
	{
		IConstants _constants;

		#region Bindings Variables

		#region DueCaption
		private const string DueCaption_Property = "DueCaption";
		private string _DueCaption = null;
		#endregion

		#region OpenConnectivityProblemsHelpCommand
		private const string OpenConnectivityProblemsHelpCommand_Property = "OpenConnectivityProblemsHelpCommand";
		private ICommand _OpenConnectivityProblemsHelpCommand = null;
		#endregion

		#endregion

		#region Constructors

		public LoadingViewModel(
			ILogger logger,
			IAccountService accountService,
			ISessionManager sessionManager,
			IBrariVoNavigator navigator,
			ISettingsProvider settings,
			INotificationService notification,
			IWindowManager windowManager,
			IConstants constants) : base(logger, accountService, sessionManager, navigator, settings, notification, windowManager)
		{
			_constants = constants;

			// The caption is set through the property so that bound views are notified. Nothing
			// else in this class changes it afterwards.
			this.DueCaption = "Connecting to BrariVo";
		}

		#endregion

		#region Bindings

		public string DueCaption
		{
			get { return this._DueCaption; }
			set { this.Set(DueCaption_Property, ref _DueCaption, value); }
		}

		public ICommand OpenConnectivityProblemsHelpCommand
		{
			get { return this._OpenConnectivityProblemsHelpCommand; }
			set { this.Set(OpenConnectivityProblemsHelpCommand_Property, ref _OpenConnectivityProblemsHelpCommand, value); }
		}

		#endregion


		#region Commands

		public override void CreateCommands()
		{
			// The base override runs first so that its own commands exist before the help command
			// is added.
			base.CreateCommands();

			this.OpenConnectivityProblemsHelpCommand = new RelayCommand(this.DoOpenConnectivityProblemsHelpCommand);
		}

		private void DoOpenConnectivityProblemsHelpCommand()
		{
			// Calls the navigator's OpenWithoutToken rather than another open method. The link
			// comes from IConstants.ConnectivityProblemsHelpLink.
			_navigator.OpenWithoutToken(_constants.ConnectivityProblemsHelpLink);
		}

		#endregion
	}
}

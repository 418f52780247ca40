/*
 * Edits a proxy configuration supplied through Initialize and validates it for the surrounding
 * validatable view. Validation clears ErrorMessage and accepts at once when custom proxy settings
 * are off. Otherwise the config's own Validate must pass before IProxyTester tests it, and a
 * message is set for whichever step fails.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVo.Common.Communication;
using BrariVo.Common.ViewModel;
using BrariVo.Data.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.UI.ViewModels
{
	public class ProxyViewModel
		: ValidatableViewModelBase
	{
		private readonly IProxyTester _tester;

		public ProxyViewModel( IProxyTester tester )
		{
			_tester = tester;
			
			CreateCommands();
		}
		
		public IProxyConfig Config
		{
			get => _Config;
			set => Set( ref _Config, value, Config_Property );
		}
		
		private const string Config_Property = "Config";

		private IProxyConfig _Config;

		public ICommand TypePasswordCommand
		{
			get => _TypePasswordCommand;
			set => Set( ref _TypePasswordCommand, value, TypePasswordCommand_Property );
		}

		private const string TypePasswordCommand_Property = "TypePasswordCommand";

		private ICommand _TypePasswordCommand;

		#region ErrorMessage

		public string ErrorMessage
		{
			get => _ErrorMessage;
			set => Set( ref _ErrorMessage, value, ErrorMessage_Property );
		}

		private const string ErrorMessage_Property = "ErrorMessage";

		private string _ErrorMessage;

		#endregion
		
		public void Initialize( IProxyConfig config )
		{
			Config = config;
		}

		private void CreateCommands()
		{
			// Assigned to the backing field rather than the property, so no change notification is
			// raised for this command.
			_TypePasswordCommand = new RelayCommand<string>( DoTypePasswordCommand );
		}

		private void DoTypePasswordCommand(string obj)
		{
			// Writes the password passed as the command parameter into the current Config, which
			// Initialize must have supplied first.
			Config.Password = obj;
		}
		
		public override async Task<bool> Validate()
		{
			ErrorMessage = string.Empty;
			
			if( ! Config.IsCustomEnabled )
			{
				return true;
			}

			if( ! await Config.Validate() )
			{
				ErrorMessage = "Invalid data";
				
				return false;
			}

			// Reached only for enabled, locally valid settings, so the tester never sees data that
			// failed Config.Validate.
			bool success = await _tester.Test( Config );

			if( success )
			{
				return true;
			}
			else
			{
				ErrorMessage = "Invalid proxy configuration";
			}

			return false;
		}
	}
}

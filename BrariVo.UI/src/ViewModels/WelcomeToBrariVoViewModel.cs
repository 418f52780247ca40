/*
 * Backs the welcome window, whose single Next command hands off to the window manager's account
 * registration with a null argument. The window manager passed to the constructor is the only
 * dependency kept, and the view model holds no other state.
 */
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
    public class WelcomeToBrariVoViewModel : WindowViewModelBase
    {

        private IWindowManager _window;

        public ICommand NextCommand
        {
            get { return _NextCommand; }
            set { Set(NextCommand_Property, ref _NextCommand, value); }
        }

        private const string NextCommand_Property = "NextCommand";
        private ICommand _NextCommand;

        public WelcomeToBrariVoViewModel(ILogger logger, IWindowManager windowManager) : base(logger)
        {
            _window = windowManager;
            CreateCommands();
        }

        private void CreateCommands()
        {
            NextCommand = new RelayCommand(DoNextCommand);
        }

        private void DoNextCommand()
        {
            _window.RegisterAccount(null);
        }
    }
}

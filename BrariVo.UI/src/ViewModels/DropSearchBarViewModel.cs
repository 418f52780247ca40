/*
 * Holds the search bar's text and the command that submits it. The view binds Text and
 * SearchCommand; running the command hands the current text to the navigator's PerformSearch, with
 * no check for null or empty text, and then clears the bar.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.UserInterface;
using ZalbeVo;
using BrariVo.UI.AppLogic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Windows;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
    public class DropSearchBarViewModel : ViewModelBase
    {
        private IBrariVoNavigator _navigator;

        private const string Text_Property = "Text";

        private string _Text;

        public string Text
        {
            get
            {
                return _Text;
            }

            set
            {
                Set(Text_Property, ref _Text, value);
            }
        }

        private const string SearchCommand_Property = "SearchCommand";

        private ICommand _SearchCommand;

        public ICommand SearchCommand
        {
            get
            {
                return _SearchCommand;
            }

            set
            {
                Set(SearchCommand_Property, ref _SearchCommand, value);
            }
        }

        public DropSearchBarViewModel(IBrariVoNavigator navigator)
        {
            _navigator = navigator;

            CreateCommands();
        }

        private void CreateCommands()
        {
            SearchCommand = new RelayCommand(() => DoSearchCommand());
        }

        private void DoSearchCommand()
        {
            _navigator.PerformSearch(Text);

            // Clearing happens only after PerformSearch has received the typed text, and Set
            // raises PropertyChanged, so a bound text box empties too.
            Text = String.Empty;
        }
    }
}

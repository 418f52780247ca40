/*
 * A bindable base for window buttons: an ICommand that also carries Title, IsVisible and Type with
 * change notification, and leaves CanExecute and Execute to subclasses.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.Common.ViewModel
{
    public abstract class WindowCommandBase : ViewModelBase, ICommand
    {
        #region Implementation of ICommand

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        /// <summary>
        /// Handlers are hooked to CommandManager.RequerySuggested, so WPF re-queries CanExecute on
        /// its own triggers such as focus or input changes; this class has no method to raise the
        /// event for one command only.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }

            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion

        private const string Title_Property = "Title";
        private string _Title;

        /// <summary>
        /// Buttons start visible.
        /// </summary>
        private bool _IsVisible = true;

        private const string IsVisible_Property = "IsVisible";

        private const string Type_Property = "Type";
        private ButtonType _Type;

        public virtual string Title
        {
            get { return _Title; }
            set { Set(Title_Property, ref _Title, value); }
        }

        public bool IsVisible
        {
            get { return _IsVisible; }
            set { Set(IsVisible_Property, ref _IsVisible, value); }
        }

        public virtual ButtonType Type
        {
            get { return _Type; }
            set { Set(Type_Property, ref _Type, value); }
        }
    }
}

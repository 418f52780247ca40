/*
 * A WPF command with a title and button type. It runs a parameterless action and asks an optional
 * predicate whether it may run; the command parameter is ignored.
 */
using System;
using System.Windows.Input;

namespace BrariVo.Common.ViewModel
{
    public class WindowCommand : WindowCommandBase
    {
        #region Fields

        private readonly Action _execute;
        private readonly Func<bool> _canExecute;
        private string doSkipCommand;

        #endregion Fields

        #region Constructors

        public WindowCommand(string title, Action execute): this(execute)
        {
            Title = title;
        }

        public WindowCommand(Action execute): this(execute, null)
        {
        }

        public WindowCommand(Action execute, Func<bool> canExecute)
        {
            // Rejects a null action so Execute can invoke it without a check.
            if(execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this._execute = execute;
            this._canExecute = canExecute;
        }

        public WindowCommand(string doSkipCommand)
        {
            this.doSkipCommand = doSkipCommand;
        }
        #endregion Constructors

        #region ICommand Members

        public override bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled; WPF asks again on
            // CommandManager.RequerySuggested, which the base class wires up.
            return _canExecute == null ? true : _canExecute();
        }

        public override void Execute(object parameter)
        {
            _execute.Invoke();
        }

        #endregion ICommand Members
    }
}

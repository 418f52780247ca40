/*
 * A typed window command that casts the command parameter to T before passing it to its action and
 * to its optional predicate.
 */
using System;

namespace BrariVo.Common.ViewModel
{
    public class WindowCommand<T> : WindowCommandBase
    {
        #region Fields

        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        #endregion Fields

        #region Constructors

        public WindowCommand(string title, Action<T> execute) : this(execute)
        {
            Title = title;
        }

        public WindowCommand(Action<T> execute) : this(execute, null) { }

        public WindowCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if(execute == null) throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion Constructors

        public override bool CanExecute(object parameter)
        {
            // The cast throws InvalidCastException when the parameter is not a T, and a null
            // parameter throws when T is a value type.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public override void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}

/*
 * An MvvmLight RelayCommand that can also carry a Hotkey; only the constructor taking a hotkey
 * sets it, and the others leave it unset until the property is assigned.
 */
using System;
using BrariVo.Common.Model;
using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.Common.ViewModel
{
    public class ShortcutCommand : RelayCommand
    {
        public ShortcutCommand(Action execute, Hotkey hotkey) : this(execute)
        {
            Hotkey = hotkey;
        }

        public ShortcutCommand(Action execute) : base(execute) { }

        public ShortcutCommand(Action execute, Func<bool> canExecute) : base(execute, canExecute) { }

        public Hotkey Hotkey
        {
            get { return _hotkey; }
            set { _hotkey = value; }
        }
        private Hotkey _hotkey;
    }
}

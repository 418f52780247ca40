/*
 * Holds a bindable context-menu entry: a caption, an optional icon and the command it runs. Each
 * setter goes through the MvvmLight Set helper, which raises PropertyChanged under the matching
 * name constant only when the value changes.
 */
using GalaSoft.MvvmLight;
using System.Windows.Input;

namespace BrariVo.UI.Model
{
    public class ContextMenuItem : ViewModelBase
    {
        #region Caption
        private const string
        Caption_Property = "Caption";

        private string _Caption;

        /// <summary>
        /// Writes the backing fields directly, so building an item raises no change notifications,
        /// and Icon stays null until it is set.
        /// </summary>
        public ContextMenuItem(string caption,ICommand command)
        {
            _Caption = caption;
            _Command = command;
        }

        public string Caption
        {
            get
            {
                return _Caption;
            }
            set
            {
                base.Set(Caption_Property, ref _Caption, value);
            }
        }
        #endregion

        #region Icon
        private const string
        Icon_Property = "Icon";

        /// <summary>
        /// Typed as object so the view can bind any kind of icon content.
        /// </summary>
        private object _Icon;
        public object Icon
        {
            get
            {
                return _Icon;
            }
            set
            {
                base.Set(Icon_Property, ref _Icon, value);
            }
        }
        #endregion
        #region Command
        private const string
        Command_Property = "Command";

        private ICommand _Command;

        public ICommand Command
        {
            get
            {
                return _Command;
            }
            set
            {
                base.Set(Command_Property, ref _Command, value);
            }
        }
        #endregion
    }
}

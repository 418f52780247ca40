/*
 * Exposes a URL string and a string-taking command for a browser view to bind to. The command
 * forwards each string to an overridable hook that does nothing here, so subclasses supply the
 * handling.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Input;
using BrariVo.Common.ViewModel;
using System.Windows;

namespace BrariVo.UI.ViewModels
{
    public class InnerBrowserViewModel : WindowViewModelBase
    {
        public InnerBrowserViewModel(ILogger logger) 
            : base(logger)
        {
            // Builds the command during construction, so HtmlContentChanged is already set before
            // any binding reads it.
            CreateCommands();
        }

        #region HtmlContentChanged

        private const string HtmlContentChanged_Property = "HtmlContentChanged";
        private ICommand _HtmlContentChanged;

        public ICommand HtmlContentChanged
        {
            get { return _HtmlContentChanged; }
            set
            {
                Set(HtmlContentChanged_Property, ref _HtmlContentChanged, value);
            }
        }

        #endregion HtmlContentChanged

        #region UrlAddress

        private const string UrlAddress_Property = "UrlAddress";
        private string _UrlAddress;

        /// <summary>
        /// Virtual so subclasses can react when the address changes; the value is stored through
        /// the base Set with the property name constant.
        /// </summary>
        public virtual string UrlAddress
        {
            get { return _UrlAddress; }
            set
            {
                Set(UrlAddress_Property, ref _UrlAddress, value);
            }
        }

        #endregion UrlAddress

        #region Commmands

        private void CreateCommands()
        {
            // Each string the command receives is passed unchanged to DoHtmlContentChanged.
            HtmlContentChanged = new RelayCommand<string>(DoHtmlContentChanged);
        }

        /// <summary>
        /// Empty by default; a subclass overrides it to handle the received content.
        /// </summary>
        protected virtual void DoHtmlContentChanged(string obj)
        {

        }

        #endregion Commmands
    }
}

/*
 * Toolbar view model that resolves its tools view model from the dependency container and forwards
 * key-up events to it.
 */
using BrariVo.Annotate.Annotations;
using GalaSoft.MvvmLight;
using Microsoft.Practices.Unity;
using System.Runtime.CompilerServices;

namespace BrariVo.Annotate.ViewModels
{    
    public class ToolbarViewModel : BaseViewModel
    {
        private const string ToolsVM_Property = "ToolsVM";
        private ToolsViewModel _ToolsVM;


        public ToolbarViewModel()
            : base()
        {
        }

        /// <summary>
        /// Unity calls this injection method after construction, so ToolsVM stays null until then
        /// and HandleKeyUp would throw if called sooner.
        /// </summary>
        [Microsoft.Practices.Unity.InjectionMethod]
        public void Initialize()
        {
            ToolsVM = DIContainer.Resolve<ToolsViewModel>();
        }

        public ToolsViewModel ToolsVM
        {
            get { return _ToolsVM; }
            set { Set(ToolsVM_Property, ref _ToolsVM, value); }
        }

        public void HandleKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            ToolsVM.HandleKeyUp(e);
        }
    }
}

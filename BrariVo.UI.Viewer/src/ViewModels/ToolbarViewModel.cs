/*
 * Exposes the tools view model to the toolbar and forwards key-up events to it for undo, redo and
 * tool shortcuts.
 */
using System.Windows;
using System.Windows.Input;
using Unity;

namespace BrariVo.UI.Viewer.ViewModels
{
    public class ToolbarViewModel : BaseViewModel
    {
        private const string ToolsVM_Property = "ToolsVM";
        private ToolsViewModel _ToolsVM;

        [InjectionMethod]
        public void Initialize()
        {
            // ToolsVM stays null until this injection method runs, and HandleKeyUp needs it.
            ToolsVM = DIContainer.Resolve<ToolsViewModel>();
        }
        public ToolsViewModel ToolsVM
        {
            get
            {
                return _ToolsVM;
            }
            set
            {
                Set(ToolsVM_Property, ref _ToolsVM, value);
            }
        }

        public void HandleKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            ToolsVM.HandleKeyUp(e);
        }
    }
}

/*
 * Base class for the viewer's view models: it calls CreateCommands during construction, before
 * Unity injects DIContainer, so overrides cannot use the container.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

using Unity;

namespace BrariVo.UI.Viewer.ViewModels {
    public class BaseViewModel : ViewModelBase{
        public BaseViewModel() {
            CreateCommands();
        }

        [Dependency]
        public IUnityContainer DIContainer { get; set; }

        protected virtual void CreateCommands() {

        }
    }
}

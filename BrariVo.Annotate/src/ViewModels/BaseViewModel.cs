/*
 * Gives view models MvvmLight change notification, a Unity-injected DIContainer, and a
 * CreateCommands hook that runs in the constructor, before DIContainer is set.
 */
using GalaSoft.MvvmLight;
using Microsoft.Practices.Unity;

namespace BrariVo.Annotate.ViewModels
{
  public class BaseViewModel : ViewModelBase
  {
    public BaseViewModel()
    {
      CreateCommands();
    }

    [Dependency]
    public IUnityContainer DIContainer { get; set; }

    protected virtual void CreateCommands() { }
  }
}

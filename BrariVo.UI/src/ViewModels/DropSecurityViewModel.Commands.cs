namespace BrariVo.UI.ViewModels
{
    using BrariVo.Common.ViewModel;
    using GalaSoft.MvvmLight.CommandWpf;

    public partial class DropSecurityViewModel
    {
        /// <summary>
        /// Save follows CanPerformExecute; the view runs ViewIsReadyCommand once it is shown, to
        /// load the drop's security.
        /// </summary>
        private void CreateCommands()
        {
            SaveCommand = new WindowCommand(DoSaveCommand, CanPerformExecute) { Title = "Save", Type = ButtonType.Primary };
            CancelCommand = new WindowCommand(OnCancel, () => !IsBusy) { Title = "Cancel" };
            ViewIsReadyCommand = new RelayCommand(DoViewIsReadyCommand, CanPerformViewIsReady);

            ButtonList.Add(SaveCommand);
            ButtonList.Add(CancelCommand);
        }
    }
}

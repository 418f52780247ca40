using BrariVo.Common.ViewModel;

namespace BrariVo.UI.ViewModels
{
    public partial class GetSupportViewModel
    {
        /// <summary>
        /// Send validates the sender and the message first, so an untouched form is not sent.
        /// </summary>
        private void CreateCommands()
        {
            SendCommand = new WindowCommand(async () =>
            {
                await Validate();
                DoSendCommand();
            }, () => !IsBusy) { Title = "Send", Type = ButtonType.Primary };
            CancelCommand = new WindowCommand(DoCancelCommand) { Title = "Cancel" };

            ButtonList.Add(SendCommand);
            ButtonList.Add(CancelCommand);
        }
    }
}

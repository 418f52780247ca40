using BrariVo.Common.ViewModel;

namespace BrariVo.UI.ViewModels
{
    public partial class InviteMemberViewModel
    {
        /// <summary>
        /// Invite validates the email and sends the invite only when it passes, else shows the
        /// email's messages; OnComplete keeps the dialog open for the next invite.
        /// </summary>
        private void CreateCommands()
        {
            InviteCommand = new WindowCommand(async () =>
            {
                if (await Validate())
                    OnComplete();
                else
                    ShowError(ErrorsText());
            }, CanExecuteCommand) { Title = "Invite", Type = ButtonType.Primary };
            CancelCommand = new WindowCommand(OnCancel, CanExecuteCommand) { Title = "Cancel" };
            ManageMembersCommand = new WindowCommand(DoManageMembersCommand) { Title = "Manage members", Type = ButtonType.Alternate };

            ButtonList.Add(InviteCommand);
            ButtonList.Add(CancelCommand);
            ButtonList.Add(ManageMembersCommand);
        }
    }
}

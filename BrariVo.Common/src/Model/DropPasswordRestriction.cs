/*
 * A password restriction whose editing state follows selection. When it is selected, a drop that
 * already had a password shows the change-password button without editing, while one with no
 * password goes straight into editing. ChangePasswordCommand switches to editing, and unselecting
 * hides the button and ends editing.
 */
using BrariVo.Common.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Input;

namespace BrariVo.Common.Model
{
    public class DropPasswordRestriction : DropRestriction
    {
        private const string Password_Property = "Password";
        private string _Password;

        private const string IsEditing_Property = "IsEditing";
        private bool _IsEditing;

        private const string ChangePasswordCommand_Property = "ChangePasswordCommand";
        private ICommand _ChangePasswordCommand;

        private const string ShowChangePasswordButton_Property = "ShowChangePasswordButton";
        private bool _ShowChangePasswordButton;

        private const string HadPassword_Property = "HadPassword";
        private bool _HadPassword;

        public DropPasswordRestriction(string id, string label, bool hadPassword) : base(id, label)
        {
            // Assigned to the field rather than the property, so construction raises no change
            // event.
            _HadPassword = hadPassword;
            CreateCommands();
        }

        private void CreateCommands()
        {
            this.ChangePasswordCommand = new RelayCommand(DoChangePasswordCommand);
        }

        public string Password
        {
            get { return _Password; }
            set { SetValue(Password_Property, ref _Password, value, true, false); }
        }

        public bool IsEditing
        {
            get { return _IsEditing; }
            set { Set(IsEditing_Property, ref _IsEditing, value, false); }
        }

        public ICommand ChangePasswordCommand
        {
            get { return _ChangePasswordCommand; }
            set { Set(ChangePasswordCommand_Property, ref _ChangePasswordCommand, value, false); }
        }

        public bool ShowChangePasswordButton
        {
            get { return _ShowChangePasswordButton; }
            set { Set(ShowChangePasswordButton_Property, ref _ShowChangePasswordButton, value, false); }
        }

        public bool HadPassword
        {
            get { return _HadPassword; }
            set { Set(HadPassword_Property, ref _HadPassword, value, false); }
        }

        /// <summary>
        /// Only IsEditing changes here; ShowChangePasswordButton keeps its current value.
        /// </summary>
        private void DoChangePasswordCommand()
        {
            IsEditing = true;
        }

        protected override void OnSelected()
        {
            // The base hook is called first so that any base-class selection logic runs before
            // this class sets its own state.
            base.OnSelected();

            // With HadPassword true, the button is shown and IsEditing is false. With HadPassword
            // false, there is no button and IsEditing is true.
            ShowChangePasswordButton = HadPassword;
            IsEditing = !HadPassword;
        }

        protected override void OnUnSelected()
        {
            base.OnUnSelected();

            // Unselecting clears both flags whatever HadPassword is, so the next selection starts
            // again from OnSelected.
            ShowChangePasswordButton = false;
            IsEditing = false;
        }
    }
}

/*
 * A dialog view model with Ok and Cancel buttons: Ok raises Complete and Cancel raises Cancel
 * through the base class events.
 */
using System;
using BrariVo.Common.Environment;

namespace BrariVo.Common.ViewModel
{
    public class OkCancelWindowViewModelBase : WindowViewModelBase
    {
        public OkCancelWindowViewModelBase(ILogger logger)
            : base(logger)
        {
            // CreateCommands is virtual and runs from this constructor, before a derived class's
            // constructor body, so an override cannot use fields that body sets. ButtonList
            // already exists because the base constructor created it.
            CreateCommands();
        }

        #region Properties

        public virtual WindowCommand OkCommand
        {
            get { return _OkCommand; }
            set { Set(OkCommand_Property, ref _OkCommand, value); }
        }

        private const string OkCommand_Property = "OkCommand";
        private WindowCommand _OkCommand;

        public virtual WindowCommand CancelCommand
        {
            get { return _CancelCommand; }
            set { Set(CancelCommand_Property, ref _CancelCommand, value); }
        }

        private const string CancelCommand_Property = "CancelCommand";
        private WindowCommand _CancelCommand;

        #endregion Properties

        #region Methods

        protected virtual void CreateCommands()
        {
            // Ok is marked Primary; Cancel gets only a title, so its Type stays at the default.
            OkCommand = new WindowCommand(DoOkCommand) { Title = "Ok", Type = ButtonType.Primary };
            ButtonList.Add(OkCommand);

            CancelCommand = new WindowCommand(DoCancelCommand) { Title = "Cancel" };
            ButtonList.Add(CancelCommand);
        }

        protected virtual void DoOkCommand()
        {
            OnComplete();
        }

        protected virtual void DoCancelCommand()
        {
            OnCancel();
        }

        #endregion Methods
    }
}

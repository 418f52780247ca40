/*
 * A base view model for dialog windows that holds the title, the header and button alignment, a
 * list of button commands, and the Complete and Cancel events. Setting ButtonList builds two
 * filtered views of it, one for alternate buttons and one for all the others, so the view can
 * place them apart. Closing the window through CloseCommand raises Cancel, the same event a cancel
 * button raises. Validation, IsDirty and IsBusy come from ValidatableViewModelBase.
 */
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.Common.ViewModel
{
    public abstract class WindowViewModelBase : ValidatableViewModelBase
    {
        protected ILogger _logger;

        #region Constructors

        public WindowViewModelBase(ILogger logger)
        {
            _logger = logger;
            // The field is set directly because the constructor needs no change notification;
            // ButtonList goes through its setter so that the two filtered views are built.
            _CloseCommand = new RelayCommand(DoCloseClommand);
            ButtonList = new ObservableCollection<WindowCommandBase>();
        }

        #endregion Constructors

        #region Properties

        public virtual string Title
        {
            get { return _Title; }
            set { Set(Title_Property, ref _Title, value); }
        }
        private const string Title_Property = "Title";
        private string _Title;

        public HorizontalAlignment HorizontalHeaderAlignment
        {
            get { return _HorizontalHeaderAlignment; }
            set { Set(HorizontalHeaderAlignment_Property, ref _HorizontalHeaderAlignment, value); }
        }
        private const string HorizontalHeaderAlignment_Property = "HorizontalHeaderAlignment";
        private HorizontalAlignment _HorizontalHeaderAlignment;

        public HorizontalAlignment HorizontalButtonsAlignment
        {
            get { return _HorizontalButtonsAlignment; }
            set { Set(HorizontalButtonsAlignment_Property, ref _HorizontalButtonsAlignment, value); }
        }
        private const string HorizontalButtonsAlignment_Property = "HorizontalButtonsAlignment";
        /// <summary>
        /// Buttons are right-aligned unless changed; the header alignment keeps the enum default,
        /// Left.
        /// </summary>
        private HorizontalAlignment _HorizontalButtonsAlignment = HorizontalAlignment.Right;

        public ObservableCollection<WindowCommandBase> ButtonList
        {
            get { return _ButtonList; }
            set
            {
                // Set returns false for the same collection, so the views are rebuilt only when a
                // different collection is assigned, and each new collection gets fresh views.
                if(Set(ButtonList_Property, ref _ButtonList, value))
                {
                    RegularButtonList = new CollectionViewSource();
                    RegularButtonList.Source = _ButtonList;
                    // The filters read Type when an item is added or the view is refreshed;
                    // changing Type on an item already in the list does not by itself move it
                    // between views.
                    RegularButtonList.View.Filter = obj => ((WindowCommandBase)obj).Type != ButtonType.Alternate;

                    AltarnateButtonList = new CollectionViewSource();
                    AltarnateButtonList.Source = _ButtonList;
                    AltarnateButtonList.View.Filter = obj => ((WindowCommandBase)obj).Type == ButtonType.Alternate;
                }
            }
        }
        private const string ButtonList_Property = "ButtonList";
        private ObservableCollection<WindowCommandBase> _ButtonList;

        public CollectionViewSource RegularButtonList
        {
            get { return _RegularButtonList; }
            set { Set(RegularButtonList_Property, ref _RegularButtonList, value); }
        }
        private const string RegularButtonList_Property = "RegularButtonList";
        private CollectionViewSource _RegularButtonList;

        public CollectionViewSource AltarnateButtonList
        {
            get { return _AltarnateButtonList; }
            set { Set(AltarnateButtonList_Property, ref _AltarnateButtonList, value); }
        }
        private const string AltarnateButtonList_Property = "AltarnateButtonList";
        private CollectionViewSource _AltarnateButtonList;

        public virtual ICommand CloseCommand
        {
            get { return _CloseCommand; }
            set { Set(CloseCommand_Property, ref _CloseCommand, value); }
        }

        private const string CloseCommand_Property = "CloseCommand";
        private ICommand _CloseCommand;

        public bool ShowCloseIcon
        {
            get { return _ShowCloseIcon; }
            set { Set(ShowCloseIcon_Property, ref _ShowCloseIcon, value); }
        }

        private const string ShowCloseIcon_Property = "ShowCloseIcon";
        /// <summary>
        /// The close icon shows by default.
        /// </summary>
        private bool _ShowCloseIcon = true;

        #endregion Properties

        #region Events

        public event EventHandler<EventArgs> Complete;

        public event EventHandler<EventArgs> Cancel;

        #endregion Events

        #region Methods

        protected virtual void OnComplete()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot lead to a call on null.
            EventHandler<EventArgs> complete = Complete;

            if(complete != null)
            {
                complete(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Public, unlike OnComplete, so code outside the view model can cancel the window.
        /// </summary>
        public virtual void OnCancel()
        {
            EventHandler<EventArgs> cancel = Cancel;

            if(cancel != null)
            {
                cancel(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sends a close straight to OnCancel, so whoever listens to Cancel also handles the close
        /// icon.
        /// </summary>
        private void DoCloseClommand()
        {
            OnCancel();
        }
        #endregion Methods
    }
}

/*
 * Lets the user choose a share restriction and an expiration for one drop and save them.
 * Initialize stores the drop through the base class and builds a fresh DropExpirationViewModel for
 * it. DoViewIsReadyCommand then loads the drop's security, turns each option into a
 * DropRestriction, and marks the current one as selected. DoSaveCommand sends the selected
 * restriction and expiration to the security service and completes the window. CanPerformExecute
 * allows saving only when something has changed and nothing has errors, and IsBusy blocks commands
 * while a load or save is running.
 */
namespace BrariVo.UI.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net.Sockets;
    using System.Windows;
    using BrariVo.Common.Configuration;
    using BrariVo.Common.Environment;
    using BrariVo.Common.Model;
    using BrariVo.Common.Services;
    using BrariVo.Common.UserInterface;
    using BrariVo.Common.UserInterface.Tracking;
    using BrariVo.Common.ViewModel;
    using BrariVo.Data.Exceptions;
    using ZalbeVo;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Ioc;
    using BrariVo.UI.AppLogic;
    using BrariVo.UI.AppLogic.Restrictions;
    using BrariVo.UI.Model;

    public partial class DropSecurityViewModel : DropWindowViewModelBase
    {
        private ISecurityServiceWrapper _securityService;
        private ISettingsProvider _settings;
        private ISessionManager _session;
        private ITrackingService _tracking;
        private INotificationService _notify;

        /// <summary>
        /// Restrictions starts empty here and is filled only when DoViewIsReadyCommand runs, so the
        /// restriction part of CanPerformExecute is false until then.
        /// </summary>
        public DropSecurityViewModel(ILogger logger, ISecurityServiceWrapper securityService, ISettingsProvider settings, ISessionManager session, ITrackingService tracking, INotificationService notify) : base(logger)
        {
            _securityService = securityService;
            _settings = settings;
            _session = session;
            _tracking = tracking;
            _notify = notify;

            Restrictions = new ObservableCollection<DropRestriction>();

            CreateCommands();
            this.Title = "Share settings";
        }

        #region Properties 

        /// <summary>
        /// The <see cref="SaveCommand" /> property's name.
        /// </summary>
        private const string SaveCommand_Property = "SaveCommand";

        private WindowCommand _SaveCommand;

        /// <summary>
        /// Sets and gets the SaveCommand property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public WindowCommand SaveCommand
        {
            get
            {
                return _SaveCommand;
            }

            set
            {
                Set(SaveCommand_Property, ref _SaveCommand, value);
            }
        }


        /// <summary>
        /// The <see cref="CancelCommand" /> property's name.
        /// </summary>
        private const string CancelCommand_Property = "CancelCommand";

        private WindowCommand _CancelCommand;

        /// <summary>
        /// Sets and gets the CancelCommand property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public WindowCommand CancelCommand
        {
            get
            {
                return _CancelCommand;
            }

            set
            {
                Set(CancelCommand_Property, ref _CancelCommand, value);
            }
        }

        /// <summary>
        /// The <see cref="DropExpiration" /> property's name.
        /// </summary>
        private const string DropExpiration_Property = "DropExpiration";

        private DropExpirationViewModel _DropExpiration;

        /// <summary>
        /// Sets and gets the DropExpiration property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public DropExpirationViewModel DropExpiration
        {
            get
            {
                return _DropExpiration;
            }

            set
            {
                Set(DropExpiration_Property, ref _DropExpiration, value);
            }
        }

        /// <summary>
        /// A null expiration is passed to UpdateSecurity when no option is selected or the selected
        /// option's Data has no value. markToRemove is passed on its own either way.
        /// </summary>
        private async void DoSaveCommand()
        {
            try
            {
                IsBusy = true;

                // If more than one restriction were selected, only the first in list order is
                // saved.
                DropRestriction restriction = Restrictions.FirstOrDefault(x => x.IsSelected);
                DropExpirationItem option = DropExpiration.SelectedOption;
                bool markToRemove = DropExpiration.MarkToRemove;
                CustomAutoDestroy expiration = null;

                if (option != null)
                {
                    if (option.Data.HasValue)
                    {
                        expiration = option.Data;
                    }

                    // The cast to DropExpirationCustomItem is made only when IsCustomSelected is
                    // true. Only then is the chosen custom expiration stored as the default in the
                    // settings.
                    if (DropExpiration.IsCustomSelected && ((DropExpirationCustomItem)option).IsSaveLastSettings)
                    {
                        try
                        {
                            _settings.CustomAutoDestroy = option.Data;
                            await _settings.SaveAsync();
                        }
                        catch (Exception fakeEx)
                        {
                            // A failed settings save is only logged. The code then goes on to
                            // track the change and update the drop's security.
                            _logger.Error(new BrariVoSettingsException("Unable to save settings.", fakeEx));
                        }
                    }
                }

                // Tracking is awaited before the update. If it throws, UpdateSecurity is not
                // called and the window stays open.
                await _tracking.DropSecurityAndPrivacyChanged(CampaignMedium.DropSecurityWindow, restriction.Title);

                await _securityService.UpdateSecurity(Model, restriction, expiration, markToRemove);

                // The window completes only after UpdateSecurity returns without throwing. Every
                // failure below leaves the window open.
                this.OnComplete();
            }
            catch (BrariVoInvalidDataException ex)
            {
                // None of these failures show a message except SocketException. Connection errors
                // are swallowed without logging.
                _logger.Error(ex, false);
            }
            catch (BrariVoAccessDeniedException ex)
            {
                _logger.Error(ex, false);
            }
            catch (BrariVoNotFoundException ex)
            {
                _logger.Error(ex, false);
            }
            catch (BrariVoConnectionException ex)
            {
            }
            catch (SocketException ex)
            {
                _notify.ShowError(ex);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoSecurityException("Unable to execute save command.", ex));
            }
            finally
            {
                // IsBusy is reset on every path, success or failure, so CanPerformExecute can
                // allow saving again.
                IsBusy = false;
            }
        }

        /// <summary>
        /// The <see cref="ViewIsReadyCommand" /> property's name.
        /// </summary>
        private const string ViewIsReadyCommand_Property = "ViewIsReadyCommand";

        private System.Windows.Input.ICommand _ViewIsReadyCommand;

        /// <summary>
        /// Sets and gets the ViewIsReadyCommand property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public System.Windows.Input.ICommand ViewIsReadyCommand
        {
            get
            {
                return _ViewIsReadyCommand;
            }

            set
            {
                Set(ViewIsReadyCommand_Property, ref _ViewIsReadyCommand, value);
            }
        }

        /// <summary>
        /// Options are appended to the existing Restrictions collection. For example, options A, B
        /// and C with CurrentOption B give three restrictions with B selected and none dirty, so
        /// saving stays disabled until the user changes something.
        /// </summary>
        private async void DoViewIsReadyCommand()
        {
            try
            {
                IsBusy = true;

                Security = await _securityService.GetSecurity(Model);

                var factory = new DropRestrictionFactory();

                foreach (var item in Security.Options)
                {
                    var restriction = factory.Get(item, Security);

                    // Clearing IsDirty right after the factory creates a restriction keeps the
                    // loaded state from counting as a user change.
                    restriction.IsDirty = false;
                    Restrictions.Add(restriction);
                }

                var current = Security.CurrentOption;
                var selected = Restrictions.FirstOrDefault(x => x.Id == current);

                // IsDirty is cleared after IsSelected is set, so the initial selection does not
                // count as a change. This line assumes some restriction's Id equals CurrentOption.
                selected.IsSelected = true;
                selected.IsDirty = false;

                // IsBusy is reset only on this success path. Every catch below closes the window
                // with OnCancel instead.
                IsBusy = false;
            }
            catch (BrariVoInvalidDataException ex)
            {
                // Each failure while loading closes the window. Only SocketException is also shown
                // to the user.
                _logger.Error(ex, false);

                this.OnCancel();
            }
            catch (BrariVoAccessDeniedException ex)
            {
                _logger.Error(ex, false);

                this.OnCancel();
            }
            catch (BrariVoNotFoundException ex)
            {
                _logger.Error(ex, false);

                this.OnCancel();
            }
            catch (BrariVoConnectionException ex)
            {
                this.OnCancel();
            }
            catch (SocketException ex)
            {
                _notify.ShowError(ex);

                this.OnCancel();
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoSecurityException("Unable to execute view is ready command.", ex));

                this.OnCancel();
            }
        }

        /// <summary>
        /// The <see cref="Restrictions" /> property's name.
        /// </summary>
        private const string Restrictions_Property = "Restrictions";

        private ObservableCollection<DropRestriction> _Restrictions;

        /// <summary>
        /// Sets and gets the Restrictions property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public ObservableCollection<DropRestriction> Restrictions
        {
            get
            {
                return _Restrictions;
            }

            set
            {
                Set(Restrictions_Property, ref _Restrictions, value);
            }
        }

        /// <summary>
        /// The <see cref="Security" /> property's name.
        /// </summary>
        private const string Security_Property = "Security";

        private BrariVoDropSecurity _Security;

        /// <summary>
        /// Sets and gets the Security property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public BrariVoDropSecurity Security
        {
            get
            {
                return _Security;
            }

            set
            {
                Set(Security_Property, ref _Security, value);
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// The base Initialize runs first so the model is stored. DropExpiration is resolved anew
        /// on each call and initialized with the same drop. Its IsDirty is cleared afterwards so
        /// the preloaded expiration does not enable saving. The method always returns true.
        /// </summary>
        public override bool Initialize(DropItem model)
        {
            base.Initialize(model);
            DropExpiration = CommonServiceLocator.ServiceLocator.Current.GetInstance<DropExpirationViewModel>();
            DropExpiration.Initialize(model);
            DropExpiration.IsDirty = false;
            return true;
        }

        #endregion

        #region CanPerformCommands

        /// <summary>
        /// Saving needs no errors, no running load or save, and at least one change: a dirty
        /// restriction without errors, or a dirty expiration whose view model and selected option
        /// both have no errors. For example, a freshly loaded window with nothing changed returns
        /// false.
        /// </summary>
        protected override bool CanPerformExecute()
        {
            return !HasErrors && !IsBusy && (Restrictions.Any(x => x.IsDirty && !x.HasErrors) || (DropExpiration.IsDirty && !DropExpiration.HasErrors && !DropExpiration.SelectedOption.HasErrors));
        }

        /// <summary>
        /// The only condition for the view-ready command is that no load or save is running.
        /// </summary>
        private bool CanPerformViewIsReady()
        {
            return !IsBusy;
        }

        #endregion
    }
}

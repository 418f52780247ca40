/*
 * View model for a What's New wizard window that shows a single image step. The constructor builds
 * the steps before the commands and selects the first step. 'Try it out' advances through the
 * steps; past the last one it records the current public version as the last shown and opens the
 * settings window. 'No, thanks' records the same value and cancels.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.ViewModel;
using BrariVo.UI.Model;
using CommonServiceLocator;

namespace BrariVo.UI.ViewModels
{
    public class WhatsNewViewModel : WindowViewModelBase
    {
        private ISettingsProvider _settings;
        private IVersionInfo _version;
        private IWindowManager _windowManager;

        public WhatsNewViewModel(ILogger logger, ISettingsProvider settings, IVersionInfo version, IWindowManager windowManager) : base(logger)
        {
            _settings = settings;
            _version = version;
            _windowManager = windowManager;

            CreateSteps();

            CreateCommands();

            Title = "What's new in BrariVo";

            HorizontalButtonsAlignment = HorizontalAlignment.Center;
            HorizontalHeaderAlignment = HorizontalAlignment.Center;
        }

        private void CreateSteps()
        {
            Steps = new ObservableCollection<WizardStep>();

            var step1 = new ImageWizardStep(new Uri("/BrariVo.UI;component/Resources/whats_new_win_annotations.jpg", UriKind.RelativeOrAbsolute));
            
            Steps.Add(item: step1);

            // Assigning through the property rather than the field routes the first selection
            // through the change check that triggers RefreshImage.
            SelectedStep = Steps.First();
        }

        private void CreateCommands()
        {
            var nextCommand = new WindowCommand(execute: new Action(DoNextCommand)) { Title = "Try it out", Type = ButtonType.Default };

            NextCommand = nextCommand;

            var cancelCommand = new WindowCommand(execute: new Action(DoCancelCommand)) { Title = "No, thanks", Type = ButtonType.Cancel };
            // Only 'Try it out' is also exposed as NextCommand. Both commands appear as buttons,
            // in this order.
            ButtonList.Add(item: nextCommand);
            ButtonList.Add(item: cancelCommand);
        }

        private void DoCancelCommand()
        {
            OnCancel();
        }

        private const string NextCommand_Property = "NextCommand";
        private ICommand _NextCommand;

        public ICommand NextCommand
        {
            get { return _NextCommand; }
            set
            {
                base.Set(NextCommand_Property, ref _NextCommand, value);
            }
        }

        private const string SelectedStep_Property = "SelectedStep";
        private WizardStep _SelectedStep;

        public WizardStep SelectedStep
        {
            get { return _SelectedStep; }
            set
            {
                // RefreshImage runs only when Set reports a change, so selecting the step that is
                // already selected does nothing more.
                if (Set(SelectedStep_Property, ref _SelectedStep, value))
                {
                    RefreshImage();
                }
                
            }
        }
        private void RefreshImage()
        {
            if (SelectedStep == null) return;

            var currentImage = Steps.IndexOf(item: SelectedStep);
        }

        private const string Steps_Property = "Steps";
        private ObservableCollection<WizardStep> _Steps;

        public ObservableCollection<WizardStep> Steps
        {
            get { return _Steps; }
            set
            {
                Set(Steps_Property, ref _Steps, value);
            }
        }

        /// <summary>
        /// With the single step, IndexOf gives 0 and nextIndex is 1, which equals Count 1, so the
        /// first click completes the wizard. A SelectedStep not in Steps gives IndexOf -1 and
        /// nextIndex 0, which selects the first step when the list is non-empty.
        /// </summary>
        private void DoNextCommand()
        {
            int nextIndex = Steps.IndexOf(item: SelectedStep) + 1;

            if (Steps.Count == nextIndex)
            {
                OnComplete();
            }
            else
            {
                SelectedStep = Steps[index: nextIndex];
            }
        }

        /// <summary>
        /// Both exits record the visited version before the base handler closes the flow, so
        /// declining also counts as having seen this version.
        /// </summary>
        public override async void OnCancel()
        {
            SaveVisited();
            base.OnCancel();
        }

        /// <summary>
        /// The visited version is saved before the settings window opens on tab 4.
        /// </summary>
        protected override async void OnComplete()
        {
            SaveVisited();
            
            _windowManager.Settings(4);
            base.OnComplete();
        }

        /// <summary>
        /// A failure to read the version or store the setting is logged and swallowed, so
        /// cancelling or completing still proceeds.
        /// </summary>
        private void SaveVisited()
        {
            try
            {
                _settings.LastWhatsNewShowed = _version.GetPublic();
            }
            catch (Exception ex)
            {
                _logger.Error(ex: ex, log: true);
            }
        }
    }
}

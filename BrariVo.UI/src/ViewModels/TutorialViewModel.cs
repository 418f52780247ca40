/*
 * Runs an eight-page onboarding tutorial. The constructor builds the pages and the Next and
 * Previous commands, then selects the first page. Each change of SelectedStep raises StepChanged
 * with the page's position cast to OnboardingWelcomeStep, and maps that value onto one of three
 * WizardStep entries that show coarse progress. Next past the last page raises TutorialCompleted
 * instead of moving, and Previous on the first page does nothing.
 */
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.UI.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
    public class TutorialViewModel : ViewModelBase
    {
        #region Properties

        private ILogger _logger;

		private ITrackingService _tracking;

        /// <summary>
        /// Carries the new page position as an OnboardingWelcomeStep whose numeric value equals the
        /// page's index in Steps.
        /// </summary>
        public event EventHandler<OnboardingWelcomeStep> StepChanged;
        public event EventHandler<EventArgs> TutorialCompleted;

        public ICommand NextCommand
        {
            get { return _NextCommand; }
            set { Set(NextCommand_Property, ref _NextCommand, value); }
        }

        private const string NextCommand_Property = "NextCommand";
        private ICommand _NextCommand;

        public ICommand PrevCommand
        {
            get { return _PrevCommand; }
            set { Set(PrevCommand_Property, ref _PrevCommand, value); }
        }

        private const string PrevCommand_Property = "PrevCommand";
        private ICommand _PrevCommand;

        public ObservableCollection<WizardStep> GeneralSteps
        {
            get { return _GeneralSteps; }
            set { Set(GeneralSteps_Property, ref _GeneralSteps, value); }
        }

        private const string GeneralSteps_Property = "GeneralSteps";
        /// <summary>
        /// Holds three entries after construction, and RefreshGeneralStep picks one of them by
        /// index.
        /// </summary>
        private ObservableCollection<WizardStep> _GeneralSteps = new ObservableCollection<WizardStep>();

        public WizardStep SelectedGeneralStep
        {
            get { return _SelectedGeneralStep; }
            set { Set(SelectedGeneralStep_Property, ref _SelectedGeneralStep, value); }
        }

        private const string SelectedGeneralStep_Property = "SelectedGeneralStep";
        private WizardStep _SelectedGeneralStep;

        public ObservableCollection<TutorialStep> Steps
        {
            get { return _Steps; }
            set { Set(Steps_Property, ref _Steps, value); }
        }

        private const string Steps_Property = "Steps";
        private ObservableCollection<TutorialStep> _Steps;

        public TutorialStep SelectedStep
        {
            get { return _SelectedStep; }
            set
            {
                // Set returns false when the same page is assigned again, so no event or refresh
                // happens then; a null page also skips both.
                if (Set(SelectedStep_Property, ref _SelectedStep, value))
                {
                    if (_SelectedStep != null)
                    {
                        // The index in Steps is cast straight to the enum, so the page order in
                        // CreateSteps must line up with the enum values.
                        var currentStep = (OnboardingWelcomeStep)Steps.IndexOf(_SelectedStep);
                        StepChanged?.Invoke(this, currentStep);
                        RefreshGeneralStep(currentStep);
                    }
                }
            }
        }

        

        private const string SelectedStep_Property = "SelectedStep";
        private TutorialStep _SelectedStep;

        #endregion Properties

        #region Constructors

        public TutorialViewModel(ILogger logger, ITrackingService tracking)
        {
            this._logger = logger;
            this._tracking = tracking;


            

            CreateSteps();
            CreateCommands();
        }

        #endregion Constructors

        #region static Methods

        #endregion static Methods

        #region Methods

        /// <summary>
        /// Maps a page value to a progress group. Unknown clears the selection, Basic through
        /// RecordingExperienced inclusive picks the first group, and ScreenshotDemo up to but
        /// excluding DragDemo picks the second. Any other value, including DragDemo and later ones,
        /// falls through to the third.
        /// </summary>
        private void RefreshGeneralStep(OnboardingWelcomeStep step)
        {
            if (step == OnboardingWelcomeStep.Unknown)
            {
                SelectedGeneralStep = null;
                return;
            }

            if (step >= OnboardingWelcomeStep.Basic && step <= OnboardingWelcomeStep.RecordingExperienced)
            {
                SelectedGeneralStep = GeneralSteps[0];
                return;
            }

            if (step >= OnboardingWelcomeStep.ScreenshotDemo && step < OnboardingWelcomeStep.DragDemo)
            {
                SelectedGeneralStep = GeneralSteps[1];
                return;
            }

            SelectedGeneralStep = GeneralSteps[2];

        }

        private void CreateCommands()
        {
            NextCommand = new RelayCommand(
                () =>
                {
                    DoNextCommand();
                });
            PrevCommand = new RelayCommand(() =>
            {
                DoPrevCommand();
            });
        }

        /// <summary>
        /// Writes the backing field directly, so no change notification is raised for Steps itself.
        /// The page order here defines the indices that become OnboardingWelcomeStep values, and
        /// only the last page has a different button caption.
        /// </summary>
        private void CreateSteps()
        {
            _Steps = new ObservableCollection<TutorialStep>();
            _Steps.Add(new TutorialStep("Next >", "onboarding_basic@2x.png"));
            _Steps.Add(new TutorialStep("Next >", "onboarding_screenshot@2x.png"));
            _Steps.Add(new TutorialStep("Next >", "onboarding_recording@2x.png"));
            _Steps.Add(new TutorialStep("Next >", "onboarding_annotate@2x.png"));
            _Steps.Add(new TutorialStep("Next >", "onboarding_upload@2x.png"));
            _Steps.Add(new TutorialStep("Next >", "onboarding_drag@2x.png"));
            _Steps.Add(new TutorialStep("Next >", "onboarding_url@2x.png"));
            _Steps.Add(new TutorialStep("OK, now it`s your turn >", "onboarding_url_focuse@2x.png"));

            // This goes through the setter, so StepChanged fires and RefreshGeneralStep runs
            // during construction.
            SelectedStep = _Steps.First();

            GeneralSteps.Add(new WizardStep());
            GeneralSteps.Add(new WizardStep());
            GeneralSteps.Add(new WizardStep());
        }

        /// <summary>
        /// With eight pages, on index 7 nextIndex is 8, which equals Count, so TutorialCompleted
        /// fires and the selection stays on the last page.
        /// </summary>
        private void DoNextCommand()
        {
            var index = Steps.IndexOf(SelectedStep);
            var nextIndex = index + 1;

            if (Steps.Count == nextIndex)
            {
                TutorialCompleted?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                SelectedStep = Steps[nextIndex];
            }
        }

        /// <summary>
        /// On index 0, prevIndex is -1 and nothing changes.
        /// </summary>
        private void DoPrevCommand()
        {
            var index = Steps.IndexOf(SelectedStep);
            var prevIndex = index - 1;

            if (prevIndex >= 0)
            {
                SelectedStep = Steps[prevIndex];
            }
        }
        #endregion Methods
    }
}

/*
 * A dialog view model for choosing when a dropped item destroys itself: after an amount of time in
 * a chosen period unit, after a number of views, or both. Setting Time, Views or either checkbox
 * re-runs the matching validator, and the Save command is enabled only while no errors are
 * recorded. A one-second timer, started at construction, recomputes the readable expiry text and
 * posts it to the synchronization context captured in the constructor. On save, the last settings
 * may be persisted, the data source is told the expiry, and the window completes; Dispose stops
 * the timer.
 */
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Timers;
namespace BrariVo.UI.ViewModels
{
    public class AutoDestroyViewModel : DropWindowViewModelBase, INotifyDataErrorInfo, IDisposable
    {
        private ISettingsProvider _settings;
        private SynchronizationContext _sync;
        private System.Timers.Timer _timer;
        private IDataSource _dataSource;
        private IStringTools _stringTools;

        public AutoDestroyViewModel(ILogger logger, IDataSource dataSource, ISettingsProvider settings, IStringTools stringTools) : base(logger)
        {
            _dataSource = dataSource;
            _settings = settings;
            _stringTools = stringTools;
            // Captured once here, so the instance must be created on the thread that should
            // receive the timer's description updates (normally the UI thread).
            _sync = SynchronizationContext.Current;
            _PeriodTypes = new ObservableCollection<PeriodType>();
            // Initialize fills the period list and starts the timer before the Save and Cancel
            // commands exist; nothing in it uses the commands.
            this.Initialize();
            this.CreateCommands();
        }

        private void CreateCommands()
        {

            // The predicate reads HasErrors, so Save turns off as soon as ValidateTime or
            // ValidateViews records an error and turns on again once the list is cleared.
            this.SaveCommand = new WindowCommand(this.DoSaveCommand, () =>
            {
                return !this.HasErrors;
            })
            { Title = "Save", Type = ButtonType.Save };

            this.CancelCommand = new WindowCommand(this.DoCancelCommand) { Title = "Cancel" };

            this.ButtonList.Add(this.SaveCommand);
            this.ButtonList.Add(this.CancelCommand);
        }

        private void DoCancelCommand()
        {
            OnCancel();
        }

        private void DoSaveCommand()
        {
            OnComplete();
        }


        private void Initialize()
        {
            // Period types appear in the enum's declared order; the default Day is written to the
            // field directly, so no change notification is raised for it.
            var types = Enum.GetValues(typeof(PeriodType));
            foreach (PeriodType pt in types)
            {
                _PeriodTypes.Add(pt);
            }
            _SelectedPeriodType = PeriodType.Day;
            // The timer raises Elapsed every 1000 ms on a pool thread, which is why the handler
            // below posts instead of setting the property directly.
            _timer = new System.Timers.Timer(1000);
            _timer.Elapsed += _timer_Elapsed;
            _timer.Start();
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Post queues the update on the captured context without waiting; the Guid state
            // object is not read by the lambda.
            _sync.Post((state) =>
            {
                this.DestroyedAtDescription = GenerateDestroyedAt();
            }, Guid.NewGuid());
        }

        /// <summary>
        /// Sets the dialog title after the base class takes the item and always reports success.
        /// </summary>
        public override bool Initialize(DropItem item)
        {
            base.Initialize(item);
            this.Title = "Advanced settings";
            return true;
        }


        private const string SaveCommand_Property = "SaveCommand";
        private WindowCommand _SaveCommand;
        public WindowCommand SaveCommand
        {
            get
            {
                return _SaveCommand;
            }
            set
            {
                Set<WindowCommand>(SaveCommand_Property, ref this._SaveCommand, value);
            }
        }

        private const string CancelCommand_Property = "CancelCommand";
        private WindowCommand _CancelCommand;
        public WindowCommand CancelCommand
        {
            get
            {
                return _CancelCommand;
            }
            set
            {
                Set<WindowCommand>(CancelCommand_Property, ref this._CancelCommand, value);
            }
        }

        private const string PeriodTypes_Property = "PeriodTypes";
        private ObservableCollection<PeriodType> _PeriodTypes;
        public ObservableCollection<PeriodType> PeriodTypes
        {
            get
            {
                return _PeriodTypes;
            }
            set
            {
                Set<ObservableCollection<PeriodType>>(PeriodTypes_Property, ref this._PeriodTypes, value);
            }
        }

        private const string SelectedPeriodType_Property = "SelectedPeriodType";
        private PeriodType _SelectedPeriodType;
        public PeriodType SelectedPeriodType
        {
            get
            {
                return _SelectedPeriodType;
            }
            set
            {
                Set<PeriodType>(SelectedPeriodType_Property, ref this._SelectedPeriodType, value);
            }
        }

        private const string Time_Property = "Time";
        private int? _Time;
        public int? Time
        {
            get
            {
                return _Time;
            }
            set
            {
                Set<int?>(Time_Property, ref this._Time, value);
                // Validation runs after the store so the validator sees the new value through the
                // field.
                this.ValidateValue(Time_Property, ValidateTime);
            }
        }

        private const string Views_Property = "Views";
        private int? _Views;
        public int? Views
        {
            get
            {
                return _Views;
            }
            set
            {
                Set<int?>(Views_Property, ref this._Views, value);
                this.ValidateValue(Views_Property, ValidateViews);
            }
        }

        private const string IsTimeChecked_Property = "IsTimeChecked";
        private bool _IsTimeChecked;
        public bool IsTimeChecked
        {
            get
            {
                return _IsTimeChecked;
            }
            set
            {
                Set<bool>(IsTimeChecked_Property, ref this._IsTimeChecked, value);
                // Time's rules depend on this flag, so toggling it re-validates Time; unchecking
                // clears any Time error.
                base.ValidateValue(Time_Property, ValidateTime);
            }
        }

        private const string IsViewsChecked_Property = "IsViewsChecked";
        private bool _IsViewsChecked;
        public bool IsViewsChecked
        {
            get
            {
                return _IsViewsChecked;
            }
            set
            {
                Set<bool>(IsViewsChecked_Property, ref this._IsViewsChecked, value);
                this.ValidateValue(Views_Property, ValidateViews);
            }
        }
        
        private const string IsSaveLastSettings_Property = "IsSaveLastSettings";
        private bool _IsSaveLastSettings;
        public bool IsSaveLastSettings
        {
            get
            {
                return _IsSaveLastSettings;
            }
            set
            {
                Set<bool>(IsSaveLastSettings_Property, ref this._IsSaveLastSettings, value);
            }
        }
        private const string DestroyedAtDescription_Property = "DestroyedAtDescription";
        private string _DestroyedAtDescription;
        public string DestroyedAtDescription
        {
            get
            {
                return _DestroyedAtDescription;
            }
            set
            {
                Set<string>(DestroyedAtDescription_Property, ref this._DestroyedAtDescription, value);
            }
        }


        /// <summary>
        /// The list is cleared first, so an unchecked box always leaves Views error-free; when
        /// checked, null gives the empty message and 0 or a negative count gives the
        /// must-be-greater message.
        /// </summary>
        private void ValidateViews(List<string> errors)
        {
            errors.Clear();
            if (this.IsViewsChecked)
            {
                if (!_Views.HasValue)
                    errors.Add("Empty views count");
                else if (_Views <= 0)
                    errors.Add("Views count must be grateher then zero");
            }
        }

        /// <summary>
        /// Same rules as ValidateViews, applied to Time under IsTimeChecked.
        /// </summary>
        private void ValidateTime(List<string> errors)
        {
            errors.Clear();
            if (this.IsTimeChecked)
            {
                if (!_Time.HasValue)
                    errors.Add("Empty time");
                else if (_Time <= 0)
                    errors.Add("Time must be grateher then zero");
            }
        }

        public override void OnCancel()
        {
            base.OnCancel();
        }

        /// <summary>
        /// Settings are saved first, then the data source receives the computed expiry (null when
        /// time is off) and the view count only when its box is checked. base.OnComplete runs only
        /// after the await succeeds; any exception is logged and the window stays open. As an async
        /// void override, the caller does not wait for it.
        /// </summary>
        protected override async void OnComplete()
        {
            try
            {
                this.SaveLastSettings();
                var item = await _dataSource.SetAutoDestroy(this.Model, this.DestroyedAt, this.IsViewsChecked ? _Views : null);
                base.OnComplete();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Runs only when the user asked to keep settings; it stores Time, Views and period as they
        /// are, even if their checkboxes are off. Failures are logged and do not stop completion.
        /// </summary>
        private void SaveLastSettings()
        {
            if (IsSaveLastSettings)
            {
                try
                {
                    var autoDestroy = _settings.CustomAutoDestroy;
                    autoDestroy.Time = this.Time;
                    autoDestroy.Views = this.Views;
                    autoDestroy.PeriodType = this.SelectedPeriodType;
                    _settings.Save();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }

            }
        }

        /// <summary>
        /// Recomputed from DateTime.Now on every read, so two reads a moment apart differ; it is
        /// null whenever the time option is off or Time is missing or not positive.
        /// </summary>
        public DateTime? DestroyedAt
        {
            get
            {
                if (!IsTimeChecked || !Time.HasValue || Time.Value <= 0)
                    return null;
                DateTime result = DateTime.MinValue;
                var cuTime = DateTime.Now;
                switch (SelectedPeriodType)
                {
                    case PeriodType.Hour:
                        result = cuTime.AddHours(Time.Value);
                        break;
                    case PeriodType.Day:
                        result = cuTime.AddDays(Time.Value);
                        break;
                    case PeriodType.Week:
                        // A week is seven days: Time = 2 gives now plus 14 days.
                        result = cuTime.AddDays(Time.Value * 7);
                        break;
                    case PeriodType.Month:
                        // AddMonths clamps to the target month's last day, so day 31 plus one
                        // month lands on day 28, 29 or 30.
                        result = cuTime.AddMonths(Time.Value);
                        break;
                    default:
                        // Any period value not handled above yields no expiry rather than
                        // DateTime.MinValue.
                        return null;
                }
                return result;
            }
        }


        /// <summary>
        /// Builds the text the timer shows: empty when no time expiry applies, otherwise
        /// abbreviated month and two-digit day, the suffix from GetDaySuffix, then year and 12-hour
        /// time with AM/PM, all in parentheses.
        /// </summary>
        private string GenerateDestroyedAt()
        {
            var result = string.Empty;
            if (IsTimeChecked && Time.HasValue && Time.Value > 0)
            {
                if (DestroyedAt.HasValue)
                    result = string.Format("({0:MMM dd}{1} {0:yyyy, hh:mm tt})", DestroyedAt.Value, _stringTools.GetDaySuffix(DestroyedAt.Value.Day));
            }
            return result;
        }



        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Standard dispose pattern: the timer is unhooked, stopped and disposed only on an
        /// explicit Dispose, not from the finalizer; the flag makes repeat calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_timer != null)
                    {
                        _timer.Elapsed -= _timer_Elapsed;
                        _timer.Stop();
                        _timer.Dispose();
                    }
                }
                disposedValue = true;
            }
        }
        ~AutoDestroyViewModel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer has nothing left to do once Dispose has run.
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}

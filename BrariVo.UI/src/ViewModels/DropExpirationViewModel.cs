/*
 * Builds the list of expiry choices for a drop and turns the chosen one into an expiry time and a
 * view limit. The constructor fills Options in a fixed order: never, a saved custom choice if
 * settings hold one, the time and view presets, then the custom entry, with null entries between
 * the groups. Initialize must run before CancelCommand exists, and it loads the drop's current
 * ExpiresAt and ExpiresAfterViews. Setting SelectedOption writes both values from the choice, and
 * the description strings are rebuilt from them on every read.
 */
using BrariVo.Common.Configuration;
using BrariVo.Common.Model;
using BrariVo.Common.ViewModel;
using BrariVo.UI.Model;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
    public class DropExpirationViewModel : ValidatableViewModelBase
    {
        /// <summary>
        /// Kept as fields so that cancel can reselect never and IsCustomSelected can compare
        /// against the custom entry by reference.
        /// </summary>
        private DropExpirationNoneItem _optionNever;
        private DropExpirationCustomItem _optionCustom;
        /// <summary>
        /// Stays null when settings hold no usable saved choice.
        /// </summary>
        private DropExpirationCustomItem _optionSaved;
        private ISettingsProvider _settings;

        private const string ExpiresAt_Property = "ExpiresAt";
        private DateTime? _ExpiresAt = default(DateTime?);

        private const string MarkToRemove_Property = "MarkToRemove";
        private bool _MarkToRemove = default(bool);

        private const string ExpiresAfterViews_Property = "ExpiresAfterViews";
        private int? _ExpiresAfterViews = default(int?);

        private const string Options_Property = "Options";
        private ObservableCollection<DropExpirationItem> _Options = new ObservableCollection<DropExpirationItem>();

        private const string DropContext_Property = "DropContext";

        private DropItem _DropContext = default(DropItem);

        private const string SelectedOption_Property = "SelectedOption";
        private DropExpirationItem _SelectedOption = default(DropExpirationItem);

        private const string IsCustomSelected_Property = "IsCustomSelected";

        private const string CancelCommand_Property = "CancelCommand";
        private ICommand _CancelCommand = default(ICommand);

        private const string ExpirationDescription_Property = "ExpirationDescription";

        private const string ExpirationDescriptionTooltip_Property = "ExpirationDescriptionTooltip";

        public DropExpirationViewModel(ISettingsProvider settings)
        {
            _settings = settings;

            _optionNever = new DropExpirationNoneItem();
            _optionCustom = new DropExpirationCustomItem();

            //Never
            Options.Add(_optionNever);
            // The selection setter skips the value updates when a null entry is selected, but it
            // still raises IsCustomSelected.
            Options.Add(null);

            //Saved
            _optionSaved = GetSavedOption();
            // With no saved choice the list goes never, null, and then the presets.
            if (_optionSaved != null)
            {
                Options.Add(_optionSaved);
                Options.Add(null);
            }

            Options.Add(new DropExpirationTimeItem(1, PeriodType.Hours));
            Options.Add(new DropExpirationTimeItem(1, PeriodType.Days));
            Options.Add(new DropExpirationTimeItem(1, PeriodType.Months));
            Options.Add(null);
            Options.Add(new DropExpirationViewsItem(1));
            Options.Add(new DropExpirationViewsItem(10));
            Options.Add(null);
            Options.Add(_optionCustom);


            // Options[0] is always the never entry, so the setter writes its values first, and
            // Initialize later overwrites them with the drop's own.
            SelectedOption = Options[0];
        }
        private DropExpirationCustomItem GetSavedOption()
        {
            var saved = _settings.CustomAutoDestroy;

            // A missing object and an object whose HasValue is false both yield no saved option.
            if (saved == null)
                return null;

            if (!saved.HasValue)
                return null;


            var custom = new DropExpirationCustomItem()
            {
                Views = saved.Views,
                Time = saved.Time
            };

            // Matches the stored period type against Item1 of each entry, and gets the default
            // value when nothing matches.
            custom.SelectedPeriodType = custom.PeriodTypes.FirstOrDefault(x => x.Item1 == saved.PeriodType);

            return custom;
        }

        public void Initialize(DropItem item)
        {
            DropContext = item;

            // The command is created here, not in the constructor, so CancelCommand is null until
            // Initialize runs.
            CancelCommand = new RelayCommand(DoCancelCommand);

            ExpiresAt = item.Data.ExpiresAt;
            ExpiresAfterViews = item.Data.ExpiresAfterViews;
        }

        public DateTime? ExpiresAt
        {
            get { return _ExpiresAt; }

            set
            {
                Set(ExpiresAt_Property, ref _ExpiresAt, value);
            }
        }

        public bool MarkToRemove
        {
            get { return _MarkToRemove; }

            set
            {
                Set(MarkToRemove_Property, ref _MarkToRemove, value);
            }
        }

        public int? ExpiresAfterViews
        {
            get { return _ExpiresAfterViews; }

            set
            {
                Set(ExpiresAfterViews_Property, ref _ExpiresAfterViews, value);
            }
        }

        private void DoCancelCommand()
        {
            // Clearing first makes the next assignment count as a change even when never is
            // already selected, so Select and the value rewrite run again.
            SelectedOption = null;
            SelectedOption = _optionNever;
            // This comes after the selection. Selecting an option with a value sets
            // MarkToRemove to false, which clears this flag again.
            MarkToRemove = true;
        }

        public ObservableCollection<DropExpirationItem> Options
        {
            get { return _Options; }

            set
            {
                Set(Options_Property, ref _Options, value);
            }
        }

        public DropItem DropContext
        {
            get
            {
                return _DropContext;
            }

            set
            {
                // Descriptions are renotified only when the drop reference actually changes.
                if (Set(DropContext_Property, ref _DropContext, value))
                {
                    RaisePropertyChanged(ExpirationDescription_Property);
                    RaisePropertyChanged(ExpirationDescriptionTooltip_Property);
                }
            }
        }

        public DropExpirationItem SelectedOption
        {
            get { return _SelectedOption; }

            set
            {
                // On a change to a non-null option, Select runs before the values are read, and
                // the expiry time is computed from the current clock.
                if (SetValue(SelectedOption_Property, ref _SelectedOption, value, true, true))
                {
                    if (_SelectedOption != null)
                    {
                        _SelectedOption.Select();
                        ExpiresAfterViews = _SelectedOption.Data.Views;
                        ExpiresAt = _SelectedOption.Data.GetDestroyTime(DateTime.Now);
                        RaisePropertyChanged(ExpirationDescription_Property);
                        RaisePropertyChanged(ExpirationDescriptionTooltip_Property);

                        // Options whose Data has no value leave MarkToRemove as it was.
                        if (_SelectedOption.Data.HasValue)
                            MarkToRemove = false;
                    }

                    // Raised for null selections too, so a binding on IsCustomSelected drops back
                    // to false.
                    RaisePropertyChanged(IsCustomSelected_Property);
                }
            }
        }

        public bool IsCustomSelected
        {
            // Reference comparison, so the saved option does not count, even though it is also a
            // DropExpirationCustomItem.
            get { return SelectedOption == _optionCustom; }
        }

        public ICommand CancelCommand
        {
            get { return _CancelCommand; }

            set
            {
                Set(CancelCommand_Property, ref _CancelCommand, value);
            }
        }

        public string ExpirationDescription
        {
            // Uses the clock on each read, so the text changes as time passes, but only when a
            // notice makes bindings read it again.
            get { return ToReadableString(ExpiresAt, ExpiresAfterViews); }
        }

        public string ExpirationDescriptionTooltip
        {
            get
            {
                var sb = new StringBuilder();

                // The time uses the default DateTime formatting. With no time and 10 views the
                // result is "after 10 views", and with neither part it is empty.
                if (ExpiresAt.HasValue)
                    sb.Append(ExpiresAt.Value.ToString());

                if (ExpiresAfterViews.HasValue)
                {
                    // A zero or negative view count is left out, and " or " is added only when a
                    // time part precedes it.
                    if (ExpiresAfterViews.Value > 0)
                    {
                        if (sb.Length > 0)
                            sb.Append(" or ");

                        sb.AppendFormat("after {0} views", ExpiresAfterViews.Value);
                    }
                }

                return sb.ToString();
            }
        }

        private string ToReadableString(DateTime? dataExpiresAt, int? dataExpiresAfterViews)
        {
            string timeString = string.Empty;
            if (dataExpiresAt != null)
            {
                var dt = dataExpiresAt.Value;

                // One minute is added before now is subtracted. An expiry 30 seconds ahead gives
                // about 90 seconds, so the text reads "in 1 minute".
                var ts = dt.AddMinutes(1) - DateTime.Now;


                // Expiries in the past give a negative span and land here. Any span of 60 seconds
                // or more has at least one whole minute, so a later branch always matches.
                if (ts.TotalSeconds < 60)
                    timeString = "in less than one minute";
                else if (ts.Duration().Days > 0)
                    timeString = string.Format("in {0:0} day{1}", ts.Days, ts.Days == 1 ? string.Empty : "s");
                else if (ts.Duration().Hours > 0)
                    timeString = string.Format("in {0:0} hour{1}", ts.Duration().Hours, ts.Hours == 1 ? string.Empty : "s");
                else if (ts.Duration().Minutes > 0)
                    timeString = string.Format("in {0:0} minute{1}", ts.Duration().Minutes, ts.Minutes == 1 ? string.Empty : "s");
            }

            var wordOr = "or";
            var viewsString = string.Empty;
            if (dataExpiresAfterViews != null)
            {
                // "or" is joined to the time part only when both parts exist. Two hours and 10
                // views give "in 2 hours or after 10 views".
                if (!string.IsNullOrEmpty(timeString))
                    timeString += " " + wordOr;
                var left = dataExpiresAfterViews.Value;
                viewsString = string.Format("after {0} views", left);
            }

            // The space is always added, so a time alone ends with a trailing space, views alone
            // start with a leading space, and neither gives a single space.
            return timeString + " " + viewsString;
        }
    }
}

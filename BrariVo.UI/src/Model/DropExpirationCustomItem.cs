/*
 * Lets the user build a custom expiration from a period count and unit, a view limit, or both, and
 * validates the entries as they change. Every edit to Time, Views or the selected unit is written
 * straight into one CustomAutoDestroy kept for the item's lifetime, and Caption reads that
 * object's Description. The Time and Views setters and the IsTimeChecked and IsViewsChecked flags
 * rerun the matching validator through ValidateValue. Select in the base class calls Set, which
 * hands back that same shared object as Data.
 */
using BrariVo.Common.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BrariVo.UI.Model
{
    public class DropExpirationCustomItem : DropExpirationItem
    {
        #region PeriodTypes

        private const string PeriodTypes_Property = "PeriodTypes";

        /// <summary>
        /// Each entry pairs a period unit with the label the view shows for it.
        /// </summary>
        private ObservableCollection<Tuple<PeriodType, string>> _PeriodTypes;

        #endregion

        #region SelectedPeriodType

        private const string SelectedPeriodType_Property = "SelectedPeriodType";

        private Tuple<PeriodType, string> _SelectedPeriodType;

        #endregion

        #region Time

        private const string Time_Property = "Time";

        private int? _Time;

        #endregion

        #region Views

        private const string Views_Property = "Views";

        private int? _Views;

        #endregion

        #region IsTimeChecked

        private const string IsTimeChecked_Property = "IsTimeChecked";

        private bool _IsTimeChecked;

        #endregion

        #region IsViewsChecked

        private const string IsViewsChecked_Property = "IsViewsChecked";

        private bool _IsViewsChecked;


        #endregion
        #region IsSaveLastSettings
        private const string IsSaveLastSettings_Property = "IsSaveLastSettings";

        private bool _IsSaveLastSettings;
        #endregion

        /// <summary>
        /// Shared target of all edits; the property setters update it immediately rather than
        /// waiting for Select.
        /// </summary>
        private CustomAutoDestroy _currentData;

        public DropExpirationCustomItem()
        {
            _currentData = new CustomAutoDestroy();

            _PeriodTypes = new ObservableCollection<Tuple<PeriodType, string>>();
            _PeriodTypes.Add(new Tuple<PeriodType, string>(PeriodType.Hourly, "hour/s"));
            _PeriodTypes.Add(new Tuple<PeriodType, string>(PeriodType.Daily, "day/s"));
            _PeriodTypes.Add(new Tuple<PeriodType, string>(PeriodType.Weekly, "week/s"));
            _PeriodTypes.Add(new Tuple<PeriodType, string>(PeriodType.Monthly, "month/s"));

            // Starts on the hourly entry, the first one added above.
            this.SelectedPeriodType = _PeriodTypes.First();
            // Setting both flags runs both validators while Time and Views are still null, so the
            // item starts out reporting an empty time and an empty views count.
            this.IsTimeChecked = true;
            this.IsViewsChecked = true;
            this.IsSaveLastSettings = false;
        }

        public override string Caption
        {
            get
            {
                return BuildCaption();
            }
        }

        public ObservableCollection<Tuple<PeriodType, string>> PeriodTypes
        {
            get
            {
                return _PeriodTypes;
            }
            set
            {
                Set(PeriodTypes_Property, ref _PeriodTypes, value);
            }
        }

        public Tuple<PeriodType, string> SelectedPeriodType
        {
            get
            {
                return _SelectedPeriodType;
            }
            set
            {
                Set(SelectedPeriodType_Property, ref _SelectedPeriodType, value);

                // A cleared selection maps to PeriodType.None instead of leaving the previous unit
                // in the shared data.
                if (_SelectedPeriodType == null)
                {
                    _currentData.PeriodType = PeriodType.None;
                }
                else
                {
                    _currentData.PeriodType = _SelectedPeriodType.Item1;
                }
            }
        }

        public int? Time
        {
            get
            {
                return _Time;
            }
            set
            {
                Set(Time_Property, ref _Time, value);

                // Copied before validating because ValidateTime asks the shared data for a destroy
                // time.
                _currentData.Time = _Time;

                ValidateValue(Time_Property, ValidateTime);
            }
        }

        /// <summary>
        /// Clears and refills the error list for Time; nothing is checked while IsTimeChecked is
        /// false. A null or non-positive value adds a message, and any exception from
        /// GetDestroyTime on the current data adds 'Invalid time range' as well, so a null time can
        /// yield two messages.
        /// </summary>
        private void ValidateTime(List<string> errors)
        {
            errors.Clear();

            if (IsTimeChecked)
            {
                if (!_Time.HasValue)
                {
                    errors.Add("Empty time");
                }
                else if (_Time <= 0)
                {
                    errors.Add("Time must be grateher then zero");
                }

                try
                {
                    _currentData.GetDestroyTime(DateTime.Now);
                }
                catch
                {
                    errors.Add("Invalid time range");
                }
            }
        }

        public int? Views
        {
            get
            {
                return _Views;
            }
            set
            {
                Set(Views_Property, ref _Views, value);

                _currentData.Views = _Views;

                ValidateValue(Views_Property, ValidateViews);
            }
        }

        public bool IsTimeChecked
        {
            get
            {
                return _IsTimeChecked;
            }
            set
            {
                Set(IsTimeChecked_Property, ref _IsTimeChecked, value);

                // Toggling the flag revalidates Time, since ValidateTime depends on it; unchecking
                // leaves the cleared list empty.
                ValidateValue(Time_Property, ValidateTime);
            }
        }

        public bool IsViewsChecked
        {
            get
            {
                return _IsViewsChecked;
            }
            set
            {
                Set(IsViewsChecked_Property, ref _IsViewsChecked, value);

                // Revalidates Views for the same reason, so an unchecked flag drops its errors.
                ValidateValue(Views_Property, ValidateViews);
            }
        }

        /// <summary>
        /// Same shape as ValidateTime without the range check: with the flag set, null gives 'Empty
        /// views count' and 0 or -3 give the positive-count message.
        /// </summary>
        private void ValidateViews(List<string> errors)
        {
            errors.Clear();

            if (IsViewsChecked)
            {
                if (!_Views.HasValue)
                {
                    errors.Add("Empty views count");
                }
                else if (_Views <= 0)
                {
                    errors.Add("Views count must be grateher then zero");
                }
            }
        }

        public bool IsSaveLastSettings
        {
            get
            {
                return _IsSaveLastSettings;
            }
            set
            {
                Set(IsSaveLastSettings_Property, ref _IsSaveLastSettings, value);
            }
        }

        /// <summary>
        /// Uses the shared data's Description; a null or empty one gives the fixed 'Advanced
        /// settings...' prompt.
        /// </summary>
        private string BuildCaption()
        {
            var data = _currentData.Description;

            if (string.IsNullOrEmpty(data))
            {
                data = "Advanced settings...";
            }

            return data;
        }

        /// <summary>
        /// Re-syncs all three values into the shared object and returns that same instance, so Data
        /// afterwards changes along with later edits instead of holding a snapshot.
        /// </summary>
        protected override CustomAutoDestroy Set()
        {
            _currentData.PeriodType = SelectedPeriodType == null ? PeriodType.None : SelectedPeriodType.Item1;
            _currentData.Views = this.Views;
            _currentData.Time = this.Time;

            return _currentData;
        }
    }
}

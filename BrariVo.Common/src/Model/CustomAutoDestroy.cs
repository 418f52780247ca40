/*
 * Describes an optional auto-destroy rule: after a number of views, after a span of hours, days,
 * weeks or months, or both. Setting Views, Time or PeriodType raises a change for the computed
 * Description text as well as for the property itself. GetDestroyTime turns Time and PeriodType
 * into an absolute moment measured from a given start, and Views plays no part in that. HasValue
 * reports whether either limit is set.
 */
using System;
using GalaSoft.MvvmLight;

using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.Common.Model
{
    public class CustomAutoDestroy : ObservableObject
    {
        #region Views property

        private const string Views_Property = "Views";
        /// <summary>
        /// Null means there is no view limit.
        /// </summary>
        private int? _Views;

        #endregion

        #region Time property

        private const string Time_Property = "Time";
        /// <summary>
        /// Number of PeriodType units; null means there is no time limit.
        /// </summary>
        private int? _Time;

        #endregion

        #region PeriodType property

        private const string PeriodType_Property = "PeriodType";
        private PeriodType _PeriodType;

        #endregion

        #region Construction

        public CustomAutoDestroy()
        {
        }

        #endregion

        #region Properties

        public int? Views
        {
            get { return _Views; }
            set
            {
                // Set returns true only when the value actually changed, so Description is
                // re-raised only on real changes.
                if (Set(Views_Property, ref _Views, value))
                {
                    RaisePropertyChanged("Description");
                }
            }
        }

        public int? Time
        {
            get { return _Time; }
            set
            {
                if (Set(Time_Property, ref _Time, value))
                {
                    RaisePropertyChanged("Description");
                }
            }
        }

        public PeriodType PeriodType
        {
            get { return _PeriodType; }
            set
            {
                if (Set(PeriodType_Property, ref _PeriodType, value))
                {
                    RaisePropertyChanged("Description");
                }
            }
        }

        public bool HasValue
        {
            // This is false only when both Time and Views are null; a PeriodType set on its own
            // does not count.
            get { return _Time.HasValue || _Views.HasValue; }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Returns null when Time is unset or PeriodType is none of the four handled values. Views
        /// is ignored. For example, Time 2 with Weeks gives startFrom plus 14 days.
        /// </summary>
        public DateTime? GetDestroyTime(DateTime startFrom)
        {
            if (!Time.HasValue)
            {
                return null;
            }

            var destroyTime = DateTime.MinValue;

            DateTime start = startFrom;
            switch (this.PeriodType)
            {
                case PeriodType.Hours:
                    destroyTime = start.AddHours(Time.Value);
                    break;
                case PeriodType.Days:
                    destroyTime = start.AddDays(Time.Value);
                    break;
                case PeriodType.Weeks:
                    // Each week is converted to 7 days because DateTime has no AddWeeks method.
                    destroyTime = start.AddDays(Time.Value * 7);
                    break;
                case PeriodType.Months:
                    // AddMonths steps by calendar months, so the span varies in length. A day that
                    // does not exist in the target month is clamped to that month's last day.
                    destroyTime = start.AddMonths(Time.Value);
                    break;
                default:
                    return null;
            }

            return destroyTime;
        }

        #endregion

        /// <summary>
        /// Time 3 in Days with Views 10 gives "in 3 days or after 10 views". Time 1 in Hours gives
        /// "in 1 hour". Both null gives an empty string.
        /// </summary>
        public string Description
        {
            get
            {
                string result = string.Empty;
                if (Time.HasValue)
                {
                    string desc = string.Empty;
                    switch (this.PeriodType)
                    {
                        case PeriodType.Hours:
                            // The plural "s" is dropped only when the value is exactly 1, so 0
                            // gives "0 hours".
                            desc = string.Format("{0:0} hour{1}", Time.Value, (Time.Value == 1) ? string.Empty : "s");
                            break;
                        case PeriodType.Days:
                            desc = string.Format("{0:0} day{1}", Time.Value, (Time.Value == 1) ? string.Empty : "s");
                            break;
                        case PeriodType.Weeks:
                            desc = string.Format("{0:0} week{1}", Time.Value, (Time.Value == 1) ? string.Empty : "s");
                            break;
                        case PeriodType.Months:
                            desc = string.Format("{0:0} month{1}", Time.Value, (Time.Value == 1) ? string.Empty : "s");
                            break;
                        default:
                            desc = string.Empty;
                            break;
                    }

                    desc = "in " + desc;

                    result = desc;
                }

                if (Views.HasValue)
                {
                    // The " or " joiner is added only when a time part was already written, so a
                    // views-only rule reads "after 10 views".
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += " or ";
                    }

                    string v = string.Format("after {0} views", Views.Value);

                    result += v;
                }

                return result;
            }
        }
    }
}

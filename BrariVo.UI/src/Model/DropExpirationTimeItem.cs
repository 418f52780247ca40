/*
 * A fixed expiration after a count of hours, days, weeks or months. Time and Type come from the
 * constructor or later setters, and each real change also raises PropertyChanged for Caption so
 * the displayed text refreshes. Selecting it stores a new CustomAutoDestroy carrying the same
 * count and unit.
 */
using BrariVo.Common.Model;

namespace BrariVo.UI.Model
{
    public class DropExpirationTimeItem : DropExpirationItem
    {
        #region Time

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
                // Set returns true only when the value changed, so an equal assignment sends no
                // Caption notification.
                if (Set(Time_Property, ref _Time, value))
                    RaisePropertyChanged(Caption_Property);
            }

        }

        #endregion

        #region Type

        private const string Type_Property = "Type";

        private PeriodType _Type;

        public PeriodType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if (Set(Type_Property, ref _Type, value))
                {
                    RaisePropertyChanged(Caption_Property);
                }
            }
        }

        #endregion

        public DropExpirationTimeItem()
        {
        }

        public DropExpirationTimeItem(int? time, PeriodType periodType)
        {
            this.Time = time;
            this.Type = periodType;
        }

        public override string Caption
        {
            get
            {
                return BuildCaption();
            }
        }

        /// <summary>
        /// Returns an empty caption while Time is null. Otherwise the unit picks the word and the
        /// count picks the plural: 1 Daily gives 'In 1 day' and 3 Weekly gives 'In 3 weeks', while
        /// any other unit leaves just 'In '.
        /// </summary>
        private string BuildCaption()
        {
            string data = string.Empty;

            if (Time.HasValue)
            {
                string value = string.Empty;

                switch (Type)
                {
                    case PeriodType.Hourly:
                        value = string.Format("{0:0} hour{1}", Time.Value, Time.Value == 1 ? string.Empty : "s");

                        break;
                    case PeriodType.Daily:
                        value = string.Format("{0:0} day{1}", Time.Value, Time.Value == 1 ? string.Empty : "s");

                        break;
                    case PeriodType.Weekly:
                        value = string.Format("{0:0} week{1}", Time.Value, Time.Value == 1 ? string.Empty : "s");

                        break;
                    case PeriodType.Monthly:
                        value = string.Format("{0:0} month{1}", Time.Value, Time.Value == 1 ? string.Empty : "s");

                        break;
                    default:
                        value = string.Empty;

                        break;
                }

                data = string.Format("In {0}", value);
            }

            return data;
        }

        /// <summary>
        /// A fresh object per call, so later edits to this item don't alter Data already stored.
        /// </summary>
        protected override CustomAutoDestroy Set()
        {
            return new CustomAutoDestroy() { Time = this.Time, PeriodType = this.Type };
        }
    }
}

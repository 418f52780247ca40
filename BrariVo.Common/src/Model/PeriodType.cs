/*
 * Period units with singular and adverb aliases; each alias shares its unit's value, so Hour ==
 * Hours and Enum.ToString may return either name.
 */
namespace BrariVo.Common.Model
{
    public enum PeriodType
    {
        None = 0,
        Hours = 2,
        Days = 4,
        Weeks = 8,
        Months = 22,
        Hour = Hours,
        Hourly = Hours,
        Day = Days,
        Daily = Days,
        Week = Weeks,
        Weekly = Weeks,
        Month = Months,
        Monthly = Months
    }
}

// Stand-in for the platform's time types (ValreNex.Business.Time, ValreNex.Reporting.View.ViewArguments):
// the date range a saved report holds.
using System;

namespace ValreNex.Business.Time
{
    public enum RelativeDateTime
    {
        Today,
        Yesterday,
        CurrentMonth,
        PreviousMonth,
        CurrentWeek,
        PreviousWeek,
        CurrentQuarter,
        PreviousQuarter,
        CurrentYear,
        PreviousYear,
        AllDates,
        Custom
    }

    /// <summary>
    /// A date range, relative to now or custom from StartDate to EndDate, in a time zone.
    /// </summary>
    public class IONDateRange
    {
        public RelativeDateTime RelativeDate { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string TimeZoneId { get; set; }
    }

    public static class DateRange
    {
        /// <summary>
        /// The id of this machine's local time zone
        /// </summary>
        public static string GetDefaultTimeZoneId()
        {
            return TimeZoneInfo.Local.Id;
        }
    }
}

namespace ValreNex.Reporting.View.ViewArguments
{
    public class DateRangeArgument
    {
        public enum TimeZoneType
        {
            ServerLocal,
            UTC,
            WindowsTimeZone
        }
    }
}

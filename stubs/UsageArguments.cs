// Stand-in for the usage report arguments (JaldeMex.Reporting.*): the current device usage argument, and the
// old argument types that saved reports still hold and that the instructions read by reflection.
using ValreNex.Reporting.View.ViewArguments;
using CurrentArgument = JaldeMex.Reporting.UsageExtension.MultiDeviceUsageArgument;

namespace JaldeMex.Reporting.UsageExtension
{
    public class MultiDeviceUsageArgument
    {
        public enum RollupPeriodTypes
        {
            Interval,
            Hourly,
            Daily,
            Weekly,
            Monthly
        }

        public enum ComparisonIntervals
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

        public RollupPeriodTypes RollupType { get; set; }

        public ComparisonIntervals ComparisonInterval { get; set; }

        public DateRangeArgument.TimeZoneType SelectedTimeZone { get; set; }

        public long CustomStartDateTicks { get; set; }

        public long CustomEndDateTicks { get; set; }

        public int CustomMonthBeginDay { get; set; }

        public int CustomMonthEndDay { get; set; }
    }
}

namespace JaldeMex.Reporting.MultiDeviceUsageExtension
{
    /// <summary>
    /// The old multi device usage argument, with the same seven properties as the current one
    /// </summary>
    public class MultiDeviceUsageArgument : CurrentArgument
    {
    }
}

namespace JaldeMex.Reporting.SingleDeviceUsageExtension
{
    /// <summary>
    /// The old single device usage argument, with the same seven properties as the current multi device one
    /// </summary>
    public class SingleDeviceUsageArgument : CurrentArgument
    {
    }
}

namespace JaldeMex.Reporting.HourlyUsageExtension
{
    public class HourlyUsageArgument
    {
        public long CustomStartDateTicks { get; set; }

        public long CustomEndDateTicks { get; set; }
    }
}

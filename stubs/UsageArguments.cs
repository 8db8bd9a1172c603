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
    public class MultiDeviceUsageArgument
    {
        public CurrentArgument.RollupPeriodTypes RollupType { get; set; }

        public CurrentArgument.ComparisonIntervals ComparisonInterval { get; set; }

        public DateRangeArgument.TimeZoneType SelectedTimeZone { get; set; }

        public long CustomStartDateTicks { get; set; }

        public long CustomEndDateTicks { get; set; }

        public int CustomMonthBeginDay { get; set; }

        public int CustomMonthEndDay { get; set; }
    }
}

namespace JaldeMex.Reporting.SingleDeviceUsageExtension
{
    public class SingleDeviceUsageArgument
    {
        public CurrentArgument.RollupPeriodTypes RollupType { get; set; }

        public CurrentArgument.ComparisonIntervals ComparisonInterval { get; set; }

        public DateRangeArgument.TimeZoneType SelectedTimeZone { get; set; }

        public long CustomStartDateTicks { get; set; }

        public long CustomEndDateTicks { get; set; }

        public int CustomMonthBeginDay { get; set; }

        public int CustomMonthEndDay { get; set; }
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

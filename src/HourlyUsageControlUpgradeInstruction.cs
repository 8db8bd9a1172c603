/*
 * Converts a stored HourlyUsage parameter into a custom DateRange parameter on saved reports built
 * from one configured template. UpgradeReport reads the template location from the instruction's
 * Template attribute, requires the report to be upgradable and on exactly that location, then
 * identifies the old value by its runtime type's full name. ExtractDateRangeFromHourlyUsage reads
 * the start and end tick properties by reflection and builds the range; the report state then
 * gains DateRange, loses HourlyUsage and is saved. True is returned only when that replacement
 * happened.
 */
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using ValreNex.Business.Analytics;
using ValreNex.Business.Time;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
    /// <summary>
    /// Updates an old saved report that has an hourly usage type parameter into a date range.
    /// </summary>
    [Export(typeof(IReportUpgradeInstruction))]
    public class HourlyUsageControlUpgradeInstruction : ReportUpgradeInstructionBase
    {
        private const string NAME = "HourlyUsageControlUpgradeInstruction";
        private const string TEMPLATE_ATTRIBUTE = "Template";
        private const string HOURLY_USAGE_PARAMETER = "HourlyUsage";
        /// <summary>
        /// Compared by name against the value's runtime type, so that type is never referenced
        /// directly here.
        /// </summary>
        private const string HOURLY_USAGE_ARGUMENT_TYPE = "JaldeMex.Reporting.HourlyUsageExtension.HourlyUsageArgument";
        private const string DATE_RANGE_PARAMETER = "DateRange";
        private const string CUSTOM_START_DATE_TICKS = "CustomStartDateTicks";
        private const string CUSTOM_END_DATE_TICKS = "CustomEndDateTicks";
        private const string SELECTED_TIMEZONE = "SelectedTimeZone";

        /// <summary>
        /// Replaces the hourly usage parameter of a saved report based on the specified template
        /// with an equivalent date range parameter.
        /// </summary>
        /// <param name="report">The IReportManagementObject to upgrade.</param>
        /// <returns>Whether upgrade was performed.</returns>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            bool hasBeenUpgraded = false;
            EEMRSReport savedReport = report as EEMRSReport;

            if (savedReport != null)
            {
                string specifiedTemplateName = GetInstructionElementAttribute(TEMPLATE_ATTRIBUTE);
                if (ReportUtilities.IsSavedReportUpgradable(savedReport) &&
                    savedReport.ReportTemplate.Location.Equals(specifiedTemplateName, StringComparison.InvariantCulture))
                {
                    object oldHourlyUsage = savedReport.ReportState[HOURLY_USAGE_PARAMETER];
                    // A null stored value or one of any other type leaves the report unchanged and
                    // the method returns false.
                    if (oldHourlyUsage != null && oldHourlyUsage.GetType().FullName.Equals(HOURLY_USAGE_ARGUMENT_TYPE, StringComparison.InvariantCulture))
                    {
                        IONDateRange dateRange = ExtractDateRangeFromHourlyUsage(oldHourlyUsage);

                        var newReportState = savedReport.ReportState;
                        // DateRange is written before HourlyUsage is removed, and the edited state
                        // is assigned back to ReportState before SaveReport.
                        newReportState[DATE_RANGE_PARAMETER] = dateRange;
                        newReportState.Remove(HOURLY_USAGE_PARAMETER);

                        savedReport.ReportState = newReportState;
                        SaveReport(savedReport);
                        hasBeenUpgraded = true;
                    }
                }

            }
            return hasBeenUpgraded;
        }

        /// <summary>
        /// Name of the instruction.
        /// </summary>
        public override string Name
        {
            get { return NAME; }
        }

        /// <summary>
        /// Both properties must exist and hold long values: GetProperty returns null for a missing
        /// name and the unboxing cast throws for any other type.
        /// </summary>
        private static IONDateRange ExtractDateRangeFromHourlyUsage(object oldHourlyUsage)
        {
            PropertyInfo customStartDateTicksProperty = oldHourlyUsage.GetType().GetProperty(CUSTOM_START_DATE_TICKS);
            PropertyInfo customEndDateTicksProperty = oldHourlyUsage.GetType().GetProperty(CUSTOM_END_DATE_TICKS);

            long startDateTicks = (long)customStartDateTicksProperty.GetValue(oldHourlyUsage);
            long endDateTicks = (long)customEndDateTicksProperty.GetValue(oldHourlyUsage);

            // The ticks become DateTimes of unspecified kind; for example, a start value of 0
            // ticks gives DateTime.MinValue.
            var dateRange = new IONDateRange
            {
                RelativeDate = RelativeDateTime.Custom,
                StartDate = new DateTime(startDateTicks),
                EndDate = new DateTime(endDateTicks),
            };

            return dateRange;
        }
    }
}

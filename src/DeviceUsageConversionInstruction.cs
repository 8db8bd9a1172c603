/*
 * Turns a saved report's old device-usage argument into separate "SelectStartEndPeriod", "Rollup"
 * and "DateRange" report state entries. UpgradeReport goes on only for an EEMRSReport that
 * IsSavedReportUpgradable accepts and whose template location equals the instruction's
 * TargetTemplateName. ConvertDeviceUsageParameter then works on a copy of ReportState. It reads
 * the old argument through reflection into a MultiDeviceUsageArgument, builds an IONDateRange from
 * its interval and time zone, drops the old key, puts the copy back and saves. Each check that
 * fails returns false before the report's state is replaced.
 */
using System;
using System.Collections;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Xml.Linq;
using ValreNex.Business.Analytics;
using ValreNex.Business.Time;
using ValreNex.Data.EntityFactories;
using ValreNex.Reporting.View.ViewArguments;
using Reporting.ReportUpgrade;
using JaldeMex.Reporting.UsageExtension;

namespace Reporting.UpgradeInstructions
{
    /// <summary>
    /// DeviceUsageConversionInstruction sets the default values on a Device Usage Report that already as a default value.  This is required due to a change to the 
    /// metadata in the report.  Instead of having no defalt value, it can now have a default value.  Hence we need to go through and set the values that already exist.
    /// </summary>
    [Export(typeof(IReportUpgradeInstruction))]
    public class DeviceUsageConversionInstruction : ReportUpgradeInstructionBase
    {
        #region Members

        private const string NAME = "DeviceUsageConversionInstruction";
        /// <summary>
        /// ReportState keys that may hold the old argument; the multi-device key is tried before
        /// the single-device one.
        /// </summary>
        private const string MULTIDEVICEPARAMETERNAME = "MultiDeviceUsage";
        private const string SINGLEDEVICEPARAMETERNAME = "SingleDeviceUsage";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the upgrade instruction
        /// </summary>
        public override string Name
        {
            get
            {
                return NAME;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Changes the specified report based on the upgrade instruction
        /// </summary>
        /// <param name="report"></param>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            EEMRSReport reportToUpgrade = report as EEMRSReport;
            if (reportToUpgrade == null)
            {
                return false;
            }

            // Reports this check rejects are left untouched and counted as not upgraded.
            if (!ReportUtilities.IsSavedReportUpgradable(reportToUpgrade, true))
            {
                return false;
            }

            // The template location must match the attribute exactly (ordinal, case-sensitive), so
            // a report built from any other template returns false here.
            string templateLocation = ReadAttributesFromInstructionElement("TargetTemplateName");
            if (reportToUpgrade.ReportTemplate.Location != templateLocation)
            {
                return false;
            }

            return ConvertDeviceUsageParameter(reportToUpgrade);
        }

        #endregion
        #region Private Methods

        private static bool ConvertDeviceUsageParameter(EEMRSReport report)
        {
            var reportState = (Hashtable)report.ReportState.Clone();
            AddOrReplaceValue("SelectStartEndPeriod", true, reportState);

            // If both keys are present, the multi-device value is used and only that key is
            // removed later, so the single-device entry stays in the state.
            object mdus = reportState[MULTIDEVICEPARAMETERNAME];
            string paramName = MULTIDEVICEPARAMETERNAME;
            if (mdus == null)
            {
                mdus = reportState[SINGLEDEVICEPARAMETERNAME];
                paramName = SINGLEDEVICEPARAMETERNAME;
            }

            // Gives null when the value is missing, has another type, or lacks any of the
            // properties read below.
            MultiDeviceUsageArgument mdu = ConvertToDeviceUsageArgument(mdus);
            if (mdu == null)
            {
                return false;
            }

            // Stored as the enum member's name string, not as the enum value.
            AddOrReplaceValue("Rollup", mdu.RollupType.ToString(), reportState);

            var dateRange = new IONDateRange();
            ConvertDates(dateRange, mdu);

            // UTC maps to TimeZoneInfo.Utc.Id, and any other value except WindowsTimeZone gets the
            // default zone id. WindowsTimeZone throws NotSupportedException out of UpgradeReport,
            // after the clone has been edited but before anything is saved.
            switch (mdu.SelectedTimeZone)
            {
                case DateRangeArgument.TimeZoneType.UTC:
                    dateRange.TimeZoneId = TimeZoneInfo.Utc.Id;
                    break;
                case DateRangeArgument.TimeZoneType.WindowsTimeZone:
                    throw new NotSupportedException("Windows Time Zones are not supported by this class");
                default:
                    dateRange.TimeZoneId = DateRange.GetDefaultTimeZoneId();
                    break;
            }
            AddOrReplaceValue("DateRange", dateRange, reportState);

            // Only the key the argument was read from is removed.
            reportState.Remove(paramName);

            report.ReportState = reportState;

            SaveReport(report);

            return true;
        }

        private static MultiDeviceUsageArgument ConvertToDeviceUsageArgument(Object obj)
        {
            if (obj == null)
            {
                return null;
            }

            Type mduType = obj.GetType();
            // The type is matched by its full name string and its members are read by name through
            // reflection, so neither of these argument types is referenced directly.
            if (mduType.FullName != "JaldeMex.Reporting.MultiDeviceUsageExtension.MultiDeviceUsageArgument" &&
                mduType.FullName != "JaldeMex.Reporting.SingleDeviceUsageExtension.SingleDeviceUsageArgument")
            {
                return null;
            }

            // Get the rollup period type
            PropertyInfo pi = mduType.GetProperty("RollupType");
            // Each of the seven properties must exist on the old type. A single missing one drops
            // the whole conversion, which returns null rather than a partly filled argument.
            if (pi == null)
            {
                return null;
            }

            var cur = new MultiDeviceUsageArgument();
            cur.RollupType = (MultiDeviceUsageArgument.RollupPeriodTypes)pi.GetValue(obj, null);

            // Get Comparison interval
            pi = mduType.GetProperty("ComparisonInterval");
            if (pi == null)
            {
                return null;
            }
            cur.ComparisonInterval = (MultiDeviceUsageArgument.ComparisonIntervals)pi.GetValue(obj, null);

            // Get Selected TimeZone
            pi = mduType.GetProperty("SelectedTimeZone");
            if (pi == null)
            {
                return null;
            }
            cur.SelectedTimeZone = (DateRangeArgument.TimeZoneType)pi.GetValue(obj, null);

            // Get Custom Start Date
            pi = mduType.GetProperty("CustomStartDateTicks");
            if (pi == null)
            {
                return null;
            }
            cur.CustomStartDateTicks = (long)pi.GetValue(obj, null);

            // Get Custom End Date
            pi = mduType.GetProperty("CustomEndDateTicks");
            if (pi == null)
            {
                return null;
            }
            cur.CustomEndDateTicks = (long)pi.GetValue(obj, null);

            // Get Custom Start Day
            pi = mduType.GetProperty("CustomMonthBeginDay");
            if (pi == null)
            {
                return null;
            }
            cur.CustomMonthBeginDay = (int)pi.GetValue(obj, null);

            // Get Custom End Day
            pi = mduType.GetProperty("CustomMonthEndDay");
            if (pi == null)
            {
                return null;
            }
            cur.CustomMonthEndDay = (int)pi.GetValue(obj, null);

            return cur;
        }

        /// <summary>
        /// Each named comparison interval maps one-to-one to the RelativeDateTime member of the
        /// same name, and the custom tick values are then ignored. For example, PreviousWeek sets
        /// RelativeDate to PreviousWeek and leaves StartDate and EndDate as they were.
        /// </summary>
        private static void ConvertDates(IONDateRange dr, MultiDeviceUsageArgument mda)
        {
            switch (mda.ComparisonInterval)
            {
                case MultiDeviceUsageArgument.ComparisonIntervals.Today:
                    dr.RelativeDate = RelativeDateTime.Today;
                    break;
                case MultiDeviceUsageArgument.ComparisonIntervals.Yesterday:
                    dr.RelativeDate = RelativeDateTime.Yesterday;
                    break;
                case MultiDeviceUsageArgument.ComparisonIntervals.CurrentMonth:
                    dr.RelativeDate = RelativeDateTime.CurrentMonth;
                    break;
                case MultiDeviceUsageArgument.ComparisonIntervals.PreviousMonth:
                    dr.RelativeDate = RelativeDateTime.PreviousMonth;
                    break;
                case MultiDeviceUsageArgument.ComparisonIntervals.CurrentWeek:
                    dr.RelativeDate = RelativeDateTime.CurrentWeek;
                    break;
                case MultiDeviceUsageArgument.ComparisonIntervals.PreviousWeek:
                    dr.RelativeDate = RelativeDateTime.PreviousWeek;
                    break;
                case MultiDeviceUsageArgument.ComparisonIntervals.CurrentQuarter:
                    dr.RelativeDate = RelativeDateTime.CurrentQuarter;
                    break;
                case MultiDeviceUsageArgument.ComparisonIntervals.PreviousQuarter:
                    dr.RelativeDate = RelativeDateTime.PreviousQuarter;
                    break;
                case MultiDeviceUsageArgument.ComparisonIntervals.CurrentYear:
                    dr.RelativeDate = RelativeDateTime.CurrentYear;
                    break;
                case MultiDeviceUsageArgument.ComparisonIntervals.PreviousYear:
                    dr.RelativeDate = RelativeDateTime.PreviousYear;
                    break;
                case MultiDeviceUsageArgument.ComparisonIntervals.AllDates:
                    dr.RelativeDate = RelativeDateTime.AllDates;
                    break;
                // Any interval not named above is treated as custom. The stored tick counts become
                // the StartDate and EndDate through the DateTime(long ticks) constructor.
                default:
                    dr.RelativeDate = RelativeDateTime.Custom;
                    dr.StartDate = new DateTime(mda.CustomStartDateTicks);
                    dr.EndDate = new DateTime(mda.CustomEndDateTicks);
                    break;
            }
        }

        /// <summary>
        /// After the call the key maps to the value, whether or not it was present before.
        /// </summary>
        private static void AddOrReplaceValue(object key, object value, Hashtable hashTable)
        {
            if (hashTable.ContainsKey(key))
            {
                hashTable[key] = value;
            }
            else
            {
                hashTable.Add(key, value);
            }
        }

        #endregion
    }
}

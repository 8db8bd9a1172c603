/*
 * Checks the conditions under which instructions decline, convert or fail: reports without a
 * registered template or with undefined parameters, RDL defaults of several types, missing
 * defaults, time zone and argument variants, parameters of the wrong type, and optional
 * attributes. It uses the same Upgrade helpers, plus HasFolder and LibraryContent from
 * InstructionTests through static imports, so data is built and instructions are fetched exactly
 * as in those tests. Each test builds its state, runs one instruction, and asserts on the boolean
 * result and on what stayed or changed.
 */
using System;
using System.IO;
using JaldeMex.Reporting.MultiSourceRateExtension;
using JaldeMex.Reporting.SingleDeviceUsageExtension;
using JaldeMex.Reporting.UsageExtension;
using ValreNex.Apps.Common;
using ValreNex.Business.Analytics;
using ValreNex.Business.Time;
using ValreNex.Reporting.View.ViewArguments;
using Xunit;
using static Reporting.UpgradeInstructions.Tests.InstructionTests;
using static Reporting.UpgradeInstructions.Tests.Upgrade;
using OldMultiDeviceUsageArgument = JaldeMex.Reporting.MultiDeviceUsageExtension.MultiDeviceUsageArgument;

namespace Reporting.UpgradeInstructions.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the instructions rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Shared by the two Device Usage tests, each of which registers template 3 at this
        /// Location first.
        /// </summary>
        private const string DeviceUsage = "<Instruction Name='DeviceUsageConversionInstruction' TargetTemplateName='/Usage/Device Usage' />";

        [Fact]
        public void ReportsWithoutATemplateOrWithUndefinedParametersAreNotUpgradable()
        {
            Template(20, "/Reports/Instances");
            var instruction = Instruction("<Instruction Name='ParameterRenameUpgradeInstruction' TargetTemplateName='/Reports/Instances' OldParameterName='A' NewParameterName='B' />");
            // Template 999 is never registered, so withoutTemplate has no template; instance has
            // one but is marked below as having undefined parameters.
            EEMRSReport withoutTemplate = Report(999, "A", 1), instance = Report(20, "A", 1);
            instance.AreAllParametersDefined = false;

            Assert.False(instruction.UpgradeReport(withoutTemplate));
            // Both yield false, and instance is left unchanged, with key A still present.
            Assert.False(instruction.UpgradeReport(instance));
            Assert.True(instance.ReportState.ContainsKey("A"));
        }

        [Fact]
        public void RdlDefaultsAreConvertedByDataTypeAndTheFirstOfSeveralIsTaken()
        {
            // This RDL carries a namespace, unlike the one in InstructionTests, and declares
            // Boolean, DateTime and Float parameters; Rate has two default values.
            Template(21, "/Reports/Types", "<Report xmlns='http://schemas.microsoft.com/sqlserver/reporting/2016/01/reportdefinition'><ReportParameters>"
                + "<ReportParameter Name='Flag'><DataType>Boolean</DataType><DefaultValue><Values><Value>true</Value></Values></DefaultValue></ReportParameter>"
                + "<ReportParameter Name='Start'><DataType>DateTime</DataType><DefaultValue><Values><Value>2024-01-31</Value></Values></DefaultValue></ReportParameter>"
                + "<ReportParameter Name='Rate'><DataType>Float</DataType><DefaultValue><Values><Value>0.5</Value><Value>0.7</Value></Values></DefaultValue></ReportParameter>"
                + "</ReportParameters></Report>");
            EEMRSReport report = Report(21);

            Assert.True(Instruction("<Instruction Name='BasicParameterUpgradeInstruction' />").UpgradeReport(report));
            // Each default text is converted by its DataType: true to a bool, the date text to a
            // DateTime, and of Rate's two values only the first, 0.5, is used.
            Assert.Equal(true, report.ReportState["Flag"]);
            Assert.Equal(new DateTime(2024, 1, 31), report.ReportState["Start"]);
            Assert.Equal(0.5, report.ReportState["Rate"]);
        }

        [Fact]
        public void ANewParameterWithoutDefaultIsLoggedAndLeftOut()
        {
            // Site has a DataType but no DefaultValue, so the instruction has no value to add.
            Template(22, "/Reports/No Default", "<Report><ReportParameters><ReportParameter Name='Site'><DataType>String</DataType></ReportParameter></ReportParameters></Report>");
            EEMRSReport report = Report(22);
            report.DisplayName = "Site Usage";
            TextWriter console = Console.Out;
            var log = new StringWriter();
            // Console.Out is swapped for a StringWriter to capture what the instruction logs.
            Console.SetOut(log);
            try
            {
                Assert.False(Instruction("<Instruction Name='BasicParameterUpgradeInstruction' />").UpgradeReport(report));
            }
            finally
            {
                // Restored in finally so that a failing assertion still leaves the console in
                // place for later tests.
                Console.SetOut(console);
            }
            // The log names the instruction, the report's DisplayName and the parameter; the
            // result is false and no state is added.
            Assert.Contains("BasicParameterUpgradeInstruction", log.ToString());
            Assert.Contains("Report: 'Site Usage' Parameter: 'Site'", log.ToString());
            Assert.Empty(report.ReportState);
        }

        [Fact]
        public void DeviceUsageTurnsACustomSingleDeviceIntervalIntoACustomRangeInTheDefaultZone()
        {
            Template(3, "/Usage/Device Usage");
            var start = new DateTime(2024, 3, 1);
            // A single device argument with a Custom interval and a one-month range in ticks; no
            // time zone is set.
            EEMRSReport report = Report(3, "SingleDeviceUsage", new SingleDeviceUsageArgument
            {
                RollupType = MultiDeviceUsageArgument.RollupPeriodTypes.Hourly,
                ComparisonInterval = MultiDeviceUsageArgument.ComparisonIntervals.Custom,
                CustomStartDateTicks = start.Ticks,
                CustomEndDateTicks = start.AddMonths(1).Ticks
            });

            Assert.True(Instruction(DeviceUsage).UpgradeReport(report));
            var dateRange = (IONDateRange)report.ReportState["DateRange"];
            Assert.Equal(RelativeDateTime.Custom, dateRange.RelativeDate);
            Assert.Equal(start, dateRange.StartDate);
            Assert.Equal(start.AddMonths(1), dateRange.EndDate);
            // With no time zone chosen, the range uses TimeZoneInfo.Local.
            Assert.Equal(TimeZoneInfo.Local.Id, dateRange.TimeZoneId);
            Assert.Equal("Hourly", report.ReportState["Rollup"]);
            Assert.False(report.ReportState.ContainsKey("SingleDeviceUsage"));
        }

        [Fact]
        public void DeviceUsageRefusesWindowsTimeZonesAndLeavesUnknownArgumentsAlone()
        {
            Template(3, "/Usage/Device Usage");
            var instruction = Instruction(DeviceUsage);
            // A Windows time zone selection makes the instruction throw NotSupportedException
            // instead of returning a result.
            EEMRSReport windowsZone = Report(3, "MultiDeviceUsage", new OldMultiDeviceUsageArgument { SelectedTimeZone = DateRangeArgument.TimeZoneType.WindowsTimeZone });
            // A plain string under MultiDeviceUsage is not an argument type the instruction
            // converts.
            EEMRSReport unknown = Report(3, "MultiDeviceUsage", "Daily");

            Assert.Throws<NotSupportedException>(() => instruction.UpgradeReport(windowsZone));
            // The instruction yields false and leaves MultiDeviceUsage as the only key.
            Assert.False(instruction.UpgradeReport(unknown));
            Assert.Equal(new[] { "MultiDeviceUsage" }, unknown.ReportState.Keys);
        }

        [Fact]
        public void TenantRateAddsMeasurementAndEnergyDateParametersForTheMultipleBillingReport()
        {
            // For this Location the instruction adds parameters that the Tenant Billing test in
            // InstructionTests does not get.
            const string multipleBilling = "/ION Reports/ION Report Packs/Billing Reports/Multiple Billing Report";
            Template(23, multipleBilling);
            EEMRSReport report = Report(23, "MultipleSources", new SourceSelection(), "ViewDrivenDropDownList", "rates.xml");

            Assert.True(Instruction("<Instruction Name='TenantRateControlUpgradeInstruction' Template='" + multipleBilling + "' />").UpgradeReport(report));
            // Two MeasurementSelection parameters and an energy date range are added.
            Assert.IsType<MeasurementSelection>(report.ReportState["MultipleMeasurements"]);
            Assert.IsType<MeasurementSelection>(report.ReportState["MultipleMeasurements_PeriodComparison"]);
            Assert.IsType<IONDateRange>(report.ReportState["DateRange_Energy"]);
        }

        [Fact]
        public void TenantRateLeavesParametersOfTheWrongTypeAlone()
        {
            Template(24, "/Billing/Wrong Types");
            // The rate file is saved as the number 5 instead of a string.
            EEMRSReport report = Report(24, "MultipleSources", new SourceSelection(), "ViewDrivenDropDownList", 5);

            // The instruction yields false, and both old keys stay.
            Assert.False(Instruction("<Instruction Name='TenantRateControlUpgradeInstruction' Template='/Billing/Wrong Types' />").UpgradeReport(report));
            Assert.Equal(2, report.ReportState.Count);
        }

        [Fact]
        public void MoveReportKeepsTheEmptiedFolderWithDontDeleteEmptyFolder()
        {
            Folder("Plant C");
            EEMRSReport report = Report(1);
            report.InvariantSubFolderName = "Plant C";

            // DontDeleteEmptyFolder='True' keeps Plant C even though moving its only report
            // empties it.
            Assert.True(Instruction("<Instruction Name='MoveReportInstruction' NewFolder='Plant D' DontDeleteEmptyFolder='True' />").UpgradeReport(report));
            Assert.True(HasFolder("Plant C"));
        }

        [Fact]
        public void DeleteReportTemplateInstancesLeavesAReportWithSavedStateAlone()
        {
            EEMRSReport report = Report(1, "Site", "Main");
            // The report has saved state, and item 1 links to it.
            Library($"INSERT INTO Items VALUES (1, NULL, 2, 'Usage', '{LibraryContent}', '/reporter/?reportId={report.ReportID}');");

            // True is returned, yet the linked item is kept, unlike the stateless report in
            // InstructionTests.
            Assert.True(Instruction("<Instruction Name='DeleteReportTemplateInstancesUpgradeInstructions' />").UpgradeReport(report));
            Assert.Equal(new[] { "1" }, Query("SELECT ItemId FROM Items"));
        }

        [Fact]
        public void MoveLibraryItemReturnsFalseWithoutNewLocationOrForAMissingItem()
        {
            Library("INSERT INTO Items VALUES (1, NULL, 1, 'Reports', NULL, NULL), (2, 1, 2, 'Monthly', NULL, NULL);");

            // Without a NewLocation attribute the instruction yields false.
            Assert.False(Instruction("<Instruction Name='MoveLibraryItemInstruction' CurrentLocation='/Reports/Monthly' />").UpgradeReport(null));
            // /Reports/Yearly does not exist, so this call yields false as well.
            Assert.False(Instruction("<Instruction Name='MoveLibraryItemInstruction' CurrentLocation='/Reports/Yearly' NewLocation='/Monthly' />").UpgradeReport(null));
            // Item 2 still has parent 1, so neither call moved it.
            Assert.Equal(new[] { "1" }, Query("SELECT ParentId FROM Items WHERE ItemId = 2"));
        }

        [Fact]
        public void AddLocalizationStringKeepsANameThatIsAlreadyLocalized()
        {
            EEMRSReport report = Report(1);
            report.Name = "LOC::old::Usage";

            // A name that already starts with LOC:: is kept even under a different resource set,
            // though the call still returns true.
            Assert.True(Instruction("<Instruction Name='AddLocalizationStringUpgradeInstruction' ResourceSet='abc' />").UpgradeReport(report));
            Assert.Equal("LOC::old::Usage", report.Name);
        }
    }
}

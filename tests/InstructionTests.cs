/*
 * Runs each report upgrade instruction once against reports, folders, templates or library rows
 * built by the Upgrade helpers, then checks what the instruction leaves behind. Every test builds
 * its data first through Template, Report, Folder or Library. It then gets the instruction by
 * parsing an XML element with Instruction, whose attributes carry the instruction's settings.
 * Last, it calls UpgradeReport and asserts on the boolean result and on the effects. Report and
 * Folder save each object to the store at once, so instructions that move or delete find it there,
 * and HasFolder and Query read the store or Library.db back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.Reporting.HourlyUsageExtension;
using JaldeMex.Reporting.MultiSourceRateExtension.Control.Web;
using JaldeMex.Reporting.UsageExtension;
using ValreNex.Apps.Common;
using ValreNex.Business.Analytics;
using ValreNex.Business.Interfaces;
using ValreNex.Business.Time;
using ValreNex.Data.EntityFactories;
using ValreNex.Reporting.View.ViewArguments;
using Xunit;
using static Reporting.UpgradeInstructions.Tests.Upgrade;
using OldMultiDeviceUsageArgument = JaldeMex.Reporting.MultiDeviceUsageExtension.MultiDeviceUsageArgument;

namespace Reporting.UpgradeInstructions.Tests
{
    /// <summary>
    /// One test per instruction: each as the upgrade tool runs it, on the stubs' store.
    /// </summary>
    public class InstructionTests
    {
        /// <summary>
        /// Written into the fifth column of every Items row that the library tests insert;
        /// RuleTests reuses it through a static import.
        /// </summary>
        internal const string LibraryContent = "4ED04155-602C-4BED-9FA5-EDB97C581EB8";

        /// <summary>
        /// True when the stored report list has a subfolder entry with exactly this name; tests use
        /// it to see whether a folder survived an instruction.
        /// </summary>
        internal static bool HasFolder(string name)
        {
            return ReportFactoryUtilities.GetReportItemList().Any(entry => entry.IsSubfolder && entry.SubFolder == name);
        }

        [Fact]
        public void AddLocalizationStringPrefixesReportAndFolderNames()
        {
            // The ResourceSet attribute becomes the middle part of the prefix: a name N turns into
            // LOC::abc::N, for reports and folders alike, as the asserts below show.
            var instruction = Instruction("<Instruction Name='AddLocalizationStringUpgradeInstruction' ResourceSet='abc' />");
            EEMRSReport report = Report(1);
            EEMFolderReport folder = Folder("Sites");

            Assert.True(instruction.UpgradeReport(report));
            Assert.True(instruction.UpgradeReport(folder));
            Assert.Equal("LOC::abc::Report1", report.Name);
            Assert.Equal("LOC::abc::Sites", folder.Name);
        }

        [Fact]
        public void BasicParameterAddsMissingParametersWithTheirDefault()
        {
            // The RDL declares three parameters with defaults; the report below already saves
            // Unit, so only Days and Site are missing.
            Template(2, "/Reports/Basic", "<Report><ReportParameters>"
                + "<ReportParameter Name='Days'><DataType>Integer</DataType><DefaultValue><Values><Value>7</Value></Values></DefaultValue></ReportParameter>"
                + "<ReportParameter Name='Site'><DataType>String</DataType><DefaultValue><Values><Value>Main</Value></Values></DefaultValue></ReportParameter>"
                + "<ReportParameter Name='Unit'><DataType>String</DataType><DefaultValue><Values><Value>kWh</Value></Values></DefaultValue></ReportParameter>"
                + "</ReportParameters></Report>");
            // Unit is saved as MWh, which differs from the RDL default kWh, to show that an
            // existing value is not overwritten.
            EEMRSReport report = Report(2, "Unit", "MWh");

            Assert.True(Instruction("<Instruction Name='BasicParameterUpgradeInstruction' />").UpgradeReport(report));
            // The Integer default text 7 arrives as the number 7 rather than a string, so the
            // value is converted by its declared DataType.
            Assert.Equal(7, report.ReportState["Days"]);
            Assert.Equal("Main", report.ReportState["Site"]);
            Assert.Equal("MWh", report.ReportState["Unit"]);
            // m_reportParameters holds only the added parameters, as flat name and value pairs in
            // RDL order; Unit is absent because it was already saved.
            Assert.Equal(new object[] { "Days", 7, "Site", "Main" }, report.m_reportParameters.ToArray());
        }

        [Fact]
        public void DeleteEmptyFolderDeletesOnlyAFolderWithoutReports()
        {
            var instruction = Instruction("<Instruction Name='DeleteEmptyFolderInstruction' />");
            EEMFolderReport empty = Folder("Empty Q1"), full = Folder("Full Q1");
            // Saving a report with InvariantSubFolderName Full Q1 places it in that folder, so
            // only Empty Q1 has no reports.
            Report(1).InvariantSubFolderName = "Full Q1";

            // The result is true only for the folder that gets deleted; the full folder yields
            // false and stays in the store.
            Assert.True(instruction.UpgradeReport(empty));
            Assert.False(instruction.UpgradeReport(full));
            Assert.False(HasFolder("Empty Q1"));
            Assert.True(HasFolder("Full Q1"));
        }

        [Fact]
        public void DeleteReportInstanceDeletesReportsWhoseParametersAreNotAllDefined()
        {
            var instruction = Instruction("<Instruction Name='DeleteReportInstanceReportInstruction' />");
            // Both reports use template 1; only the folder names set below tell them apart in the
            // stored list.
            EEMRSReport instance = Report(1), defined = Report(1);
            instance.AreAllParametersDefined = false;
            instance.InvariantSubFolderName = "Instances";
            defined.InvariantSubFolderName = "Defined";

            // UpgradeReport returns true for both, so the result alone does not show which report
            // was removed; the stored list checks that only the instance with undefined parameters
            // is gone.
            Assert.True(instruction.UpgradeReport(instance));
            Assert.True(instruction.UpgradeReport(defined));
            List<EEMReportListEntry> stored = ReportFactoryUtilities.GetReportItemList();
            Assert.DoesNotContain(stored, entry => entry.SubFolder == "Instances");
            Assert.Contains(stored, entry => entry.SubFolder == "Defined");
        }

        [Fact]
        public void DeleteReportTemplateInstancesDeletesTheLibraryItemTagsAndEmptiedFolders()
        {
            EEMRSReport report = Report(1);
            // Library tree: item 1 Reports holds 2 Monthly, which holds 3 Usage linking to this
            // report; item 4 Weekly holds 5 Other, which links to report 0. Tags hang off items 3,
            // 2 and 5.
            Library($@"INSERT INTO Items VALUES (1, NULL, 1, 'Reports', '{LibraryContent}', NULL), (2, 1, 1, 'Monthly', '{LibraryContent}', NULL),
                (3, 2, 2, 'Usage', '{LibraryContent}', '/reporter/?reportId={report.ReportID}'), (4, NULL, 1, 'Weekly', '{LibraryContent}', NULL),
                (5, 4, 2, 'Other', '{LibraryContent}', '/reporter/?reportId=0');
                INSERT INTO ItemTags VALUES (3, 'energy'), (2, 'monthly'), (5, 'other');");

            Assert.True(Instruction("<Instruction Name='DeleteReportTemplateInstancesUpgradeInstructions' />").UpgradeReport(report));
            // Trace: item 3 links to the report and is deleted with its tag energy; items 2 and
            // then 1 are left empty and are deleted too, taking the tag monthly; items 4 and 5 and
            // the tag other stay.
            Assert.Equal(new[] { "4", "5" }, Query("SELECT ItemId FROM Items ORDER BY ItemId"));
            Assert.Equal(new[] { "other" }, Query("SELECT Tag FROM ItemTags"));
        }

        [Fact]
        public void DeviceUsageConversionTurnsTheMultiDeviceArgumentIntoRollupAndDateRange()
        {
            Template(3, "/Usage/Device Usage");
            // TargetTemplateName must match the Location of template 3 for the instruction to act
            // on its reports.
            var instruction = Instruction("<Instruction Name='DeviceUsageConversionInstruction' TargetTemplateName='/Usage/Device Usage' />");
            // The old multi device argument holds rollup, comparison interval and time zone as
            // enum values, which the instruction maps into separate parameters.
            var argument = new OldMultiDeviceUsageArgument
            {
                RollupType = MultiDeviceUsageArgument.RollupPeriodTypes.Daily,
                ComparisonInterval = MultiDeviceUsageArgument.ComparisonIntervals.PreviousMonth,
                SelectedTimeZone = DateRangeArgument.TimeZoneType.UTC
            };
            EEMRSReport report = Report(3, "MultiDeviceUsage", argument), instance = Report(3, "MultiDeviceUsage", argument);
            // Unlike ParameterRename in RuleTests, this instruction converts a report whose
            // parameters are not all defined; the loop checks both reports the same way.
            instance.AreAllParametersDefined = false;

            foreach (EEMRSReport converted in new[] { report, instance })
            {
                Assert.True(instruction.UpgradeReport(converted));
                // The Daily rollup becomes the string Daily, PreviousMonth becomes the range's
                // relative date, UTC maps to TimeZoneInfo.Utc's Id, and the old MultiDeviceUsage
                // key is removed.
                Assert.Equal("Daily", converted.ReportState["Rollup"]);
                Assert.Equal(true, converted.ReportState["SelectStartEndPeriod"]);
                var dateRange = (IONDateRange)converted.ReportState["DateRange"];
                Assert.Equal(RelativeDateTime.PreviousMonth, dateRange.RelativeDate);
                Assert.Equal(TimeZoneInfo.Utc.Id, dateRange.TimeZoneId);
                Assert.False(converted.ReportState.ContainsKey("MultiDeviceUsage"));
            }
        }

        [Fact]
        public void ExtractFeatureIdSavesOnlyReportsWhoseTemplateHasAFeatureId()
        {
            // Template 4 has a feature id and template 11 has none.
            Template(4, "/Reports/Featured", featureId: "usage");
            Template(11, "/Reports/Plain");
            var instruction = Instruction("<Instruction Name='ExtractFeatureIdInstruction' />");
            // These reports are built directly rather than through Report, so they are not saved
            // and their ReportID stays 0 until the instruction saves them.
            var featured = new EEMRSReport { ReportTemplateID = 4 };
            var plain = new EEMRSReport { ReportTemplateID = 11 };

            Assert.True(instruction.UpgradeReport(featured));
            Assert.False(instruction.UpgradeReport(plain));
            // A nonzero ReportID shows that the featured report was saved; the plain one stays at
            // 0 because nothing saved it.
            Assert.NotEqual(0, featured.ReportID);
            Assert.Equal(0, plain.ReportID);
        }

        [Fact]
        public void GenerateInvariantReportNameNamesOnlyUnnamedReports()
        {
            var instruction = Instruction("<Instruction Name='GenerateInvariantReportNameInstruction' />");
            // Only a report without a Name is named, and the new Name comes from DisplayName.
            var unnamed = new EEMRSReport { DisplayName = " Energy Usage (kWh) " };
            var named = new EEMRSReport { Name = "Kept", DisplayName = "Energy Usage" };

            Assert.True(instruction.UpgradeReport(unnamed));
            Assert.False(instruction.UpgradeReport(named));
            // From ' Energy Usage (kWh) ' the expected name is Energy_Usage_kWh_: the leading
            // space leaves no mark, words are joined by underscores, and one underscore ends the
            // name.
            Assert.Equal("Energy_Usage_kWh_", unnamed.Name);
            Assert.Equal("Kept", named.Name);
        }

        [Fact]
        public void HourlyUsageControlTurnsTheHourlyArgumentIntoACustomDateRange()
        {
            Template(5, "/Usage/Hourly Usage");
            var start = new DateTime(2024, 1, 1);
            // The hourly argument stores its custom range as DateTime ticks, here seven days long;
            // the Site pair shows that unrelated state is kept.
            EEMRSReport report = Report(5, "HourlyUsage", new HourlyUsageArgument { CustomStartDateTicks = start.Ticks, CustomEndDateTicks = start.AddDays(7).Ticks }, "Site", "Main");

            // This instruction reads the template path from the Template attribute, not from
            // TargetTemplateName.
            Assert.True(Instruction("<Instruction Name='HourlyUsageControlUpgradeInstruction' Template='/Usage/Hourly Usage' />").UpgradeReport(report));
            var dateRange = (IONDateRange)report.ReportState["DateRange"];
            // The ticks are turned back into DateTime values, and the range is marked Custom.
            Assert.Equal(RelativeDateTime.Custom, dateRange.RelativeDate);
            Assert.Equal(start, dateRange.StartDate);
            Assert.Equal(start.AddDays(7), dateRange.EndDate);
            Assert.False(report.ReportState.ContainsKey("HourlyUsage"));
            Assert.Equal("Main", report.ReportState["Site"]);
        }

        [Fact]
        public void LegacyBrandingColoursRemovesTheColoursParameter()
        {
            // Branding is saved beside Colours to show that only the Colours key is removed.
            EEMRSReport report = Report(1, "Colours", "#ff0000", "Branding", "logo.png");

            Assert.True(Instruction("<Instruction Name='LegacyBrandingColoursParameter' />").UpgradeReport(report));
            Assert.False(report.ReportState.ContainsKey("Colours"));
            Assert.Equal("logo.png", report.ReportState["Branding"]);
        }

        [Fact]
        public void LinkReportToTemplateRelinksOnlyReportsOfTheOldTemplate()
        {
            Template(6, "/Old/Usage");
            Template(7, "/New/Usage");
            // OldTemplate and LinkToTemplate are template Locations; reports of the old template
            // are pointed at the new one.
            var instruction = Instruction("<Instruction Name='LinkReportToTemplateInstruction' OldTemplate='/Old/Usage' LinkToTemplate='/New/Usage' />");
            EEMRSReport first = Report(6), second = Report(6), other = Report(1);

            foreach (EEMRSReport report in new[] { first, second, other })
            {
                // True comes back for every report, including the template 1 report that is not
                // relinked, so the asserts below check the effect instead.
                Assert.True(instruction.UpgradeReport(report));
            }
            Assert.Equal("/New/Usage", first.ReportTemplate.Location);
            Assert.Equal("/New/Usage", second.ReportTemplate.Location);
            Assert.Equal(1, other.ReportTemplateID);
        }

        [Fact]
        public void MoveLibraryItemMovesTheItemIntoTheNewFolderUnderItsNewName()
        {
            // Items 2 Monthly and 3 Weekly sit under 1 Reports, and 4 Archive is a second root.
            Library(@"INSERT INTO Items VALUES (1, NULL, 1, 'Reports', NULL, NULL), (2, 1, 2, 'Monthly', NULL, NULL),
                (3, 1, 2, 'Weekly', NULL, NULL), (4, NULL, 1, 'Archive', NULL, NULL);");

            // The instruction works on the library rather than on a report, so null is passed, and
            // paths are walked by Name from the root.
            Assert.True(Instruction("<Instruction Name='MoveLibraryItemInstruction' CurrentLocation='/Reports/Monthly' NewLocation='/Archive/Monthly 2024' />")
                .UpgradeReport(null));
            // Trace: /Reports/Monthly is item 2, which gets parent 4 (Archive) and the last path
            // part Monthly 2024 as its name; item 3 keeps parent 1.
            Assert.Equal(new[] { "4|Monthly 2024", "1|Weekly" }, Query("SELECT ParentId || '|' || Name FROM Items WHERE ItemTypeId = 2 ORDER BY ItemId"));
        }

        [Fact]
        public void MoveReportMovesReportsAndDeletesTheOldFolderOnceEmpty()
        {
            var instruction = Instruction("<Instruction Name='MoveReportInstruction' NewFolder='Plant B' />");
            Folder("Plant A");
            EEMRSReport first = Report(1), second = Report(1);
            first.InvariantSubFolderName = second.InvariantSubFolderName = "Plant A";

            // After the first move, Plant A still holds the second report, so the folder stays;
            // moving the second report empties it and the folder is deleted.
            Assert.True(instruction.UpgradeReport(first));
            Assert.True(HasFolder("Plant A"));
            Assert.True(instruction.UpgradeReport(second));
            Assert.False(HasFolder("Plant A"));
            Assert.Equal("Plant B", second.InvariantSubFolderName);
            // The moved report's SubFolderId equals the id of the folder looked up with the key
            // Plant_B, where the space in the name becomes an underscore.
            Assert.Equal(ReportFactoryUtilities.GetReportFolder("Plant_B").ReportID, second.SubFolderId);
        }

        [Fact]
        public void ParameterRenameRenamesTheSavedParameterAndItsMetadata()
        {
            Template(8, "/Reports/Site Usage");
            EEMRSReport report = Report(8, "ClientSite", "Main", "Period", "Month");
            // ClientSite is saved both in ReportState and in ParameterMetaData, so the rename is
            // checked in both places.
            report.ParameterMetaData["ClientSite"] = new ParameterMetaData { Name = "ClientSite" };

            Assert.True(Instruction("<Instruction Name='ParameterRenameUpgradeInstruction' TargetTemplateName='/Reports/Site Usage' OldParameterName='ClientSite' NewParameterName='Site' />")
                .UpgradeReport(report));
            // Period is untouched, and ClientSite is replaced by Site with its value Main.
            Assert.Equal(new[] { "Period", "Site" }, report.ReportState.Keys.Cast<string>().OrderBy(key => key));
            Assert.Equal("Main", report.ReportState["Site"]);
            // Both the metadata dictionary key and the Name inside the metadata object change.
            Assert.Equal("Site", report.ParameterMetaData.Single().Value.Name);
            Assert.Equal("Site", report.ParameterMetaData.Single().Key);
        }

        [Fact]
        public void RenameReportSetsTheDisplayNameOfEachSavedReport()
        {
            // NewReportName becomes the DisplayName of each saved report.
            var instruction = Instruction("<Instruction Name='RenameReportInstruction' NewReportName='Efficiency Rate Report' />");
            EEMRSReport first = Report(1), second = Report(1);

            Assert.True(instruction.UpgradeReport(first));
            Assert.True(instruction.UpgradeReport(second));
            // A folder is not renamed and yields false.
            Assert.False(instruction.UpgradeReport(Folder("Rates")));
            Assert.Equal("Efficiency Rate Report", first.DisplayName);
            Assert.Equal("Efficiency Rate Report", second.DisplayName);
        }

        [Fact]
        public void TenantRateControlTurnsTenantAndRateIntoAMultiSourceRate()
        {
            Template(9, "/Billing/Tenant Billing");
            // Two sources from hierarchy h1, plus the rate file name saved beside them, are the
            // old tenant and rate parameters.
            var tenants = new SourceSelection { SelectedSourceIDList = new List<string> { "s1", "s2" }, SelectedHierarchyID = "h1" };
            EEMRSReport report = Report(9, "MultipleSources", tenants, "ViewDrivenDropDownList", "rates.xml");

            Assert.True(Instruction("<Instruction Name='TenantRateControlUpgradeInstruction' Template='/Billing/Tenant Billing' />").UpgradeReport(report));
            // The result is a list holding one MultiSourceRateArgument, which is a
            // MultiSourceRateControlState.
            var state = (MultiSourceRateControlState)((List<MultiSourceRateArgument>)report.ReportState["MultiSourceRate"]).Single();
            Assert.Equal(new[] { "s1", "s2" }, state.SourceIdList.SourceIdList);
            // The first source id in the list, s1, becomes the single SourceId, and the hierarchy
            // id moves to SourceHeirarchyId.
            Assert.Equal("s1", state.SourceId);
            Assert.Equal("h1", state.SourceHeirarchyId);
            Assert.Equal("rates.xml", state.RateFile);
            // Both old keys are gone, and an OrderBy key has been added next to MultiSourceRate.
            Assert.Equal(new[] { "MultiSourceRate", "OrderBy" }, report.ReportState.Keys.Cast<string>().OrderBy(key => key));
        }

        [Fact]
        public void UpdateRateFileLocationPutsTheRateFileIntoTheRateLibrary()
        {
            // The product root is read from this environment variable, which is process-wide and
            // stays set for the rest of the run.
            Environment.SetEnvironmentVariable("ProductRegistry__Location", "/opt/product");
            Template(10, "/Billing/Rates");
            var instruction = Instruction("<Instruction Name='UpdateRateFileLocation' TargetTemplateName='/Billing/Rates' />");
            // One rate file path uses a drive and backslashes, the other uses slashes, to show
            // that both are reduced to their file name.
            EEMRSReport windowsPath = Report(10, "ViewDrivenDropDownList", @"D:\old\rates\a.xml"), unixPath = Report(10, "ViewDrivenDropDownList", "/srv/rates/b.xml");

            Assert.True(instruction.UpgradeReport(windowsPath));
            Assert.True(instruction.UpgradeReport(unixPath));
            // Expected folder: the product root joined with config, reports, billing report and
            // ratelibrary.
            string library = Path.Combine("/opt/product", "config", "reports", "billing report", "ratelibrary");
            // Trace: D:\old\rates\a.xml keeps only a.xml and becomes library/a.xml, while
            // /srv/rates/b.xml becomes library/b.xml.
            Assert.Equal(Path.Combine(library, "a.xml"), windowsPath.ReportState["ViewDrivenDropDownList"]);
            Assert.Equal(Path.Combine(library, "b.xml"), unixPath.ReportState["ViewDrivenDropDownList"]);
        }
    }
}

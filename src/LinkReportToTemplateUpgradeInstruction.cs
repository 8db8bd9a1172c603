/*
 * Points saved reports that use one template at another, with both named by the instruction's
 * OldTemplate and LinkToTemplate attributes and resolved through the shared ReportTemplateFactory.
 * UpgradeReport returns true on every path, so the result does not tell whether the report
 * changed; when the old template is not found, nothing else happens. LinkNewTemplate rewrites
 * ReportTemplateID and saves only for an EEMRSReport whose current ID equals the old template's.
 */
using System.ComponentModel.Composition;
using ValreNex.Business.Analytics;
using ValreNex.Reporting;
using ValreNex.Reporting.Data;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
    /// <summary>
    /// The upgrade instruction used to link reports based on an old template to a new template.
    /// </summary>
    [Export(typeof (IReportUpgradeInstruction))]
    public class LinkReportToTemplateUpgradeInstruction : ReportUpgradeInstructionBase
    {
        private const string NAME = "LinkReportToTemplateInstruction";
        private const string OLD_TEMPLATE_ATTRIBUTE = "OldTemplate";
        private const string LINK_TO_TEMPLATE_ATTRIBUTE = "LinkToTemplate";

        /// <summary>
        /// Upgrades the specified report.
        /// </summary>
        /// <param name="report">The report to upgrade.</param>
        /// <returns>whether upgrade was performed</returns>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            string templateLocation = GetInstructionElementAttribute(LINK_TO_TEMPLATE_ATTRIBUTE);
            string oldTemplateLocation = GetInstructionElementAttribute(OLD_TEMPLATE_ATTRIBUTE);

            ReportTemplateFactory factory = ReportTemplateFactory.Instance;
            // Both lookups run before the report's type is checked, so they happen for every
            // object passed in.
            ReportTemplate template = factory.GetReportTemplate(templateLocation);
            ReportTemplate oldTemplate = factory.GetReportTemplate(oldTemplateLocation);
            if (oldTemplate == null)
            {
                return true;
            }

            EEMRSReport reportObj = report as EEMRSReport;
            LinkNewTemplate(report, template, oldTemplate, reportObj);

            return true;
        }

        private static void LinkNewTemplate(IReportManagementObject report, ReportTemplate template, ReportTemplate oldTemplate, EEMRSReport reportObj)
        {
            // With old ID 5 and new ID 9, a report on 5 becomes 9 and is saved; on a later pass 9
            // no longer equals 5, so it is skipped and not saved again.
            if (reportObj != null && reportObj.ReportTemplateID == oldTemplate.ReportTemplateID)
            {
                reportObj.ReportTemplateID = template.ReportTemplateID;
                SaveReport(report);
            }
        }

        /// <summary>
        /// Name of the instruction.
        /// </summary>
        public override string Name
        {
            get { return NAME; }
        }
    }
}

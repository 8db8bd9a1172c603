using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ValreNex.Business.Analytics;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
    /// <summary>
    /// The upgrade instruction is used to change the name of a report that is saved
    /// in a Saved Report file.  A good example is Efficiency Rate Plan.  The Business
    /// object describes it as Efficiency Rate Plan but the application shows is as Efficiency Rate Report.
    /// We do not need to change the name of the template or the business object because
    /// that may break backwards capability in existing reports.  What we need to change
    /// is the name in the saved report file (usually the display name).  This upgrade instruction
    /// is use to do that.
    /// </summary>
    [Export(typeof(IReportUpgradeInstruction))]
    public class RenameReportInstruction : ReportUpgradeInstructionBase
    {
        /// <summary>
        /// The name of the upgrade instruction
        /// </summary>
        private const string NAME = "RenameReportInstruction";

        /// <summary>
        /// Renames a report object (ie report/folder/report pack)
        /// </summary>
        /// <param name="report"></param>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            // No template or upgradability check is made, so every EEMRSReport passed in is
            // renamed and saved. Other object types return false.
            string newReportName = GetNewNameForReport(InstructionElement);
            return RenameReport(report as EEMRSReport, newReportName);
        }

        #region Overrides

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

        #region Private Methods
        private static bool RenameReport(EEMRSReport report, string newName)
        {
            bool retVal = false;
            if (report != null)
            {
                report.DisplayName = newName;
                SaveReport(report);
                retVal = true;
            }
            return retVal;
        }

        private static string GetNewNameForReport(XElement instructionElement)
        {
            // Get the new report name
            return instructionElement.Attribute("NewReportName").Value;
        }
        #endregion
    }
}

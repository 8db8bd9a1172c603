/*
 * Gives saved reports whose Name is null or empty a generated invariant name and persists them,
 * returning true only in that case; reports that already have a name, or objects that are not an
 * EEMRSReport, are left untouched.
 */
using System.ComponentModel.Composition;
using ValreNex.Business.Analytics;
using ValreNex.Data.EntityFactories;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
    [Export(typeof (IReportUpgradeInstruction))]
    public class GenerateInvariantReportNameInstruction : ReportUpgradeInstructionBase
    {
        private const string NAME = "GenerateInvariantReportNameInstruction";

        #region IReportUpgradeInstruction Members
        public override bool UpgradeReport(IReportManagementObject report)
        {
            bool hasBeenUpgraded = false;
            EEMRSReport savedReport = report as EEMRSReport;
            if (savedReport != null && string.IsNullOrEmpty(savedReport.Name))
            {
                // UpdateName is set first, so it is already in place when the name is generated
                // and the report is saved.
                savedReport.UpdateName = true;
                EEMReportingObjectFactory.GenerateInvariantName(report);
                SaveReport(report);
                hasBeenUpgraded = true;
            }
            return hasBeenUpgraded;
        }

        public override string Name
        {
            get { return NAME; }
        }
        #endregion
    }
}

using System.ComponentModel.Composition;
using ValreNex.Business.Analytics;
using ValreNex.Data.EntityFactories;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
    [Export(typeof (IReportUpgradeInstruction))]
    public class DeleteReportInstanceReportInstruction : ReportUpgradeInstructionBase
    {
        private const string NAME = "DeleteReportInstanceReportInstruction";

        #region IReportUpgradeInstruction Members
        public override bool UpgradeReport(IReportManagementObject report)
        {
            // Always true, whether or not a delete happened.
            bool hasBeenUpgraded = true;
            EEMRSReport savedReport = report as EEMRSReport;
            // Only reports whose parameters are not all defined are deleted; fully defined reports
            // and other objects are kept.
            if (savedReport != null && !savedReport.AreAllParametersDefined)
            {
                // Because all the parameters are not defined, this report
                // has been updated to the new system of report templates
                // and should be deleted, because the report template will
                // be updated to have this reportInstance saved in it.
                EEMReportingObjectFactory objectFactory = EEMReportingObjectFactory.GetEEMReportingObjectFactory();
                objectFactory.DeleteReportObject(savedReport.ReportID);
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

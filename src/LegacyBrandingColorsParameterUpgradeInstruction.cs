using System.Collections.Generic;
using System.ComponentModel.Composition;
using ValreNex.Business.Analytics;
using Reporting.ReportUpgrade;
using System.Collections;

namespace Reporting.UpgradeInstructions
{
    /// <summary>
    /// The legacy upgrade instruction for branding colors.and logo.
    /// Since version 6.0.8 brnding use stylesheet and logo from 
    /// branding parameter. 
    /// This upgrade instruction will completely remove the Colors parameter for saved reports
    /// User will need to provide branding file again for the new version to display the correct branding information.
    /// </summary>
    [Export(typeof(IReportUpgradeInstruction))]
    public class LegacyBrandingColorsParameterUpgradeInstruction : ReportUpgradeInstructionBase
    {        
        private const string COLORS_REPORT_PARAMETER = "Colours";
        private const string INSTRUCTION_NAME = "LegacyBrandingColoursParameter";

        #region Overrides

        /// <summary>
        /// Upgrade report
        /// </summary>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            bool retVal = false;

            EEMRSReport reportToUpgrade = report as EEMRSReport;
            if (reportToUpgrade != null)
            {
                Hashtable parameters = reportToUpgrade.ReportState;
                // Removing a missing key is a no-op, yet the report is still saved.
                parameters.Remove(COLORS_REPORT_PARAMETER);
                reportToUpgrade.ReportState = parameters;
                SaveReport(reportToUpgrade);
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Gets the name of the upgrade instruction
        /// </summary>
        public override string Name
        {
            get
            {
                return INSTRUCTION_NAME;
            }
        }

        #endregion
        
    }
}

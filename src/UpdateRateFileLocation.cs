using System.Collections;
using System.ComponentModel.Composition;
using System.IO;
using ValreNex.Business.Analytics;
using Reporting.ReportUpgrade;
using JaldeMex.Reporting.MultiSourceRateExtension.Control.Web;
using Microsoft.Win32;
using ValreNex.Configuration;

namespace Reporting.UpgradeInstructions
{
    /// <summary>
    /// The upgrade instruction is used to change the rate file location
    /// </summary>
    [Export(typeof(IReportUpgradeInstruction))]
    public class UpdateRateFileLocation : ReportUpgradeInstructionBase
    {
        /// <summary>
        /// The name of the upgrade instruction
        /// </summary>
        private const string NAME = "UpdateRateFileLocation";
        private const string STATENAME = "ViewDrivenDropDownList";
        private const string FOLDER = "config\\reports\\billing report\\ratelibrary";

        private string _targetTemplateName;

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

            if (!ReportUtilities.IsSavedReportUpgradable(reportToUpgrade))
            {
                return false;
            }

            return UpdateFileLocationInReport(reportToUpgrade);
        }

        #endregion

        #region Private Methods

        private bool UpdateFileLocationInReport(EEMRSReport report)
        {
            _targetTemplateName = ReadAttributesFromInstructionElement("TargetTemplateName");

            // assume en-US for this conversion
            if (report.ReportTemplate.DisplayName != _targetTemplateName)
            {
                return false;
            }

            if (!TryUpdateParameterValueInReport(report))
            {
                return false;
            }

            SaveReport(report);

            return true;
        }

        private static bool TryUpdateParameterValueInReport(
            EEMRSReport report)
        {
            // Check if the parameter exists
            if (!report.ReportState.ContainsKey(STATENAME))
            {
                return false;
            }

            // The cast throws if the stored value is not a string.
            var originPath = (string) report.ReportState[STATENAME];

            // Only the file name is kept, and it is placed under the install folder. For example,
            // "D:\old\rates\a.xml" becomes "<Location>\config\reports\billing
            // report\ratelibrary\a.xml", with this machine's path separator.
            originPath = Path.GetFileName(originPath.Replace('\\', Path.DirectorySeparatorChar));
            // FileInfo.FullName normalises the combined path but does not require the file to
            // exist.
            originPath = new FileInfo(Path.Combine(GetFolderFromProductVersion(),
                FOLDER.Replace('\\', Path.DirectorySeparatorChar),
                originPath)).FullName;

            Hashtable reportStateCopy = (Hashtable)report.ReportState.Clone();
            reportStateCopy[STATENAME] = originPath;

            report.ReportState = reportStateCopy;

            return true;
        }

        private static string GetFolderFromProductVersion()
        {
            const string LOCATION = "Location";
            var productRegistry = new ProductRegistry();
            // If the Location value is absent, value is null and the ToString call below throws.
            var value = productRegistry.GetRegistryValue<string>(null, LOCATION, null);

            return value.ToString();
        }

        #endregion
    }
}

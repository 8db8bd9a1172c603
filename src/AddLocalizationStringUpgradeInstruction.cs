using System.ComponentModel.Composition;
using System.Xml.Linq;
using ValreNex.Business.Analytics;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
    /// <summary>
    /// The upgrade instruction is used to rename a report while adding a localization string at the same time
    /// Example of the format the localization string
    /// LOC::acae0e70-9d2f-4c49-a877-23b0de4e54eb::Building Energy Intensity
    /// Where LOC:: identifies the name as being a localization string
    /// acae0e70-9d2f-4c49-a877-23b0de4e54eb is the guid for the resource set to look into
    /// Building Energy Intensity is the name to be found in the resource resource set
    /// </summary>
    [Export(typeof(IReportUpgradeInstruction))]
    public class AddLocalizationStringUpgradeInstruction : ReportUpgradeInstructionBase
    {
        /// <summary>
        /// The name of the upgrade instruction
        /// </summary>
        private const string NAME = "AddLocalizationStringUpgradeInstruction";

        /// <summary>
        /// Constant used to find out if a particular string is a localization string or not.
        /// </summary>
        private const string LOC_PREFIX = "LOC::";

        /// <summary>
        /// Constant used to find the resource set needed when converting a name to a localization string
        /// </summary>
        private const string RESOURCE_SET_CONST = "ResourceSet";

        /// <summary>
        /// Renames a report object (ie report/folder/report pack). Adds a localization string when the report is being renamed.
        /// </summary>
        /// <param name="report"></param>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            bool retVal = false;

            if (report != null)
            {
                // Determine the new name for the report
                string newReportName = GetNewNameForReport(InstructionElement, report.Name);

                EEMRSReport reportToUpgrade = report as EEMRSReport;
                if (reportToUpgrade == null)
                {
                    // Anything that is not an EEMRSReport is cast to a folder; if it is neither,
                    // RenameFolder receives null and returns false.
                    retVal = RenameFolder(report as EEMFolderReport, newReportName);
                }
                else
                {
                    retVal = RenameReport(reportToUpgrade, newReportName);
                }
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
                return NAME;
            }
        }

        #region Private Methods
        private static bool RenameReport(EEMRSReport report, string newName)
        {
            bool retVal = false;
            if (report != null)
            {
                // Name is changed here, while RenameReportInstruction changes DisplayName.
                report.Name = newName;
                SaveReport(report);
                retVal = true;
            }
            return retVal;
        }

        private static bool RenameFolder(EEMFolderReport folder, string newName)
        {
            bool retVal = false;
            if (folder != null)
            {
                folder.Name = newName;
                SaveReport(folder);
                retVal = true;
            }
            return retVal;
        }

        private static string GetNewNameForReport(XElement instructionElement, string oldReportName)
        {
            // Get the new report name
            string newReportName;
            
            // A name that already contains the prefix anywhere is kept as is, so running the
            // instruction again does not stack prefixes.
            if (oldReportName.Contains(LOC_PREFIX))
            {
                newReportName = oldReportName;
            }
            else
            {
                // For example, a resource set "abc" and the name "Usage" give "LOC::abc::Usage".
                // The ResourceSet attribute is required; if it is missing, this throws.
                newReportName = LOC_PREFIX
                                + instructionElement.Attribute(RESOURCE_SET_CONST).Value
                                + "::"
                                + oldReportName;
            }

            return newReportName;
        }
        #endregion
    }
}

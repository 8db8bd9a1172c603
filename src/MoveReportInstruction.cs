/*
 * Moves each saved report into the folder named by the NewFolder attribute, saves it, and then
 * removes the folder it came from if that folder is now empty. ChangeFolder sets the invariant
 * subfolder name and takes the folder ID returned by the shared factory's CreateReportFolder.
 * Cleanup is handed to a DeleteEmptyFolderInstruction that shares this instruction's element, and
 * runs unless the DontDeleteEmptyFolder attribute parses to true.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ValreNex.Business.Analytics;
using ValreNex.Data.EntityFactories;
using ValreNex.Utilities;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
    [Export(typeof (IReportUpgradeInstruction))]
    public class MoveReportInstruction : ReportUpgradeInstructionBase
    {
        private const string NAME = "MoveReportInstruction";

        #region IReportUpgradeInstruction Members
        /// <summary>
        /// Upgrades the specified report.
        /// </summary>
        /// <param name="report"></param>
        /// <returns>whether upgrade was performed</returns>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            // The attribute is read before the type check, so a missing NewFolder attribute throws
            // even for objects that would otherwise be skipped.
            string newFolderName = GetNewFolderName();
            bool hasBeenUpgraded = false;
            EEMRSReport savedReport = report as EEMRSReport;
            if (savedReport != null)
            {
                // Captured before ChangeFolder overwrites it, because the cleanup step needs the
                // previous folder's name.
                string oldFolderName = savedReport.InvariantSubFolderName;
                ChangeFolder(savedReport, newFolderName);
                SaveReport(report);

                hasBeenUpgraded = true;

                // Delete the original folder if empty
                DeleteFolderIfEmpty(oldFolderName);
            }
            return hasBeenUpgraded;
        }

        private void DeleteFolderIfEmpty(string folderName)
        {
            if (GetDeleteEmptyFolderOverride(InstructionElement))
            {
                var deleteEmptyFolderInstruction = new DeleteEmptyFolderInstruction();
                deleteEmptyFolderInstruction.InstructionElement = InstructionElement;

                // The old folder is looked up by its normalized name and passed to the delete
                // instruction as the object to upgrade.
                EEMFolderReport folderToDelete = ReportFactoryUtilities.GetReportFolder(IdentifierNameNormalizer.Normalize(folderName));
                deleteEmptyFolderInstruction.UpgradeReport(folderToDelete);
            }
        }

        public override string Name
        {
            get { return NAME; }
        }
        #endregion

        private static void ChangeFolder(EEMRSReport report, string newFolderName)
        {
            EEMReportingObjectFactory factory = EEMReportingObjectFactory.GetEEMReportingObjectFactory();

            report.InvariantSubFolderName = newFolderName;
            report.SubFolderId = factory.CreateReportFolder(report);
        }

        private string GetNewFolderName()
        {
            return InstructionElement.Attribute("NewFolder").Value;
        }

        private static bool GetDeleteEmptyFolderOverride(XElement instructionElement)
        {
            var deleteEmptyFolderOverride = true;
            if (instructionElement.Attribute("DontDeleteEmptyFolder") != null &&
                instructionElement.Attribute("DontDeleteEmptyFolder").Value != null)
            {
                // Boolean.Parse accepts only true or false, ignoring case and surrounding
                // whitespace, and throws on any other text; "true" turns the cleanup off, "false"
                // keeps it on.
                deleteEmptyFolderOverride = !Boolean.Parse(instructionElement.Attribute("DontDeleteEmptyFolder").Value);
            }
            return deleteEmptyFolderOverride;
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ValreNex.Business.Analytics;
using ValreNex.Data.EntityFactories;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
    /// <summary>
    /// Deletes a specified folder if folder is empty
    /// </summary>
    [Export(typeof(IReportUpgradeInstruction))]
    public class DeleteEmptyFolderInstruction : ReportUpgradeInstructionBase
    {
        /// <summary>
        /// The name of the upgrade instruction
        /// </summary>
        private const string NAME = "DeleteEmptyFolderInstruction";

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
        /// Deletes the specified report based on the upgrade instruction
        /// </summary>
        /// <param name="report"></param>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            bool retVal = false;

            EEMFolderReport folderReport = report as EEMFolderReport;

            if (folderReport != null && !DoesFolderContainReports(folderReport) )
            {
                DeleteFolder(folderReport);
                retVal = true;
            }

            return retVal;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This scans the full report list on every call, so its cost grows with the number of
        /// saved reports.
        /// </summary>
        private static bool DoesFolderContainReports(EEMFolderReport reportFolder)
        {
            List<EEMReportListEntry> reportList = ReportFactoryUtilities.GetReportItemList();
            bool folderContainsReports = false;

            // determine if the folder contains reports
            foreach (EEMReportListEntry listEntry in reportList)
            {
                // Subfolder entries are skipped, so a folder holding only empty subfolders counts
                // as empty and is deleted. The name match is exact and case-sensitive.
                if (!listEntry.IsSubfolder && listEntry.SubFolder.Equals(reportFolder.InvariantSubFolderName, StringComparison.InvariantCulture))
                {
                    folderContainsReports = true;
                    break;
                }
            }

            return folderContainsReports;
        }

        private static void DeleteFolder(EEMFolderReport reportFolder)
        {
            EEMReportingObjectFactory factory = EEMReportingObjectFactory.GetEEMReportingObjectFactory();
            factory.DeleteReportObject(reportFolder.ReportID);
        }
        #endregion
    }
}

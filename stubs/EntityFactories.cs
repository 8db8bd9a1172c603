// Stand-in for the platform's saved report store (ValreNex.Data.EntityFactories): one shared store in memory
// instead of the reporting database.
using System.Collections.Generic;
using System.Linq;
using ValreNex.Business.Analytics;
using ValreNex.Utilities;

namespace ValreNex.Data.EntityFactories
{
    /// <summary>
    /// Saves, deletes and finds saved reports and folders.
    /// </summary>
    public class EEMReportingObjectFactory
    {
        private static readonly EEMReportingObjectFactory s_factory = new EEMReportingObjectFactory();

        private readonly Dictionary<long, IReportManagementObject> m_objects = new Dictionary<long, IReportManagementObject>();
        private long m_lastReportID;

        internal IEnumerable<IReportManagementObject> Objects
        {
            get { return m_objects.Values; }
        }

        public static EEMReportingObjectFactory GetEEMReportingObjectFactory()
        {
            return s_factory;
        }

        /// <summary>
        /// Stores the object; a new object gets the next ReportID.
        /// </summary>
        public void SaveReportObject(IReportManagementObject reportObject)
        {
            if (reportObject.ReportID == 0)
            {
                m_lastReportID++;
                if (reportObject is EEMRSReport report)
                {
                    report.ReportID = m_lastReportID;
                }
                else
                {
                    ((EEMFolderReport)reportObject).ReportID = m_lastReportID;
                }
            }
            m_objects[reportObject.ReportID] = reportObject;
        }

        public void DeleteReportObject(long reportID)
        {
            m_objects.Remove(reportID);
        }

        /// <summary>
        /// Gets the ID of the folder named by the report's InvariantSubFolderName, creating the folder when missing.
        /// </summary>
        public long CreateReportFolder(EEMRSReport report)
        {
            EEMFolderReport folder = m_objects.Values.OfType<EEMFolderReport>()
                .FirstOrDefault(stored => stored.InvariantSubFolderName == report.InvariantSubFolderName);
            if (folder == null)
            {
                folder = new EEMFolderReport { Name = report.InvariantSubFolderName, InvariantSubFolderName = report.InvariantSubFolderName };
                SaveReportObject(folder);
            }
            return folder.ReportID;
        }

        /// <summary>
        /// Gives a saved report its invariant name, made from its display name.
        /// </summary>
        public static void GenerateInvariantName(IReportManagementObject reportObject)
        {
            EEMRSReport report = (EEMRSReport)reportObject;
            report.Name = IdentifierNameNormalizer.Normalize(report.DisplayName);
        }
    }

    public static class ReportFactoryUtilities
    {
        /// <summary>
        /// Lists every stored report, with the folder it is in, and every stored folder.
        /// </summary>
        public static List<EEMReportListEntry> GetReportItemList()
        {
            return EEMReportingObjectFactory.GetEEMReportingObjectFactory().Objects
                .Select(stored => stored is EEMRSReport report
                    ? new EEMReportListEntry { SubFolder = report.InvariantSubFolderName }
                    : new EEMReportListEntry { IsSubfolder = true, SubFolder = ((EEMFolderReport)stored).InvariantSubFolderName })
                .ToList();
        }

        /// <summary>
        /// Gets the stored folder whose normalized invariant name is the one given, or null.
        /// </summary>
        public static EEMFolderReport GetReportFolder(string normalizedName)
        {
            return EEMReportingObjectFactory.GetEEMReportingObjectFactory().Objects.OfType<EEMFolderReport>()
                .FirstOrDefault(folder => IdentifierNameNormalizer.Normalize(folder.InvariantSubFolderName) == normalizedName);
        }
    }
}

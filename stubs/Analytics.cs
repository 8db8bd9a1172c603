// Stand-in for the platform's saved report objects (ValreNex.Business.Analytics): plain in-memory objects
// that the saved report store (EEMReportingObjectFactory) keeps.
using System.Collections;
using System.Collections.Generic;
using ValreNex.Reporting;
using ValreNex.Reporting.Data;

namespace ValreNex.Business.Analytics
{
    /// <summary>
    /// A saved report, folder or report pack.
    /// </summary>
    public interface IReportManagementObject
    {
        string Name { get; }

        long ReportID { get; }
    }

    /// <summary>
    /// A saved report: a report template with the parameter values saved for it.
    /// </summary>
    public class EEMRSReport : IReportManagementObject
    {
        /// <summary>
        /// The saved parameters, name and value as consecutive entries
        /// </summary>
        public ArrayList m_reportParameters = new ArrayList();

        public string Name { get; set; }

        public long ReportID { get; internal set; }

        public string DisplayName { get; set; }

        public Hashtable ReportState { get; set; } = new Hashtable();

        public long ReportTemplateID { get; set; }

        /// <summary>
        /// The template registered under ReportTemplateID, or null
        /// </summary>
        public ReportTemplate ReportTemplate
        {
            get { return ReportTemplateFactory.Instance.GetReportTemplate(ReportTemplateID); }
        }

        public bool AreAllParametersDefined { get; set; } = true;

        /// <summary>
        /// The invariant name of the folder the report is in, empty at the root
        /// </summary>
        public string InvariantSubFolderName { get; set; } = string.Empty;

        public long SubFolderId { get; set; }

        public bool UpdateName { get; set; }

        public Dictionary<string, ParameterMetaData> ParameterMetaData { get; } = new Dictionary<string, ParameterMetaData>();
    }

    /// <summary>
    /// A folder of saved reports.
    /// </summary>
    public class EEMFolderReport : IReportManagementObject
    {
        public string Name { get; set; }

        public long ReportID { get; internal set; }

        /// <summary>
        /// The folder's own invariant name
        /// </summary>
        public string InvariantSubFolderName { get; set; }
    }

    public class ParameterMetaData
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// An entry of the saved report list: a report with the folder it is in, or a folder.
    /// </summary>
    public class EEMReportListEntry
    {
        public bool IsSubfolder { get; set; }

        public string SubFolder { get; set; }
    }
}

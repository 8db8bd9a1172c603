// Stand-in for the platform's report templates (ValreNex.Reporting, ValreNex.Reporting.Data): a registry in
// memory instead of the report server's template store.
using System.Collections.Generic;
using System.Linq;
using ValreNex.Reporting.Data;

namespace ValreNex.Reporting
{
    public class ReportTemplateFactory
    {
        private readonly Dictionary<long, ReportTemplate> m_templates = new Dictionary<long, ReportTemplate>();

        public static ReportTemplateFactory Instance { get; } = new ReportTemplateFactory();

        /// <summary>
        /// Registers a template under its ReportTemplateID.
        /// </summary>
        public void RegisterReportTemplate(ReportTemplate template)
        {
            m_templates[template.ReportTemplateID] = template;
        }

        /// <summary>
        /// Gets the template at the location, or null.
        /// </summary>
        public ReportTemplate GetReportTemplate(string location)
        {
            return m_templates.Values.FirstOrDefault(template => template.Location == location);
        }

        internal ReportTemplate GetReportTemplate(long reportTemplateID)
        {
            m_templates.TryGetValue(reportTemplateID, out ReportTemplate template);
            return template;
        }
    }
}

namespace ValreNex.Reporting.Data
{
    public class ReportTemplate
    {
        public long ReportTemplateID { get; set; }

        public string Location { get; set; }

        public string DisplayName { get; set; }

        public string FeatureId { get; set; }

        /// <summary>
        /// The report definition (RDL) XML
        /// </summary>
        public string ReportDefinition { get; set; }
    }
}

using System.Collections.Generic;

namespace Reporting.ReportUpgrade
{
    /// <summary>
    /// A report parameter as the report definition (RDL) of a template declares it.
    /// </summary>
    public class RdlReportParameter
    {
        /// <summary>
        /// The parameter's name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The RDL data type: Boolean, DateTime, Float, Integer or String
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// The default values, empty when the parameter has none
        /// </summary>
        public List<string> DefaultValue { get; set; }
    }
}

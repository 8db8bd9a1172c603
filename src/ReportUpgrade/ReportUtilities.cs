using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ValreNex.Business.Analytics;

namespace Reporting.ReportUpgrade
{
    /// <summary>
    /// Checks and reads that the upgrade instructions share.
    /// </summary>
    public static class ReportUtilities
    {
        /// <summary>
        /// Whether a saved report can be upgraded: it has a template and all its parameters are defined.
        /// </summary>
        public static bool IsSavedReportUpgradable(EEMRSReport report)
        {
            return IsSavedReportUpgradable(report, false);
        }

        /// <summary>
        /// Whether a saved report can be upgraded: it has a template, and all its parameters are defined
        /// unless report instances (reports whose parameters are not all defined) are included.
        /// </summary>
        public static bool IsSavedReportUpgradable(EEMRSReport report, bool includeReportInstances)
        {
            return report.ReportTemplate != null && (includeReportInstances || report.AreAllParametersDefined);
        }

        /// <summary>
        /// Gets the report parameters of the report's template definition, in order.
        /// </summary>
        public static List<RdlReportParameter> GetReportParameters(EEMRSReport report)
        {
            XDocument definition = XDocument.Parse(report.ReportTemplate.ReportDefinition);
            return definition.Descendants()
                .Where(element => element.Name.LocalName == "ReportParameter")
                .Select(element => new RdlReportParameter
                {
                    Name = (string)element.Attribute("Name"),
                    DataType = Child(element, "DataType").Select(dataType => dataType.Value).FirstOrDefault(),
                    DefaultValue = Child(element, "DefaultValue").SelectMany(value => Child(value, "Values"))
                        .SelectMany(values => Child(values, "Value")).Select(value => value.Value).ToList()
                })
                .ToList();
        }

        private static IEnumerable<XElement> Child(XElement element, string localName)
        {
            return element.Elements().Where(child => child.Name.LocalName == localName);
        }
    }
}

using System;
using System.Xml.Linq;
using ValreNex.Business.Analytics;
using ValreNex.Data.EntityFactories;

namespace Reporting.ReportUpgrade
{
    /// <summary>
    /// The base of the upgrade instructions: holds the instruction element and saves and logs for them.
    /// </summary>
    public abstract class ReportUpgradeInstructionBase : IReportUpgradeInstruction
    {
        #region IReportUpgradeInstruction Members

        /// <summary>
        /// Gets the name of the upgrade instruction
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// The instruction element of the upgrade file
        /// </summary>
        public XElement InstructionElement { get; set; }

        /// <summary>
        /// Upgrades the specified report.
        /// </summary>
        public abstract bool UpgradeReport(IReportManagementObject report);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Saves the report object to the saved report store.
        /// </summary>
        protected static void SaveReport(IReportManagementObject report)
        {
            EEMReportingObjectFactory.GetEEMReportingObjectFactory().SaveReportObject(report);
        }

        /// <summary>
        /// Writes a message to the upgrade log, prefixed with the instruction's name.
        /// </summary>
        protected void LogMessage(string message)
        {
            Console.WriteLine("{0}: {1}", Name, message);
        }

        /// <summary>
        /// Gets the value of an attribute of the instruction element, or null when it is absent.
        /// </summary>
        protected string GetInstructionElementAttribute(string name)
        {
            XAttribute attribute = InstructionElement.Attribute(name);
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// Gets the value of an attribute of the instruction element, or null when it is absent.
        /// </summary>
        protected string ReadAttributesFromInstructionElement(string name)
        {
            return GetInstructionElementAttribute(name);
        }

        #endregion
    }
}

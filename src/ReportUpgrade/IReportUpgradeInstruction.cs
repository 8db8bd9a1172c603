using System.Xml.Linq;
using ValreNex.Business.Analytics;

namespace Reporting.ReportUpgrade
{
    /// <summary>
    /// The contract of an upgrade instruction: the upgrade tool loads each export of it through MEF
    /// and runs it for every instruction element of an upgrade file that names it.
    /// </summary>
    public interface IReportUpgradeInstruction
    {
        /// <summary>
        /// The name that an instruction element's Name attribute gives to pick this instruction
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The instruction element of the upgrade file, whose attributes configure the instruction
        /// </summary>
        XElement InstructionElement { get; set; }

        /// <summary>
        /// Upgrades a saved report or folder
        /// </summary>
        /// <param name="report">The report object to upgrade.</param>
        /// <returns>whether upgrade was performed</returns>
        bool UpgradeReport(IReportManagementObject report);
    }
}

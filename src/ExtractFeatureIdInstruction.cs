/*
 * Re-saves saved reports whose template has a non-blank FeatureId and reports them as upgraded;
 * anything else is left untouched and returns false.
 */
using System.ComponentModel.Composition;
using ValreNex.Business.Analytics;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
	[Export(typeof (IReportUpgradeInstruction))]
	public class ExtractFeatureIdInstruction : ReportUpgradeInstructionBase
	{
		/// <summary>
		/// Upgrades the specified report.
		/// </summary>
		/// <param name="report">The report to upgrade.</param>
		/// <returns>whether upgrade was performed</returns>
		public override bool UpgradeReport(IReportManagementObject report)
		{
			bool hasBeenUpgraded = false;

			EEMRSReport savedReport = report as EEMRSReport;
			// The null-conditional gives null for objects that are not an EEMRSReport, which
			// IsNullOrWhiteSpace treats as no feature.
			string featureId = savedReport?.ReportTemplate.FeatureId;

			if (!string.IsNullOrWhiteSpace(featureId))
			{
				SaveReport(report);
				hasBeenUpgraded = true;
			}

			return hasBeenUpgraded;
		}

		public override string Name => "ExtractFeatureIdInstruction";
	}
}

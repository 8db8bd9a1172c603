using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ValreNex.Business.Analytics;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
    [Export(typeof (IReportUpgradeInstruction))]
    public class BasicParameterUpgradeInstruction : ReportUpgradeInstructionBase
    {
        private const string NAME = "BasicParameterUpgradeInstruction";
        private const string NO_DEFAULT_VALUE_TO_USE_ERROR =
            "Report: '{0}' Parameter: '{1}' was attempting to be set with a default value and the RDL parameter did not have any default value.";

        #region IReportUpgradeInstruction Members
        /// <summary>
        /// Finds new parameters (by comparing them to the original parameters in the report) 
        /// and sets their default value.
        /// </summary>
        /// <param name="report">The IReportManagementObject to upgrade.</param>
        /// <returns>whether upgrade was performed</returns>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            bool hasBeenUpgraded = false;

            // Only saved reports that pass the upgradability check are touched; any other report
            // object is left alone and reported as not upgraded.
            EEMRSReport savedReport = report as EEMRSReport;
            if (savedReport != null && ReportUtilities.IsSavedReportUpgradable(savedReport))
            {
                hasBeenUpgraded = FillNewParametersInReportWithDefaultValues(savedReport);

                // The report is saved whenever it is upgradable, even when no parameter was added,
                // so the return value and the save can disagree.
                SaveReport(report);
            }

            return hasBeenUpgraded;
        }

        /// <summary>
        /// Name of the instruction.
        /// </summary>
        public override string Name
        {
            get { return NAME; }
        }
        #endregion

        /// <summary>
        /// Fills the new parameters in saved reports with default values.
        /// </summary>
        /// <param name="report">The saved report to update.</param>
        /// <returns>Whether the report was upgraded.</returns>
        private bool FillNewParametersInReportWithDefaultValues(EEMRSReport report)
        {
            List<RdlReportParameter> parameters = ReportUtilities.GetReportParameters(report);

            // The flag passed in is only ever set to true inside the loop, so a false start value
            // means true comes back only if at least one parameter was added.
            return CopyParameterValues(report, false, parameters);
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters",
            MessageId = "Reporting.ReportUpgrade.ReportUpgradeInstructionBase.LogMessage(System.String)",
            Justification = "This is the only string, and it isn't localized right now anyway. Suppressing for now.")]
        private bool CopyParameterValues(EEMRSReport report, bool hasBeenUpgraded, List<RdlReportParameter> parameters)
        {
            // Each parameter from the report definition is checked against the saved state by
            // name, so parameters already present keep their saved values.
            foreach (RdlReportParameter completeReportParameter in parameters)
            {
                if (!ReportHasParameter(completeReportParameter, report))
                {
                    // A new parameter with no default cannot be filled; it is logged and skipped,
                    // and the report stays without it.
                    if (completeReportParameter.DefaultValue.Count == 0)
                    {
                        string logMessage = string.Format(NO_DEFAULT_VALUE_TO_USE_ERROR, report.DisplayName,
                                                          completeReportParameter.Name);
                        LogMessage(logMessage);
                    }
                    else
                    {
                        SetNewParameterValues(report, completeReportParameter);
                        hasBeenUpgraded = true;
                    }
                }
            }
            return hasBeenUpgraded;
        }

        /// <summary>
        /// Adds new report parameters to reportParameters if they don't exists in the
        /// standard saved report.
        /// </summary>
        /// <param name="report">SavedReport to be set.</param>
        /// <param name="newReportParameter">Default values from report parameters.</param>
        private static void SetNewParameterValues(EEMRSReport report, RdlReportParameter newReportParameter)
        {
            // The default is converted before anything is written, so a conversion failure leaves
            // both collections unchanged.
            object defaultValue = GetDefaultValue(newReportParameter);
            // Set report parameter 
            report.ReportState.Add(newReportParameter.Name, defaultValue);
            // The parameter list holds name and value as consecutive entries, so these two adds
            // must stay paired and in this order.
            report.m_reportParameters.Add(newReportParameter.Name);
            report.m_reportParameters.Add(defaultValue);
        }

        /// <summary>
        /// Gets the default value from new report parameter.
        /// </summary>
        /// <param name="newReportParameter">The new report parameter.</param>
        private static object GetDefaultValue(RdlReportParameter newReportParameter)
        {
            object defaultValue = null;
            // Only the first default value is used, even for parameters with several defaults.
            // Unlisted data types keep the raw default unchanged.
            switch (newReportParameter.DataType)
            {
                case "Boolean":
                    defaultValue = Convert.ToBoolean(newReportParameter.DefaultValue.First());
                    break;
                case "DateTime":
                    defaultValue = Convert.ToDateTime(newReportParameter.DefaultValue.First());
                    break;
                case "Float":
                    defaultValue = Convert.ToDouble(newReportParameter.DefaultValue.First());
                    break;
                case "Integer":
                    defaultValue = Convert.ToInt32(newReportParameter.DefaultValue.First());
                    break;
                default:
                    defaultValue = newReportParameter.DefaultValue.First();
                    break;
            }
            return defaultValue;
        }

        /// <summary>
        /// Determines whether the specified generated report has parameter.
        /// </summary>
        /// <param name="reportParameter">Parameter name to search.</param>
        /// <param name="report">The generated report.</param>
        /// <returns><c>true</c> if generated report has parameter; otherwise, <c>false</c>.</returns>
        private static bool ReportHasParameter(RdlReportParameter reportParameter, EEMRSReport report)
        {
            bool reportHasParameter = false;
            if (report.ReportState.ContainsKey(reportParameter.Name))
            {
                reportHasParameter = true;
            }
            return reportHasParameter;
        }
    }
}

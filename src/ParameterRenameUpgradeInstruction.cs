using System.Collections.Generic;
using System.ComponentModel.Composition;
using ValreNex.Business.Analytics;
using ValreNex.Data.EntityFactories;
using Reporting.ReportUpgrade;
using System.Collections;

namespace Reporting.UpgradeInstructions
{
    /// <summary>
    /// The upgrade instruction is used to change the name of a parameter that is saved
    /// in a Saved Report file.  The reason is because of the CDC work.  In the CDC or
    /// client feature templates, we no longer have client specific templates.  Instead, we
    /// have one template that is used to show the functionality required by the feature.  Since
    /// we no longer have to display the client name in the template, we usually have to change
    /// the name of the parameter that holds the workgroup node.
    /// </summary>
    [Export(typeof(IReportUpgradeInstruction))]
    public class ParameterRenameUpgradeInstruction : ReportUpgradeInstructionBase
    {
        /// <summary>
        /// The name of the upgrade instruction
        /// </summary>
        private const string NAME = "ParameterRenameUpgradeInstruction";

        private string _targetTemplateName;
        private string _oldParameterName;
        private string _newParameterName;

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
        /// Changes the specified report based on the upgrade instruction
        /// </summary>
        /// <param name="report"></param>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            EEMRSReport reportToUpgrade = report as EEMRSReport;
            if (reportToUpgrade == null)
            {
                return false;
            }

            if (!ReportUtilities.IsSavedReportUpgradable(reportToUpgrade))
            {
                return false;
            }

            return UpdateParameterNameInReport(reportToUpgrade);
        }

        #endregion

        #region Private Methods

        private bool UpdateParameterNameInReport(EEMRSReport report)
        {
            // The fields are refilled from the instruction element on every call, so one instance
            // can serve several reports in turn.
            _targetTemplateName = ReadAttributesFromInstructionElement("TargetTemplateName");
            _oldParameterName = ReadAttributesFromInstructionElement("OldParameterName");
            _newParameterName = ReadAttributesFromInstructionElement("NewParameterName");

            // assume en-US for this conversion
            if (report.ReportTemplate.DisplayName != _targetTemplateName)
            {
                return false;
            }

            // Check if the parameter exists
            if (!report.ReportState.ContainsKey(_oldParameterName))
            {
                return false;
            }

            ReplaceParameterNameInReport(report);
            
            SaveReport(report);

            return true;
        }

        private void ReplaceParameterNameInReport(
            EEMRSReport report)
        {
            // The copy is edited and then assigned back, so the report's state is replaced in one
            // step.
            Hashtable reportStateCopy = (Hashtable)report.ReportState.Clone();
            object oldParameterValue = reportStateCopy[_oldParameterName];

            // Remove the old parameter name from the report
            reportStateCopy.Remove(_oldParameterName);

            // Add new parameter name to the report
            reportStateCopy[_newParameterName] = oldParameterValue;

            report.ReportState = reportStateCopy;

            // Now check if the parameters are in the meta data and update the values
            if (report.ParameterMetaData.ContainsKey(_oldParameterName))
            {
                ParameterMetaData paramMetaData = report.ParameterMetaData[_oldParameterName];
                report.ParameterMetaData.Remove(_oldParameterName);
                paramMetaData.Name = _newParameterName;
                report.ParameterMetaData[_newParameterName] = paramMetaData;
            }
        }
        #endregion
    }
}

/*
 * Merges two old saved-report entries, a SourceSelection under "MultipleSources" and a rate file
 * string under "ViewDrivenDropDownList", into a one-item list of MultiSourceRateControlState under
 * "MultiSourceRate". It runs only for an EEMRSReport that IsSavedReportUpgradable accepts and
 * whose template location equals the instruction's Template attribute. It also adds an "OrderBy"
 * entry of "0". For the Multiple Billing Report template it adds empty measurement and energy date
 * entries too. It returns true only after saving; every other path returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ValreNex.Apps.Common;
using ValreNex.Business.Analytics;
using ValreNex.Business.Interfaces;
using ValreNex.Business.Time;
using ValreNex.Reporting.View.ViewArguments;
using Reporting.ReportUpgrade;
using JaldeMex.Reporting.MultiSourceRateExtension;
using JaldeMex.Reporting.MultiSourceRateExtension.Control.Web;
using JaldeMex.Reporting.MultiSourceRateExtension.Web;

namespace Reporting.UpgradeInstructions
{
    /// <summary>
    /// Converts the saved parameters for tenant and rate controls
    /// </summary>
    [Export(typeof(IReportUpgradeInstruction))]
    public class TenantRateControlUpgradeInstruction : ReportUpgradeInstructionBase
    {
        private const string NAME = "TenantRateControlUpgradeInstruction";

        private const string TEMPLATE_ATTRIBUTE = "Template";
        private const string TENANT_PARAMETER = "MultipleSources";
        private const string RATE_PARAMETER = "ViewDrivenDropDownList";
        private const string TENANT_ARGUMENT_TYPE = "ValreNex.Apps.Common.SourceSelection";
        private const string RATE_ARGUMENT_TYPE = "System.String";
        private const string TENANT_RATE_PARAMETER = "MultiSourceRate";
        private const string ORDERBY_PARAMETER = "OrderBy";
        private const string MULTIPLE_BILLING_TEMPLATE = "/ION Reports/ION Report Packs/Billing Reports/Multiple Billing Report";
        private const string MEASUREMENT_PARAMETER = "MultipleMeasurements";
        private const string MEASUREMENT_COMPARISON_PARAMETER = "MultipleMeasurements_PeriodComparison";
        private const string ENERGY_DATE_PARAMETER = "DateRange_Energy";

        /// <summary>
        /// Converts the specified report
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public override bool UpgradeReport(IReportManagementObject report)
        {
            EEMRSReport reportToUpgrade = report as EEMRSReport;
            if (reportToUpgrade != null)
            {
                string targetLocation = GetInstructionElementAttribute(TEMPLATE_ATTRIBUTE);
                // The location must equal the Template attribute under an invariant-culture
                // comparison; otherwise the report is left as is.
                if (ReportUtilities.IsSavedReportUpgradable(reportToUpgrade) &&
                    reportToUpgrade.ReportTemplate.Location.Equals(targetLocation, StringComparison.InvariantCulture))
                {
                    object tenantObject = reportToUpgrade.ReportState[TENANT_PARAMETER];
                    object rateObject = reportToUpgrade.ReportState[RATE_PARAMETER];
                    // Both entries must be present and of exactly these types, matched by full
                    // type name, so a subclass or a missing rate file skips the conversion.
                    if ((tenantObject != null) &&
                        tenantObject.GetType().FullName.Equals(TENANT_ARGUMENT_TYPE, StringComparison.InvariantCulture) &&
                        (rateObject != null) &&
                        rateObject.GetType().FullName.Equals(RATE_ARGUMENT_TYPE, StringComparison.InvariantCulture))
                    {
                        // if parameters are the right type, convert them
                        MultiSourceRateControlState multiSourceRateParameter = new MultiSourceRateControlState();
                        SourceSelection sourceSelection = (SourceSelection)tenantObject;
                        // The selected ids are copied into a new list before being stored in the
                        // new state object.
                        List<string> sourceIdList = new List<string>(sourceSelection.SelectedSourceIDList);
                        multiSourceRateParameter.SourceIdList.SourceIdList = sourceIdList;
                        multiSourceRateParameter.RateFile = rateObject.ToString();
                        multiSourceRateParameter.SourceHeirarchyId = sourceSelection.SelectedHierarchyID;
                        // Example: with selected ids ["a", "b"], SourceId becomes "a". With no ids
                        // selected, SourceId is not set here.
                        if (sourceIdList.Count > 0)
                        {
                            multiSourceRateParameter.SourceId = sourceIdList[0];    // single Source parameter must match first Source selected
                        }
                        List<MultiSourceRateArgument> multiSourceRateParameterSet = new List<MultiSourceRateArgument>();
                        multiSourceRateParameterSet.Add(multiSourceRateParameter);

                        Hashtable oldParameters = reportToUpgrade.ReportState;
                        // Hashtable.Add throws ArgumentException on a duplicate key, so this path
                        // needs the state to have no "MultiSourceRate" or "OrderBy" entry yet.
                        oldParameters.Add(TENANT_RATE_PARAMETER, multiSourceRateParameterSet);

                        // Add ordering for latest versions of the text control
                        oldParameters.Add(ORDERBY_PARAMETER, "0");

                        // Removed only after their values have been copied into the new state
                        // object.
                        oldParameters.Remove(TENANT_PARAMETER);  // remove obsolete single parameter
                        oldParameters.Remove(RATE_PARAMETER);  // remove obsolete single parameter

                        // The check uses the template's full location path, so only that one
                        // template gets the extra entries.
                        if (reportToUpgrade.ReportTemplate.Location.Equals(MULTIPLE_BILLING_TEMPLATE, StringComparison.InvariantCulture))
                        {
                            // if old multiple billing report, add empty measurement and energy date parameters
                            MeasurementSelection multiSelection = new MeasurementSelection();
                            // The same MeasurementSelection instance is stored under both
                            // measurement keys, so they share one object.
                            oldParameters.Add(MEASUREMENT_PARAMETER, multiSelection);
                            oldParameters.Add(MEASUREMENT_COMPARISON_PARAMETER, multiSelection);
                            IONDateRange customEnergyStartEndPeriod = new IONDateRange();
                            oldParameters.Add(ENERGY_DATE_PARAMETER, customEnergyStartEndPeriod);
                        }
                        reportToUpgrade.ReportState = oldParameters;
                        SaveReport(reportToUpgrade);
                        return true;
                    }
                }
            }
            // report not converted
            return false;
        }

        
        /// <summary>
        /// Gets the name of this upgrade instruction
        /// </summary>
        public override string Name
        {
            get { return NAME; }
        }
    }
}

// The upgrade tool's part: composes the upgrade instructions with MEF, reads an upgrade file and runs each of
// its instruction elements over a small sample store of saved reports and folders.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Xml.Linq;
using Reporting.ReportUpgrade;
using ValreNex.Business.Analytics;
using ValreNex.Data.EntityFactories;
using ValreNex.Reporting;
using ValreNex.Reporting.Data;

namespace Reporting.UpgradeTool
{
    public static class Program
    {
        /// <summary>
        /// Expects args[0] to be the path of an upgrade file whose root's child elements each run
        /// as one instruction, in document order, over every sample object.
        /// </summary>
        public static void Main(string[] args)
        {
            // The store has to be built first: it registers template 1 and saves the objects so
            // they have IDs before any instruction runs.
            List<IReportManagementObject> reports = CreateSampleStore();

            // Only exports in the assembly that declares the interface are found.
            var catalog = new AssemblyCatalog(typeof(IReportUpgradeInstruction).Assembly);
            using (var container = new CompositionContainer(catalog))
            {
                List<IReportUpgradeInstruction> instructions = container.GetExportedValues<IReportUpgradeInstruction>().ToList();
                foreach (XElement element in XDocument.Load(args[0]).Root.Elements())
                {
                    // Single throws when no exported instruction or more than one has the
                    // element's Name. A missing Name attribute casts to null.
                    IReportUpgradeInstruction instruction = instructions.Single(i => i.Name == (string)element.Attribute("Name"));
                    // One instruction instance is reused, so each element replaces the previous
                    // one. It must be set before UpgradeReport, because attribute reads go through
                    // it.
                    instruction.InstructionElement = element;
                    foreach (IReportManagementObject report in reports)
                    {
                        // The folder is passed too, so each instruction has to cope with
                        // non-report objects. The printed flag tells whether anything was
                        // upgraded.
                        Console.WriteLine("{0} on {1}: {2}", instruction.Name, report.Name, instruction.UpgradeReport(report));
                    }
                }
            }

            // The listing comes from the shared store, so it shows folders that instructions
            // created or saved.
            List<EEMReportListEntry> stored = ReportFactoryUtilities.GetReportItemList();
            Console.WriteLine("Folders: {0}", string.Join(", ", stored.Where(entry => entry.IsSubfolder).Select(entry => entry.SubFolder)));
            foreach (EEMRSReport report in reports.OfType<EEMRSReport>())
            {
                // Hashtable keys are objects, so they are cast before sorting. This prints the
                // state keys in order, for example "Period, Site" for Monthly_Usage.
                Console.WriteLine("Report {0} '{1}' in {2}: {3}", report.Name, report.DisplayName, report.InvariantSubFolderName,
                    string.Join(", ", report.ReportState.Keys.Cast<string>().OrderBy(key => key)));
            }
        }

        private static List<IReportManagementObject> CreateSampleStore()
        {
            ReportTemplateFactory.Instance.RegisterReportTemplate(new ReportTemplate
            {
                ReportTemplateID = 1,
                Location = "/Reports/Energy Usage",
                DisplayName = "Energy Usage",
                ReportDefinition = "<Report><ReportParameters /></Report>"
            });

            var folder = new EEMFolderReport { Name = "Site Reports", InvariantSubFolderName = "Site Reports" };
            var monthly = new EEMRSReport { Name = "Monthly_Usage", DisplayName = "Monthly Usage", ReportTemplateID = 1, InvariantSubFolderName = "Site Reports" };
            monthly.ReportState["Site"] = "Main Plant";
            monthly.ReportState["Period"] = "PreviousMonth";
            var weekly = new EEMRSReport { Name = "Weekly_Usage", DisplayName = "Weekly Usage", ReportTemplateID = 1, InvariantSubFolderName = "Site Reports" };
            weekly.ReportState["Site"] = "Warehouse";

            var reports = new List<IReportManagementObject> { folder, monthly, weekly };
            EEMReportingObjectFactory factory = EEMReportingObjectFactory.GetEEMReportingObjectFactory();
            // In an empty store, saving in list order gives the folder ID 1, monthly ID 2 and
            // weekly ID 3.
            reports.ForEach(factory.SaveReportObject);
            return reports;
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Reporting.ReportUpgrade;
using ValreNex.Business.Analytics;
using ValreNex.Data.EntityFactories;
using ValreNex.Reporting;
using ValreNex.Reporting.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Reporting.UpgradeInstructions.Tests
{
    /// <summary>
    /// Does the upgrade tool's part for the tests: the instructions come from MEF, the reports from the stubs' store.
    /// </summary>
    internal static class Upgrade
    {
        private static readonly List<IReportUpgradeInstruction> s_instructions =
            new CompositionContainer(new AssemblyCatalog(typeof(IReportUpgradeInstruction).Assembly))
                .GetExportedValues<IReportUpgradeInstruction>().ToList();

        /// <summary>
        /// The exported instruction named by the element's Name, with the element set as its instruction element.
        /// </summary>
        public static IReportUpgradeInstruction Instruction(string element)
        {
            XElement instructionElement = XElement.Parse(element);
            IReportUpgradeInstruction instruction = s_instructions.Single(i => i.Name == (string)instructionElement.Attribute("Name"));
            instruction.InstructionElement = instructionElement;
            return instruction;
        }

        public static ReportTemplate Template(long id, string location, string rdl = null, string featureId = null)
        {
            var template = new ReportTemplate { ReportTemplateID = id, Location = location, DisplayName = location, ReportDefinition = rdl, FeatureId = featureId };
            ReportTemplateFactory.Instance.RegisterReportTemplate(template);
            return template;
        }

        /// <summary>
        /// A saved report of the template with the state given as name and value pairs.
        /// </summary>
        public static EEMRSReport Report(long templateId, params object[] state)
        {
            var report = new EEMRSReport { Name = "Report" + templateId, ReportTemplateID = templateId };
            for (int i = 0; i < state.Length; i += 2)
            {
                report.ReportState[state[i]] = state[i + 1];
            }
            EEMReportingObjectFactory.GetEEMReportingObjectFactory().SaveReportObject(report);
            return report;
        }

        public static EEMFolderReport Folder(string name)
        {
            var folder = new EEMFolderReport { Name = name, InvariantSubFolderName = name };
            EEMReportingObjectFactory.GetEEMReportingObjectFactory().SaveReportObject(folder);
            return folder;
        }

        /// <summary>
        /// Makes a fresh Library.db from Library.sql, runs the SQL on it and points the ApplicationModules connection at it.
        /// </summary>
        public static void Library(string sql)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("ConnectionStrings__ApplicationModules", "Data Source=" + folder);
            Query(File.ReadAllText("Library.sql") + sql);
        }

        /// <summary>
        /// The first column of each row the query on Library.db gives, as text.
        /// </summary>
        public static List<string> Query(string sql)
        {
            string folder = (string)new SqliteConnectionStringBuilder(Environment.GetEnvironmentVariable("ConnectionStrings__ApplicationModules")).DataSource;
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(folder, "Library.db")))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                var rows = new List<string>();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(reader.GetValue(0).ToString());
                    }
                }
                return rows;
            }
        }
    }
}

/*
 * Removes the library entry that points at a saved report instance with no stored state, then
 * prunes library folders left empty by that removal. UpgradeReport passes on anything that is not
 * an EEMRSReport or whose ReportState holds entries, calls DeleteLibraryItem with the report ID,
 * and only when at least one item row was removed does it repeat DeleteEmptyLibraryItemFolders.
 * Each helper opens its own connection from the ApplicationModules connection string and runs a
 * tag delete and then an item delete in one transaction, so a failure rolls both back and
 * rethrows.
 */
using System.ComponentModel.Composition;
using System.Data.SqlClient;
using System.Globalization;
using ValreNex.Business.Analytics;
using ValreNex.Utilities;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
	/// <summary>
	/// The upgrade instruction used to delete report template instances.
	/// </summary>
	[Export(typeof (IReportUpgradeInstruction))]
	public class DeleteReportTemplateInstancesUpgradeInstructions : ReportUpgradeInstructionBase
	{
		/// <summary>
		/// Name of the instruction.
		/// </summary>
		public override string Name => "DeleteReportTemplateInstancesUpgradeInstructions";

		/// <summary>
		/// Upgrades the specified report.
		/// </summary>
		/// <param name="report">The report to upgrade.</param>
		/// <returns>whether upgrade was performed</returns>
		public override bool UpgradeReport(IReportManagementObject report)
		{
			EEMRSReport reportInstance = report as EEMRSReport;
			
			// Only delete saved report instances
			if (reportInstance == null || reportInstance.ReportState.Count > 0 )
			{
				// Skipped reports still return true, as does the end of the method, so the result
				// never signals whether anything was deleted.
				return true;
			}

			// The count is the number of Library.Items rows removed; zero means no library entry
			// pointed at this report, so folder pruning is skipped.
			int itemsDeleted = DeleteLibraryItem(report.ReportID);
			if (itemsDeleted > 0)
			{
				// Delete empty library item folders (cascades up the folder structure if necessary)
				// Each pass removes only folders that are empty at that moment, so passes repeat
				// until one deletes none.
				while (DeleteEmptyLibraryItemFolders() > 0)
				{
				}
			}

			return true;
		}

		private static int DeleteLibraryItem(long reportId)
		{
			using (var connection = new SqlConnection(Configurator.GetConnectionString("ApplicationModules")))
			{
				connection.Open();
				SqlTransaction transaction = connection.BeginTransaction();
				try
				{
					// Tags are removed first, inside the same transaction, so no tag row is left
					// pointing at an item removed by the next statement.
					using (var deleteTagsCommand = new SqlCommand(@"DELETE t FROM Library.ItemTags t WHERE t.ItemId IN (
							SELECT i.ItemId FROM Library.Items i
							WHERE i.ContentType = '4ED04155-602C-4BED-9FA5-EDB97C581EB8'
							AND i.ContentHref = '/reporter/?reportId=' + @reportId)", connection, transaction))
					{
						deleteTagsCommand.CommandType = System.Data.CommandType.Text;
						// The ID is sent as invariant-culture text because the query appends it to
						// the href prefix: for report 42 the matched ContentHref is
						// '/reporter/?reportId=42'.
						deleteTagsCommand.Parameters.AddWithValue("@reportId", reportId.ToString(CultureInfo.InvariantCulture));
						deleteTagsCommand.ExecuteNonQuery();
					}

					using (var deleteItemCommand = new SqlCommand(@"DELETE i FROM Library.Items i
							WHERE i.ContentType = '4ED04155-602C-4BED-9FA5-EDB97C581EB8'
							AND i.ContentHref = '/reporter/?reportId=' + @reportId", connection, transaction))
					{
						deleteItemCommand.CommandType = System.Data.CommandType.Text;
						deleteItemCommand.Parameters.AddWithValue("@reportId", reportId.ToString(CultureInfo.InvariantCulture));
						int itemsDeleted = deleteItemCommand.ExecuteNonQuery();
						
						// Commit is reached only after both deletes succeed; any exception goes to
						// the catch, which rolls back and rethrows.
						transaction.Commit();

						return itemsDeleted;
					}
				}
				catch
				{
					transaction.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// For a chain A &gt; B &gt; C of otherwise empty rows, the first call removes only C, the
		/// next B, the next A, and the fourth returns 0, ending the caller's loop.
		/// </summary>
		private static int DeleteEmptyLibraryItemFolders()
		{
			using (var connection = new SqlConnection(Configurator.GetConnectionString("ApplicationModules")))
			{
				connection.Open();
				SqlTransaction transaction = connection.BeginTransaction();
				int foldersDeleted;
				try
				{
					// Matches rows with ItemTypeId 1 and this content type that no Library.Items
					// row names as its ParentId; their tags go first, as in DeleteLibraryItem.
					using (var deleteTagsCommand = new SqlCommand(@"DELETE t FROM Library.ItemTags t WHERE t.ItemId IN (
							SELECT i1.ItemId FROM Library.Items i1
							WHERE i1.ContentType = '4ED04155-602C-4BED-9FA5-EDB97C581EB8'
							AND i1.ItemTypeId = 1
	                        AND NOT EXISTS (SELECT 1 FROM Library.Items i2 WHERE i1.ItemId = i2.ParentId))", connection, transaction))
					{
						deleteTagsCommand.CommandType = System.Data.CommandType.Text;
						deleteTagsCommand.ExecuteNonQuery();
					}

					using (var deleteItemCommand = new SqlCommand(@"DELETE i FROM Library.Items i
							WHERE i.ContentType = '4ED04155-602C-4BED-9FA5-EDB97C581EB8'
							AND i.ItemTypeId = 1
	                        AND NOT EXISTS (SELECT 1 FROM Library.Items i2 WHERE i.ItemId = i2.ParentId)", connection, transaction))
					{
						deleteItemCommand.CommandType = System.Data.CommandType.Text;
						// Only this item delete's row count is returned; tag rows removed above
						// are not counted.
						foldersDeleted = deleteItemCommand.ExecuteNonQuery();
					}

					transaction.Commit();
					return foldersDeleted;
				}
				catch
				{
					transaction.Rollback();
					throw;
				}
			}
		}
	}
}

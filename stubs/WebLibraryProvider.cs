// Stand-in for the web library's provider (Applications.Web.Library): moves an item of the library held in
// Library.db (stubs/Library.sql), found through the ApplicationModules connection string.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Framework.Web.Types.Authorization;
using Microsoft.Data.Sqlite;
using ValreNex.Utilities;

namespace Applications.Web.Library
{
    public class WebLibraryProvider
    {
        /// <summary>
        /// Moves the item at currentPath (names from the root) into the folder at newPath without its last
        /// name, under that last name; false when the item or that folder is missing.
        /// </summary>
        public bool MoveLibraryItem(WebUser user, string[] currentPath, string[] newPath)
        {
            using (var connection = new SqlConnection(Configurator.GetConnectionString("ApplicationModules")))
            {
                connection.Open();
                object itemId = FindItem(connection.Connection, currentPath);
                object parentId = FindItem(connection.Connection, newPath.Take(newPath.Length - 1));
                if (itemId == null || parentId == null)
                {
                    return false;
                }

                using (SqliteCommand command = connection.Connection.CreateCommand())
                {
                    command.CommandText = "UPDATE Library.Items SET ParentId = @parentId, Name = @name WHERE ItemId = @itemId";
                    command.Parameters.AddWithValue("@parentId", parentId);
                    command.Parameters.AddWithValue("@name", newPath[newPath.Length - 1]);
                    command.Parameters.AddWithValue("@itemId", itemId);
                    return command.ExecuteNonQuery() > 0;
                }
            }
        }

        /// <summary>
        /// Gets the ID of the item at the path, DBNull for the root, or null when it is missing.
        /// </summary>
        private static object FindItem(SqliteConnection connection, IEnumerable<string> path)
        {
            object itemId = DBNull.Value;
            foreach (string name in path)
            {
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT ItemId FROM Library.Items WHERE Name = @name AND ParentId IS @parentId";
                    command.Parameters.AddWithValue("@name", name);
                    command.Parameters.AddWithValue("@parentId", itemId);
                    itemId = command.ExecuteScalar();
                }
                if (itemId == null)
                {
                    return null;
                }
            }
            return itemId;
        }
    }
}

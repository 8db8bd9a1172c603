// Stand-in for System.Data.SqlClient: there is no SQL Server here, so the calls are handed on to SQLite
// (Microsoft.Data.Sqlite). The connection string's Data Source names a folder; each <Schema>.db in it is
// attached under its schema name. The T-SQL forms that SQLite spells otherwise are converted.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        private readonly string m_folder;

        public SqlConnection(string connectionString)
        {
            m_folder = (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["Data Source"];
        }

        internal SqliteConnection Connection { get; } = new SqliteConnection("Data Source=:memory:");

        public void Open()
        {
            Connection.Open();
            foreach (string database in Directory.GetFiles(m_folder, "*.db"))
            {
                using (SqliteCommand attach = Connection.CreateCommand())
                {
                    attach.CommandText = "ATTACH DATABASE @file AS \"" + Path.GetFileNameWithoutExtension(database) + "\"";
                    attach.Parameters.AddWithValue("@file", database);
                    attach.ExecuteNonQuery();
                }
            }
        }

        public SqlTransaction BeginTransaction()
        {
            return new SqlTransaction(Connection.BeginTransaction());
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public sealed class SqlTransaction
    {
        internal SqlTransaction(SqliteTransaction transaction)
        {
            Transaction = transaction;
        }

        internal SqliteTransaction Transaction { get; }

        public void Commit()
        {
            Transaction.Commit();
        }

        public void Rollback()
        {
            Transaction.Rollback();
        }
    }

    public sealed class SqlCommand : IDisposable
    {
        private readonly SqliteCommand m_command;

        public SqlCommand(string commandText, SqlConnection connection, SqlTransaction transaction)
        {
            m_command = new SqliteCommand(ToSqlite(commandText), connection.Connection, transaction.Transaction);
        }

        public CommandType CommandType
        {
            get { return m_command.CommandType; }
            set { m_command.CommandType = value; }
        }

        public SqliteParameterCollection Parameters
        {
            get { return m_command.Parameters; }
        }

        public int ExecuteNonQuery()
        {
            return m_command.ExecuteNonQuery();
        }

        public void Dispose()
        {
            m_command.Dispose();
        }

        /// <summary>
        /// "DELETE t FROM X t" becomes "DELETE FROM X AS t", and "'text' + value" becomes "'text' || value".
        /// </summary>
        private static string ToSqlite(string commandText)
        {
            string sql = Regex.Replace(commandText, @"\bDELETE\s+(\w+)\s+FROM\s+([\w.]+)\s+\1\b", "DELETE FROM $2 AS $1",
                RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"('(?:[^']|'')*')\s*\+", "$1 ||");
        }
    }
}

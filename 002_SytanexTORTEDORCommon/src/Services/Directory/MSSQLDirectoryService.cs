using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// A directory read from a Microsoft SQL Server table: the connection string names the server
    /// and database (the user name and password, when given, are added to it), the search filter
    /// the table, and the field mapping its columns.
    /// </summary>
    public class MSSQLDirectoryService : CachedDirectoryService
    {
        public string ConnectionString
        {
            get { return Settings.ConnectionString; }
            set { Settings.ConnectionString = value; }
        }

        public string UserName
        {
            get { return Settings.UserName; }
            set { Settings.UserName = value; }
        }

        public string Password
        {
            get { return Settings.Password; }
            set { Settings.Password = value; }
        }

        public string SearchFilter
        {
            get { return Settings.SearchFilter; }
            set { Settings.SearchFilter = value; }
        }

        public string FieldMapping
        {
            get { return Settings.FieldMapping; }
            set { Settings.FieldMapping = value; }
        }

        public override DirectorySourceTypes GetServiceType()
        {
            return DirectorySourceTypes.MSSQL;
        }

        /// <summary>
        /// Reads the table as a refresh does; false, with the server's message, when that fails.
        /// </summary>
        public bool CheckMSSQLConnection(ref string errorMessage)
        {
            try
            {
                ReadEntities();
                return true;
            }
            catch (Exception ex) when (ex is SqlException || ex is ArgumentException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        protected override List<DirectoryEntity> ReadEntities()
        {
            var builder = new SqlConnectionStringBuilder(ConnectionString);
            if (!string.IsNullOrEmpty(UserName))
                builder.UserID = UserName;
            if (!string.IsNullOrEmpty(Password))
                builder.Password = Password;
            var fields = MapFields(FieldMapping);
            using (var connection = new SqlConnection(builder.ConnectionString))
            using (var command = new SqlCommand(SelectQuery(fields, SearchFilter, new SqlCommandBuilder().QuoteIdentifier), connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    return ReadRows(reader, fields);
                }
            }
        }
    }
}

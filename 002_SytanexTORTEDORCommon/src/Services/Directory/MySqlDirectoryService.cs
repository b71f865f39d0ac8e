using System;
using System.Collections.Generic;
using MySqlConnector;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// A directory read from a MySQL or MariaDB table: the connection string names the server and
    /// database (the user name and password, when given, are added to it), the search filter the
    /// table, and the field mapping its columns.
    /// </summary>
    public class MySqlDirectoryService : CachedDirectoryService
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
            return DirectorySourceTypes.MySQL;
        }

        /// <summary>
        /// Reads the table as a refresh does; false, with the server's message, when that fails.
        /// </summary>
        public bool CheckMySqlConnection(ref string errorMessage)
        {
            try
            {
                ReadEntities();
                return true;
            }
            catch (Exception ex) when (ex is MySqlException || ex is ArgumentException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        protected override List<DirectoryEntity> ReadEntities()
        {
            var builder = new MySqlConnectionStringBuilder(ConnectionString);
            if (!string.IsNullOrEmpty(UserName))
                builder.UserID = UserName;
            if (!string.IsNullOrEmpty(Password))
                builder.Password = Password;
            var fields = MapFields(FieldMapping);
            using (var connection = new MySqlConnection(builder.ConnectionString))
            using (var command = new MySqlCommand(SelectQuery(fields, SearchFilter, new MySqlCommandBuilder().QuoteIdentifier), connection))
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

using System;
using System.Collections.Generic;
using System.Data.Common;
using Sytanex.TORTEDOR.Models.Entities.Directories;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// A directory read from a database table: the connection string names the server and database
    /// (the user name and password, when given, are added to it), the search filter the table, and
    /// the field mapping its columns.
    /// </summary>
    public abstract class SqlDirectoryService : ConnectedDirectoryService
    {
        /// <summary>The database's client.</summary>
        protected abstract DbProviderFactory Factory { get; }

        /// <summary>
        /// Reads the table as a refresh does; false, with the server's message, when that fails.
        /// </summary>
        protected bool CheckConnection(ref string errorMessage)
        {
            try
            {
                ReadEntities();
                return true;
            }
            catch (Exception ex) when (ex is DbException || ex is ArgumentException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        protected override List<DirectoryEntity> ReadEntities()
        {
            var builder = Factory.CreateConnectionStringBuilder();
            builder.ConnectionString = ConnectionString;
            if (!string.IsNullOrEmpty(UserName))
                builder["User ID"] = UserName;
            if (!string.IsNullOrEmpty(Password))
                builder["Password"] = Password;
            var fields = MapFields(FieldMapping);
            using (var connection = Factory.CreateConnection())
            using (var command = connection.CreateCommand())
            {
                connection.ConnectionString = builder.ConnectionString;
                command.CommandText = SelectQuery(fields, SearchFilter, Factory.CreateCommandBuilder().QuoteIdentifier);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    return ReadRows(reader, fields);
                }
            }
        }
    }
}

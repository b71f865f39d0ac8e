/*
 * Binds the shared SqlDirectoryService logic to SQL Server by supplying SqlClientFactory as the
 * provider factory.
 */
using System.Data.Common;
using System.Data.SqlClient;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// A directory read from a Microsoft SQL Server table.
    /// </summary>
    public class MSSQLDirectoryService : SqlDirectoryService
    {
        protected override DbProviderFactory Factory => SqlClientFactory.Instance;

        public override DirectorySourceTypes GetServiceType()
        {
            return DirectorySourceTypes.MSSQL;
        }

        /// <summary>
        /// A named wrapper over the base CheckConnection; errorMessage is passed by ref for the
        /// base to fill.
        /// </summary>
        public bool CheckMSSQLConnection(ref string errorMessage)
        {
            return CheckConnection(ref errorMessage);
        }
    }
}

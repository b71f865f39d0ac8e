/*
 * Binds the shared SqlDirectoryService logic to MySQL through the MySqlConnector provider factory.
 */
using System.Data.Common;
using MySqlConnector;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// A directory read from a MySQL or MariaDB table.
    /// </summary>
    public class MySqlDirectoryService : SqlDirectoryService
    {
        protected override DbProviderFactory Factory => MySqlConnectorFactory.Instance;

        public override DirectorySourceTypes GetServiceType()
        {
            return DirectorySourceTypes.MySQL;
        }

        /// <summary>
        /// A named wrapper over the base CheckConnection; errorMessage is passed by ref for the
        /// base to fill.
        /// </summary>
        public bool CheckMySqlConnection(ref string errorMessage)
        {
            return CheckConnection(ref errorMessage);
        }
    }
}

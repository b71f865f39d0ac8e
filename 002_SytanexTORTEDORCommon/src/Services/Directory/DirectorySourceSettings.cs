using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// What the profile stores of its directory source: the kind of source and the settings the
    /// source of that kind is built from.
    /// </summary>
    public class DirectorySourceSettings
    {
        public DirectorySourceTypes SourceType { get; set; }

        /// <summary>
        /// The file of a CSV source.
        /// </summary>
        public string CSVFilePath { get; set; }

        /// <summary>
        /// The address of a remote CSV source.
        /// </summary>
        public string DirectoryUrl { get; set; }

        public string UDSDirectoryUrl { get; set; }

        /// <summary>
        /// The LDAP authentication type (the Tag of the chosen item); null when none was stored.
        /// </summary>
        public int? AuthenticationType { get; set; }

        /// <summary>
        /// The connection string of an LDAP, MySQL or MS SQL source; the four below belong to
        /// those sources too.
        /// </summary>
        public string ConnectionString { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string SearchFilter { get; set; }

        public string FieldMapping { get; set; }

        public DirectorySourceSettings Copy()
        {
            return (DirectorySourceSettings)MemberwiseClone();
        }
    }
}

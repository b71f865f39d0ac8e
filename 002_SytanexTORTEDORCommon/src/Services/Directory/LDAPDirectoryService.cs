using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.InteropServices;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// A directory read over LDAP: the entries that the search filter finds under the connection
    /// string (an LDAP path such as LDAP://host/DC=example,DC=com), signed in with the user name
    /// and password (none: the Windows account) and the authentication type (0 none, 1 secure).
    /// The field mapping names their attributes.
    /// </summary>
    public class LDAPDirectoryService : ConnectedDirectoryService
    {
        private const int PageSize = 1000;

        public int? AuthenticationType
        {
            get { return Settings.AuthenticationType; }
            set { Settings.AuthenticationType = value; }
        }

        public override DirectorySourceTypes GetServiceType()
        {
            return DirectorySourceTypes.LDAP;
        }

        /// <summary>
        /// Signs in and searches for one entry; false, with the server's message, when that fails.
        /// </summary>
        public bool CheckLDAPConnection(ref string errorMessage)
        {
            try
            {
                using (var root = Connect())
                using (var searcher = new DirectorySearcher(root, SearchFilter))
                {
                    searcher.FindOne();
                }
                return true;
            }
            catch (Exception ex) when (ex is COMException || ex is ArgumentException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        protected override List<DirectoryEntity> ReadEntities()
        {
            var fields = MapFields(FieldMapping);
            var entities = new List<DirectoryEntity>();
            using (var root = Connect())
            using (var searcher = new DirectorySearcher(root, SearchFilter, fields.Select(f => f.Value).ToArray()) { PageSize = PageSize })
            using (var results = searcher.FindAll())
            {
                foreach (SearchResult result in results)
                {
                    var entity = new DirectoryEntity();
                    foreach (var field in fields)
                    {
                        var values = result.Properties[field.Value];
                        SetValue(entity, field.Key, values.Count > 0 ? values[0].ToString() : null);
                    }
                    entities.Add(entity);
                }
            }
            return entities;
        }

        private DirectoryEntry Connect()
        {
            return new DirectoryEntry(ConnectionString,
                string.IsNullOrEmpty(UserName) ? null : UserName,
                string.IsNullOrEmpty(Password) ? null : Password,
                (AuthenticationTypes)(AuthenticationType ?? (int)AuthenticationTypes.Secure));
        }
    }
}

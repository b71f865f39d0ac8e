/*
 * Holds the LDAP and SQL directory source fields edited on the options page, raising
 * PropertyChanged for each so bindings refresh. Each Validate method clears its own error
 * dictionary and then refills it, so an empty dictionary after the call means the section passed.
 * The messages come from LanguageService.Current, which must already be initialised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Collections.Options
{
    /// <summary>
    /// The fields of the LDAP and SQL sources on the directory source page, and the checks made
    /// before a connection is tried: the errors of a section, keyed by the field they concern.
    /// </summary>
    public class DirectorySourceDataContext : INotifyPropertyChanged
    {
        private const string LdapPathPrefix = "LDAP://";
        /// <summary>
        /// This is only a sample path, inserted into the bad-format message; nothing is checked
        /// against it.
        /// </summary>
        private const string LdapPathFormat = "LDAP://host/DC=example,DC=com";

        private int _ldapAuthenticationType;
        private string _ldapConnectionString;
        private string _ldapUserName;
        private string _ldapSearchFilter;
        private string _ldapFieldMapping;
        private string _mySqlConnectionString;
        private string _mySqlUserName;
        private string _mySqlSearchFilter;
        private string _mySqlFieldMapping;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 0 none, 1 secure.
        /// </summary>
        public int LdapAuthenticationType
        {
            get { return _ldapAuthenticationType; }
            set
            {
                _ldapAuthenticationType = value;
                OnPropertyChanged(nameof(LdapAuthenticationType));
            }
        }

        public string LDAPConnectionString
        {
            get { return _ldapConnectionString; }
            set
            {
                _ldapConnectionString = value;
                OnPropertyChanged(nameof(LDAPConnectionString));
            }
        }

        public string LDAPUserName
        {
            get { return _ldapUserName; }
            set
            {
                _ldapUserName = value;
                OnPropertyChanged(nameof(LDAPUserName));
            }
        }

        public string LDAPPassword { get; set; }

        public string LDAPSearchFilter
        {
            get { return _ldapSearchFilter; }
            set
            {
                _ldapSearchFilter = value;
                OnPropertyChanged(nameof(LDAPSearchFilter));
            }
        }

        public string LDAPFieldMapping
        {
            get { return _ldapFieldMapping; }
            set
            {
                _ldapFieldMapping = value;
                OnPropertyChanged(nameof(LDAPFieldMapping));
            }
        }

        public string MySqlConnectionString
        {
            get { return _mySqlConnectionString; }
            set
            {
                _mySqlConnectionString = value;
                OnPropertyChanged(nameof(MySqlConnectionString));
            }
        }

        public string MySqlUserName
        {
            get { return _mySqlUserName; }
            set
            {
                _mySqlUserName = value;
                OnPropertyChanged(nameof(MySqlUserName));
            }
        }

        public string MySqlPassword { get; set; }

        public string MySqlSearchFilter
        {
            get { return _mySqlSearchFilter; }
            set
            {
                _mySqlSearchFilter = value;
                OnPropertyChanged(nameof(MySqlSearchFilter));
            }
        }

        public string MySqlFieldMapping
        {
            get { return _mySqlFieldMapping; }
            set
            {
                _mySqlFieldMapping = value;
                OnPropertyChanged(nameof(MySqlFieldMapping));
            }
        }

        /// <summary>
        /// Keys come from nameof, so a view can find a field's error by its property name. The
        /// dictionaries are created once and only cleared, never replaced.
        /// </summary>
        public Dictionary<string, string> LDAPVAlidationErrors { get; } = new Dictionary<string, string>();

        public Dictionary<string, string> MySqlVAlidationErrors { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The LDAP connection string is required and must be an LDAP path.
        /// </summary>
        public void ValidateLPDASection()
        {
            LDAPVAlidationErrors.Clear();
            if (string.IsNullOrWhiteSpace(LDAPConnectionString))
                LDAPVAlidationErrors[nameof(LDAPConnectionString)] = LanguageService.Current.DirectorySourceLDAPValidateNoConnectionString;
            else if (!LDAPConnectionString.Trim().StartsWith(LdapPathPrefix, StringComparison.OrdinalIgnoreCase))
                LDAPVAlidationErrors[nameof(LDAPConnectionString)] = string.Format(LanguageService.Current.DirectorySourceLDAPValidateBadConnectionStringFormat, LdapPathFormat);
        }

        /// <summary>
        /// The SQL connection string must be a list of key=value pairs.
        /// </summary>
        public void ValidateMySqlSection()
        {
            MySqlVAlidationErrors.Clear();
            try
            {
                // Only the parse matters; the builder is discarded. A segment without an equals
                // sign, such as "Server=db;Database", throws ArgumentException, and its message
                // becomes the error. Unknown keys or an unreachable server are not caught here.
                new DbConnectionStringBuilder { ConnectionString = MySqlConnectionString };
            }
            catch (ArgumentException ex)
            {
                MySqlVAlidationErrors[nameof(MySqlConnectionString)] = ex.Message;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Common.Helpers;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// The base of the directory services: each reads its source into a cache that the searches
    /// run on. While refreshing runs, the source is read again every DirectoryRefreshInterval
    /// minutes of the application settings, and RefreshDirectoryDone is raised on the
    /// synchronization context of the thread that called StartRefreshing (the UI thread in the
    /// program).
    /// </summary>
    public abstract class CachedDirectoryService : IDirectoryService
    {
        /// <summary>
        /// The properties that the fields of an LDAP or SQL field mapping (names separated by
        /// commas; an empty one is skipped) fill, in this order.
        /// </summary>
        private static readonly string[] MappedProperties =
        {
            "FirstName", "LastName", "PhoneNBR", "Mail", "Department", "Title", "MobileNBR", "HomeNBR", "ManagerId", "PartitionName"
        };

        private readonly object _lock = new object();
        private List<DirectoryEntity> _entities = new List<DirectoryEntity>();
        private Timer _timer;
        private SynchronizationContext _context;

        protected CachedDirectoryService()
        {
            Settings = new DirectorySourceSettings { SourceType = GetServiceType() };
        }

        public DirectorySourceSettings Settings { get; private set; }

        /// <summary>
        /// The user search of a UDS source.
        /// </summary>
        public string UDSDirectoryUrl
        {
            get { return Settings.UDSDirectoryUrl; }
            set { Settings.UDSDirectoryUrl = value; }
        }

        public bool IsRefreshed { get; private set; }

        private List<DirectoryEntity> Entities
        {
            get
            {
                lock (_lock)
                {
                    return _entities;
                }
            }
        }

        /// <summary>
        /// The service of the kind the settings name, built from them; a kind that no service
        /// reads gets the call manager's directory.
        /// </summary>
        public static CachedDirectoryService FromSettings(DirectorySourceSettings settings)
        {
            CachedDirectoryService service;
            switch (settings.SourceType)
            {
                case DirectorySourceTypes.CSV:
                    service = new CSVDirectoryService();
                    break;
                case DirectorySourceTypes.Remote:
                    service = new RemotedCSVDirectoryService();
                    break;
                case DirectorySourceTypes.LDAP:
                    service = new LDAPDirectoryService();
                    break;
                case DirectorySourceTypes.MySQL:
                    service = new MySqlDirectoryService();
                    break;
                case DirectorySourceTypes.MSSQL:
                    service = new MSSQLDirectoryService();
                    break;
                case DirectorySourceTypes.UDS:
                    service = new UDSDirectoryService();
                    break;
                case DirectorySourceTypes.ExchangeDirectory:
                    service = new ExchangeDirectoryService();
                    break;
                default:
                    service = new CUCMDirectoryService();
                    break;
            }
            service.Settings = settings;
            return service;
        }

        public abstract DirectorySourceTypes GetServiceType();

        public CachedDirectoryService CopyService()
        {
            return FromSettings(Settings.Copy());
        }

        public void Refresh()
        {
            var entities = ReadEntities();
            lock (_lock)
            {
                _entities = entities;
            }
            IsRefreshed = true;
            RaiseRefreshDone();
        }

        public void StartRefreshing()
        {
            StopRefreshing();
            _context = SynchronizationContext.Current;
            var interval = TimeSpan.FromMinutes(ApplicationConfigurationService.Current.DirectoryRefreshInterval);
            _timer = new Timer(state => RefreshLogged(), null, TimeSpan.Zero, interval);
        }

        public void StopRefreshing()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public List<DirectoryEntity> Search(string text, string department)
        {
            var digits = Digits(text);
            return Entities
                .Where(e => string.IsNullOrEmpty(department) || string.Equals(e.Department, department, StringComparison.OrdinalIgnoreCase))
                .Where(e => string.IsNullOrEmpty(text)
                    || FullName(e).IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0
                    || digits.Length > 0 && Numbers(e).Any(n => Digits(n).Contains(digits)))
                .ToList();
        }

        public List<string> GetDepartments()
        {
            return Entities.Select(e => e.Department)
                .Where(d => !string.IsNullOrEmpty(d))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(d => d, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public List<DirectoryEntity> GetMatchEntities(string number)
        {
            return GetMatchEntities(null, number, null, null);
        }

        public List<DirectoryEntity> GetMatchEntities(string name, string number)
        {
            return GetMatchEntities(name, number, null, null);
        }

        /// <summary>
        /// A name matches the first and last name together, a number any number of the contact
        /// (digits only), department and e-mail address as they are; case is ignored.
        /// </summary>
        public List<DirectoryEntity> GetMatchEntities(string name, string number, string department, string email)
        {
            var digits = Digits(number);
            return Entities
                .Where(e => string.IsNullOrEmpty(name) || string.Equals(FullName(e), name.Trim(), StringComparison.OrdinalIgnoreCase))
                .Where(e => string.IsNullOrEmpty(number) || digits.Length > 0 && Numbers(e).Any(n => Digits(n) == digits))
                .Where(e => string.IsNullOrEmpty(department) || string.Equals(e.Department, department, StringComparison.OrdinalIgnoreCase))
                .Where(e => string.IsNullOrEmpty(email) || string.Equals(e.Mail, email, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        /// <summary>
        /// Reads every contact of the source.
        /// </summary>
        protected abstract List<DirectoryEntity> ReadEntities();

        /// <summary>
        /// The properties an LDAP or SQL field mapping fills, each with the field it is read from.
        /// </summary>
        protected static List<KeyValuePair<string, string>> MapFields(string fieldMapping)
        {
            return (fieldMapping ?? string.Empty).Split(',')
                .Select(f => f.Trim())
                .Take(MappedProperties.Length)
                .Select((field, i) => new KeyValuePair<string, string>(MappedProperties[i], field))
                .Where(p => p.Value.Length > 0)
                .ToList();
        }

        /// <summary>
        /// The query of an SQL source: the mapped columns of the table, named as the quote
        /// function of its database writes identifiers.
        /// </summary>
        protected static string SelectQuery(List<KeyValuePair<string, string>> fields, string table, Func<string, string> quote)
        {
            return "SELECT " + string.Join(", ", fields.Select(f => quote(f.Value))) + " FROM " + quote(table);
        }

        /// <summary>
        /// A contact of each row, its columns in the order of the fields.
        /// </summary>
        protected static List<DirectoryEntity> ReadRows(IDataReader reader, List<KeyValuePair<string, string>> fields)
        {
            var entities = new List<DirectoryEntity>();
            while (reader.Read())
            {
                var entity = new DirectoryEntity();
                for (var i = 0; i < fields.Count; i++)
                {
                    SetValue(entity, fields[i].Key, reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                }
                entities.Add(entity);
            }
            return entities;
        }

        protected static void SetValue(DirectoryEntity entity, string propertyName, string value)
        {
            typeof(DirectoryEntity).GetProperty(propertyName).SetValue(entity, value, null);
        }

        private void RefreshLogged()
        {
            try
            {
                Refresh();
            }
            catch (Exception ex)
            {
                // A source that cannot be read keeps the contacts it gave last; the directory
                // counts as read all the same.
                Logger.Log("The " + GetServiceType() + " directory could not be read", Logger.LEVEL.ERROR, ex);
                RaiseRefreshDone();
            }
        }

        private void RaiseRefreshDone()
        {
            _context.PostOrRun(() =>
            {
                try
                {
                    EventManager.RaiseRefreshDirectoryDone(this);
                }
                catch (Exception ex)
                {
                    Logger.Log("Handling the read " + GetServiceType() + " directory failed", Logger.LEVEL.ERROR, ex);
                }
            });
        }

        private static string FullName(DirectoryEntity entity)
        {
            return (entity.FirstName + " " + entity.LastName).Trim();
        }

        private static IEnumerable<string> Numbers(DirectoryEntity entity)
        {
            return new[] { entity.PhoneNBR, entity.MobileNBR, entity.HomeNBR }.Where(n => !string.IsNullOrEmpty(n));
        }

        private static string Digits(string text)
        {
            return Regex.Replace(text ?? string.Empty, "[^0-9]", string.Empty);
        }
    }
}

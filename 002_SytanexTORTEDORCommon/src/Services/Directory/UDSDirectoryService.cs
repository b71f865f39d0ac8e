using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// The call manager's users, read from its User Data Service: UDSDirectoryUrl is the user
    /// search (https://host:8443/cucm-uds/users), whose answer lists a user element for each.
    /// </summary>
    public class UDSDirectoryService : CachedDirectoryService
    {
        /// <summary>
        /// The fields of a UDS user and the properties they fill.
        /// </summary>
        private static readonly Dictionary<string, string> Fields = new Dictionary<string, string>
        {
            { "firstName", "FirstName" },
            { "lastName", "LastName" },
            { "title", "Title" },
            { "department", "Department" },
            { "email", "Mail" },
            { "phoneNumber", "PhoneNBR" },
            { "mobileNumber", "MobileNBR" },
            { "homeNumber", "HomeNBR" },
            { "manager", "ManagerId" }
        };

        public override DirectorySourceTypes GetServiceType()
        {
            return DirectorySourceTypes.UDS;
        }

        protected override List<DirectoryEntity> ReadEntities()
        {
            return XDocument.Load(UDSDirectoryUrl).Root.Elements("user").Select(user =>
            {
                var entity = new DirectoryEntity();
                foreach (var field in Fields)
                {
                    SetValue(entity, field.Value, (string)user.Element(field.Key));
                }
                return entity;
            }).ToList();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// The call manager's end users, listed over AXL with the profile's AXL address and account;
    /// the partition is that of a user's primary extension.
    /// </summary>
    public class CUCMDirectoryService : CachedDirectoryService
    {
        /// <summary>
        /// The fields of an AXL user and the properties they fill.
        /// </summary>
        private static readonly Dictionary<string, string> Fields = new Dictionary<string, string>
        {
            { "firstName", "FirstName" },
            { "lastName", "LastName" },
            { "title", "Title" },
            { "department", "Department" },
            { "mailid", "Mail" },
            { "telephoneNumber", "PhoneNBR" },
            { "mobileNumber", "MobileNBR" },
            { "homeNumber", "HomeNBR" },
            { "manager", "ManagerId" }
        };

        public override DirectorySourceTypes GetServiceType()
        {
            return DirectorySourceTypes.CUCM;
        }

        protected override List<DirectoryEntity> ReadEntities()
        {
            var request = AxlService.NewRequest("listUser",
                new XElement("searchCriteria", new XElement("lastName", "%")),
                new XElement("returnedTags", Fields.Keys.Select(f => new XElement(f)), new XElement("primaryExtension")));
            return AxlService.Instance.Request(request).Elements("user").Select(user =>
            {
                var entity = new DirectoryEntity { PartitionName = (string)user.Element("primaryExtension")?.Element("routePartitionName") };
                foreach (var field in Fields)
                {
                    SetValue(entity, field.Value, (string)user.Element(field.Key));
                }
                return entity;
            }).ToList();
        }
    }
}

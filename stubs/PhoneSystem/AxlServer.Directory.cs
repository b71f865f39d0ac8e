// Stand-in for the call manager's directory of end users (see AxlServer.cs for the server), from
// the user elements of AxlData.xml that have a lastName:
//   AXL listUser searchCriteria/(firstName|lastName|userid), returnedTags/*
//       user* whose fields match every criterion given ("%" any text, "_" any character, case
//       ignored), with the returned tags asked for: userid, the user's attributes of those
//       names (firstName, lastName, telephoneNumber, mailid, ...), and primaryExtension
//       (pattern, routePartitionName: the user's first line).
//   GET /cucm-uds/users  the User Data Service's user search, without sign-in: users (totalCount)
//       holding a user for each: userName, firstName, lastName, displayName, phoneNumber,
//       homeNumber, mobileNumber, email, department, manager, title.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PhoneSystem
{
    public partial class AxlServer
    {
        private const string UdsUsersPath = "/cucm-uds/users";

        private object ListUser(XElement call)
        {
            var criteria = call.Elements("searchCriteria").Elements().ToList();
            var tags = call.Elements("returnedTags").Elements().Select(t => t.Name.LocalName).ToList();
            return EndUsers()
                .Where(u => criteria.All(c => Regex.IsMatch(Field(u, c.Name.LocalName) ?? string.Empty, Like(c.Value), RegexOptions.IgnoreCase)))
                .Select(u => new XElement("user", tags.Select(tag => tag == "primaryExtension"
                    ? new XElement(tag, u.Elements("line").Take(1).Select(Dirn))
                    : new XElement(tag, Field(u, tag)))));
        }

        private byte[] UdsUsers()
        {
            var users = EndUsers().ToList();
            var answer = new XElement("users", new XAttribute("totalCount", users.Count), users.Select(u => new XElement("user",
                new XElement("userName", Field(u, "userid")),
                new XElement("firstName", Field(u, "firstName")),
                new XElement("lastName", Field(u, "lastName")),
                new XElement("displayName", (Field(u, "firstName") + " " + Field(u, "lastName")).Trim()),
                new XElement("phoneNumber", Field(u, "telephoneNumber")),
                new XElement("homeNumber", Field(u, "homeNumber")),
                new XElement("mobileNumber", Field(u, "mobileNumber")),
                new XElement("email", Field(u, "mailid")),
                new XElement("department", Field(u, "department")),
                new XElement("manager", Field(u, "manager")),
                new XElement("title", Field(u, "title")))));
            return Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting));
        }

        private IEnumerable<XElement> EndUsers()
        {
            return Data.Elements("user").Where(u => u.Attribute("lastName") != null);
        }

        /// <summary>
        /// A field of a user as AXL names it: userid is the id attribute, the others the
        /// attributes of their names.
        /// </summary>
        private static string Field(XElement user, string name)
        {
            return (string)user.Attribute(name == "userid" ? "id" : name);
        }

        /// <summary>
        /// The pattern of an AXL search criterion ("%" any text, "_" any character).
        /// </summary>
        private static string Like(string criterion)
        {
            return "^" + Regex.Escape(criterion).Replace("%", ".*").Replace("_", ".") + "$";
        }
    }
}

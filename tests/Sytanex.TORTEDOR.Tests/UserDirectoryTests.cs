/*
 * Checks that the UDS and CUCM directory services, once refreshed, return the expected users,
 * fields and departments from the data that AxlStandIn serves.
 */
using System.Linq;
using Sytanex.TORTEDOR.Services.Directory;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The call manager's users as the UDS and CUCM directory sources read them from the
    /// phone-system stand-in (see AxlStandIn).
    /// </summary>
    [Collection("LocalData")]
    public class UserDirectoryTests : AxlStandIn
    {
        [Fact]
        public void TheUdsSourceReadsTheUsersOfTheUserSearch()
        {
            // Both tests call Refresh before any query.
            var service = new UDSDirectoryService { UDSDirectoryUrl = "http://" + _address + "/cucm-uds/users" };
            service.Refresh();

            var ann = service.Search("ann", null).Single();
            // Packing five fields into one array checks them all, in order, with a single
            // assertion.
            Assert.Equal(new[] { "Lee", "1002", "+491701110002", "ann.lee@example.com", "Sales" }, new[] { ann.LastName, ann.PhoneNBR, ann.MobileNBR, ann.Mail, ann.Department });
            // Departments are expected in alphabetical order, each listed once.
            Assert.Equal(new[] { "Reception", "Sales", "Service" }, service.GetDepartments());
        }

        [Fact]
        public void TheCucmSourceListsTheEndUsersOverAxl()
        {
            var service = new CUCMDirectoryService();
            service.Refresh();

            // A search with both arguments null is expected to return every user in the source's
            // order, which is not alphabetical.
            Assert.Equal(new[] { "Olga", "Ann", "Bert" }, service.Search(null, null).Select(u => u.FirstName));
            // Single fails unless exactly one entry matches this name and spaced number.
            var bert = service.GetMatchEntities("Bert Roe", "+49 30 556003").Single();
            Assert.Equal(new[] { "Technician", "operator", "Internal" }, new[] { bert.Title, bert.ManagerId, bert.PartitionName });
        }
    }
}

using System.Xml.Linq;
using Sytanex.TORTEDOR.Services.Profiles;

namespace Sytanex.TORTEDOR.Services.Authentication
{
    /// <summary>
    /// Signs a console that the management server does not manage in on the call manager.
    /// </summary>
    public static class AuthUserService
    {
        /// <summary>
        /// Whether the call manager takes the user's password, asked over AXL (doAuthenticateUser)
        /// at the profile's AXL address and account. Throws AXLException when AXL cannot be used.
        /// </summary>
        public static bool AuthenticateUser(Profile profile, string username, string password)
        {
            var request = AxlService.NewRequest("doAuthenticateUser", new XElement("userid", username), new XElement("password", password));
            var answer = AxlService.Instance.Request(profile.AxlPrimaryUrl, profile.AxlUserName, profile.AxlPassword, request);
            return (bool?)answer.Element("userAuthenticated") == true;
        }
    }
}

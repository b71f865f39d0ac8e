using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;

namespace Sytanex.TORTEDOR.Services.Devices
{
    /// <summary>
    /// Finds over AXL the devices that carry a line. The arguments are the AXL address to ask and
    /// the line's number; a number the call manager does not know gives an empty list.
    /// </summary>
    public class DeviceInfoService
    {
        private DeviceInfoService()
        {
        }

        public static DeviceInfoService Current { get; } = new DeviceInfoService();

        /// <summary>
        /// Asks with the AXL account of the given profile.
        /// </summary>
        public List<string> GetDevicesForLine(Profile profile, string[] args)
        {
            var request = AxlService.NewRequest("listLine", new XElement("searchCriteria", new XElement("pattern", args[1])));
            var lines = AxlService.Instance.Request(args[0], profile.AxlUserName, profile.AxlPassword, request).Elements("line");
            return lines.SelectMany(l => l.Elements("associatedDevices").Elements("device"))
                .Select(d => (string)d)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Asks with the AXL account of the profile in use.
        /// </summary>
        public List<string> GetDevicesForLine(string[] args)
        {
            return GetDevicesForLine(ProfileConfigurationService.Current.Profile, args);
        }
    }
}

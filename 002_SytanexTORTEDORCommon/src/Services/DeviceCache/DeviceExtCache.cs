using System.Linq;
using System.Xml.Linq;
using AXLAPI;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.DeviceCache
{
    /// <summary>
    /// Keeps the lines (extensions) of the monitored device in the profile, as the call manager has
    /// them over AXL. A line the profile had already keeps the label, silence and colour the
    /// operator gave it. When the call manager cannot be asked, the lines stay as they were.
    /// </summary>
    public class DeviceExtCache
    {
        private bool _isInitialized;

        private DeviceExtCache()
        {
        }

        public static DeviceExtCache Current { get; } = new DeviceExtCache();

        /// <summary>
        /// Reads the lines, unless they were read since the last ResetInitialization.
        /// </summary>
        public void Init()
        {
            if (!_isInitialized)
                _isInitialized = Load();
        }

        public void ResetInitialization()
        {
            _isInitialized = false;
        }

        /// <summary>
        /// Reads the lines again. The argument is not used; it is a timer callback's state.
        /// </summary>
        public void Refresh(object state)
        {
            Load();
        }

        private static bool Load()
        {
            var profile = ProfileConfigurationService.Current.Profile;
            if (string.IsNullOrEmpty(profile.MonitoredDevice))
                return false;
            XElement phone;
            try
            {
                phone = AxlService.Instance.Request(AxlService.NewRequest("getPhone", new XElement("name", profile.MonitoredDevice))).Element("phone");
            }
            catch (AXLException ex)
            {
                Logger.Log("DeviceExtCache.Load : the lines of " + profile.MonitoredDevice + " could not be read: " + ex.Message, Logger.LEVEL.ERROR);
                return false;
            }
            var known = profile.MonitoredDev.Lines;
            var lines = phone.Elements("lines").Elements("line").Select(l => new Line
            {
                Number = (string)l.Element("dirn").Element("pattern"),
                Partition = new Partition((string)l.Element("dirn").Element("routePartitionName"), null, null),
                E164Number = (string)l.Element("e164Number"),
                TkPatternUsage = (string)l.Element("usage"),
                MAC = profile.MonitoredDevice,
                Label = (string)l.Element("label")
            }).ToList();
            foreach (var line in lines)
            {
                var old = known.FirstOrDefault(k => k.Number == line.Number && Partition.IsEquals(k.Partition, line.Partition, true));
                if (old == null)
                    continue;
                line.Label = old.Label;
                line.IsSilenced = old.IsSilenced;
                line.LineColor = old.LineColor;
            }
            profile.MonitoredDev.Lines = lines;
            return true;
        }
    }
}

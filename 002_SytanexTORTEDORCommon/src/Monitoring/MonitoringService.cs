using System.Collections.Generic;
using System.Linq;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Services.Endpoint;

namespace Sytanex.TORTEDOR.Monitoring
{
    /// <summary>
    /// The lines the JTAPI helper monitors for the console (the monitored points), whose number
    /// EndpointCount shows.
    /// </summary>
    public static class MonitoringService
    {
        private static readonly List<Line> MonitoredPoints = new List<Line>();

        /// <summary>
        /// Whether at least one line is monitored.
        /// </summary>
        public static bool IsContainsLine
        {
            get
            {
                lock (MonitoredPoints)
                    return MonitoredPoints.Count > 0;
            }
        }

        /// <summary>
        /// Tells the helper to stop monitoring every line and forgets them.
        /// </summary>
        public static void StopMonitoringLines()
        {
            foreach (var line in GetMonitoredPoints())
                CUCMCommandManager.StopMonitoringLine(line.MAC, line.Number, line.PartitionName);
            ClearMonitoredPoints();
        }

        /// <summary>
        /// Forgets the monitored lines without telling the helper.
        /// </summary>
        public static void ClearMonitoredPoints()
        {
            lock (MonitoredPoints)
            {
                MonitoredPoints.Clear();
                EndpointCount.Current.Count = 0;
            }
        }

        /// <summary>
        /// Tells the helper to monitor the lines and keeps them.
        /// </summary>
        internal static void StartMonitoringLines(IEnumerable<Line> lines)
        {
            foreach (var line in lines)
            {
                lock (MonitoredPoints)
                {
                    if (!MonitoredPoints.Contains(line))
                        MonitoredPoints.Add(line);
                    EndpointCount.Current.Count = MonitoredPoints.Count;
                }
                CUCMCommandManager.MonitorLine(line.MAC, line.Number, line.PartitionName);
            }
        }

        /// <summary>
        /// The helper refused to monitor the line: it is no longer kept nor counted.
        /// </summary>
        internal static void Refused(string mac, string number, string partition)
        {
            lock (MonitoredPoints)
            {
                MonitoredPoints.RemoveAll(l => l.MAC == mac && l.Number == number && l.PartitionName == partition);
                EndpointCount.Current.Count = MonitoredPoints.Count;
            }
        }

        internal static List<Line> GetMonitoredPoints()
        {
            lock (MonitoredPoints)
                return MonitoredPoints.ToList();
        }
    }
}

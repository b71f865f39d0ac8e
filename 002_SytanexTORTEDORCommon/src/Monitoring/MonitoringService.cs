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
        /// The helper refused to monitor the line. With its provider in service the line is not
        /// there: it is no longer kept nor counted. Without, no line is monitored: the line is kept,
        /// to be asked for again on the next link to the helper.
        /// </summary>
        internal static void Refused(string mac, string number, string partition, bool providerInService)
        {
            lock (MonitoredPoints)
            {
                if (providerInService)
                    MonitoredPoints.RemoveAll(l => l.MAC == mac && l.Number == number && l.PartitionName == partition);
                EndpointCount.Current.Count = providerInService ? MonitoredPoints.Count : 0;
            }
        }

        internal static List<Line> GetMonitoredPoints()
        {
            lock (MonitoredPoints)
                return MonitoredPoints.ToList();
        }
    }
}

/*
 * Fetches the management server's speed-dial tabs through ServerService, keeps them in Tabs and
 * merges them into the speed dials that SpeedDialService stores. ReadTab turns each Tab element of
 * the answer into a ServerSpeedDialTab. GetAllSpeedDialsFromServer then maps these into
 * SpeedDialTab entities for saving. DeleteSpeedDialFromServer removes a tab on the server and then
 * from Tabs. Both methods catch and log only HttpRequestException; other exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.SpeedDial;

namespace Sytanex.TORTEDOR.Services.Server.SpeedDialManager
{
    /// <summary>
    /// The speed-dial tabs of the management server (api/speeddials), for the operator signed in.
    /// </summary>
    public class SpeedDialManager
    {
        private SpeedDialManager()
        {
        }

        public static SpeedDialManager Instance { get; } = new SpeedDialManager();

        /// <summary>The server's tabs as read last; empty until then.</summary>
        public List<ServerSpeedDialTab> Tabs { get; private set; } = new List<ServerSpeedDialTab>();

        /// <summary>
        /// Reads the server's tabs into Tabs and puts them in the stored speed dials in place of
        /// the server tabs stored before (local tabs stay); a failure is logged and keeps them.
        /// </summary>
        public async Task GetAllSpeedDialsFromServer()
        {
            try
            {
                var root = await ServerService.Instance.RequestAsync(HttpMethod.Get, "api/speeddials").ConfigureAwait(false);
                // Tabs is replaced as a whole, not merged; if the request throws, the previous
                // Tabs stay.
                Tabs = root.Elements("Tab").Select(ReadTab).ToList();
                var stored = SpeedDialService.LoadSpeedDials();
                // Null means the stored file could not be read, so saving is skipped rather than
                // writing over it; Tabs is still updated.
                if (stored != null)
                {
                    // The speed dial's name fills both of the first two constructor arguments, and
                    // the tab's title is passed as well.
                    var fromServer = Tabs.Select(t => new SpeedDialTab
                    {
                        Title = t.Title,
                        Id = t.Id,
                        Owner = t.Owner,
                        SpeedDials = new ObservableCollection<Models.Entities.SpeedDial>(t.SpeedDials.Select(s =>
                            new Models.Entities.SpeedDial(s.Name, s.Name, s.Number, t.Title, new Partition(s.Partition, null, null)) { Email = s.Email, Department = s.Department }))
                    });
                    // Stored tabs with a null or empty Id count as local and come first. Example:
                    // stored [A (no Id), B (Id 5)] and server [C (Id 7)] are saved as [A, C], so B
                    // is dropped.
                    SpeedDialService.SaveSpeedDials(new SpeedDials { SpeedDialTabs = stored.SpeedDialTabs.Where(t => string.IsNullOrEmpty(t.Id)).Concat(fromServer).ToArray() });
                }
            }
            catch (HttpRequestException ex)
            {
                Logger.Log("Speed dials could not be read from the management server: " + ex.Message, Logger.LEVEL.ERROR);
            }
        }

        /// <summary>Deletes the tab on the server; a failure is logged.</summary>
        public async Task DeleteSpeedDialFromServer(string id)
        {
            try
            {
                // Escaping keeps the id a single path segment, so "a/b" is sent as "a%2Fb".
                await ServerService.Instance.RequestAsync(HttpMethod.Delete, "api/speeddials/" + Uri.EscapeDataString(id)).ConfigureAwait(false);
                // Tabs changes only after the server accepts the delete; the stored file is not
                // touched here.
                Tabs.RemoveAll(t => t.Id == id);
            }
            catch (HttpRequestException ex)
            {
                Logger.Log("The speed-dial tab " + id + " could not be deleted on the management server: " + ex.Message, Logger.LEVEL.ERROR);
            }
        }

        private static ServerSpeedDialTab ReadTab(XElement tab)
        {
            // An attribute the element lacks reads as null through the string cast.
            return new ServerSpeedDialTab
            {
                Id = (string)tab.Attribute("Id"),
                Owner = (string)tab.Attribute("Owner"),
                Title = (string)tab.Attribute("Title"),
                SpeedDials = tab.Elements("SpeedDial").Select(s => new ServerSpeedDial
                {
                    Name = (string)s.Attribute("Name"),
                    Number = (string)s.Attribute("Number"),
                    Email = (string)s.Attribute("Email"),
                    Department = (string)s.Attribute("Department"),
                    Partition = (string)s.Attribute("Partition")
                }).ToList()
            };
        }
    }
}

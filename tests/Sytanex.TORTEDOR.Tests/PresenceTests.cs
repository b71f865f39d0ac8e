/*
 * Tests Exchange presence. The constructor writes an XML file of mailboxes with free/busy states
 * and sets ExchangeServer.DataFile to its path. StatusService.Connect signs in with an account.
 * After that, ExchangeService.Refresh reads the states and pushes them into DirectoryEntityVM and
 * speed dial objects that carry a matching mail address. Rewriting the file between refreshes
 * changes what the next Refresh reports. Dispose deletes the file.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using Microsoft.Exchange.WebServices.Data;
using Sytanex.TORTEDOR.Collections.SpeedDials;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Exchange;
using Sytanex.TORTEDOR.ViewModels.Entities.Directory;
using Xunit;
using ExchangeService = Sytanex.TORTEDOR.Services.Exchange.ExchangeService;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// Exchange presence read from the Exchange stand-in, whose data file the test writes. In the
    /// LocalData collection, as the directory lists of other tests follow the presence too.
    /// </summary>
    [Collection("LocalData")]
    public class PresenceTests : IDisposable
    {
        /// <summary>
        /// The data file's exchange element carries this URL, and Connect is expected to report it
        /// as the account's AutodiscoverUrl.
        /// </summary>
        private const string Url = "https://127.0.0.1/EWS/Exchange.asmx";

        /// <summary>
        /// A GUID file name in the temp folder keeps each test's data file apart.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

        public PresenceTests()
        {
            // Written before DataFile is set, so the file is complete whenever it is first read.
            WriteMailboxes("Busy");
            ExchangeServer.DataFile = _file;
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void TheContactsPresenceIsTheFreeBusyStateOfTheirMailboxes()
        {
            var account = new ExchangeUserInformation { EmailAddress = "operator@example.com", Password = "exchange-secret", Version = ExchangeVersion.Exchange2013 };
            StatusService.Connect(account);
            Assert.True(StatusService.IsLastConnectionStatusSuccessful);
            Assert.Equal(Url, account.AutodiscoverUrl);

            var ann = new DirectoryEntityVM(new DirectoryEntity { Mail = "ann.lee@example.com" });
            var stranger = new DirectoryEntityVM(new DirectoryEntity { Mail = "nobody@example.com" });
            // No presence before the first Refresh; view models made earlier are still updated by
            // it.
            Assert.Null(ann.ExchangeStatus);
            ExchangeService.Refresh();
            Assert.Equal("Busy", ann.ExchangeStatus);
            // A mail address with no mailbox in the file stays null rather than getting an empty
            // state.
            Assert.Null(stranger.ExchangeStatus);

            // Only the second mailbox's state changes, and the next Refresh carries it into the
            // existing view model.
            WriteMailboxes("OOF");
            ExchangeService.Refresh();
            Assert.Equal("OOF", ann.ExchangeStatus);
        }

        [Fact]
        public void ASpeedDialShowsThePresenceOfItsAddressAfterEachPoll()
        {
            LanguageService.Init(new ResourceManager("Sytanex.TORTEDOR.Desktop.Properties.Resources", typeof(PresenceTests).Assembly), CultureInfo.InvariantCulture);
            StatusService.Connect(new ExchangeUserInformation { EmailAddress = "operator@example.com", Password = "exchange-secret", Version = ExchangeVersion.Exchange2013 });
            // The speed dial's Email matches the first mailbox, whose state in the file is Free.
            var tab = new SpeedDialDataContext(new ObservableCollection<SpeedDial> { new SpeedDial("Desk", "Operator", "1001", "Contacts", null) { Email = "operator@example.com" } }, "Contacts");
            try
            {
                var desk = tab.SpeedDials.Single();
                var shown = 0;
                // Counts change notices for ColumnExchange only, so the wait below checks it is
                // raised exactly once.
                desk.PropertyChanged += (sender, e) => shown += e.PropertyName == nameof(desk.ColumnExchange) ? 1 : 0;
                Assert.Null(desk.ColumnExchange);

                ExchangeService.Refresh();

                // The value is there straight after Refresh, while its change notice may come
                // later, so the notice is awaited for up to five seconds.
                Assert.Equal("Free", desk.ColumnExchange);
                // Shown on the thread the tab was made on.
                Assert.True(SpinWait.SpinUntil(() => shown == 1, TimeSpan.FromSeconds(5)));
            }
            finally
            {
                // Stopped in finally so the tab's monitoring does not keep running after a failed
                // assert.
                tab.StopMonitoring();
            }
        }

        [Fact]
        public void AWrongPasswordFailsTheConnection()
        {
            // The right password succeeds first, so the later failure shows that
            // IsLastConnectionStatusSuccessful is overwritten by each attempt.
            Assert.True(StatusService.TryToConnect(ExchangeVersion.Exchange2013, "operator@example.com", "exchange-secret", Url));
            Assert.False(StatusService.TryToConnect(ExchangeVersion.Exchange2013, "operator@example.com", "wrong", Url));
            Assert.False(StatusService.IsLastConnectionStatusSuccessful);
        }

        /// <summary>
        /// The first mailbox has a password and is the one signed in with; the second has none and
        /// only carries the state passed in.
        /// </summary>
        private void WriteMailboxes(string annFreeBusy)
        {
            File.WriteAllText(_file,
                "<exchange url=\"" + Url + "\">" +
                "<mailbox address=\"operator@example.com\" password=\"exchange-secret\" freeBusy=\"Free\" />" +
                "<mailbox address=\"ann.lee@example.com\" freeBusy=\"" + annFreeBusy + "\" />" +
                "</exchange>");
        }
    }
}

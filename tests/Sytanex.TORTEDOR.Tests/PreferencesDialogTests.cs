/*
 * Tests choosing a department in the preferences dialog. The profile is saved with Sales at index
 * 0. An HttpListener on a free loopback port serves one text reply listing departments, which
 * PreferencesDialogDataContext requests in its constructor. Picking a different department raises
 * ClosingRequest, and OnPreferencesDialogClosed then writes the choice into the saved profile,
 * which is reloaded from disk to check.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Sytanex.TORTEDOR.Collections.Windows;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The departments come from a small web server on 127.0.0.1.
    /// </summary>
    [Collection("LocalData")]
    public class PreferencesDialogTests : ProfileFolder
    {
        [Fact]
        public async Task AnotherDepartmentChosenIsSavedInTheProfile()
        {
            var service = ProfileConfigurationService.Current;
            service.SaveProfile(new Profile { DefaultDepartment = "Sales", SelectedDepartmentIndex = 0 });

            var port = StandIns.FreePort();
            PreferencesDialogDataContext dataContext;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // GetContext blocks until a request arrives, so the reply runs on a pool thread
                // while the constructor below makes the request.
                var serve = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    // The text ends in a blank line, which the assert below shows is not listed as
                    // a department.
                    var content = Encoding.UTF8.GetBytes("Sales\r\nSupport\r\n\r\n");
                    context.Response.OutputStream.Write(content, 0, content.Length);
                    context.Response.Close();
                });

                dataContext = new PreferencesDialogDataContext("http://127.0.0.1:" + port + "/departments.txt", null);
                // Awaited inside the using block, so any server error surfaces before the listener
                // is disposed.
                await serve;
            }

            Assert.Equal(new[] { "Sales", "Support" }, dataContext.Departments);
            Assert.Equal(0, dataContext.SelectedDepartmentIndex);

            var closingRequested = false;
            dataContext.ClosingRequest += (sender, e) => closingRequested = true;
            // Choosing the department already selected does not ask the dialog to close.
            dataContext.SelectedDepartment = "Sales";
            Assert.False(closingRequested);

            dataContext.SelectedDepartment = "Support";
            Assert.True(closingRequested);
            dataContext.OnPreferencesDialogClosed(null, EventArgs.Empty);

            Assert.True(service.LoadProfile(service.mPath));
            Assert.Equal("Support", service.Profile.DefaultDepartment);
            // The index follows the position in the fetched list: Support is second, so 1.
            Assert.Equal(1, service.Profile.SelectedDepartmentIndex);
        }
    }
}

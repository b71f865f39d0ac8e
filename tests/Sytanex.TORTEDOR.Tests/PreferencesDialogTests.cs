using System;
using System.IO;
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
    /// The departments come from a small web server on 127.0.0.1; the profile file is put in a
    /// temporary folder.
    /// </summary>
    [Collection("LocalData")]
    public class PreferencesDialogTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _profilePath;

        public PreferencesDialogTests()
        {
            _profilePath = ProfileConfigurationService.Current.mPath;
            ProfileConfigurationService.Current.mPath = Path.Combine(_folder, "Profile.xml");
        }

        public void Dispose()
        {
            ProfileConfigurationService.Current.mPath = _profilePath;
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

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
                var serve = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var content = Encoding.UTF8.GetBytes("Sales\r\nSupport\r\n\r\n");
                    context.Response.OutputStream.Write(content, 0, content.Length);
                    context.Response.Close();
                });

                dataContext = new PreferencesDialogDataContext("http://127.0.0.1:" + port + "/departments.txt", null);
                await serve;
            }

            Assert.Equal(new[] { "Sales", "Support" }, dataContext.Departments);
            Assert.Equal(0, dataContext.SelectedDepartmentIndex);

            var closingRequested = false;
            dataContext.ClosingRequest += (sender, e) => closingRequested = true;
            dataContext.SelectedDepartment = "Sales";
            Assert.False(closingRequested);

            dataContext.SelectedDepartment = "Support";
            Assert.True(closingRequested);
            dataContext.OnPreferencesDialogClosed(null, EventArgs.Empty);

            Assert.True(service.LoadProfile(service.mPath));
            Assert.Equal("Support", service.Profile.DefaultDepartment);
            Assert.Equal(1, service.Profile.SelectedDepartmentIndex);
        }
    }
}

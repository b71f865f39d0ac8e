/*
 * Checks the license service. A license file whose signature does not validate is refused both on
 * import and by the license check. Trial and volume requests refused by the license server return
 * FAIL. Without any server, a trial request reports the missing internet connection. The
 * constructor builds the internet-check and license URLs on a free local port, so only the test
 * that starts ManagementServer.Server on that port gets an answer.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.License;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    [Collection("LocalData")]
    public class LicenseServiceTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _server;

        public LicenseServiceTests()
        {
            // No server listens on this port unless a test starts one on it.
            _server = "http://127.0.0.1:" + StandIns.FreePort() + "/";
            ApplicationConfigurationService.Init(new NameValueCollection
            {
                { "LocalDataDirectory", _folder },
                { "InternetCheckUrl", _server },
                { "LicenseServerUrl", _server + "license/" }
            });
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private static LicenseRequest Request()
        {
            return new LicenseRequest { FirstName = "Ann", LastName = "Lee", Email = "ann@example.com", Organization = "Example" };
        }

        [Fact]
        public void AForgedLicenceDoesNotValidateNorImport()
        {
            var forged = Path.Combine(_folder, "forged.des");
            Directory.CreateDirectory(_folder);
            // The hardware ID is taken from the service itself, so it matches this machine.
            File.WriteAllText(forged,
                "<License><Type>Volume</Type><LicenseKey>0f8fad5b-d9cb-469f-a165-70867728950e</LicenseKey>" +
                "<FirstName>Ann</FirstName><HardwareId>" + LicenseService.Current.GetHardwareID() + "</HardwareId>" +
                "<ExpiryDate>2099-12-31</ExpiryDate><SupportExpiryDate>2099-12-31</SupportExpiryDate>" +
                "<Signature>" + Convert.ToBase64String(new byte[128]) + "</Signature></License>");

            bool readAsLicence;
            // The file is read as a license, as readAsLicence shows, yet the import is refused and
            // no license file is written.
            Assert.False(LicenseService.Current.ImportLicense(forged, out readAsLicence));
            Assert.True(readAsLicence);
            Assert.False(File.Exists(LicenseService.LicenseFilename));

            // Copying the file into place skips the import, so LicenseCheck itself must refuse it
            // and record FAIL as the last status.
            File.Copy(forged, LicenseService.LicenseFilename);
            Assert.False(LicenseService.Current.LicenseCheck());
            Assert.Equal(LicenseCheckStates.FAIL, LicenseService.Current.LastLicenseStatus);
        }

        [Fact]
        public void ATrialRequestRefusedByTheLicenceServerFails()
        {
            using (var server = new ManagementServer.Server(_server))
            {
                server.Start();

                // The server answers at the check URL, so the connection check passes, and both
                // requests still end in FAIL.
                Assert.True(LicenseService.Current.CheckForInternetConnection());
                Assert.Equal(LicenseCheckStates.FAIL, LicenseService.Current.GetTrialLicense(Request()));
                Assert.Equal(LicenseCheckStates.FAIL, LicenseService.Current.GenerateVolumeLicense("0f8fad5b-d9cb-469f-a165-70867728950e", Request()));
            }
        }

        [Fact]
        public void ATrialRequestWithoutTheServerReportsTheMissingConnection()
        {
            // Nothing listens on the port here, so the check fails and the trial request returns
            // InternetConnectionFailed rather than FAIL.
            Assert.False(LicenseService.Current.CheckForInternetConnection());
            Assert.Equal(LicenseCheckStates.InternetConnectionFailed, LicenseService.Current.GetTrialLicense(Request()));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.License
{
    /// <summary>
    /// The licence check. A licence is an XML file (type, key, contact data, hardware id, expiry and
    /// support dates) signed by the vendor; it is valid only when its signature checks against the
    /// vendor's public key (the embedded resource LicensePublicKey.xml, which only the vendor's
    /// build holds), its hardware id is this machine's and it has not expired. Licences are asked
    /// for online at the licence server (App.config LicenseServerUrl).
    /// </summary>
    public class LicenseService
    {
        private const string PublicKeyResource = "Sytanex.TORTEDOR.Services.License.LicensePublicKey.xml";
        private const string TrialType = "Trial";
        private const string SubscriptionType = "Subscription";
        private const int ExpirationWarningDays = 15;
        private const int InternetCheckTimeout = 3000;
        private const int RequestTimeout = 30000;

        private static readonly LicenseService _current = new LicenseService();

        public static string firstName = string.Empty;
        public static string lastName = string.Empty;
        public static string email = string.Empty;
        public static string organization = string.Empty;
        public static string licenseKey = string.Empty;

        public static bool SupportExpired { get; private set; }

        public static LicenseService Current => _current;

        public static string LicenseFilename => Path.Combine(ApplicationConfigurationService.Current.LocalDataDirectory, "License.des");

        public event EventHandler SupportExpirationEventHandler;
        public event EventHandler LicenseRevokedEventHandler;
        public event EventHandler LicenseExpiredEventHandler;
        public event EventHandler LicenseErrorEventHandler;

        public LicenseCheckStates LastLicenseStatus { get; private set; } = LicenseCheckStates.FAIL;

        /// <summary>Whole days left of a valid trial licence; 0 without one.</summary>
        public int RemainingEvaluationDays { get; private set; }

        private bool IsTrial { get; set; }

        public bool LicenseCheck()
        {
            return File.Exists(LicenseFilename) && ValidateLocalLicense();
        }

        /// <summary>
        /// Validates the licence file, sets LastLicenseStatus and raises the event of a failure.
        /// </summary>
        public bool ValidateLocalLicense()
        {
            var license = ReadLicense(LicenseFilename);
            LastLicenseStatus = Validate(license);
            switch (LastLicenseStatus)
            {
                case LicenseCheckStates.VALID:
                    licenseKey = license["LicenseKey"];
                    if (SupportExpired)
                        SupportExpirationEventHandler?.Invoke(this, EventArgs.Empty);
                    return true;
                case LicenseCheckStates.EXPIRED:
                    LicenseExpiredEventHandler?.Invoke(this, EventArgs.Empty);
                    break;
                case LicenseCheckStates.REVOKED:
                    LicenseRevokedEventHandler?.Invoke(this, EventArgs.Empty);
                    break;
                default:
                    LicenseErrorEventHandler?.Invoke(this, EventArgs.Empty);
                    break;
            }
            Logger.Log("License validation failed: " + LastLicenseStatus, Logger.LEVEL.ERROR);
            return false;
        }

        /// <summary>
        /// Takes a licence file (*.des): tryDecrypt tells whether it reads as a licence, the result
        /// whether it is valid here; only a valid one replaces the local licence file.
        /// </summary>
        public bool ImportLicense(string file, out bool tryDecrypt)
        {
            tryDecrypt = ReadLicense(file) != null;
            return Install(file);
        }

        public LicenseCheckStates GenerateVolumeLicense(string key, LicenseRequest request)
        {
            licenseKey = key;
            return RequestLicense("volume", request, LicenseCheckStates.FILE_GENERATED_AND_VALID, LicenseCheckStates.FAIL);
        }

        public LicenseCheckStates GetTrialLicense(LicenseRequest request)
        {
            return RequestLicense("trial", request, LicenseCheckStates.Success, LicenseCheckStates.InternetConnectionFailed);
        }

        /// <summary>True when the server that answers for the internet check is reached in time.</summary>
        public bool CheckForInternetConnection()
        {
            try
            {
                var request = WebRequest.Create(ApplicationConfigurationService.Current.InternetCheckUrl);
                request.Timeout = InternetCheckTimeout;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                // An error status is still an answer.
                ex.Response?.Dispose();
                if (ex.Response == null)
                    Logger.Log("Internet check failed: " + ex.Message, Logger.LEVEL.ERROR);
                return ex.Response != null;
            }
            catch (Exception ex)
            {
                Logger.Log("Internet check failed: " + ex.Message, Logger.LEVEL.ERROR);
                return false;
            }
        }

        /// <summary>An id of this machine, from its name, processors and system folder.</summary>
        public string GetHardwareID()
        {
            var machine = string.Join("|", Environment.MachineName, Environment.ProcessorCount, Environment.SystemDirectory, Environment.OSVersion.Platform);
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(machine));
                return BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// The licence text for the About window from a licence that passes the check; else the
        /// status of the check (when there is a file) and where the licence file belongs.
        /// </summary>
        public string GetLicenseInfo()
        {
            if (LicenseCheck())
                return GetLicenseInfoNotChecked();
            return (File.Exists(LicenseFilename) ? LastLicenseStatus + "\r" : string.Empty)
                + LanguageService.Current.LicenseServiceLicenseFileLocation + " " + LicenseFilename;
        }

        /// <summary>The licence text for the About window, from the file as it stands.</summary>
        public string GetLicenseInfoNotChecked()
        {
            var location = LanguageService.Current.LicenseServiceLicenseFileLocation + " " + LicenseFilename;
            var license = ReadLicense(LicenseFilename);
            if (license == null)
                return location;
            var expiry = ParseDate(license, "ExpiryDate");
            var template = license["Type"] == TrialType ? LanguageService.Current.LicenseServiceLicenseTrialTemplate
                : license["Type"] == SubscriptionType ? LanguageService.Current.LicenseServiceSubscriptionLicenseStatusTemplate
                : LanguageService.Current.LicenseServiceLicenseStatusTemplate;
            return string.Format(template, license["LicenseKey"], expiry.ToLongDateString(), expiry.ToShortDateString()) + "\r" + location;
        }

        public void LogLicenceInformation()
        {
            Logger.Log("License status: " + LastLicenseStatus + " | " + GetLicenseInfoNotChecked(), Logger.LEVEL.INFO);
        }

        /// <summary>True for a valid trial licence with few days left.</summary>
        public bool ShowExpirationWarning()
        {
            return LastLicenseStatus == LicenseCheckStates.VALID && IsTrial && RemainingEvaluationDays <= ExpirationWarningDays;
        }

        /// <summary>
        /// Sends the request to the licence server. An answered licence is stored and granted only
        /// when it passes the check; a refusal is FAIL.
        /// </summary>
        private LicenseCheckStates RequestLicense(string kind, LicenseRequest request, LicenseCheckStates granted, LicenseCheckStates unreachable)
        {
            firstName = request.FirstName ?? string.Empty;
            lastName = request.LastName ?? string.Empty;
            email = request.Email ?? string.Empty;
            organization = request.Organization ?? string.Empty;
            var fields = new Dictionary<string, string>
            {
                { "key", licenseKey }, { "firstName", firstName }, { "lastName", lastName },
                { "email", email }, { "organization", organization }, { "hardwareId", GetHardwareID() }
            };
            var body = string.Join("&", fields.Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value)));
            try
            {
                var webRequest = WebRequest.Create(ApplicationConfigurationService.Current.LicenseServerUrl + kind);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.Timeout = RequestTimeout;
                using (var stream = webRequest.GetRequestStream())
                {
                    var bytes = Encoding.UTF8.GetBytes(body);
                    stream.Write(bytes, 0, bytes.Length);
                }
                string answer;
                using (var response = webRequest.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    answer = reader.ReadToEnd();
                }
                var received = Path.GetTempFileName();
                File.WriteAllText(received, answer);
                var installed = Install(received);
                File.Delete(received);
                return installed ? granted : LastLicenseStatus = LicenseCheckStates.FAIL;
            }
            catch (WebException ex) when (ex.Response != null)
            {
                ex.Response.Dispose();
                Logger.Log("License server refused the " + kind + " request: " + ex.Message, Logger.LEVEL.ERROR);
                return LastLicenseStatus = LicenseCheckStates.FAIL;
            }
            catch (Exception ex)
            {
                Logger.Log("License server not reached: " + ex.Message, Logger.LEVEL.ERROR);
                return LastLicenseStatus = unreachable;
            }
        }

        /// <summary>
        /// Makes the licence file the local licence when it is valid here; the local licence is
        /// left as it is otherwise.
        /// </summary>
        private bool Install(string file)
        {
            if (Validate(ReadLicense(file)) != LicenseCheckStates.VALID)
                return false;
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(LicenseFilename));
            File.Copy(file, LicenseFilename, true);
            return ValidateLocalLicense();
        }

        private LicenseCheckStates Validate(Dictionary<string, string> license)
        {
            if (license == null || !IsSigned(license) || license["HardwareId"] != GetHardwareID())
                return LicenseCheckStates.FAIL;
            var expiry = ParseDate(license, "ExpiryDate");
            IsTrial = license["Type"] == TrialType;
            RemainingEvaluationDays = IsTrial ? Math.Max(0, (expiry - DateTime.Today).Days) : 0;
            SupportExpired = ParseDate(license, "SupportExpiryDate") < DateTime.Today;
            return expiry < DateTime.Today ? LicenseCheckStates.EXPIRED : LicenseCheckStates.VALID;
        }

        /// <summary>
        /// Checks the signature over the licence's values against the vendor's public key; without
        /// that key no licence is signed.
        /// </summary>
        private static bool IsSigned(Dictionary<string, string> license)
        {
            using (var keyStream = typeof(LicenseService).Assembly.GetManifestResourceStream(PublicKeyResource))
            {
                if (keyStream == null)
                    return false;
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(new StreamReader(keyStream).ReadToEnd());
                    var data = Encoding.UTF8.GetBytes(string.Join("\n", license.Where(f => f.Key != "Signature").Select(f => f.Value)));
                    try
                    {
                        return rsa.VerifyData(data, CryptoConfig.MapNameToOID("SHA256"), Convert.FromBase64String(license["Signature"]));
                    }
                    catch (FormatException ex)
                    {
                        Logger.Log("License signature unreadable: " + ex.Message, Logger.LEVEL.ERROR);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// The licence's values in file order, or null when the file is missing or is no licence;
        /// the contact data read fills the form fields.
        /// </summary>
        private static Dictionary<string, string> ReadLicense(string file)
        {
            try
            {
                var root = XElement.Load(file);
                var license = root.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
                if (root.Name != "License" || new[] { "Type", "LicenseKey", "HardwareId", "ExpiryDate", "SupportExpiryDate", "Signature" }.Any(n => !license.ContainsKey(n)))
                    return null;
                string value;
                firstName = license.TryGetValue("FirstName", out value) ? value : firstName;
                lastName = license.TryGetValue("LastName", out value) ? value : lastName;
                email = license.TryGetValue("Email", out value) ? value : email;
                organization = license.TryGetValue("Organization", out value) ? value : organization;
                return license;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is System.Xml.XmlException || ex is ArgumentException)
            {
                Logger.Log("LicenseService.ReadLicense : " + ex.Message, Logger.LEVEL.INFO);
                return null;
            }
        }

        private static DateTime ParseDate(Dictionary<string, string> license, string name)
        {
            DateTime date;
            return DateTime.TryParseExact(license[name], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }
    }
}

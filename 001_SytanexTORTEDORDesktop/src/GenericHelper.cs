using Sytanex.TORTEDOR.Common;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.Logging;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Sytanex.TORTEDOR.Desktop
{
    /// <summary>
    /// HElper class to perform generic actions which are required throughout the application.
    /// </summary>
    public class GenericHelper
    {
        /// <summary>
        ///  This method is used to get Application logo.
        /// </summary>
        /// <returns>Application logo</returns>
        public static BitmapFrame GetWinIcon()
        {
            // Returns null when AppLogo is empty or the image fails to load, so callers must
            // handle a null icon.
            string iconPath = ApplicationConfigurationService.Current.AppLogo;
            try
            {
                if (!string.IsNullOrEmpty(iconPath))
                {
                    // RelativeOrAbsolute accepts both a full path or URI and a relative one. A
                    // value it cannot parse throws, and that is caught below.
                    Uri iconPathUri = new Uri(iconPath, UriKind.RelativeOrAbsolute);
                    return BitmapFrame.Create(iconPathUri);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Constants.Errors.APP_ICON_NOT_FOUND + ex.Message, Logger.LEVEL.ERROR);
            }
            return null;
        }

        /// <summary>
        /// This method is used to log environment details of current machine
        /// on which application is running. This data is used
        /// for debugging purpose, as logs will have all information
        /// regarding logged in user, machine details, application based details.
        /// </summary>
        public static void LogMachineInfo()
        {
            string strEnvironmentDetails;
            // Let's print all the environment related details on the running application base server
            string newLine = Environment.NewLine;

            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.ENVIRONMENT_DETAILS_OF_RUNNING_APP);
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.ENVIRONMENT_VAR_COMMAND_LINE + Environment.CommandLine);
            // Gel the command line arguments
            string[] args = Environment.GetCommandLineArgs();
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.ENVIRONMENT_VAR_ENTIRE_COMMAND_LINE + string.Join(Sytanex.TORTEDOR.Common.Constants.Config.COMMA_DELIMITER, args));

            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_DIRECTORY + Environment.CurrentDirectory);
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_EXIT_CODE + Environment.ExitCode);
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_APP_SHUTDOWN + Environment.HasShutdownStarted);
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.RUNNING_ON_MACHINE_NAME + Environment.MachineName);
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_OS_VERSION + Environment.OSVersion.ToString());
            // Get the system directory
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_SYSTEM_VER + System.Environment.SystemDirectory);
            // Milliseconds since the machine started, held in an int. It wraps to a negative value
            // after about 24.9 days of uptime, so it cannot be compared across a long uptime.
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_TICKCOUNT + System.Environment.TickCount);
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_USER_DOMAIN + System.Environment.UserDomainName);
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.USER_INTERACTIVE + Environment.UserInteractive);
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_LOGGED_IN_USER_NAME + System.Environment.UserName);
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_USER_FRAMEWORK_VER + System.Environment.Version.ToString());
            // Bytes mapped to this process's working set.
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_WORKING_SET + System.Environment.WorkingSet);
            // Expand the environment variable
            string str = "%SystemRoot%";
            // If SystemRoot is not defined, the text comes back unchanged as "%SystemRoot%".
            strEnvironmentDetails = System.Environment.ExpandEnvironmentVariables(str);
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.EXPANDED_ENVIRONMENT_VAR + newLine + Sytanex.TORTEDOR.Common.Constants.Initialization.BLANK_SPACE + strEnvironmentDetails);
            // Get the system root environment varaible
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Initialization.BLANK_SPACE + Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_ROOT_ENVIRONMENT_VAR + newLine + Sytanex.TORTEDOR.Common.Constants.Initialization.BLANK_SPACE + "%SystemRoot% = " + Environment.GetEnvironmentVariable("SystemRoot"));

            // The environment block comes back as a hashtable, so the order of the logged lines is
            // not fixed from run to run.
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.LIST_OF_ALL_ENVIRONMENT_VAR);
            // Print all environment variables
            foreach (System.Collections.DictionaryEntry de in Environment.GetEnvironmentVariables())
            {
                Logger.Log(de.Key + Sytanex.TORTEDOR.Common.Constants.Initialization.BLANK_SPACE + de.Value);
            }
            //Display the path to the system folder
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_WINDOWS_FOLDER + Environment.GetFolderPath(Environment.SpecialFolder.System));
            // Get the logical drives
            string[] logicalDrives = Environment.GetLogicalDrives();
            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.CURRENT_WINDOWS_DRIVE + string.Join(Sytanex.TORTEDOR.Common.Constants.Config.COMMA_DELIMITER, logicalDrives));

            Logger.Log(Sytanex.TORTEDOR.Common.Constants.Log.SPACE_SEPARATOR);
        }

        /// <summary>
        /// This method returns the open port which can be used by application.
        /// </summary>
        /// <returns>An open port</returns>
        public static string GetOpenPort()
        {
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            //Getting all available IP Address
            var allipEndPoints = ipGlobalProperties.GetActiveTcpListeners().OrderBy(x => x.Port);
            var availableEndPoints = allipEndPoints.Where(endPoint => endPoint.Port >= 80 && endPoint.Port <= 9000);
            // The same port can be listed once per address, for example on IPv4 and IPv6. Without
            // Distinct, the second copy would end the walk below early.
            var ports = availableEndPoints.Select(x => x.Port).ToArray().Distinct();
            //Constructing available port form port range.
            int portStartIndex = 80;
            // Walks the sorted busy ports from 80 and stops at the first gap. With listeners on
            // 80, 81 and 83 this returns "82". With nothing on 80 it returns "80".
            foreach (int port in ports)
            {
                if (port == portStartIndex)
                {
                    portStartIndex++;
                    continue;
                }

                break;
            }
            // Every port from 80 to 9000 is busy only when the counter passes 9000.
            return portStartIndex <= 9000 ? portStartIndex.ToString() : Constants.Strings.UNAVAILABLE;
        }

        /// <summary>
        /// This method is used to get current system netstat.
        /// </summary>
        public static void GetNetStat()
        {
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
            {
                FileName = Constants.Process.PROCESS_CMD
            };
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardInput = true;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            System.Diagnostics.Process process = new System.Diagnostics.Process
            {
                StartInfo = startInfo
            };
            // Both streams are read and thrown away. Reading them keeps the child process from
            // stalling on a full pipe.
            process.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler((sender, eventArgs) => { });
            process.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler((sender, eventArgs) => { });
            process.EnableRaisingEvents = true;
            process.Start();
            // Asynchronous reading can begin only after Start, and the handlers above must already
            // be attached.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.StandardInput.WriteLine(Constants.Process.PROCESS_NET_STAT);
            process.StandardInput.WriteLine(Constants.Process.PROCESS_QUIT);
            // Returns only once the started process exits, so the commands written above must end
            // it. Otherwise the caller blocks here.
            process.WaitForExit();
            process.Dispose();
        }
    }
}

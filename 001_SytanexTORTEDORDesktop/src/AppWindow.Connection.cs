/*
 * Connection handling for the main window: it checks which configured AXL or CUCM address answers
 * a test request, tracks profile changes, starts and stops the Java JTAPI process, registers the
 * monitored lines and refreshes the connection status display. The two validation methods try up
 * to three address slots in order. They rewrite the profile passed to them: they close a gap in
 * the slots and move the address that answered into the primary slot. StartJava, StopJava and the
 * JTAPI callbacks write the status fields first and then call RefreshConnectionStatus, which
 * applies the result on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Sytanex.TORTEDOR.Common;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.Java;
using Sytanex.TORTEDOR.ViewModels;
using Sytanex.Logging;
using LumenWorks.Framework.IO.Csv;
using Microsoft.Exchange.WebServices.Data;
using Sytanex.TORTEDOR.Services.DeviceCache;
using Sytanex.TORTEDOR.Services.Profiles;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop
{
    /// <summary>
    /// Interaction logic for AppWindow.xaml
    /// </summary>
    public partial class AppWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// True when any of the three CUCM address slots of the current profile differs from the
        /// same slot in profilePrevious; the comparison is by slot, so swapping two addresses also
        /// counts as a change.
        /// </summary>
        private bool IsCucmIpChanged(Profile profilePrevious)
        {
            Profile profile = ProfileConfigurationService.Current.Profile;
            return profile.CUCMPrimaryIP != profilePrevious.CUCMPrimaryIP || profile.CUCMSecondaryIP != profilePrevious.CUCMSecondaryIP ||
               profile.CUCMTertiaryIP != profilePrevious.CUCMTertiaryIP;
        }

        /// <summary>
        /// The CSV casts are reached only when both service types are equal and the current one is
        /// CSV, so the previous service is CSV as well. A change of type alone returns true before
        /// any cast.
        /// </summary>
        private bool IsDirectorySettingChanged(Profile profilePrevious)
        {
            Profile profile = ProfileConfigurationService.Current.Profile;
            return profile.DirectoryService.GetServiceType() != profilePrevious.DirectoryService.GetServiceType() ||
                (profile.DirectoryService.GetServiceType() == DirectorySourceTypes.CSV &&
                ((CSVDirectoryService)profile.DirectoryService).CSVFilePath != ((CSVDirectoryService)profilePrevious.DirectoryService).CSVFilePath);
        }

        /// <summary>
        /// The device extension cache is refreshed with a null argument, and the running directory
        /// refresh is stopped before the directory service is initialised again from the profile.
        /// </summary>
        private void ResetContactsRefreshingService(object e)
        {
            DeviceExtCache.Current.Refresh(null);
            _profile.StopDirectoryRefreshing();
            _profile.InitDirectoryService();
        }

        /// <summary>
        /// Set the url to be the one that responds
        /// </summary>
        private string ValidateAxlUrl(Profile profile, bool verbose = false, bool shuffle = true, bool sendresultmsg = true)
        {
            // Tip holds the address under test and moves to the next slot as failures are handled
            // below.
            string Tip = profile.AxlPrimaryUrl;

            // Closes a gap between the slots. Example: Second="" and Third=C become Second=C and
            // Third="". The profile keeps this change even if validation then fails.
            if (String.IsNullOrEmpty(profile.AxlSecondUrl))
            {
                if (!String.IsNullOrEmpty(profile.AxlThirdUrl))
                {
                    profile.AxlSecondUrl = profile.AxlThirdUrl;
                    profile.AxlThirdUrl = "";
                }
            }

            // At most three passes, so at most three test requests. Each pass tests whatever Tip
            // holds at that point.
            for (int i = 1; i <= 3; i++)
            {
                try
                {
                    if (!AxlService.Instance.SendAxlTestReq(Tip, profile.AxlUserName, profile.AxlPassword))
                    {
                        throw new AXLAPI.AXLException("Refused");
                    }

                    // When a later slot answers, it is swapped into the primary slot and the old
                    // primary takes its place. Example: primary A fails, second B answers, giving
                    // Primary=B and Second=A. The slot is the one of the address that answered,
                    // not the pass: an address kept after another exception may answer on a later
                    // pass. This changes the profile the caller passed in.
                    if (!Tip.Equals(profile.AxlPrimaryUrl))
                    {
                        if (shuffle)
                        {
                            string temp = profile.AxlPrimaryUrl;
                            switch (Tip.Equals(profile.AxlSecondUrl) ? 2 : 3)
                            {
                                case 2:
                                    profile.AxlPrimaryUrl = profile.AxlSecondUrl;
                                    profile.AxlSecondUrl = temp;
                                    break;
                                case 3:
                                    profile.AxlPrimaryUrl = profile.AxlThirdUrl;
                                    profile.AxlThirdUrl = temp;
                                    break;
                            }
                        }
                    }

                    return Tip;
                }
                catch (Exception ex)
                {
                    // Another exception type still uses up a pass. Three such failures on the
                    // primary end the loop and reach the throw below without any dialog.
                    if (!(ex is AXLAPI.AXLException || ex is UriFormatException))
                        continue;

                    // A refused test, an AXLException or a UriFormatException moves on to the next
                    // address, so pass i tests slot i; only another exception keeps the address.
                    if (Tip.Equals(profile.AxlPrimaryUrl) && i == 1)
                    {
                        // The dialog's owner is set only when verbose is false; sendresultmsg only
                        // decides whether a dialog is shown at all.
                        if (sendresultmsg)
                            ShowValidateMessage("Invalid IP", string.Format(LanguageService.Current.MainWindowMessageAxlPrimaryIPFailed, Tip), !verbose);

                        if (string.IsNullOrEmpty(profile.AxlSecondUrl))
                        {
                            break;
                        }
                        else
                        {
                            Tip = profile.AxlSecondUrl;
                        }
                    }
                    else if (Tip.Equals(profile.AxlSecondUrl) && i == 2)
                    {
                        if (sendresultmsg)
                            ShowValidateMessage("Invalid IP", string.Format(LanguageService.Current.MainWindowMessageAxlSecondIPFailed, Tip), !verbose);

                        if (string.IsNullOrEmpty(profile.AxlThirdUrl))
                        {
                            break;
                        }
                        else
                        {
                            Tip = profile.AxlThirdUrl;
                        }
                    }
                    else if (Tip.Equals(profile.AxlThirdUrl) && i == 3)
                    {
                        if (sendresultmsg)
                            ShowValidateMessage("Invalid IP", string.Format(LanguageService.Current.MainWindowMessageAxlThirdIPFailed, Tip) + (!Tip.Trim().Equals("") && !Tip.Trim().Equals(String.Empty) ? " " : "") + LanguageService.Current.MainWindowMessageRedoOptions, !verbose);
                    }

                    // When Tip does not match slot i, no branch runs and Tip stays as it is.
                    // Example: pass 1 keeps A after another exception, then A is refused on pass
                    // 2; Tip equals the primary but i is 2, so nothing changes, and pass 3 ends
                    // the same way.
                    continue;
                }
            }

            // Reached after a break on an empty next slot, or after three passes without an
            // answer; callers get an AXLException either way.
            throw new AXLAPI.AXLException("Cannot validate AXL URL");
        }

        /// <summary>
        /// Set the url to be the one that responds
        /// </summary>
        private string ValidateCucmIp(Profile profile, bool verbose = false)
        {
            // Calls the full overload with validateConnectivity and shuffle both true, so failure
            // dialogs are shown and the answering address is moved into the primary slot.
            return ValidateCucmIp(profile, true, verbose, true);
        }

        /// <summary>
        /// Uses the same slot logic as ValidateAxlUrl, but with the CUCM application user's
        /// credentials. validateConnectivity only decides whether failure dialogs are shown; the
        /// test request is sent either way. With shuffle false the slot order is left alone, but
        /// the answering address is still returned.
        /// </summary>
        private string ValidateCucmIp(Profile profile, bool validateConnectivity, bool verbose, bool shuffle = true)
        {
            string Tip = profile.CUCMPrimaryIP;
            if (String.IsNullOrEmpty(profile.CUCMSecondaryIP))
            {
                if (!String.IsNullOrEmpty(profile.CUCMTertiaryIP))
                {
                    profile.CUCMSecondaryIP = profile.CUCMTertiaryIP;
                    profile.CUCMTertiaryIP = "";
                }
            }              

            for (int i = 1; i <= 3; i++)
            {
                try
                {
                    if (!AxlService.Instance.SendAxlTestReq(Tip, profile.CUCMAppUser, profile.CUCMAppPassword))
                    {
                        throw new AXLAPI.AXLException("Refused");
                    }

                    // Same swap as in ValidateAxlUrl, by the slot of the address that answered.
                    // Example: primary A and secondary B fail, tertiary C answers, giving
                    // Primary=C and Tertiary=A.
                    if (!Tip.Equals(profile.CUCMPrimaryIP))
                    {
                        if (shuffle)
                        {
                            string temp = profile.CUCMPrimaryIP;
                            switch (Tip.Equals(profile.CUCMSecondaryIP) ? 2 : 3)
                            {
                                case 2:
                                    profile.CUCMPrimaryIP = profile.CUCMSecondaryIP;
                                    profile.CUCMSecondaryIP = temp;
                                    break;
                                case 3:
                                    profile.CUCMPrimaryIP = profile.CUCMTertiaryIP;
                                    profile.CUCMTertiaryIP = temp;
                                    break;
                            }
                        }
                    }

                    return Tip;
                }
                catch (Exception ex)
                {
                    if (!(ex is AXLAPI.AXLException || ex is UriFormatException))
                        continue;

                    if (Tip.Equals(profile.CUCMPrimaryIP) && i == 1)
                    {
                        if (validateConnectivity)
                            ShowValidateMessage("Invalid IP", string.Format(LanguageService.Current.MainWindowMessagePrimaryIPFailed, Tip), !verbose);

                        if (String.IsNullOrEmpty(profile.CUCMSecondaryIP))
                        {
                            break;
                        }
                        else
                        {
                            Tip = profile.CUCMSecondaryIP;
                        }
                    }
                    else if (Tip.Equals(profile.CUCMSecondaryIP) && i == 2)
                    {
                        if (validateConnectivity)
                            ShowValidateMessage("Invalid IP", LanguageService.Current.MainWindowMessageSecondaryIPFailed + Tip, !verbose);

                        if (String.IsNullOrEmpty(profile.CUCMTertiaryIP))
                        {
                            break;
                        }
                        else
                        {
                            Tip = profile.CUCMTertiaryIP;
                        }
                    }
                    else if (Tip.Equals(profile.CUCMTertiaryIP) && i == 3)
                    {
                        if (validateConnectivity)
                            ShowValidateMessage("Invalid IP", string.Format(LanguageService.Current.MainWindowMessageTertiaryIPFailed, Tip) + (!Tip.Trim().Equals("") && !Tip.Trim().Equals(String.Empty) ? " " : "") + LanguageService.Current.MainWindowMessageRedoOptions, !verbose);
                    }

                    continue;
                }
            }

            throw new AXLAPI.AXLException("Cannot validate CUCM IP");
        }

        /// <summary>
        /// ShowDialog is modal and blocks until the dialog closes; the return value is the result
        /// the dialog was closed with. With setOwner false the dialog has no owner window.
        /// </summary>
        private bool? ShowValidateMessage(string title, string message, bool setOwner = true)
        {
            GenericDialogBox dialog = new GenericDialogBox();
            dialog.DisplayMessage(title, message);
            if (setOwner)
                dialog.Owner = this;
            dialog.Activate();
            dialog.Focus();
            dialog.ShowDialog();
            return dialog.DialogResult;
        }


        private void StartJava()
        {
            Logger.Log("----------JavaStart()------------", Logger.LEVEL.INFO);
            Logger.Log("------------AppWindow-------------", Logger.LEVEL.INFO);
            Logger.Log("Version: " + Assembly.GetExecutingAssembly().GetName().Version, Logger.LEVEL.INFO);
            Logger.Log("------------AppWindow-------------", Logger.LEVEL.INFO);
            Logger.Log("Onto directory: " + _applicationPath, Logger.LEVEL.INFO);
            string ip = AxlService.Instance.CucmIp;
            UpdateStatus(LanguageService.Current.MainWindowStatusLoadingJTAPI + ip);
            // A failed JTAPI jar download only warns the user; starting Java is still attempted
            // afterwards.
            if (!JavaLauncher.GetJTAPIJar(_applicationPath))
            {
                UpdateStatus(LanguageService.Current.MainWindowStatusJTAPIDownloadFailed + ip);
                CustomMessageBox.ShowOK(LanguageService.Current.MainWindowMessageJTAPIDownloadFailed);
            }
            UpdateStatus(LanguageService.Current.MainWindowStatusStartJava);

            // _isJavaRunning is set only on a successful start. A failed start shows a message and
            // closes this window.
            if (JavaLauncher.StartJava(_applicationPath))
            {
                _isJavaRunning = true;
                Logger.Log("------------AppWindow->JavaStarted-------------", Logger.LEVEL.INFO);
                UpdateJTAPIConnectionStatus("JTAPI Connection", LanguageService.Current.MainWindowStatusJavaStarted);
            }
            else
            {
                UpdateStatus(LanguageService.Current.MainWindowStatusJavaStartFailed);
                CustomMessageBox.ShowOK(LanguageService.Current.MainWindowMessageJavaStartFailed);
                Close();
            }

            Logger.Log("----------StartJava()------------", Logger.LEVEL.INFO);
        }

        public void StopJava()
        {
            UpdateStatus(LanguageService.Current.MainWindowStatusJavaStopping);
            Logger.Log("-----AppWindow->StopJava()----", Logger.LEVEL.DEBUG);
            JavaLauncher.StopJava();
            // The flag is cleared after JavaLauncher.StopJava returns, whatever that call
            // achieved.
            _isJavaRunning = false;
            UpdateJTAPIConnectionStatus("JTAPI Connection", LanguageService.Current.MainWindowStatusJavaShutDownComplete);
        }

        #region LINES
        /// <summary>
        /// Primary lines come first and all others follow, each group in the order of
        /// lineExtensionsForUsers. Example: extensions [1001 Shared, 1002 Primary] give [1002,
        /// 1001]. Lines whose number is not in the extensions are dropped.
        /// </summary>
        private static List<Line> RearrangeLines(List<Line> lines, IEnumerable<string> lineExtensionsForUsers)
        {
            var rearrangedList = new List<Line>(lines.Count);
            var unsortedLines = new List<Line>();

            foreach (var e164Number in lineExtensionsForUsers)
            {
                // Find returns the first match, or null when there is none. PrepareLines calls
                // this method only after validateLinesForCSF has matched the two sets of numbers.
                var line = lines.Find(l => l.E164Number == e164Number);
                // The usage is trimmed and then compared case-sensitively with "Primary".
                if (line.TkPatternUsage.Trim() != "Primary")
                    unsortedLines.Add(line);
                else
                    rearrangedList.Add(line);
            }
            rearrangedList.AddRange(unsortedLines);
            return rearrangedList;
        }

        private static bool validateLinesForCSF(IEnumerable<Line> lines, IEnumerable<string> userLines)
        {
            var monitoredDevice = new HashSet<string>(lines.Select(l => l.E164Number));
            var userAppearance = new HashSet<string>(userLines);
            // Set equality ignores order and duplicates. Example: lines {A, B} against user lines
            // [B, A, A] gives true, and {A} against [A, B] gives false.
            return monitoredDevice.SetEquals(userAppearance);
        }

        private void PrepareLines()
        {
            // Cleared first so that a repeated call does not register the same lines twice.
            EventManager.ClearLineCollection();
            List<Line> lines = ProfileConfigurationService.Current.Profile.MonitoredDev.Lines;
            List<string> lineExtensionsForUsers = ProfileConfigurationService.Current.GetLinesForUser();
            // When the user list is null, or its numbers differ from the monitored lines, the
            // lines keep their profile order.
            if (lineExtensionsForUsers != null && lines != null)
            {
                if (validateLinesForCSF(lines, lineExtensionsForUsers))
                {
                    //Rearrange the lines so that the primary line will appear first (for CSF)
                    lines = RearrangeLines(lines, lineExtensionsForUsers);
                }
            }


            foreach (var line in lines)
            {
                try
                {
                    // Both the check and the replacement are plain string operations on the
                    // two-character text backslash-plus, not patterns. Replace removes every
                    // occurrence, not just a leading one.
                    if (line.Number.StartsWith("\\+"))
                        line.Number = line.Number.Replace("\\+", "");
                }
                catch (Exception ex)
                {
                    // A conversion failure is only logged; the line is still added below with its
                    // number unchanged.
                    Logger.Log("Failed to convert number: " + ex.Message, Logger.LEVEL.ERROR);
                }
                EventManager.AddRegularLine(line.Number, line.MAC, line.Partition, line.Label, line.IsSilenced, line.LineColor);
            }
            Logger.Log("----PrepareLines()----", Logger.LEVEL.DEBUG);
            Logger.Log("---AppWindow->PrepareLines()---", Logger.LEVEL.DEBUG);
            // Monitoring starts only after every line has been added to the event manager.
            ProfileConfigurationService.Current.Profile.StartMonitoringDevice();
            Logger.Log("----PrepareLines()----", Logger.LEVEL.DEBUG);
        }

        #endregion

        #region JTAPI emitter
        private void ObtainJtapiEvents()
        {
            // Dispatcher.Invoke is synchronous: ReceiveJtapiPackages runs on the UI thread and the
            // caller waits until it returns.
            Application.Current.Dispatcher.Invoke(new Action(ReceiveJtapiPackages));
        }
        #endregion

        private void UpdateStatus(string message)
        {
            // UpdateStatus and UpdateJTAPIConnectionStatus clear _jtapiEventObtained, while the
            // subscribe-failure and crash handlers set it. Each writes its fields before
            // RefreshConnectionStatus runs, so the refresh comes after the change.
            _lastMessage = message;
            _jtapiEventObtained = false;
            RefreshConnectionStatus();
        }

        private void UpdateJTAPIConnectionStatus(string message, string tooltip)
        {
            _jtapiConnectionMessage = message;
            _lastMessage = tooltip;
            _jtapiEventObtained = false;
            RefreshConnectionStatus();
        }

        private void OnDeviceSubscribeFailed()
        {
            // Marks the devices as unsubscribed and clears MinOf1MonitoredLine before the status
            // is refreshed.
            _areDevicesSubscribed = false;
            MinOf1MonitoredLine = false;
            _jtapiEventObtained = true;
            RefreshConnectionStatus();
        }

        private void OnJavaCrash()
        {
            _jtapiEventObtained = true;
            RefreshConnectionStatus();
        }

        private void RefreshConnectionStatus()
        {
            try
            {
                // The state and the detail text are built on the calling thread. Only applying
                // them is marshalled to the UI thread.
                var connectionState = GetConnectionState();
                var details = new StringBuilder();
                // The details come out as two lines: the current primary AXL URL, which validation
                // may just have swapped in, and the last JTAPI connection message.
                details.Append("AXL: " + ProfileConfigurationService.Current.Profile.AxlPrimaryUrl);
                details.AppendLine();
                details.Append("JTAPI: " + _jtapiConnectionMessage);
                // Invoke blocks until ApplyConnectionStatus finishes and rethrows its exceptions
                // here, so those are also caught and logged below instead of reaching the caller.
                Application.Current.Dispatcher.Invoke(new Action(() => ApplyConnectionStatus(connectionState, details)));
            }
            catch (Exception ex)
            {
                Logger.Log("Failed to refresh connection status: " + ex.Message, Logger.LEVEL.ERROR);
            }
        }
    }
}

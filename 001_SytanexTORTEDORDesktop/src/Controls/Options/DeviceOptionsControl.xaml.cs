/*
 * Shows an options panel where the user enters a phone extension, looks up the devices registered
 * to it and picks one to monitor. Loaded reads the font size and weight from the current profile
 * and subscribes to the shared font events, and Unloaded removes those handlers. The search button
 * finds a reachable AXL server from up to three configured addresses and fills the device combo
 * box with the lookup result. Load shows the profile's monitored device and publishes the combo
 * box through a static field, while Save writes the chosen device into the profile it is given.
 */
using Sytanex.Logging;
using Sytanex.TORTEDOR.Desktop.Controls;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
    /// <summary>
    /// Interaction logic for DeviceOptionsControl.xaml
    /// </summary>
    public partial class DeviceOptionsControl : BaseControl
    {
        private DeviceOptionsModel _model = new DeviceOptionsModel();
        public DeviceOptionsModel Model { get { return _model; } }
        /// <summary>
        /// Static, so it is shared by all instances and holds the combo box of whichever instance
        /// called Load last.
        /// </summary>
        public static ComboBox ComboDevices;
        public DeviceOptionsControl()
        {
            InitializeComponent();

            this.txtExtension.Focus();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Let graphical designer render the user control correctly
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            FontSize = ProfileConfigurationService.Current.Profile.FontSize;

            // These events are static, so each handler added here is removed in WindowUnloaded;
            // otherwise every reload would add another handler.
            EventManagers.Classes.EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ?
                FontWeights.Bold : FontWeights.Normal;
            EventManagers.Classes.EventManager.ChangeFontWeightEvent += OnChangeFontWeight;
        }

        private void EventManager_ChangeFontSizeEvent(object obj, Sytanex.TORTEDOR.EventsArgs.Events.ChangeFontSizeEventArg args)
        {
            FontSize = args.FontSize;
        }

        private void WindowUnloaded(object sender, RoutedEventArgs e)
        {
            // Loaded subscribes again and re-reads the profile's font.
            EventManagers.Classes.EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManagers.Classes.EventManager.ChangeFontWeightEvent -= OnChangeFontWeight;
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (txtExtension != null) // Should NEVER be null, but for completeness we are verifying it
            {
                string ext = txtExtension.Text.Trim();
                try
                {
                    Sytanex.TORTEDOR.Services.Profiles.Profile p = ProfileConfigurationService.Current.Profile.Copy();
                    p.AxlUserName = ProfileConfigurationService.Current.AxlUserName;
                    p.AxlPassword = ProfileConfigurationService.Current.AxlPassword;

                    // Missing entries become empty strings, so with two addresses configured
                    // axlIp3 is "".
                    string axlIp1 = ProfileConfigurationService.Current.AxlIPs.Count >= 1 ? ProfileConfigurationService.Current.AxlIPs[0] : "";
                    string axlIp2 = ProfileConfigurationService.Current.AxlIPs.Count >= 2 ? ProfileConfigurationService.Current.AxlIPs[1] : "";
                    string axlIp3 = ProfileConfigurationService.Current.AxlIPs.Count >= 3 ? ProfileConfigurationService.Current.AxlIPs[2] : "";
                    // The chosen server goes first and the trimmed extension second in the array
                    // handed to the device lookup.
                    string validCucmIp = AxlService.Instance.GetValidCucm(axlIp1, axlIp2, axlIp3, true, p.AxlUserName, p.AxlPassword);

                    List<string> devices = null;
                    try
                    {
                        // The first attempt passes the profile copy carrying the AXL credentials;
                        // if it throws, the error is logged and the overload without a profile is
                        // tried.
                        devices = DeviceInfoService.Current
                            .GetDevicesForLine(p, new string[] { validCucmIp, ext });
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex.Message, Logger.LEVEL.ERROR);
                        try
                        {
                            devices = DeviceInfoService.Current
                                .GetDevicesForLine(new string[] { validCucmIp, ext });
                        }
                        catch (Exception exc)
                        {
                            // If both lookups fail, the connection-failed event is raised and the
                            // method returns without showing a message box.
                            EventManagers.Classes.EventManager.AxlConnectionFailed();
                            Logger.Log(exc.Message, Logger.LEVEL.ERROR);
                            return;
                        }
                    }
                    
                    // A null or empty result shows the no-device message and leaves the combo box
                    // as it was.
                    if (devices != null && devices.Count > 0)
                    {
                        if (ddlDevices != null) // Again, this should NEVER be null but we are checking it for completeness
                        {
                            // Clearing first drops the previous search's results, and selecting
                            // index 0 gives Save a device even if the user never opens the list.
                            ddlDevices.Items.Clear();
                            foreach (string s in devices)
                                ddlDevices.Items.Add(s);

                            ddlDevices.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        CustomMessageBox.ShowOK(LanguageService.Current.DeviceOptionsControlMessageNoDevice);
                    }
                }
                catch (KeyNotFoundException)
                {
                    CustomMessageBox.ShowOK(LanguageService.Current.DeviceOptionsControlMessageNoDevice);
                }
                catch (Exception)
                {
                    CustomMessageBox.ShowOK(LanguageService.Current.AXLServiceUnableToConnect);
                }
            }
        }

        private void txtExtension_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text still enables the button, and the search then trims it to an
            // empty extension.
            btnSearch.IsEnabled = !String.IsNullOrEmpty(this.txtExtension.Text);
        }

        private void OnChangeFontWeight(object obj, Sytanex.TORTEDOR.EventsArgs.Events.ChangeFontWeightEventArg args)
        {
            this.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        public void Load(Sytanex.TORTEDOR.Services.Profiles.Profile profile)
        {
            // A null profile still publishes the combo box but leaves the label's current text
            // unchanged.
            ComboDevices = ddlDevices;
            if (lblDevice != null)
            {
                if (profile != null)
                    lblDevice.Content = profile.MonitoredDevice;
            }
        }

        public Sytanex.TORTEDOR.Services.Profiles.Profile Save(Sytanex.TORTEDOR.Services.Profiles.Profile p)
        {
            if (p != null)
            {
                // With nothing selected, the profile keeps its monitored device; a null profile is
                // returned as null.
                if (ddlDevices.SelectedItem != null)
                    p.SetMonitoredDevice(ddlDevices.SelectedItem.ToString());
            }

            return p;
        }
    }
}

/*
 * The code runs the main window's menu commands, its dial box and its docking layout.
 * InitializeControls restores the saved window bounds from LayoutService, then
 * InitializeWindowDimensions either rebuilds MainDockControl from the saved Layout or enables the
 * designer tabs where they stand. The rebuild detaches named tab items and tab controls, clears
 * MainDockControl, and re-adds each saved container through AddContainer, InitializeGroup and
 * InitializeTab, which find elements by name with FindName. The view menu items write
 * LayoutService.Instance.layout.View, and the dial box keeps a newest-first NumList and dials
 * through EventManager.MakeCall after dial rules are applied.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytanex.TORTEDOR.Collections.Lines;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.Models;
using Sytanex.TORTEDOR.Services.CUCMHelper;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.DialRules;
using Sytanex.TORTEDOR.Services.Log;
using Sytanex.Logging;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;
namespace Sytanex.TORTEDOR.Desktop
{
    /// <summary>
    /// Interaction logic for AppWindow.xaml
    /// </summary>
    public partial class AppWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Methods
        /// <summary>
        /// Returns false only when the CUCM lookup throws AXLAPI.AXLException; any other exception
        /// reaches the caller. _jtapiVersion is first taken from configuration, so it keeps that
        /// value when CUCM gives back null or an empty array. Only a non-empty version array
        /// replaces it with the version CUCMInfoService reports. The null and empty cases each log
        /// their own warning and still return true.
        /// </summary>
        private bool getVersions()
        {
            _jtapiVersion = ApplicationConfigurationService.Current.JtapiVersion;
            try
            {
                string[] versions = CUCMInfoService.GetCUCMVersion();
                if (versions == null)
                {
                    Logger.Log("CUCM Version could not be found, is CUCM turned off?", Logger.LEVEL.WARNING);
                }
                else if (versions.Length > 0)
                {
                    _jtapiVersion = CUCMInfoService.GetJTAPIVersion();
                }
                else
                {
                    Logger.Log("No CUCM Version could be found, is CUCM turned off?", Logger.LEVEL.WARNING);
                }
                return true;
            }
            catch (AXLAPI.AXLException)
            {
                return false;
            }
        }
        /// <summary>
        /// WPF's DragMove needs the left mouse button to be pressed and throws
        /// InvalidOperationException otherwise, so this handler fits a left-button-down event.
        /// </summary>
        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }
        private void mnuItemExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        private void mnuItemOptions_Click(object sender, EventArgs e)
        {
            // The field is raised around ShowOptions and lowered after it returns.
            _isOpeningOptions = true;
            ShowOptions();
            _isOpeningOptions = false;
        }
        /// <summary>
        /// Setting Owner before ShowDialog keeps the dialog above this window, and ShowDialog
        /// blocks input to the main window until the dialog closes.
        /// </summary>
        private void menuItemPreferences_Click(object sender, EventArgs e)
        {
            PreferencesDialog p;
            p = new PreferencesDialog();
            p.Owner = this;
            p.ShowDialog();
        }
        private void mnuItemAbout_Click(object sender, EventArgs e)
        {
            About a;
            a = new About();
            a.Owner = this;
            a.ShowDialog();
        }
        /// <summary>
        /// The configured guide path is passed straight to Process.Start, and any exception it
        /// throws is logged at ERROR level with the setting name; the user gets no message.
        /// </summary>
        private void menuItemContents_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fullUserGuideDocPath = ApplicationConfigurationService.Current.AcoUserGuide;
                Process.Start(fullUserGuideDocPath);
            }
            catch (Exception exc)
            {
                Logger.Log("Error opening the User Guide Doc - AcoUserGuide: " + exc.Message, Logger.LEVEL.ERROR);
            }
        }

        /// <summary>
        /// Show, unlike the ShowDialog calls used by the other dialogs, returns at once, so the
        /// media window is modeless and the main window stays usable.
        /// </summary>
        private void menuItemTrainingVideo_Click(object sender, RoutedEventArgs e)
        {
            // Plays App.config's TrainingVideo; without one the window shows its own text.
            new HelpMedia { Owner = this }.Show();
        }

        /// <summary>
        /// The Diagnostics item is visible only when Ctrl is held as the Help menu is clicked, and
        /// each click without Ctrl hides it again. The bitwise test also matches combinations, so
        /// Ctrl+Shift shows it too.
        /// </summary>
        private void menuHelp_Click(object sender, RoutedEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                this.menuItemDiagnostics.Visibility = Visibility.Visible;
            }
            else
            {
                this.menuItemDiagnostics.Visibility = Visibility.Collapsed;
            }
        }

        
        private void LayoutRoot_ViewChanged(object sender, EventArgs e)
        {

            /* Prevents DockTabControl from displaying tab headers when there is one tab */
            foreach (object o in this.MainDockControl.Items)
            {
                C1.WPF.Docking.C1DockTabControl control = o as C1.WPF.Docking.C1DockTabControl;
                if (control != null)
                {
                    control.ShowSingleTab = false;
                }
            }
        }
       
        #region Form Methods
        

        /// <summary>
        /// CreateLogPackage returns the zip path and may set error through ref. On success the text
        /// left in error becomes the message body: OK mails the package through SendLogsEmail and
        /// Cancel does nothing more. When no path comes back, a message appears only if error has
        /// text, with the local data directory and the error passed as the first and second format
        /// arguments.
        /// </summary>
        private void menuItemLogfiles_Click(object sender, RoutedEventArgs e)
        {
            string error = string.Empty;
           
            string zipfilepath = LogFilePackageService.Current.CreateLogPackage(ref error);
            if (!string.IsNullOrEmpty(zipfilepath))
            {
                MessageBoxResult result = Sytanex.TORTEDOR.Desktop.Windows.CustomMessageBox.Show(error, LanguageService.Current.LogFilePackageServiceMessageTitleLogSaved, MessageBoxButton.OKCancel);

                if (result == MessageBoxResult.OK)
                {
                    LogFilePackageService.SendLogsEmail(zipfilepath);
                }
             
            }
            else if (!string.IsNullOrEmpty(error))
            {
                Sytanex.TORTEDOR.Desktop.Windows.CustomMessageBox.Show(string.Format(LanguageService.Current.LogFilePackageServiceMessagePackageFailed, ApplicationConfigurationService.Current.LocalDataDirectory, error));
            }


        }
        /// <summary>
        /// DialPadGroupBox acts as the number box with a drop-down history: a double-click opens
        /// the list and moving the mouse off closes it.
        /// </summary>
        private void txtNumber_MouseLeave(object sender, MouseEventArgs e)
        {
            this.DialPadGroupBox.IsDropDownOpen = false;
        }
        private void txtNumber_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.DialPadGroupBox.IsDropDownOpen = true;
        }
        /// <summary>
        /// New numbers go in at index 0, so the list runs newest first; a number already present is
        /// ignored and keeps its place. For example, ["200","100"] becomes ["300","200","100"]
        /// after Update("300"), and stays unchanged after Update("100").
        /// </summary>
        public void txtNumber_Update(string number)
        {
            if (!this.NumList.Contains(number))
            {
                string orig = this.DialPadGroupBox.Text;
                this.NumList.Insert(0, number);
                // Setting ItemsSource to null and back makes the control rebuild its items from
                // NumList. The typed text was saved in orig beforehand and is restored afterwards,
                // since rebinding the items can change it.
                this.DialPadGroupBox.ItemsSource = null;
                this.DialPadGroupBox.ItemsSource = this.NumList;
                this.DialPadGroupBox.Text = orig;
            }
        }
        /// <summary>
        /// Return saves the typed number, reads the selected line, applies dial rules and dials
        /// only when a line is selected and not silenced. For any other key, Handled is set to
        /// whatever KeypadKeyConverter.IsValid returns, so accepted keypad keys are marked as
        /// consumed.
        /// </summary>
        private void txtNumber_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.txtNumber_Update(this.DialPadGroupBox.Text);

                _selectedLine = (this.linesControl.DataContext as RegularLineDataContext).SelectedItem;
                // The history keeps the text as typed, while the call uses the number returned by
                // the dial rules.
                string adjustedNumber = DialRuleService.Current.ApplyDialRules(this.DialPadGroupBox.Text);

                if (_selectedLine != null)
                {
                    if (!_selectedLine.IsSilenced)
                    {
                        EventManager.MakeCall(_selectedLine.MAC, _selectedLine.Number, adjustedNumber, _selectedLine.Partition);
                    }
                }
            }
            else
            {
                e.Handled = KeypadKeyConverter.IsValid(e.Key);
            }
        }
        
        /// <summary>
        /// Preview events tunnel before KeyDown, so this handler sees each key first. Space is
        /// swallowed here and never reaches the text box, while other keys pass on.
        /// </summary>
        private void txtNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.txtNumber_Update(this.DialPadGroupBox.Text);

                _selectedLine = (this.linesControl.DataContext as RegularLineDataContext).SelectedItem;
                string adjudstedNumber= DialRuleService.Current.ApplyDialRules(this.DialPadGroupBox.Text);


                if (_selectedLine != null && !_selectedLine.IsSilenced)
                {
                    EventManager.MakeCall(_selectedLine.MAC, _selectedLine.Number, adjudstedNumber, _selectedLine.Partition); 
                }
                // Dialled here, so txtNumber_KeyDown does not dial the number again.
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                e.Handled = true;

            }
            // This runs after every key, including Return and Space, so the toolbar follows each
            // change to the number box.
            EventManager.UpdateToolbar();


        }

        #endregion

        #region Layout

        /// <summary>
        /// Position and size are restored first; the view and dock layout are applied after them.
        /// </summary>
        private void InitializeControls()
        {


            this.InitializePosition();
            this.InitializeWindowDimensions();

           
        }
  
        /// <summary>
        /// The saved bounds are used only when the whole window fits the work area: X above
        /// WorkArea.Left, Y above Top, X+Width below WorkArea.Width, and Y+Height below Height. For
        /// example, with a 1920x1040 work area at 0,0, X=100, Y=50, W=800, H=600 gives 900&lt;1920
        /// and 650&lt;1040, so the bounds apply. A value of -1 marks a field that was never saved.
        /// </summary>
        private void InitializePosition()
        {
            if (LayoutService.Instance.layout.AppWindowX > SystemParameters.WorkArea.Left)
            {
                if (LayoutService.Instance.layout.AppWindowY > SystemParameters.WorkArea.Top)
                {
                    if (LayoutService.Instance.layout.AppWindowX + LayoutService.Instance.layout.AppWindowWidth < SystemParameters.WorkArea.Width)
                    {
                        if (LayoutService.Instance.layout.AppWindowY + LayoutService.Instance.layout.AppWindowHeight < SystemParameters.WorkArea.Height)
                        {
                            if (LayoutService.Instance.layout.AppWindowX != -1)
                            {

                                if (LayoutService.Instance.layout.AppWindowY != -1)
                                {

                                    this.Left = LayoutService.Instance.layout.AppWindowX;
                                    this.Top = LayoutService.Instance.layout.AppWindowY;
                                }
                            }

                            if (LayoutService.Instance.layout.AppWindowHeight != -1)
                            {
                                this.Height = LayoutService.Instance.layout.AppWindowHeight;
                            }
                            if (LayoutService.Instance.layout.AppWindowWidth != -1)
                            {
                                this.Width = LayoutService.Instance.layout.AppWindowWidth;
                            }
                        }
                    }
                }
            }
        }
        private void InitializeWindowDimensions()
        {
            // The vertical view is applied before the saved layout loads, so
            // VerticalAlignmentMenuClick records the designer dock settings of the four zone tab
            // controls.
            if (LayoutService.Instance.layout.View != null)
            {
                if (LayoutService.Instance.layout.View == "Vertical")
                {
                    VerticalAlignmentMenuClick();
                }
            }

            Sytanex.TORTEDOR.Models.Layout containers = LayoutService.Instance.LoadLayout();
            

            if (containers != null && containers.DockContainers != null)
            {
                // Each two-argument call moves a named tab item into the given zone tab control,
                // and the one-argument calls only detach it from its tab control.
                removeTab(this.ZoneRightDirectoryTab, this.ZoneLeftOperatorOptionsTabs);
                removeTab(this.ZoneSpeedDialTab, this.ZoneLeftOperatorOptionsTabs);
                removeTab(this.ZoneLeftOperatorMonitorTab, this.ZoneLeftOperatorMonitorTabs);
                removeTab(this.ZoneLeftOperatorStatusTab, this.ZoneLeftOperatorStatusTabs);
                removeTab(this.ZoneRightOperatorMainWorkSpaceTab, this.ZoneRightOperatorTabs);
                removeTab(this.ZoneLeftOperatorCallHistoryTab);
                removeTab(this.ZoneLeftOperatorQueueTab);


                // The four zone tab controls are then taken out of their dock control or group, so
                // AddContainer can find them by name and place them again.
                removeTabControl(this.ZoneLeftOperatorOptionsTabs);
                removeTabControl(this.ZoneLeftOperatorMonitorTabs);
                removeTabControl(this.ZoneLeftOperatorStatusTabs);
                removeTabControl(this.ZoneRightOperatorTabs);
               

                //remove all controls;
                for (int i = this.MainDockControl.Items.Count - 1; i > -1; i--)
                {
                    Control o = this.MainDockControl.Items[i] as Control;

                    if (o != null)
                    {
                        Logger.Log("LayoutRoot removing item: " + o.GetType().Name + ":" + o.Name, Logger.LEVEL.DEBUG);
                    }

                    //Remove from the main
                    this.MainDockControl.Items.RemoveAt(i);
                }

                // Top-level containers are appended in saved order, and each is built recursively
                // from its saved description.
                foreach (DockContainer dockcontainer in containers.DockContainers)
                {
                    AddContainer(dockcontainer);
                }
            }
            else
            {
                //no layout file
                this.ZoneSpeedDialTab.IsEnabled = true;
                // In the saved-layout path InitializeTab enables each tab it places; here every
                // designer tab is enabled where it already sits.
                this.ZoneRightDirectoryTab.IsEnabled = true;
                this.ZoneLeftOperatorMonitorTab.IsEnabled = true;
                this.ZoneLeftOperatorStatusTab.IsEnabled = true;
                this.ZoneRightOperatorMainWorkSpaceTab.IsEnabled = true;
                this.ZoneLeftOperatorCallHistoryTab.IsEnabled = true;
                this.ZoneLeftOperatorQueueTab.IsEnabled = true;
            }
        }

        /// <summary>
        /// A DockTab reuses the window's tab control of that name when FindName finds one, such as
        /// a detached zone control, and otherwise gets a new control. A DockGroup always gets a new
        /// C1DockGroup. Any other container type is skipped.
        /// </summary>
        private void AddContainer(DockContainer container)
        {
            if (container is DockTab)
            {
                DockTab t = container as DockTab;
                

                //One level up
                C1.WPF.Docking.C1DockTabControl tabControl = (C1.WPF.Docking.C1DockTabControl)this.FindName(t.Name);

                if (tabControl == null)
                {
                    tabControl = new C1.WPF.Docking.C1DockTabControl();
                }
                tabControl = InitializeTab(tabControl,t);

                this.MainDockControl.Items.Add(tabControl);
            

            }
            else if (container is DockGroup)
            {
                C1.WPF.Docking.C1DockGroup group = new C1.WPF.Docking.C1DockGroup();
                group = InitializeGroup(group, container as DockGroup);
                this.MainDockControl.Items.Add(group);
            }
        }
        /// <summary>
        /// Recursively mirrors a saved DockGroup. An exception while building one child is logged
        /// and that child is skipped, so its siblings are still added and the partly filled group
        /// is still returned.
        /// </summary>
        private C1.WPF.Docking.C1DockGroup InitializeGroup(C1.WPF.Docking.C1DockGroup newControl, DockGroup dockGroup)
        {
            newControl.Dock = dockGroup.Dock;
            foreach (DockContainer container in dockGroup.Items)
            {
                try
                {
                    if (container is DockTab)
                    {
                        DockTab t = container as DockTab;

                        //One level up
                        C1.WPF.Docking.C1DockTabControl tabControl = (C1.WPF.Docking.C1DockTabControl)this.FindName(t.Name);

                        if (tabControl == null)
                        {
                            tabControl = new C1.WPF.Docking.C1DockTabControl();
                        }
                        tabControl = InitializeTab(tabControl, t);
                        newControl.Items.Add(tabControl);

                    }
                    else if (container is DockGroup)
                    {
                        C1.WPF.Docking.C1DockGroup group = new C1.WPF.Docking.C1DockGroup();
                        DockGroup newGroup = container as DockGroup;
                        newControl.Items.Add(InitializeGroup(group, newGroup));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.Message, Logger.LEVEL.ERROR);
                    Logger.Log("Could not create group for main window", Logger.LEVEL.ERROR);
                }
            }
            return newControl;
        }

        /// <summary>
        /// The parent is checked first as a dock control and then as a group; if it is neither, or
        /// null, the control is left where it is.
        /// </summary>
        private void removeTabControl(C1.WPF.Docking.C1DockTabControl tc)
        {
            C1.WPF.Docking.C1DockControl dockControl = tc.Parent as C1.WPF.Docking.C1DockControl;

            if (dockControl != null)
            {
                dockControl.Items.Remove(tc);
            }
            else
            {
                C1.WPF.Docking.C1DockGroup group = tc.Parent as C1.WPF.Docking.C1DockGroup;
                if (group != null)
                {
                    group.Items.Remove(tc);
                }
            }
        }



        /// <summary>
        /// Detaches the item only when its parent is a tab control; otherwise nothing happens.
        /// </summary>
        private void removeTab(C1.WPF.Docking.C1DockTabItem tabItem)
        {
            C1.WPF.Docking.C1DockTabControl tabControl = tabItem.Parent as C1.WPF.Docking.C1DockTabControl;
            if (tabControl != null)
            {
                //Remove a given tab from the docking tab if it exits
                tabControl.Items.Remove(tabItem);
                tabControl.ShowSingleTab = false;
            }
        }

        /// <summary>
        /// Copies the saved dock side, mode and size onto the control, then empties it, so a reused
        /// control keeps none of its earlier tabs. Each saved item is found by name, detached from
        /// its current tab control, enabled and appended. A saved SelectedIndex of -1 means none
        /// was stored, and the control's own selection is kept.
        /// </summary>
        private C1.WPF.Docking.C1DockTabControl InitializeTab(C1.WPF.Docking.C1DockTabControl newTabControl, DockTab dockTab)
        {
            newTabControl.Dock = dockTab.Dock;
            newTabControl.DockMode = dockTab.DockMode;

            newTabControl.DockHeight = dockTab.Height;
            newTabControl.DockWidth = dockTab.Width;
           
            newTabControl.ShowSingleTab = false;
            
            newTabControl.Items.Clear();

            if (dockTab.Items != null)
            {
                foreach (DockTabItem control in dockTab.Items)
                {
                    //Move control to the dock
                    //Add it to the tab control
                    C1.WPF.Docking.C1DockTabItem tabItem = (C1.WPF.Docking.C1DockTabItem)this.FindName(control.Name);
                    C1.WPF.Docking.C1DockTabControl tabParent = tabItem.Parent as C1.WPF.Docking.C1DockTabControl;

                    if (tabParent != null)
                    {
                        // An element can belong to only one items control, so it leaves its
                        // previous tab control before Add.
                        tabParent.Items.Remove(tabItem);
                    }
                    tabItem.IsEnabled = true;
                    newTabControl.Items.Add(tabItem);



                }
            }

            if (dockTab.SelectedIndex  > -1)
            {
                newTabControl.SelectedIndex = dockTab.SelectedIndex;
            }
            return newTabControl;
        }

        /// <summary>
        /// A setting of "DefaultTheme" returns early and leaves MergedDictionaries[0] as it is. Any
        /// exception, such as a missing theme file or a failure in SetCurrentTheme or ChangeTheme,
        /// switches to the default theme dictionary. The application's resources must already hold
        /// at least one merged dictionary, because slot 0 is replaced in place.
        /// </summary>
        private void LoadTheme()
        {
            ResourceDictionary res;
            try
            {
                string themeName = (string)Sytanex.TORTEDOR.Desktop.Properties.Settings.Default["Theme"];
                if (themeName == "DefaultTheme")
                {
                    return;
                }


           
                // Setting Source loads the file at once. For example, themeName "Blue" gives
                // "/Styles/Styles.Blue.xaml", and a missing file throws into the catch below.
                res = new ResourceDictionary
                    {
                        Source = new Uri("/Styles/Styles."
                        + themeName + ".xaml", UriKind.Relative)
                    };
                // SetCurrentTheme and ChangeTheme run before the new dictionary is merged at the end.
                this.SetCurrentTheme(themeName);
                EventManager.ChangeTheme(themeName);

            }
            catch
            {
                res = new ResourceDictionary
                    {
                        //Default if no theme selection
                        Source = new Uri("Styles/Styles.DefaultTheme.xaml", UriKind.Relative)
                    };

                this.SetCurrentTheme("DefaultTheme");
                EventManager.ChangeTheme("DefaultTheme");
            }
            Application.Current.Resources.MergedDictionaries[0] = res;
        }

        /// <summary>
        /// Only "Vertical" is acted on by InitializeWindowDimensions, so the saved View decides
        /// whether the next load starts vertical.
        /// </summary>
        private void mnuItemVertical_Click(object sender, EventArgs e)
        {
            VerticalAlignmentMenuClick();

             LayoutService.Instance.layout.View = "Vertical";

            
        }

        /// <summary>
        /// Saving "Normal" means the next InitializeWindowDimensions leaves the dock settings as
        /// designed.
        /// </summary>
        private void mnuItemNormal_Click(object sender, EventArgs e)
        {
            
            HorizontalAlignmentMenuClick();

             LayoutService.Instance.layout.View = "Normal";
            


        }
        


        /// <summary>
        /// This saves the same "Normal" view as mnuItemNormal_Click, so after a reload the two
        /// produce the same starting view.
        /// </summary>
        private void mnuItemDefault_Click(object sender, EventArgs e)
        {
           
            DefaultAlignmentMenuClick();

             LayoutService.Instance.layout.View = "Normal";
            

        }

        #region AutoHide
        /// <summary>
        /// defaultWidth and defaultHeight are applied, and a maximized or minimized window is
        /// returned to the Normal state.
        /// </summary>
        private void menuDefaultWindowSize_Click(object sender, RoutedEventArgs e)
        {
            SetDefaultWindowSize();
            WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Moves a tab item into tabControl: it is detached from its current tab control, then
        /// appended, and single-tab headers stay hidden.
        /// </summary>
        private void removeTab(C1.WPF.Docking.C1DockTabItem tabItem, C1.WPF.Docking.C1DockTabControl tabControl)
        {
            removeTab(tabItem);

            tabControl.Items.Add(tabItem);
            tabControl.ShowSingleTab = false;

        }

        /// <summary>
        /// Docks the control on the left in Docked mode and appends it to MainDockControl; it must
        /// no longer be in another parent's Items, or Add throws.
        /// </summary>
        private void MoveIntoLayoutRoot(C1.WPF.Docking.C1DockTabControl control)
        {
            control.Dock = C1.WPF.Dock.Left;
            control.DockMode = C1.WPF.Docking.DockMode.Docked;

            this.MainDockControl.Items.Add(control);


        }

        private void SetDefaultWindowSize()
        {
            this.Width = defaultWidth;
            this.Height = defaultHeight;
        }

        /// <summary>
        /// Each of the four zone tab controls has its Dock and DockMode saved in the matching
        /// BeforeVertical fields before being docked at the bottom. A second call while already
        /// vertical records Bottom and Docked as the prior values.
        /// </summary>
        private void VerticalAlignmentMenuClick()
        {
            _optionsTabsDockBeforeVertical = this.ZoneLeftOperatorOptionsTabs.Dock;
            _optionsTabsModeBeforeVertical = this.ZoneLeftOperatorOptionsTabs.DockMode;
            this.ZoneLeftOperatorOptionsTabs.Dock = C1.WPF.Dock.Bottom;
            this.ZoneLeftOperatorOptionsTabs.DockMode = C1.WPF.Docking.DockMode.Docked;

            _monitorTabsDockBeforeVertical = this.ZoneLeftOperatorMonitorTabs.Dock;
            _monitorTabsModeBeforeVertical = this.ZoneLeftOperatorMonitorTabs.DockMode;
            this.ZoneLeftOperatorMonitorTabs.Dock = C1.WPF.Dock.Bottom;
            this.ZoneLeftOperatorMonitorTabs.DockMode = C1.WPF.Docking.DockMode.Docked;

            _statusTabsDockBeforeVertical = this.ZoneLeftOperatorStatusTabs.Dock;
            _statusTabsModeBeforeVertical = this.ZoneLeftOperatorStatusTabs.DockMode;
            this.ZoneLeftOperatorStatusTabs.Dock = C1.WPF.Dock.Bottom;
            this.ZoneLeftOperatorStatusTabs.DockMode = C1.WPF.Docking.DockMode.Docked;

            _rightTabsDockBeforeVertical = this.ZoneRightOperatorTabs.Dock;
            _rightTabsModeBeforeVertical = this.ZoneRightOperatorTabs.DockMode;
            this.ZoneRightOperatorTabs.Dock = C1.WPF.Dock.Bottom;
            this.ZoneRightOperatorTabs.DockMode = C1.WPF.Docking.DockMode.Docked;
        }

        #endregion

        #endregion

        #endregion

    }
}

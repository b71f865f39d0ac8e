/*
 * Event handlers of the main window react to status, line, call, theme, font and connection events
 * by updating controls, opening windows and tracking startup progress. Dialog handlers write their
 * results back into the event argument objects, so whoever raised the event reads DialogResult,
 * Number or LineLabel once the handler returns. Startup finishes in
 * WaitLineAndExchangeLoadingDone, which ProviderReady and RefreshDirectoryDoneEvent both call. It
 * completes only after the directory flag, the AXL flag and the speed dial flag are all set,
 * whichever event arrives last. Start, JavaReady, ProviderReady and ParkRegDone wrap their work in
 * Dispatcher.Invoke so it runs on the window's dispatcher.
 */
using C1.WPF;
using Sytanex.TORTEDOR.Collections.Geolocation;
using Sytanex.TORTEDOR.Collections.SpeedDials;
using Sytanex.TORTEDOR.Collections.StatusBar;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.EventManagers;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.JTAPIService;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.Exchange;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using Sytanex.TORTEDOR.ViewModels.Entities.Lines;
using Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials;
using Sytanex.Logging;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Sytanex.TORTEDOR.Monitoring;
using Sytanex.TORTEDOR.ViewModels.Entities.Directory;
using Size = System.Windows.Size;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop
{
  /// <summary>
  /// Interaction logic for AppWindow.xaml
  /// </summary>
  public partial class AppWindow : Window, INotifyPropertyChanged
  {
    #region Private members
    

    
    /// <summary>
    /// Enables or disables the dial pad, speed dial and toolbar together, and clears both dial
    /// texts whether enabling or disabling, so no half-typed number survives the switch.
    /// </summary>
    private void MainWindowSetControlsStatus(bool isEnabled)
    {
      Logger.Log("isEnabled = " + isEnabled, Logger.LEVEL.INFO);
      this.DialPadGroupBox.IsEnabled = isEnabled;
      DialPad.KeyboardTextField.IsEnabled = isEnabled;
      DialPad.KeyboardButtons.IsEnabled = isEnabled;
      DialPad.KeyboardTextField.Text = string.Empty;
      DialPad.KeyboardSpeedDialButton.IsEnabled = isEnabled;
      ToolBarPanel.IsControlReady = isEnabled;
      speedDial.IsControlReady = isEnabled;
      DialPadGroupBox.Text = string.Empty;
      // The toolbar is recomputed last, after IsControlReady has changed, so its buttons reflect
      // the new state.
      EventManager.UpdateToolbar();
    }

    /// <summary>
    /// Handles the StatusBarStatusChangedEvent event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="statusBarStatusEventArg">Event args.</param>
    private void StatusBarStatusChangedEventHandler(object sender,
        StatusBarStatusEventArg statusBarStatusEventArg)
    {
      // Status events can arrive before the window has been initialized, and the status bar data
      // context may not be usable yet, so they are dropped until then.
      if (!IsInitialized)
        return;

      Logger.Log("StatusBarStatusChangedEventHandler -> statusBarStatusEventArg.Status = " + statusBarStatusEventArg.Status, Logger.LEVEL.DEBUG);
      

      ((StatusBarDataContext)StatusBar.DataContext).StatusText = statusBarStatusEventArg.Status;

      // The same text also feeds IsLoadingDataMessage, so the loading message and the status bar
      // stay in step.
      IsLoadingDataMessage = statusBarStatusEventArg.Status;

      // A null IsControlsEnabled means only the text is updated; the enabled state of the controls
      // and the server connection display are left as they are.
      if (statusBarStatusEventArg.IsControlsEnabled == null)
        return;

      MainWindowSetControlsStatus((bool)statusBarStatusEventArg.IsControlsEnabled);

      try
      {
        // When the profile says a server manages the console, the status bar shows the icon and
        // the server path; otherwise both are hidden and cleared.
        if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
        {
          ((StatusBarDataContext)StatusBar.DataContext).ServerConnectionIconVisible = true;


          ((StatusBarDataContext)StatusBar.DataContext).ServerConnectionText = "Назначенный сервер: " + ProfileConfigurationService.Current.Profile.Aco4XWepApiPath;
        }
        else
        {
          ((StatusBarDataContext)StatusBar.DataContext).ServerConnectionIconVisible = false;
          ((StatusBarDataContext)StatusBar.DataContext).ServerConnectionText = "";
        }
      }
      catch (Exception e)
      {

      }
    }

    private void ActiveLineDetectedEvent(object sender, EventArgs eventArgs)
    {
      // Only the first detected active line does any work; MinOf1MonitoredLine turns every later
      // call into a no-op.
      if (MinOf1MonitoredLine)
        return;

      MinOf1MonitoredLine = true;

      var cachedService = ProfileConfigurationService.Current.Profile.DirectoryService as CachedDirectoryService;
      // Controls are enabled here only if the directory service is a CachedDirectoryService that
      // has already refreshed; any other directory service leaves them unchanged.
      if (cachedService != null && cachedService.IsRefreshed)
      {
        MainWindowSetControlsStatus(true);
      }

      // The status is raised whether or not the controls were enabled.
      EventManager.RaiseUpdateStatus();
    }

    private void ActivateMainWindowEvent(object sender, EventArgs eventArgs)
    {
      // A maximized window stays maximized, and any other state, including minimized, becomes
      // Normal, which restores a minimized window before it is activated.
      Application.Current.MainWindow.WindowState =
        Application.Current.MainWindow.WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
      Application.Current.MainWindow.Activate();

      // Setting Topmost on and then straight off brings the window in front of other applications
      // without leaving it pinned there.
      Application.Current.MainWindow.Topmost = true;
      Application.Current.MainWindow.Topmost = false;
      Application.Current.MainWindow.Focus();
    }
    
    private void AxlConnectionFailedEvent(object sender, EventArgs eventArgs)
    {
      CustomMessageBox.ShowOK(LanguageService.Current.AppWindowMessageAxlConnectionFailed);
    }

    void ChangeFontWeightEvent(object sender, ChangeFontWeightEventArg changeFontWeightEventArg)
    {
      FontWeight = changeFontWeightEventArg.IsBold ? FontWeights.Bold : FontWeights.Normal;
      SpeedDialMonitor.FontWeight = changeFontWeightEventArg.IsBold ? FontWeights.Bold : FontWeights.Normal;
      StatusBar.FontWeight = changeFontWeightEventArg.IsBold ? FontWeights.Bold : FontWeights.Normal;
    }

    void ChangeFontEvent(object sender, ChangeFontSizeEventArg changeFontSizeEventArg)
    {
      FontSize = changeFontSizeEventArg.FontSize;
      SpeedDialMonitor.FontSize = changeFontSizeEventArg.FontSize;
      this.StatusBar.FontSize = changeFontSizeEventArg.FontSize;
    }

    void OnChangeThemeEvent(object sender, ChangeThemeEventArgs changeThemeEventArgs)
    {
      // The theme name maps to a relative resource path; for example, "Blue" loads
      // Styles/Styles.Blue.xaml.
      ResourceDictionary resDic = new ResourceDictionary { Source = new Uri("Styles/Styles." + changeThemeEventArgs.ThemeName + ".xaml", UriKind.Relative) };

      SetCurrentTheme(changeThemeEventArgs.ThemeName);

      // Replaces the first merged dictionary, so the theme dictionary must stay at index 0; the
      // new theme's styles are then picked up through resource lookup.
      Application.Current.Resources.MergedDictionaries[0] = resDic;

      ApplyTemplate();

      // Saved under Theme, which LoadTheme reads, so the choice survives a restart.
      Properties.Settings.Default["Theme"] = changeThemeEventArgs.ThemeName;
      Properties.Settings.Default.Save();
    }

    /// <summary>
    /// Shows the remote configuration window when the TORTEDOR settings cannot be determined on the user PC.
    /// </summary>
    private static void ShowRemoteConfigurationWindow()
    {
      var remoteConfigurationWindow = new RemoteConfigurationWindow();

      var dialogResult = remoteConfigurationWindow.ShowDialog();
      // Choosing skip lets startup continue whatever the dialog returned; otherwise a cancelled or
      // closed dialog (false or null) ends the process with exit code 0.
      if (!remoteConfigurationWindow.IsSkip)
      {
        if (dialogResult == null || (bool)!dialogResult)
        {
          Logger.Log("ShowRemoteConfigurationWindow", Logger.LEVEL.INFO);
          Environment.Exit(0);
        }
      }
    }

    private void NotePopupWindowEvent(object sender, NotePopupWindowEventArg notePopupWindowEventArg)
    {
      // Only one note window may be open per number and notes type; a repeated request is ignored.
      if (NotePop.IsAlreadyOpened(notePopupWindowEventArg.Number, notePopupWindowEventArg.NotesType))
      {
        return;
      }

      var notePop = new NotePop(notePopupWindowEventArg.Number, notePopupWindowEventArg.NotesType) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
      notePop.Show();
    }

    private void NotesListPopWindowEvent(object sender, NotesListPopWindowEventArg notesListPopWindowEventArg)
    {
      // As with notes, a list window already open for this number and notes type is not opened
      // twice.
      if (NotesList.IsAlreadyOpened(notesListPopWindowEventArg.Number, notesListPopWindowEventArg.NotesType))
      {
        return;
      }

      var notesList = new NotesList(notesListPopWindowEventArg.Number, notesListPopWindowEventArg.NotesType) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
      notesList.Show();
    }

    private void ChangeLineColorPopupWindowEvent(object sender, GenericEventArg<Line> eventArgs)
    {
      // A missing line is ignored; otherwise the colour dialog is modal and owned by the main
      // window.
      if (eventArgs.Value != null)
      {
        var changeLineColorDialog = new ChangeLineColorDialog(eventArgs.Value) { Owner = Application.Current.MainWindow };

        changeLineColorDialog.ShowDialog();
      }
    }

    private void LineLabelWindowEvent(object sender, LineLabelWindowEventArg lineLabelWindowEventArg)
    {
      var tabNameWindow = new TabNameWindow
      {
        Title = LanguageService.Current.MainWindowTitleEnterLineLabel,
        WindowStartupLocation = WindowStartupLocation.CenterOwner,
        Owner = this,
        TabName = lineLabelWindowEventArg.LineLabel
      };

      bool? dialogResult = tabNameWindow.ShowDialog();

      // On cancel the argument object is left untouched, so LineLabel keeps the label passed in
      // and DialogResult keeps its previous value.
      if (dialogResult == null || !(bool)dialogResult)
        return;

      // DialogResult is set only on confirmation, together with the new label, for the caller to
      // read after the event.
      lineLabelWindowEventArg.DialogResult = true;
      lineLabelWindowEventArg.LineLabel = tabNameWindow.TabName;
    }

    /// <summary>
    /// Method for diplaying custom error messages in error window.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="customErrorEventArg">Event arguments containing custom error.</param>
    private void CustomErrorMessage(object sender, CustomErrorEventArg customErrorEventArg)
    {
      CustomMessageBox.ShowOK(customErrorEventArg.Message, customErrorEventArg.Caption);
    }

    private void ShowSendTextWindowEvent(object sender, ShowSendTextWindowEventArg showSendTextWindowEventArg)
    {
      var sendTextWindow = new SendTextWindow(showSendTextWindowEventArg.MAC, showSendTextWindowEventArg.Name)
      {
        Owner = this
      };
      // The window is modeless, so several send-text windows can be open at once.
      sendTextWindow.Show();
    }

    /// <summary>
    /// Handler when a direct call starts.
    /// </summary>
    private void StartDirectCallEvent(object sender, StartDirectCallEventArg startDirectCallEventArg)
    {
      // Starting a direct call dismisses any ringing popup, since the call has been picked up.
      CloseCallAnswerWindow();
    }

    /// <summary>
    /// Handler when a direct call ends.
    /// </summary>
    private void RemoveDirectCallEvent(object sender, RemoveDirectCallEventArg removeDirectCallEventArg)
    {
      // Ending a direct call also dismisses the popup, so a call that stops ringing unanswered
      // leaves no popup behind.
      CloseCallAnswerWindow();
    }

    /// <summary>
    /// Closes the call answer window.
    /// </summary>
    private void CloseCallAnswerWindow()
    {
      // The null check makes repeated calls harmless.
      if (callAnswerWindow == null)
        return;

      callAnswerWindow.Close();
      // Clearing the reference matters because LineRingingEvent opens a new popup only while
      // callAnswerWindow is null.
      callAnswerWindow = null;
    }

    /// <summary>
    /// Handler for line ringing events
    /// </summary>
    private void LineRingingEvent(object sender, LineRingingEventArg lineRingingEventArg)
    {
      // The popup opens only while the main window is inactive, when no popup is already open and
      // when the ringing line (its number and partition) is a regular line.
      var matcher = new LineRingingMatcher { RingingArgs = lineRingingEventArg };
      if (IsActive || callAnswerWindow != null ||
          !EventManager.GetRegularLineCollection().Any(matcher.MatchesLine))
      {
        return;
      }

      RegularLineVM line = null;

      try
      {
        // Takes the first regular line matching the ringing line. If none matches, indexing [0]
        // throws, the error is logged, line stays null and the popup still opens with empty local
        // information.
        line = EventManager.GetRegularLineCollection().Where(matcher.MatchesRingingLine).ToList()[0];

        // A silenced line returns inside the try, so no popup is shown for it.
        if (line.IsSilenced)
          return;
      }
      catch (Exception e)
      {
        Logger.Log("Line collection might be empty during direct call. " + e.Message, Logger.LEVEL.ERROR);
      }

      // Call is null when no direct call of the ringing line has this call id.
      callAnswerWindow = new CallAnswerWindow
      {
        Call = EventManager.GetDirectCallCollection().FirstOrDefault(matcher.MatchesCall),
        RemoteInformation = lineRingingEventArg.RemoteInfo + " - " + lineRingingEventArg.RemoteNumber + " ",
        LocalInformation = line == null ? "" : line.Label + " - " + line.Number + " ",
        LineColor = line?.LineColor,
        ShowActivated = false
      };
      // ShowActivated was set to false, so the popup appears without taking focus from what the
      // user is doing.
      callAnswerWindow.Show();
    }

    /// <summary>
    /// Rewrites the string inside dial button box when a filter is selected, or when Clear button is pressed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="populateDialBoxEventArg"></param>
    private void PopulateDialBoxEvent(object sender, PopulateDialBoxEventArg populateDialBoxEventArg)
    {
      // While the dial box is disabled it is always cleared, whatever number the event carries.
      DialPadGroupBox.Text = DialPadGroupBox.IsEnabled ? populateDialBoxEventArg.Number : String.Empty;
    }

    private void UpdateStatusEvent(object sender, EventArgs eventArgs)
    {
      SetProviderStatus();
    }

    /// <summary>
    /// Method for showing transfer or conference window.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="dialPadEventArg"></param>
    private void ShowTransferWindow(object sender, DialPadEventArg dialPadEventArg)
    {
      if (!dialPadEventArg.IsVoid)
      {
        // The normal path shows a modal dial pad and copies its results back into the argument
        // object for the caller.
        var dialPadWindow = new DialPadWindow(dialPadEventArg.ActionName, dialPadEventArg.Title, true, dialPadEventArg.IsLocked) { Owner = Application.Current.MainWindow };

        if (dialPadEventArg.Number != null)
        {
          dialPadWindow.Number = dialPadEventArg.Number;
        }

        dialPadWindow.ShowDialog();

        // A null dialog result counts as false; OutboundCallID is copied even on cancel, but
        // Number only on confirmation.
        dialPadEventArg.DialogResult = dialPadWindow.DialogResult ?? false;
        dialPadEventArg.OutboundCallID = dialPadWindow.OutboundCallID;

        if (!dialPadEventArg.DialogResult)
          return;

        dialPadEventArg.Number = dialPadWindow.Number;
      }
      else
      {
        // A void request instead opens a modeless conference pad with inactive buttons, no owner
        // and no result copied back.
        var dialPadWindow = new DialPadWindow(DialPadButtonStates.Inactive, DialPadTitles.Conference, false, false);
        dialPadWindow.Show();
      }
    }

    private void JtapiConnectionLostEventHandler(object sender, EventArgs eventArgs){

      // While connectingToAXL is set, one connection loss is ignored; otherwise the service is
      // restarted. The flag is cleared either way, so only a single loss is ever absorbed.
      if (!connectingToAXL){
        Logger.Log("TORTEDOR will try to re-connect.", Logger.LEVEL.ERROR);
        Restart();
      }

      connectingToAXL = false;
    }

    private async void Restart()
    {
      // Announces that Java communication is not ready before the JTAPI service is started again.
      EventManager.RaiseJavaCommunicationReady(false);

      await EventService.StartJTAPIService();
    }

    private static void SetDirectoryColumnsVisibility()
    {
      try
      {
        // The last column (IsLast) of both the directory and the speed dial layouts is shown only
        // while the last status connection succeeded; a missing column is skipped, and both grids
        // are refreshed in either case.
        if (StatusService.IsLastConnectionStatusSuccessful)
        {

          var directoryColumn = LayoutService.Instance.layout.DirectoryGridViewColumnsInfo.FirstOrDefault(x => x.IsLast);
          if (directoryColumn != null)
            directoryColumn.IsVisible = true;

          var speedDialColumn = LayoutService.Instance.layout.SpeedDialGridViewColumnsInfo.FirstOrDefault(x => x.IsLast);
          if (speedDialColumn != null)
            speedDialColumn.IsVisible = true;

          EventManager.UpdateSpeedDialGrid();
          EventManager.UpdateDirectoryGrid();

        }
        else
        {
          var directoryColumn = LayoutService.Instance.layout.DirectoryGridViewColumnsInfo.FirstOrDefault(x => x.IsLast);
          if (directoryColumn != null)
            directoryColumn.IsVisible = false;

          var speedDialColumn = LayoutService.Instance.layout.SpeedDialGridViewColumnsInfo.FirstOrDefault(x => x.IsLast);
          if (speedDialColumn != null)
            speedDialColumn.IsVisible = false;

          EventManager.UpdateSpeedDialGrid();
          EventManager.UpdateDirectoryGrid();
        }
      }
      catch (Exception e)
      {
        Logger.Log("SetDirectoryColumnsVisibility : " + e.Message, Logger.LEVEL.ERROR);
      }
    }

    private static void InitializeStatusService()
    {
      // The status service connects only when the profile has Exchange settings; with none it is
      // never connected.
      if (ProfileConfigurationService.Current.Profile.Exchange != null)
      {
        StatusService.Connect(ProfileConfigurationService.Current.Profile.Exchange);
      }
    }

    private void RefreshDirectoryDoneEvent(object sender, EventArgs e)
    {
      // The flag is set before the readiness check so that this event can be the one that
      // completes startup.
      exchangeDirectoryLoaded = true;
      WaitLineAndExchangeLoadingDone();
      // The periodic Exchange timer runs only while the last status connection succeeded, and is
      // stopped otherwise.
      if (StatusService.IsLastConnectionStatusSuccessful)
      {
        ExchangeService.StartTimer();
      }
      else
      {
        ExchangeService.StopTimer();
      }
    }

    private void Start(object sender, JavaStartEventArgs arg)
    {
      this.Dispatcher.Invoke(new Action(delegate
      {
        NotifyBusyState();

        // Having no monitored lines is logged but does not stop startup.
        if (!MonitoringService.IsContainsLine)
        {
          Logger.Log("NO LINES CONTAINED!", Logger.LEVEL.INFO);
        }

        geolocationCollection.PopulateList();
        // The loading text is raised with false as its second argument, marking startup as still
        // in progress.
        EventManager.RaiseStatusBarStatus(LanguageService.Current.StatusBarStatusLoadingData, false);
      }));
    }

    private void JavaReady(object sender, JavaReadyEventArg arg)
    {
      this.Dispatcher.Invoke(new Action(delegate
      {
        EventManager.UpdateToolbar();
      }));
    }

    private void ProviderReady(object sender, JavaProviderInServiceEventArg arg)
    {
      // arg.InServiceCMIP is handed to the delegate as its argument, so ProviderStatus is set
      // before SetProviderStatus reads it.
      this.Dispatcher.Invoke(new Action<string>((InServiceStatus) =>
            {
              ProviderStatus = InServiceStatus;
              SetProviderStatus();
              EventManager.UpdateToolbar();
              // IsAxlReady is set before the readiness check, so this call can finish startup if
              // the directory and speed dials are already loaded.
              IsAxlReady = true;
              WaitLineAndExchangeLoadingDone();
            }), arg.InServiceCMIP);
    }

    private void WaitLineAndExchangeLoadingDone()
    {
      // For example, if the directory finishes first, the speed dials are loaded and AXL is not
      // ready, the second branch shows the waiting-for-Java text; when ProviderReady later sets
      // IsAxlReady, this branch runs instead.
      if (exchangeDirectoryLoaded && IsAxlReady)
      {
        // IsReady guards the one-time startup work, so speed dial monitoring and the initial call
        // forward query happen only once.
        if (isSpeedDialsLoaded && !IsReady)
        {
          EventManager.MonitorSpeedDials();
          EventManager.GetInitialCallForwardPresence();
          EventManager.RaiseStatusBarStatus(LanguageService.Current.MainWindowStatusReady);
          SetControlsEnabledStatus(false);
          IsReady = true;
          isConsoleStarted = true;
          // Clearing connectingToAXL here means a later JTAPI connection loss triggers a restart
          // instead of being absorbed.
          connectingToAXL = false; // explicitly unset flag
          return;
        }
      }

      // This branch is reached only while AXL is not yet ready, because all three flags together
      // would have taken the return above.
      if (exchangeDirectoryLoaded && isSpeedDialsLoaded && !IsReady)
      {
        EventManager.RaiseStatusBarStatus(LanguageService.Current.MainWindowStatusWaitingForJava);
      }
    }

    private void SetControlsEnabledStatus(bool value)
    {
    }

    private void ParkRegDone(object sender, ParkRegDoneEventArg arg)
    {
      this.Dispatcher.Invoke(new Action(delegate
      {
        // The flag is set before SetProviderStatus so that the provider status takes the finished
        // park registration into account.
        _parkLinesRegistered = true;
        SetProviderStatus();
        EventManager.UpdateToolbar();
      }));
    }
    #endregion Private members
  }
}

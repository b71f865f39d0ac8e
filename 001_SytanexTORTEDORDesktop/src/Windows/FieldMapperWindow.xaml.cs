/*
 * Hosts a modal dialog for editing field mappings held in a FieldMappingDataContext, which is both
 * the binding source and the store that GetFieldMappings and SetFieldMappings read and write. The
 * OK button checks the context's mandatory rule first. On a violation it shows the context's error
 * text and keeps the window open; otherwise it applies the edits and closes with a true dialog
 * result. While open, the window follows the profile's font size and weight through static
 * EventManager events, subscribing on load and unsubscribing on close.
 */
using Sytanex.TORTEDOR.Collections;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for FieldMapperWindow.xaml
    /// </summary>
    public partial class FieldMapperWindow
    {
        /// <summary>
        /// Same instance that the constructors assign to DataContext, so the button handlers reach
        /// the context without a cast.
        /// </summary>
        private readonly FieldMappingDataContext mDataContext;

        public FieldMapperWindow(bool isNeedCheck)
        {
            InitializeComponent();
            Icon = GenericHelper.GetWinIcon();
            Owner = Application.Current.MainWindow;
            IsNeedCheck = isNeedCheck;
            DataContext = mDataContext = new FieldMappingDataContext();
        }        

        public FieldMapperWindow(IEnumerable<FieldMapping> mappings)
        {
            InitializeComponent();
            Icon = GenericHelper.GetWinIcon();
            Owner = Application.Current.MainWindow;
            DataContext = mDataContext = new FieldMappingDataContext(mappings);
        }

        private bool IsNeedCheck { get; set; }

        public IEnumerable<FieldMapping> GetFieldMappings()
        {
            // If DataContext has been replaced by something other than the mapping context,
            // callers get an empty list instead of a cast failure.
            return DataContext is FieldMappingDataContext ? ((FieldMappingDataContext)DataContext).FieldMappings : new List<FieldMapping>();
        }

        public void SetFieldMappings(IEnumerable<FieldMapping> mappings)
        {
            var context = DataContext as FieldMappingDataContext;
            // When DataContext is not a mapping context, the call silently does nothing.
            if (context != null)
            {
                context.SetFieldMappings(mappings);
            }
        }

        private void FieldMappingCheckEvent(object sender, FieldMappingsCheckEventArg fieldMappingsCheckEventArg)
        {
            CustomMessageBox.Show(fieldMappingsCheckEventArg.Message);
        }

        
        public ObservableCollection<FieldMapping> FieldMapping { get; private set; }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            // Validation runs before Apply, so a failing check leaves the edits unapplied and the
            // window open for correction.
            if (mDataContext.IsManadatoryViolated())
            {
                CustomMessageBox.Show(mDataContext.ErrorString);
                return;
            }

            mDataContext.Apply();
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            // The profile values are applied once here; the static events then push later changes
            // into this window.
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;
            FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Static events hold a reference to this window through these handlers, so removing
            // them lets a closed window be released.
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }
    }
}

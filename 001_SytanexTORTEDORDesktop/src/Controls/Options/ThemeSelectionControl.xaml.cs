/*
 * Lets the user preview a scheme by replacing the application's first merged resource dictionary,
 * then either save the chosen scheme name to the Theme setting or put back the dictionary captured
 * at construction. Picking a combo box item stores its Tag in _scheme and loads the matching
 * Styles XAML. CommitCurrentScheme persists _scheme and RollbackCurrentScheme restores the
 * original dictionary. SelectCurrent moves the combo box to the item whose Tag equals _scheme.
 * Font size and weight come from the profile on load and follow event manager changes until
 * unload.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Sytanex.TORTEDOR.Desktop.Properties;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
    /// <summary>
    /// Interaction logic for ThemeSelectionControl.xaml
    /// </summary>
    public partial class ThemeSelectionControl : BaseControl
    {
        private string _scheme;
        private ResourceDictionary _defaultDictionary;

        public ThemeSelectionControl()
        {
            // Captured before any preview so RollbackCurrentScheme can restore it; requires at
            // least one merged dictionary to exist.
            _defaultDictionary = Application.Current.Resources.MergedDictionaries[0];
            
            // Starts from the saved Theme setting so SelectCurrent can match it against the item
            // tags.
            _scheme = Sytanex.TORTEDOR.Desktop.Properties.Settings.Default["Theme"].ToString();

            this.InitializeComponent();
        }

        public void CommitCurrentScheme()
        {
            // Previews only change resources; the setting is written only here.
            Sytanex.TORTEDOR.Desktop.Properties.Settings.Default["Theme"] = _scheme;
            Sytanex.TORTEDOR.Desktop.Properties.Settings.Default.Save();
        }

        public void RollbackCurrentScheme()
        {
            // Only the dictionary is restored; _scheme keeps the last previewed name.
            Application.Current.Resources.MergedDictionaries[0] = _defaultDictionary;
        }

        private void OnThemeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when the selection is cleared, so nothing is loaded then.
            if (e.AddedItems.Count > 0)
            {
                ComboBoxItem item;
                item = (ComboBoxItem)e.AddedItems[0];

                // Tag must hold a string; for example, Tag "Dark" loads
                // "/Styles/Styles.Dark.xaml".
                this._scheme = (string)item.Tag;
                ResourceDictionary dictionalyToApply = new ResourceDictionary() 
                { 
                    Source=new Uri("/Styles/Styles." + _scheme + ".xaml", UriKind.Relative)
                };

                // Replacing index 0 keeps the same slot that the constructor captured and rollback
                // writes back.
                Application.Current.Resources.MergedDictionaries[0] = dictionalyToApply;
                this.ApplyTemplate();
            }
        }

        public void SelectCurrent()
        {
            // IndexOf gives -1 when no tag matches, which leaves the combo box with no selection.
            this.cb.SelectedIndex = this.cb.Items.Cast<ComboBoxItem>().Select(item => item.Tag).ToList().IndexOf(_scheme);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void BaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer, no profile is read and no event is subscribed.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;
            this.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            this.FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            this.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        private void BaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Loaded subscribes again and re-reads the profile's font.
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }
    }
}

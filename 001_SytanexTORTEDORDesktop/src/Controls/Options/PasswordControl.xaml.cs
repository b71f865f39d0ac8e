using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
    {
        /// <summary>
        /// Interaction logic for PasswordControl.xaml
        /// </summary>
        public partial class PasswordControl : BaseControl
        {
            public PasswordControl()
            {
                InitializeComponent();

                this.tbOldPassword.Focus();
            }

            private void BaseControlLoaded(object sender, RoutedEventArgs e)
            {
                //For XamlDesigner - it calls this event in design mode
                if(DesignerProperties.GetIsInDesignMode(this))
                    return;

            // Profile values are read only here, after the design-mode check, so the designer
            // never reaches the profile service.
            this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;

                // Later profile font-size changes are applied to this control while it is loaded.
                EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

                // Only two weights are used: bold when the profile flag is set, otherwise normal;
                // the handler below follows the same rule.
                this.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont
                                      ? FontWeights.Bold
                                      : FontWeights.Normal;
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

            private void BaseControlUnloaded(object sender, RoutedEventArgs e)
            {
                // Loaded subscribes again and re-reads the profile's font.
                EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
                EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
            }

            private void PasswordChanged(object sender, RoutedEventArgs e)
            {
                // A password box cannot be bound, so both entries are handed to the wizard's model.
                var model = DataContext as PasswordModel;
                if (model == null)
                    return;
                model.Password = tbOldPassword.Password;
                model.ConfirmPassword = tbNewPassword.Password;
            }
        }
}

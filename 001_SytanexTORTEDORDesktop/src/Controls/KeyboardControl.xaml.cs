using System.Windows;
using System.Windows.Controls;
using Sytanex.TORTEDOR.Services.DialRules;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls
{
    /// <summary>
    /// The main window's keypad: a number typed or clicked in, called from the selected line.
    /// </summary>
    public partial class KeyboardControl : BaseControl
    {
        public KeyboardControl()
        {
            InitializeComponent();
        }

        private void KeyboardButtonsClick(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as Button;
            if (button == null)
                return;
            KeyboardTextField.Text += button.Content;
            KeyboardTextField.CaretIndex = KeyboardTextField.Text.Length;
        }

        /// <summary>
        /// Calls the number, through the dial rules, from the selected line unless it is silenced.
        /// </summary>
        private void KeyboardSpeedDialButtonClick(object sender, RoutedEventArgs e)
        {
            var line = EventManager.GetSelectedLine();
            if (line == null || line.IsSilenced || string.IsNullOrEmpty(KeyboardTextField.Text))
                return;
            EventManager.MakeCall(line.MAC, line.Number, DialRuleService.Current.ApplyDialRules(KeyboardTextField.Text), line.Partition);
        }
    }
}

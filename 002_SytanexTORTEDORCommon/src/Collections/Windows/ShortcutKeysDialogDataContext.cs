using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Sytanex.TORTEDOR.Services.ShortcutKeys;

namespace Sytanex.TORTEDOR.Collections.Windows
{
    /// <summary>
    /// The shortcut keys dialog: each box (its Tag names the action) shows the action's key and takes
    /// the next key pressed in it; the keys are kept when the dialog closes, Escape closes it.
    /// </summary>
    public class ShortcutKeysDialogDataContext : INotifyPropertyChanged
    {
        private readonly ShortcutKeySettings _settings;
        private bool _isChanged;

        public ShortcutKeysDialogDataContext(string userShortCuts)
        {
            _settings = ShortcutKeySettings.Parse(userShortCuts);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler ClosingRequest;

        /// <summary>The shortcut of the action as shown, e.g. "Ctrl + P".</summary>
        public string this[string action]
        {
            get { return "Ctrl + " + _settings[action]; }
        }

        public void PreviewKeyDownEvt(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Tab)
            {
                return;
            }
            e.Handled = true;
            if (key == Key.Escape)
            {
                ClosingRequest?.Invoke(this, EventArgs.Empty);
                return;
            }
            var action = (string)((FrameworkElement)sender).Tag;
            if (IsModifier(key) || !_settings.Set(action, key.ToString()))
            {
                return;
            }
            _isChanged = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }

        public void OnPreferencesDialogClosed(object sender, EventArgs e)
        {
            if (_isChanged)
            {
                ShortcutKeyManager.Current().Save(_settings);
            }
        }

        private static bool IsModifier(Key key)
        {
            return key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftShift || key == Key.RightShift
                || key == Key.LeftAlt || key == Key.RightAlt || key == Key.LWin || key == Key.RWin;
        }
    }
}

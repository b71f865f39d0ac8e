using System.Text.RegularExpressions;
using System.Windows.Input;
using Sytanex.TORTEDOR.Common;

namespace Sytanex.TORTEDOR.Desktop.Helpers
{
    /// <summary>
    /// Tells the keys and the text a phone keypad takes: digits, '*', '#' and the dialling symbols
    /// of RegularExpressions.regexDialInput.
    /// </summary>
    public static class KeypadKeyConverter
    {
        /// <summary>The keypad character of a key, or null for any other key.</summary>
        public static char? GetCharFromKey(Key key)
        {
            var shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            if (shift && key == Key.D8)
                return '*';
            if (shift && key == Key.D3)
                return '#';
            if (key >= Key.D0 && key <= Key.D9 && !shift)
                return (char)('0' + (key - Key.D0));
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return (char)('0' + (key - Key.NumPad0));
            if (key == Key.Multiply)
                return '*';
            return null;
        }

        public static bool IsValid(Key key)
        {
            return GetCharFromKey(key) != null;
        }

        public static bool IsValid(string text)
        {
            return Regex.IsMatch(text, RegularExpressions.regexDialInput);
        }
    }
}

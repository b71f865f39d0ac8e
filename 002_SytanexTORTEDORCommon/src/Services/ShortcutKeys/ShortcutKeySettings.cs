using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytanex.TORTEDOR.Services.ShortcutKeys
{
    /// <summary>
    /// The shortcut key of each call action as a key name, read from and written to the
    /// userShortCuts setting ("AnswerCall=W;EndCall=E;..."); an action the text lacks keeps its
    /// default. Every shortcut is used with Ctrl.
    /// </summary>
    public class ShortcutKeySettings
    {
        private static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>
        {
            // Not A: Ctrl+A selects every entry of a list, and the calls list swallows it.
            { "AnswerCall", "W" },
            { "EndCall", "E" },
            { "HoldCall", "H" },
            { "ParkCall", "P" },
            { "NotesCall", "N" },
            { "TransferCall", "T" },
            { "ConsultCall", "K" },
            { "VoiceMailCall", "M" },
            { "ConferenceCall", "O" }
        };

        // Ctrl+D (dial pad), Ctrl+J (join) and Ctrl+R (direct transfer) are fixed in the main window.
        private static readonly string[] FixedKeys = { "D", "J", "R" };

        private readonly Dictionary<string, string> _keys;

        private ShortcutKeySettings(Dictionary<string, string> keys)
        {
            _keys = keys;
        }

        public static ShortcutKeySettings Parse(string userShortCuts)
        {
            var keys = new Dictionary<string, string>(Defaults);
            foreach (var entry in (userShortCuts ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split('=');
                if (parts.Length == 2 && keys.ContainsKey(parts[0]))
                {
                    keys[parts[0]] = parts[1];
                }
            }
            return new ShortcutKeySettings(keys);
        }

        public string this[string action]
        {
            get { return _keys[action]; }
        }

        /// <summary>
        /// Gives the action the key; false, and nothing changed, when the key is fixed or another
        /// action has it.
        /// </summary>
        public bool Set(string action, string key)
        {
            if (FixedKeys.Contains(key) || _keys.Any(k => k.Key != action && k.Value == key))
            {
                return false;
            }
            _keys[action] = key;
            return true;
        }

        public override string ToString()
        {
            return string.Join(";", Defaults.Keys.Select(action => action + "=" + _keys[action]));
        }
    }
}

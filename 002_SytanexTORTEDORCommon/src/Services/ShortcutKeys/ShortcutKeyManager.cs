/*
 * Holds one shared set of call shortcut keys. The constructor reads the userShortCuts string from
 * the entry program's Settings through reflection and parses it with ShortcutKeySettings.Parse,
 * and Apply turns each named entry into a ShortcutKey property. Save writes a new string back,
 * persists it and applies it again.
 */
using System.Configuration;
using System.Reflection;

namespace Sytanex.TORTEDOR.Services.ShortcutKeys
{
    /// <summary>
    /// The shortcut keys the main window uses: the defaults with the user's choices from the
    /// program's userShortCuts setting.
    /// </summary>
    public class ShortcutKeyManager
    {
        /// <summary>
        /// Must match a property of that Settings class, since the ApplicationSettingsBase indexer
        /// throws for an unknown name.
        /// </summary>
        private const string SettingName = "userShortCuts";

        // The program's Properties.Settings, found by name since this library cannot reference it.
        private const string SettingsTypeName = "Sytanex.TORTEDOR.Desktop.Properties.Settings";

        private static ShortcutKeyManager _current;

        private ShortcutKeyManager()
        {
            // When the Settings type cannot be found, or the stored value is not a string, Parse
            // is given null.
            Apply(ShortcutKeySettings.Parse(UserSettings?[SettingName] as string));
        }

        public static ShortcutKeyManager Current()
        {
            return _current ?? (_current = new ShortcutKeyManager());
        }

        public ShortcutKey AnswerCallShortcutKey { get; private set; }

        public ShortcutKey EndCallShortcutKey { get; private set; }

        public ShortcutKey HoldCallShortcutKey { get; private set; }

        public ShortcutKey ParkCallShortcutKey { get; private set; }

        public ShortcutKey NotesCallShortcutKey { get; private set; }

        public ShortcutKey TransferCallShortcutKey { get; private set; }

        public ShortcutKey ConsultCallShortcutKey { get; private set; }

        public ShortcutKey VoiceMailCallShortcutKey { get; private set; }

        public ShortcutKey ConferenceCallShortcutKey { get; private set; }

        private static ApplicationSettingsBase UserSettings
        {
            get
            {
                var type = Assembly.GetEntryAssembly()?.GetType(SettingsTypeName);
                // Null when there is no entry assembly, when the type is missing from it, or when
                // its static Default is not an ApplicationSettingsBase. The look-up is repeated on
                // every access.
                return type?.GetProperty("Default")?.GetValue(null, null) as ApplicationSettingsBase;
            }
        }

        /// <summary>Keeps the keys in the userShortCuts setting and uses them from now on.</summary>
        public void Save(ShortcutKeySettings settings)
        {
            // A null settings object, as when the Settings type is not found, makes the next line
            // throw. The keys are applied only after a save that succeeds.
            var userSettings = UserSettings;
            userSettings[SettingName] = settings.ToString();
            userSettings.Save();
            Apply(settings);
        }

        private void Apply(ShortcutKeySettings settings)
        {
            // Every call builds new ShortcutKey objects, so references taken before a Save keep
            // the old keys.
            AnswerCallShortcutKey = new ShortcutKey(settings["AnswerCall"]);
            EndCallShortcutKey = new ShortcutKey(settings["EndCall"]);
            HoldCallShortcutKey = new ShortcutKey(settings["HoldCall"]);
            ParkCallShortcutKey = new ShortcutKey(settings["ParkCall"]);
            NotesCallShortcutKey = new ShortcutKey(settings["NotesCall"]);
            TransferCallShortcutKey = new ShortcutKey(settings["TransferCall"]);
            ConsultCallShortcutKey = new ShortcutKey(settings["ConsultCall"]);
            VoiceMailCallShortcutKey = new ShortcutKey(settings["VoiceMailCall"]);
            ConferenceCallShortcutKey = new ShortcutKey(settings["ConferenceCall"]);
        }
    }
}

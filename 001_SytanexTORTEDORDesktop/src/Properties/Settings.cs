/*
 * Exposes the user-scoped settings as typed properties over ApplicationSettingsBase. Each getter
 * and setter goes through the base indexer with a string key equal to the property name, so the
 * key and the name must stay identical. A setting that was never stored reads its
 * DefaultSettingValue. A set changes the value in memory; it is written to the user's store only
 * when Save is called on the instance.
 */
namespace Sytanex.TORTEDOR.Desktop.Properties {
    
    
    /// <summary>
    ///   The user's settings (theme, colour scheme, shortcut keys, monitored-line text colour,
    ///   departments address), kept per user by the settings provider.
    /// </summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the single shared instance so several threads can read and write it;
        /// Default always returns that same instance.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User-scoped: each user gets their own stored value, and the attribute's default is used
        /// until a value is saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DefaultTheme")]
        public string Theme {
            get {
                return ((string)(this["Theme"]));
            }
            set {
                this["Theme"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string scheme {
            get {
                return ((string)(this["scheme"]));
            }
            set {
                this["scheme"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string userShortCuts {
            get {
                return ((string)(this["userShortCuts"]));
            }
            set {
                this["userShortCuts"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF000000")]
        public string TextColorMonitor {
            get {
                return ((string)(this["TextColorMonitor"]));
            }
            set {
                this["TextColorMonitor"] = value;
            }
        }
        
        /// <summary>
        /// The default is a bare file name, not a full address.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Departments.txt")]
        public string DepartmentsUrl {
            get {
                return ((string)(this["DepartmentsUrl"]));
            }
            set {
                this["DepartmentsUrl"] = value;
            }
        }
    }
}

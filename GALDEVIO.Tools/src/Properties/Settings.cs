/*
 * Gives one shared settings instance through Default, holding five user-scoped string collections.
 * Each collection is read and written by its own key through the settings base indexer, so a
 * property and its key must keep the same name.
 */
namespace GALDEVIO.Tools.Properties {
    
    /// <summary>
    ///   The user-scoped recently used file lists of the four tool windows.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so that the base class locks reads and writes, which
        /// lets the single instance behind Default be used from more than one thread.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User-scoped values are kept per user and stored only when Save is called. The getter
        /// casts whatever is held under the key.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection DCMAMRU {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["DCMAMRU"])); }
            set { this["DCMAMRU"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection LongestPathMRU {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["LongestPathMRU"])); }
            set { this["LongestPathMRU"] = value; }
        }
        
        /// <summary>
        /// Two separate keys, so these two lists are stored and changed apart from each other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection CompareMRU1 {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["CompareMRU1"])); }
            set { this["CompareMRU1"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection CompareMRU2 {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["CompareMRU2"])); }
            set { this["CompareMRU2"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection CircularMRU {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["CircularMRU"])); }
            set { this["CircularMRU"] = value; }
        }
    }
}

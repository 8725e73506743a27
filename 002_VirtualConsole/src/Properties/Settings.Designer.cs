namespace Virtual_Console.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("192.168.1.100")]
        public string IPAddr {
            get {
                return ((string)(this["IPAddr"]));
            }
            set {
                this["IPAddr"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool LAY_DHCP {
            get {
                return ((bool)(this["LAY_DHCP"]));
            }
            set {
                this["LAY_DHCP"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("USB")]
        public string COMType {
            get {
                return ((string)(this["COMType"]));
            }
            set {
                this["COMType"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastDeviceType {
            get {
                return ((string)(this["LastDeviceType"]));
            }
            set {
                this["LastDeviceType"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ScreenShotDirPath {
            get {
                return ((string)(this["ScreenShotDirPath"]));
            }
            set {
                this["ScreenShotDirPath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ARBLoadModeIndex {
            get {
                return ((int)(this["ARBLoadModeIndex"]));
            }
            set {
                this["ARBLoadModeIndex"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ARBLoadChannelIndex {
            get {
                return ((int)(this["ARBLoadChannelIndex"]));
            }
            set {
                this["ARBLoadChannelIndex"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastARBFilePath {
            get {
                return ((string)(this["LastARBFilePath"]));
            }
            set {
                this["LastARBFilePath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AUTO_CONNECT {
            get {
                return ((bool)(this["AUTO_CONNECT"]));
            }
            set {
                this["AUTO_CONNECT"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string P3KC_Beep_ON {
            get {
                return ((string)(this["P3KC_Beep_ON"]));
            }
            set {
                this["P3KC_Beep_ON"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string P3KC_Beep_OFF {
            get {
                return ((string)(this["P3KC_Beep_OFF"]));
            }
            set {
                this["P3KC_Beep_OFF"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OVPSET")]
        public string P3KC_OVPSET {
            get {
                return ((string)(this["P3KC_OVPSET"]));
            }
            set {
                this["P3KC_OVPSET"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OVPSET")]
        public string P3KC_OVPSET_Query {
            get {
                return ((string)(this["P3KC_OVPSET_Query"]));
            }
            set {
                this["P3KC_OVPSET_Query"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OCPSET")]
        public string P3KC_OCPSET {
            get {
                return ((string)(this["P3KC_OCPSET"]));
            }
            set {
                this["P3KC_OCPSET"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OCPSET")]
        public string P3KC_OCPSET_Query {
            get {
                return ((string)(this["P3KC_OCPSET_Query"]));
            }
            set {
                this["P3KC_OCPSET_Query"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string P3KC_VOL_WAV_SAVE_DIR {
            get {
                return ((string)(this["P3KC_VOL_WAV_SAVE_DIR"]));
            }
            set {
                this["P3KC_VOL_WAV_SAVE_DIR"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string P3KC_CURRENT_WAV_SAVE_DIR {
            get {
                return ((string)(this["P3KC_CURRENT_WAV_SAVE_DIR"]));
            }
            set {
                this["P3KC_CURRENT_WAV_SAVE_DIR"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public double P3KC_WARNING_SUB_VOL {
            get {
                return ((double)(this["P3KC_WARNING_SUB_VOL"]));
            }
            set {
                this["P3KC_WARNING_SUB_VOL"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double P3KC_WARNING_SUB_CURRENT {
            get {
                return ((double)(this["P3KC_WARNING_SUB_CURRENT"]));
            }
            set {
                this["P3KC_WARNING_SUB_CURRENT"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string P3KC_POWER_WAV_SAVE_DIR {
            get {
                return ((string)(this["P3KC_POWER_WAV_SAVE_DIR"]));
            }
            set {
                this["P3KC_POWER_WAV_SAVE_DIR"] = value;
            }
        }
    }
}

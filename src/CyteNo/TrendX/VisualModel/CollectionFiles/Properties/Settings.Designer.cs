namespace CyteNo.TrendX.VisualModel.CollectionFiles.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
            global::CyteNo.TrendX.Framework.SettingsUtility.ChangeDefaultSettingProvider(this);
            global::CyteNo.TrendX.Framework.SettingsUtility.SettingUpgrade(this);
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
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection Material2DFiles {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["Material2DFiles"]));
            }
            set {
                this["Material2DFiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection PartFiles {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["PartFiles"]));
            }
            set {
                this["PartFiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int Material2DCurrentFile {
            get {
                return ((int)(this["Material2DCurrentFile"]));
            }
            set {
                this["Material2DCurrentFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int PartCurrentFile {
            get {
                return ((int)(this["PartCurrentFile"]));
            }
            set {
                this["PartCurrentFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Material2DCurrentGroup {
            get {
                return ((int)(this["Material2DCurrentGroup"]));
            }
            set {
                this["Material2DCurrentGroup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PartCurrentGroup {
            get {
                return ((int)(this["PartCurrentGroup"]));
            }
            set {
                this["PartCurrentGroup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection Material3DFiles {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["Material3DFiles"]));
            }
            set {
                this["Material3DFiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Material3DCurrentFile {
            get {
                return ((int)(this["Material3DCurrentFile"]));
            }
            set {
                this["Material3DCurrentFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Material3DCurrentGroup {
            get {
                return ((int)(this["Material3DCurrentGroup"]));
            }
            set {
                this["Material3DCurrentGroup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int SymbolCurrentFile {
            get {
                return ((int)(this["SymbolCurrentFile"]));
            }
            set {
                this["SymbolCurrentFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SymbolCurrentGroup {
            get {
                return ((int)(this["SymbolCurrentGroup"]));
            }
            set {
                this["SymbolCurrentGroup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection SymbolFiles {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["SymbolFiles"]));
            }
            set {
                this["SymbolFiles"] = value;
            }
        }
    }
}
